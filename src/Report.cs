/*
 * Result sprite that reacts to its own visibility. Showing it starts the firework hooks; hiding it
 * stops them and, when no next report is linked, passes the "Result" layer bit to SetMask.
 * _NextFire shows a sprite after a random delay, with a random color and position.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using XDR;

public class Report : PackedSprite
{
	private int _mask;
	
	public Transform _main;
    public Transform _popups = null;
	
	public Report _nextReport;
	
	public override void Start()
	{
		base.Start();
	
		// A layer index of 8, for example, gives 1 << 8 = 256.
		_mask = 1 << LayerMask.NameToLayer("Result");
    }
	
	private static Color [] _colors = new Color[] {
	new Color(1f, 0.0f, 0.0f, 1.0f),	// 0
	new Color(219.0f / 255, 190.0f / 255, 0.0f, 1.0f),  // 1
	new Color( 30.0f / 255, 150.0f / 255, 0.0f, 1.0f),  // 2
	new Color(0.0f, 61.0f / 255, 1.0f, 1.0f),  // 3
	new Color( 90.0f / 255, 0.0f, 150.0f / 255, 1.0f),
	new Color(1f, 50.0f / 255, 0.0f, 1.0f),
	};

	protected void StopToFallStars()
	{
	}
	
	void StartToFallStars()
	{
	}
	
	void OnBecameVisible()
	{
		// These callbacks also fire for editor scene views, so the check limits them to play mode.
		if(Application.isPlaying) StartFirework();
	}
	
	void OnBecameInvisible()
	{
		if(Application.isPlaying) StopFirework();
	}
	
	protected void StopFirework()
	{
		StopToFallStars();
		if(!_nextReport)
			CaramelBehaviour.SetMask(LobbyControl.instance.cullingMask, _mask);
	}
	
	protected void StartFirework()
	{
		StartToFallStars();
	}
	
	void RefreshColor(SpriteRoot sprite)
	{
		// The int Range excludes its upper bound, so indexes run from 0 to 5.
		sprite.SetColor(_colors[UnityEngine.Random.Range(0, _colors.Length)]);
	}
	
	IEnumerator _NextFire(PackedSprite sprite)
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 1f));
		if(!sprite.gameObject.active) yield break;
		
		sprite.Hide(false);
		RefreshColor(sprite);
		// Keeping half the sprite size from each edge keeps it inside x 0..640 and y 0..-650.
		var x = UnityEngine.Random.Range(0.0f + sprite.width * 0.5f, 640.0f - sprite.width * 0.5f);
		var y = UnityEngine.Random.Range(0.0f- sprite.height * 0.5f, -650.0f + sprite.height * 0.5f);
		sprite.transform.position = new Vector3(x, y, 135.0f);
		sprite.PlayAnim(0);
	}
}
