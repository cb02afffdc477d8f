/*
 * Shows the result of a ranking change for the player and one other user. Assigning info (or
 * calling SetInfo) fills the nickname, rank and score labels and keeps the other user's number for
 * sharing. Each OnEnable with info set puts both photo sprites back on the default texture, starts
 * two photo downloads whose callbacks put the decoded images on the sprites, and plays both cookie
 * animations half a second later. Closing clears info, fires and drops the closed callback, and
 * parks the object inactive under _popups, so info must be set again before the next enable shows
 * photos.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using XDR;
using static CaramelBehaviour;

public class RankingUp : PackedSprite
{
	public SimpleSprite _me;
	public SimpleSprite _opponent;
	
	public SpriteText _myRank;
	public SpriteText _opponentRank;

    public Transform _popups = null;
	
	public Transform _main;
	
	public DynamicText _myNick;
	public DynamicText _opponentNick;
	
	public SpriteText _myScore;
	public SpriteText _opponentScore;

	public GameObject _myCookie;
	public GameObject _opponentCookie;
	
	public Texture2D _defaultTexture;

	/// <summary>
	/// Set from SetInfo and sent as the friend number when the ranking is shared; it stays 0 until
	/// info arrives.
	/// </summary>
	long _opponentNo = 0;
	
    XXP_LINEPANGPANG_SinglePlayRankingResultToC _info = null;
    public XXP_LINEPANGPANG_SinglePlayRankingResultToC info
    {
        get { return _info; }
        // Assigning goes through SetInfo, which stores the same value again and refreshes every
        // label.
        set { _info = value; SetInfo(value); }
    }

    /// <summary>
    /// Invoked by the close button and then set to null, so a caller must assign it again for each
    /// showing.
    /// </summary>
    public System.Action closed
    {
        get;
        set;
    }

	
	public override void Start()
	{
		base.Start();
		// The half-second wait in _AnimateBrown puts its Play calls after this Stop, even on the
		// first activation, when OnEnable runs before Start.
		_myCookie.animation.Stop();
		_opponentCookie.animation.Stop();
	}
	
	public void SetInfo(XXP_LINEPANGPANG_SinglePlayRankingResultToC msg)
	{
		_info = msg;
        Logger.Log("XXP_LINEPANGPANG_SinglePlayRankingResultToC");
		Logger.Log("photoURL :" + msg.photoURL + " other = " + msg.otherUserPhotoURL);
		_myNick.Text = msg.nick;
		_myRank.Text = msg.rank.ToString();
		// "N0" adds group separators and drops decimals, so 1234567 shows as 1,234,567 under a
		// comma-grouping culture.
		_myScore.Text = msg.score.ToString("N0");
		
		_opponentNo = msg.otherUserNo;
		_opponentNick.Text = msg.otherUserNick;
		_opponentRank.Text = msg.otherUserRank.ToString();
		_opponentScore.Text = msg.otherUserScore.ToString("N0");
	}
	
	/// <summary>
	/// Waits until the request finishes and then calls completed whether or not it failed; the
	/// callbacks check error themselves.
	/// </summary>
	IEnumerator _Download(string url, Action<WWW> completed)
	{
		WWW www = new WWW(url);

		yield return www;
        Logger.LogWarning("_Download complete!!!!!!");
        completed(www);
	}

    private void RestoreDefaultTexture()
    {
        // Without a default texture nothing is swapped, and any downloaded photo stays on the
        // sprites.
        if (_defaultTexture == null) return;

        var texture = _me.renderer.material.mainTexture;
        if (texture != _defaultTexture)
        {
            // A texture other than the default is one a download put there, so it is destroyed
            // before being replaced rather than left loaded.
            if (texture) Destroy(texture);
            _me.renderer.material.mainTexture = _defaultTexture;
        }

        texture = _opponent.renderer.material.mainTexture;
        if (texture != _defaultTexture)
        {
            if (texture) Destroy(texture);
            _opponent.renderer.material.mainTexture = _defaultTexture;
        }
    }

    protected override void OnEnable()
    {
		base.OnEnable();
		
        // Without info there are no URLs, so neither the downloads nor the cookie animation start.
        if (_info == null) return;

        RestoreDefaultTexture();

		{
			StartCoroutine(_Download(_info.photoURL, delegate(WWW www) {
				// The callback can run well after the request starts, so it checks gameObject
				// before touching the sprites.
				if (gameObject == null || www == null) return;

				if (www.error != null) 
				{
					Logger.LogWarning(www.error);
					www.Dispose();
					return;
				}
				
				if (www.progress == 1.0f)
				{
					var texture = www.textureNonReadable;
					// An 8x8 result is not shown: it is destroyed, and the default texture set by
					// RestoreDefaultTexture stays.
					if (texture.width == 8 && texture.height == 8)
					{
						Destroy(texture);
					}
					else
					{
						_me.renderer.material.mainTexture = texture;
						// The full 0..1 UV rect makes the sprite show the whole photo rather than
						// a region of an atlas.
						_me.SetUVs(new Rect(0, 0, 1, 1));
					}
				}
				www.Dispose();
				www = null;
			}));
		}
		
		{
			// Same handling as the player's photo, applied to the other user's sprite.
			StartCoroutine(_Download(_info.otherUserPhotoURL, delegate(WWW www) {
				if (gameObject == null || www == null) return;

				if (www.error != null) 
				{
					Logger.LogWarning(www.error);
					www.Dispose();
					return;
				}
				
				if (www.progress == 1.0f)
				{
					var texture = www.textureNonReadable;
					if (texture.width == 8 && texture.height == 8)
					{
						Destroy(texture);
					}
					else
					{
						_opponent.renderer.material.mainTexture = texture;
						_opponent.SetUVs(new Rect(0, 0, 1, 1));
					}
				}
				www.Dispose();
				www = null;
			}));
		}
		
		StartCoroutine(_AnimateBrown());
	}
	
	IEnumerator _AnimateBrown()
	{
		yield return new WaitForSeconds(.5f);
		Logger.LogWarning("XXP_LINEPANGPANG_SinglePlayRankingResultToC ===== AnimateBrown");
		_myCookie.animation.Play();
		_opponentCookie.animation.Play();
	}


    void OnCloseButtonClicked()
    {
        Speaker.instance.Play(SoundTags.Close);

        // With info cleared, a later enable skips the downloads until info is assigned again.
        _info = null;
		if(closed != null)
        {
			closed();
		}
		closed = null;

        transform.parent = _popups;
        gameObject.SetActiveRecursively(false);
    }
	
	void OnShareButtonClicked()
	{
        ShowOkayDialog(desc.ShareRankingUp, OnShareMyRankingClicked, null);
	}
	
	void OnShareMyRankingClicked()
	{
		// Message fields are passed as alternating name and value pairs: userNo is the current
		// user's number and friendUserNo is the number kept from SetInfo.
		LobbyRelay(MakeMessage(typeof(XXP_LINEPANGPANG_ShareChangedRankingToS),
								new object[]{"userNo", (long)Caramel.instance.user._number,
											 "friendUserNo", _opponentNo}));
	}

    public void OnDownloadCompleteMe(Texture2D photo)
    {
        Logger.LogWarning("OnDownloadCompleteMe");
        // Photos that arrive after the popup was hidden are dropped, and a null photo leaves the
        // current texture in place.
        if (!gameObject.active) return;

        if (photo != null)
        {
            _me.renderer.material.mainTexture = photo;
            _me.gameObject.GetComponent<SpriteRoot>().SetUVs(new Rect(0, 0, 1, 1));
            // Unlike the download callbacks, this also unhides the sprite.
            _me.GetComponent<SpriteRoot>().Hide(false);
        }
    }
	
    public void OnDownloadCompleteOther(Texture2D photo)
    {
        Logger.LogWarning("OnDownloadCompleteOther");
        if (!gameObject.active) return;

        if (photo != null)
        {
            _opponent.renderer.material.mainTexture = photo;
            _opponent.gameObject.GetComponent<SpriteRoot>().SetUVs(new Rect(0, 0, 1, 1));
            _opponent.GetComponent<SpriteRoot>().Hide(false);
        }
    }
	
    void OnMyPhotoDownloaded(WWW www)
    {
        // Matches the inline callback for the player's photo in OnEnable and fits the completed
        // parameter of _Download.
        if (gameObject == null || www == null) return;

        if (www.error != null) 
        {
            Logger.LogWarning(www.error);
            return;
        }
		
        if (www.progress == 1.0f)
        {
	        var texture = www.textureNonReadable;
	        if (texture.width == 8 && texture.height == 8)
	        {
	            Destroy(texture);
	        }
	        else
	        {
	            _me.renderer.material.mainTexture = texture;
	            _me.SetUVs(new Rect(0, 0, 1, 1));
	        }
        }
        www.Dispose();
        www = null;
    }
	
    void OnOpponentPhotoDownloaded(WWW www)
    {
        if (gameObject == null || www == null) return;

        if (www.error != null) 
        {
            Logger.LogWarning(www.error);
            return;
        }
		
	    if (www.progress == 1.0f)
	    {
	        var texture = www.textureNonReadable;
	        if (texture.width == 8 && texture.height == 8)
	        {
	            Destroy(texture);
	        }
	        else
	        {
	            _opponent.renderer.material.mainTexture = texture;
	            _opponent.SetUVs(new Rect(0, 0, 1, 1));
	        }
	    }
        www.Dispose();
        www = null;
    }
}
