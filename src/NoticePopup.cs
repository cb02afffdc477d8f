/*
 * Shows server notices one after another in a popup above the lobby's main screen. Show resets the
 * popup and stores the notice list, and PopNotice shows the first notice as text or as a
 * downloaded image. Closing removes that notice and shows the next one. The expose toggle writes
 * the notice sequence and today's date to PlayerPrefs, and PopNotice then skips that notice for
 * the rest of the same day. When the stage is active or the ranking list is inactive, the popup
 * stays closed.
 */
using UnityEngine;
using System.Collections;

public class NoticePopup : SimpleSprite
{
	/// <summary>
	/// The bits are tested with Text first, so a type that has both bits, 4096 | 8192 = 12288, is
	/// shown as text.
	/// </summary>
	[System.FlagsAttribute]
	public enum NoticeType
	{
		Text = 4096,
		Image = 8192,
	}
	
	public UIButton				_inputBlocker;
	public UIStateToggleBtn		_exposeCheck = null;
	public UIScrollList			_scrollList	= null;
	public NoticeListItem 		_noticeItem = null;
	public Transform 			_popups = null;
	
	public UIButton				_detailButton = null;
			
	XXP_LINEPANGPANG_V3_NoticeListToC _info = null;

	public override void Start()
	{
		base.Start();
	}

	public void Show(XXP_LINEPANGPANG_V3_NoticeListToC msg)
	{
		Logger.Log("XXP_LINEPANGPANG_V3_NoticeListToC");
		// The reset comes before the new list is stored, because ResetPopup clears the stored
		// list.
		ResetPopup();
		
		_info = msg;
		
		Logger.Log("notice list count = " + _info.noticeList.Count);
		
		PopNotice();
	}
	
	public void ResetPopup()
	{
		_info = null;
		_scrollList.ClearList(true);
		
		_inputBlocker.transform.parent = _popups;
		_inputBlocker.gameObject.active = false;
		
		this.transform.parent = _popups;
		if (this.gameObject.active)
			this.gameObject.SetActiveRecursively(false);
	}
	
	bool hasMoreNotices
	{
		get { return _info != null && _info.noticeList.Count > 0; }	
	}
	
	public void PopNotice()
	{
		Logger.Log("PopNotice");
		if (hasMoreNotices == false)
		{
			Logger.Log("empty notice");
			return;
		}
		
		// 스테이지에서는 on/off가 되지 않도록 설정
		StageControl stage = StageControl.instance;
		// The notice stays at the front of the queue, so it can be shown on a later call.
		if (stage && stage.gameObject.active)
		{
			return;
		}
		
		XXP_LINEPANGPANG_V3_NoticeInfo notice = _info.noticeList.First.Value;
		
		// 컨텐츠가 이전이랑 같으면, 보지 않고 넘긴다.
		if (notice.llNoticeSeq.ToString() == PlayerPrefs.GetString("Notice", "0xdeadbeef"))
		{
			// A notice is skipped only when both the stored sequence and the stored date match, so
			// the same notice is shown again the next day.
			string date = System.DateTime.Today.ToString();
			if (date == PlayerPrefs.GetString("NoticeTime", string.Empty))
			{
				// This path removes the skipped notice and moves on to the next one, which also
				// plays the close sound.
				OnCloseButtonClicked();
				return;
			}			
		}
		
		Transform lobbySpace = LobbyControl.instance._states[(int)LobbyState.Main].transform;
		transform.parent = lobbySpace;
		transform.localPosition = new Vector3(320, -480, -10);
		// The popup is parented to the main lobby state so it is shown inside that screen.
		CaramelBehaviour.AdjustPosition( transform, 20 );
		
		_scrollList.ClearList(true);

		if ((notice.nNoticeType & (int)NoticeType.Text) == (int)NoticeType.Text)
		{
			PutText(notice.strContent);
		}
		else if ((notice.nNoticeType & (int)NoticeType.Image) == (int)NoticeType.Image)
		{
			PutImage(notice.strContent);
		}
		else
		{
			Logger.LogError("unable to determine notice category. = " + notice.nNoticeType);
		}
	}

	void CheckDetailInfo()
	{
		XXP_LINEPANGPANG_V3_NoticeInfo notice = _info.noticeList.First.Value;
		Logger.Log("notice.strUrl = " + notice.strUrl);
		if (notice.strUrl == string.Empty)
		{
			// With no URL the list starts 10 high and shows 630 pixels and the detail button and
			// its label are hidden; with a URL the list moves to 60 and shows 500, so the detail
			// button has room.
			_scrollList.transform.localPosition = new Vector3(0, 10, -1);
			_scrollList.viewableArea = new Vector2(490, 630);
			
			_detailButton.Hide(true);
			
			Transform label = _detailButton.transform.FindChild("detail_label");
			if (label) 
			{
				 GlobalSprite gs = label.GetComponent<GlobalSprite>();
				 if (gs)
				 	gs.Hide(true);
			}
		}
		else
		{
			_scrollList.transform.localPosition = new Vector3(0, 60, -1);
			_scrollList.viewableArea = new Vector2(490, 500);
			
			_detailButton.Hide(false);
			
			Transform label = _detailButton.transform.FindChild("detail_label");
			if (label) 
			{
				 GlobalSprite gs = label.GetComponent<GlobalSprite>();
				 if (gs)
				 	gs.Hide(false);
			}
		}
		
		_scrollList.UpdateCamera();
	}
	
	public void PutText(string text)
	{
		NoticeListItem item = _scrollList.CreateItem(_noticeItem.gameObject) as NoticeListItem;
		// ClosePopup clears the scroll list, which takes away the row just made; the notice stays
		// queued because it is not removed here.
		if (item == null || LobbyControl.instance._rankingList.gameObject.active == false)
		{
			Logger.LogError("unable to cast noticelistitem");
			ClosePopup();
			return;
		}
				
		gameObject.SetActiveRecursively(true);
		_inputBlocker.transform.parent = transform;
		_inputBlocker.transform.localPosition = new Vector3(0, 0, 1);
		_inputBlocker.gameObject.active = true;
		
		CheckDetailInfo();
		
		// remove unused sprite
		SimpleSprite image = item._image;
		item.RemoveChild(image.gameObject);
		Destroy(image.gameObject);
		
		SpriteText message = item._message;
		message.Text = text;
		// Y grows upward, so the height is top minus bottom, and the background is sized to the
		// text it holds.
		float width = message.UnclippedBottomRight.x - message.UnclippedTopLeft.x;
		float height = message.UnclippedTopLeft.y - message.UnclippedBottomRight.y;
		
		item._background.SetSize(width, height);
		
		_scrollList.RepositionItems();
	}
	
	public void PutImage(string url)
	{
		NoticeListItem item = _scrollList.CreateItem(_noticeItem.gameObject) as NoticeListItem;
		if (item == null || LobbyControl.instance._rankingList.gameObject.active == false)
		{
			Logger.LogError("unable to cast noticelistitem");
			ClosePopup();
			return;
		}
		
		SpriteText message = item._message;
		item.RemoveChild(message.gameObject);
		Destroy(message.gameObject);		
		
		Logger.LogWarning("url : " + url);
		// The coroutine runs on the portrait loader, so the download is not stopped by this popup
		// becoming inactive while it waits.
		PortraitLoader.instance.StartCoroutine(_Download(url, delegate(WWW www) {
			// Checked again after the wait, because the row or the ranking list can change during
			// the download; a failed download closes the popup the same way.
			if (item == null || LobbyControl.instance._rankingList.gameObject.active == false || www.error != null)
			{
				ClosePopup();
				return;
			}
					
			gameObject.SetActiveRecursively(true);
			_inputBlocker.transform.parent = transform;
			_inputBlocker.transform.localPosition = new Vector3(0, 0, 1);
			_inputBlocker.gameObject.active = true;
			
			CheckDetailInfo();
						
			SimpleSprite image = item._image;
			
			Texture2D tex = www.textureNonReadable;
			
			image.Hide(false);
			image.renderer.sharedMaterial.mainTexture = tex;
			image.SetColor(new Color(1f, 1f, 1f, 1f));			
			// Together with full UVs, these calls show the whole downloaded texture at its own
			// pixel size, and the background gets the same size.
			image.SetLowerLeftPixel(0, tex.height);
			image.SetPixelDimensions(tex.width, tex.height); 
			image.SetSize(tex.width, tex.height); 
			item._background.SetSize(tex.width, tex.height);
			
			image.SetUVs(new Rect(0, 0, 1, 1));
			
			_scrollList.RepositionItems();
			
			Logger.Log("DownloadComplete");
		}));	
	}
	
	/// <summary>
	/// The callback receives the request once it finishes, whether or not it succeeded; it is
	/// disposed after the callback.
	/// </summary>
	IEnumerator _Download(string url, System.Action<WWW> completed)
	{
		WWW www = new WWW(url);
		yield return www;

	completed(www);
		www.Dispose();
	}
	
	void OnCloseButtonClicked()
	{
		Logger.Log("OnCloseButtonClicked");
		ClosePopup();
		// The first notice is removed after closing, so _info has to be set; the next notice, if
		// any, then goes through PopNotice with its own checks.
		_info.noticeList.RemoveFirst();
		
		if (hasMoreNotices)
			PopNotice();
	}
	
	/// <summary>
	/// Unlike ResetPopup, this keeps the notice list, plays the close sound and saves PlayerPrefs,
	/// which writes any change from the expose toggle.
	/// </summary>
	void ClosePopup()
	{
		Speaker.instance.Play(SoundTags.Close);
		
		_inputBlocker.transform.parent = _popups;
		_inputBlocker.gameObject.active = false;
		
		this.transform.parent = _popups;
		if (this.gameObject.active)
			this.gameObject.SetActiveRecursively(false);
		
		_scrollList.ClearList(true);
		
		PlayerPrefs.Save();
	}
	
	void OnExposeRadioClicked()
	{
		Logger.Log("expose check - "+_exposeCheck.StateNum);
		if (hasMoreNotices == false)
			return;
		
		XXP_LINEPANGPANG_V3_NoticeInfo notice = _info.noticeList.First.Value;
		
		// State 0 removes both keys, so the notice will be shown again; state 1 stores the current
		// sequence and date, which PopNotice compares on later calls.
		if (_exposeCheck.StateNum == 0)
		{
			PlayerPrefs.DeleteKey("Notice");
			PlayerPrefs.DeleteKey("NoticeTime");
		}
		else if (_exposeCheck.StateNum == 1)
		{
			PlayerPrefs.SetString("Notice", notice.llNoticeSeq.ToString());
			PlayerPrefs.SetString("NoticeTime", System.DateTime.Today.ToString());
		}
	}
	
	void OnDetailButtonClicked()
	{
		// The title and URL of the notice at the front of the queue are used.
		XXP_LINEPANGPANG_V3_NoticeInfo notice = _info.noticeList.First.Value;
		Caramel.instance.controller.LaunchWeb(notice.strTitle, notice.strUrl);
	}
}
