/*
 * Handles a popup's three buttons, each of which destroys the popup.
 */
using UnityEngine;

public class WelcomePopup : MonoBehaviour {
       
	// Use this for initialization
	void Start () {
	}
    
    /// <summary>
    /// Teardown forces a garbage collection and unloads unused assets.
    /// </summary>
    void OnDestroy() {
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    private void OnCloseButtonClicked() {
        Speaker.instance.Play(SoundTags.Close);

        // GetComponentsInChildren with true also returns inactive children, and the list includes
        // the popup's own transform.
        var objs = gameObject.GetComponentsInChildren<Transform>(true);
        foreach (var obj in objs) {
            Destroy(obj.gameObject);
        }
        Destroy(gameObject);
    }

    private void OnTutorialButtonClicked() {
        Object tipPrefab = Resources.Load("Prefabs/HelpTip");
        GameObject tipObj = (Instantiate(tipPrefab) as GameObject);
        // The tip is placed 10 units closer on z than the popup, and the popup is closed
        // afterward.
        tipObj.transform.localPosition = new Vector3(320f, -480f, gameObject.transform.position.z -10f);
        tipObj.GetComponent<HelpTip>().ShowHelpTip(true);
        OnCloseButtonClicked();
    }
    
    private void OnStartButtonClicked() {        
        OnCloseButtonClicked();
    }
}
