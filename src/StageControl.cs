/*
 * Runs the round timer of the stage scene and its pause, resume, restart and quit transitions.
 * Setup resets the timer and attaches item settings to the stage, plus a tutorial for early plays.
 * OnActivated then waits for the stage to start, switches cameras and roots, and begins the stage
 * with a callback that starts the timer. UpdateTimer counts elapsed time up to the duration,
 * refreshing the text and gauge and raising the alert under five seconds. At timeout it hands the
 * stage to its result step. Whether the timer is running is stored on the Stage through
 * updatingTimer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class StageControl : CaramelBehaviour, Scene
{
	public Brown _brown;
	public PackedSprite _rainbowBall;
    /// <summary>
    /// Awake and Setup reset _duration to this value, so a change made through duration lasts only
    /// until the next Setup.
    /// </summary>
    public float DEFAULT_DURATION = 60;
	float _duration = 60;
    Calvirix.SecFloat _elapsed;
    float _remains;
    public Stage _stage;
    public SpriteText _timer;
    public UIProgressBar _timerGauge;
    public Animation _alert;
    public List<GameObject> _readyGo;
    public PackedSprite[] _timeup;
    public FeverTime _feverTime;
    public UIButton _pauseButton;
    public CalvirixItem _items;
    public GameObject _pause;
    public UIButton _restartButton;
    public Camera _mainCamera;
        
    public static StageControl instance { get; private set; }
    
    void Awake()
    {
        desc.SetLanguage(GlobalText.lang);
        _duration = DEFAULT_DURATION;
        instance = this;
    }
    
    void Start()
    {
        // Without the UI manager object in the scene, the stage activates itself at start.
        if(!GameObject.Find("/UI Manager")) 
        {
            OnActivated();
        }
        
		updatingTimer = false;
		_elapsed = 0;
    }
    
    public float elapsed
    {
        get { return _elapsed; }
        set { _elapsed = value; }
    }
    public float remains { get { return _remains; } set { _remains = value; } }
    public bool updatingTimer { get { return _stage.updatingTimer; } private set { _stage.updatingTimer = value; } }

    IEnumerator UpdateTimer()
	{
		// The flag lives on the Stage, so a second UpdateTimer started while one is running exits
		// at once.
		if (updatingTimer)
            yield break;

        updatingTimer = true;

        int oldSeconds = -1;
		while (_elapsed < _duration)
		{
			_remains = Mathf.Max(0, _duration - _elapsed);
			// Rounds up so that the display reaches 0:00 only at timeout: 4.2 seconds remaining
			// shows 0:05.
			int seconds = Mathf.CeilToInt(_remains);
			if (seconds != oldSeconds)
			{
                SetTimer(seconds);
				oldSeconds = seconds;
			}

            _timerGauge.Value = _remains / _duration;

			// Testing the alert's active state makes the hurry state, the alert and the alarm loop
			// start once rather than every frame.
			if (_remains < 5 && !_alert.gameObject.active)
			{
                _brown.state = Brown.State.Hurry;
                _alert.gameObject.SetActiveRecursively(true);
				Speaker.instance.PlayLoop(SoundTags.Alarm);
			}
            _elapsed += Time.deltaTime;
			yield return null;
		}
        _remains = 0;

        _timer.Text = "0:00";
        _alert.gameObject.SetActiveRecursively(false);
		Speaker.instance.StopLoop(SoundTags.Alarm);

        _brown.state = Brown.State.Idle;
        // At timeout the stage waits for its result and input is disabled; the running flag is
        // cleared last.
        _stage.WaitForResult();
		_stage.inputEnabled = false;
        updatingTimer = false;
	}

    public void StartTimer()
    {
        _elapsed = 0;
        SetTimer((int)_duration);
        _timerGauge.Value = 1;
        // Started by name so that SuspendTimer can stop it with StopCoroutine(string).
        StartCoroutine("UpdateTimer");

		if(Speaker.instance.Mute) Speaker.instance.Mute = false;
    }
    
    void SetTimer(int seconds)
    {
        TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
        // For example, 65 seconds shows as 1:05; only TimeSpan.Minutes is used, so minutes wrap at
        // one hour.
        _timer.Text = string.Format("{0}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
    }

	public float duration
	{
		get { return _duration; }
        set 
        {
            // Setting the duration restarts the count from zero and resets the display and gauge
            // to full.
            _elapsed = 0;
            _duration = value; 
            SetTimer((int)value);
            _timerGauge.Value = 1;
        }
	}

    public void ResumeTimer()
    {
        // Does nothing while the pause panel is shown or after time has run out; UpdateTimer sets
        // _remains to 0 only at timeout.
        if (_pause.active || _remains == 0) 
            return;
        
        // Restarts the fever gauge drain every 2 seconds if the gauge still holds charge and is
        // not already draining.
        if(_feverTime._gauge.Value > 0 && !_feverTime.IsInvoking("DischargeGauge")) 
            _feverTime.InvokeRepeating("DischargeGauge", 2, 2);

        StartCoroutine("UpdateTimer");
    }

    public void SuspendTimer()
    {
        if(_feverTime.IsInvoking("DischargeGauge")) 
            _feverTime.CancelInvoke("DischargeGauge");

        // Clears the flag before stopping the coroutine, because the stopped coroutine never
        // reaches its own reset.
        updatingTimer = false;
        StopCoroutine("UpdateTimer");
        
        if(_alert.gameObject.active)
        {
            _alert.gameObject.active = false;
        }
    }

    public bool alerted { get { return _remains < 5; } }
    
    public void Setup(Stage stage)
    {
        _elapsed = 0;
        SetTimer((int)_duration);
        _timerGauge.Value = 1;
        
        updatingTimer = false;

        foreach(PackedSprite sprite in _timeup) 
        {
            sprite.gameObject.SetActiveRecursively(false);
        }
        
        if(_alert.gameObject.active)
        {
            _alert.gameObject.active = false;
        }

        if(_pause.active)
        {
            _pause.SetActiveRecursively(false);
        }
        
        _duration = DEFAULT_DURATION;
        _items = ItemShop.items;

        ItemSettings itemSettings = new ItemSettings(_items);
        stage.AddFirst(itemSettings);

        // _remains starts at the full duration so that ResumeTimer works before the first tick.
        _remains = duration;

        // The first six plays (counts 0 to 5) add a tutorial reaction, which AddFirst places ahead
        // of the item settings added just before.
        switch(playCount)
        {
            case 0: case 1: case 2: case 3: case 4: case 5:
                stage.AddFirst(new Tutorial01(playCount));
                break;
            default: 
                break;
        }
        
        _alert.gameObject.SetActiveRecursively(false);
        _feverTime.Reset();

        _brown.state = Brown.State.Idle;
        _brown.transform.localPosition = _brown.idlingPos;
    }

    public void HandleEscape()
    {
        // Escape pauses a round that is running and otherwise returns to the lobby.
        if(updatingTimer) 
        {
            Pause();
            return;
        }

        SwitchToLobby();
    }

    public void Pause()
    {
        if(updatingTimer == false) return;
        
        if(gameObject.active)
        {
            UIManager.instance.RemoveCamera(0);
            // Swaps the camera registration and culling so that the pause UI layer is drawn and
            // the Gems layer is hidden; Resume reverses both.
            UIManager.instance.AddCamera(Camera.main, 1537, float.PositiveInfinity, 0);
            Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("Gems"));
            Camera.main.cullingMask |= 1 << LayerMask.NameToLayer("UILayer");
            _pause.SetActiveRecursively(true);
            _pause.transform.position = new Vector3(0, 0, -500);
            SuspendTimer();
            Speaker.instance.Mute = true;
            _stage.inputEnabled = false;
        }
    }

    public void Resume()
    {
        _pause.SetActiveRecursively(false);
        UIManager.instance.RemoveCamera(0);
        UIManager.instance.AddCamera(Camera.main, 1281, float.PositiveInfinity, 0);
        Camera.main.cullingMask |= 1 << LayerMask.NameToLayer("Gems");
        Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("UILayer"));
        ResumeTimer();
        Speaker.instance.Mute = false;
        _stage.inputEnabled = true;
    }

    public void Quit()
    {
		Speaker.instance.Mute = false;
        Speaker.instance.StopLoop(SoundTags.MAX);
        SwitchToLobby(LobbyState.Main);
        LobbyRelay(
            MakeMessage(typeof(XXP_LINEPANGPANG_FriendRankingToS), "userNo", (long)caramel.user._number, "rankingOffset", 0U)
            );
        _stage.inputEnabled = true;
    }
    
    public void Restart()
    {
		Speaker.instance.Mute = false;
		Speaker.instance.StopLoop(SoundTags.MAX);
        // With a lobby present, restarting goes through the lobby's play flow after clearing its
        // startup sequence; otherwise the stage reactivates directly.
        if (lobbyRoot)
        {
            LobbyControl.instance.startupSequence.Clear();
            LobbyControl.instance.OnPlayButtonClicked();
        }
        else
        {
            OnActivated();
        }
    }
    
    public void RadiateHeart()
    {
        if(LobbyControl.instance && base.gameObject.active)
        {
            StartCoroutine(CaramelBehaviour._RadiateHeart(_restartButton.transform, OnActivated));
        }
        else
        {
            OnActivated();
        }
    }

    public void OnActivated()
    {
        Scoreboard.instance.StartCoroutine(_OnActivated());
    }

    bool _latch;

    IEnumerator _OnActivated()
    {
        // _latch drops repeated activations while one is in progress and is cleared only after the
        // stage has begun.
        if (_latch) yield break;
        _latch = true;
        yield return null;

        // Waits one frame, then until the stage reports started, before swapping cameras and
        // roots.
        while (!_stage.started)
        {
            yield return null;
        }

        UIManager.instance.RemoveCamera(0);
        UIManager.instance.AddCamera(_mainCamera, 1281, float.PositiveInfinity, 0);
        _mainCamera.cullingMask |= 1 << LayerMask.NameToLayer("Gems");
        if (lobbyRoot && lobbyRoot.active)
        {
            lobbyRoot.SetActiveRecursively(false);
        }

        if (gameRoot && !gameRoot.active)
        {
            gameRoot.SetActiveRecursively(true);
        }

        Scoreboard.instance.ClearPendingPackets();

        // The timer starts and input unlocks only in the callback passed to Begin.
        _stage.Begin(x => {
            StartTimer();
            UIManager.instance.UnlockInput();
        });

        _latch = false;
    }

    void UnloadUnusedAssets()
    {
        Resources.UnloadUnusedAssets();
    }

    public void OnDeactivated()
    {

    }
}
