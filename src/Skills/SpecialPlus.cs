/*
 * PlusSkills holds a trigger probability, and converting one to bool rolls it and calls Activate
 * on success. ObstaclePlus and RecoveryPlus are passives that attach themselves to the stage's
 * judge when it is an IPlusSkill and log an error otherwise. After that single reaction they
 * remove themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Skills
{
	//なんかもうこの子だけものすごく汚い
	abstract class PlusSkills
	{
		protected float _rate;

		protected abstract void Activate();

		public PlusSkills(float rate)
		{
			_rate = rate;
		}

		public float rate
		{
			get
			{
				return _rate;
			}
		}

		/// <summary>
		/// Every conversion rolls again, and Range includes both ends, so a rate of 0.3 fires on
		/// draws up to 0.3. Null never fires.
		/// </summary>
		public static implicit operator bool(PlusSkills plus)
		{
			if (plus == null || plus.rate < UnityEngine.Random.Range(0.0f, 1.0f))
				return false;
			plus.Activate();
			return true;
		}
	}

	//発動しない方が得なスキルが一部有り、
	//そのスキルに効果を及ぼすスキル
	class ObstaclePlus : PlusSkills, Stage.IPassive
	{
		public ObstaclePlus(float rate)
			: base(rate)
		{ }

		public void React(Stage s)
		{
			IPlusSkill psk = s.judge as IPlusSkill;
			if (psk != null)
			{
				psk.obstacle = this;
			}
			else
			{
				Logger.LogError("do not make this case. = " + s.judge);
			}
			s.Remove(this);
		}

		protected override void Activate()
		{

		}
	}

	//発動が相方のためや行動によってできなかった場合に、
	//対象の性質によってはスキルを発動させる一部のスキル
	class RecoveryPlus : PlusSkills, Stage.IPassive
	{
		public RecoveryPlus(float rate)
			: base(rate)
		{ }

		public void React(Stage s)
		{
			IPlusSkill psk = s.judge as IPlusSkill;
			if (psk != null)
			{
				psk.recovery = this;
			}
			else
			{
				Logger.LogError("do not make this case. = " + s.judge);
			}
			s.Remove(this);
		}

		protected override void Activate()
		{

		}
	}
}
