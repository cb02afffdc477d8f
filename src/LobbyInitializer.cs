using UnityEngine;

public class LobbyInitializer : Initializer {
	public GameObject _inactive;

	public override void Awake() {
		// The base cleanup runs first.
		base.Awake();

		if (_inactive) {
			// 의도적으로 비활성화하여 onEnable ~ onStart 과정은 적용하지 않는다.
			_inactive.SetActiveRecursively(false);
		}
	}
}
