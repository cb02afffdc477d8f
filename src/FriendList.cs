/*
 * Fills a scrollable friend list for one of three uses: inviting, sharing a score or level-up, or
 * requesting hearts. An Open...Style call stores the previous object, hides the labels that don't
 * belong to that use and shows a loading text. The matching On... handler later receives the
 * server's friend list and clears the loading text. It then either shows an empty-list message or
 * adds one item per friend from that use's template, starting a portrait download where it can.
 */
using UnityEngine;

public class FriendList : MonoBehaviour {
	
	public PackedSprite _friendsLabel;
	public GlobalSprite _requestLabel;
	public SpriteText _shareScoreLabel;
	public SpriteText _shareLevelLabel;
	
	public UIScrollList _list;

	public FriendListItem _friendItem;
	public FriendListItem _shareMsgItem;
	public FriendListItem _requestItem;
	public SpriteText _emptyListLabel;
	
	private GameObject _preobj = null;
	public GameObject preObj { get { return _preobj; } }
	
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// One label serves as both the loading text and the empty-list message; the handlers hide it
	/// with false and set their own text when the list is empty.
	/// </summary>
	void ShowBrownLoading(bool bShow){
		_emptyListLabel.gameObject.active = bShow;
		_emptyListLabel.Text = "Loading...";
	}
	
	public void OpenInvitingStyle(GameObject preobj){
		_preobj = preobj;
		
		_shareScoreLabel.gameObject.active = false;
		_shareLevelLabel.gameObject.active = false;
		_emptyListLabel.gameObject.active = false;
		_requestLabel.gameObject.active = false;
		
		// Reactivates the label hidden just above, now as the loading text.
		ShowBrownLoading(true);
	}
	
	public void OpenSharingStyle(GameObject preobj){
		_preobj = preobj;
		
		_friendsLabel.gameObject.active = false;
		_requestLabel.gameObject.active = false;
		_emptyListLabel.gameObject.active = false;
		
		LobbyState state = LobbyControl.instance.state;
		// Only the label for the current share kind stays visible; in any other lobby state both
		// share labels keep their previous state.
		if (state == LobbyState.ShareScore)
		{
			_shareLevelLabel.gameObject.active = false;
		}
		else if (state == LobbyState.ShareLevelup)
		{
			_shareScoreLabel.gameObject.active = false;
		}
		
		ShowBrownLoading(true);
	}
	
	public void OpenRequestHeartStyle(GameObject preobj){
		_preobj = preobj;		
		_shareScoreLabel.gameObject.active = false;
		_shareLevelLabel.gameObject.active = false;
		_emptyListLabel.gameObject.active = false;
		_friendsLabel.gameObject.active = false;
		
		ShowBrownLoading(true);
	}
	
	public void OnInviteFriends(XXP_LINEPANGPANG_FriendListToC msg){
		ShowBrownLoading(false);
		
		Logger.Log("OnInviteFriends >>>>>>>>>>>>>>>>> ");
		if(0 == msg.friendList.Count){
			_emptyListLabel.gameObject.active = true;
			_emptyListLabel.Text = desc.Invite_EmptyList;
			return;
		}
		
		// Each friend gets a new item cloned from the invite template; its portrait is downloaded
		// only when a URL is present and the item's profile sprite is visible.
		foreach(XXP_LINEPANGPANG_SimpleFriendInfo info in msg.friendList){
			FriendListItem item = _list.CreateItem(_friendItem.gameObject) as FriendListItem;
			item._nickname.Text = info.nick;
			item.SetInfo(info.userNo, info.photoURL);
			
			if(info.photoURL != string.Empty && !item._profile.IsHidden()){
				PortraitLoader.instance.Download(item._profile, info.photoURL, info.userNo);
			}
		}
	}
	
	/// <summary>
	/// Same flow as inviting, but with the share template; score sharing below uses the same
	/// template and empty message.
	/// </summary>
	public void OnShareLevelup(XXP_LINEPANGPANG_FriendListToC msg){
		ShowBrownLoading(false);
		
		if(0 == msg.friendList.Count){
			_emptyListLabel.gameObject.active = true;		
			_emptyListLabel.Text = desc.Share_EmptyList;
			return;
		}
		
		foreach(XXP_LINEPANGPANG_SimpleFriendInfo info in msg.friendList){
			FriendListItem item = _list.CreateItem(_shareMsgItem.gameObject) as FriendListItem;
			item._nickname.Text = info.nick;
			item.SetInfo(info.userNo, info.photoURL);
			
			if(info.photoURL != string.Empty && !item._profile.IsHidden()){
				PortraitLoader.instance.Download(item._profile, info.photoURL, info.userNo);
			}
		}
	}
	
	public void OnShareScore(XXP_LINEPANGPANG_FriendListToC msg){
		ShowBrownLoading(false);
		
		if(0 == msg.friendList.Count){
			_emptyListLabel.gameObject.active = true;		
			_emptyListLabel.Text = desc.Share_EmptyList;
			return;
		}
		
		foreach(XXP_LINEPANGPANG_SimpleFriendInfo info in msg.friendList){
			FriendListItem item = _list.CreateItem(_shareMsgItem.gameObject) as FriendListItem;
			item._nickname.Text = info.nick;
			item.SetInfo(info.userNo, info.photoURL);
			
			if(info.photoURL != string.Empty && !item._profile.IsHidden()){
				PortraitLoader.instance.Download(item._profile, info.photoURL, info.userNo);
			}
		}
	}
	
	/// <summary>
	/// Same flow, using the request template and its own empty message.
	/// </summary>
	public void OnRequestHP(XXP_LINEPANGPANG_FriendListToC msg){
		ShowBrownLoading(false);
		
		if(0 == msg.friendList.Count){
			_emptyListLabel.gameObject.active = true;		
			_emptyListLabel.Text = desc.Request_EmptyList;
			return;
		}
		
		foreach(XXP_LINEPANGPANG_SimpleFriendInfo info in msg.friendList){
			FriendListItem item = _list.CreateItem(_requestItem.gameObject) as FriendListItem;
			item._nickname.Text = info.nick;
			item.SetInfo(info.userNo, info.photoURL);
			
			if(info.photoURL != string.Empty && !item._profile.IsHidden()){
				PortraitLoader.instance.Download(item._profile, info.photoURL, info.userNo);
			}
		}
	}

	public void RemoveFriendItem(int index) {
		_list.RemoveItem(index, true);
	}
	
	public void ClearList(bool destroy) {
		_list.ClearList(destroy);
	}
}
