/*
 * A board jewel that keeps its cell in a grid shared by every jewel, finds matches, falls under
 * gravity and runs effects attached to it. Match checks work by swapping with a neighbour,
 * counting same-category runs, then swapping back. The shared Simulator ticks falling jewels
 * through NextPosition until each lands. Commands are kept in lists keyed by Trigger: Touch and
 * Bang fire them and drop those that report ended. NewStage must run before the first jewel's
 * Start, because Flash and Fragments read the stage's colour arrays when those types are first
 * initialized.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using logger = Logger;

public class Jewel : MonoBehaviour {

    /// <summary>
    /// Add files a command in the list picked by its trigger, and Handle fires that list, removing
    /// commands whose ended is true after firing.
    /// </summary>
    public interface ICommand {
        void Load();
        void Fire();
        void Unload();
        Trigger trigger { get; }
        bool ended { get; }
        Jewel component { get; }
    }
    /// <summary>
    /// Holds the owning jewel and the trigger chosen at construction; the default ended of false
    /// keeps a command in its list after it fires.
    /// </summary>
    public abstract class JewelCommand : ICommand {
        protected Jewel _j;

        public abstract void Load();
        public abstract void Fire();

        public JewelCommand(Jewel j, Trigger t)
        {
            _j = j;
            trigger = t;
        }

        public  virtual Trigger trigger { get; private set; }
        public  virtual bool ended { get { return false; } }

        public  virtual void Unload() { }


        public Jewel component { get { return _j; } }

        public Flyweights flyweights { get { return Jewel.flyweights; } }
        public Flyweights effects { get { return Jewel.hyperEffects; } }

        /// <summary>
        /// True for any non-null reference, so code can write if (c), as PutMark does.
        /// </summary>
        public static implicit operator bool(JewelCommand d)
        {
            return !System.Object.ReferenceEquals(d, null);
        }

        public static implicit operator Jewel(JewelCommand d)
        {
            return d._j;
        }
    }

    /// <summary>
    /// Load saves the current colour and dims the sprite to half-transparent black; Fire restores
    /// the saved colour and plays a flash. It uses Trigger.None and is driven only by the blinded
    /// setter.
    /// </summary>
    private class BlindJewel : JewelCommand
    {
        private Color _c;
        public BlindJewel(Jewel j) : base(j, Trigger.None) { }
        public override void Load()
        {
            // Uses Jewel's implicit conversion to its PackedSprite.
            PackedSprite s = _j;
            _c = s.color;
            s.SetColor(new Color(0f, 0f, 0f, 0.5f));
        }

        public override void Fire()
        {
            PackedSprite s = _j;
            _j.flash.Load();
            s.SetColor(_c);
        }
    }

    /// <summary>
    /// Keeps the jewels that are currently falling. React advances each one by one frame and drops
    /// those that have landed.
    /// </summary>
    public class Simulator
    {
        private List<Jewel> _removals = new List<Jewel>(Stage.CAPACITY);
        private List<Jewel> _tickables = new List<Jewel>(Stage.CAPACITY);

        public List<Jewel> tickables { get { return _tickables; } }

        public void Cleanup()
        {
            // Jewel.Unload removes the jewel from this list, so each pass shrinks it and the loop
            // ends once all are unloaded.
            while (tickables.Count > 0)
                tickables[0].Unload();
        }

        public void React(Stage s)
        {
            if (_tickables.Count == 0) return;
            foreach (Jewel j in _tickables)
            {
                // NextPosition returns false once the jewel lands or is invalid.
                if (!j.NextPosition())
                    _removals.Add(j);
            }
            // Removal is done in a second loop because changing a List during foreach throws
            // InvalidOperationException.
            foreach (Jewel j in _removals)
                _tickables.Remove(j);
            _removals.Clear();
        }
    }

    /// <summary>
    /// Indexed [column, row]; a cell holds the jewel occupying it, or null.
    /// </summary>
    public static Jewel[,] board { get { return _board; } }
    #region member variable
    /// <summary>
    /// Max is outside the colour range; the category setter turns Max or anything above it into a
    /// random colour.
    /// </summary>
    public Category _category = Category.Max;
    public bool _landed = true;
    public bool _physical = false;
    public Equipment _equipped = Equipment.None;
    public int _x;
    public int _y;
    #endregion
    private PackedSprite _sprite;
    private AnimatePosition mover;
    /// <summary>
    /// One list per Trigger value: index 0 for Touch, 1 for Bang. There is no list for None, so
    /// commands with that trigger are never passed to Add.
    /// </summary>
    private List<ICommand>[] _commands = new List<ICommand>[] { new List<ICommand>(), new List<ICommand>() };
    /// <summary>
    /// World positions of the jewels in the run that made this jewel hyper. _GravityLights uses
    /// them as the starting points of the lights.
    /// </summary>
    private LinkedList<Vector3> _sequence = new LinkedList<Vector3>();
    private static Jewel[,] _board = new Jewel[Stage.COL, Stage.ROW];
    private static Stage _stage = null;
    private static Flyweights _flyweights = null;
    private static Flyweights _hyperEffects = null;
    private static Simulator _simulator = new Simulator();
    /// <summary>
    /// Cell width and height in local units, used by Position and by the fall code.
    /// </summary>
    public const int W = 88, H = 88;
    public const int SURPRIZE = 22;

    public enum Category
    {
        Hyper3 = -1,
        Yellow = 0,
        Brown,
        Green,
        Pink,
        White,
        Red,
        Blue,
        Max,
    }
    public enum Direction
    {
        Top = 0,
        Left,
        Right,
        Bottom,
    }
    public enum Trigger
    {
        Touch = 0,
        Bang,
        None,
    }
    #region property
    public Equipment equipped { get { return _equipped; } private set { _equipped = value; } }
    public int x { get { return _x; } }
    public int y { get { return _y; } }
    public Category category
    {
        get { return _category; }
        set
        {
            int i = (int)value;
            // Example: assigning Category.Max stores stage.randomCategory, while Hyper3 (-1) is
            // below Max and is stored as given.
            _category = (i >= (int)Category.Max) ? _stage.randomCategory : value;
        }
    }
    private static List<Jewel> tickables { get { return _simulator.tickables; } }
    public static Simulator simulator { get { return _simulator; } }
    public int seqCount { get { return _sequence == null ? 0 : _sequence.Count; } }
    /// <summary>
    /// True only when every bit of the Hyper flag is set in equipped.
    /// </summary>
    public bool hyper { get { return (equipped & Equipment.Hyper) == (Equipment.Hyper); } }
    /// <summary>
    /// Animation indices 7 to 20 are treated as mature hyper: real hyper blocks play colour + 7 or
    /// colour + 14.
    /// </summary>
    public bool hyperMature
    {
        get
        {
            int colorCount = (int)Category.Max;
            return hyper && sprite.CurAnimIndex >= colorCount && !(sprite.CurAnimIndex >= colorCount * 3);
        }
    }
    public bool hyperNominee
    {
        get
        {
            if (!hyper) return false;
            int colorCount = (int)Category.Max;
            // A jewel marked hyper that still plays a plain colour animation (0 to 6). Bang
            // promotes it to a real hyper block instead of breaking it.
            return sprite.CurAnimIndex < colorCount && !(sprite.CurAnimIndex < 0);
        }
    }
    /// <summary>
    /// Caches the stage and its two flyweight pools for every jewel and command to use.
    /// </summary>
    public static void NewStage(Stage s) {
        _stage = s;
        _flyweights = _stage._flyweights;
        _hyperEffects = _stage._hyperEffects;
    }
    protected static Stage stage { get { return _stage; } }
    public static Flyweights flyweights { get { return _flyweights; } }
    public static Flyweights hyperEffects { get { return _hyperEffects; } }
    public PackedSprite sprite { get { return _sprite; } }

    public bool blinded
    {
        get { return _blinded; }
        set
        {
            // Ignoring a repeated value matters: a second Load would save the dimmed colour, and
            // Fire would then restore black.
            if (_blinded == value) return;
            if (value)
                _blind.Load();
            else
                _blind.Fire();
            _blinded = value;
        }
    }
    public Jewel.Flash flash { get { return _flash; } }
    public Jewel.Fragments fragments { get { return _fragments; } }
    public bool locked { get; set; }
    #endregion

    private Jewel.Aura _aura;
    private Jewel.Flash _flash;
    private Jewel.BlindJewel _blind;
    private bool _blinded;
    private Fragments _fragments;
    private void Awake() {
        // Caching the sprite and transform here makes them available before Start and before any
        // other jewel calls NextPosition.
        _sprite = GetComponent<PackedSprite>();
        _tm = transform;
    }

    public float _landingTime = 0f;
    private Transform _tm = null;
    private Vector3 _begin;
    private float _elapsed = 0f;
    private const float GRAVITY_FORCE = -956.47504f;
    private Jewel.Hyper3 _hyper3;
    private void Start() {
        // A jewel is physical only if it has a rigidbody, which is put to sleep at once.
        _physical = (rigidbody) ? true : false;
        if(_physical)
            rigidbody.Sleep();

        // The helper commands exist only after Start, so Bang, blinded, Dispatch and Unload depend
        // on Start having run.
        _hyper3 = new Hyper3(this);
        
        _aura = new Aura(this);
        _flash = new Flash(this);
        _blind = new BlindJewel(this);
        _fragments = new Fragments(this);
    }

    #region helper
    #region member
    /// <summary>
    /// The same array is refilled on every read, so a caller must not keep it across reads. Its
    /// order matches the Direction values.
    /// </summary>
    private Jewel[] _adjacency = new Jewel[4];
    public Jewel[] adjacency {
        get {
            _adjacency[0] = top;
            _adjacency[1] = left;
            _adjacency[2] = right;
            _adjacency[3] = bottom;
            return _adjacency;
        }
    }

    public bool landed {
        get { return _landed; }
        // On a valid jewel this sets the flag, raises the static dirty flag and stamps
        // landingTime. On an invalid jewel (y < 0) it forces false.
        private set {
            if (!invalid) {
                _landed = value;
                dirty = true;
                landingTime = Time.time;
            }
            else
            {
                _landed = false;
            }
        }
    }
    public float landingTime {
        get { return _landingTime; }
        private set {
            _landingTime = value;
        }
    }
    #endregion
    /// <summary>
    /// Returns the neighbour in that direction, or null at an edge or an empty cell.
    /// </summary>
    public Jewel GetNext(Direction d) {
        switch (d) {
            case Direction.Top: return top;
            case Direction.Left: return left;
            case Direction.Right: return right;
            case Direction.Bottom: return bottom;
        }
        logger.LogError("invalid direction.");
        return null;
    }

    private static void Exchange<T>(ref T x, ref T y) {
        var t = x;
        x = y;
        y = t;
    }

    /// <summary>
    /// Swaps the board cells and the coordinates, but not the transforms. It is refused unless both
    /// jewels have landed, which HitTest relies on for its swap and undo.
    /// </summary>
    public void Exchange(Jewel j) {
        if (!landed || !j.landed) return;

        _board[_x, _y] = j;
        _board[j._x, j._y] = this;
        Exchange(ref _x, ref j._x);
        Exchange(ref _y, ref j._y);
    }

    /// <summary>
    /// Works out the neighbour's direction from the coordinate difference. Example: this at (3,2)
    /// and j at (2,2) gives dx = 1, so the direction is Left. A jewel that isn't adjacent gives
    /// false.
    /// </summary>
    public bool HitTest(Jewel j) {
        int dy = y - j.y;
        int dx = x - j.x;
        Direction d;
        if (dx == 1 && dy == 0) d = Direction.Left;
        else if (dx == -1 && dy == 0) d = Direction.Right;
        else if (dx == 0 && dy == 1) d = Direction.Top;
        else if (dx == 0 && dy == -1) d = Direction.Bottom;
        else return false;

        return HitTest(d, true);
    }

    /// <summary>
    /// True only for the four orthogonal neighbours, never for diagonals or the same cell.
    /// </summary>
    public bool IsAdjacent(Jewel j) {
        int y = Mathf.Abs(this.y - j.y);
        int x = Mathf.Abs(this.x - j.x);
        return (x == 0 && y == 1) || (y == 0 && x == 1);
    }

    public bool HitTest(Direction d) {
        return HitTest(d, true); // strictly speaking, the hittest between hype3-jewel is unidirection. but, it actually does need bidirectional.
    }
    /// <summary>
    /// Simulates swapping with the neighbour and asks whether a run of MIN_MATCH forms. Hyper3 on
    /// either side, a neighbour still moving, and a same-category neighbour (whose swap would
    /// change nothing) all give false at once.
    /// </summary>
    public bool HitTest(Direction d, bool bidirectional) {
        if (category == Category.Hyper3) return false;
        Jewel n = GetNext(d);
        if (!n || !n.landed || n.category == category || n.category == Category.Hyper3) return false;
        Exchange(n);
        bool hit = HitVertically() || HitHorizontally();
        // The bidirectional check also tests the neighbour at its new spot, since either jewel may
        // complete a run.
        if (bidirectional && !hit && n)
            hit = n.HitVertically() || n.HitHorizontally();
        // The second Exchange undoes the first and leaves the board as it was.
        Exchange(n);
        return hit;
    }

    public bool HitVertically() {
        int i = _CountMatch(Direction.Top, Direction.Bottom);
        return i >= Stage.MIN_MATCH;
    }

    public bool HitHorizontally() {
        int i = _CountMatch(Direction.Left, Direction.Right);
        return i >= Stage.MIN_MATCH;
    }

    /// <summary>
    /// Counts this jewel plus up to two matching jewels in each of the given directions, so the
    /// result runs from 1 to 5. Example: a Yellow with two Yellows above and one below gives 1 + 2
    /// + 1 = 4.
    /// </summary>
    private int _CountMatch(params Direction[] dirs) {
        int i = 1;
        foreach (Direction d in dirs) {
            Jewel j = GetNext(d);
            if (!j) continue;
            i += _CountMatch(j, category, d);
        }
        return i;
    }

    /// <summary>
    /// Counts consecutive jewels of category c starting at j. It stops at the first null or
    /// mismatch, or after two.
    /// </summary>
    private int _CountMatch(Jewel j, Category c, Direction d) {
        int i = 0;
        for (; i < 2; ++i) {
            if (!j) return i;
            if (j.category != c) return i;
            j = j.GetNext(d);
        }
        return i;
    }

    public bool GetValidDirection(List<Direction> dirs) {
        return GetValidDirection(dirs, true);
    }
    /// <summary>
    /// Appends each direction whose swap makes a match. dirs is not cleared first, so entries
    /// already in it also count toward the result.
    /// </summary>
    public bool GetValidDirection(List<Direction> dirs, bool bidirectional) {
        for (int i = 0; i < 4; ++i) {
            Direction d = (Direction)i;
            if (HitTest(d, bidirectional))
                dirs.Add(d);
        }

        return dirs.Count > 0;
    }

    public bool movable {
        get {
            // Writes _landed directly, skipping the setter and its dirty flag and time stamp, so a
            // jewel still moving can be probed. The old value is put back afterwards.
            bool wasLanded = _landed;
            _landed = true;
            bool hit = HitTest(Direction.Top, false) || HitTest(Direction.Left, false) || HitTest(Direction.Right, false) ||HitTest(Direction.Bottom, false);
            _landed = wasLanded;
            return hit;
        }
    }

    /// <summary>
    /// Counts the directions (0 to 4) in which moving this jewel to the neighbour's cell makes a
    /// match there.
    /// </summary>
    public int matchCount
    {
        get {
            int i = 0;
            for (int j = 0; j < 4; ++j)
                i += HitTest((Direction)j, false) ? 1 : 0;
            return i;
        }
    }

    /// <summary>
    /// left and top return null at index 0. right and bottom treat index 6 as the last column or
    /// row, and return null for negative coordinates such as those set by Unload.
    /// </summary>
    public Jewel left { get { return _x > 0 ? _board[_x - 1, _y] : null; } }
    public Jewel top { get { return _y > 0 ? _board[_x, _y - 1] : null; } }
    public Jewel right { get { return (_x > -1 && _x < 6) ? _board[_x + 1, _y] : null; } }
    public Jewel bottom { get { return (_y > -1 && _y < 6) ? _board[_x, _y + 1] : null; } }
    /// <summary>
    /// Each diagonal takes two steps and is null if the first step finds no jewel.
    /// </summary>
    public Jewel leftTop { get { return left ? left.top : null; } }
    public Jewel rightTop { get { return right ? right.top : null; } }
    public Jewel leftBottom { get { return left ? left.bottom : null; } }
    public Jewel rightBottom { get { return right ? right.bottom : null; } }

    /// <summary>
    /// Packs x in the low 16 bits and 6 - y above them. Example: (2,5) gives 2 | (1 &lt;&lt; 16) =
    /// 65538.
    /// </summary>
    public int index {
        get {
            return _x | ((6 - _y) << 16);
        }
    }
    public static int fallingCount { get { return tickables.Count; } }

    /// <summary>
    /// Static, so one flag covers every jewel; the landed setter raises it each time a valid
    /// jewel's landing state changes.
    /// </summary>
    public static bool dirty { get; set; }

    /// <summary>
    /// Records the start position and resets the timer for the fall curve. The Contains check keeps
    /// the simulator from ticking a jewel twice per frame.
    /// </summary>
    public void FreeFall() {
        landed = false;
        _begin = _tm.localPosition;
        _elapsed = 0f;
        if (!tickables.Contains(this)) tickables.Add(this);
    }
    public  Vector3 position { get { return _tm.position; }  set { _tm.position = value; } }
    public  Vector3 localPosition { get { return _tm.localPosition; } set { _tm.localPosition = value; } }

    public override string ToString() {
        return "jewel = " + _x + ", " + _y + ", cat = " + category + ", sp = " + hyper + ", sw = " + swapping;
    }

    private static float _gravityMultiplier = 1.7f;
    public static float gravityMultiplier { get { return _gravityMultiplier; } set { _gravityMultiplier = value; } }
    public bool NextPosition() {
        if (invalid) { Logger.LogWarning("invalid jewel's nextposition"); return false; }
        Vector3 p = _tm.localPosition;
        // The landing height for the current row is -H * (y + 1). At or below it the jewel lands,
        // and false tells the Simulator to drop it.
        if (p.y <= ( _altitude = -H * (_y + 1) )) {
            Land();
            return false;
        }
        p = _tm.localPosition;
        _elapsed += Time.deltaTime;

        // Quadratic fall from the start height, clamped so it never overshoots the landing height.
        // Example: after 0.1 s with multiplier 1.7 the drop is about 1.7 * 956.48 * 0.01, or
        // roughly 16.3 units.
        p.y = (gravityMultiplier * GRAVITY_FORCE * _elapsed * _elapsed + _begin.y);
        p.y = (p.y < _altitude) ? _altitude : p.y;
        Jewel j = bottom;


        if (j) {
            Vector3 jp = j._tm.localPosition;
            // If the jewel below is within one cell height, this frame's time is taken back and
            // the jewel stays put without overlapping. It keeps ticking and retries next frame.
            if (jp.y > p.y - H) {
                _elapsed -= Time.deltaTime;
                return true;
            }
        }
        else if (y < 6) {
            board[_x, _y] = null;
            board[_x, ++_y] = this;
        }
        _tm.localPosition = p;
        return true;
    }

    private float _altitude = -100f;

    /// <summary>
    /// The resting local position of the jewel's cell; with the Hyper3Only flag its z is set to -1.
    /// </summary>
    public  Vector3 dest {
        get { 
            if ((equipped & Equipment.Hyper3Only) != 0) {
                Vector3 p = Position(x, y);
                p.z = -1f;
                return p;
            }
            return Position(x, y);
        }
    }

    public static Vector3 Position(int x, int y) {
        // Example: cell (0,0) gives (44, -88, 0), which is the centre of the column and the
        // landing height of row 0.
        return new Vector3(x * W + (H / 2), -H * (y + 1), 0f);
    }
    #endregion


    #region Fall / Bang / Touch / Sequence / DirectMove / Hype : callback function
    /// <summary>
    /// Places the jewel in its cell as already landed. It writes _landed directly, so the dirty
    /// flag is not raised.
    /// </summary>
    public void Load(int x, int y) {
        _x = x;
        _y = y;
        mover = null;
        _landed = true;
        _board[x, y] = this;
    }

    /// <summary>
    /// Resets the jewel to its plain live look: white tint, paused category animation, no
    /// equipment, no recorded sequence and no aura.
    /// </summary>
    public void Dispatch() { //default behaviour when the jewel is "live".
        if (!(gameObject.active)) gameObject.active = true;
        if (sprite.color != Color.white) {
            sprite.SetColor(Color.white);
        }
        equipped = Equipment.None;
        _sprite.PlayAnim((int)category);
        _sprite.PauseAnim();
        _sequence.Clear();
        _aura.Unload();
    }
    /// <summary>
    /// Takes the jewel out of the simulator and the board and sets both coordinates to -32768,
    /// which makes invalid true. It then returns the jewel to the stage's free pool and unloads
    /// every command.
    /// </summary>
    public void Unload() { //default behaviour when the jewel is "died".
        tickables.Remove(this);
        _board[_x, _y] = null;
        _x = _y = -32768;
        _landed = false;
        equipped = Equipment.None;
        _aura.Unload();
        _stage.freeJewels.Add(this);

        _sequence.Clear();
        ClearCommands();
    }

    public bool invalid { get { return (_y < 0); } }
    #region bang
    /// <summary>
    /// Bang commands fire first. A nominee then becomes a real hyper block and is not broken, and a
    /// mature hyper queues a HyperBang at the front of the stage. A plain jewel scores and shatters
    /// through Fragments, which also unloads it.
    /// </summary>
    public void Bang() {
        Handle(Trigger.Bang);
        if (hyper) {
            if (hyperNominee) {
                MakeRealHyperBlock();
            } else {
                _stage.AddFirst(new Stage.HyperBang(this));
                _aura.Fire();
                Scoreboard.instance.BreakHyper();
            }
        }
        else {
            Scoreboard.instance.BreakNormal();
            _fragments.Load();
            locked = false;
        }
    }
    
    /// <summary>
    /// Flies a pooled effect from the rainbow ball to this jewel over 0.5 s, then releases it and
    /// calls MakeBigHead. If the pool gives nothing, MakeBigHead runs at once.
    /// </summary>
    private void PullRainbowBall() {
        if (category == Category.Hyper3) {
            logger.LogWarning("already pulled the rainbowball.");
            return;
        }

        GameObject ball = (GameObject)hyperEffects.Acquire(2);
        if (ball) {
            Speaker.instance.Play(SoundTags.FallRainbowBall);
            Vector3 from = StageControl.instance._rainbowBall.transform.localPosition;
            // Both ends share one z that is a step nearer than the rainbow ball, so only x and y
            // animate.
            from.z--;
            Vector3 to = transform.localPosition;
            to.z = from.z;
            float duration = 0.5f;
            ball.transform.parent = transform.parent;
            AnimatePosition.Do(ball, EZAnimation.ANIM_MODE.To, from, to, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.CubicEaseOut), duration, 0f, null, (anim) => {
                hyperEffects.Release(ball);
                MakeBigHead();
            });
        }
        else 
            MakeBigHead();
    }

    /// <summary>
    /// Switches to the Hyper3 animation and puts the Hyper3 command in the Touch list, so the next
    /// touch bangs the jewel.
    /// </summary>
    private void MakeBigHead() {
        Speaker.instance.Play(SoundTags.HitRainbowBall);
        sprite.SetAnimCompleteDelegate(null);
        sprite.PlayAnim("Hyper3");

        _flash.Load();
        _hyper3.Load();
        Add(_hyper3);
    }

    /// <summary>
    /// Chooses the look by equipment. Hyper3 pulls the rainbow ball and takes category Hyper3,
    /// Hyper2 plays category + 14, and anything else plays category + 7. Example: Green (2) with
    /// Hyper2 plays animation 16.
    /// </summary>
    private void MakeRealHyperBlock() {
        if(equipped == Equipment.Hyper3) {
            PullRainbowBall();
            category = Category.Hyper3;

            Vector3 p = localPosition;
            p.z = -1f;
            localPosition = p;
        }
        else if(equipped == Equipment.Hyper2) {
            sprite.SetAnimCompleteDelegate(null);
            sprite.PlayAnim((int)_category + (int)Category.Max * 2);
            TriggerGravityLights();
        }
        else {
            sprite.PlayAnim((int)_category + (int)Category.Max);
            TriggerGravityLights();
        }
    }
    #endregion

    /// <summary>
    /// Unloads every command before emptying both lists, so pooled sprites go back to their pools.
    /// </summary>
    private void ClearCommands()
    {
        foreach(List<ICommand> d in _commands)
        {
            foreach (ICommand c in d)
                c.Unload();
            d.Clear();
        }
    }

    public void Touch() {
        Speaker.instance.Play(SoundTags.Select);
        Handle(Trigger.Touch);
    }

    /// <summary>
    /// Fires the commands in order. An ended command is removed and the index steps back so the
    /// next one isn't skipped: with [A, B] and A ended, i goes to -1, then to 0, which is B.
    /// </summary>
    private void Handle(Trigger t) {
        var list = _commands[(int)t];
        for (int i = 0; i < list.Count; ++i) {
            list[i].Fire();
            try {
                if (list[i].ended) {
                    list.RemoveAt(i--);
                }
            }
            catch (Exception e) {
                Logger.LogWarning(e.Message);
                Logger.LogWarning("index = " + i);
            }
        }
    }
    /// <summary>
    /// A command already in its list is not added again.
    /// </summary>
    public void Add(ICommand cmd) {
        var list = _commands[(int)cmd.trigger];
        if (!list.Contains(cmd))
            list.Add(cmd);
    }
    public void Remove(ICommand cmd) {
        _commands[(int)cmd.trigger].Remove(cmd);
    }

    /// <summary>
    /// Clearing the old cell before filling the new one keeps the cell occupied even when it is the
    /// same. Removing from the simulator first lets FreeFall add the jewel again with a fresh
    /// timer.
    /// </summary>
    public void Move(int x, int y) {
        tickables.Remove(this);
        _board[_x, _y] = null;
        _board[x, y] = this;
        _x = x;
        _y = y;
        FreeFall();
    }

    public bool swapping {
        get { return mover != null && mover.running; }
    }

    /// <summary>
    /// Marks the jewel as moving until Land runs again. Only a plain jewel plays its idle animation
    /// during the swap.
    /// </summary>
    public void Attach(AnimatePosition anim) {
        mover = anim;
        landed = false;

        if (equipped == Equipment.None)
            Animate();
    }

    /// <summary>
    /// Only a plain jewel shows this: the animation at category + 22, paused on its first frame.
    /// </summary>
    public void Surprize() {
        if (equipped == Equipment.None) {
            _sprite.PlayAnim((int)_category + SURPRIZE);
            _sprite.PauseAnim();
        }
    }

    public void Animate() {
        Animate(0);
    }
    /// <summary>
    /// Hyper or locked jewels, and current animations with an index above 7, are left alone. The
    /// completion delegate resets to frame 0, pauses and clears itself, so it runs once.
    /// </summary>
    public void Animate(int loop) {
        if (hyper || locked) return;

        var anim = _sprite.GetCurAnim();
        if (anim != null) {
            if (anim.index > 7) return;
            anim.loopCycles = loop;
        }
        _sprite.PlayAnim((int)_category);
        _sprite.SetAnimCompleteDelegate((s) => {
            _sprite.SetCurFrame(0);
            _sprite.PauseAnim();
            _sprite.SetAnimCompleteDelegate(null);
        });
    }

    public void Arrive() {
        mover = null;
    }

    /// <summary>
    /// If the jewel is still above its resting spot in the same column, it falls again instead of
    /// snapping. Otherwise it jumps straight to dest.
    /// </summary>
    public void Land() {
        landed = true;
        Vector3 dest = this.dest;
        var localPosition = base.transform.localPosition;
        if (localPosition.x == dest.x && localPosition.y > dest.y)
            FreeFall();
        else transform.localPosition = dest;
    }

    /// <summary>
    /// Walks each direction and collects consecutive neighbours of the same category, leaving out
    /// this jewel. Example: a Red with two Reds to its left and one above gives three entries.
    /// </summary>
    public LinkedList<Jewel> CollectSequence() {
        LinkedList<Jewel> seq = new LinkedList<Jewel>();
        for (int i = 0; i < (int)Direction.Bottom + 1; ++i) {
            Direction d = (Direction)i;
            Jewel j = GetNext(d);
            while (j != null) {
                if (j.category == category) {
                    seq.AddLast(j);
                }
                else break;
                j = j.GetNext(d);
            }
        }
        return seq;
    }

    public void Normalize() {
        equipped = Equipment.None;
        _sprite.PlayAnim((int)category);
        _sprite.PauseAnim();
        _sequence.Clear();
    }

    /// <summary>
    /// A null sequence means collecting one from the board. A jewel already mature first queues a
    /// HyperBang with its current equipment, and then takes Hyper2 for a run of at least 5 or
    /// Hyper1 otherwise.
    /// </summary>
    public void Hyperize(LinkedList<Jewel> sequence) {
        LinkedList<Jewel> seq = sequence ?? CollectSequence();


        if (hyperMature) 
        {
            stage.AddFirst(new Stage.HyperBang(this, equipped));
            _sprite.PlayAnim((int)category);
        }

        if (seq.Count >= 5) equipped = Equipment.Hyper2;
        else equipped = Equipment.Hyper1;

        // Other nominees in the run go back to plain, and every position is recorded for the
        // gravity lights. The real hyper look comes later, when Bang calls MakeRealHyperBlock.
        foreach (Jewel j in seq) {
            if (j.hyperNominee && j != this)
                j.Normalize();
            _sequence.AddLast(j.transform.position);
        }
    }
    /// <summary>
    /// Makes a real hyper block at once from an empty sequence. The gravity lights then spawn no
    /// sprites, and only the delay, the aura and the flash remain.
    /// </summary>
    public void Hyperize(Equipment e = Equipment.Hyper1) {
        equipped = e;
        if (!(gameObject.active)) gameObject.active = true;
        _sequence.Clear();
        MakeRealHyperBlock();
    }

    private void TriggerGravityLights() {
        UIManager.instance.StartCoroutine(_GravityLights());
    }

    /// <summary>
    /// Spawns a light at each recorded position, two units lower in z, and waits 0.15 s. It then
    /// slides the lights onto this jewel over 0.25 s before releasing them and loading the aura and
    /// flash.
    /// </summary>
    private System.Collections.IEnumerator _GravityLights() {
        List<KeyValuePair<Vector3, PackedSprite>> lights = new List<KeyValuePair<Vector3, PackedSprite>>(_sequence.Count);
        foreach (Vector3 pos in _sequence) {
            PackedSprite sprite = (PackedSprite)flyweights.Acquire(3);
            Vector3 p = new Vector3(pos.x, pos.y, pos.z - 2f);
            sprite.transform.position = p;
            sprite.PlayAnim((int)category);
            lights.Add(new KeyValuePair<Vector3, PackedSprite>(p, sprite));
        }
        yield return new WaitForSeconds(0.15f);
        float duration = 0.25f;
        float started = Time.time;
        for (float elapsed = Time.time - started; elapsed < duration; elapsed = (Time.time - started)) {
            // If the jewel stops being hyper during the slide, the lights are released and the
            // aura and flash are skipped.
            if (!hyper) {
                _ReleaseLights(lights);
                yield break;
            }
            float t = elapsed / duration;
            foreach (var pair in lights) {
                pair.Value.transform.position = Vector3.Lerp(pair.Key, _tm.position, t);
            }
            yield return null;
        }
        _ReleaseLights(lights);
        _aura.Load();
        _flash.Load();
    }

    /// <summary>
    /// Returns each light to pool 3 and forgets the recorded positions.
    /// </summary>
    private void _ReleaseLights(List<KeyValuePair<Vector3, PackedSprite>> lights) {
        foreach (var pair in lights) {
            flyweights.Release(pair.Value,3);
        }
        _sequence.Clear();
    }

    /// <summary>
    /// Creates, loads and registers the mark for a Bang. An unsupported equipment value is logged
    /// and nothing is added.
    /// </summary>
    public void PutMark(Equipment e) {
        JewelCommand c = null;
        switch (e) {
            case Equipment.ColorSplash: c = new ColorSplash(this); break;
            case Equipment.PlusSec2: c = new PlusSec2(this); break;
            case Equipment.Multiplier: c = new Multiplier(this); break;
            default: logger.LogError("Not implemented yet."); break;
        }
        if (!c) return;
        c.Load();
        Add(c);
    }

    public static implicit operator PackedSprite(Jewel j) {
        return j._sprite;
    }

    /// <summary>
    /// Takes a sprite from pool _sort (4), plays animation _index and parents it to the jewel two
    /// units lower in z. Load does nothing while a sprite is held, and ended is true, so the
    /// command is removed after it fires once.
    /// </summary>
    public class AttachedSprite : JewelCommand
    {
        protected int _sort;
        protected int _index;
        protected PackedSprite _sprite;

        public AttachedSprite(Jewel j, int index, Trigger t) : base(j, t) {
            _sort = 4;
            _index = index;
        }

        public override void Load() {
            if (_sprite) return;
            Transform t = _j.transform;
            _sprite = (PackedSprite)flyweights.Acquire(_sort);
            _sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.TEXTURE_OFFSET);
            _sprite.PlayAnim(_index);
            _sprite.transform.parent = t;
            var p = t.position;
            p.z -= 2f;
            _sprite.transform.position = p;
        }
        public override void Fire() { Unload(); }
        public override void Unload() {
            if (!_sprite) return;
            // The reference is dropped only when the pool takes the sprite back, so a failed
            // release can be retried.
            if (flyweights.Release(_sprite, _sort))
                _sprite = null;
        }
        public override bool ended { get { return true; } }

    }
    /// <summary>
    /// Sets the ColorSplash flag while loaded. On a bang it queues the skill at the end of the
    /// stage's list.
    /// </summary>
    public class ColorSplash : AttachedSprite {
        public ColorSplash(Jewel j) : base(j, 0, Trigger.Bang) {

        }

        public override void Fire() {
            base.Fire();
            stage.AddLast(new Skills.ColorSplash());
        }

        public new static int count { get; private set; }

        public override void Load() {
            base.Load();
            _j.equipped |= Equipment.ColorSplash;
        }

        public override void Unload() {
            base.Unload();
            _j.equipped &= ~Equipment.ColorSplash;
        }
    }

    public class PlusSec2 : AttachedSprite {
        public PlusSec2(Jewel j) : base(j, 1, Trigger.Bang) {
            
        }

        public override void Fire() {
            base.Fire();
            var sc = StageControl.instance;
            // Time is given back only while the round still has time left. Example: elapsed 1.5
            // becomes 0 because of the clamp, and elapsed 5 becomes 3.
            if (sc.remains > 0f) {
                Speaker.instance.Play(SoundTags.TimeAdded);
                float e = sc.elapsed;
                sc.elapsed = Mathf.Clamp(e - 2f, 0f, sc.duration);
                GameObject o = (GameObject)hyperEffects.Acquire(1,1f);
                Vector3 p = _j.transform.position;
                p.z -= 10f;
                o.transform.position = p;
            }
        }

        public new static int count { get; private set; }

        public override void Load()
        {
            base.Load();
            _j.equipped |= Equipment.PlusSec2;
        }

        public override void Unload()
        {
            base.Unload();
            _j.equipped &= ~Equipment.PlusSec2;
        }
    }

    public class Multiplier : AttachedSprite {
        public Multiplier(Jewel j) : base(j, 2, Trigger.Bang) {
            
        }

        public override void Fire() {
            base.Fire();
            Speaker.instance.Play(SoundTags.Mission);
            Scoreboard.instance.Multiply(2, 10f);
        }

        /// <summary>
        /// Counts the Multiplier marks currently loaded: Load adds one and Unload takes one away.
        /// </summary>
        public new static int count { get; private set; }

        public override void Load()
        {
            base.Load();
            _j.equipped |= Equipment.Multiplier;
            ++count;
        }

        public override void Unload()
        {
            base.Unload();
            _j.equipped &= ~Equipment.Multiplier;
            --count;
        }
    }

    /// <summary>
    /// The constructor detaches the marker. Load shows it on the jewel, offset half its width left
    /// and half its height up, and a plain jewel plays its surprise frame. Unload hides it and
    /// pauses a plain jewel on frame 0.
    /// </summary>
    public class Focus : JewelCommand {
        private PackedSprite _marker;
        public Focus(Jewel j, PackedSprite marker) : base(j, Trigger.Bang) {
            if (marker) {
                marker.transform.parent = null;
                _marker = marker;
            }
        }

        public override bool ended { get { return true; } }

        public override void Load() {
            if (_marker) {
                _marker.gameObject.active = true;
                _marker.transform.localScale = Vector3.one;
                var p = _j.transform.position;
                p.z--;
                _marker.transform.parent = _j.transform;
                p.x -= 0.5f * _marker.width;
                p.y += 0.5f * _marker.height;
                _marker.transform.position = p;
            }
            if (_j.equipped != 0) return;
            _j.Surprize();
        }
        public override void Fire() { Unload(); }
        public void Remove() { Unload(); _j.Remove(this); }
        public bool Contains(Jewel j) { return _j.Equals(j); }

        public override void Unload() {
            if (_marker) {
                _marker.transform.parent = _j.transform.parent;
                _marker.gameObject.active = false;
            }
            if (_j.equipped != 0) return;
            PackedSprite sprite = (PackedSprite)_j;
            // The clamp maps Hyper3 (-1) to animation 0 and keeps the index inside the array.
            UVAnimation a = sprite.animations[Mathf.Clamp((int)_j.category, 0, sprite.animations.Length - 1)];
            a.loopCycles = 0;
            sprite.PlayAnim(a);
            sprite.SetCurFrame(0);
            sprite.PauseAnim();
        }
    }

    /// <summary>
    /// A Touch command: touching the big-head jewel bangs it, and the command then reports ended
    /// and is removed.
    /// </summary>
    private class Hyper3 : JewelCommand
    {
        private bool _ended;
        public Hyper3(Jewel j) : base(j, Trigger.Touch) { }
        public override bool ended { get { return _ended; } }
        public override void Load() { }
        public override void Fire()
        {
            _j.Bang();
            _ended = true;
        }
    }

    private class Aura : JewelCommand {
        private PackedSprite _sprite;
        public Aura(Jewel j) : base(j, Trigger.Bang) { }
        public override void Load() {
            // Non-hyper jewels get no aura; hyper ones show animation 0 for Hyper1 or 1 for Hyper2
            // and notify the Scoreboard.
            if (!_j.hyper) return;

            switch (_j.equipped)
            {
                case Equipment.Hyper1: PlayAnim(0); break;
                case Equipment.Hyper2: PlayAnim(1); break;
            }
            Scoreboard.instance.Hyperize();
        }
        private void PlayAnim(int index) {
            // Reuses the sprite it already holds, so a repeated Load doesn't take a second one
            // from the pool.
            _sprite = _sprite ?? (PackedSprite)flyweights.Acquire(2);
            _sprite.transform.parent = _j.transform;
            var p = _j.transform.position;
            p.z++;
            _sprite.transform.position = p;
            _sprite.PlayAnim(index);
        }
        public override void Fire() { Unload(); }
        public override void Unload() {
            if (!_sprite) return;
            flyweights.Release(_sprite, 2);
            _sprite = null;
        }
    }

    /// <summary>
    /// Plays a flash tinted by category and returns its sprite to pool 5 when the animation
    /// completes.
    /// </summary>
    public class Flash : JewelCommand {
        private PackedSprite _sprite;
        public Flash(Jewel j) : base(j, Trigger.None) { }
        private static Color[] _colors = stage._flashColors;


        public override void Load() {
            _sprite = _sprite ?? (PackedSprite)flyweights.Acquire(5);
            if (!_sprite.gameObject.active) _sprite.gameObject.active = true;
            _sprite.transform.parent = _j.transform;
            Vector3 p = _j.transform.position;
            p.z -= 3f;
            _sprite.transform.position = p;
            _sprite.SetColor(_colors[Mathf.Clamp((int)_j.category, 0, (int)Category.Max)]);
            _sprite.SetAnimCompleteDelegate((s) => { Fire(); });
            _sprite.PlayAnim(0);
        }
        public override void Fire() {
            if (!_sprite) return;
            flyweights.Release(_sprite, 5);
            _sprite = null;
        }
    }

    public class Fragments : JewelCommand {
        private static Color[] _colors = stage._fragmentColors;
        public static Color[] colors { get { return _colors; } }

        public bool blowing { get; private set; }
        public static int blowingCount { get; private set; }

        public Fragments(Jewel j) : base(j, Trigger.None) { }

        private PackedSprite _sprite;
        public override void Load() {
            // After Unload, y is negative, so this guard stops a jewel from shattering twice.
            if (_j.invalid) return;
            blowing = true;
            _j.Unload();
            _j.gameObject.active = false;
            _j.transform.localScale = Vector3.one;
            _sprite = _sprite ?? (PackedSprite)flyweights.Acquire(1);
            Vector3 p = _j.transform.position;
            p.z -= 1f;
            _sprite.transform.position = p;

            // A sprite that hasn't started yet can't play now, so it is set to play animation 0 on
            // start instead.
            if (_sprite.Started)
                _sprite.PlayAnim(0);
            else {
                Logger.LogWarning("!_sprite.Started");
                _sprite.defaultAnim = 0;
                _sprite.playAnimOnStart = true;
            }
            _sprite.SetAnimCompleteDelegate((sprite) => {
                _sprite.SetAnimCompleteDelegate(null);
                Fire();
            }); 
        }
        /// <summary>
        /// Runs on animation completion: it clears blowing and returns the shatter sprite to pool
        /// 1.
        /// </summary>
        public override void Fire() {
            blowing = false;
            if (!_sprite) return;
            flyweights.Release(_sprite, 1);
            _sprite = null;
        }
    }
    #endregion
}
