/*
 * Stage reaction that shows one tutorial tip and then removes itself. _proceed starts as
 * ShowTutorial, becomes a no-op while the tip is on screen, and the tip's callback switches it to
 * TutorialOK.
 */
using UnityEngine;

///
/// 튜토리얼 번호를 입력받아 해당 튜토리얼을 보여준다.
/// 
public class Tutorial01 : Stage.IReaction
{
	public	PackedSprite _tip ;
	
	///
	/// 행해질 액션
	///
	private	System.Action<Stage> _proceed ;
	
	public Tutorial01(int i) {
		// Tutorial 5 is shown as tutorial 6; every other number passes through unchanged.
		index = i == 5 ? 6 : i;
		
		_proceed = ShowTutorial;
	}
	
	public int index { get ; private set ; } 
	
	public void React(Stage s) {
		_proceed(s) ;
	}
	
	public void TutorialOK(Stage s) {
		s.Remove(this) ;
	}
	
	public void ShowTutorial(Stage s) {
		Object prefab = Resources.Load("Prefabs/HelpTip") ;
		GameObject go = Object.Instantiate(prefab) as GameObject ;
		go.transform.localPosition = new Vector3(320f, -500f, -200f) ;
		go.GetComponent<HelpTip>().ShowTutorial(index, () => _proceed = TutorialOK) ;
		
		// 그게 내려갈동안은 아무 것도 안 한다.
		_proceed = (ss) => {} ;
	}
}
