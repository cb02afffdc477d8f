/*
 * Shows one shared message box with either the OK buttons or the Yes/No buttons and runs the
 * caller's action for the pressed button. While it is open, SetMask is called for the Default
 * layer if the first UI camera's mask lacks that bit, and closing undoes it.
 */
using System;
using UnityEngine;

public class YesNoDialog : CaramelBehaviour
{
	private static YesNoDialog _instance;

    /// <summary>
    /// True when _Show called SetMask, so the close handlers know to call ResetMask.
    /// </summary>
    bool layerChanged;
	/// <summary>
	/// Made on first use from the Resources prefab. The copy's Awake also stores itself here and
	/// hides.
	/// </summary>
	public static YesNoDialog instance
	{
		get
		{
			if (!_instance)
			{
				GameObject prefab = Resources.Load("Prefabs/YesNoDialog") as GameObject;
				prefab = GameObject.Instantiate(prefab) as GameObject;
				_instance = prefab.GetComponent<YesNoDialog>();
            }

			return _instance;
		}
	}
	
	public SpriteText message;
	public Transform _yesNoStyle;
	public Transform _okayStyle;
	
	private Action _okay;
	private Action _deny;
	
	/// <summary>
	/// Hidden as it wakes, not at Start: a dialog made on first use is shown before its Start runs.
	/// </summary>
	void Awake()
	{
		_instance = this;
		gameObject.SetActiveRecursively(false);
	}
	
	public static void ShowOkay(string msg, Action okay, Action deny)
	{
		// Detaching the yes/no set keeps it inactive while the dialog is activated recursively, so
		// only the OK set shows. It is then reattached at local zero for the next call.
		Transform yesNoStyle = instance._yesNoStyle;
		yesNoStyle.parent = null;
		instance._Show(msg, okay, deny);		
		yesNoStyle.parent = instance.transform;
		yesNoStyle.localPosition = Vector3.zero;
	}
	
	public static void ShowYesNo(string msg, Action okay, Action deny)
	{
		// Mirror of ShowOkay: the OK set is left out, so only the yes/no buttons show.
		Transform okayStyle = instance._okayStyle;
		okayStyle.parent = null;
		instance._Show(msg, okay, deny);		
		okayStyle.parent = instance.transform;
		okayStyle.localPosition = Vector3.zero;
	}
	
	private void _Show(string msg, Action okay, Action deny)
	{
        EZCameraSettings settings = UIManager.instance.uiCameras[0];
        // Bit 0 is Unity's Default layer. A mask of 6 (binary 110) gives 0 here, so layerChanged
        // is true.
        layerChanged = ((int)settings.mask & 1) == 0;
        
		if(layerChanged)
		{
			SetMask(1 << LayerMask.NameToLayer("Default"));
		}
		
		// Each call replaces both actions, so only the latest caller's actions run.
		_okay = okay;
		_deny = deny;
		
		Camera camera = UIManager.instance.uiCameras[0].camera;
		Vector3 pos = camera.transform.position;
		// Puts the dialog 5 units from the camera along world z.
		pos.z += 5;
		transform.position = pos;
		
		gameObject.SetActiveRecursively(true);
		message.Text = msg;
	}
	
	void OnDeny()
	{
		gameObject.SetActiveRecursively(false);
        // The mask is reset first too, so a dialog the callback opens adds the layer again.
        if(layerChanged)
        {
            ResetMask(1 << LayerMask.NameToLayer("Default"));
            layerChanged = false;
        }
		if(_deny != null) _deny();
	}
	
	void OnOkay()
	{
		// Same order as OnDeny: hide, undo the mask, then run the action.
		gameObject.SetActiveRecursively(false);
        if(layerChanged)
        {
            ResetMask(1 << LayerMask.NameToLayer("Default"));
            layerChanged = false;
        }
		if(_okay != null) _okay();
	}
}
