/*
 * Friend profile popup that, while enabled, puts the lobby's shared input blocker just behind
 * itself so clicks outside the popup are caught. OnEnable does nothing without a lobby instance;
 * OnDisable and the close button both hide the blocker and return it to the popups container.
 */
using UnityEngine;

public class FriendInfo : MonoBehaviour {

	
	public SimpleSprite _profile;
	public SpriteText _nickname;
	public SpriteText _level;
	public SpriteText _bestScore;
	public UIButton _inputblocker;
	
	// Use this for initialization
	void Start () {
	}

	void OnEnable(){		
		if(!LobbyControl.instance) {
			return;
		}
		_inputblocker = LobbyControl.instance._inputblocker;
		_inputblocker.gameObject.active = true;
		// Parenting to this popup first makes (0, 0, 1) relative to it; reparenting afterwards
		// keeps that world position.
		_inputblocker.transform.parent = transform;
		_inputblocker.transform.localPosition = new Vector3(0f, 0f, 1f);
		_inputblocker.transform.parent = LobbyControl.instance._popups;
	}
	
	void OnDisable(){
		if(_inputblocker) {
			_inputblocker.transform.parent = LobbyControl.instance._popups;
			_inputblocker.gameObject.active = false;
		}
	}
	
	void OnCloseButtonClicked(){
		transform.parent = null;
		
		gameObject.SetActiveRecursively(false);
		
		_inputblocker = LobbyControl.instance._inputblocker;
		_inputblocker.transform.parent = LobbyControl.instance._popups;
		_inputblocker.gameObject.active = false;
	}
}
