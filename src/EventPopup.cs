/*
 * Places the event popup on the lobby's main board with a message and one of two animations;
 * closing clears the result flag and parks it, hidden, under the lobby's popup container.
 */
using UnityEngine;

public class EventPopup : SimpleSprite {
	
	public PackedSprite _brown;
	public GlobalText _message;
	bool _bShowResult = false;

	public bool bShowResult
	{get{return _bShowResult; } set{ _bShowResult = value; }}
	
	// Use this for initialization
	public override void Start () {
		base.Start();
	}
	
	public void ShowEventInfo(int type, string msg){		
		gameObject.transform.parent = LobbyControl.instance._mainBoard;
		gameObject.transform.localPosition = new Vector3(0f, -64f, -90f);
		
		// A null message keeps the text from the previous showing.
		if(msg != null) {
			_message.Text = msg;
		}
		
		_brown.CurAnimIndex = Mathf.Clamp(type, 0, 1);
		_brown.PlayAnim(_brown.CurAnimIndex);
	}
	
	void OnCloseButtonClicked(){
		_bShowResult = false;
		gameObject.transform.parent = LobbyControl.instance._popups;
		gameObject.SetActiveRecursively(false);
	}
}
