/*
 * Packed sprite that shows language-specific art by holding its first animation on one frame:
 * frame 0 for Korean, frame 1 for any other language. Live instances stay in a static list from
 * Start until OnDestroy, and Start switches to the device language when it is not Korean.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalSprite : PackedSprite {

	private static LinkedList<GlobalSprite> _instances = new LinkedList<GlobalSprite>();
	
	public static LinkedList<GlobalSprite> instances { get { return _instances; } }

	public override void Start() {
		base.Start();
		if(Application.isPlaying) {
			_instances.AddLast(this);
			if(GlobalText.lang != SystemLanguage.Korean && animations.Length > 0) {
        SetLanguage(GlobalText.lang); //start 에서 자국어로 setting
			}
		}
		// autoResize is forced on in edit mode as well as play mode, with a warning that names the
		// object.
		if(!autoResize) {
		  autoResize = true;
		  Logger.LogWarning("turned on autoResize = " + this.name);
		}
	}
	
	public override void OnDestroy() {
		base.OnDestroy();
		_instances.Remove(this);
	}
  /// <summary>
  /// Walks up through the parents, so Label under Panel under UI gives UI/Panel/Label.
  /// </summary>
  public static string GetPath(Transform tm) {
    string path = tm.name;
    tm = tm.parent;
    while(tm != null) {
      path = tm.name + "/" + path;
      tm = tm.parent;
    }
    return path;
  }
	public void SetLanguage(SystemLanguage lang) {
		if (animations.Length == 0) {
      Logger.LogWarning("the sprite named \"" + GetPath(this.transform) + "\"does not have any texture animation.");
			return;
		}
		int index = (lang == SystemLanguage.Korean) ? 0 : 1; //한국어는 0, 나머지는 1
		// An inactive object is switched on only for the frame change and switched off again at
		// the end.
		bool disabled = this.gameObject.active == false;
		if (disabled) { this.gameObject.active = true; }
		this.PlayAnim(0); 
		if (index >= animations[0].GetFrameCount()) {
      Logger.LogWarning("frame index out of bounds.");
		} else {
      this.SetCurFrame(index);
		}
		this.PauseAnim();
		if (disabled) { this.gameObject.active = false; }
	}
}
