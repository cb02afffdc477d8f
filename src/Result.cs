/*
 * Shows the end-of-game score board, then runs a queue of follow-up popups. SetInfo with the main
 * result fills the texts and starts the counters, and the other SetInfo overloads store data on
 * the new-record, level-up and ranking popups. OnCloseButtonClicked queues each popup that got
 * data, in that order. Each popup calls CloseAllReports through its closed delegate, which shows
 * the next one and, once the queue is empty, requests the friend ranking.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using XDR;

public class Result : CaramelBehaviour
{
	public Counter _totalScore;
	public SpriteText _gameScore;
	public SpriteText _levelBonus;
	public SpriteText _itemBonus;
	public Counter _bestScore;
	public Counter _starCount;
	
	public GlobalSprite _restartLabel;
	public UIButton _restartButton;
	public UIButton _closeButton;
	
	public GameObject _rankingList;
	public Levelup _levelup;
	public NewRecord _newRecord;
	public RankingUp _rankingup;
	
	/// <summary>
	/// Popups waiting to be shown. The head is the one on screen, and CloseAllReports removes it
	/// when it closes; SetInfo empties the list for a new game.
	/// </summary>
	private LinkedList<GameObject> _lstResult = new LinkedList<GameObject>();
	
	public Transform _main;
	public Transform _popups;
	
	public Transform _glowingStar;
	public PackedSprite _brown;
	public PackedSprite _expEffect;
	
	public void Start()
	{
	}
	
	public Transform mainBoard
	{
		get
		{ 
			return LobbyControl.instance._mainBoard;
		}
	}
	
	/// <summary>
	/// Stops the experience effect and puts it back at its start position, so the next
	/// ShowGlowStart begins from a reset state.
	/// </summary>
	private void OnDisable()
	{
		_expEffect.animation.Stop();
		_expEffect.transform.localPosition = new Vector3(-161,-135,-70);
	}
	
	
	/// <summary>
	/// Call this first for a new result. It parents the board under the lobby main board and hides
	/// the ranking list under _popups until the board closes; each counter starts from 0.
	/// </summary>
	public void SetInfo(XXP_LINEPANGPANG_V3_SinglePlayResultToC info)
	{
		transform.parent = mainBoard;
		transform.localPosition = new Vector3(-11,-51,0);
		
		_rankingList.SetActiveRecursively(false);
		_rankingList.transform.parent = _popups;
		
		_levelBonus.Text = info.bonusScore.ToString("N0") + "(" + info.bonusScoreRate + "%)";
		
		// The text depends on which item bonuses are non-zero. For example, itemBonusScore 1200 at
		// 5% and rareItemBonusScore 300 at 2% give the summed score with both rates, "1,500(5% +
		// 2%)" in a culture that uses commas.
		if (info.rareItemBonusScore == 0 && info.itemBonusScore == 0)
		{
			_itemBonus.Text = "0(0%)";
		}
		else if (info.rareItemBonusScore == 0 && info.itemBonusScore > 0)
		{
 			_itemBonus.Text = string.Format("{0:N0}({1}%)", info.itemBonusScore, info.itemBonusScoreRate);
		}
		else if (info.rareItemBonusScore > 0 && info.itemBonusScore == 0)
		{
			_itemBonus.Text = string.Format("{0:N0}({1}%)", info.rareItemBonusScore, info.rareItemBonusScoreRate);
		}
		else
		{
			_itemBonus.Text = string.Format("{0:N0}({1}% + {2}%)", info.itemBonusScore + info.rareItemBonusScore, info.itemBonusScoreRate, info.rareItemBonusScoreRate);
		}
		
		_gameScore.Text = info.score.ToString("N0");
 		// The counted total adds all four parts and casts the sum to int; 10,000 + 1,500 + 1,200 +
 		// 300 counts up to 13,000.
 		_totalScore.Count(0, (int)(info.score + info.bonusScore + info.itemBonusScore + info.rareItemBonusScore), 1.0f, 0.5f);
		
		_starCount.Count(0, (int)info.rewardExp, 1.0f, 0.5f);
		
		_bestScore.Count(0, (int)info.bestScore, 1.0f, 0.5f);
		_expEffect.animation.Stop();
		AdjustButtons(info.doRestart);
		
		_brown.PlayAnim(0);
		_lstResult.Clear();
	}
	
	public void ShowGlowStart()
	{
		Logger.Log("ShowGlowStart");
		_expEffect.animation.Play();
		UIManager.instance.StartCoroutine(_GlowStar());
	}
	
	/// <summary>
	/// Loops one frame at a time while the board is active. It restarts the star animation when it
	/// stops, waits for it to fade, then moves the star to a random spot above the total score.
	/// </summary>
	System.Collections.IEnumerator _GlowStar()
	{
		Animation anim = _glowingStar.animation;
		yield return null;
		
		// This is the half-width of the random x range, 30 units per character: a total text of
		// "13,000" (6 characters) gives an x between -180 and 180.
		float length = _totalScore.Text.Length*60*0.5f;
		Material mat = anim.renderer.sharedMaterial;
		while (gameObject.active)
		{
			if (anim.isPlaying == false)
			{
				anim.Play();
			}
			// The alpha comes from the shared material, so the wait ends once the animation fades
			// it to 0.1 or below, or once the star object is deactivated.
			while(anim.gameObject.active && mat.color.a > 0.1f)
			{
				yield return null;
			}
			
			
			_glowingStar.transform.localPosition = new Vector3(UnityEngine.Random.Range(-length,length), UnityEngine.Random.Range(222f,295f),-10);
			yield return null;
		}
	}
	
	/// <summary>
	/// When a restart is allowed, both restart controls show and the close button moves to x -134;
	/// otherwise they hide and close sits at x 0. Without a restart button nothing changes,
	/// including the close button.
	/// </summary>
	private void AdjustButtons(bool restart)
	{
		if(!_restartButton)
		{
			return;	
		}
		
		_restartButton.Hide(!restart);
		
		_restartLabel.Hide(!restart);
		_restartButton.gameObject.SetActiveRecursively(restart);
		
		Vector3 pos = _closeButton.transform.localPosition;
		pos.x = restart? -134 : 0;
		_closeButton.transform.localPosition = pos;
	}
	
	
	public void SetInfo(XXP_LINEPANGPANG_V3_SinglePlayLvUpResultToC info)
	{
		_levelup.info = info;
	}
	
	public void SetInfo(XXP_LINEPANGPANG_SinglePlayNewRecordResultToC info)
	{
		_newRecord.info = info;
	}
	
	public void SetInfo(XXP_LINEPANGPANG_SinglePlayRankingResultToC info)
	{
		_rankingup.info = info;
	}
	
	/// <summary>
	/// Closes the popup at the head of the queue, then either shows the next one or, when none are
	/// left, finishes the result flow. It runs once per closed popup, or once directly when the
	/// board queues itself.
	/// </summary>
	public void CloseAllReports()
	{
		Logger.LogWarning("CloseAllReports");
		if(_lstResult.Count > 0)
		{
			GameObject first = _lstResult.First.Value;
			if (first != null)
			{
				first.SetActiveRecursively(false);
				_lstResult.RemoveFirst();
			}	
			
			if (_lstResult.Count == 0) //모든 팝업창이 닫히면...
			{
				// The last popup is gone, so this empties the ranking list, resets the culling
				// mask, shows the invitation guide only when the play count is exactly 6, and asks
				// for the friend ranking from offset 0.
				UIScrollList scrollList = _rankingList.GetComponent<UIScrollList>();
				if (scrollList) 
				{
					scrollList.ClearList(true);
				}
				
				int mask = 1 << LayerMask.NameToLayer("Result");
				SetMask(LobbyControl.instance.cullingMask,mask);
				if(LobbyControl.instance.playCount == 6)
				{
					InvitationGuide guide = LobbyControl.instance._invitationGuide;
					guide.transform.parent = _main;
					guide.transform.localPosition = new Vector3(336,-580,-20);
					guide.gameObject.SetActiveRecursively(true);
				}
				LobbyRelay(CaramelBehaviour.MakeMessage(typeof(XXP_LINEPANGPANG_FriendRankingToS), "userNo",(long)CaramelBehaviour.caramel.user._number, "rankingOffset", 0U));
			}
			else  //아직 다른 팝업창이 더 있으면...
			{
				//팝업 창 숨기기
				int mask = 1 << LayerMask.NameToLayer("Result");
				SetMask(mask, ~mask);
				
				GameObject nextResult = _lstResult.First.Value;
				if (nextResult != null)
				{
					nextResult.transform.parent = _main;
					nextResult.transform.localPosition = new Vector3(320,-480,-50);
					nextResult.SetActiveRecursively(true);
					Logger.Log("nextResult.naem = " + nextResult.name);
					if(nextResult.name == "RankingUp")
					{
						Speaker.instance.Play(SoundTags.Levelup);	
					}
					else if(nextResult.name == "Levelup")
					{
						nextResult.transform.localPosition = new Vector3(320,-480,-70);
						Speaker.instance.Play(SoundTags.Levelup);	
					}
				}
				nextResult = null;
			}
		}
		
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Hides the score board and shows the ranking list beside it. Only the first popup that has
	/// info is shown here; the others wait in _lstResult until CloseAllReports reaches them.
	/// </summary>
	public void OnCloseButtonClicked()
	{
		_brown.StopAnim();
		transform.parent.localPosition = new Vector3(326,-472,-1);
		_rankingList.transform.parent = transform.parent;
		_rankingList.SetActiveRecursively(true);
		Speaker.instance.Play(SoundTags.Button);
		if(_newRecord.info != null) //신기록 팝업이 있으면
		{
			_newRecord.closed = CloseAllReports; //팝업이 닫힌 후 실행할 루틴 추가
			if (_lstResult.Count == 0) //팝업이 출력중이지 않으면..
			{
				int mask = 1 << LayerMask.NameToLayer("Result");
				SetMask(mask, ~mask); //팝업을 제외한 컬링레이어 레이어 마스크 수정
				_newRecord.transform.parent = _main;
				_newRecord.transform.localPosition = new Vector3(320,-480,-50); //신기록 팝업 위치 조정
				_newRecord.gameObject.SetActiveRecursively(true); //신기록 팝업 출력
				Speaker.instance.Play(SoundTags.Best);
			}
			_lstResult.AddLast(_newRecord.gameObject);//출력 리스트에 추가
		}
		
		if(_levelup.info != null) //레벨업 팝업이 있으면
		{
			_levelup.closed = CloseAllReports; //팝업이 닫힌 후 실행할 루틴 추가
			if (_lstResult.Count == 0) //팝업이 출력중이지 않으면..
			{
				int mask = 1 << LayerMask.NameToLayer("Result");
				SetMask(mask, ~mask); //팝업을 제외한 컬링레이어 레이어 마스크 수정
				_levelup.transform.parent = _main;
				_levelup.transform.localPosition = new Vector3(320,-480,-50); //레벨업 팝업 위치 조정
				_levelup.gameObject.SetActiveRecursively(true); //레벨업 팝업 출력
				Speaker.instance.Play(SoundTags.Levelup);
			}
			_lstResult.AddLast(_levelup.gameObject); //출력 리스트에 추가
		}
		
		if(_rankingup.info != null) //랭킹업 팝업이 있으면
		{
			_rankingup.closed = CloseAllReports; //팝업이 닫힌 후 실행할 루틴 추가
			if (_lstResult.Count == 0) //팝업이 출력중이지 않으면..
			{
				int mask = 1 << LayerMask.NameToLayer("Result");
				SetMask(mask, ~mask); //팝업을 제외한 컬링레이어 레이어 마스크 수정
				_rankingup.transform.parent = _main;
				_rankingup.transform.localPosition = new Vector3(320,-480,-50); //랭킹업 팝업 위치 조정
				_rankingup.gameObject.SetActiveRecursively(true); //랭킹업 팝업 출력
				Speaker.instance.Play(SoundTags.Levelup);
			}
			_lstResult.AddLast(_rankingup.gameObject); //출력 리스트에 추가
		}
		
		if(_lstResult.Count == 0) //출력할 정보가 없으면...
		{
			// With no popups, the board itself is queued so that CloseAllReports still runs its
			// final steps once.
			_lstResult.AddLast(gameObject);
			CloseAllReports();
		}
		
		transform.parent = _popups;
		gameObject.SetActiveRecursively(false);
	}

	public void OnRestartButtonClicked()
	{
		Speaker.instance.Play(SoundTags.Button);
		StageControl.instance.Restart();
	}
	
	/// <summary>
	/// Hides the board after a restart answer. Only without an item is the ranking list first moved
	/// out to the board's parent.
	/// </summary>
	public void OnRestartResponse(bool withItem)
	{
		if(gameObject.active)
		{
			if(!withItem) _rankingList.transform.parent = transform.parent;
			
			gameObject.SetActiveRecursively(false);	
			transform.parent = _popups;
		}
	}
}
