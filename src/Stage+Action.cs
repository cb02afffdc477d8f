/*
 * Holds the per-frame objects a Stage drives: one IAction reading input, a queue of IReactions of
 * which only the head acts, and IPassives that act every frame. PickLhs focuses a landed jewel and
 * hands over to PickRhs, which turns a second tap or a drag into a neighbour and pushes a Swap to
 * the head. The Swap animates, then runs a Match that bangs matches, queues a Fall to refill, or
 * queues a Restore when the swap matched nothing. Several multi-frame reactions keep their current
 * step in a _proceed delegate that their own steps or coroutines replace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Stage {

  #region "IAction"
  /// <summary>
  /// Stage calls Act on its current action once per Update; an action hands over by passing its
  /// successor to Stage.NewAction.
  /// </summary>
  public interface IAction {
    void Act(Stage stage);
  }
  class NoAction : IAction {
    public void Act(Stage s) {
    }
  }
  #region "PickLhs -- Begin a swap operation."
  public class PickLhs: IAction {
    protected static float _feverTime = Time.time + 3.0f;

    public Jewel lhs { get; protected set; }
    UnityEngine.Vector2 _begin;
    Jewel.Focus _focus;
    public Vector2 begin { 
      get { return _begin; } 
      protected set { _begin = value; }
    }
    public PickLhs() {
    }

    /// <summary>
    /// Mouse button state from the previous frame, so only the press edge picks; PickRhs passes it
    /// on so a held button isn't read as a new press.
    /// </summary>
    protected bool _pressed = false;
    public PickLhs(bool pressed) {
      _pressed = pressed;
    }

    /// <summary>
    /// Lets PickRhs continue the gesture with the same jewel, press point and focus marker.
    /// </summary>
    public PickLhs(PickLhs src) {
      lhs = src.lhs;
      begin = src.begin;
      focus = src.focus;
    }

    protected void OnIdle(Stage s) {
    }
    protected void OnTouch(Stage s) {
      _feverTime = Time.time;
    }
    /// <summary>
    /// A picked, landed jewel is focused and the stage switches to a PickRhs built from this one,
    /// so the second half of the swap starts next frame.
    /// </summary>
    public virtual void Act(Stage s) {
      lhs = Pick(s);
      if (!lhs) {
        OnIdle(s);
        return;
      } else {
        OnTouch(s);
        if (!lhs.landed) {
          return;
        }
      }
      FocusIn(lhs);
      s.NewAction(new PickRhs(this));
    }
    /// <summary>
    /// A new focus removes the old marker first, so each picker shows at most one.
    /// </summary>
    public Jewel.Focus focus {
      get {
        return _focus;
      }
      protected set {
        if (_focus) {
          _focus.Remove();
        }
        _focus = value;
      }
    }
    /// <summary>
    /// Tapping the already focused jewel keeps its marker instead of rebuilding it.
    /// </summary>
    protected void FocusIn(Jewel j, PackedSprite marker = null) {
      if (focus && focus.Contains(j)) {
        return;
      }
      focus = new Jewel.Focus(j, marker);
      focus.Load(); 
      j.Add(focus);
    }

    /// <summary>
    /// Only TouchPhase.Began picks; begin keeps the world-space press point for later drag maths.
    /// </summary>
    protected virtual Jewel HandleTouch(Stage s, Touch t) {
      if (t.phase == TouchPhase.Began) {
        begin = Camera.main.ScreenToWorldPoint(t.position);
        Jewel result = s.Pick(begin);
        if (result) {
          result.Touch();
        }
        return result;
      }

      return null;
    }
    /// <summary>
    /// Any touch takes precedence over the mouse. Falling or swapping jewels are discarded, so
    /// callers get only settled jewels or null.
    /// </summary>
    protected Jewel Pick(Stage s) {
      Jewel result = null;
      if (0 < Input.touchCount) {
        result = HandleTouch(s, Input.touches[0]);
      } else {
        result = HandleMouse(s);
      }

      if (!result || !result.landed || result.swapping) {
        return null;
      }

      return result;
    }
    protected virtual Jewel HandleMouse(Stage s) {
      bool pressed = Input.GetMouseButton(0);

      if (!_pressed && pressed) {
        _pressed = true;
        begin = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        return s.Pick(begin);
      } else if (_pressed && !pressed) {
        _pressed = false;
        return null;
      } else {
        return null;
      }
    }
  }
  #endregion

  #region "PickRhs -- To End a swap operation."
  /// <summary>
  /// Finds the partner of the focused lhs from a second tap or a drag starting at begin.
  /// </summary>
  class PickRhs : PickLhs {
    public PickRhs(PickLhs pick) : base(pick) {
    }

    const float adjacencyThreshold = 1161.6001f;

    Vector2 _end;
    public Vector2 end { 
      get { return _end; }
      set { _end = value; }
    }
    /// <summary>
    /// Act uses this so a non-adjacent jewel takes over the selection only on a fresh press, not
    /// while a drag passes over it.
    /// </summary>
    UnityEngine.TouchPhase _phase;
    #region "FocusOut implementation"
    public void FocusOut(Stage s) {
      focus = null;
    }
    #endregion
    /// <summary>
    /// An adjacent partner queues a Swap at the head of the reactions and installs a fresh PickLhs;
    /// a non-adjacent jewel on a press becomes the new lhs instead.
    /// </summary>
    public override void Act(Stage s) {
      Jewel rhs = Pick(s);
      if (!rhs) {
        OnIdle(s);
        return;
      }
      OnTouch(s);
      if (lhs.IsAdjacent(rhs)) {
        // When lhs.HitTest(rhs) fails, TryToCorrect may substitute a neighbouring pair chosen from
        // the press point.
        if (lhs.HitTest(rhs)) {
          FocusOut(s);
        } else {
          TryToCorrect(ref rhs);
          FocusOut(s);
        }
        //
        Swap swap = new Swap(lhs, rhs);
        // Stage.Update reacts only the head, so the swap runs before anything already queued.
        s.AddFirst(swap);
        s.NewAction(new PickLhs(_pressed));
      } else if (_phase == UnityEngine.TouchPhase.Began) {
        lhs = rhs;
        FocusIn(rhs);
      }
    }
    Jewel.Direction _dir;
    /// <summary>
    /// Direction tests x before y: lhs (2, 3) and rhs (2, 2) give Top, a smaller y being higher.
    /// Neighbours of lhs on the press side are tried nearest first; the first passing HitTest in
    /// that direction becomes lhs and its next jewel rhs, else both stay.
    /// </summary>
    protected void TryToCorrect(ref Jewel rhs) {
      if (lhs.x < rhs.x) {
        _dir = Jewel.Direction.Right;
      } else if (lhs.y > rhs.y) {
        _dir = Jewel.Direction.Top;
      } else if (lhs.x > rhs.x) {
        _dir = Jewel.Direction.Left;
      } else if (lhs.y < rhs.y) {
        _dir = Jewel.Direction.Bottom;
      }

      Jewel[] adj = _PickAdjacency(lhs);
      foreach (Jewel j in adj) {
        if (j && j.HitTest(_dir)) {
          lhs = j;
          rhs = j.GetNext(_dir);
          Logger.Log("adjustment = " + _dir);
          return;
        }
      }
    }
    /// <summary>
    /// Moved and Ended turn the drag from begin into a neighbour of lhs, so a swipe alone completes
    /// the swap.
    /// </summary>
    protected override Jewel HandleTouch(Stage s, Touch t) {
      _phase = t.phase;
      if (t.phase == TouchPhase.Began) {
        begin = Camera.main.ScreenToWorldPoint(t.position);
        Jewel result = s.Pick(begin);
        if (result) {
          result.Touch();
        }
        return result;
      } else if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Ended) {
        end = Camera.main.ScreenToWorldPoint(t.position);
        return _Pick(begin, end);
      }
      return null;
    }

    /// <summary>
    /// Picks along the dominant axis once the drag reaches DRAG_DELTA, ties going horizontal.
    /// Example: begin (0, 0), end (30, -10): distance about 31.6 and |30| is not less than |-10|,
    /// so the right neighbour.
    /// </summary>
    private Jewel _Pick(Vector2 begin, Vector2 end) {
      if (Vector2.Distance(begin, end) < DRAG_DELTA) {
        return null;
      }
      Vector2 v = end - begin;
      if (Mathf.Abs(v.x) < Mathf.Abs(v.y)) {
        if (v.y > 0.0f) {
          return lhs.GetNext(Jewel.Direction.Top);
        } else if (v.y < 0.0f) {
          return lhs.GetNext(Jewel.Direction.Bottom);
        }
      } else {
        if (v.x > 0.0f) {
          return lhs.GetNext(Jewel.Direction.Right);
        } else if (v.x < 0.0f) {
          return lhs.GetNext(Jewel.Direction.Left);
        }
      }

      return null;
    }

    /// <summary>
    /// Returns the two side neighbours and the diagonal in begin's quadrant around j, nearest
    /// first; a press below-left gives left, bottom and leftBottom. A press exactly on a line
    /// through the centre leaves all three null.
    /// </summary>
    protected Jewel[] _PickAdjacency(Jewel j) {
      Vector2 diff = this.begin - (Vector2)j.transform.position;
      Jewel[] result = new Jewel[3];
      if (diff.x < 0.0f && diff.y < 0.0f) {
        result[0] = j.left;
        result[1] = j.bottom;
        result[2] = j.leftBottom;
      } else if (diff.x < 0.0f && diff.y > 0.0f) {
        result[0] = j.left;
        result[1] = j.top;
        result[2] = j.leftTop;
      } else if (diff.x > 0.0f && diff.y < 0.0f) {
        result[0] = j.right;
        result[1] = j.bottom;
        result[2] = j.rightBottom;
      } else if (diff.x > 0.0f && diff.y > 0.0f) {
        result[0] = j.right;
        result[1] = j.top;
        result[2] = j.rightTop;
      }

      System.Array.Sort(result, new AdjComparer(begin));
      return result;
    }

    /// <summary>
    /// Missing jewels count as float.MaxValue, so empty slots sort last.
    /// </summary>
    struct AdjComparer : IComparer<Jewel> {
      Vector3 _p;
      public AdjComparer(Vector3 p) {
        _p = p;
      }

      public int Compare(Jewel lhs, Jewel rhs) {
        float l = lhs ? Vector3.Distance(_p, lhs.transform.position) : float.MaxValue;
        float r = rhs ? Vector3.Distance(_p, rhs.transform.position) : float.MaxValue;
        return l.CompareTo(r);
      }
    }

    /// <summary>
    /// Maps the mouse to touch phases: press is Began, hold is Moved, release is Ended; held drags
    /// beyond DRAG_DELTA pick the partner through _Pick.
    /// </summary>
    protected override Jewel HandleMouse(Stage s) {
      Jewel result = null;
      bool pressed = Input.GetMouseButton(0);

      if (!_pressed && pressed) {
        _pressed = true;
        _phase = UnityEngine.TouchPhase.Began;
        Vector3 now = Input.mousePosition;
        if (Vector2.Distance(now, begin) > DRAG_DELTA) {
          begin = Camera.main.ScreenToWorldPoint(Input.mousePosition);
          result = s.Pick(begin);
          if (result) {
            result.Touch();
          }
        }
      } else if (_pressed && pressed) {
        if (Vector2.Distance(Input.mousePosition, begin) > DRAG_DELTA) {
          end = Camera.main.ScreenToWorldPoint(Input.mousePosition);
          result = _Pick(begin, end);
          if (result) {
            result.Touch();
          }
          _phase = UnityEngine.TouchPhase.Moved;
        }
      } else if (!pressed) {
        _phase = UnityEngine.TouchPhase.Ended;
        _pressed = false;
      }

      return result;
    }
  }
  #endregion
  #region "Swap"
  public class Swap: IReaction {
    public Jewel lhs {
      get { return _lhs; }
      set { _lhs = value; }
    } 
    protected Jewel _lhs;

    public Jewel rhs {
      get { return _rhs; }
      set { _rhs = value; }
    }
    protected Jewel _rhs;

    /// <summary>
    /// Running animations; the shared completion delegate continues only at zero, so NewState runs
    /// once, after both jewels arrive.
    /// </summary>
    protected int _count = 0;
    public Swap(Jewel lhs, Jewel rhs) {
      _lhs = lhs;
      _rhs = rhs;
    }

    /// <summary>
    /// Copies with the jewels exchanged; Restore uses this to undo a swap.
    /// </summary>
    public Swap(Swap src) {
      _lhs = src._rhs;
      _rhs = src._lhs;
    }

    /// <summary>
    /// False on Match's banged set means the swap made no match and must be undone.
    /// </summary>
    public bool HitTest(ICollection<Jewel> s) {
      return (s.Contains(_lhs) || s.Contains(_rhs));
    }
    /// <summary>
    /// Pushes a Match holding this swap to the head and reacts it at once, in this frame, before
    /// both jewels get Arrive.
    /// </summary>
    protected virtual void NewState(Stage s) { 
      Jewel.dirty = true;
      Match m = new Match(this);
      s.AddFirst(m);
      m.React(s);
      _lhs.Arrive();
      _rhs.Arrive();
    }

    /// <summary>
    /// Rechecked at react time because the board can change after queueing.
    /// </summary>
    protected virtual bool valid {
      get {
        return _lhs && _rhs && _lhs.IsAdjacent(_rhs) && _lhs.landed && _rhs.landed;
      }
    }

    public bool missed {
      get {
        return (!_lhs.invalid && !_rhs.invalid);
      }
    }

    /// <summary>
    /// Both dest positions are read before Exchange so each jewel animates to the other's old spot;
    /// the swap leaves the queue at once while the animations finish on their own.
    /// </summary>
    public virtual void React(Stage s) {
      if (!valid) {
        Logger.LogWarning("invalid stage.swap.\n" + lhs + "\n" + rhs);
        s.Remove(this);
        return;
      }
      #region "EZAnimation"
      EZAnimation.CompletionDelegate completed = delegate(EZAnimation anim) {
        if (--_count == 0) {
          _lhs.Land();
          _rhs.Land();
          NewState(s);
        }
      };
      
      Vector3 lp = _lhs.dest;
      Vector3 rp = _rhs.dest;

      _lhs.Exchange(_rhs);
      float duration = s._swapDuration;
      EZAnimation.EASING_TYPE easing = EZAnimation.EASING_TYPE.Linear;
      Speaker.instance.Play(SoundTags.Move);
      AnimatePosition.Do(_lhs.gameObject, EZAnimation.ANIM_MODE.To, rp, EZAnimation.GetInterpolator(easing), duration, 0,
          delegate(EZAnimation anim) {
            _count += 1;
            _lhs.Attach((AnimatePosition)anim);
          }, completed);

      AnimatePosition.Do(_rhs.gameObject, EZAnimation.ANIM_MODE.To, lp, EZAnimation.GetInterpolator(easing), duration, 0, 
          delegate(EZAnimation anim) {
            _count += 1;
            _rhs.Attach((AnimatePosition)anim);
          }, completed);
      s.Remove(this);
      #endregion
    }

    public static implicit operator bool(Swap s) {
      return s != null;
    }
  }
  #endregion
  #region "Restore -- recover the last swap"
  public class Restore : Swap {
    public Restore(Swap s) : base(s) {
    }

    /// <summary>
    /// If other reactions are queued it does nothing more; otherwise both jewels arrive and a Match
    /// with no swap is appended, so the reversal is never itself undone.
    /// </summary>
    protected override void NewState(Stage s) {
      if (s.hasMoreReactions) {
        return;
      }
      _lhs.Arrive();
      _rhs.Arrive();
      s.AddLast(new Match());
    }
  }
  #endregion
  #region "Match"
  public class Match: IReaction {
    Swap _swap;
    public Swap swap { get { return _swap; } }
    public int _hitCount = 0;
    public Match() {
      _swap = null;
    }
    public Match(Swap s) {
      _swap = s;
    }

    HashSet<Jewel> _bangs;
    /// <summary>
    /// With matches it bangs them and the match stays queued for the next check; without, free
    /// jewels get a Fall at the head, and otherwise it leaves only if something else is queued, so
    /// alone it remains the idle head.
    /// </summary>
    public void React(Stage s) {
      if (s.judge.Query(out _bangs)) {
        s._scribe.Write(this, s.judge);

        foreach (Jewel j in _bangs) {
          j.Bang();
        }

        s.judge.Record();
      } else if (s.hasFreeJewels) {
        s.AddFirst(new Fall());
      } else if (s.hasMoreReactions) {
        s.Remove(this);
      }

      // A swap is judged only on the first React: if neither jewel banged, a Restore is pushed to
      // swap them back.
      if (_swap) {
        //
        // here first, we operate on the current data
        //
        if (!_swap.HitTest(_bangs)) {
          s._scribe.Write(this, s.judge);
          //
          // and then, update it again w.r.t ...
          //
          s.AddFirst(new Restore(_swap));
        }

        _swap = null; // do not handle a swap again.
      }
    }
  }
  #endregion
  #region "Fall"
  //
  // get a history of jewels separated from the status.
  //
  public class Fall: IReaction {
    public Fall() {
    }
    #region "IReaction Implementation"
    /// <summary>
    /// Applies gravity only if free jewels exist, and always leaves after one call.
    /// </summary>
    public virtual void React(Stage s) {
      if (0 < s.freeJewels.Count) {
        ApplyGravity(s);
      }
      s.Remove(this);
    }
    #endregion
    /// <summary>
    /// Compacts columns, refills with Arrange, and retries up to five times while the refill makes
    /// instant matches; the decrement cancels the later increment so retries aren't counted. It
    /// stops once a move exists, or after more than twenty unmovable refills queues a
    /// PitfallWatchDog.
    /// </summary>
    protected virtual void ApplyGravity(Stage s) {
      PushDown();
      int instantMatch = 0;
      int retries = 0;
      int groupCount = 0;
      while (true) {
        s.Arrange();

        instantMatch = s.instantMatch;
        if (0 < instantMatch && retries < 5) {
          groupCount--;
          retries++;
          Logger.LogWarning(string.Format("{0}.count = {1}, time = {2}", retries, instantMatch, Time.time));
        } else {
          if (s.movable) { // In this case, the jewel order would not be modified
            break;
          } else if (20 < groupCount) {
            s.AddLast(new PitfallWatchDog());
            break;
          }
        }

        // Placed jewels stay in the free list, so clearing their cells lets the next Arrange place
        // them again.
        foreach (Jewel j in s.freeJewels) {
          Jewel.board[j.x, j.y] = null;
        }
        groupCount += 1;
      }
      s._scribe.Write(s);
    }

    void UnifyCategory(Stage s) {
    }
    #region "MatchAdjacentCategory"
    /// <summary>
    /// Gives up to three jewels of a run the category of a cell just outside it, before the lowest
    /// index first; a vertical run at x 2, y 0 to 2 takes board[2, 3]'s category.
    /// </summary>
    void MatchAdjacentCategory(List<Jewel> jewels, Jewel.Category c) {
      if (jewels.Count == 0) {
        return;
      }
      bool isVertical = jewels[0].x == jewels[jewels.Count - 1].x;
      if (isVertical) {
        int min = int.MaxValue;
        int max = int.MinValue;
        foreach (Jewel j in jewels) {
          min = Mathf.Min(min, j.y);
          max = Mathf.Max(max, j.y);
        }
        if (min - 1 >= 0) {
          c = Jewel.board[jewels[0].x, min - 1].category;
        } else if (max + 1 < ROW) {
          c = Jewel.board[jewels[0].x, max + 1].category;
        }
      } else {
        int min = int.MaxValue;
        int max = int.MinValue;
        foreach (Jewel j in jewels) {
          min = Mathf.Min(min, j.x);
          max = Mathf.Max(max, j.x);
        }
        if (min - 1 >= 0) {
          c = Jewel.board[min - 1, jewels[0].y].category;
        } else if (max + 1 < COL) {
          c = Jewel.board[max + 1, jewels[0].y].category;
        }
      }

      int count = 0;
      foreach (Jewel j in jewels) {
        j.category = c;
        if (++count == 3) { break; }
      }
    }
    #endregion

    /// <summary>
    /// Bottom row first, larger y being lower, so lower jewels settle before those above look for
    /// space.
    /// </summary>
    void PushDown() {
      for (int j = 0; j < COL; ++j) {
        for (int i = ROW - 1; 0 <= i; --i) {
          _Reposition(j, i);
        }
      }
    }

    /// <summary>
    /// Moves to the largest empty row below y: at y 2 with rows 3 and 5 empty, 4 and 6 filled, that
    /// is row 5.
    /// </summary>
    void _Reposition(int x, int y) {
      Jewel j = Jewel.board[x, y];
      if (!j) {
        return;
      }
      int m = y;
      for (int k = y + 1; k < ROW; ++k) {
        if (!Jewel.board[x, k]) {
          m = k;
        }
      }

      if (m != y) {
        j.Move(x, m);
      }
    }
  }
  #endregion

  #region "PitfallWatchDog"
  /// <summary>
  /// Waits until every cell holds a landed jewel not swapping; then, with no move, no queued
  /// Refresh and no Hyper3 left, it appends a Refresh. Removing itself as a passive queues a
  /// PassiveRemover.
  /// </summary>
  public class PitfallWatchDog: IPassive {
    public PitfallWatchDog () {
    }

    #region "Check"
    bool stabled {
      get {
        for (int x = 0; x < Jewel.board.GetLength(0); ++x) {
        for (int y = 0; y < Jewel.board.GetLength(1); ++y) {
            Jewel j = Jewel.board[x, y];
            if (!j || !j.landed || j.swapping) {
              return false;
            }
          }
        }

        return true;
      }
    }
    #endregion
    public void React(Stage s) {
      if (!stabled) {
        return;
      }

      if (!s.movable) {
        bool refreshing = false;
        foreach (IReaction r in s._reactions) {
          if (r is Skills.Refresh) {
            refreshing = true;
            break;
          }
        }

        if (!refreshing) {
          bool hasMoreHyper3 = false;
          Jewel j;
          Jewel[,] b = Jewel.board;
          int nx = b.GetLength(0);
          int ny = b.GetLength(1);
          for (int x = 0; x < nx && !hasMoreHyper3; ++x) {
            for (int y = 0; y < ny; ++y) {
              j = b[x, y];
              if (!j || j.category != Jewel.Category.Hyper3) {
                continue;
              }
              hasMoreHyper3 = true;
              break;
            }
          }

          if (!hasMoreHyper3) {
            s.AddLast(new Skills.Refresh());
          }
        }
      }

      s.Remove(this);
    }
  }
  #endregion

  /// <summary>
  /// Counts idle time while the timer runs, nothing falls and input is on, asking for a hint after
  /// three seconds; every three seconds it also animates random idle jewels.
  /// </summary>
  class IdleProcess: Skills.RandomSelector, IPassive {
    float _accumulated = 0;

    #region "IPassive Implementation"
    float _blinkTime = 0;
    public IdleProcess() {
    }
    public void React(Stage s) {
      if (!s.updatingTimer || Jewel.fallingCount != 0) {
        _accumulated = 0.0f;
        return;
      }

      if (s.inputEnabled) {
        _accumulated += Time.deltaTime;
      }

      if (_accumulated > 3.0f) {
        s.Hint();
        _accumulated = 0.0f;
      }

      if (Time.time - _blinkTime > 3.0f) {
        s.StartCoroutine(AnimateRandomly());
        _blinkTime = Time.time;
      }
    }
    private IEnumerator AnimateRandomly() {
      int trial = 0;
      while (trial < 10) {
        // Index 17 maps to cell (17 % 7, 17 / 7) = (3, 2).
        int index = UnityEngine.Random.Range(0, Jewel.board.Length);
        Jewel jewel = Jewel.board[index % Stage.COL, index / Stage.COL];
        // The completion delegate resets the sprite to frame 0 and unregisters itself.
        if (jewel && !jewel.sprite.IsAnimating() && jewel.equipped == 0) {
          jewel.sprite.SetAnimCompleteDelegate(delegate(SpriteBase anim) {
            PackedSprite packed = anim as PackedSprite;
            if (packed) {
              packed.SetCurFrame(0);
            }
            anim.SetAnimCompleteDelegate(null);
          });
          jewel.Animate();
        }

        yield return new WaitForSeconds(UnityEngine.Random.Range(0, 0.5f));
        trial += 1;
      }
    }
    #endregion
  }
  #region "CleanupHypers"
  /// <summary>
  /// Breaks all remaining special jewels in phases held in _proceed: FirstPhase settles falls,
  /// breaks Hyper1 and Hyper2 jewels, then ordinary matches; SecondPhase also breaks Hyper3 jewels
  /// one at a time, waiting for each, then turns input off and leaves.
  /// </summary>
  class CleanupHypers: Fall {
    Action<Stage> _proceed;
    public CleanupHypers() {
      _proceed = FirstPhase;
    }

    /// <summary>
    /// Returns how many matched jewels banged; with none it queues a Fall if free jewels wait.
    /// </summary>
    int BreakNormals(Stage s) {
      HashSet<Jewel> bangs;
      if (s.judge.Query(out bangs)) {
        foreach (Jewel j in bangs) {
          j.Bang();
        }
        s.judge.Record();
      } else if (s.hasFreeJewels) {
        s.AddFirst(new Fall()); 
      }
      return bangs.Count;
    }

    int BreakHypers(Stage s) {
      int count = 0;
      Equipment equip = Equipment.Hyper1Only | Equipment.Hyper2Only;
      Jewel j;
      Jewel[,] b = Jewel.board;
      int nx = b.GetLength(0);
      int ny = b.GetLength(1);
      for (int x = 0; x < nx; ++x) {
        for (int y = 0; y < ny; ++y) {
          j = b[x, y];
          if (j && (j.equipped & equip) != 0) {
            count += 1;
            j.Bang();
          }
        }
      }
      return count;
    }
    /// <summary>
    /// Bangs only the first Hyper3-equipped jewel and parks the phases until it is gone.
    /// </summary>
    int BreakBigHead(Stage s) {
      int count = 0;
      Jewel j;
      Jewel[,] b = Jewel.board;
      int nx = b.GetLength(0);
      int ny = b.GetLength(1);
      for (int x = 0; x < nx; ++x) {
        for (int y = 0; y < ny; ++y) {
          j = b[x, y];
          if (!j || (j.equipped & Equipment.Hyper3Only) == 0) {
            continue;
          }
          count += 1;
          j.Bang();
          s.StartCoroutine(_WaitForBigHead(j));
          return count;
        }
      }
      return count;
    }

    /// <summary>
    /// Resumes SecondPhase 0.25 s after the jewel becomes invalid or 1.5 s pass: invalidated at 0.4
    /// s, play resumes near 0.65 s.
    /// </summary>
    IEnumerator _WaitForBigHead(Jewel j) {
      _proceed = DoNothing;
      
      float started = Time.time;
      while (!j.invalid && (Time.time - started) < 1.5f) {
        yield return null;
      }
      yield return new WaitForSeconds(0.25f);

      _proceed = SecondPhase;
    }

    void DoNothing(Stage s) {
    }
    #region "base.React implementation"

    public override void React(Stage s) {
      _proceed(s);
    }
    #endregion
    /// <summary>
    /// Moves on only after a pass that finds nothing free or falling, no Hyper1 or Hyper2 jewel and
    /// no ordinary match.
    /// </summary>
    void FirstPhase(Stage s) {
      if (0 < s.freeJewels.Count) {
        ApplyGravity(s);
      } else if (0 < Jewel.fallingCount) {
        return;
      } else if (0 < BreakHypers(s)) {
        return;
      } else if (BreakNormals(s) == 0) {
        _proceed = SecondPhase;
      }
    }

    /// <summary>
    /// Tests the category, whereas BreakBigHead tests the equipped flag.
    /// </summary>
    bool hasMoreBigHeads {
      get {
        Jewel j;
        Jewel[,] b = Jewel.board;
        int nx = b.GetLength(0);
        int ny = b.GetLength(1);
        for (int x = 0; x < nx; ++x) {
          for (int y = 0; y < ny; ++y) {
            j = b[x, y];
            if (j && j.category == Jewel.Category.Hyper3) {
              return true;
            }
          }
        }
        return false;
      }
    }
    void SecondPhase(Stage s) {
      if (0 < s.freeJewels.Count) {
        ApplyGravity(s);
      } else if (0 < Jewel.fallingCount) {
        return;
      } else if (BreakNormals(s) == 0) {
        if (BreakHypers(s) == 0) {
          BreakBigHead(s);
          if (!hasMoreBigHeads) {
            s.inputEnabled = false;
            s.Remove(this);
          }
        }
      }
    }
  }
  #endregion
  #region "ReadyGo -- begin game play."
  /// <summary>
  /// Plays the ready then go animation with their sounds, then turns input on, leaves and calls the
  /// callback given to Begin; DoNothing holds it during the ready animation.
  /// </summary>
  class ReadyGo: IReaction {
    Action<Stage> _proceed;
    public Action<Stage> completed { get; private set; }
    public ReadyGo(Action<Stage> started) {
      completed = started;
      _proceed = _Ready;
    }

    void _Ready(Stage s) {
      s.inputEnabled = false;

      Speaker.instance.StopMusic();

      foreach (GameObject go in s._controls._readyGo) {
        go.transform.position = new Vector3(320.0f, -480.0f, -200.0f);
        if (go.active) {
          go.SetActiveRecursively(false);
        }
      }
      Animation anim = s._controls._readyGo[0].animation;
      anim.gameObject.SetActiveRecursively(true);
      anim.Play();
      s.StartCoroutine(_TrackPlaying(anim, () => {
        anim.gameObject.SetActiveRecursively(false);
        _proceed = _Go;
      }));
      Speaker.instance.Play(SoundTags.Ready);
      _proceed = DoNothing;
    }

    void DoNothing(Stage s) {
    }
    void NextReaction(Stage s) {
      s.inputEnabled = true;
      s.Remove(this);

      completed(s);
    }

    /// <summary>
    /// NextReaction is set at once, so input comes on next frame while the go animation finishes.
    /// </summary>
    void _Go(Stage s) {
      Animation anim = s._controls._readyGo[1].animation;
      foreach (Transform trs in anim.transform) {
        trs.localPosition = new Vector3(0, 0, 2);
      }
      anim.gameObject.SetActiveRecursively(true);
      anim.Play();
      Speaker.instance.Play(SoundTags.Start);
      s.StartCoroutine(_TrackPlaying(anim, () => {
        anim.gameObject.SetActiveRecursively(false);
        Speaker.instance.PlayMusic(SoundTags.Music);
      }));
      _proceed = NextReaction;
    }
    /// <summary>
    /// ended runs only after the clip length, any extra playing time and 0.2 s more.
    /// </summary>
    IEnumerator _TrackPlaying(Animation anim, System.Action ended) {
      float length = anim.clip.length;
      yield return new WaitForSeconds(length);
      while (anim.isPlaying) {
        yield return null;
      }
      yield return new WaitForSeconds(0.2f);
      ended();
    }
    #region "base.React implementation"
    public void React(Stage s) {
      _proceed(s);
    }
    #endregion
  }
  #endregion
  #region "WaitForTimeAttackResult"
  /// <summary>
  /// Time-attack ending: input off, a Match settles the board, jewels play their surprise, banners
  /// run, hypers are cleared through CleanupHypers and post-process steps run before the result is
  /// sent.
  /// </summary>
  public class WaitForTimeAttackResult: IReaction {
    Action<Stage> _proceed;
    public WaitForTimeAttackResult() {
      _proceed = (s) => {
        s.inputEnabled = false;
        s.automatorEnabled = false;
        s.AddFirst(new Match());
        _proceed = WaitForFallingJewels;
      };
    }
    void DoNothing(Stage s) {
    }

    #region "IReaction Implementation"
    public void React(Stage s) {
      _proceed(s);
    }
    void WaitForFallingJewels(Stage s) {
      if (Jewel.fallingCount == 0) {
        _proceed = Surprize;
      }
    }
    #endregion
    public void Surprize(Stage s) {
      Jewel j;
      Jewel[,] board = Jewel.board;
      for (int x = 0; x < board.GetLength(0); ++x) {
        for (int y = 0; y < board.GetLength(1); ++y) {
          j = board[x, y];
          if (!j) {
            Logger.LogError("j == null");
            continue;
          }

          j.Surprize();
        }
      }
      _proceed = DoNothing;

      Speaker.instance.StopMusic();
      Speaker.instance.Play(SoundTags.Timeup);

      StageControl sc = s._controls;
      sc._brown.state = Brown.State.Idle;
      
      if (sc._items.HasFlag(CalvirixItem.LastSpurt)) {
        Scoreboard.instance.Multiply(2);
      }

      s.StartCoroutine(_NextStep(s._controls._timeup[0], 0.3f, () => {
        _proceed = ClearHypers;
      }));
    }

    /// <summary>
    /// Plays the sprite under a temporary parent, waiting at most about one second past the clip,
    /// and delays the scoreboard by clip + duration + 0.55 s (1.2 + 0.3 + 0.55 = 2.05 s) before
    /// restoring the sprite and calling completed.
    /// </summary>
    IEnumerator _NextStep(PackedSprite sprite, float duration, System.Action completed) {
      Vector3 startAt = sprite.transform.position;
      Transform parent = sprite.transform.parent;
      //
      // save prev state.
      //
      GameObject go = new GameObject("parent");
      go.transform.position = new Vector3(320f, -450f, -250f);

      sprite.transform.parent = go.transform;
      sprite.transform.position = new Vector3(320f, -450f, -350f);
      sprite.gameObject.SetActiveRecursively(true);
      Animation anim = sprite.animation;

      if (anim) {
        anim.Play();
        yield return new WaitForSeconds(anim.clip.length);

        float started = Time.time;
        while (anim.isPlaying) {
          yield return null;
          if ((Time.time - started) > 1.0f) {
            break;
          }
        }
        if (anim.isPlaying) {
          anim.Stop();
        }
        Scoreboard.instance.DelayTime(anim.clip.length + duration + 0.55f);
      }
      sprite.gameObject.SetActiveRecursively(false);
      yield return new WaitForSeconds(duration);

      sprite.transform.parent = parent;
      sprite.transform.position = startAt;
      GameObject.Destroy(go);
      completed();
    }
    bool hasHypers {
      get {
        for (int x = 0; x < Jewel.board.GetLength(0); ++x) {
          for (int y = 0; y < Jewel.board.GetLength(1); ++y) {
            Jewel j = Jewel.board[x, y];
            if (j && j.hyper) {
              return true;
            }
          }
        }

        return false;
      }
    }
    /// <summary>
    /// With hypers left, unequipped jewels freeze on their category frame and hypers break after
    /// the bonus banner; otherwise they break at once. Send follows either way.
    /// </summary>
    public void ClearHypers(Stage s) {
      s._instantMatchEnabled = true;
      if (hasHypers) {
        #region "Make leftover hypers RED again."
        Jewel j;
        Jewel[,] board = Jewel.board;
        for (int x = 0; x < board.GetLength(0); ++x) {
          for (int y = 0; y < board.GetLength(1); ++y) {
            j = board[x, y];
            if (!j || j.equipped != 0) {
              continue;
            }

            j.sprite.PlayAnim((int)j.category);
            j.sprite.PauseAnim();
          }
        }
        #endregion

        Speaker.instance.Play(SoundTags.LastBonus);

        StageControl sc = s._controls;
        s.StartCoroutine(_NextStep(sc._timeup[1], 0.5f, () => {
          s.BreakAllHypers();
          _proceed = Send;
        }));
        _proceed = DoNothing;
      } else {
        s.BreakAllHypers();
        _proceed = Send;
      }
    }

    /// <summary>
    /// PostProcess is pushed to the head until the list is empty; only then is the result sent.
    /// </summary>
    public void Send(Stage s) { // and restore
      if (0 < s.postProcess.Count) {
        s.AddFirst(new PostProcess());
      } else {
        Scoreboard.instance.SendResult();
        UIManager.instance.UnlockInput();
        _proceed = DoNothing;
      }
    }
  }
  #endregion
  #region "PostProcess"
  class PostProcess: IReaction {
    public PostProcess() {
    }
    public void React(Stage s) {
      if (0 < s.postProcess.Count) {
        s.postProcess[0](s);
        s.postProcess.RemoveAt(0);
      } else {
        s.Remove(this);
      }
    }
  }
  #endregion
  #endregion
  #region "IReaction"

  /// <summary>
  /// Only the head reacts each frame, so a reaction holds back those behind it until it removes
  /// itself.
  /// </summary>
  public interface IReaction {
    void React(Stage stage);
  }
  class NoReaction: IReaction {
    public NoReaction() {
    }

    public void React(Stage s) {
    }
  }

  public interface IPassive {
    void React(Stage s);
  }
  #endregion
  #region "Inner Types"
  /// <summary>
  /// Snapshot taken when a HyperBang is created, so the explosion still knows the jewel's cell
  /// after it changes.
  /// </summary>
  public struct Block {
    public Transform transform;
    Jewel _j;
    private int _x;
    public int x { 
      get { return _x; }
      set { _x = value; }
    }
    private int _y;
    public int y { 
      get { return _y; } 
      set { _y = value; }
    }
    public Jewel.Category category;
    public Equipment equipped { get; set; }
    public bool invalid {
      get {
        return y < 0;
      }
    }

    public void Copy(Jewel j) {
      _j = j;
      x = j.x;
      y = j.y;
      category = j.category;
      transform = j.transform;
      equipped = j.equipped;
    }
    /// <summary>
    /// Yields the copied jewel, or null once invalid; with no copied jewel it reads the board at
    /// the stored cell.
    /// </summary>
    public static implicit operator Jewel(Block m) {
      if (m._j) {
        return m._j.invalid ? null : m._j;
      }
      return Jewel.board[m.x, m.y];
    }
  }
  #endregion
  #region "HyperBang"
  /// <summary>
  /// First React plays the sound and starts the Stage coroutine for the equipment, which removes
  /// this reaction; DoNothing times out after three seconds of running timer.
  /// </summary>
  public class HyperBang: IReaction {
    public Block _block;
    Action<Stage> _proceed;
    float _age = 0;
    /// <summary>
    /// Jewels whose fragments are already blowing get a reaction that just removes itself.
    /// </summary>
    public HyperBang (Jewel j) {
      _block.Copy(j);
      if (j.category == Jewel.Category.Hyper3) {
        j.sprite.PauseAnim();
      } else if (j.fragments.blowing) {
        _proceed = delegate(Stage s) {
          s.Remove(this);
        };
        return;
      } else { // jewels landing on it had been unlocked.
        j.fragments.Load();
        j.locked = false;
      }

      _proceed = FirstHit;
    }
    public HyperBang (Jewel j, Equipment e) {
      _block.Copy(j);
      _block.equipped = e;
      _proceed = FirstHit;
    }

    void FirstHit(Stage s) {
      Bang(s);
      ConsumeMoreHypers(s);
      _proceed = DoNothing;
    }
    public override string ToString() {
      return "Stage+HyperBang" + ", cat = " + _block.category + ", x = " + _block.x + ", y = " + _block.y;
    }
    void DoNothing(Stage s) {
      if (s.updatingTimer) {
        _age += Time.deltaTime;
      }
      if (_age > 3.0f) {
        Logger.LogWarning("escape 'hyperbang.react'");
        s.Remove(this);
      }
    }
    public void React(Stage s) {
      _proceed(s);
    }
    public bool consumed {
      get {
        return _block.category == Jewel.Category.Max;
      }
    }
    /// <summary>
    /// hasMoreReactions guarantees a second node; if it is an unconsumed HyperBang this one leaves
    /// so the next explosion starts while this coroutine continues.
    /// </summary>
    void ConsumeMoreHypers(Stage s) {
      if (s.hasMoreReactions) {
        HyperBang hb = s._reactions.First.Next.Value as HyperBang;
        if (hb != null && !hb.consumed) {
          s.Remove(this);
        }
      }
    }
    /// <summary>
    /// Coroutines are started by name, so these strings must match Stage method names.
    /// </summary>
    void Bang(Stage s) {
      switch (_block.equipped) {
        case Equipment.Hyper1:
          Speaker.instance.Play(SoundTags.HyperExp1);
          s.StartCoroutine("AnimateOrange", this);
          break;
        case Equipment.Hyper2:
          Speaker.instance.Play(SoundTags.HyperExp2);
          s.StartCoroutine("AnimateViolet", this);
          break;
        case Equipment.Hyper3:
          Speaker.instance.Play(SoundTags.HyperExp3);
          s.StartCoroutine("AnimateYellow", this);
          break;
        default:
          Logger.LogWarning("do not make this case.");
          break;
      }
    }
  }
  #endregion

  #region "Wave"
  public abstract class Wave: IReaction {
    protected Action<Stage> _proceed;

    public int taskCount { get; protected set; } 
    
    public Wave() {
      _proceed = DoNothing;
    }

    protected void DoNothing(Stage s) {
    }

    public virtual void React(Stage s) {
      _proceed(s);
    }

    /// <summary>
    /// Breadth-first spread: visit fills next from each jewel of the current ring, the sets swap,
    /// and interval seconds pass; it ends when a ring adds nothing.
    /// </summary>
    protected IEnumerator _DoWave(Jewel offset, float interval, Action<Jewel, JewelSet> visit) {
      taskCount += 1;

      JewelSet list = new JewelSet();
      JewelSet next = new JewelSet();
      list.Add(offset);

      while (list.Count > 0) {
        foreach (Jewel j in list) {
          if (!j) {
            continue;
          }
          visit(j, next);
        }
        JewelSet temp = next;
        next = list;
        list = temp;
        next.Clear();

        yield return new WaitForSeconds(interval);
      }
      taskCount -= 1;
      OnCompleted();
    }

    protected abstract void OnCompleted();
  }
  #endregion

  #region "RotateAll"
  /// <summary>
  /// Each ring adds right and bottom neighbours, so ring n holds cells with x + y = n, 80 ms apart.
  /// </summary>
  public class RotateAll: Wave {
    public RotateAll() {
      _proceed = Work;
    }

    private void Work(Stage s) {
      s.StartCoroutine(_DoWave(
        Jewel.board[0, 0],
        80.0f * 0.001f,
        delegate (Jewel j, JewelSet next) {
          if (j.transform.childCount == 0) {
            j.Animate();
          }
          next.Add(j.right);
          next.Add(j.bottom);
        }
      ));
      _proceed = delegate (Stage stage) { };
    }

    protected override void OnCompleted() {
      _proceed = delegate(Stage stage) {
        stage.Remove(this);
      };
    }
  }
  #endregion
}
