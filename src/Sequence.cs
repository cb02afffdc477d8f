using System.Collections.Generic;

/// <summary>
/// One run of same-category jewels found by a judge. merged marks a run folded into a crossing
/// one; swappedJewel is the jewel that completed the run.
/// </summary>
public class Sequence : LinkedList<Jewel>
{
	Jewel _swappedJewel;

	public bool merged { get; set; }

	/// <summary>
	/// Unless a judge set it, the jewel that landed last: the swapped jewel after a swap, the one
	/// that fell into place after a cascade. Null only for an empty run.
	/// </summary>
	public Jewel swappedJewel
	{
		get
		{
			Jewel last = _swappedJewel;
			if (last) return last;
			foreach (Jewel j in this)
			{
				if (!last || j.landingTime > last.landingTime) last = j;
			}
			return last;
		}
		set { _swappedJewel = value; }
	}

	public new void Clear()
	{
		base.Clear();
		merged = false;
		_swappedJewel = null;
	}
}
