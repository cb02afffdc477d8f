// The Player: stand-in for the Unity player, the host program that starts a scene.
// `dotnet run --project stubs/Player -- SCENE` builds the scene in code (one SceneBuilder subclass
// per scene, named SCENE + "Scene", e.g. LevelScene), fills the unset object fields of its game
// components with blank placeholders, then reads typed commands, one a line, on standard input and
// runs frames for them:
//   tap PATH              a tap on the button (toggle, radio, OnGUI button) at that object path, or
//                         with that object name or label; rows of a list are "Row(Clone)", "Row(Clone)[1]", ...
//   touch X Y             a touch in screen points (640 x 960, y up): began, ended
//   drag X1 Y1 X2 Y2      a touch that begins at the first point and moves to the second
//   key NAME              a key press and release (KeyCode name) for the scripts that read OnGUI
//   slide PATH VALUE      moves the slider at that path to the value (0 to 1), as a drag on it does
//   wait SECONDS          runs frames for that much game time
//   show                  prints the visible texts, the tappable controls (a slider with its value), how far each
//                         list with rows is scrolled (0 top, 1 bottom) and the board
//   quit
// Env LOG_LEVEL (default 0) is the client controller's log level (a scene-file value): above zero the
// frame-rate overlay (FPS) draws its "FPS = n" label, which `show` prints.
// The game's log lines go to standard output as they happen; the Player's own complaints go to
// standard error. Tests drive the same through the public class (Player.Start, Do, ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Host
{
    /// <summary>What a scene file would hold, built in code. The Player finds a scene's builder by
    /// its name: scene "Level" is the class Host.LevelScene.</summary>
    public abstract class SceneBuilder
    {
        public abstract void Build(Player player);

        /// <summary>A new object under parent (a root if none), at that local position.</summary>
        public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
        {
            var g = new GameObject(name);
            if (parent) g.transform.parent = parent.transform;
            g.transform.localPosition = new Vector3(x, y, z);
            return g;
        }

        /// <summary>A new object under parent with one component.</summary>
        public static T Add<T>(string name, GameObject parent, float x = 0, float y = 0, float z = 0) where T : Component
        {
            return Obj(name, parent, x, y, z).AddComponent<T>();
        }

        /// <summary>A prefab (an asset: not in the scene) that Resources.Load(path) returns.</summary>
        public static GameObject Prefab(string path, string name)
        {
            var g = new GameObject(name);
            Resources.Register(path, g);
            return g;
        }

        /// <summary>A sprite animation: frames at rate per second, loops extra cycles (-1: for ever).</summary>
        public static UVAnimation Anim(string name, int frames = 4, float rate = 15, int loops = 0)
        {
            return new UVAnimation { name = name, frameCount = frames, framerate = rate, loopCycles = loops };
        }

        public static PackedSprite Sprite(string name, GameObject parent, params UVAnimation[] anims)
        {
            var s = Add<PackedSprite>(name, parent);
            s.animations = anims;
            return s;
        }

        public static SpriteText Text(string name, GameObject parent, string text = "")
        {
            var t = Add<SpriteText>(name, parent);
            t.text = text;
            return t;
        }

        /// <summary>A control whose tap calls target's method (its scene wiring).</summary>
        public static T Ctl<T>(string name, GameObject parent, MonoBehaviour target, string method) where T : AutoSpriteControlBase
        {
            var c = Add<T>(name, parent);
            c.scriptWithMethodToInvoke = target;
            c.methodToInvoke = method;
            return c;
        }

        /// <summary>An Animation whose default clip lasts that long.</summary>
        public static Animation Clip(GameObject g, float length, WrapMode mode = WrapMode.Once)
        {
            var a = g.AddComponent<Animation>();
            a.clip = new AnimationClip { name = g.name, length = length };
            a.wrapMode = mode;
            return a;
        }
    }

    public class Player
    {
        /// <summary>The game's log lines, in order.</summary>
        public readonly List<string> log = new List<string>();
        public TextWriter output;

        /// <summary>The client controller's log level (CaramelController._logLevel): env LOG_LEVEL, else 0.</summary>
        public static int logLevel = int.TryParse(Environment.GetEnvironmentVariable("LOG_LEVEL"), out var l) ? l : 0;

        public Player(TextWriter output = null)
        {
            this.output = output ?? Console.Out;
        }

        /// <summary>A fresh engine with the scene built and its first frame run.</summary>
        public static Player Start(string scene, TextWriter output = null)
        {
            var p = new Player(output);
            p.Load(scene);
            return p;
        }

        public void Load(string scene)
        {
            var type = typeof(Player).Assembly.GetType("Host." + scene + "Scene");
            if (type == null || !typeof(SceneBuilder).IsAssignableFrom(type)) throw new ArgumentException("no scene " + scene);
            Runtime.Reset();
            Runtime.log = Log;
            Application.SetLevelName(scene);
            ((SceneBuilder)Activator.CreateInstance(type)).Build(this);
            foreach (var root in Runtime.roots.ToArray()) Placeholders.Fill(root);
            Frame();
        }

        void Log(string line)
        {
            log.Add(line);
            output.WriteLine(line);
            output.Flush();
        }

        /// <summary>Runs one typed command; false after quit.</summary>
        public bool Do(string line)
        {
            var a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0 || a[0].StartsWith("#")) return true;
            try
            {
                switch (a[0])
                {
                    case "tap": Tap(line.Trim().Substring(3).Trim()); break;
                    case "touch": Touch(new Vector2(F(a, 1), F(a, 2))); break;
                    case "drag": Drag(new Vector2(F(a, 1), F(a, 2)), new Vector2(F(a, 3), F(a, 4))); break;
                    case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); break;
                    case "slide": Slide(a[1], F(a, 2)); break;
                    case "wait": Wait(F(a, 1)); break;
                    case "show": output.Write(Show()); output.Flush(); break;
                    case "quit": return false;
                    default: Console.Error.WriteLine("unknown command: " + a[0]); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.Error.WriteLine("bad command: " + line.Trim() + " (" + e.Message + ")");
            }
            return true;
        }

        static float F(string[] a, int i) { return float.Parse(a[i], CultureInfo.InvariantCulture); }

        public void Frame() { Runtime.Frame(); }

        /// <summary>Runs frames for that much game time.</summary>
        public void Wait(float seconds) { for (int n = (int)Math.Round(seconds / Runtime.step); n > 0; n--) Frame(); }

        /// <summary>Runs frames until the condition holds (true) or that much game time passed (false).</summary>
        public bool Until(Func<bool> condition, float seconds)
        {
            for (int n = (int)Math.Round(seconds / Runtime.step); n > 0; n--)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        // ---- input ----------------------------------------------------------------------------

        AutoSpriteControlBase lastTapped;

        public bool Tap(string what)
        {
            var c = what.Length > 0 ? Control(what) : null;
            if (c != null)
            {
                bool ok;
                // While its wiring runs, the tap is a touch at the control, counted as Unity counts taps. The
                // layout is blank, so controls may share a point: another control than the last counts anew.
                if (c != lastTapped) Input.ResetTaps();
                lastTapped = c;
                Input.Tap(Camera.main ? ScreenPoint(c.transform.position) : new Vector2());
                try { ok = c.Tap(); }
                catch (Exception e) { Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); ok = true; }
                finally { Input.SetTouches(); }
                if (!ok) Console.Error.WriteLine("cannot tap " + what);
                Frame();
                return ok;
            }
            if (GUI.buttons.Contains(what))
            {
                GUI.Click(what);
                Frame();
                return true;
            }
            Console.Error.WriteLine("no control " + what);
            return false;
        }

        public void Touch(Vector2 point)
        {
            Input.SetTouches(new UnityEngine.Touch(point, TouchPhase.Began, 1));
            Frame();
            Input.SetTouches(new UnityEngine.Touch(point, TouchPhase.Ended, 1));
            Frame();
            Input.SetTouches();
            Frame();
        }

        public void Drag(Vector2 from, Vector2 to)
        {
            Input.SetTouches(new UnityEngine.Touch(from, TouchPhase.Began, 1));
            Frame();
            for (int i = 1; i <= 4; i++)
            {
                Input.SetTouches(new UnityEngine.Touch(new Vector2(from.x + (to.x - from.x) * i / 4f, from.y + (to.y - from.y) * i / 4f), TouchPhase.Moved, 1));
                Frame();
            }
            Input.SetTouches(new UnityEngine.Touch(to, TouchPhase.Ended, 1));
            Frame();
            Input.SetTouches();
            Frame();
        }

        public bool Slide(string what, float value)
        {
            var s = Control(what) as UISlider;
            if (s == null) { Console.Error.WriteLine("no slider " + what); return false; }
            s.Value = value;
            Frame();
            return true;
        }

        public void Key(KeyCode key)
        {
            Runtime.QueueKey(key);
            Frame();
        }

        // ---- lookup ---------------------------------------------------------------------------

        /// <summary>Live objects, depth first from the roots.</summary>
        public static IEnumerable<GameObject> Objects()
        {
            foreach (var r in Runtime.roots.ToArray())
                foreach (var t in r.GetComponentsInChildren<Transform>()) yield return t.gameObject;
        }

        /// <summary>"/a/b"; a child named like earlier siblings (a list's rows) gets "[n]", n of them
        /// before it, so each path is unique ("List/Row(Clone)", "List/Row(Clone)[1]", ...).</summary>
        public static string Path(GameObject g)
        {
            var s = "";
            for (var t = g.transform; t; t = t.parent)
            {
                int n = 0;
                if (t.parent) foreach (Transform c in t.parent) { if (c == t) break; if (c.gameObject.name == t.gameObject.name) n++; }
                s = "/" + t.gameObject.name + (n > 0 ? "[" + n + "]" : "") + s;
            }
            return s;
        }

        /// <summary>The component on the live object with that path ("/a/b", or "a/b" below any object named a) or name.</summary>
        public T Get<T>(string path) where T : Component
        {
            var g = GameObject.Find(path);
            return g ? g.GetComponent<T>() : null;
        }

        /// <summary>The live control with that path, path end, name or label (a full path wins).</summary>
        public static AutoSpriteControlBase Control(string what)
        {
            AutoSpriteControlBase near = null;
            foreach (var g in Objects())
            {
                var c = g.GetComponent<AutoSpriteControlBase>();
                if (!c || c.IsHidden()) continue;
                var p = Path(g);
                if (p == what) return c;
                if (near == null && (p.EndsWith("/" + what) || c.Text == what)) near = c;
            }
            return near;
        }

        // ---- the screen -----------------------------------------------------------------------

        /// <summary>The screen point (640 x 960, y up) where the main camera shows a world point.</summary>
        public static Vector2 ScreenPoint(Vector3 world)
        {
            var cam = Camera.main;
            var o = cam.ScreenToWorldPoint(Vector3.zero);
            var ex = cam.ScreenToWorldPoint(new Vector3(1, 0, 0)) - o;
            var ey = cam.ScreenToWorldPoint(new Vector3(0, 1, 0)) - o;
            return new Vector2((world.x - o.x) / ex.x, (world.y - o.y) / ey.y);
        }

        /// <summary>The screen point of a board cell's centre.</summary>
        public static Vector2 Cell(int x, int y)
        {
            var stage = Objects().Select(g => g.GetComponent<Stage>()).FirstOrDefault(s => s);
            return ScreenPoint(stage.WorldPosition(x, y));
        }

        static readonly string[] names = { "Ye", "Br", "Gr", "Pi", "Wh", "Re", "Bl" };

        /// <summary>A board cell as `show` prints it: colour, then *1 *2 for a Hyper1/2, H3 for a
        /// Hyper3, +c +t +m for a colour-splash, +2 s or multiplier mark, ".." for an empty cell.</summary>
        public static string CellText(Jewel j)
        {
            if (!j) return "..";
            var c = j.category == Jewel.Category.Hyper3 ? "H3" : (int)j.category >= 0 && (int)j.category < 7 ? names[(int)j.category] : "??";
            var e = j.equipped;
            if ((e & Equipment.Hyper1Only) != 0) c += "*1";
            if ((e & Equipment.Hyper2Only) != 0) c += "*2";
            if ((e & Equipment.ColorSplash) != 0) c += "+c";
            if ((e & Equipment.PlusSec2) != 0) c += "+t";
            if ((e & Equipment.Multiplier) != 0) c += "+m";
            return c;
        }

        /// <summary>What `show` prints: visible texts and tappable controls with their paths, then
        /// the board with the screen point of each cell.</summary>
        public string Show()
        {
            var s = new StringBuilder();
            foreach (var g in Objects())
            {
                var t = g.GetComponent<SpriteText>();
                if (t && !t.IsHidden() && !string.IsNullOrEmpty(t.Text)) s.AppendLine("text    " + Path(g) + "  \"" + t.Text + "\"");
                var d = g.GetComponent<DynamicText>();
                if (d && !d.IsHidden() && !string.IsNullOrEmpty(d.Text)) s.AppendLine("text    " + Path(g) + "  \"" + d.Text + "\"");
            }
            foreach (var l in GUI.drawn) if (l != "" && !GUI.buttons.Contains(l)) s.AppendLine("text    \"" + l + "\"");
            foreach (var g in Objects())
            {
                var c = g.GetComponent<AutoSpriteControlBase>();
                if (!c || c.IsHidden() || !c.controlIsEnabled || c is UIProgressBar) continue;
                s.AppendLine("control " + Path(g) + (string.IsNullOrEmpty(c.Text) ? "" : "  \"" + c.Text + "\"")
                    + (c is UISlider slider ? "  = " + slider.Value.ToString(CultureInfo.InvariantCulture) : ""));
            }
            foreach (var b in GUI.buttons) s.AppendLine("control \"" + b + "\"");
            foreach (var g in Objects())
            {
                var l = g.GetComponent<UIScrollList>();
                if (l && g.active && l.Count > 0) s.AppendLine("list    " + Path(g) + "  scrolled " + l.ScrollPosition.ToString("0.00", CultureInfo.InvariantCulture));
            }
            if (Objects().Any(g => g.GetComponent<Stage>()))
            {
                s.Append("board   cell (x,y) at screen point (column x, row y)\n       ");
                for (int x = 0; x < Stage.COL; x++) s.Append(string.Format("{0,7}", "x" + x + "=" + Math.Round(Cell(x, 0).x)));
                s.AppendLine();
                for (int y = 0; y < Stage.ROW; y++)
                {
                    s.Append(string.Format("{0,-7}", "y" + y + "=" + Math.Round(Cell(0, y).y)));
                    for (int x = 0; x < Stage.COL; x++) s.Append(string.Format("{0,7}", CellText(Jewel.board[x, y])));
                    s.AppendLine();
                }
            }
            return s.ToString();
        }

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project stubs/Player -- SCENE   (e.g. Level)");
                return 2;
            }
            Player p;
            try { p = Start(args[0]); }
            catch (ArgumentException e) { Console.Error.WriteLine(e.Message); return 2; }
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!p.Do(line)) break;
            }
            return 0;
        }
    }
}
