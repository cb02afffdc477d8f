/*
 * Settings panel. Start hooks both volume sliders, loads their stored values with 0.5 as the
 * default, and shows the client version. Slider changes go to Speaker and PlayerPrefs, and
 * OnDisable writes PlayerPrefs to disk. The buttons open web pages that switch between alpha and
 * live URLs by server zone, replace the panel with a HelpTip, or reveal the user number.
 */
using UnityEngine;
using System;

public class Settings : CaramelBehaviour
{
    public UISlider _musicVolume = null;
    public UISlider _effectVolume = null;
    public SpriteText _resetGuide;
	
	public GlobalText _clientVersion;
    public SpriteText _sno;

    private void Start()
    {
        _musicVolume.SetValueChangedDelegate(OnMusicVolumeChanged);
        _effectVolume.SetValueChangedDelegate(OnEffectVolumeChanged);

        float effectVolume = PlayerPrefs.GetFloat("effectVolume", .5f);
        _effectVolume.Value = effectVolume;
        _effectVolume.defaultValue = effectVolume;

        float musicVolume = PlayerPrefs.GetFloat("musicVolume", .5f);
        _musicVolume.Value = musicVolume;
        _musicVolume.defaultValue = musicVolume;
		
		_clientVersion.Text = desc.ClientVersion + Caramel.instance.controller._clientVersion;
    }

    void OnMusicVolumeChanged(IUIObject obj)
    {
        // Without a Speaker the change is neither applied nor stored.
        if (Speaker.instance)
        {
            Speaker.instance.MusicVolume = _musicVolume.Value;
			PlayerPrefs.SetFloat("musicVolume", _musicVolume.Value);
        }
    }

    void OnEffectVolumeChanged(IUIObject obj)
    {
        if (Speaker.instance)
        {
            Speaker.instance.EffectVolume = _effectVolume.Value;
			PlayerPrefs.SetFloat("effectVolume", _effectVolume.Value);
        }
    }

	void OnCommerceButtonClicked()
	{
		Logger.Log("OnCommerceButtonClicked");
        Caramel.instance.controller.LaunchWeb(desc.Commerce, desc.CommerceUrl);
	}

    void OnCsButtonClicked()
    {
		Logger.Log("OnCsButtonClicked");
        // The alpha server zone gets the alpha support URL, and every other zone gets the live
        // one.
        CaramelBehaviour.controller.LaunchWeb(desc.CS, (CaramelBehaviour.controller._serverZone == CaramelController.ServerZone.ALPHA) ? desc.CsCenterUrlAlpha : desc.CsCenterUrl);
    }
	
    void OnHelpButtonClicked()
    {
		Logger.Log("OnHelpButtonClicked");
        if (Application.platform == RuntimePlatform.Android)
        {
            CaramelBehaviour.controller.LaunchWeb(desc.HELP, (CaramelBehaviour.controller._serverZone == CaramelController.ServerZone.ALPHA) ? desc.HelpUrlAlpha_Android : desc.HelpUrl_Android);
        }
        else
        {
            // Every platform other than Android, the editor included, gets the iOS help URLs.
            CaramelBehaviour.controller.LaunchWeb(desc.HELP, (CaramelBehaviour.controller._serverZone == CaramelController.ServerZone.ALPHA) ? desc.HelpUrlAlpha_IOS : desc.HelpUrl_IOS);
        }
    }
	
	void OnHowToPlayButtonClicked()
	{
		Logger.Log("OnHowToPlayButtonClicked");

        gameObject.SetActiveRecursively(false);

        UnityEngine.Object obj = Resources.Load("Prefabs/HelpTip");
        GameObject go = Instantiate(obj) as GameObject;
        // The tip goes at 320,-480, with a z 10 less than this panel, which is already hidden.
        go.transform.localPosition = new Vector3(320, -480, gameObject.transform.position.z - 10);
        go.GetComponent<HelpTip>().ShowHelpTip(false);
	}

    void OnNoticeButtonClicked()
    {
        CaramelBehaviour.controller.LaunchWeb(desc.Notice, (CaramelBehaviour.controller._serverZone == CaramelController.ServerZone.ALPHA) ? desc.NoticeUrlAlpha : desc.NoticeUrl);
    }

    // Save all settings
    void OnDisable()
    {
        PlayerPrefs.Save();
    }

    void OnEnable()
    {
        // Each opening hides the user number again, so it has to be revealed anew.
        _sno.Hide(true);
    }


    void OnUserNoButtonClicked()
    {
		if (Input.touchCount > 0)
		{
			Touch touch = Input.touches[0]; 
			// tapCount above 2 means the first touch must be at least a triple tap; fewer taps do
			// nothing.
			if (_sno != null && touch.tapCount > 2)
			{
				_sno.Hide(false);
				_sno.Text = "user : " + CaramelBehaviour.caramel.user._number.ToString();
				return;
			}
		}
    }
	
	void OnPolicyButtonClicked()
	{
		Logger.Log("OnPolicyButtonClicked");
		// The policy page opens with an empty title.
		Caramel.instance.controller.LaunchWeb(string.Empty, desc.PolicyUrl);
	}
}
