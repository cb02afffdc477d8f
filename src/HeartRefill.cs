/*
 * A popup with a title and a message, placed in front of the first UI camera with an input blocker
 * attached to it. The refill button forwards to the lobby's heart-plus handler, and the request
 * button switches the lobby to the heart-request state. Every exit moves both the popup and the
 * blocker back under the popups parent and deactivates them.
 */
using UnityEngine;
using Calvirix;

public class HeartRefill : SimpleSprite
{
	public SpriteText _title;
	public SpriteText _message;
	public UIButton _inputblocker;
	public Transform _popups;
	
	public override void Start()
	{
		base.Start();
	}
	
	public void Show(string title, string message)
	{
		_title.Text		= title;
		_message.Text	= message;
		
		Camera cam = UIManager.instance.uiCameras[0].camera;
		Vector3 pos = cam.transform.position;
		pos.z += 30f;	// for confirm popup OnEnable()
		
		transform.position = pos;
		_inputblocker.transform.parent = transform;
		// The blocker becomes a child placed one unit along z from the popup's origin, so it moves
		// with the popup.
		_inputblocker.transform.localPosition = new Vector3(0f, 0f, 1f);
		Speaker.instance.Play(SoundTags.Guide);
	}
	
	void OnCloseButtonClicked()
	{
		Speaker.instance.Play(SoundTags.Close);
		
		Close();
	}

	void Close()
	{
		transform.parent = _popups;
		gameObject.SetActiveRecursively(false);
		
		// The blocker is detached separately because it was reparented under this popup in Show.
		_inputblocker.transform.parent = _popups;
		_inputblocker.gameObject.SetActiveRecursively(false);
	}

	void OnRefillButtonClicked()
	{
		Logger.LogWarning("on refill button clicked");
		LobbyControl.instance.OnHeartPlusButtonClicked();
		Close();
	}
	
	void OnRequestButtonClicked()
	{
		Logger.LogWarning("on request button clicked");
		Speaker.instance.Play(SoundTags.Button);
		LobbyControl.instance.SetState(LobbyState.RequestHeart);
		Close();
	}
}
