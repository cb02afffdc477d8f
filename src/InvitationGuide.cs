/*
 * Shows a guide popup whose material depends on the game language. While it is enabled in play
 * mode it holds the input blocker under itself. Once it is no longer visible, it puts itself and
 * the blocker back under their popup parents and deactivates both.
 */
using UnityEngine;

public class InvitationGuide : SimpleSprite
{
	public UIButton _inputblocker;
	public Transform _popups;
	
	public Material[] _materials;
	
	public override void Start ()
	{
		base.Start ();
	
		if(!_popups){
			GameObject parent = GameObject.Find("/popups");
			_popups = parent.transform;
		}
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		if(!Application.isPlaying)
			return;
	
		Logger.LogWarning("guide.onenable");
		
		_inputblocker.gameObject.active = true;
		_inputblocker.transform.parent = transform;
		_inputblocker.transform.localPosition = new Vector3(-16, 138, 1);
		
		// Japanese uses material 0 and any other language uses material 1.
		renderer.sharedMaterial = _materials[GlobalText.lang == SystemLanguage.Japanese? 0 : 1];
	}	
	
	protected void OnBecameInvisible ()
	{
		if(!Application.isPlaying)
			return;
		
		transform.parent = _popups;
		gameObject.SetActiveRecursively(false);
			
		_inputblocker.transform.parent = LobbyControl.instance._popups;
		_inputblocker.gameObject.active = false;
	}
	
	void OnCloseButtonClicked(){
		Speaker.instance.Play(SoundTags.Close);
		
		gameObject.SetActiveRecursively(false);
	}
}
