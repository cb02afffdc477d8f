/*
 * Shows one friend in the ranking list. SetInfo fills the row and destroys the child objects it
 * will not use: the score or the no-score label, the medal or the rank number, and the gift button
 * on the player's own row; the fields for the destroyed children are set to null. Call SetInfo
 * only once per row, since a second call would reach fields that are already null. Enabling the
 * row downloads the portrait, disabling it cancels the download and restores the default texture,
 * and the gift flow sends its request only after the dialog is confirmed.
 */
using UnityEngine;

using XXP_LINEPANGPANG_GiveHPFirendToS = PangYa_LINEPANGPANG_V3.PangYa_LINEPANGPANG_GiveHPFirendToS;

public class RankingListItem : UIListItemContainer
{
	public SimpleSprite	_profile		= null;	
	public DynamicText _nickname = null;
	public SpriteText	_score = null;
	public GlobalSprite _noscore = null;
	public PackedSprite _medal = null;
	public SpriteText	_rank = null;	
	public UIStateToggleBtn _giftButton = null;
	public PackedSprite	_myscoreBg = null;
	public Texture2D	_defaultTexture = null;

	public long			_userNo = 0;
	public RubyGiftButton	_rubyGiftButton;
	public uint			_bestScore = 0;
	
	

	string				_photoUrl = string.Empty;

	public override void Start()
	{
		base.Start();
	}

	public override void OnDestroy()
	{
		_nickname = null;
		_profile = null;
		_score = null;
		_medal = null;
		_rank = null;
		_giftButton = null;
		_myscoreBg = null;
		_noscore = null;
	}
	
	public string photoUrl
	{
		get { return _photoUrl; }	
	}
	
	public void SetInfo(XXP_LINEPANGPANG_FriendRankingInfo info)
	{
		_bestScore = info.bestScore;

		_nickname.Text = info.nick;
		_photoUrl = info.photoURL; 
		
		// A ranking score of zero keeps the no-score label and removes the score text.
		if (info.rankingScore==0)
		{
			RemoveChild(_score.gameObject);
			Destroy(_score.gameObject);
			_score = null;
		
		}
		else
		{
			RemoveChild(_noscore.gameObject);
			Destroy(_noscore.gameObject);
			_noscore = null;
			_score.Text = info.rankingScore.ToString("N0");
		}
		
		_userNo = info.userNo;
		
		Logger.LogWarning("userNo = " + info.userNo + " Rank = "+ info.rank +" nick = "+info.nick);
		// set medal or rank
		if (info.rank > 0 && info.rank <= 3)
		{
			bool active = _medal.gameObject.active;
			if (active == false)
				_medal.gameObject.active = true;
			
			_medal.PlayAnim(info.rank - 1);
			
			if (active == false)
				_medal.gameObject.active = false;
			
			RemoveChild(_rank.gameObject);
			Destroy(_rank.gameObject);
			_rank = null;
		}
		else
		{
			_rank.Text = info.rank.ToString();
			
			RemoveChild(_medal.gameObject);
			Destroy(_medal.gameObject);
			_medal = null;
		}
		
		// On other players' rows the own-score background is given zero alpha; on the player's own
		// row it stays visible and the gift button is destroyed.
		if(info.userNo != (long)Caramel.instance.user._number)
		{
			_myscoreBg.SetColor(new Color(1, 1, 1, 0));
			
			// prepare gift button
			bool active = _giftButton.gameObject.active;
			if (active == false)
				_giftButton.gameObject.active = true;
			
				// Gifting is allowed only while remainGiveHPSec is zero, and the object is briefly
				// activated so the enabled state can be set.
				if (info.remainGiveHPSec == 0)
				{
					_giftButton.controlIsEnabled = true;
				}
				else
				{
					_giftButton.controlIsEnabled = false;
			}
			
			if (active == false)
				_giftButton.gameObject.active = false;
		}
		else
		{
			RemoveChild(_giftButton.gameObject);
			Destroy(_giftButton.gameObject);
			_giftButton = null;
		}
	}
	
	void RefreshGiftCount()
	{
		Lobby lobby = Caramel.instance.joinedLobby;
		if (lobby == null)
			return;
	}
	
	public override void OnEnable()
	{		
		base.OnEnable();

		if (_photoUrl == string.Empty)
			return;
		
		PortraitLoader.instance.Download(_profile, _photoUrl, _userNo);
	
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		
		// player 가 종료할 때 리스트가 먼저 destroy 되면 _profile가 파괴되어 Exception 발생
		// 따라서 체크하여 분기처리한다.
		if (Application.isPlaying)
		{
			if (_photoUrl == string.Empty)
				return;
			
			if (PortraitLoader.instance != null)
				PortraitLoader.instance.CancelDownload(_photoUrl, _userNo);
			
			// 씬이 변경될 경우 기본 텍스처 지정 삭제
			SetDefaultTexture();
		}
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
	
	void OnDetailButtonClicked()
	{
		Logger.LogWarning("on detail button clicked");
	}
	
	void SendGift()
	{
		Logger.LogWarning("send gift");
		Speaker.instance.Play(SoundTags.Button);
		
		// The request goes out only from the dialog's confirm callback; it sends the row's list
		// index and the friend's number.
		CaramelBehaviour.ShowOkayDialog(
			desc.OnHeartButtonClicked,
			delegate()
			{
				CaramelBehaviour.LobbyRelay(CaramelBehaviour.MakeMessage(typeof(XXP_LINEPANGPANG_GiveHPFirendToS),
					"userNo", (long)Caramel.instance.user._number,
					"friendIndex", Index,
					"friendUserNo", _userNo
					));
			}					
			);
	}
}
