// Stand-in for the Unity engine (written from the game's calls): input and the immediate-mode GUI.
// Host API:
//   Input.SetTouches(params Touch[] touches)   the touches the game reads from now on (none: no args)
//   new Touch(Vector2 position, TouchPhase phase, int tapCount)
//   Input.Tap(Vector2 position)   a touch that ends at that point, as a tap on a control gives it: its tapCount
//                                 counts the taps of the same spot (within 10 points) each less than 0.5 s of
//                                 game time after the one before, as Unity counts them; else 1
//   Input.ResetTaps()             the next tap counts from 1
//   GUI.Click(string text)        the next frame's OnGUI passes start with a click event in which
//                                 GUI.Button with that text returns true
//   GUI.drawn, GUI.buttons        label and button texts (GUI.buttons: buttons only) drawn in the last
//                                 frame's final (Repaint) OnGUI pass
// Each frame runs OnGUI once per queued event (Runtime.QueueKey gives KeyDown then KeyUp; a click),
// then once for Repaint. Event.current is null outside OnGUI.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Ended = 3 }

    public struct Touch
    {
        Vector2 _position;
        TouchPhase _phase;
        int _tapCount;

        public Touch(Vector2 position, TouchPhase phase, int tapCount)
        {
            _position = position; _phase = phase; _tapCount = tapCount;
        }

        public Vector2 position { get { return _position; } }
        public TouchPhase phase { get { return _phase; } }
        public int tapCount { get { return _tapCount; } }
    }

    public static class Input
    {
        static Touch[] _touches = new Touch[0];
        static Vector2 _tapAt;
        static float _tapTime;
        static int _taps;

        public static void SetTouches(params Touch[] touches) { _touches = touches ?? new Touch[0]; }

        public static void ResetTaps() { _taps = 0; }

        public static void Tap(Vector2 position)
        {
            bool again = _taps > 0 && Time.time - _tapTime < 0.5f && Vector2.Distance(position, _tapAt) <= 10f;
            _taps = again ? _taps + 1 : 1;
            _tapAt = position;
            _tapTime = Time.time;
            SetTouches(new Touch(position, TouchPhase.Ended, _taps));
        }

        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
        public static int touchCount { get { return _touches.Length; } }
        public static Touch GetTouch(int index) { return _touches[index]; }
        /// The host feeds touches only: the mouse stays still at the corner, its buttons up.
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool GetMouseButton(int button) { return false; }
    }

    public enum KeyCode
    {
        None = 0,
        A = 97, B = 98, C = 99, E = 101, H = 104, R = 114, S = 115, V = 118, X = 120, Z = 122,
        Keypad1 = 257, Keypad2 = 258,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }

    public enum EventType { MouseUp = 1, KeyDown = 4, KeyUp = 5, Repaint = 7 }

    public class Event
    {
        readonly EventType _type;
        readonly KeyCode _key;
        internal string click;

        internal Event(EventType type, KeyCode key) { _type = type; _key = key; }

        public static Event current { get { return GUI.current; } }
        public EventType rawType { get { return _type; } }
        public KeyCode keyCode { get { return _key; } }
    }

    public class GUI
    {
        internal static readonly List<Event> events = new List<Event>();
        internal static Event current;
        public static readonly List<string> drawn = new List<string>();
        public static readonly List<string> buttons = new List<string>();

        /// Nothing is drawn, so the colour is not kept.
        public static Color color { set { } }

        public static void Click(string text) { events.Add(new Event(EventType.MouseUp, KeyCode.None) { click = text }); }

        public static bool Button(Rect position, string text)
        {
            if (current == null) return false;
            if (current.rawType == EventType.Repaint) { drawn.Add(text); buttons.Add(text); }
            return current.click != null && current.click == text;
        }

        public static void Label(Rect position, string text)
        {
            if (current != null && current.rawType == EventType.Repaint) drawn.Add(text);
        }

        internal static void RunPasses()
        {
            var list = Runtime.guis;
            if (list.Count == 0) { events.Clear(); return; }
            var pending = events.ToArray();
            events.Clear();
            foreach (var e in pending) Pass(list, e);
            drawn.Clear();
            buttons.Clear();
            Pass(list, new Event(EventType.Repaint, KeyCode.None));
        }

        static void Pass(List<MonoBehaviour> list, Event e)
        {
            for (int i = 0, n = list.Count; i < n; i++)
            {
                var m = list[i];
                if (!m.onEnabled || !m.started) continue;
                current = e;
                Runtime.Call(m, m.messages.OnGUI);
            }
            current = null;
        }

        internal static void Clear()
        {
            events.Clear(); drawn.Clear(); buttons.Clear();
            current = null;
        }
    }
}
