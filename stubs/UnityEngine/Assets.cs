// Stand-in for the Unity engine (written from the game's calls): assets and the components that use
// them. Nothing is drawn or heard; each keeps the state the game sets and reads back.
// Host API:
//   Resources.Register(string path, Object asset)   what Resources.Load(path) returns. A GameObject
//       registered here becomes a prefab: it leaves the scene (no life cycle, not found by Find);
//       Instantiate makes live copies. Register it before adding components so no Awake runs on it.
//   Resources.Load of an unregistered path: with a type of art or sound (Texture, Texture2D,
//       AudioClip, Material, TextAsset) a blank placeholder named after the path's last part (the same
//       one on each call); otherwise null.
//   AssetBundle.Register(string name, Object mainAsset)   the main asset of a downloaded bundle whose
//       URL's file name is `name`; a bundle with no registered main asset has a TextAsset of the
//       downloaded bytes as its main asset.
//   new AnimationClip { length = s }, new AudioClip { length = s }, new TextAsset(bytes).
// Animation.Play plays a clip for clip.length game seconds (Once/Default) or until Stop (Loop,
// ClampForever); isPlaying tells which. As in Unity, the default clip plays by itself when the
// object becomes live, and stops when it stops being live. An AudioSource with playOnAwake plays
// its clip when the object becomes live; isPlaying stays true for clip.length (placeholder clips
// have length 0) or, when looping, until Stop.
// Texture2D.LoadImage reads the width and height from a PNG or JPEG header; other data gives false
// and an 8x8 texture. Blank placeholder textures are 8x8.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        int _width = 8, _height = 8;
        public int width { get { return _width; } set { _width = value; } }
        public int height { get { return _height; } set { _height = value; } }
    }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (ImageSize(data, out w, out h)) { width = w; height = h; return true; }
            width = height = 8;
            return false;
        }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    int marker = d[i + 1];
                    if (marker == 0xFF) { i++; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        Dictionary<string, float> _floats = new Dictionary<string, float>();
        Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        Color _color = Color.white;

        public Material() { }
        public Material(Shader shader) { }

        public Color color { get { return _color; } set { _color = value; } }

        public Texture mainTexture
        {
            get { Texture t; return _textures.TryGetValue("_MainTex", out t) ? t : null; }
            set { _textures["_MainTex"] = value; }
        }

        public bool HasProperty(string propertyName)
        {
            return propertyName == "_Color" || propertyName == "_MainTex" || _floats.ContainsKey(propertyName) || _textures.ContainsKey(propertyName);
        }

        public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }
        public void SetTexture(string propertyName, Texture texture) { _textures[propertyName] = texture; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { _offsets[propertyName] = offset; }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 v;
            return _offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0, 0);
        }

        internal override Object CloneAsset()
        {
            var m = (Material)MemberwiseClone();
            m._offsets = new Dictionary<string, Vector2>(_offsets);
            m._floats = new Dictionary<string, float>(_floats);
            m._textures = new Dictionary<string, Texture>(_textures);
            return m;
        }
    }

    public class Renderer : Component
    {
        Material _shared;
        [NonSerialized] Material _own;

        public Material sharedMaterial { get { return _shared; } set { _shared = value; _own = null; } }

        /// The renderer's own copy of its shared material, made on first use, as in Unity.
        public Material material
        {
            get
            {
                if (_own == null)
                {
                    _own = _shared != null ? (Material)Instantiate(_shared) : new Material { name = "Default-Material" };
                    _shared = _own;
                }
                return _own;
            }
            set { _shared = _own = value; }
        }
    }

    public class Rigidbody : Component
    {
        public void Sleep() { }
    }

    public class ParticleEmitter : Component
    {
        public bool emit { set { } }
        public void ClearParticles() { }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

    public class AnimationClip : Object
    {
        float _length;
        public float length { get { return _length; } set { _length = value; } }
    }

    [Serializable]
    public class AnimationState : TrackedReference
    {
        string _name;
        AnimationClip _clip;
        [NonSerialized] internal bool playing;
        [NonSerialized] internal double start;

        public string name { get { return _name; } set { _name = value; } }
        public AnimationClip clip { get { return _clip; } internal set { _clip = value; } }
    }

    public class Animation : Behaviour
    {
        AnimationClip _clip;
        WrapMode _wrapMode;
        List<AnimationState> _states = new List<AnimationState>();

        public AnimationClip clip { get { return _clip; } set { _clip = value; } }
        public WrapMode wrapMode { get { return _wrapMode; } set { _wrapMode = value; } }

        public AnimationState this[string name]
        {
            get
            {
                foreach (var s in _states) if (s.name == name) return s;
                return null;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            var s = this[newName];
            if (s == null) _states.Add(s = new AnimationState { name = newName });
            s.clip = clip;
        }

        public bool Play()
        {
            if (_clip == null) return false;
            AnimationState state = null;
            foreach (var s in _states) if (s.clip == _clip) { state = s; break; }
            if (state == null) _states.Add(state = new AnimationState { name = _clip.name, clip = _clip });
            return Play(state);
        }

        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            return Play(s);
        }

        bool Play(AnimationState state)
        {
            if (!liveAndEnabled) return false;
            foreach (var s in _states) s.playing = false;
            state.playing = true;
            state.start = Runtime.time;
            return true;
        }

        public void Stop()
        {
            foreach (var s in _states) s.playing = false;
        }

        public bool isPlaying
        {
            get
            {
                if (!liveAndEnabled) return false;
                foreach (var s in _states)
                {
                    if (!s.playing) continue;
                    if (_wrapMode == WrapMode.Loop || _wrapMode == WrapMode.ClampForever) return true;
                    if (s.clip != null && Runtime.time < s.start + s.clip.length - 1e-6) return true;
                }
                return false;
            }
        }

        /// As in Unity (playAutomatically), the default clip plays when the object becomes live.
        internal override void Live(bool live)
        {
            if (!live) Stop();
            else if (enabled) Play();
        }
    }

    public class AudioClip : Object
    {
        float _length;
        public float length { get { return _length; } set { _length = value; } }
    }

    public class AudioSource : Behaviour
    {
        AudioClip _clip;
        float _volume = 1;
        bool _loop, _playOnAwake = true;
        [NonSerialized] bool _playing;
        [NonSerialized] double _start;

        public AudioClip clip { get { return _clip; } set { _clip = value; } }
        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        public bool mute { set { } }
        public bool loop { get { return _loop; } set { _loop = value; } }
        public bool playOnAwake { get { return _playOnAwake; } set { _playOnAwake = value; } }

        public void Play()
        {
            if (_clip == null || !liveAndEnabled) return;
            _playing = true;
            _start = Runtime.time;
        }

        public void Stop() { _playing = false; }

        public void PlayOneShot(AudioClip clip) { }

        internal override void Live(bool live)
        {
            if (!live) Stop();
            else if (_playOnAwake) Play();
        }

        /// True from Play until the clip's length has passed (or until Stop when looping).
        public bool isPlaying
        {
            get
            {
                if (!_playing || _clip == null || !liveAndEnabled) return false;
                return _loop || Runtime.time < _start + _clip.length - 1e-6;
            }
        }
    }

    public class TextAsset : Object
    {
        byte[] _bytes;

        public TextAsset() { _bytes = new byte[0]; }
        public TextAsset(byte[] bytes) { _bytes = bytes ?? new byte[0]; }

        public byte[] bytes { get { return _bytes; } }
    }

    public class AssetBundle : Object
    {
        internal static readonly Dictionary<string, Object> mains = new Dictionary<string, Object>();
        Object _main;
        bool _owned;

        public static void Register(string name, Object mainAsset) { mains[name] = mainAsset; }

        internal AssetBundle(string url, byte[] bytes)
        {
            var file = url.Split('?')[0];
            file = file.Substring(file.LastIndexOf('/') + 1);
            name = file;
            if (!mains.TryGetValue(file, out _main))
            {
                _main = new TextAsset(bytes) { name = Path.GetFileNameWithoutExtension(file) };
                _owned = true;
            }
        }

        public Object mainAsset { get { return destroyed ? null : _main; } }

        /// Unload(true) also destroys the main asset made from the downloaded bytes.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && _owned) _main.destroyed = true;
            destroyed = true;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject g && !g.asset)
            {
                if (g.transform.parent != null) g.transform.parent = null;
                g.asset = true;
                Runtime.rootList.Remove(g);
                Runtime.Sync(g);
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o;
            if (assets.TryGetValue(path, out o) && o)
                return systemTypeInstance.IsInstanceOfType(o) ? o : null;
            if (systemTypeInstance != typeof(Texture) && systemTypeInstance != typeof(Texture2D) && systemTypeInstance != typeof(AudioClip)
                && systemTypeInstance != typeof(Material) && systemTypeInstance != typeof(TextAsset)) return null;
            var key = systemTypeInstance.Name + ":" + path;
            if (!placeholders.TryGetValue(key, out o))
            {
                o = systemTypeInstance == typeof(Texture) || systemTypeInstance == typeof(Texture2D) ? new Texture2D(8, 8)
                    : (Object)Activator.CreateInstance(systemTypeInstance);
                o.name = path.Substring(path.LastIndexOf('/') + 1);
                placeholders[key] = o;
            }
            return o;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
