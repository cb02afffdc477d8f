/*
 * Debug component that drives an ItemAnimator from the keyboard and an on-screen button. Key-up
 * events play named effects or pop and glow the selected column, and the arrow keys change the
 * column and the count. Start finds the animator through a root object named ItemAnimator.
 */
using UnityEngine;

#region develop

/// <summary>
/// 키 입력으로 아이템 이펙트를 시험한다.
/// </summary>
public class TestItemEffect : MonoBehaviour {
	private ItemAnimator _holder;
	
	private int column = 0;
	public Flyweights _effects;
		
	void Start () {
		var holder = GameObject.Find("/ItemAnimator");
		if (holder != null) {
			_holder = holder.GetComponent<ItemAnimator>() ;
		}			
	}

	int count = 1;
	private void OnGUI() {
		if (GUI.Button(new Rect(5,5, 70,70), "fire")) {
			// Acquires entry 0 from the pool and rewinds each child sprite to frame 0 before
			// playing its first animation.
			var go = (GameObject)_effects.Acquire(0, 0.66f);
			
			foreach (Transform tr in go.transform) {
				var sprite = tr.gameObject.GetComponent<PackedSprite>() ;
				sprite.SetCurFrame(0) ;
				sprite.DoAnim(0) ;
			} 
		}
		
		
		if (Event.current == null)
			return;
		
		// Only key-up events are handled, so a held key acts once, when it is released.
		if (Event.current.rawType != EventType.KeyUp)
			return ;
		
		var input = Event.current.keyCode ;
		
		switch (input) {
		case KeyCode.A:
			_holder.Play(Cpp.Effect.PlusOne) ;
			break ;
		case KeyCode.S:
			_holder.Play(Cpp.Effect.PlusThree);
			break;
		case KeyCode.Z:
			_holder.Play(Cpp.Effect.Shield);
			break;
		case KeyCode.X:
			_holder.Play(Cpp.Effect.FeverLong);
			break;
		case KeyCode.C:
			_holder.Play(Cpp.Effect.FeverFast);
			break;
		case KeyCode.V:
			_holder.Play(Cpp.Effect.TwoTimes);
			break;
		case KeyCode.B:
			_holder.Play(Cpp.Effect.ThreeTimes);
			break;
		case KeyCode.E:
			_holder.Pop(column, ItemAnimator.GlowColor.blue);
			break;
		case KeyCode.R:
			_holder.Pop(column, ItemAnimator.GlowColor.purple);
			break;
		case KeyCode.H:	// hint
			// 아이템 느낌 나는 꾸밈.
			_holder.Play(Cpp.Effect.ShieldBlink);
			break;
			
		case KeyCode.Keypad1:
			// count % 2 selects the colour: even gives blue (0) and odd positive gives purple (1).
			_holder.Glow(column, (ItemAnimator.GlowColor)(count % 2), true);							
			break;
		case KeyCode.Keypad2:
			_holder.StopGlowing(column);
			break;
		
		case KeyCode.LeftArrow:
			// Wraps left: from column 0 the next press goes to 2.
			column = (column + 2) %3;
			break;
		case KeyCode.RightArrow:
			// Wraps right, so column 2 goes to 0.
			column = ++column %3;
			break;
		case KeyCode.DownArrow:
			count--;
			break;
		case KeyCode.UpArrow:
			count++;
			break;
		}
	}	
}
#endregion
