/*
 * Shows the gacha information popup. ShowGachaInfoPopup activates it, clears the scroll list and
 * builds nine rows from the template item. OnEnable positions the popup, and in Japanese it shows
 * a policy sprite and moves and shortens the list. Closing clears the list, moves the popup back
 * under the lobby's popups and deactivates it.
 */
using UnityEngine;
using Calvirix;

public class GachaInfoPopup : MonoBehaviour
{
	public UIListItemContainer	_listItem_spin;
	public UIScrollList			_list;
	public PackedSprite			_japan_policy;
	
	public void ShowGachaInfoPopup(bool bFree)
	{
		// Activating here triggers OnEnable, so the layout is set before the rows are created.
		gameObject.SetActiveRecursively(true);
		_list.ClearList(true);

		// One row per reward position (0 to 8), each showing the free or the paid rewards.
		for (int i = 0; i < 9; ++i)
		{
			GachaInfoListItem item = _list.CreateItem(_listItem_spin.gameObject) as GachaInfoListItem;
			item.SetInfo(i, bFree);
		}
	}
	
	void OnEnable()
	{
		// 처음 로딩이면 리턴
		if (!LobbyControl.instance)
		{ return; }
		
		gameObject.transform.localPosition = new Vector3(89f, -220f, -50f);
		if (GlobalText.lang == SystemLanguage.Japanese)
		{
			_japan_policy.Hide(false);
			_list.transform.localPosition = new Vector3(-1f, 40f, -2f);
			// The Japanese layout moves the list 44 units up (40 against -4) and cuts its viewable
			// height by 69 (630 against 699).
			_list.viewableArea = new Vector2(530f, 630f);
		}
		else
		{
			_japan_policy.Hide(true);
			_list.transform.localPosition = new Vector3(-1f, -4f, -2f);
			_list.viewableArea = new Vector2(530f, 699f);
		}
	}
	
	void OnCloseButtonClicked()
	{
		_list.ClearList(true);
		gameObject.transform.parent = LobbyControl.instance._popups;
		gameObject.SetActiveRecursively(false);
	}
}
