/*
 * Sprite text that swaps its font, material and string between a Korean version and an English
 * version. Instances sit in a static list while they exist, and Start switches to English when the
 * device language is not Korean. SetLanguage takes the font asset and material from
 * LPUIManager.instance's arrays at the same index it uses for globalization.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GlobalText : SpriteText {

	private static LinkedList<GlobalText> _instances = new LinkedList<GlobalText>();
	public static LinkedList<GlobalText> instances { get { return _instances; } }
  /// <summary>
  /// Strings per language: index 0 is Korean and index 1 is every other language. A missing entry
  /// keeps the current text.
  /// </summary>
  public string[] globalization;

	public static SystemLanguage lang { get { return (Application.systemLanguage == SystemLanguage.Korean) ? SystemLanguage.Korean : SystemLanguage.English; } } //단말 시스템언어가 한글이면 한글로, 아니면 영어로 출력.

	public override void Start() {
		base.Start();
		if(Application.isPlaying) {
			_instances.AddLast(this);
			if(lang != SystemLanguage.Korean) {
				SetLanguage(lang); //start 에서 자국어로 setting
			}
		}
	}
	
	public override void OnDestroy() {
		base.OnDestroy();
		_instances.Remove(this);
	}
	/// <summary>
	/// 텍스트 오브젝트의 언어를 설정.
	/// </summary>
	public void SetLanguage(SystemLanguage lang) {
    TextAsset fontAsset = null;
    Material fontMaterial = null;
    bool wasActive = this.gameObject.active;
    if (!this.gameObject.active) {
      this.gameObject.active = true;
    }
    int index = (lang == SystemLanguage.Korean) ? 0 : 1;
    try {
      switch (lang) {
      case SystemLanguage.Korean:
        fontAsset = LPUIManager.instance._fontAssets[index];
        fontMaterial = LPUIManager.instance._fontMaterials[index];
        break;
      default:
        fontAsset = LPUIManager.instance._fontAssets[index];
        fontMaterial = LPUIManager.instance._fontMaterials[index];
        break;
      }
      SetFont(FontStore.GetFont(fontAsset), fontMaterial);
      this.font = fontAsset;
      if (index < globalization.Length) {
        Text = globalization[index];
      } else {
        // With no string for this index, the text stays as it is and only the mesh is rebuilt for
        // the new font.
        UpdateMesh();
      }
    } catch (Exception e) {
      // Any exception in the block is logged with the object name and stack trace, and the finally
      // block still switches off an object that started inactive.
      Logger.LogWarning("(" + name + ")" + e.Message);
      Logger.LogError(e.StackTrace);
    } finally {
      if (!wasActive) { this.gameObject.active = wasActive; }
    }
	}
}
