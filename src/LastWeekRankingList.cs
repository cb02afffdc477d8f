/*
 * Handles the last-week ranking panel's OK button: it plays a sound, returns the lobby to its main
 * state, destroys this object and all its children, then unloads unused assets.
 */
using UnityEngine;

public class LastWeekRankingList : MonoBehaviour {
	public UIScrollList _list;
	public LastWeekRankingListItem _listItem;
	public GlobalText _loading;
	
	void OnDestroy(){
		_list = null;
		_listItem = null;
		_loading = null;
	}
	
	void Destroy(){
		Transform[] children = gameObject.GetComponentsInChildren<Transform>(true);
		foreach(Transform tr in children){
			Destroy(tr.gameObject);
		}
	}
	
	void OkButtonClicked()
	{
		Speaker.instance.Play(SoundTags.Button);
		
		LobbyControl.instance.SetState(LobbyState.Main);
		
		Destroy();
		
		Resources.UnloadUnusedAssets();
	}
}
