/*
 * Text popup that activates itself with a message and, on confirm or close, moves back under
 * _popups and deactivates.
 */
using UnityEngine;

using XDR;

public class RubyGiftPopup : PackedSprite
{
    public GlobalText _textMessage;
	
	public Transform _popups;
	
	public override void Start()
	{
		base.Start();
		
		// An unassigned _popups is looked up by the root path "/popups".
		if(!_popups)
		{
			var o = GameObject.Find("/popups");
			if(!o) Debug.LogError("unable to find popups");
			_popups = o.transform;
		}
	}
	
	public void ShowTextMessage(string text)
    {
        gameObject.SetActiveRecursively(true);
        _textMessage.Text = text;
        _textMessage.Hide(false);
    }

	void OnConfirmButtonClicked()
	{
		OnCloseButtnClicked();
	}
	
    void OnCloseButtnClicked()
    {
        transform.parent = _popups;
        gameObject.SetActiveRecursively(false);
    }
}
