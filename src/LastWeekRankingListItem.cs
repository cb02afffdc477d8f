/*
 * Fills one row of the last-week ranking list and manages its portrait. SetInfo keeps either the
 * medal or the rank label and removes the other. Enabling the row starts a portrait download for a
 * known photo URL, and disabling it cancels that download and restores the default texture.
 */
using UnityEngine;

public class LastWeekRankingListItem : UIListItemContainer {
	public SimpleSprite _profile;
	public DynamicText _nickname;
	public SpriteText _score;
	public PackedSprite _medal;
	public SpriteText _rank;
	
	public Texture2D _defaultTexture;
	public long _userNo;
	
	private string _photoUrl = string.Empty;
	
	public override void Start ()
	{
		base.Start ();
	}
	
	public override void OnDestroy ()
	{
		_nickname = null;
		_profile = null;
		_score = null;
		_medal = null;
		_rank = null;
	}
	
	public void SetInfo(XXP_LINEPANGPANG_FriendRankingInfo info){
		_nickname.Text = info.nick;
		_photoUrl = info.photoURL;
		_score.Text = info.rankingScore.ToString("N0");
		_userNo = info.userNo;
		
		Debug.LogWarning("userNo = " + info.userNo + " Rank = " + info.rank + " nick = " + info.nick);
		// Ranks 1 to 3 play medal animation rank minus one, so rank 2 plays animation 1. Any other
		// rank, including 0, shows its number.
		if(info.rank > 0 && info.rank <= 3){
			_medal.PlayAnim(info.rank-1);
			RemoveChild(_rank.gameObject);
			
			Destroy(_rank);
			_rank = null;
		}
		else{
			_rank.Text = info.rank.ToString();
			RemoveChild(_medal.gameObject);
			
			Destroy(_medal);
			_medal = null;
		}
	}
	
	public override void OnEnable ()
	{
		base.OnEnable ();
		
		if(_photoUrl == string.Empty)
			return;
			
		PortraitLoader.instance.Download(_profile, _photoUrl, _userNo);
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		
		if(_photoUrl == string.Empty)
			return;
		
		if(PortraitLoader.instance){
			PortraitLoader.instance.CancelDownload(_photoUrl, _userNo);
		}
		
		SetDefaultTexture();
	}
	
	/// <summary>
	/// Only an unnamed texture is destroyed and replaced; a named texture is left on the material.
	/// </summary>
	void SetDefaultTexture(){
		if(_profile){
			Texture tex = _profile.renderer.material.mainTexture;
			if(tex && tex.name.Length == 0){
				Destroy(tex);
				
				if(_defaultTexture){
					_profile.renderer.material.mainTexture = _defaultTexture;
				}
			}
		}
	}
}
