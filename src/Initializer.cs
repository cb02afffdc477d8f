/*
 * When the scene named "Level" loads, deactivates the assigned camera and deactivates and destroys
 * the other two objects; Start then removes only this component.
 */
using UnityEngine;

public class Initializer : MonoBehaviour {
	public GameObject _caramel;
	public GameObject _uimanager;
	public GameObject _camera;
	
	public virtual void Awake() {
		if (Application.loadedLevelName == "Level") {
			if (_caramel) {
				_caramel.active = false;
				Destroy(_caramel) ;
			}
			if (_uimanager) {
				_uimanager.active = false;
				Destroy(_uimanager);	
			}
			if (_camera) {
				_camera.active = false;
			}
		}
	}
	protected virtual void Start() {
		UnityEngine.GameObject.Destroy(this) ;
	}
}
