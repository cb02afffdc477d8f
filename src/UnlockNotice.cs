using UnityEngine;

/// <summary>
/// Shows a notice popup in front of the first UI camera with an input blocker behind it.
/// </summary>
public class UnlockNotice : PackedSprite {
    public UIButton         _inputblocker;
    public Transform        _popups;

	// Use this for initialization
	public override void Start () {
        base.Start();
	}
    
    public void Show(string title, string message) {        
        Camera camera = UIManager.instance.uiCameras[0].camera;
        Vector3 pos = camera.transform.position;
        pos.z += 30.0f;
        transform.position = pos;

        // The blocker is reparented so it sits 1 unit behind the popup and catches touches beneath
        // it.
        _inputblocker.transform.parent = transform;
        _inputblocker.transform.localPosition = new Vector3(0.0f, 0.0f, 1f);

        Speaker.instance.Play(SoundTags.Guide);
    }
    
    private void OnCloseButtonClicked() {
        Speaker.instance.Play(SoundTags.Close);

        // Both objects are moved back under _popups and deactivated, and the lobby returns to its
        // main state.
        transform.parent = _popups;
        gameObject.SetActiveRecursively(false);
        LobbyControl.instance.SetState(LobbyState.Main);

        _inputblocker.transform.parent = _popups;
        _inputblocker.gameObject.SetActiveRecursively(false);
    }
}
