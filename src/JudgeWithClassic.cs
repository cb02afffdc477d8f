using System.Collections.Generic;

/// <summary>
/// Finds runs of three or more same-category jewels on the 7×7 board and merges runs that cross
/// into one Sequence.
/// </summary>
internal class JudgeWithClassic : Skills.RandomSelector, IJudge
{
	protected Scoreboard.ICounter _counter ;
	
	protected		HashSet<Jewel>		_bangs		= new HashSet<Jewel>() ;
	/// <summary>
	/// Reused while scanning. Once a run is stored, a fresh Sequence replaces it so the stored one
	/// is never cleared.
	/// </summary>
	protected		Sequence	_sequence	= new Sequence() ;	// 이거 유지해야단다.
	protected		LinkedList<Sequence>		_setOfSequences		= new LinkedList<Sequence>() ;	// 이거 유지해야단다.
	
	public JudgeWithClassic(Stage s) {
		AllocateCounter(s) ;
	}

	public ICollection<Jewel> bangs {
		get { return _bangs; }
	}
	public LinkedList<Sequence> setOfSequences {
		get { return _setOfSequences ; }
	}
	
	protected virtual	void AllocateCounter(Stage s) {
		this._counter = new Scoreboard.ClassicCounter() ;
		this._counter.Reset() ;
		
		Scoreboard.instance.counter = this._counter ;
		s._maxCategory = 6 ;
	} 
	
	protected Sequence AllocateSequence() {
		return new Sequence() ;
	}
	
	/// <summary>
	/// Returns the shared _bangs set itself, which is cleared at the start of every call. Rows are
	/// scanned first, then columns, so column runs merge into row runs already found.
	/// </summary>
	public bool	Query(out HashSet<Jewel> bangs) {
		bangs = _bangs ;
		
		_bangs.Clear() ;
		_sequence.Clear();
		_setOfSequences.Clear() ;
		
		// 가로 방향
		for (int y = 0; y < Stage.ROW; y++) {
			for (int x = 0; x < Stage.COL; x++) {
				_MatchJewels(Jewel.board[x, y]);
			}
			// Closing the run at the end of each row keeps a run from wrapping onto the next row.
			_Accumulate();
		}
		// 세로 방향
		for (int x = 0; x < Stage.COL; x++) {
			for (int y = 0; y < Stage.ROW; y++) {
				_MatchJewels(Jewel.board[x, y]);
			}
			_Accumulate();
		}

		Jewel.dirty = false;

		return _bangs.Count > 0;
	}

	public virtual	void	Store() {
		foreach (Jewel j in Jewel.board) {
			if (!j) 
				continue ;
			
			j.Unload();
		}
	}

	public virtual	void	Restore() {
	}	
	
	// 매칭된 정보를 점수 매니저에보내어 콤보, 쌓이는 보석수, 피버모드시작 등의 기능을 수행한다.
	public	void	Record() {
		// Drains the list, so Record leaves it empty. Null entries are skipped.
		while(_setOfSequences.Count > 0) {
			Sequence seq = _setOfSequences.First.Value;
			_setOfSequences.RemoveFirst();
			if (null != seq)
				Scoreboard.instance.Record(seq) ;
		}
	}
	
	/// <summary>
	/// Tries each index at most once, in random order, and skips jewels that have a child. Returns
	/// null for an empty list or when every index has been tried.
	/// </summary>
	protected Jewel Select(List<Jewel> jewels) {
		if (jewels.Count == 0)
			return null ;
		
		HashSet<int> set = new HashSet<int>() ;
		
		while(set.Count < jewels.Count) {
			int k = UnityEngine.Random.Range(0, jewels.Count) ;
			if (!set.Add(k))
				continue ;
			
			Jewel j = jewels[k] ;
			if (j && j.transform.childCount > 0)
				continue ;  // 아이템 소환중.

			return j ;
		}
		
		return null ;
	}

	public virtual	void	AttachNewItems(List<Jewel> freeJewels) {
		// do nothing...
	}
	
	void _MatchJewels(Jewel j) {
		// A missing, unlanded or Hyper3 jewel ends the current run, like a separator.
		if (!j || !j.landed || j.equipped == Equipment.Hyper3) {
			// 표지판처럼 시퀀스를 끊는 일을 수행
			_Accumulate();
			_sequence.Clear();
			return;
		}
		
		// 이하, 표지판이 아닌 경우.
		if (_sequence.Count == 0) {
			_sequence.AddLast(j);
			return;
		}

		Jewel last = _sequence.Last.Value;
		if (last.category == j.category) {
			_sequence.AddLast(j);
		}
		else {
			// 지금까지 쌓인 시퀀스를 이번 루프에서 딸려온 시퀀스로 갱신하는 일
			_Accumulate();
			_sequence.AddLast(j);
		}
	}


	
	/// <summary>
	/// _sequence 의 내용을 차곡차곡 표시
	/// </summary>
	protected virtual	void _Accumulate() {
		// A jewel already in _bangs is a crossing point, so the run is folded into the older
		// sequence holding it. Only unmerged runs are stored as new sequences.
		if (_sequence.Count >= Stage.MIN_MATCH) {
			foreach (Jewel j in _sequence) {
				// _bangs 의 내용을 비교하여 시퀀스 위치 조정
				if (j.swapping) {
					_sequence.swappedJewel = j;
				}
				if (!_bangs.Add(j)) {
					MergeSequence(j, _sequence);
				}					
			}
			if (!_sequence.merged) {
				_setOfSequences.AddLast(_sequence) ;
				_sequence = AllocateSequence() ;
				return ;
			}
				
		}
		_sequence.Clear();
	}

	protected	Sequence	LookupClusters(Jewel j) {
		foreach (Sequence seq in _setOfSequences) {
			if (seq.Contains(j))
				return seq;
		}
		return null ;
	}
	
	/// <summary>
	/// Adds every jewel of seq except the crossing one to the older sequence. For example, a row of
	/// 3 crossing a column of 3 gives one sequence of 5.
	/// </summary>
	protected Sequence MergeSequence(Jewel j, Sequence seq) {
		// _bang 에 이미 들어 있으므로 이 jewel 이 속한 시퀀스가 어떤 시퀀스인지 알아 내야함.
		Sequence old = LookupClusters(j) ;
		if (old == null) {
			Logger.Log("failed to merge sequence. cross point is : " + j) ;
			seq.merged = false;
			return null;
		}
		
		foreach (Jewel each in seq) {
			if (each == j || old.Contains(each))
				continue;
			
			// Another crossing point brings its own earlier run, which joins this one.
			Sequence other = LookupClusters(each) ;
			if (other != null) {
				foreach (Jewel o in other) old.AddLast(o) ;
				_setOfSequences.Remove(other) ;
				continue;
			}
			old.AddLast(each) ;
		}
		
		seq.merged = old.merged = true;
		
		return old ;
	}		
}
