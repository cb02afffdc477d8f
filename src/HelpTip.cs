/*
 * Shows help pages either as a browsable help tip or as a single tutorial page. ShowHelpTip starts
 * at page 1 (1-based), destroys the tutorial OK button and uses next and prev to flip pages,
 * showing "current/total". In learn mode, reaching the last page marks the tutorial complete, and
 * next or close then opens a completion popup. ShowTutorial keeps one page chosen from the play
 * count and clamped to the valid range, destroys the other pages and the paging controls, and
 * calls the supplied callback when OK is pressed. Both fade in the visible sprites and text, and
 * ending the popup destroys every child object.
 */
using System;
using UnityEngine;
using Calvirix;

public class HelpTip : MonoBehaviour
{
    public GameObject [] _tipPage = null;
	public GameObject [] _pageBtn = null;	
	
	public SpriteText _page	= null;
	public GameObject _closeBtn	= null;
	
	public GameObject _tutorialOkBtn = null;
	
	int	_curpage;
	
	public bool _learnTutorial {get; private set;}
	public bool _completeTutorial {get; private set;}
	
	private Action _okay;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	void OnDestroy()
	{
		for(int i = 0; i < _tipPage.Length; i++)
		{
			_tipPage[i] = null;
		}
		
		for(int i = 0; i < _pageBtn.Length; i++)
		{
			_pageBtn[i] = null;
		}
		
		_page 	= null;
		_closeBtn = null;
		_tutorialOkBtn = null;
		
		Destroy (gameObject);
		
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}
	
	public void ShowHelpTip(bool bLearn)
	{
		Logger.Log("ShowHelpTip - tipPage.Length" + _tipPage.Length);
		
		// In help mode _curpage is 1-based, so page n is _tipPage[n-1].
		_curpage = 1;
		_learnTutorial = bLearn;
		_completeTutorial = false;
		
		SetPage();
		FadeInSpriteAndText(gameObject, 0.5f);
	}
	
	public void ShowTutorial(int nPlayCnt, Action okay)
	{
		// Tutorial mode uses _curpage as a 0-based array index; for example, a play count of 7
		// with five pages clamps to 4, and -1 clamps to 0.
		_curpage = nPlayCnt;
		_okay = okay;
		if(nPlayCnt < 0 || nPlayCnt >= _tipPage.Length)
		{
			_curpage = Mathf.Clamp(_curpage, 0, _tipPage.Length - 1);
		}
		SetTutorial();
		FadeInSpriteAndText(gameObject, 0.5f);
	}
	
	void SetTutorial()
	{
		int nLen = _tipPage.Length;
		for(int i = 0; i < nLen; i++)
		{
			if(i != _curpage)
			{
				Destroy(_tipPage[i]);
				_tipPage[i] = null;
			}
			else
			{
				if(i == 3) // 속성 설명창. 루비 3개 아이콘 상태가 이상함.
				{
					Transform jewel = _tipPage[i].transform.FindChild("Jewel");
					if(jewel)
					{
						PackedSprite sprite = jewel.GetComponent<PackedSprite>();
						sprite.SetSize(142, 137);
						sprite.PlayAnim("Hyper3");
					}
				}
			}
		}
		
		int nCnt = _pageBtn.Length;
		for(int i = 0; i < nCnt; i++)
		{
			Destroy(_pageBtn[i]);
			 _pageBtn[i] = null;
		}
		
		// After this _page and _closeBtn are null, so SetPage, which writes _page.Text, must not
		// run in tutorial mode.
		Destroy(_page);
		_page 	= null;
		Destroy(_closeBtn);
		_closeBtn = null;
	}
	
	void SetPage()
	{
		Logger.Log("SetPage");
		
		// Runs on every page change; after the first call the field is already null.
		Destroy(_tutorialOkBtn);
		_tutorialOkBtn = null;
		
		int nCnt = _tipPage.Length;
		for(int i = 0; i < nCnt; i++)
		{
			if (i == _curpage-1)
			{
				_tipPage[i].SetActiveRecursively(true);
				
				// Here i is 0-based, so this is page 4 on the counter, the same array slot as
				// tutorial page 3.
				if(i == 3) // 속성 설명창. 루비 3개 아이콘 상태가 이상함.
				{
					Transform jewel = _tipPage[i].transform.FindChild("Jewel");
					if(jewel)
					{
						PackedSprite sprite = jewel.GetComponent<PackedSprite>();
						sprite.SetSize(142, 137);
						sprite.PlayAnim("Hyper3");
					}
				}
			} 
			else 
			{
				_tipPage[i].SetActiveRecursively(false);
			} 
		}
		
		_page.Text = _curpage.ToString() + "/" + _tipPage.Length.ToString();
	}
	
	void FadeInSpriteAndText(GameObject go, float duration)
	{
		// Sprite And Text
		var texts = go.GetComponentsInChildren<SpriteText>();
		foreach (var text in texts)
		{
			// Inactive or hidden elements are skipped; From mode starts each element at alpha 0
			// and ends at its current color.
			if (!text.gameObject.active || text.IsHidden())
			{ continue; }

			Color trans = text.color;
			trans.a		= 0f;
			FadeText.Do(text, EZAnimation.ANIM_MODE.From, trans, text.color, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.None), duration, 0f, null, null);
		}

		var sprites = go.GetComponentsInChildren<SpriteRoot>();
		foreach (var sprite in sprites)
		{
			if (!sprite.gameObject.active || sprite.IsHidden())
			{ continue; }

			Color trans = sprite.color;
			trans.a		= 0f;
			FadeSprite.Do(sprite, EZAnimation.ANIM_MODE.From, trans, sprite.color, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.None), duration, 0f, null, null);

		}
	}
	
	void FadeOutSpriteAndText(GameObject go, float duration)
	{
		int i;
		SpriteText[] texts = go.GetComponentsInChildren<SpriteText>();
		for (i = 0; i < texts.Length; ++i)
		{
			SpriteText text = texts[i];

			if (!text.gameObject.active || text.IsHidden())
			{ continue; }

			Color	begin = text.color;
			Color	trans = begin;
			trans.a		  = 0f;

			// To mode fades to transparent, and the completion delegate then sets the original
			// color back.
			FadeText.Do(text, EZAnimation.ANIM_MODE.To, text.color, trans, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.None), duration, 0f, null, delegate(EZAnimation anim) { text.SetColor(begin); } );
		}

		SpriteRoot[] sprites = go.GetComponentsInChildren<SpriteRoot>();
		for (i = 0; i < sprites.Length; ++i)
		{
			SpriteRoot sprite = sprites[i];

			if (!sprite.gameObject.active || sprite.IsHidden())
			{ continue; }

			Color	begin = sprite.color;
			Color	trans = begin;
			trans.a		  = 0f;

			FadeSprite.Do(sprite, EZAnimation.ANIM_MODE.To, sprite.color, trans, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.None), duration, 0f, null, delegate(EZAnimation anim) { sprite.SetColor(begin); });
		}
	}
	
	void OnCloseButtonClicked()
	{
		Speaker.instance.Play(SoundTags.Close);
		
		// The completion popup appears only after learn mode has reached the last page, and the
		// tip is then destroyed at once with no fade.
		if(_learnTutorial && _completeTutorial && _curpage == _tipPage.Length)
		{
			UnityEngine.Object prefab = Resources.Load("Prefabs/complete_tutorial_Popup");
			GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
			// Placed at (320, -480), 10 units lower in z than this tip.
			go.transform.localPosition = new Vector3(320, -480, gameObject.transform.position.z - 10); 
			Destroy();
			return;
		}
		if(LobbyControl.instance.state == LobbyState.Settings)
		{
			LobbyControl.instance._settings.gameObject.SetActiveRecursively(true);	
		}
		
		FadeOutSpriteAndText(gameObject, 0.5f);
		// Destruction waits for the 0.5-second fade so the fade-out can finish.
		Invoke ("Destroy", 0.5f);
	}
	void Destroy()
	{
		// Passing true includes inactive children and this object's own transform, so the whole
		// tip, hidden pages included, is destroyed.
		Transform [] group =  gameObject.GetComponentsInChildren<Transform>(true);
		foreach(Transform t in group)
		{
			Destroy(t.gameObject);
		}
	}
	
	void OnNextButtonClicked()
	{
		if(_learnTutorial && _completeTutorial && _curpage == _tipPage.Length)
		{
			UnityEngine.Object prefab = Resources.Load("Prefabs/complete_tutorial_Popup");
			GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
			go.transform.localPosition = new Vector3(320, -480, gameObject.transform.position.z - 10);
			Destroy();
			return;
		}
		
        // Next stops at the last page and reaching it sets the complete flag. With five pages,
        // next on page 4 moves to 5 and sets the flag, and a further next opens the popup.
        if (_curpage < _tipPage.Length)
		{
			_curpage++;
		}
		
		if(_curpage == _tipPage.Length)
		{
			_completeTutorial = true;
		}
		
		SetPage();
	}
	void OnPrevButtonClicked()
	{
        // Prev stops at page 1; the complete flag stays set once it has been reached.
        if (_curpage > 1)
		{
			_curpage--;
        }
		SetPage();
	}
	
	void OnTutorialOKButtonClicked()
	{
		Logger.Log("OnTutorialOKButtonClicked");
		
		if(_okay != null)
		{
			_okay();
		}
		
		// The callback runs before the tip's objects are destroyed.
		Destroy();
	}
}
