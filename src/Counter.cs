/*
 * Shows a number counting from a start value to a target over a set time. The coroutine runs on
 * Scoreboard.instance rather than on this object, and _latch allows only one run at a time.
 * OnDisable stops a running count and shows the target. If the object is inactive when a count is
 * asked for, the target is shown at once.
 */
using UnityEngine;
using System.Collections;

public class Counter : SpriteText
{
	/// <summary>
	/// Applied to every value shown during and after a count; the start value is written without
	/// it.
	/// </summary>
	public string format = "N0";
	public bool usingBuzz = true;
	
	/// <summary>
	/// True while _Animate runs. It blocks a second coroutine and tells OnDisable that there is one
	/// to stop.
	/// </summary>
	private bool _latch;
	private float _start;
	private float _dest;
	private float _duration;
	private Coroutine _animation;
	
	public void Count(int start, int dest, float duration)
	{
		if(gameObject.active)
		{
			Text = start.ToString();
			_start = start;
			_dest = dest;
			_duration = duration;
			
			// A count already running is not restarted. Its loop reads the new fields on the next
			// frame but keeps timing from its own begin.
			if(!_latch) _animation = Scoreboard.instance.StartCoroutine(_Animate());
		}
		else
		{
			Text = dest.ToString(format);
		}
	}

	public void Count(int start, int dest, float duration, float delay)
	{
		if(gameObject.active)
		{
			Text = start.ToString();
			_start = start;
			_dest = dest;
			_duration = duration;
				
			// Invoke calls ShowCountEff by name after delay seconds.
			Invoke("ShowCountEff", delay);
		}
		else
		{
			Text = dest.ToString(format);
		}
	}

	void ShowCountEff()
	{
		if(!_latch) _animation = Scoreboard.instance.StartCoroutine(_Animate());
	}
	
	/// <summary>
	/// Each frame shows Lerp(_start, _dest, elapsed/_duration). For example, counting 0 to 1000
	/// over 2 s shows 250 at 0.5 s. A duration of zero or less skips the loop and shows the target.
	/// </summary>
	IEnumerator _Animate()
	{
		if(_latch)
		{
			yield break;
		}
		
		_latch = true;
		
		float begin = Time.time;
		float elapsed = 0;
		
		while((elapsed = Time.time - begin) < _duration)
		{
			float current = Mathf.Lerp(_start, _dest, elapsed/_duration);
			Text = current.ToString(format);
			
			yield return null;
		}
		
		Text = _dest.ToString(format); // 최종 도달 위치
		
		_latch = false;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		// The count runs on the scoreboard, so it is stopped there, and the final value is shown.
		if(_latch && Scoreboard.instance)
		{
			Scoreboard.instance.StopCoroutine(_animation);
			_latch = false;
			Text = _dest.ToString(format);
		}
	}
}
