/*
 * Shows one mailbox row and sends the server request for that mail when its button is clicked.
 * SetInfo stores the mail ID, the friend's number and the photo URL, and both requests later send
 * them together with the row's list index. Enabling the row starts the portrait download and
 * disabling it cancels the download and puts back the default texture.
 */
using UnityEngine;

using XXP_LINEPANGPANG_V2_MailInfo = PangYa_LINEPANGPANG_V2.PangYa_LINEPANGPANG_V2_MailInfo;
using XXP_LINEPANGPANG_GiveHPInMailBoxToS_2 = PangYa_LINEPANGPANG_V3.PangYa_LINEPANGPANG_GiveHPInMailBoxToS_2;
using XXP_LINEPANGPANG_UseHPInMailBoxToS_2 = PangYa_LINEPANGPANG_V3.PangYa_LINEPANGPANG_UseHPInMailBoxToS_2;

public class MsgListItem : UIListItemContainer
{
	public SimpleSprite	_profile;
	public UIButton		_sendButton = null;
	public UIButton		_acceptButton = null;
	public UIButton		_acceptNsendButton = null;
	public DynamicText	_mailDesc = null;
	public Texture2D	_defaultTexture = null;
	
	long				_mailID = 0;	
	public long				_userNo = 0;
	string				_photoUrl = string.Empty;

	public override void Start()
	{
		base.Start();
	}
	
	public override void OnDestroy()
	{
		_profile = null;
		_sendButton = null;
		_acceptButton = null;
		_mailDesc = null;
	}

	public void SetInfo(XXP_LINEPANGPANG_V2_MailInfo info)
	{
		
		Logger.LogWarning("friendUserNo = "+info.friendUserNo);
		// Gift rows come from the template that has no send button and request rows from the one
		// without an accept button, so an error is logged whenever the assigned button does not
		// fit the mail type.
		if (info.mailType == (sbyte)MailType.MT_HPGIFT || info.mailType == (sbyte)MailType.MT_HPREQGIFT)
		{
			if (_sendButton != null)
				Logger.LogError("do not make '_sendButton'");
			
			_mailDesc.Text = info.friendNick + desc.GiveHeart;
			_photoUrl = info.photoURL;
			_userNo = info.friendUserNo;
		}
		else if (info.mailType == (sbyte)MailType.MT_HPREQ)
		{
			if (_acceptButton != null)
				Logger.LogError("do not make '_acceptButton'");
			
			_mailDesc.Text = info.friendNick + desc.RequestHeart;
			_photoUrl = info.photoURL;
			_userNo = info.friendUserNo;
		}
		
		// The mail ID is kept for every type, including those that set neither the text nor the
		// photo URL.
		_mailID = info.mailID;
	}
	
	void OnSendButtonClicked()
	{
		Logger.Log("OnSendButtonClicked");
		
		// The row's current position in the list goes out as mailIndex next to the mail ID, so the
		// row must not have been moved when it is clicked.
		CaramelBehaviour.LobbyRelay(
			CaramelBehaviour.MakeMessage(typeof(XXP_LINEPANGPANG_GiveHPInMailBoxToS_2),
			"userNo", (long)Caramel.instance.user._number,
			"mailIndex", (uint)Index,
			"mailID", _mailID
			));
	}
	
	void OnAcceptButtonClicked()
	{	
		Logger.Log("OnAcceptButtonClicked");
		
		CaramelBehaviour.LobbyRelay(
			CaramelBehaviour.MakeMessage(typeof(XXP_LINEPANGPANG_UseHPInMailBoxToS_2),
			"userNo", (long)Caramel.instance.user._number,
			"mailIndex", (uint)Index,
			"mailID", _mailID
			));		
	}
	
	void OnAcceptNSendButtonClicked()
	{
		Logger.Log("OnAcceptNSendButtnClicked");
	}

	public override void OnEnable()
	{		
		base.OnEnable();
		
		// Rows that never got a photo URL make no download request.
		if (_photoUrl == string.Empty)
			return;

		PortraitLoader.instance.Download(_profile, _photoUrl, _userNo);
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
	
		if (_photoUrl == string.Empty)
			return;
		
		if (PortraitLoader.instance != null)
			PortraitLoader.instance.CancelDownload(_photoUrl, _userNo);
		
		// 씬이 변경될 경우 기본 텍스처 지정 삭제
		SetDefaultTexture();
	}
	void SetDefaultTexture()
	{
		if (_profile != null)
		{
			Texture tex = _profile.renderer.material.mainTexture;
			// Only a texture with an empty name is destroyed and swapped for the default, so a
			// named texture stays on the material.
			if (tex != null && tex.name.Length == 0)
			{
				Destroy(tex);
				if (_defaultTexture != null)
					_profile.renderer.material.mainTexture = _defaultTexture;
			}						
		}
	}
}
