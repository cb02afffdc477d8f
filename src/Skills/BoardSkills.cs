using System.Collections.Generic;

namespace Skills
{
	//Flashes up to "hints" swappable pairs
	public class Hint : RandomSelector, Stage.IReaction
	{
		int _hints;

		public Hint(int hints)
		{
			_hints = hints;
		}

		public void React(Stage s)
		{
			List<Jewel.Direction> dirs = new List<Jewel.Direction>(4);
			int shown = 0;
			while (shown < _hints && hasMoreJewels)
			{
				Jewel j = Select();
				if (!j || !j.landed) continue;
				dirs.Clear();
				if (!j.GetValidDirection(dirs)) continue;
				j.flash.Load();
				j.GetNext(dirs[0]).flash.Load();
				++shown;
			}
			if (0 < shown) Speaker.instance.Play(SoundTags.Hint);
			s.Remove(this);
		}
	}

	//Gives every plain jewel a new colour until the board has a move and no ready run, then rolls a wave over it
	public class Refresh : Stage.IReaction
	{
		public void React(Stage s)
		{
			List<Jewel> plain = new List<Jewel>(Stage.CAPACITY);
			foreach (Jewel j in Jewel.board)
			{
				if (j && j.equipped == Equipment.None) plain.Add(j);
			}
			// Up to 20 rerolls, as Fall allows; the last one stays even without a move, for the watchdog.
			for (int retries = 0; retries < 20; ++retries)
			{
				foreach (Jewel j in plain) s._scribe.Read(j);
				if (0 < s.matchCount && !plain.Exists(k => k.HitVertically() || k.HitHorizontally())) break;
			}
			foreach (Jewel j in plain) j.Normalize();
			if (s.matchCount == 0) s.AddLast(new Stage.PitfallWatchDog());
			Speaker.instance.Play(SoundTags.Refresh);
			s.Remove(this);
			s.AddFirst(new Stage.RotateAll());
		}
	}

	//Takes every jewel off the board and lets a new set drop in
	public class RefreshDrops : Stage.IReaction
	{
		public void React(Stage s)
		{
			foreach (Jewel j in Jewel.board)
			{
				if (j) j.Unload();
			}
			Speaker.instance.Play(SoundTags.Refresh);
			s.Remove(this);
			s.AddFirst(new Stage.Fall());
		}
	}

	//Turns a random plain jewel of the colour (any colour for Max) into a Hyper1
	public class Hyperize : RandomSelector, Stage.IReaction
	{
		Jewel.Category _category;

		public Hyperize(Jewel.Category c)
		{
			_category = c;
		}

		public void React(Stage s)
		{
			Collect(_jewels);
			while (hasMoreJewels)
			{
				Jewel j = Select();
				if (!j || j.equipped != Equipment.None || (_category != Jewel.Category.Max && j.category != _category)) continue;
				j.Hyperize(Equipment.Hyper1);
				break;
			}
			s.Remove(this);
		}
	}

	//Dims (or lights again) the board jewel by jewel, from the top-left corner
	public class BlindAnimation : Stage.Wave
	{
		bool _blind;

		public BlindAnimation(bool blind)
		{
			_blind = blind;
			_proceed = Work;
		}

		void Work(Stage s)
		{
			Speaker.instance.Play(_blind ? SoundTags.Blinded : SoundTags.Sighted);
			s.StartCoroutine(_DoWave(Jewel.board[0, 0], 80.0f * 0.001f, delegate (Jewel j, JewelSet next)
			{
				j.blinded = _blind;
				next.Add(j.right);
				next.Add(j.bottom);
			}));
			_proceed = DoNothing;
		}

		protected override void OnCompleted()
		{
			_proceed = delegate (Stage s) { s.Remove(this); };
		}
	}
}
