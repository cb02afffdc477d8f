/*
 * Row at the end of the ranking list for adding friends: if the player is not signed in to Line it
 * shows profile animation 1 and starts the sign-in, and otherwise it shows animation 0 and opens
 * the friends screen.
 */
using UnityEngine;

public class RankingListItem_AddFriend : UIListItemContainer
{
	public PackedSprite _profile = null;	
	
	public override void Start()
	{
		base.Start();
	}

	public void SetInfo( )
	{
	}
	
	public override void OnEnable ()
	{
		base.OnEnable ();
	
		if (Caramel.instance.SignedinAs(Caramel.SNS.Line) == false)
			SetProfileIndex(1);
		else
			SetProfileIndex(0);
	}
	
	void SetProfileIndex(int i)
	{
		// Before the sprite has started, the index is stored as its default animation so that it
		// plays when the sprite starts.
		if (_profile.Started)
			_profile.PlayAnim( i );
		else
		{
			_profile.defaultAnim = i;
			_profile.playAnimOnStart = true;
		}
	}
	
	void OnPlusButtonClicked()
	{
		Logger.Log("OnPlusButtonClicked");
		
		// line 로그인 상태인지 체크
		if (Caramel.instance.SignedinAs(Caramel.SNS.Line) == false)
		{
			Logger.LogWarning("Caramel.instance.controller.lineTicket == null");
			
			// line 로그인 중일 때 버튼 연타로 인한 되돌아오기가 실행되지 않도록 방어처리
			if (Caramel.instance.GetFlavor("Loading.Social") == null)
			{
				Caramel.instance.controller.LaunchSignin(Caramel.SNS.Line);
			}
			else
			{
				Logger.LogWarning("Caramel.instance.GetFlavor(Loading.Social) != null");
			}
		}
		else
		{
			LobbyControl.instance.SetState(LobbyState.Friends);
		}
	}
}
