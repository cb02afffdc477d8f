/*
 * Owns the board and drives play. _Start fills a pool of jewels once, Begin resets the queues and
 * builds a starting board free of matches, and Update each frame ticks the simulator, lets the
 * current IAction read input, reacts only the head of a linked list of IReactions and then runs
 * every IPassive. Reactions are queued at either end, and Remove refills the list with a Match
 * when it would become empty. Skill entry points enqueue Skills reactions, and three coroutines,
 * started by name from HyperBang, play the hyper explosions and remove their HyperBang when done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Stage : CaramelBehaviour
  , ISkills {

  //=== Stage ===
  System.Random _random = new System.Random();
  
#region "Constant Fields"
  public const int ROW = 7;
  public const int COL = 7;
  public const int CAPACITY = ROW * COL;
  /// <summary>
  /// Minimum drag length before PickRhs turns a drag into a partner.
  /// </summary>
  public const float DRAG_DELTA = 20;
  public const int MIN_MATCH = 3;

  const float SCREENW = 640.0f;
  const float SCREENH = 960.0f;
#endregion
#region "Public Exported Shit"
  public Flyweights _flyweights = null;
  public Flyweights _hyperEffects = null;

  /// <summary>
  /// Passed to each Skills.Hint created by Hint.
  /// </summary>
  public int _hints = 1;

  /// <summary>
  /// While false, instantMatch reports 0, so Fall never retries refills; Setup clears it and
  /// ClearHypers sets it.
  /// </summary>
  public bool _instantMatchEnabled = false;
  public bool _updatingTimer = false;

  public Color[] _fragmentColors = new Color[]{
      new Color(1f, 0f, 0f, 1f),
      new Color(0.86f, 0.74f, 0f, 1f),
      new Color(0.12f, 0.59f, 0f, 1f),
      new Color(0f, 0.24f, 1f, 1f),
      new Color(0.35f, 0f, 0.59f, 1f),
      new Color(1f, 1f, 1f, 1f),
      new Color(1f, 0.2f, 0f, 1f),
    };
  public Color[] _flashColors = new Color[]{
    new Color32(255, 000, 000, 255), //red
    new Color32(249, 255,  34, 255), //yellow
    new Color32(101, 255,  34, 255), //green
    new Color32(000, 000, 255, 255), //blue
    new Color32(255, 000, 251, 255), //violet
    new Color32(255, 255, 255, 255), //white
    new Color32(254,  67, 000, 255), //orange
  };
  public int _pendingReactons = 0;
  public string _actionName = "?";
  public string _reactionName = "?";
  public int _freeJewelCount = 0;
  public int _fallingCount = 0;
  public int _validMatch = 0;
  /// <summary>
  /// Seconds each Swap animation takes.
  /// </summary>
  public float _swapDuration = 0.15f;
  #endregion
  #region "Private Fields"

  // member variables
  // queued tasks.

  List<Jewel> _freeJewels = new List<Jewel>(CAPACITY); 

  // event handling
  public StageControl _controls = null;
  #region "Public Event Handling"
  public bool _inputEnabled = false;
  /// <summary>
  /// Turning input on installs a PickLhs only over a NoAction, so a selection in progress survives;
  /// turning it off always installs NoAction, cancelling any pick.
  /// </summary>
  public bool inputEnabled {
    get { return _inputEnabled; }
    set {
      if (value) {
        if (_action is NoAction) {
          NewAction(new PickLhs());
        }
      } else {
        NewAction(new NoAction());
      }
      _inputEnabled = value;
    }
  }
  #endregion

  bool _blinded = false;

  public bool updatingTimer {
    get { return _updatingTimer; }
    set { _updatingTimer = value; }
  }

  public List<Jewel> freeJewels {
    get {
      return _freeJewels;
    }
  }


  public bool hasFreeJewels {
    get {
      return 0 < _freeJewels.Count;
    }
  }

  /// <summary>
  /// True when something besides the head is queued; Match, Restore and HyperBang check it.
  /// </summary>
  public bool hasMoreReactions {
    get {
      return 1 < _reactions.Count;
    }
  }
  #region "Action-Reaction"
  public bool _drawTestingGui = true;
  // what stage should do next.
  IAction _action = null;

  public Camera _camera = null;
  public bool _automatorEnabled = false;
  public bool _automatorFirst = true;
  public bool _automatorKnowsBigHead = false;
  public float _automatorInterval = 1.0f;
  #endregion
  // a reaction can add a next reaction.
  LinkedList<IReaction> _reactions = new LinkedList<IReaction>();

  LinkedList<IPassive> _passives = new LinkedList<IPassive>();

  IJudge _judge = null;
  public IScribe _scribe = null;
  #endregion

  /// <summary>
  /// System.Random.Next excludes its upper bound, so with _maxCategory 7 this yields categories 0
  /// to 6.
  /// </summary>
  public Jewel.Category randomCategory {
    get {
      return (Jewel.Category)_random.Next(0, _maxCategory);
    }
  }

#region "Locator"
  /// <summary>
  /// Adds the jewel's board offset to the stage position without applying rotation or scale.
  /// </summary>
  public Vector3 WorldPosition(int x, int y) {
    Vector3 p = transform.position;
      p += Jewel.Position(x, y);
    return p;
  }
#endregion
#region "MonoBehaviour Templates"
  void Awake() {
  }

  /// <summary>
  /// Fits the viewport, then runs _Start on the UIManager unless the pool is already prepared.
  /// </summary>
  void Start() {
    AdjustViewPortSize(_camera);
    if (UIManager.Exists()) {
      UIManager.instance.warnOnNonUiHits = false;
    }
    if (!started) {
      UIManager.instance.StartCoroutine(_Start());
    }
  }
  #region "For PostProcess"
  List<Action<Stage>> _postProcess = new List<Action<Stage>>();
  public List<Action<Stage>> postProcess {
    get {
      return _postProcess;
    }
  }
  #endregion 
  #endregion
  #region "Coroutines"
  /// <summary>
  /// A NoAction and NoReaction are installed before the first yield so Update has something to
  /// call; the pool is filled only after both flyweight sets and, if enabled, the speaker have
  /// started.
  /// </summary>
  public IEnumerator _Start() {
    NewAction(new NoAction());
    AddFirst(new NoReaction());

    Jewel.NewStage(this);

    while (!_flyweights.started) {
      yield return null;
    }
    while (!_hyperEffects.started) {
      yield return null;
    }
      
    if (Speaker.instance.enabled) {
      while (!Speaker.instance.started) {
        yield return null;
      }
    }


    //
    //++ create a list of free jewels.
    //
    for (int i = 0; i < CAPACITY; ++i) {
      // CAPACITY is 7 × 7 = 49 jewels, each from flyweight slot 0 and parented to the stage.
      GameObject go = (GameObject) _flyweights.Acquire(0);
      Jewel j = go.GetComponent<Jewel>();
      if (!j) {
        Logger.LogError("unable to find a jewel component.");
      }
      j.transform.parent = transform;
      _freeJewels.Add(j);
    }
    started = true;
  }
  public bool started { get; private set; }
  #endregion
  #region "Coroutines -- Standalone"
  /// <summary>
  /// Stops coroutines and clears reactions, passives and simulator tickables, so nothing from an
  /// earlier round continues.
  /// </summary>
  void Setup() {
    StopAllCoroutines();
    _reactions.Clear();
    _passives.Clear();
    Jewel.simulator.tickables.Clear();
    _instantMatchEnabled = false;
  }

  /// <summary>
  /// The judge must exist before NewBoard, which calls Store and Query on it; jewels are snapped to
  /// dest, then ReadyGo is appended and IdleProcess added directly as a passive. A mode other than
  /// CLASSIC or TIMEATTACK keeps the previous judge.
  /// </summary>
  public void Begin(Action<Stage> started) {
    Logger.LogWarning("Stage.Begin");

    Speaker.instance.StopLoop(SoundTags.MAX);

    Setup();

    switch (Scoreboard.instance.mode) {
      case GAME_MODE.CLASSIC:
        _judge = new JudgeWithClassic(this);
        break;
      case GAME_MODE.TIMEATTACK:
        _judge = new JudgeWithTimeAttack(this);
        break;
    }
    Scoreboard.instance.Reset();

    _scribe = new Scribe();
      
    #region "Initial Board Created in Background"
    NewBoard((Jewel j) => {
      j.transform.localPosition = j.dest;
    });
    #endregion

    _scribe.Begin();

    _controls.Setup(this);

    AddLast(new ReadyGo(started));

    _passives.AddLast(new IdleProcess());
  }


  #region "NewBoard -- where flyweights are applied to"
  /// <summary>
  /// Unloads the board if any jewel is in use, fills every empty cell, and then repeats until the
  /// judge finds no match and some jewel can move: matched jewels are read anew, and an unmovable
  /// board reads every free jewel anew and arranges again. After five real seconds it gives up and
  /// queues a PitfallWatchDog. Placed jewels are then dispatched, passed to put, taken off the free
  /// list and written, and the judge state from Store is restored.
  /// </summary>
  public void NewBoard(Action<Jewel> put) {
    _judge.Store();

    #region "free jewels."
    if (freeJewels.Count < CAPACITY) {
      for (int x = 0; x < Jewel.board.GetLength(0); ++x) {
        for (int y = 0; y < Jewel.board.GetLength(1); ++y) {
          Jewel j = Jewel.board[x, y];
          if (j && !j.invalid) {
            j.Unload();
          }
        }
      }
    }
    #endregion

    Arrange();

    //
    // we will do "create a board whose color don't break."
    // where we wouldn't meet 'hitech black-out memes.'
    //
    HashSet<Jewel> bangs;
    // 
    // -- Judge what jewels we would erase in this turn. 
    // -- So, before composing a run, you need to store cueues of jewels, which 
    // -- means we can remove some jewels that we previously referred to two times.
    // -- In normal game play, we don't see those amount of jewels. 
    //
    float started = Time.realtimeSinceStartup;
    while (true) {
      if (!judge.Query(out bangs)) {
        if (movable) {
          break;
        } else {
          // The board is full, so Arrange alone changes nothing: every jewel is read anew.
          foreach (Jewel j in _freeJewels) {
            _scribe.Read(j);
          }
          Arrange();
        }
      }

      // Real time, unaffected by Time.timeScale.
      if (Time.realtimeSinceStartup - started > 5.0f) {
        Logger.LogError("unable to prepare the board in time.");
        AddLast(new PitfallWatchDog());
        break;
      }

      //
      // To make it sure that we won't have 130k worth of category allocations.
      //
      foreach (Jewel j in bangs) {
        _scribe.Read(j);
      }
      Jewel.dirty = true;
    }
    //
    // now that we have a stable configuration of shit,
    // apply this form to a board.
    //

    //
    // put every jewel in a board into render queue.
    for (int x = 0; x < Jewel.board.GetLength(0); ++x) {
      for (int y = 0; y < Jewel.board.GetLength(1); ++y) {
        Jewel j = Jewel.board[x, y];
        if (!j) {
          continue;
        }

        j.Dispatch();

        put(j);

        // A jewel leaves the free list only here, once it is on the board.
        _freeJewels.Remove(j);
        _scribe.Write(j);
      }
    }

    _judge.Restore();
  }

  #region "SynthesizeNewBoard"

  /// <summary>
  /// True when at least one jewel reports movable; false on an empty board.
  /// </summary>
  bool movable {
    get {
      for (int x = 0; x < Jewel.board.GetLength(0); ++x) {
        for (int y = 0; y < Jewel.board.GetLength(1); ++y) {
          Jewel j = Jewel.board[x, y];
          if (j && j.movable) {
            return true;
          }
        }
      }

      return false;
    }
  }

  /// <summary>
  /// Jewels the judge would bang right now, or 0 while instant matching is off; Fall uses it to
  /// retry refills.
  /// </summary>
  int instantMatch { 
    get {
      if (!_instantMatchEnabled) {
        return 0;
      }

      HashSet<Jewel> bangs;
      judge.Query(out bangs);
      return bangs.Count;
    }
  }

  /// <summary>
  /// Sums each landed jewel's matchCount; empty and falling cells add nothing.
  /// </summary>
  public int matchCount {
    get {
      int count = 0;
      for (int x = 0; x < COL; ++x) {
        for (int y = 0; y < ROW; ++y) {
          Jewel j = Jewel.board[x, y];
          if (!j || !j.landed) {
            continue;
          }
          count += j.matchCount;
        }
      }

      return count;
    }
  }

  #region "Jewel.Category _maxCategory"
  public int _maxCategory = 7;
  #endregion
  /// <summary>
  /// Fills empty cells column by column, bottom row first, with free jewels taken in list order but
  /// not removed. Each jewel starts above its cell: gaps in a column get heights 0, H, 2H in the
  /// order found, each raised to one H above the jewel below if that is higher, and x is the column
  /// centre. Returns the count placed.
  /// </summary>
  int Arrange() {
    if (_freeJewels.Count == 0) {
      return 0;
    }
    int count = 0;

    int freeCount = 0;
    const float width = Jewel.W;
    const float height = Jewel.H;

    for (int x = 0; x < COL; ++x) {
      float yf = 0.0f;
      // to calculate yf
      int yi = -1;

      for (int h = ROW - 1; 0 <= h; --h) {
        if (Jewel.board[x, h]) {
          continue;
        }
        // Running short of free jewels returns early, leaving later cells empty and Jewel.dirty
        // unset.
        if (_freeJewels.Count <= freeCount ) {
          Logger.LogWarning("unable to find jewels");
          return count;
        }
        Jewel j = _freeJewels[freeCount++];
        j.Load(x, h);
        _scribe.Read(j);

        yf = (yi += 1) * height;
        Jewel b = j.bottom;
        if (b) {
          yf = Mathf.Max(b.transform.localPosition.y + height, yf);
        }
        j.transform.localPosition = new Vector3(x * width + (width * 0.5f), yf, 0);
        count += 1;
      }
    }
    Jewel.dirty = true;

    return count;
  }
  #endregion
  #endregion
  #endregion
#region "Action and Reaction"

  #region "MinMax"
  /// <summary>
  /// Unlocks every locked jewel with a flash and clears the Lock obstacle.
  /// </summary>
  public void Unlock() {
    for (int x = 0; x < Jewel.board.GetLength(0); ++x) {
      for (int y = 0; y < Jewel.board.GetLength(1); ++y) {
        Jewel j = Jewel.board[x, y];
        if (j && j.locked) {
          j.flash.Load();
          j.locked = false;
        }
      }
    }
    Scoreboard.instance.Clear(Obstacle.Lock);
  }
  #endregion

  public void Refresh() {
    AddLast(new Skills.Refresh());
  }

  public bool blinded {
    get { return _blinded; }
    private set { _blinded = value; }
  }

  /// <summary>
  /// blinded makes Blind and Unblind act only on a real change, so each animation is queued once.
  /// </summary>
  public void Blind() {
    if (blinded) {
      return;
    }

    blinded = true;
    AddLast(new Skills.BlindAnimation(true));
  }

  public void Unblind() {
    if (!blinded) {
      return;
    }

    blinded = false;
    AddLast(new Skills.BlindAnimation(false));
    Scoreboard.instance.Clear(Obstacle.Blind);
  }
  /// <summary>
  /// The previous action is dropped; the new one acts from the next Update.
  /// </summary>
  public void NewAction(IAction action) {
    _action = action;
  }
  /// <summary>
  /// NewFirst replaces the head and NewLast moves the replacement to the end; both call
  /// RemoveFirst, which throws on an empty list.
  /// </summary>
  public void NewFirst(IReaction reactor) {
    _reactions.RemoveFirst();
    _reactions.AddFirst(reactor);
  }
  public void NewLast(IReaction reaction) {
    _reactions.RemoveFirst();
    _reactions.AddLast(reaction);
  }
  public void AddFirst(IReaction reaction) {
    _reactions.AddFirst(reaction);
  }
  #region "Reaction Queueing"
  public void AddLast(IReaction reaction) {
    _reactions.AddLast(reaction);
  }

  /// <summary>
  /// Removing the last reaction queues a Match, so Update always finds a head after a removal;
  /// returns whether the reaction was found.
  /// </summary>
  public bool Remove(IReaction reaction) {
    bool result = _reactions.Remove(reaction);
    if (_reactions.Count == 0) {
      AddLast(new Match());
    }
    return result;
  }

  public bool Contains(IReaction reaction) {
    if (_reactions.Count == 0) {
      return false;
    }
    return _reactions.Contains(reaction);
  }

  #endregion
  #region "Pick"
  //
  // to handle player input.
  //
  public Jewel Pick(Vector3 point) {
    Vector3 lp = transform.InverseTransformPoint(point);

    // Example: local point (100, -100) gives x = floor(100 / 88) = 1 and y = floor(-56 / -88) = 0,
    // cell (1, 0); points outside the 7 × 7 grid return null.
    int x = Mathf.FloorToInt(lp.x / 88f);
    int y = Mathf.FloorToInt((lp.y + 44f) / -88f);
    if (COL <= x || ROW <= y || x < 0 || y < 0) {
      return null;
    }
    return Jewel.board[x, y];
  }
  #endregion
#endregion
  #region "Update"
  /// <summary>
  /// Order each frame: the scoreboard delay grows while free jewels exist, the simulator ticks, the
  /// action reads input, the head reaction reacts, and then every passive.
  /// </summary>
  void Update() {
    if (hasFreeJewels) {
      Scoreboard.instance.DelayTime(Time.deltaTime);
    }
    Jewel.simulator.React(this);
    _action.Act(this);

    _reactions.First.Value.React(this);

    // PassiveInserter and PassiveRemover change _passives during the reaction step, before this
    // loop, so the loop's enumerator stays valid.
    foreach (var p in _passives) {
      p.React(this);
    }
  }
  #endregion
  #region "OnDisable"
  /// <summary>
  /// Unloads every jewel still on the board.
  /// </summary>
  void OnDisable() {
    for (int x = 0; x < Jewel.board.GetLength(0); ++x) {
      for (int y = 0; y < Jewel.board.GetLength(1); ++y) {
        Jewel j = Jewel.board[x, y];
        if (j) {
          j.Unload();
        }
      }
    }
  }

  #endregion

  #region "AdjustViewPortSize"
  //
  // fit a board to window client.
  //
  static void AllocClearCamera() {
    // get camera reference
    GameObject cameraO = GameObject.Find("/Clearer");
    // Reused if present; otherwise a camera with depth -100 that renders no layers and only clears
    // to a solid colour fills the area around the letterboxed viewport.
    Camera clearer = null;
	  if (cameraO == null) {
		  // create the clear camera
		  cameraO = new GameObject("Clearer");
		  clearer = cameraO.AddComponent<Camera>();
		  clearer.isOrthoGraphic = true;
		  clearer.cullingMask = 0;
		  clearer.clearFlags = CameraClearFlags.SolidColor;
		  clearer.backgroundColor = new Color32(48, 23, 6, 255);
		  clearer.depth = -100;
	  }
  }

  public static void AdjustViewPortSize() {
    AdjustViewPortSize(Camera.main, SCREENW / SCREENH);
  }

  public static void AdjustViewPortSize(Camera camera) {
    AdjustViewPortSize(camera, SCREENW / SCREENH);
  }

  /// <summary>
  /// Centres a viewport of the given aspect. Example: a 640 × 1136 screen (aspect 0.563) is taller
  /// than 0.667, so rwy = 960 / 1136 = 0.845 and the rect starts at y about 0.08. An exact aspect
  /// match returns early, before the clearer is made.
  /// </summary>
  public static void AdjustViewPortSize(Camera camera, float aspect) {
    // get screen aspect
    float aspectScreen = (float)Screen.width / (float)Screen.height;
    //
    // get game world aspect
    float aspectWorld = aspect;
    if (aspectScreen == aspectWorld) {
      return;
    }

    if (aspectScreen > aspectWorld) {
      // to calculate the world width for the screen aspect
      float cy = Screen.height / SCREENH;
      float cwx = SCREENW * cy;
      float rwx = cwx / Screen.width;
      camera.rect = new Rect((1f-rwx)*0.5f, 0f, rwx, 1f);
    } else {
      // to calculate the world width for the screen aspect
      float cx = Screen.width / SCREENW;
      float cwy = SCREENH * cx;
      float rwy = cwy / Screen.height;
      camera.rect = new Rect(0f, (1f-rwy)*0.5f, 1f, rwy);
    }

    AllocClearCamera();
    // if it is an interior, camera.clearFlags will be overridden.
    camera.clearFlags = CameraClearFlags.Nothing;
  }
  /// <summary>
  /// Only a screen narrower than 640:960 enlarges the orthographic size: aspect 0.5 gives 0.667 /
  /// 0.5 × 480 = 640.
  /// </summary>
  void AdjustOrthographicSize() {
    const float TARGET_ASPECT = SCREENW / SCREENH;
    float aspect = (float)Screen.width / (float)Screen.height;

    float under = TARGET_ASPECT / aspect;
    if (TARGET_ASPECT > aspect) {
      _camera.orthographicSize = under * SCREENH * 0.5f;
    }
  }
  #endregion
  #region "Skills"

  public bool automatorEnabled { 
    get { 
      return false;
    } 
    set { 
    }
  }

  /// <summary>
  /// Hints and drop refreshes go to the head of the queue; hyperize, lock and refresh are appended.
  /// </summary>
  public void RefreshDrops() {
    AddFirst(new Skills.RefreshDrops());
  }

  public void Hint() {
    AddFirst(new Skills.Hint(_hints));
  }

  public void MakeHyper() {
    MakeHyper(Jewel.Category.Max);
  }

  public void MakeHyper(Jewel.Category c) {
    AddLast(new Skills.Hyperize(c));
  }

  public void Lock() {
    Lock(1);
  }

  public void Lock(int count) {
    AddLast(new Skills.Lock(count));
  }

  /// <summary>
  /// Despite the name it queues a PassiveInserter at the head; the passive joins the list when that
  /// runs.
  /// </summary>
  public void AddLast (IPassive skill) {
    AddFirst(new PassiveInserter(skill));
  }
  class PassiveInserter: IReaction {
    IPassive _passive = null;
    public PassiveInserter (IPassive passive) {
      _passive = passive;
    }
    /// <summary>
    /// After adding the passive and leaving, it reacts the new head in the same frame; Remove
    /// guarantees a head exists.
    /// </summary>
    public void React(Stage s) {
      s._passives.AddLast(_passive);
      s.Remove(this);

      s._reactions.First.Value.React(s);
    }
  }
  public void Remove (IPassive skill) {
    AddFirst(new PassiveRemover(skill));
  }
  class PassiveRemover: IReaction {
    IPassive _passive = null;
    public PassiveRemover (IPassive passive) {
      _passive = passive;
    }
    public void React(Stage s) {
      s._passives.Remove(_passive);
      s.Remove(this);

      s._reactions.First.Value.React(s);
    }
  }
  #endregion

  public IJudge judge { get { return _judge; } }

  public Flyweights hyperEffects {
    get { 
      return Jewel.hyperEffects;
    }
  }
  
  /// <summary>
  /// Bangs a cell only inside the grid with a valid jewel that isn't Hyper3, and reports whether it
  /// did.
  /// </summary>
  static bool SafeBang(int x, int y) {
    if (0 <= x && x < Stage.COL && 0 <= y && y < Stage.ROW) {
      Jewel j = Jewel.board[x, y];
      if (j && !j.invalid && j.category != Jewel.Category.Hyper3) {
        j.Bang();
        return true;
      }
    }
    return false;
  }
  #region "AnimateViolet"
  /// <summary>
  /// Pauses the timer and shows star particles, then over six steps 0.07 s apart bangs cells 1 to 6
  /// away in each direction: from (3, 3) all four arms reach the edge at step 3. It scores 3500,
  /// resumes the timer and removes its HyperBang.
  /// </summary>
  IEnumerator AnimateViolet(HyperBang state) {
    Logger.LogWarning("AnimateViolet");
    Stage.Block j = state._block;

    _controls.SuspendTimer();

    Vector3 p = Jewel.Position(j.x, j.y);
    p.z = -150;
    GameObject stars = (GameObject)hyperEffects.Acquire(3);
    foreach (Transform tm in stars.transform) {
      ParticleEmitter emitter = tm.particleEmitter;
      if (emitter) {
        emitter.ClearParticles();
        emitter.emit = true;
      }
    }
    stars.transform.parent = j.transform.parent;
    stars.transform.localPosition = p;

    int count = 0;
    for (int i = 1; i < 7; ++i) {
      yield return new WaitForSeconds(0.07f);

      if (SafeBang(j.x + i, j.y)) { count++; }
      if (SafeBang(j.x - i, j.y)) { count++; }
      if (SafeBang(j.x, j.y + i)) { count++; }
      if (SafeBang(j.x, j.y - i)) { count++; }
    }

        foreach (Transform tm in stars.transform) {
      ParticleEmitter emitter = tm.particleEmitter;
      if (emitter) {
        emitter.emit = false;
        emitter.ClearParticles();
      }
    }
    hyperEffects.Release(stars);

    Scoreboard.instance.Record(3500, Jewel.Position(j.x, j.y));
    _controls.ResumeTimer();
    Remove(state);
  }
  #endregion
  #region "AnimateYellow"
  /// <summary>
  /// Takes the target category from the sprite's frame index clamped to 0–6, marks every jewel of
  /// it, waits for the scale animation (at most about one second) plus 0.3 s, then bangs them
  /// except itself. Combo 5 gives min(2400, 500 + 500) = 1000 points each, so four jewels record
  /// 4000.
  /// </summary>
  IEnumerator AnimateYellow(HyperBang state) {
    Jewel j = (Jewel)state._block;
    if (!j || j.invalid) {
      Logger.LogError("do not make this case.");
      Remove(state);
      yield break;
    }
    #region "(anim scale)"
    AnimateScale anim = AnimateScale.Do(
      j.gameObject,
      EZAnimation.ANIM_MODE.To,
      new Vector3(1.5f, 1.5f),
      EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Spring),
      0.3f,
      0.0f,
      delegate(EZAnimation ss) {
        Vector3 p = j.transform.localPosition;
        p.z -= 5f;
        j.transform.localPosition = p;
      },
      null
    );
    #endregion

    List<Jewel> family = new List<Jewel>();
    Scoreboard.instance.hitTime = Time.time;
    _controls.SuspendTimer();

    #region "sprite"
    UVAnimation frameAnim = j.sprite.GetCurAnim();
    Jewel.Category target = (Jewel.Category)Mathf.Clamp(frameAnim.GetCurPosition(), 0, 6);
    Jewel[,] board = Jewel.board;
    int width = board.GetLength(0);
    int height = board.GetLength(1);
    for (int x = 0; x < width; ++x) {
      for (int y = 0; y < height; ++y) {
        Jewel k = board[x, y];
        if (!k || k.category != target) {
          continue;
        }

        family.Add(k);

        PackedSprite sprite = (PackedSprite)hyperEffects.Acquire(0);
        sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.TEXTURE_OFFSET);
        sprite.transform.parent = k.transform;
        sprite.transform.localScale = Vector3.one;
        sprite.transform.localPosition = new Vector3(0, 0, -10f);
        sprite.PlayAnim(0);

        k.sprite.PlayAnim("Hyper3");
        k.sprite.SetCurFrame((int)k.category);
        k.sprite.PauseAnim(); // without pause, blowing animation doesn't work.
        sprite.SetAnimCompleteDelegate((s) => {
          hyperEffects.Release(s);
        });
      }
    }
    #endregion

    float started = Time.time;
    while (anim.running) {
      yield return null;
      if ((Time.time - started) > 1.0f) {
        break;
      }
    }
    if (anim.running) {
      anim.Stop();
    }
    yield return new WaitForSeconds(0.3f);

    j.transform.localScale = Vector3.one;
    j.fragments.Load();
    j.locked = false;

    #region "(breakeach)" 
    int point = Mathf.Min(2400, 500 + 100 * Scoreboard.instance.combo);
    Scoreboard.instance.Record(point * family.Count);

    foreach (Jewel k in family) {
      Scoreboard.ShowScore(k.transform.position, point);
      if (j != k) {
        k.Bang();
      }
    }
    #endregion
    #region "(anim wait)"
    // DelayTime then adds two more seconds to this elapsed time.
    float elapsed = Time.time - started; // time elapsed for the animation.
    #endregion
    
    Scoreboard.instance.DelayTime(elapsed + 2.0f);

    _controls.ResumeTimer();
    Remove(state);
  }
  #endregion
  #region "AnimateOrange"
  /// <summary>
  /// One frame later it bangs the eight cells around the block through SafeBang, scores 2000 and
  /// removes its HyperBang.
  /// </summary>
  IEnumerator AnimateOrange(HyperBang state) {
    yield return null;
    Stage.Block j = state._block;
    SafeBang(j.x - 1, j.y - 1);
    SafeBang(j.x + 1, j.y - 1);
    SafeBang(j.x - 1, j.y + 1);
    SafeBang(j.x + 1, j.y + 1);
    SafeBang(j.x, j.y - 1);
    SafeBang(j.x - 1, j.y);
    SafeBang(j.x + 1, j.y);
    SafeBang(j.x, j.y + 1);

    Scoreboard.instance.Record(2000, Jewel.Position(j.x, j.y));
    Remove(state);
  }
  #endregion

  public void BreakAllHypers() {
    AddFirst(new CleanupHypers());
  }

  //
  // Only when the game's timer has been updated, we can do this.
  //
  public void WaitForResult() {
    // Time attack appends its result sequence behind the queued reactions.
    switch (Scoreboard.instance.mode) {
      case GAME_MODE.TIMEATTACK:
        AddLast(new WaitForTimeAttackResult());
        break;
      case GAME_MODE.CLASSIC:
        Logger.LogError("todo:: not implemented.");
        break;
      default:
        Logger.LogError("unable to find result type");
        break;
    }
  }
}
