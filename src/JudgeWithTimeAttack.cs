/*
 * Time-attack variant of the classic match judge. It installs a TimeAttackCounter and, while
 * accumulating runs, turns crossings and long runs into hyper jewels. During fever it also fires
 * Hyper1 on the swapped jewel. Restore spends the stored _hypers count on jewels chosen by Select.
 */
using System.Collections.Generic;

/// <summary>
/// for TimeAttack Judge.
/// 
/// </summary>
internal class JudgeWithTimeAttack : JudgeWithClassic {
	Stage _stage ;
	protected int _hypers ;
	
	public JudgeWithTimeAttack(Stage s) : base(s) {
		this._stage = s ;
	}
	
	protected override void AllocateCounter(Stage s) {
		this._counter = new Scoreboard.TimeAttackCounter() ;
		
		Scoreboard.instance.counter = this._counter ;
	}

	public override void Store() {
		foreach (Jewel j in Jewel.board) {
			if (!j)
				continue;

			j.Unload();
		}
	}

	public override void	Restore() {
		base.Restore();
		
		RestoreHypers();
	}
	
	/// <summary>
	/// The count drops only when Hyperize runs. A null pick or one with children just loops again,
	/// and the loop stops when _hypers reaches 0 or hasMoreJewels turns false.
	/// </summary>
	protected void RestoreHypers() {
		while(_hypers > 0 && hasMoreJewels) {
			Jewel j = Select(_jewels) ;
			if (j && j.transform.childCount == 0)
			{
				j.Hyperize(Equipment.Hyper1) ;		// fire!
				_hypers-- ;
			}
		}		
	}
	
	//타임어택에서 쓰는 Accumulate도 _Accumulate 니모닉을 붙인다.
	protected override void _Accumulate() {
		if (_sequence.Count < Stage.MIN_MATCH) {
			_sequence.Clear();
			return ;
		}

		// By default the finished run is appended and a fresh Sequence is started. A crossing
		// jewel switches this to clearing, because the run has already been merged into an earlier
		// one.
		System.Action action = () => {
			_setOfSequences.AddLast(_sequence) ;
			_sequence = AllocateSequence() ;
		};
		
		foreach (Jewel j in _sequence) {
			if (!_bangs.Add(j)) {
				action = () => {
					_sequence.Clear();
				};
				Sequence seq = MergeSequence(j, _sequence) ;
				j.Hyperize(seq) ;
				_sequence.swappedJewel = j;
			}
		}

		Jewel swap = _sequence.swappedJewel ;
		
		// An unmerged run longer than 3, such as 4 or 5 jewels in a row, hyperizes its swapped
		// jewel.
		if (!_sequence.merged && _sequence.Count > 3) {
			swap.Hyperize(_sequence) ;
		}

		// 기다려야 해도, 한 번은 발동하도록 해 둔다.
		if (feverEnabled) {
			// A jewel already nominated as a hyper queues a HyperBang first on the stage instead
			// of firing directly.
			if (swap.hyperNominee) {
				//패치에 영향이 커서 어쩔 수 없이 넣은 명시적 _stage 변수.
				this._stage.AddFirst(new Stage.HyperBang(swap, Equipment.Hyper1)) ;
			}
			else if(!swap.hyper) {
				swap.Hyperize(Equipment.Hyper1) ;		// fire!
			}
		}
		
		action();
	}

	protected	virtual	bool feverEnabled {
		get { return Scoreboard.instance.feverEnabled ; }
	}
}
