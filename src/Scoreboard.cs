/*
 * Tracks one play session's score, combo, multiplier and obstacle flags through a single
 * registered instance, and hands point accounting to a pluggable ICounter (ClassicCounter or
 * TimeAttackCounter), which must be assigned before any hit. Recording a sequence first stamps the
 * hit time: the combo advances or resets, ChainJudge narrows the combo window as the chain grows,
 * and a combo bonus goes back through the counter. Outgoing messages wait in room and lobby queues
 * that Update drains in order. A message leaves its queue only after its relay reports no error,
 * so a failed send is tried again on a later frame. Update also ticks the Timer that reverts
 * temporary effects, and repeating invokes count down heart refills and weekly resets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Scoreboard : CaramelBehaviour, IItemListener {
    public Stage _stage;
    public Counter _scoreText;
    public FeverTime _fever;
    public GAME_MODE _mode;
    /// <summary>
    /// Seconds allowed between hits for a combo to continue; ChainJudge rewrites it after every
    /// hit.
    /// </summary>
    public float _comboInterval = 2f;

    /// <summary>
    /// Claimed by the first Awake. A later instance logs an error and does not replace it, and
    /// static members such as COMBO_INTERVAL and ShowMultipleScore read through it.
    /// </summary>
    static Scoreboard _instance;
    float _lastHitTime;
    float _hitTime;
    public float _multiplier;

    Calvirix.SecInt _hypers, _hyperBreaks, _breaks, _score, _level;
    public bool _feverEnabled = false;
    /// <summary>
    /// Score at the moment the current combo reached 1, the baseline for comboScore.
    /// </summary>
    int _comboStarted;
    int _comboScore;
    Calvirix.SecInt _mission;
    Calvirix.SecInt _starcoin;
    public Flyweights _flyweights;
    Obstacle _obstacle;
    /// <summary>
    /// Latest time at which blindness ends; Blind only pushes it later.
    /// </summary>
    float _blindTimeout;

    /// <summary>
    /// Seconds left before a heart is added.
    /// </summary>
    int _remainingForHeart;
    /// <summary>
    /// Whole minutes left before the weekly reset.
    /// </summary>
    int _remainingForReset;

    LinkedList<XDR.IMessage> _roomPackets = new LinkedList<XDR.IMessage>();
    LinkedList<XDR.IMessage> _lobbyPackets = new LinkedList<XDR.IMessage>();
    Timer _timer = new Timer();

    #region Properties
    public GAME_MODE mode { get { return _mode; } set { _mode = value; } }
    public static Scoreboard instance { get { return _instance; } }

    protected void Awake() {
        if (_instance && _instance != this) {
            Logger.LogError("already exist.");
        }
        else {
            _instance = this;
        }

        _showScore = ShowNormalScore;
        _level = new Calvirix.SecInt(1);
        _score = new Calvirix.SecInt(0);
        _hypers = new Calvirix.SecInt(0);
        _hyperBreaks = new Calvirix.SecInt(0);
        _starcoin = new Calvirix.SecInt(0);
        _breaks = new Calvirix.SecInt(0);
    }

    protected void Start() {
        ItemSettings.AddListener(this);
    }

    protected void OnDestroy() {
        ItemSettings.RemoveListener(this);
    }

    /// <summary>
    /// The value lives in the counter, so counter must be set before the first hit; each write also
    /// raises maxCombo if needed.
    /// </summary>
    public int combo {
        get { return counter.combo; }
        private set {
            maxCombo = Mathf.Max(maxCombo, value);
            counter.combo = value;
        }
    }

    public float lastHitTime { get { return _lastHitTime; } }
    /// <summary>
    /// Moves the previous hit time forward, so the next gap measured by hitTime is shorter. For
    /// example, with a 3 s pause followed by DelayTime(3), the combo survives.
    /// </summary>
    public void DelayTime(float deltaTime) { _hitTime += deltaTime; }

    /// <summary>
    /// Exactly 1 selects the plain number popup; any other value selects the sprite popup.
    /// </summary>
    public float multiplier {
        get { return _multiplier; }
        private set {
            _multiplier = value;
            if (_multiplier == 1f) _showScore = ShowNormalScore;
            else _showScore = ShowMultipleScore;
        }
    }

    public int hypers { get { return _hypers; } private set { _hypers = value; } }
    public int hyperBreaks { get { return _hyperBreaks; } private set { _hyperBreaks = value; } }
    public int breaks { get { return _breaks; } private set { _breaks = value; } }

    public ICounter counter { get; set; }

    /// <summary>
    /// Capped at 99999999, and animates the score text from the old value to the new one over 0.3
    /// s.
    /// </summary>
    public int score {
        get { return _score; }
        private set {
            int old = _score;
            _score = Mathf.Min(99999999, value);
            instance._scoreText.Count(old, _score, 0.3f);
        }
    }

    public int level {
        get { return _level; }
        set {
            _level = value;
        }
    }

    public bool feverEnabled {
        get { return _fever.feverEnabled; }
        // Setting false ends an active fever; setting true has no effect.
        set { if (!value && _fever.feverEnabled) _fever.Miss(); }
    }

    public bool hasLongFever { get; set; }

    public int maxCombo { get; private set; }

    public int comboScore {
        get { return _comboScore; }
        private set { _comboScore = value; }
    }

    public int mission {
        get { return _mission; }
        set { _mission = value; }
    }

    public int starcoin {
        get { return _starcoin; }
        set { _starcoin = value; }
    }

    public static float COMBO_INTERVAL {
        get { return instance._comboInterval; }
        set { instance._comboInterval = value; }
    }

    static ChainJudge _chainJudge = new ChainJudge();
    /// <summary>
    /// A gap longer than the current window sets combo to 0; otherwise combo rises by one. With a 3
    /// s window and hits at 10, 11 and 15 s, combo goes 0 (the gap from the initial 0 is too long),
    /// then 1, then 0.
    /// </summary>
    public float hitTime {
        get { return _hitTime; }
        set {
            float delta = value - _hitTime;

            if (delta > _comboInterval) {
                combo = 0;
            }
            else {
                if (++combo == 1) {
                    _comboStarted = score;
                }
                StageControl.instance._brown.state = Brown.State.Combo;
            }
            // Chooses the window for the next hit from the new combo value, so ChainJudge needs an
            // item set first, because its interval list starts null.
            _chainJudge.SetCurrent(combo);

            // Keeps the previous hit time readable through lastHitTime.
            _lastHitTime = _hitTime;
            _hitTime = value;
        }
    }
    #endregion

    /// <summary>
    /// _score is written directly so the text is set to "0" without the counting animation.
    /// Clearing the timer does not run pending actions, which is why multiplier is reset explicitly
    /// above.
    /// </summary>
    public void Reset() {
        combo = 0;
        multiplier = 1;
        hypers = 0;
        hyperBreaks = 0;
        breaks = 0;
        starcoin = 0;
        level = 1;
        comboScore = 0;
        maxCombo = 0;
        _score = 0;
        _scoreText.Text = "0";
        _feverEnabled = false;
        _timer.Clear();
        _fever.Miss();
        // Makes ChainJudge choose its interval table again from CalvirixItem.None.
        _chainJudge.item = CalvirixItem.None;
    }

    #region IItemListener Members
    public void OnNotified(CalvirixItem item) {
        _chainJudge.item = item;
    }
    #endregion

    /// <summary>
    /// Merged wins over length. Otherwise 3 jewels give 200, 4 give 400 and 5 or more give 600;
    /// shorter sequences log an error and score 0.
    /// </summary>
    protected static int SeedPoint(Sequence seq) {
        if (seq.merged) return 800;
        if (seq.Count == 3) return 200;
        if (seq.Count == 4) return 400;
        if (seq.Count >= 5) return 600;
        Logger.LogError("do not make this case. : " + seq.Count);
        return 0;
    }

    /// <summary>
    /// Swapped by the multiplier setter between ShowNormalScore and ShowMultipleScore; Awake sets
    /// the plain one.
    /// </summary>
    static System.Action<Vector3, int> _showScore = null;

    /// <summary>
    /// Takes a text effect from pool slot 4, raises it by 44 and lowers z by 100, shows the number,
    /// and returns it to the pool when the fade ends.
    /// </summary>
    private static void ShowNormalScore(Vector3 pos, int point) {
        pos.y += 44;
        pos.z -= 100;
        SpriteText effect = (SpriteText)Jewel.hyperEffects.Acquire(4);
        effect.transform.position = pos;
        effect.Text = point.ToString();

        FadeText.Do(effect, EZAnimation.ANIM_MODE.FromTo,
            new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f),
            EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear),
            1f, 0.3f, null,
            delegate(EZAnimation anim) {
                Jewel.hyperEffects.Release(effect);
            }
        );
    }

    private static void ShowMultipleScore(Vector3 pos, int point) {
        pos.y += 44;
        pos.z -= 100;

        // A sprite from pool slot 5 shows the multiplier badge, animation 1 for a multiplier of
        // exactly 3 and 0 otherwise. A sprite that has not started yet is set to play that
        // animation on start instead.
        PackedSprite sprite = (PackedSprite)Jewel.hyperEffects.Acquire(5);
        int animIndex = instance.multiplier == 3 ? 1 : 0;
        if (sprite.Started) sprite.PlayAnim(animIndex);
        else {
            sprite.playAnimOnStart = true;
            sprite.defaultAnim = animIndex;
        }

        sprite.transform.position = pos;

        FadeSprite.Do(sprite, EZAnimation.ANIM_MODE.FromTo,
            new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f),
            EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear),
            1f, 0.3f, null,
            delegate(EZAnimation anim) {
                Jewel.hyperEffects.Release(sprite);
            }
        );
    }

    public static void ShowScore(Vector3 pos, int point = 0) {
        _showScore(pos, point);
    }

    /// <summary>
    /// Places the popup on the middle jewel of the lowest-y row. For jewels at (2,1), (3,1), (4,1)
    /// and (3,2), row 1 is kept and index 1 gives (3,1); with an even count, the right-of-centre
    /// jewel is taken. An empty collection shows nothing.
    /// </summary>
    void ShowScore(ICollection<Jewel> seq, int point) {
        var list = new List<Jewel>(seq);
        list.Sort((lhs, rhs) => {
            int y = lhs.y.CompareTo(rhs.y);
            return y != 0 ? y : lhs.x.CompareTo(rhs.x);
        });
        if (list.Count == 0) return;
        int y0 = list[0].y;
        for (int i = 1; i < list.Count; ++i) {
            if (list[i].y != y0) {
                list.RemoveRange(i, list.Count - i);
                break;
            }
        }
        Jewel center = list[list.Count / 2];
        ShowScore(center.transform.position, point);
    }

    #region Interpretation
    /// <summary>
    /// Timestamp runs first so the combo and its bonus are settled before the counter scores the
    /// sequence itself.
    /// </summary>
    public void Record(Sequence seq) {
        Timestamp(seq);
        counter.Record(seq);
        counter.Send();
    }

    /// <summary>
    /// The multiplier is applied and floored here, e.g. 225 at 1.5 gives 337.
    /// </summary>
    public void Record(int point) {
        counter.Record(Mathf.FloorToInt(point * multiplier));
        counter.Send();
    }

    public void Record(int point, Vector3 pos) {
        point = Mathf.FloorToInt(point * multiplier);
        counter.Record(point);
        ShowScore(pos, point);
        counter.Send();
    }

    /// <summary>
    /// Has no effect; ClassicCounter calls it with the sequence length.
    /// </summary>
    public void GainTime(int blocks) { }
    #endregion

    /// <summary>
    /// Returns the combo after this hit, or 0 for an empty collection, which neither changes
    /// hitTime nor plays a sound.
    /// </summary>
    int Timestamp(ICollection<Jewel> jewels) {
        if (jewels.Count == 0) return 0;

        hitTime = Time.time;
        // The sound is clamped to Combo5, so combos of 4 and above share one sound. This assumes
        // Combo1..Combo5 are consecutive.
        var tag = SoundTags.Combo1 + Mathf.Min(SoundTags.Combo5 - SoundTags.Combo1, combo);
        Speaker.instance.Play(tag);

        if (combo == 0) return 0;

        // From the second chained hit on, comboScore keeps the largest score gain seen in any
        // combo, measured before this hit's bonus.
        if (combo == 1) {
            _comboStarted = score;
        }
        else {
            comboScore = Mathf.Max(comboScore, score - _comboStarted);
        }
        // Bonus of 220 per combo step before the multiplier: combo 3 gives 660, which
        // ClassicCounter turns into 66 score and TimeAttackCounter adds whole.
        Record(220 * combo);
        return combo;
    }

    #region Actions
    public void Hyperize() { ++hypers; }

    public void BreakMission() {
        --mission;
        counter.Send();
    }

    public void BreakHyper() { ++hyperBreaks; }

    public void BreakNormal() { ++breaks; }

    /// <summary>
    /// A positive duration arms the Multiplier timer, which resets the multiplier to 1 when it
    /// expires; calling again replaces the timer and restarts the countdown. A duration of 0 or
    /// less keeps the multiplier until Reset.
    /// </summary>
    public void Multiply(int x, float duration = 10f) {
        if (duration > 0f) {
            SetTimer(Timer.Key.Multiplier, duration, delegate(int k) { multiplier = 1f; });
        }
        multiplier = x;
    }
    #endregion

    #region Interactions
    /// <summary>
    /// Retries every 3 s after a 1 s wait until OnResultArrived cancels it; the check keeps one
    /// repetition running.
    /// </summary>
    public void SendResult() {
        if (!this.IsInvoking(_SendResult)) this.InvokeRepeating(_SendResult, 1, 3);
    }

    /// <summary>
    /// With the lobby disconnected, it stops retrying if no LobbyControl exists, or asks to
    /// reconnect unless already waiting. The counter still sends on this pass.
    /// </summary>
    private void _SendResult() {
        if (caramel.HasFlavor("Disconnected.Lobby")) {
            if (!LobbyControl.instance)
                this.CancelInvoke(_SendResult);
            else if (!waiting) CaramelBehaviour.ShowRetryConnectQuestion();
        }
        counter.SendResult();
    }

    public void OnResultArrived() { this.CancelInvoke(_SendResult); }
    #endregion

    public Obstacle obstacle { get { return _obstacle; } }

    public void Lock(int count) {
        _stage.Lock(count);
        _obstacle |= Obstacle.Lock;
    }

    /// <summary>
    /// Overlapping calls extend blindness to the latest end time, and each call starts its own
    /// coroutine on the EZAnimator object.
    /// </summary>
    public void Blind(float duration) {
        _stage.Blind();
        _obstacle |= Obstacle.Blind;
        _blindTimeout = Mathf.Max(_blindTimeout, Time.time + duration);

        EZAnimator.instance.StartCoroutine(_BlindTimer());
    }

    /// <summary>
    /// Re-checks the timeout after each wait, so an extension made during the wait is honoured
    /// before Unblind runs.
    /// </summary>
    IEnumerator _BlindTimer() {
        while (_blindTimeout > Time.time) {
            var duration = _blindTimeout - Time.time;
            yield return new WaitForSeconds(duration);
        }
        _stage.Unblind();
        Clear(Obstacle.Blind);
    }

    public void Clear(Obstacle flags) {
        _obstacle &= ~flags;
    }

    #region Packets
    public void ClearPendingPackets() {
        _roomPackets.Clear();
        _lobbyPackets.Clear();
    }
    /// <summary>
    /// Only the lobby queue is exposed; ClassicCounter scans it to avoid queuing a second result.
    /// </summary>
    public LinkedList<XDR.IMessage> pendingPackets { get { return _lobbyPackets; } }

    /// <summary>
    /// Unsent messages are dropped when the component is disabled.
    /// </summary>
    void OnDisable() {
        _roomPackets.Clear();
        _lobbyPackets.Clear();
    }

    public void RoomRelay(XDR.IMessage msg) {
        _roomPackets.AddLast(msg);
    }

    public void Relay(params XDR.IMessage[] msgs) {
        foreach (var item in msgs)
            _lobbyPackets.AddLast(item);
    }
    #endregion

    public void SetTimer(Timer.Key key, float duration, System.Action<int> action) {
        _timer.SetTimer(key, duration, action);
    }

    /// <summary>
    /// Stops draining a queue when its room or lobby is not joined or when a relay fails, so the
    /// head message stays for the next frame and order is kept.
    /// </summary>
    void Update() {
        _timer.Tick();

        if (!caramel._controller) return;

        while (_roomPackets.Count > 0) {
            if (caramel.joinedRoom == null) break;
            controller.XRoomRelay(_roomPackets.First.Value);
            if (!caramel.noError) break;
            _roomPackets.RemoveFirst();
        }
        while (_lobbyPackets.Count > 0) {
            if (caramel.joinedLobby == null) break;
            controller.XLobbyRelay(_lobbyPackets.First.Value);
            if (!caramel.noError) break;
            _lobbyPackets.RemoveFirst();
        }
    }

    /// <summary>
    /// Score gains a tenth of each point value by integer division, e.g. 200 gives 20 and 9 gives
    /// 0.
    /// </summary>
    public class ClassicCounter : ICounter {
        Calvirix.SecInt _combo;

        public virtual void Reset() { combo = 0; }
        public virtual void Send() { }
        public virtual float duration { get { return 0f; } }
        public virtual float elapsed { get; set; }

        public virtual void Record(int point) {
            instance.score += point / 10;
        }

        public virtual void Record(Sequence seq) {
            int point = Mathf.FloorToInt(SeedPoint(seq) * instance.multiplier);
            Record(point);
            instance.GainTime(seq.Count);
        }

        public virtual int combo {
            get {
                if (_combo == null) _combo = new Calvirix.SecInt(0);
                return _combo;
            }
            set { _combo = value; }
        }

        /// <summary>
        /// Does nothing if a result message is already queued or no LobbyControl exists.
        /// </summary>
        public virtual void SendResult() {
            var type = typeof(XXP_TELRERO_V3_SinglePlayResultToS);
            foreach (var item in instance.pendingPackets) {
                if (type.IsInstanceOfType(item)) return;
            }
            if (LobbyControl.instance) {
                var packet = MakeMessage(type, "userNo", (long)caramel.user._number, "score", (uint)instance.score
                    , "gameSeq", LobbyControl.instance.sequence);
                instance.Relay(packet);
            }
        }
    }

    /// <summary>
    /// Picks the combo window by chain tier: 0–6, 7–14, 15–29 and 30 or more use entries 0 to 3. A
    /// normal chain of 20 gets 1.5 s; each easy entry is 1.1 times the normal one.
    /// </summary>
    class ChainJudge {
        List<float> _intervals;
        List<float> _normalIntervals = new List<float>() { 3f, 2f, 1.5f, 1.2f };
        List<float> _easyIntervals = new List<float>() { 3.3f, 2.2f, 1.65f, 1.32f };

        float interval { set { _instance._comboInterval = value; } }

        public CalvirixItem item {
            set { _intervals = (value.HasFlag(CalvirixItem.EasyCombo)) ? _easyIntervals : _normalIntervals; }
        }

        public void SetCurrent(int chain) {
            if (chain < 7) interval = _intervals[0];
            else if (chain < 15) interval = _intervals[1];
            else if (chain < 30) interval = _intervals[2];
            else interval = _intervals[3];
        }
    }

    public int remainingForHeart { get { return _remainingForHeart; } }
    public int remainingForReset { get { return _remainingForReset; } }
    public SpriteText heartTimer { get; set; }
    public SpriteText resetTimer { get; set; }

    #region Timers
    /// <summary>
    /// Zero cancels the countdown. Otherwise it starts a once-per-second HeartTimer unless one is
    /// running, and switches the label to the given timer.
    /// </summary>
    public void WaitForHeart(SpriteText timer, int seconds) {
        _remainingForHeart = seconds;
        if (seconds == 0) {
            CancelInvoke("HeartTimer");
            return;
        }
        if (!IsInvoking("HeartTimer")) InvokeRepeating("HeartTimer", 1, 1);
        heartTimer = timer;
    }

    /// <summary>
    /// Only acts while a countdown is active; after 0.5 s, it subtracts the seconds spent away,
    /// e.g. 120 remaining and 45 elapsed gives 75. A result of 0 cancels without sending a heart.
    /// </summary>
    public void OnResume(int elapsed) {
        if (remainingForHeart <= 0) return;
        StartCoroutine(_OnResume(elapsed));
    }

    IEnumerator _OnResume(int elapsed) {
        yield return new WaitForSeconds(0.5f);
        if (caramel.HasFlavor("Disconnected.Lobby")) yield break;

        var remaining = remainingForHeart - elapsed;
        WaitForHeart(Mathf.Max(0, remaining));
    }

    /// <summary>
    /// Keeps any existing label, otherwise falls back to the lobby heart label; a failure there is
    /// logged and the countdown runs without one.
    /// </summary>
    public void WaitForHeart(int seconds) {
        _remainingForHeart = seconds;
        if (seconds == 0) {
            CancelInvoke("HeartTimer");
            return;
        }
        if (!IsInvoking("HeartTimer")) InvokeRepeating("HeartTimer", 1, 1);
        if (heartTimer == null) try {
                heartTimer = LobbyControl.instance._hearts._heartPlusInfo;
            }
            catch (System.Exception e) {
                Logger.LogError(e.StackTrace);
                Logger.LogWarning(e.Message);
            }
    }

    /// <summary>
    /// Decrements first. Reaching 0 sends the add-heart message once and stops the repetition, and
    /// later calls return early. The label shows m:ss from the TimeSpan minutes, e.g. 75 s gives
    /// 1:15; hours are not shown.
    /// </summary>
    void HeartTimer() {
        if (--_remainingForHeart < 0) return;

        if (_remainingForHeart <= 0) {
            LobbyRelay(MakeMessage(typeof(XXP_TELRERO_AddHPToS)
                , "userNo", (long)caramel.user._number));
            CancelInvoke("HeartTimer");
        }

        var ts = System.TimeSpan.FromSeconds(_remainingForHeart);
        string fmt = string.Format("{0:D1}:{1:D2}", ts.Minutes, ts.Seconds);
        if (heartTimer) heartTimer.Text = fmt;
    }

    /// <summary>
    /// Seconds are truncated to whole minutes, e.g. 150 gives 2, and the timer ticks every 60 s
    /// after a first 60 s wait.
    /// </summary>
    public void WaitForWeeklyReset(SpriteText timer, int seconds) {
        _remainingForReset = seconds / 60;
        if (!IsInvoking("ResetTimer")) InvokeRepeating("ResetTimer", 1 * 60, 1 * 60);
        resetTimer = timer;
    }

    /// <summary>
    /// The increment cancels ResetTimer's decrement, so the label is redrawn without using up a
    /// minute.
    /// </summary>
    public void RefreshWeeklyReset() {
        if (!IsInvoking("ResetTimer")) return;
        ++_remainingForReset;
        ResetTimer();
    }

    /// <summary>
    /// More than a day left shows days and hours, e.g. 1500 minutes gives 1 day 1 hour; otherwise
    /// it shows hours and minutes.
    /// </summary>
    void ResetTimer() {
        if (--_remainingForReset < 0) return;
        if (_remainingForReset == 0) CancelInvoke("ResetTimer");

        var ts = System.TimeSpan.FromMinutes(_remainingForReset);
        if (ts.Days > 0) {
            string fmt = string.Format(desc.WeeklyResetTime_DayHour, ts.Days.ToString(), ts.Hours.ToString());
            resetTimer.Text = fmt;
        }
        else {
            string fmt = string.Format(desc.WeeklyResetTime_HourMinute, ts.Hours.ToString(), ts.Minutes.ToString());
            resetTimer.Text = fmt;
        }
    }
    #region TimeAttack
    /// <summary>
    /// A 60 s mode in which points are added whole, each score shows a popup over the sequence, and
    /// a rising combo charges fever with the new value.
    /// </summary>
    public class TimeAttackCounter : ClassicCounter {
        public override void Reset() { base.Reset(); }
        public override void Send() { }
        public override float duration { get { return 60f; } }
        public override int combo {
            get { return base.combo; }
            set {
                if (base.combo < value)
                    instance._fever.Charge(value);
                base.combo = value;
            }
        }

        public override void Record(Sequence seq) {
            int point = Mathf.FloorToInt(SeedPoint(seq) * instance._multiplier);
            instance.ShowScore(seq, point);
            Record(point);
        }

        public override void Record(int point) {
            // Goes through the score setter, so the cap and the text animation apply.
            instance.score = instance._score + point;
        }
    }
    #endregion

    #region Interaces
    public interface ICounter {
        #region Properties
        int combo { get; set; }
        float elapsed { get; set; }
        float duration { get; }
        #endregion

        #region Interpretation
        void Record(Sequence seq);
        void Record(int point);
        #endregion

        void Reset();
        void Send();
        void SendResult();

    }
    #endregion
    #endregion
}
