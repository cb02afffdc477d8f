/*
 * Runs the ruby gift panel, whose send and accept tabs share one scroll list. OpenSendPannel fills
 * the list locally from the lobby's ranking list, skipping the local user and entries with user
 * number 0, and starts their portrait downloads. OpenAcceptPannel clears the list and asks the
 * server for the mail list. OnCashMailList fills it later, but only if the panel is still active
 * and the send tab is not selected, and it updates the unread badge through
 * RubyGiftButton.unreads. RemoveGiftListItem drops an accepted mail row and shows the amount
 * received.
 */
using System;
using UnityEngine;
using Calvirix;
using XXX;
using XDR;

public class GiftControl : CaramelBehaviour
{
	public PackedSprite			_huggingRubies;
	public PackedSprite			_noGifts;
	public PackedSprite			_noGiftsLabel;
	public UIRadioBtn			_radioSendButton;
	public UIRadioBtn			_radioAcceptButton;
	public GiftRubyListItem		_sendItem;
	public GiftRubyListItem		_acceptItem;
	public UIScrollList			_friendList;
	public PackedSprite			_unreadsBack;
	public SpriteText			_unreads;
	public RubyGiftPopup		_rubyGiftPopup;
	
	void Start()
	{
	}
	
	//-------------------------------------------------------------------------
	public void OpenSendPannel()
	{
		if (!_radioSendButton.Value)
		{
			_radioSendButton.Value = true;
		}
		
		_friendList.ClearList(true);
		
		_huggingRubies.Hide(false);
		_noGifts.Hide(true);
		_noGiftsLabel.Hide(true);
		// The badge shows the cached count from RubyGiftButton and is hidden at zero or below; its
		// text is set either way.
		bool unreadsOn = RubyGiftButton.unreads > 0;
		_unreadsBack.Hide(!unreadsOn);
		_unreads.Hide(!unreadsOn);
		_unreads.Text = RubyGiftButton.unreads.ToString();
		MakeFriendListItems();
	}
	
	void MakeFriendListItems()
	{
		UIScrollList rankingList = null;
		// If reaching the lobby's ranking list throws, for example because no LobbyControl
		// instance exists, the error is logged and the send list stays empty.
		try
		{
			rankingList = LobbyControl.instance._rankingList;
		}
		catch (Exception e)
		{
			Debug.LogWarning(e.StackTrace);
			Debug.LogError(e.Message);
			return;
		}
		
		int count = rankingList.Count;
		for (int i=0; i<count; ++i)
		{
			RankingListItem elem = rankingList.GetItem(i) as RankingListItem;
			if (elem == null)
			{ continue; }
			// 엘리먼트가 존재하지 않으면 continue;
			if (elem._userNo == (long)caramel.user._number || elem._userNo == 0)
			{ 
				// 진저라면 continue;
				continue;
			}
			// 내 자신이거나 진저(userNo==0)면 continue;
			
			GiftRubyListItem item = _friendList.CreateItem(_sendItem.gameObject) as GiftRubyListItem;
			item._userNo		= elem._userNo;
			item._photoUrl		= elem.photoUrl;

			// The URL is assigned after CreateItem, so the download is requested directly here; a
			// hidden profile sprite gets no download.
			if (!string.IsNullOrEmpty(item._photoUrl) && !item._profile.IsHidden())
			{
				PortraitLoader.instance.Download(item._profile, item._photoUrl, item._userNo);
			}
			item._msgLabel.Text = elem._nickname.Text;
		}
	}
	
	//-------------------------------------------------------------------------
	public void OpenAcceptPannel()
	{
		// 선물 받기는 서버에서 받아와야 한다.
		if (!_radioAcceptButton.Value)
		{
			_radioAcceptButton.Value = true;
		}
		
		_huggingRubies.Hide(true);
		_friendList.ClearList(true);
		// The list stays empty until the server's reply arrives in OnCashMailList.
		LobbyRelay (
			MakeMessage(
				typeof(XXP_LINEPANGPANG_V2_CashMailListToS),
				"userNo" , (long) caramel.user._number
			)
		);
	}
	
	//--------------------------------------------------------------------------
	
	public void OnCloseButtonClicked()
	{
		Speaker.instance.Play(SoundTags.Close);
		_friendList.ClearList(true);
		LobbyControl.instance.SetState(LobbyState.Main);
		// Runs after the list is cleared, so assets used only by the removed rows can be freed.
		Resources.UnloadUnusedAssets();
	}
	
	//--------------------------------------------------------------------------
	public void OnCashMailList(XXP_LINEPANGPANG_V2_CashMailListToC msg)
	{
		Debug.Log ("cash-maillist-count : " + msg.mailList.Count);
		
		if (! gameObject.active)
		{
			Debug.LogWarning("giftcontrol is inactive!");
			return;
		}
		
		// A reply that arrives after the user has switched to the send tab is dropped, so mail
		// rows never mix into the friend list.
		if (_radioSendButton.Value)
		{
			Debug.LogWarning("friend list is enabled");
			return;
		}
		
		bool hasMail = msg.mailList.Count > 0;
		_noGifts.Hide(hasMail);
		_noGiftsLabel.Hide(hasMail);
		// With an empty mail list, the cached unread count is zero and the badge is hidden.
		if (hasMail)
		{
			RubyGiftButton.unreads = msg.mailList.Count;
			_unreads.Text = msg.mailList.Count.ToString();
			_unreads.Hide(false);
			_unreadsBack.Hide(false);
		}
		else
		{
			RubyGiftButton.unreads = 0;
			_unreads.Hide(true);
			_unreadsBack.Hide(true);
		}
		
		foreach (XXP_LINEPANGPANG_V2_CashMailInfo info in msg.mailList)
		{
			GiftRubyListItem item = _friendList.CreateItem(_acceptItem.gameObject) as GiftRubyListItem;
			item.SetInfo(info);
		}
	}
	
	//--------------------------------------------------------------------------
	public void RemoveGiftListItem(XXP_LINEPANGPANG_V2_AcceptCashInCashMailBoxToC msg)
	{
		// The server's mail index is used as the row position, matching the Index that the accept
		// button sent.
		_friendList.RemoveItem((int)msg.mailIndex, true);
		_rubyGiftPopup.ShowTextMessage(string.Format(desc.OnGiftAccepted, msg.cash));
	}
}
