/*
 * Draws a green frames-per-second label near the top-left corner. A single instance survives scene
 * loads, and only while controller._logLevel is above zero. The rate is recomputed about once a
 * second from the frame-count change over elapsed time.
 */
using UnityEngine;

public class FPS : CaramelBehaviour
{
    private float lastTime;
    private int lastFrameCount;

    private string _fps = string.Empty;

    private static FPS _instance = null;
    void Start() {
        // A second copy, or any copy while logging is off, destroys its whole GameObject, not just
        // this component.
        if (!_instance && controller._logLevel > 0) {
            _instance = this;
            DontDestroyOnLoad(this);
        } else {
            Destroy(gameObject);
            return;
        }
    }

    private string internetReachability
    {
        get {
            switch (Application.internetReachability) {
                case NetworkReachability.NotReachable:
                    return "disconnected";
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    return "mobile";
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    return "WiFi";
                default:
                    return string.Empty;
            }
        }
    }
	
    public void OnGUI () {
        float now = Time.time;
        float dt = now - lastTime;
        if (dt >= 1) {
            // Example: 61 frames over 1.02 seconds gives about 59.8, shown as 59 after truncation.
            float fps = (Time.frameCount - lastFrameCount) / dt;
            _fps = string.Format("FPS = {0}", (int)fps);
            lastFrameCount = Time.frameCount;
            lastTime = Time.time;
        }
        GUI.color = Color.green;
        GUI.Label(new Rect(20, 3, Screen.width, 50), _fps);
    }
}
