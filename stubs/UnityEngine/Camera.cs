// Stand-in for the Unity engine (written from the game's calls): cameras and the screen.
// The screen is 640 x 960 points, y growing upward. Camera.main is the first live, enabled camera on
// an object tagged "MainCamera". ScreenToWorldPoint maps a screen point through the camera's rect
// and orthographic size (480 gives one world unit per point) around the camera's position; the
// result's z is the camera's z plus the point's z. Rotation is not applied.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { SolidColor = 2, Nothing = 4 }

    public static class Screen
    {
        public static int width { get { return 640; } }
        public static int height { get { return 960; } }
    }

    public class Camera : Behaviour
    {
        int _cullingMask = -1;
        Rect _rect = new Rect(0, 0, 1, 1);
        float _orthographicSize = 5;

        public int cullingMask { get { return _cullingMask; } set { _cullingMask = value; } }
        public Rect rect { get { return _rect; } set { _rect = value; } }
        public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }
        // Nothing is drawn, so the drawing order, projection and clearing are not kept.
        public float depth { set { } }
        public bool isOrthoGraphic { set { } }
        public CameraClearFlags clearFlags { set { } }
        public Color backgroundColor { set { } }

        public static Camera main
        {
            get
            {
                foreach (var c in Runtime.cameras)
                {
                    if (c.liveAndEnabled && c.go.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float px = _rect.x * Screen.width, py = _rect.y * Screen.height;
            float pw = _rect.width * Screen.width, ph = _rect.height * Screen.height;
            float unit = 2 * _orthographicSize / ph;
            var c = transform.position;
            return new Vector3(c.x + (position.x - px - pw / 2) * unit, c.y + (position.y - py - ph / 2) * unit, c.z + position.z);
        }
    }
}
