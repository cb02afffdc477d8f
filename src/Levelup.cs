/*
 * Shows the level-up popup, and assigning info fills in the level, bonus and ruby labels. Closing
 * stops the firework, calls the closed callback once and then clears it, and parks the popup under
 * _popups. Sharing switches the lobby to its share state without calling closed.
 */
using UnityEngine;

public class Levelup : Report {
	public SpriteText _level;
	public SpriteText _bonus;
	public SpriteText _rubies;
	
	private XXP_LINEPANGPANG_V3_SinglePlayLvUpResultToC _info;
	public XXP_LINEPANGPANG_V3_SinglePlayLvUpResultToC info{
		get{ return _info; }
		set{ _info = value;
			_level.Text = value.lv.ToString(); 
			// A bonus rate of 5 is shown as "+5%".
			_bonus.Text = "+" + value.lvUpBonusRate + "%";
			_rubies.Text = "+" + value.lvUpRewardCash;
		}
	}
	
	public System.Action closed{ get; set; }
	
	public override void Start ()
	{
		base.Start ();
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
	}
	
	void OnCloseButtonClicked(){
		Speaker.instance.Play(SoundTags.Close);
		
		StopFirework();
		
		_info = null;
		
		if(closed != null)
			closed();
		
		closed = null;
		transform.parent = _popups;
		gameObject.SetActiveRecursively(false);
	}
	
	void OnShareButtonClicked(){
		_info = null;
		gameObject.SetActiveRecursively(false);
		LobbyControl.instance.SetState(LobbyState.ShareLevelup);
	}
}
