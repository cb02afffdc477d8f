/*
 * One row of the ruby gift list, used either as a send row holding a friend's number or as an
 * accept row built from a server mail entry. The send button hands the friend number to the lobby,
 * and the accept button relays the row's Index and the mail ID to the server. The profile portrait
 * is downloaded when the row is enabled or given its info. On disable the download is cancelled
 * and an unnamed texture is swapped for the default one.
 */
using System;
using UnityEngine;
using Calvirix;
using XXX;
using XDR;

public class GiftRubyListItem : UIListItemContainer
{
	public SimpleSprite	_profile;
	public DynamicText	_msgLabel;
	public Texture2D	_defaultTexture;
	
	public long			_userNo;
	public long			_mailIdentifier;
	public ushort		_cash;
	public string		_photoUrl = string.Empty;
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void OnDestroy()
	{
		_profile	= null;
		_msgLabel	= null;
	}
	
	void OnSendButtonClicked()
	{
		Logger.Log("OnSendButtonClicked");
		LobbyControl.instance.OnGiftButtonClicked(_userNo);
	}
	
	void OnAcceptButtonClicked()
	{
		Logger.Log("OnAcceptButtonClicked");
		
		CaramelBehaviour.LobbyRelay (
		    CaramelBehaviour.MakeMessage (
				typeof(XXP_LINEPANGPANG_V2_AcceptCashInCashMailBoxToS),
				"userNo", (long)Caramel.instance.user._number,
				"mailIndex", (uint)Index,
				"mailID", _mailIdentifier
			)
		);
	}
	
	public void SetInfo(XXP_LINEPANGPANG_V2_CashMailInfo info)
	{
		_msgLabel.Text	= string.Format(desc.MyGiftMgs, info.friendNick, info.cash);
		_userNo			= info.friendUserNo;
		_mailIdentifier	= info.mailID;
		_photoUrl		= info.photoURL;
		// The row was enabled before its URL was set, so OnEnable started no download.
		if (!string.IsNullOrEmpty(_photoUrl))
		{
			PortraitLoader.instance.Download(_profile, _photoUrl, _userNo);
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		if (string.IsNullOrEmpty(_photoUrl))
		{ return; }
		
		PortraitLoader.instance.Download(_profile, _photoUrl, _userNo);
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		// Rows with no URL never started a download, so there is nothing to cancel or restore.
		if (string.IsNullOrEmpty(_photoUrl))
		{ return; }

		PortraitLoader.instance.CancelDownload(_photoUrl, _userNo);

		Texture curTex = _profile.renderer.material.mainTexture;
		// Only an unnamed texture is destroyed before the default is put back.
		if (curTex && curTex.name.Length == 0)
		{
			GameObject.Destroy(curTex);
			_profile.renderer.material.mainTexture = _defaultTexture;
		}
	}
}
