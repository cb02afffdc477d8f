using System.Collections.Generic;
using UnityEngine;

namespace Skills
{
	//Bangs every jewel of one random colour, each scored as a Hyper3's blast scores it
	public class ColorSplash : Stage.IReaction
	{
		protected virtual bool Hits(Jewel j, Jewel.Category c)
		{
			return j.category == c;
		}

		public void React(Stage s)
		{
			Jewel.Category c = s.randomCategory;
			int point = Mathf.Min(2400, 500 + 100 * Scoreboard.instance.combo);
			List<Jewel> family = new List<Jewel>();
			foreach (Jewel j in Jewel.board)
			{
				if (j && j.category != Jewel.Category.Hyper3 && Hits(j, c)) family.Add(j);
			}
			Speaker.instance.Play(SoundTags.HyperExp3);
			Scoreboard.instance.Record(point * family.Count);
			foreach (Jewel j in family)
			{
				Scoreboard.ShowScore(j.transform.position, point);
				j.Bang();
			}
			s.Remove(this);
		}
	}

	//Bangs every jewel on the board but Hyper3, scored as ColorSplash scores
	public class ClearAll : ColorSplash
	{
		protected override bool Hits(Jewel j, Jewel.Category c)
		{
			return true;
		}
	}

	//Marks a plain jewel with a colour splash at each threshold (elapsed seconds)
	internal class ColorSplashInserter : SpecialInserter
	{
		public ColorSplashInserter() : base(Equipment.ColorSplash)
		{
			_thresholds.AddRange(new float[] { 10f, 30f, 50f });
		}
	}

	//Marks a plain jewel with +2 seconds at each threshold
	internal class TimePlusInserter : SpecialInserter
	{
		public TimePlusInserter() : base(Equipment.PlusSec2)
		{
			_thresholds.AddRange(new float[] { 5f, 15f, 25f, 35f, 45f });
		}
	}

	//Marks a plain jewel with a 10-second score multiplier at each threshold
	internal class MultiplierInserter : SpecialInserter
	{
		public MultiplierInserter() : base(Equipment.Multiplier)
		{
			_thresholds.AddRange(new float[] { 20f, 40f });
		}
	}
}
