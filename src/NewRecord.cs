/*
 * Popup that shows a new best score and, once closed, invokes its closed callback a single time
 * before it returns to the popup container. ShowLevelupResult moves the next queued report to this
 * popup's position and shows it.
 */
using UnityEngine;

public class NewRecord : Report
{	
	public SpriteText				_score = null;
	XXP_LINEPANGPANG_SinglePlayNewRecordResultToC _info = null;
	
	public XXP_LINEPANGPANG_SinglePlayNewRecordResultToC info
	{
		get { return _info; }
		set
		{
			_info = value;
			// "N0" adds group separators and no decimals, e.g. 1234567 becomes "1,234,567" in an
			// English culture.
			_score.Text = info.bestScore.ToString("N0");
		}
	}
	
	public System.Action closed { get; set; }
		
	// Use this for initialization
	public override void Start()
	{ 
		base.Start();
	}
	
	void OnCloseButtonClicked()
	{
		Speaker.instance.Play(SoundTags.Close);
			
		StopFirework();
		
		_info = null;
		
		if (closed != null)
			closed();
		
		// Clearing the callback after it runs stops a later close from calling it a second time.
		closed = null;
		
		transform.parent = _popups;
		gameObject.SetActiveRecursively(false);
	}
	
	void ShowLevelupResult()
	{
		if (_nextReport != null)
		{
			// 다음 리포트 팝업 띄우기
			_nextReport.transform.position = transform.position;
			_nextReport.gameObject.SetActiveRecursively(true);
			// Clearing the reference makes sure the next report is shown only once.
			_nextReport = null;
		}
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		
		_info = null;
		_nextReport = null;
	}
	
	void OnShareButtonClicked()
	{
		_info = null;
		_nextReport = null;
		Logger.LogWarning("OnShareButtonClicked");
		LobbyControl.instance.SetState(LobbyState.ShareScore);
	}
}
