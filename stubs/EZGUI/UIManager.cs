// Stand-in for the UI toolkit's manager, written from the game's calls, not from the maker's source.
// It holds the UI cameras and an input lock; it reads no input itself (taps come from the host
// through AutoSpriteControlBase.Tap, which the lock refuses). UIManager.instance is the manager that
// woke first (the scene's), or one made on first use on a new object named "UIManager" (not
// "UI Manager", the name the scene gives its own). A manager with no UI camera when it wakes takes
// the main camera (all layers).
using UnityEngine;

public class EZCameraSettings
{
    public Camera camera;
    public LayerMask mask;
}

public class UIManager : MonoBehaviour
{
    static UIManager _instance;

    public EZCameraSettings[] uiCameras = new EZCameraSettings[0];
    public bool warnOnNonUiHits = true;

    public bool inputLocked { get; private set; }

    public static UIManager instance
    {
        get
        {
            if (!Exists()) _instance = new GameObject("UIManager").AddComponent<UIManager>();
            return _instance;
        }
    }

    public static bool Exists() { return _instance; }

    protected virtual void Awake()
    {
        if (!_instance) _instance = this;
        if (uiCameras.Length == 0 && Camera.main) AddCamera(Camera.main, -1, float.PositiveInfinity);
    }

    public void AddCamera(Camera cam, LayerMask mask, float depth)
    {
        AddCamera(cam, mask, depth, uiCameras.Length);
    }

    public void AddCamera(Camera cam, LayerMask mask, float depth, int index)
    {
        var list = new System.Collections.Generic.List<EZCameraSettings>(uiCameras);
        list.Insert(Mathf.Clamp(index, 0, list.Count), new EZCameraSettings { camera = cam, mask = mask });
        uiCameras = list.ToArray();
    }

    public void RemoveCamera(int index)
    {
        if (index < 0 || index >= uiCameras.Length) return;
        var list = new System.Collections.Generic.List<EZCameraSettings>(uiCameras);
        list.RemoveAt(index);
        uiCameras = list.ToArray();
    }

    public void LockInput() { inputLocked = true; }
    public void UnlockInput() { inputLocked = false; }
}
