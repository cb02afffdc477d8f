/*
 * Jewel skills that act on randomly drawn board cells. RandomSelector copies every board cell into
 * a list and draws from it without replacement. SpecialInserter is a passive that marks one
 * unequipped jewel with its equipment whenever elapsed time passes its next threshold, and removes
 * itself from the stage once no thresholds are left. Lock locks a set number of jewels that are
 * not yet locked in a single reaction, then removes itself. PlusTime and BonusScore have empty
 * reactions, and Pair treats two jewels as an unordered pair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Skills
{
	//一定時間ごとに未装備の宝石の中からランダムに宝石を“装備”させるスキル
	internal class SpecialInserter : RandomSelector, Stage.IPassive
	{
		private Equipment _equipment;
		/// <summary>
		/// Only the first entry is checked on each React, so thresholds fire in list order; this
		/// class never adds to the list.
		/// </summary>
		protected List<float> _thresholds = new List<float>();

		public SpecialInserter(Equipment e)
        {
			_equipment = e;
        }

		public float elapsed
		{
			get{ return StageControl.instance.elapsed;}
		}

		public void PutSpecials()
		{
			// Refills the list from the current board because earlier draws shrank it.
			Collect(_jewels);
			while (_jewels.Count > 0)
			{
				Jewel j = this.Select();
				// A drawn jewel has already left the list, so skipping cannot pick it twice; if
				// the list runs out, nothing is marked.
				if (j == null || j.equipped != Equipment.None ) { continue; }
				j.PutMark(_equipment);
				break;
			}
		}

		public void React(Stage s)
		{
			if (_thresholds.Count == 0)
			{
				s.Remove(this);
				return;
			}

			// Each React uses up at most one threshold; with [10, 20], elapsed 10.5 marks one
			// jewel and the 20 entry waits for a later call.
			if (this.elapsed > _thresholds[0])
			{
				_thresholds.RemoveAt(0);
				PutSpecials();
			}
		}
	}

	//宝石の中から指定された数だけ宝石の入れ替え不可状態にする
	public class Lock : RandomSelector, Stage.IReaction
	{
		int _count;

		public Lock(int count)
		{
			_count = count;
		}

		public void React(Stage s)
		{
			while (this.hasMoreJewels)
			{
				Jewel j = RandomSelector.Select(_jewels);
				if (j == null || j.locked)
					continue; //ロック済みの宝石はカウントしない
				j.locked = true;
				// The decrement follows locking, so a count of 2 locks exactly two fresh jewels,
				// or fewer if the board runs out.
				if (--_count < 1)
				{
					break;
				}
			}
			s.Remove(this);
		}
	}

	//次の移動のために滞在する秒数が増えるスキル
	public class PlusTime : Stage.IReaction
	{
		public PlusTime()
		{ }

		public void React(Stage s)
		{ }
	}

	//倒した宝石による加算獲得を増やすスキル
	public class BonusScore : Stage.IReaction
	{
		public BonusScore()
		{ }

		public void React(Stage s)
		{ }
	}

	//宝石をランダム選択するための共通部分を切り出したもの
	public class RandomSelector
	{
		protected List<Jewel> _jewels = new List<Jewel>(Stage.CAPACITY);

		public RandomSelector()
		{
			Collect(_jewels);
		}

		protected static void Collect(List<Jewel> jewels)
		{
			jewels.Clear();
			Jewel j;
			Jewel[,] board = Jewel.board;
			int x, columnLength = board.GetLength(0),
				y, rowLength = board.GetLength(1);
			for (x = 0; x < columnLength; ++x)
			{
				for (y = 0; y < rowLength; ++y)
				{
					j = board[x, y];
					jewels.Add(j);
				}
			}
		}

		protected Jewel Select()
		{
			return RandomSelector.Select(_jewels);
		}

		public bool hasMoreJewels
		{
			get
			{
				return _jewels.Count > 0;
			}
		}

		public static Jewel Select(List<Jewel> jewels)
		{
			// Callers first check that the list is not empty, because Range(0, 0) returns 0 and
			// indexing an empty list throws.
			int i = UnityEngine.Random.Range(0, jewels.Count);
			Jewel j = jewels[i];
			jewels.RemoveAt(i);
			return j;
		}
	}

	internal class Pair
	{
		public Jewel _j, _k;
		public Jewel.Direction _dir;

		public Pair(Jewel j, Jewel k, Jewel.Direction dir)
		{
			_j = j; _k = k; _dir = dir;
		}

		public override bool Equals (object o)
		{
            Pair p = o as Pair;
			if (p != null)
            {
                if ((_j.Equals(p._j) && _k.Equals(p._k)) || (_j.Equals(p._k) && _k.Equals(p._j)))
                {
                    return true;
                }
            }
			// If the jewels differ, this falls back to reference equality.
			return base.Equals(o);
		}

        public override int GetHashCode()
        {
            // The hash ignores order, so indices 5 and 3 give 3 << 8 | 5 = 773 either way.
            int low = Math.Min(_j.index, _k.index), high = Math.Max(_j.index, _k.index);
            return low << 8 | high;
        }
    }
}
