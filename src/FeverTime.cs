/*
 * Tracks a combo chain and a charge gauge, and switches fever mode on and off. Each Charge adds
 * one chargeStep to the gauge and, outside fever, counts one link; reaching _threshold links turns
 * fever on, while a pause longer than Scoreboard.COMBO_INTERVAL calls Miss and breaks the chain.
 * Fever mode runs two coroutines: one ends it after _duration, the other ends it when no Charge
 * arrives within the interval. Both shift their start times forward while the stage timer is not
 * updating, so pauses do not count. A full gauge turns one random unequipped jewel into a Hyper3
 * jewel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using XDR;
using XInAppGoogle;
using Crittercism.Reporting;

public class FeverTime : CaramelBehaviour {
    public float        chargeStep  = 0.125f;
    public UIProgressBar    _gauge;
    public SimpleSprite[]   _lightballs;
    public Animation        _rainbowBall;
    
    public float        _duration   = 10f;
    /// <summary>
    /// Number of chained charges since the last miss or fever end; exposed through combo.
    /// </summary>
    private int     _charged    = 0;
    private bool    _feverEnabled = false;
    public float    _started    = 0f;
    public int      _threshold  = 5;
    public PackedSprite _combo;
    public SpriteText   _comboCount;
    
    public Brown        _brown;
    /// <summary>
    /// Time of the latest Charge during fever, read by _ChainWatchdog.
    /// </summary>
    private float       _lastCharged = 0f;
    
    public void Start() {
        foreach (var lightball in _lightballs) {
            lightball.Hide(true);
        }
        _combo.Hide(true);
        _comboCount.Hide(true);
	}

    /// <summary>
    /// CancelInvoke with no argument also stops pending Miss, DischargeGauge and the
    /// ToggleLightballs loop.
    /// </summary>
    public void Reset() {
        StopAllCoroutines();
        CancelInvoke();
        _gauge.Value = 0f;
        _charged = 0;
        _combo.gameObject.SetActiveRecursively(false);
        if (_rainbowBall.isPlaying) {
            _rainbowBall.Stop();
        }
        feverEnabled = false;
    }
	
    /// <summary>
    /// Runs only while fever is on; started by name so the feverEnabled setter can stop it with
    /// StopCoroutine.
    /// </summary>
    private IEnumerator _FeverWatchdog() {
        Invoke("ToggleLightballs", 0.5f);
        foreach (var sprite in _lightballs) {
            sprite.gameObject.active = true;
            sprite.Hide(false);
        }
        // Moving _started forward by each frame's delta while the timer is stopped keeps the
        // elapsed fever time frozen during pauses.
        while (Time.time - _started < _duration) {
            yield return null;
            if (!StageControl.instance.updatingTimer) {
                _started += Time.deltaTime;
            }
        }
        foreach (var sprite in _lightballs) {
            sprite.Hide(true);
        }
        feverEnabled = false;
    }
    
    /// <summary>
    /// Runs every 0.5 s while the first lightball is visible, flipping texture offsets between 0
    /// and 0.5. Because sharedMaterial is edited, every renderer using that material changes too.
    /// The loop needs at least three lightballs and ends on the first call that finds lightball 0
    /// hidden.
    /// </summary>
    private void ToggleLightballs() {
        if (_lightballs[0].IsHidden()) {
            return;
        }

        var material = _lightballs[0].renderer.sharedMaterial;
        var offset = material.GetTextureOffset("_MainTex");
        offset.x = (offset.x == 0.0f)? 0.5f: 0.0f;
        material.SetTextureOffset("_MainTex", offset);
        
        material = _lightballs[2].renderer.sharedMaterial;
        offset = material.GetTextureOffset("_MainTex");
        offset.y = (offset.y == 0.0f)? 0.5f: 0.0f;
        material.SetTextureOffset("_MainTex", offset);
        Invoke("ToggleLightballs", 0.5f);
    }
    
    public int combo {
        get {
            return _charged;
        }
        set {
            _charged = value;
        }
    }
    /// <summary>
    /// The equality check makes repeated assignments no-ops, so coroutines are not started twice
    /// and Brown is not retriggered.
    /// </summary>
    public bool feverEnabled {
        get {
            return _feverEnabled;
        }
        set {
            if (_feverEnabled == value) {
                return;
            }
            _feverEnabled = value;
            if (!value) {
                _charged = 0;
                StopCoroutine("_FeverWatchdog");
                StopCoroutine("_ChainWatchdog");
                foreach (var sprite in _lightballs) {
                    sprite.Hide(true);
                }
                // Brown goes to Hurry when the stage is alerted and to Idle otherwise; the chain
                // window goes back to 2 seconds.
                _brown.state = (StageControl.instance.alerted)? Brown.State.Hurry: Brown.State.Idle;
                Scoreboard.COMBO_INTERVAL = 2f;
            }
            else {
                Speaker.instance.Play(SoundTags.Fever);
                _brown.state = Brown.State.Fever;
                _started = Time.time;
                // The object is activated before StartCoroutine because Unity cannot start
                // coroutines on an inactive GameObject.
                if (!gameObject.active) {
                    gameObject.SetActiveRecursively(true);
                }
                StartCoroutine("_FeverWatchdog");
                StartCoroutine("_ChainWatchdog");
                foreach (var sprite in _lightballs) {
                    sprite.Hide(false);
                }
                // Fever widens the chain window to 3 seconds; _ChainWatchdog reads this value on
                // every frame.
                Scoreboard.COMBO_INTERVAL = 3f;
            }
        }
    }
    
    /// <summary>
    /// With the default step of 0.125 the gauge fills in eight charges: the sixth reaches 0.75 and
    /// starts the rainbow ball, and the eighth reaches exactly 1.0, which is representable in
    /// binary, so the equality test below succeeds.
    /// </summary>
    private void ChargeGauge(float delta) {
        _gauge.Value = Mathf.Clamp(_gauge.Value + delta, 0.0f, 1.0f);
        if (_gauge.Value >= chargeStep * 6) {
            if (!_rainbowBall.isPlaying) {
                _rainbowBall.Play();
            }
        }
        else {
            if (_rainbowBall.isPlaying) {
                _rainbowBall.Stop();
            }
        }
        if (_gauge.Value == 1.0f) {
            // Only jewels with no equipment are candidates; if none qualify, no jewel is picked
            // and the gauge still resets.
            List<Jewel> idle = new List<Jewel>(Stage.CAPACITY);
            foreach (Jewel jewel in Jewel.board) {
                if (jewel && jewel.equipped == Equipment.None) {
                    idle.Add(jewel);
                }
            }
            Jewel picked = Skills.RandomSelector.Select(idle);
            if (picked) {
                picked.Hyperize(Equipment.Hyper3);
            }
            _gauge.Value = 0f;
            CancelInvoke("DischargeGauge");
        }
        else {
            if (_gauge.Value == 0f) {
                if (IsInvoking("DischargeGauge")) {
                    CancelInvoke("DischargeGauge");
                }
            }
            else {
                // Negative deltas come from Miss or DischargeGauge and keep the existing repeating
                // timer. A positive delta restarts it, so the gauge only begins to drain 2 seconds
                // after the last charge and then loses one step every 2 seconds.
                if (delta < 0.0f) {
                    if (!IsInvoking("DischargeGauge")) {
                        InvokeRepeating("DischargeGauge", 2.0f, 2.0f);
                    }
                }
                else {
                    // restart discharging timer
                    if (IsInvoking("DischargeGauge")) {
                        CancelInvoke("DischargeGauge");
                    }    
                    InvokeRepeating("DischargeGauge", 2.0f, 2.0f);
                }
            }
        }
    }

    /// <summary>
    /// Draining happens only while the stage timer is updating.
    /// </summary>
    private void DischargeGauge() {
        if (StageControl.instance.updatingTimer) {
            ChargeGauge(-chargeStep);
        }
    }
    
    /// <summary>
    /// During fever a charge only refreshes _lastCharged and does not count toward the threshold.
    /// Otherwise, with _threshold 5, the fifth charge in a row, each within COMBO_INTERVAL of the
    /// previous one, turns fever on.
    /// </summary>
    public void Charge(int combo) {
        AnimateCount(combo);
        ChargeGauge(chargeStep);
        
		if (feverEnabled) {
            _lastCharged = Time.time;
            return;
        }
        if (IsInvoking("Miss")) {
            CancelInvoke("Miss");
        }
        if (++_charged >= _threshold) {
            feverEnabled = true;
        }
        else { // restart
            Invoke("Miss", Scoreboard.COMBO_INTERVAL);
        }
    }

    /// <summary>
    /// The label is shifted left 20 units per extra digit, so one, two and three-or-more digit
    /// counts sit at x -10, -30 and -50.
    /// </summary>
    private void AnimateCount(int count) {
        _combo.Hide(false);
        _comboCount.Hide(false);
        _combo.gameObject.SetActiveRecursively(true);
        _comboCount.Text = count.ToString();
        switch (_comboCount.Text.Length) {
            case 0:
                _combo.gameObject.SetActiveRecursively(false);
                return;
            case 1:
                _combo.transform.localPosition = new Vector3(-10, -10, -30);
                break;
            case 2:
                _combo.transform.localPosition = new Vector3(-30, -10, -30);
                break;
            default: case 3:
                _combo.transform.localPosition = new Vector3(-50, -10, -30);
                break;
        }
    }
    
    /// <summary>
    /// The first yield skips the frame in which fever started; the loop then ends fever once
    /// COMBO_INTERVAL passes without a Charge, pausing the same way as _FeverWatchdog.
    /// </summary>
    private IEnumerator _ChainWatchdog() {
        _lastCharged = Time.time;
        yield return null;
        while (feverEnabled && Time.time - _lastCharged < Scoreboard.COMBO_INTERVAL) {
            yield return null;
            if (!StageControl.instance.updatingTimer) {
                _lastCharged += Time.deltaTime;
            }
        }
        if (feverEnabled) {
            feverEnabled = false;
        }
    }
    
    /// <summary>
    /// The gauge always drops one step. If there is no chain and no fever, nothing else changes;
    /// otherwise fever ends, the chain resets, and every pending Invoke is cancelled, including the
    /// gauge drain.
    /// </summary>
    public void Miss() {
        ChargeGauge(-chargeStep);
        if (_charged == 0 && !feverEnabled) {
            return;
        }
        feverEnabled = false;
        _charged = 0;
        CancelInvoke();
    }
}
