/*
 * Displays the player's hearts as a row of sprites, with animation 0 for a red heart and 1 for an
 * empty one, and keeps the count in a SecInt. SetHearts updates the display and, for counts from 0
 * to 4 with time left, starts the scoreboard's refill wait; otherwise it stops the wait and shows
 * how many hearts exceed five. Fall plays a one-off effect: it empties the rightmost red heart,
 * plays a radiation animation chosen by that heart's slot, locks input meanwhile and calls the
 * completion callback at the end. Start registers the falling clips under the names "0", "1" and
 * so on, which that lookup needs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Calvirix;
using Dbg = System.Diagnostics.Debug;

public class Hearts : CaramelBehaviour
{
	public PackedSprite[]	_sprites;
	public AnimationClip[]	_fallingClips;
	public SpriteText		_heartPlusInfo;
	public Transform		_radiation;
	
	public SecInt			_count;
	
	bool		_latch;
	
	//-------------------------------------------------------------------------
	public void SetHearts(int count, int seconds=-1)
	{
		Logger.LogWarning("heart = " + count + ", seconds = " + seconds);
		this.count = count;
		
		//-----------------------------------------
		// 하트 수리미션 시작.
		//-----------------------------------------
		if (count < 5 && count >= 0)
		{
			if (seconds > 0)
			{
				Scoreboard.instance.WaitForHeart(_heartPlusInfo, seconds);
			}
		}
		else	// 하트 수리미션 클리어.
		{
			Scoreboard.instance.WaitForHeart(0);
			
			// For example, a count of 7 shows "+2" and a count of 5 shows "+0"; a negative count
			// also reaches this branch and stops the wait but leaves the label unchanged.
			int plusInfo = count - 5;
			if (plusInfo >= 0)
			{
				_heartPlusInfo.Text = "+" + plusInfo;
			}
		}
	}
	//-------------------------------------------------------------------------
	public int count
	{
		get
		{
			return (int)_count;
		}
		set
		{
			//-----------------------------
			// reset all hearts first.
			//-----------------------------
			for (int i=0; i<_sprites.Length; ++i)
			{
				PackedSprite heart = _sprites[i];
				if (!heart.gameObject.active)
				{ heart.gameObject.active = true; }
	
				// Sprite i is red when i < value, so a value of 3 makes sprites 0 to 2 red; a
				// sprite turning from empty to red plays its animation and the new-heart sound.
				bool red = (i < value);
				if (red && heart.CurAnimIndex == 1)
				{
					heart.animation.Play();
					Speaker.instance.Play(SoundTags.NewHeart);
				}
				heart.PlayAnim(red ? 0 : 1);
			}
			
			Logger.Log("heart = " + value);
			_count = value;
		}
	}
	//-------------------------------------------------------------------------
	public void OnDisable()
	{
		foreach (PackedSprite heart in _sprites)
		{
			if (heart)
			{
				Animation anim = heart.animation;
				if (anim && anim.isPlaying) { anim.Stop(); }
				heart.transform.localScale = Vector3.one;
			}
		}
	}
	//-------------------------------------------------------------------------
	public void Fall(Action completed)
	{
		StartCoroutine(_Fall(completed));
	}
	
	IEnumerator _Fall(Action completed)
	{
		// A call made while a fall is running returns at once and never invokes its completed
		// callback.
		if (_latch)
		{
			yield break;
		}
		
		_latch = true;
		UIManager.instance.LockInput();
		// Input unlocks after 3 seconds regardless, and the normal end of the sequence also
		// unlocks it.
		UIManager.instance.Invoke("UnlockInput", 3f);
		yield return null;
		
		PackedSprite target = null;
		// Searches from the last sprite for the rightmost red heart; its index also names the
		// radiation clip.
		int index = _sprites.Length-1;
		while (index >= 0)
		{
			if (_sprites[index].CurAnimIndex == 0)
			{
				target = _sprites[index];
				break;
			}
			--index;
		}
		
		// With no red heart, completed is still called once input is unlocked.
		if (!target)
		{
			_latch = false;
			UIManager.instance.UnlockInput();
			completed();
			yield break;
		}
		
		// With more than five hearts the target sprite stays red.
		if (count <= 5)
		{ target.PlayAnim(1); }
		target.transform.localScale = Vector3.one;
		
		// The effect is moved under this object for the duration and returned to its original
		// parent at the end.
		Transform origin = _radiation.parent;
		foreach (Transform tm in _radiation)
		{
			tm.gameObject.active = false;
		}
		_radiation.parent = transform;
		_radiation.gameObject.SetActiveRecursively(true);

		AnimationState animState = _radiation.animation[index.ToString()];
		if (animState)
		{
			_radiation.animation.Play(animState.name);
			yield return new WaitForSeconds (animState.clip.length);
		}
		
		float started = Time.time;
		// Waits at most one more second for the clip to finish.
		while (_radiation.animation.isPlaying && Time.time-started < 1f)
		{ yield return null; }
		
		foreach (Transform tm in _radiation)
		{
			tm.gameObject.active = true;
			tm.animation.Play();
		}
		Speaker.instance.Play(SoundTags.PlayButton2);
		
		Animation rad = _radiation.GetChild(0).animation;
		yield return new WaitForSeconds (rad.clip.length);
		
		started = Time.time;
		while (rad.isPlaying && Time.time-started < 1f)
		{ yield return null; }
		
		_radiation.gameObject.SetActiveRecursively(false);
		_radiation.parent = origin;
		
		_latch = false;
		UIManager.instance.UnlockInput();
		completed();
	}
	//-------------------------------------------------------------------------
	void Start()
	{
		int index = 0;
		foreach (AnimationClip clip in _fallingClips)
		{
			_radiation.animation.AddClip(clip, string.Format("{0}", index++));
		}
	}
}
