/*
 * Drives the mailbox screen: while a list is awaited it shows a loading indicator and hides every
 * other element, then ShowMailList fills a scroll list with one row per supported mail, copied
 * from the two row templates. The count property updates the unread badge, and the empty-state
 * sprites, limit sprite and accept-all button are switched to match the list. RemoveMailItem drops
 * a single row after it has been handled, and the accept-all button sends one request for every
 * mail.
 */
using UnityEngine;
using System.Collections.Generic;

using XXP_LINEPANGPANG_V2_MailInfo = PangYa_LINEPANGPANG_V2.PangYa_LINEPANGPANG_V2_MailInfo;
using XXP_LINEPANGPANG_AcceptAllMailToS = PangYa_LINEPANGPANG_V3.PangYa_LINEPANGPANG_AcceptAllMailToS;

public class Messages : MonoBehaviour
{
	public PackedSprite _noMessages = null;
	public GlobalSprite _noMessageLabel = null;
	public UIScrollList _messageList = null;
	public UIButton			_acceptButton = null;
		
	public SpriteText _unreadCount = null;
	public PackedSprite _unreadCountBack = null;
	
	public MsgListItem _sendItem;
	public MsgListItem _acceptItem;
	
	public PackedSprite _messageLimit = null;
	
	public GameObject _loading = null;
	
	public int _count = 0;
	
	void Start()
	{
	}
	
	/// <summary>
	/// Setting the value also updates the unread badge: zero deactivates and hides the badge and
	/// its number, and any other value shows them with the number as text, e.g. 3 shows "3".
	/// </summary>
	public int count
	{
		get { return _count; }
		set
		{
			_count = value;
			if (value == 0)
			{
				 // hide
				_unreadCountBack.gameObject.SetActiveRecursively(false);
				_unreadCountBack.Hide(true);
				_unreadCount.Hide(true);
			}
			else
			{
				_unreadCountBack.gameObject.SetActiveRecursively(true);
				_unreadCountBack.Hide(false);
				_unreadCount.Hide(false);
				_unreadCount.Text = value.ToString();
			}
		}
	}
	
	void OnEnable()
	{
		_loading.active = true;
		_noMessages.Hide(true);
		_noMessageLabel.Hide(true);
		if (!_messageLimit.IsHidden())
			_messageLimit.Hide(true);
		_acceptButton.gameObject.SetActiveRecursively(false);
	}
	
	public void ShowMailList(List<XXP_LINEPANGPANG_V2_MailInfo> list)
	{
		_loading.active = false;
		// The badge counts every mail the server sent, including types that the switch below
		// skips, so it can be larger than the number of rows built.
		count = list.Count;
		
		_messageList.ClearList(true);
		
		foreach(XXP_LINEPANGPANG_V2_MailInfo each in list)
		{
			MsgListItem lineObj = null;
			// Gift and gift-request mail use the accept template and heart requests use the send
			// template; any other type makes no row.
			switch (each.mailType)
			{
			case (sbyte)MailType.MT_HPGIFT:
			case (sbyte)MailType.MT_HPREQGIFT:
				lineObj = _acceptItem;
				break;
				
			case (sbyte)MailType.MT_HPREQ:
				lineObj = _sendItem;
				break;

			default:
				continue;
			}
			
			if (lineObj == null)
				continue;

			lineObj = _messageList.CreateItem(lineObj.gameObject) as MsgListItem;
			lineObj.SetInfo(each);
			// The portrait is fetched only when a photo URL is present and the profile sprite of
			// the new row is not hidden.
			if (each.photoURL != string.Empty && !lineObj._profile.IsHidden())
				PortraitLoader.instance.Download(lineObj._profile, each.photoURL, each.friendUserNo);				
		}
		
		Logger.Log("messsage count : " + list.Count);
		
		// set enable buttons
		if (list.Count == 0)
		{
			_noMessages.gameObject.SetActiveRecursively(true);
			_noMessageLabel.Hide(false);
			_noMessages.Hide(false);
			_messageLimit.Hide(true);
			_acceptButton.gameObject.SetActiveRecursively(false);
			_messageLimit.gameObject.active = false;
		}
		else
		{
			_noMessageLabel.Hide(true);
			_noMessages.Hide(true);
			_messageLimit.Hide(false);
			_noMessages.gameObject.SetActiveRecursively(false);			
			_acceptButton.gameObject.SetActiveRecursively(true);
			_messageLimit.gameObject.active = true;			
		}
	}
	
	public void RemoveMailItem(int index)
	{
		_messageList.RemoveItem(index, true);
		
		// Only the accept-all button reacts to the list becoming empty; the badge count and the
		// empty-state sprites keep their values.
		if (_messageList.Count == 0)
		{
			_acceptButton.gameObject.SetActiveRecursively(false);
		}
	}
	
	void OnAcceptAllButoonClicked()
	{			
		// The confirmation dialog opens right after the request is relayed, without waiting for
		// any reply.
		CaramelBehaviour.LobbyRelay(
			CaramelBehaviour.MakeMessage(typeof(XXP_LINEPANGPANG_AcceptAllMailToS), "userNo", (long)Caramel.instance.user._number));
		
		CaramelBehaviour.ShowOkayDialog(
			desc.AllAccepted,
			null);
	}
}
