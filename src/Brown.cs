/*
 * Slides the character sprite between a playing position and an idling position and picks its
 * animation, driven by assignments to the state property. Each handler stops any running position
 * tween and any pending OnBrownArrived before starting a new linear tween of duration seconds.
 * Combo is the only state that returns on its own: after arriving it plays "combo" and, one second
 * later, slides back to the idle position. Combo and Fever are skipped when StageControl reports
 * fewer than 5 remaining, and Combo is also skipped during fever.
 */
using UnityEngine;
using System.Collections;
using Crittercism.Reporting;

public class Brown : PackedSprite {
    public enum State {
        Idle, Fever, Hurry, Combo
    }
    public State    _state;
    /// <summary>
    /// The matching handler runs before _state is written, so handlers still see the previous
    /// state; assigning the same state again re-runs its handler.
    /// </summary>
    public State    state {
        get {
            return _state;
        }
        set {
            switch (value) {
                case State.Idle:
                    OnIdle();
                    break;
                case State.Fever:
                    OnFever();
                    break;
                case State.Hurry:
                    OnHurryup();
                    break;
                case State.Combo:
                    OnCombo();
                    break;
            }
            _state = value;
        }
    }

    public float duration = 0.5f;
    private AnimatePosition _anim;
    public Vector3 playingPos = new Vector3(0f, -387f, -50f);
    public Vector3 idlingPos = new Vector3(0f, -560f, -50f);
    
	// Use this for initialization
	public override void Start () {
        base.Start();
        StartCoroutine(_Start());
	}

    private IEnumerator _Start()
    {
        yield return null;
    }

    private void OnIdle() {
        Logger.Log("brown - onidle");
        if (IsInvoking("OnBrownArrived")) {
            CancelInvoke("OnBrownArrived");
        }
        if (_anim != null) {
            _anim.Stop();
        }

        // On arrival at the idle position the sprite reverts to its static frame, and _anim is
        // cleared so later handlers have nothing to stop.
        _anim = AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.To, idlingPos, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), duration, 0.0f, null, delegate(EZAnimation anim) {
            _anim = null;
            RevertToStatic();
        });
    }
    
    private void OnCombo() {
        if (Scoreboard.instance.feverEnabled) {
            return;
        }
        if (StageControl.instance.remains < 5f) {
            return;
        }
        if (_anim != null) {
            _anim.Stop();
        }
        if (IsInvoking("OnBrownArrived")) {
            CancelInvoke("OnBrownArrived");
        }
        // The completion callback leaves _anim set; OnBrownArrived replaces it with the return
        // tween one second later.
        _anim = AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.To, playingPos, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), duration, 0.0f, null, delegate(EZAnimation anim) {
            PlayAnim("combo");
            Invoke("OnBrownArrived", 1.0f);
        });
    }

    /// <summary>
    /// Re-checks the fever and remaining-time conditions because either may have changed during the
    /// one-second delay; if either holds, the sprite stays at the playing position.
    /// </summary>
    private void OnBrownArrived() {
         if (Scoreboard.instance.feverEnabled) {
             return;
         }
        if (StageControl.instance.remains < 5f) {
            return;
        }
        _anim = AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.To, idlingPos, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), duration, 0.0f, null, delegate(EZAnimation ani) {
            _anim = null;
        });
    }

    private void OnFever() {
        if (StageControl.instance.remains < 5f) {
            return;
        }
        if (_anim != null) {
            _anim.Stop();
        }
        if (IsInvoking("OnBrownArrived")) {
            CancelInvoke("OnBrownArrived");
        }
        PlayAnim("fever");
        _anim = AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.To, playingPos, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), duration, 0.0f, null, delegate(EZAnimation anim) {
            _anim = null;
        });
    }

    /// <summary>
    /// Unlike Fever and Combo, Hurry has no remaining-time check, so it always moves the sprite up
    /// and plays "timeup".
    /// </summary>
    private void OnHurryup() {
        Logger.Log("brown - onhurryup");
        if (_anim != null) {
            _anim.Stop();
        }
        if (IsInvoking("OnBrownArrived")) {
            CancelInvoke("OnBrownArrived");
        }
        PlayAnim("timeup");
        _anim = AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.To, playingPos, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), duration, 0.0f, null, delegate(EZAnimation anim) {
            _anim = null;
        });
    }
}
