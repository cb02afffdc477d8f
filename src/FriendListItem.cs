/*
 * Represents one friend row in a lobby list. SetInfo stores the friend's user number and photo
 * URL, OnEnable starts a portrait download for it, and OnDisable cancels the download and restores
 * the default texture. The invite, share and heart-request buttons each open an okay dialog, and
 * its confirm callback relays a lobby message carrying the local user's number, the stored friend
 * number and this row's Index. SetInfo has to run before the row is enabled, or no portrait
 * download starts.
 */
using System;
using UnityEngine;
using Calvirix;
using XXX;
using XDR;

public class FriendListItem : UIListItemContainer
{
	public DynamicText	_nickname;
	public SimpleSprite _profile;
	public Texture2D	_defaultTexture;
	
	long	_userNo;
	/// <summary>
	/// Starts empty so that OnEnable and OnDisable skip all portrait work until SetInfo supplies a
	/// URL.
	/// </summary>
	string	_photoUrl = string.Empty;
	
	public long	userNo
	{
		get { return _userNo; }
	}
	
	public string photoUrl
	{
		get { return _photoUrl; }
	}
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void OnDestroy()
	{
		_nickname	= null;
		_profile	= null;
	}
	
	public void SetInfo(long userNo, string photoURL)
	{
		_userNo		= userNo;
		_photoUrl	= photoURL;
	}
	
	void OnInviteButtonClicked()
	{
		Logger.LogWarning("on invite button clicked");
		CaramelBehaviour.ShowOkayDialog(desc.OnInviteButtonClicked, OnInviteButtonOKClicked, null);
	}
	
	void OnInviteButtonOKClicked()
	{
		// The row's list position goes out as friendIndex next to both user numbers; the share and
		// heart-request messages carry the same three fields.
		CaramelBehaviour.LobbyRelay(
			CaramelBehaviour.MakeMessage
			(
				typeof(XXP_LINEPANGPANG_InviteFriendToS),
				"userNo"		, (long)Caramel.instance.user._number,
				"friendUserNo"	, _userNo,
				"friendIndex"	, (uint)Index
			)
		);
	}
	
	void OnShareButtonClicked()
	{
		// The lobby state chooses the dialog; in any state other than ShareLevelup or ShareScore
		// the click does nothing.
		if (LobbyControl.instance.state == LobbyState.ShareLevelup)
		{
			CaramelBehaviour.ShowOkayDialog(desc.ShareLevelUp, OnShareLevelUpOKClicked, null);
		}
		else if (LobbyControl.instance.state == LobbyState.ShareScore)
		{
			CaramelBehaviour.ShowOkayDialog(desc.ShareBestScore, OnShareBestScoreOKClicked, null);
		}
	}
	
	void OnShareLevelUpOKClicked()
	{
		CaramelBehaviour.LobbyRelay(
			CaramelBehaviour.MakeMessage(
				typeof(XXP_LINEPANGPANG_ShareLevelUpToS),
				"userNo"		, (long)Caramel.instance.user._number,
				"friendUserNo"	, _userNo,
				"friendIndex"	, (uint)Index
			)
		);
	}
	
	void OnShareBestScoreOKClicked()
	{
		CaramelBehaviour.LobbyRelay(
			CaramelBehaviour.MakeMessage(
				typeof(XXP_LINEPANGPANG_ShareNewRecordToS),
				"userNo"		, (long)Caramel.instance.user._number,
				"friendUserNo"	, _userNo,
				"friendIndex"	, (uint)Index
			)
		);
	}
	
	//----------------------------------------------
	// request a heart.
	//----------------------------------------------
	void OnRequestHeartClicked()
	{
		Logger.LogWarning("on RequestHeart button clicked");
		CaramelBehaviour.ShowOkayDialog(desc.OnRequestHeartClicked, OnRequestHeartOKClicked, null);
	}

	void OnRequestHeartOKClicked()
	{
		CaramelBehaviour.LobbyRelay(
			CaramelBehaviour.MakeMessage(
				typeof(XXP_LINEPANGPANG_ReqHPFriendToS),
				"userNo"		, (long)Caramel.instance.user._number,
				"friendUserNo"	, _userNo,
				"friendIndex"	, Index
			)
		);
	}

	public override void OnEnable()
	{
		base.OnEnable();
		if (_photoUrl == string.Empty)
		{ return; }

		PortraitLoader.instance.Download(_profile, _photoUrl, _userNo);
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		if (_photoUrl == string.Empty)
		{ return; }

		// The cancel runs only while the portrait loader instance still exists, but the texture
		// reset below runs either way.
		if (PortraitLoader.instance)
		{ PortraitLoader.instance.CancelDownload(_photoUrl, _userNo); }
		
		SetDefaultTexture();
	}
	
	void SetDefaultTexture()
	{
		if (_profile)
		{
			Texture curTex = _profile.renderer.material.mainTexture;
			// Only an unnamed texture is destroyed and replaced by the default, so a named texture
			// on the material stays in place.
			if (curTex && curTex.name.Length == 0)
			{
				GameObject.Destroy(curTex);
				if (_defaultTexture)
				{
					_profile.renderer.material.mainTexture = _defaultTexture;
				}
			}
		}
	}
}
