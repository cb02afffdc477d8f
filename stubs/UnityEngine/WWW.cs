// Stand-in for the Unity engine (written from the game's calls): downloads.
// WWW reads file:// URLs (a ?query part is ignored) at once and http(s):// URLs with HttpClient in the
// background; isDone turns true when the answer (or the failure, in `error`) is in. A coroutine
// that yields a WWW resumes on the first frame after that.
// LoadFromCacheOrDownload keeps each downloaded (url, version) in the folder UnityCache under
// Application.temporaryCachePath; Caching.IsVersionCached looks there.
// textureNonReadable is a new Texture2D sized by LoadImage from the bytes; assetBundle is an
// AssetBundle whose main asset is the one registered for the URL's file name (AssetBundle.Register)
// or else a TextAsset of the bytes.
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly string _url;
        volatile bool _done;
        byte[] _bytes = new byte[0];
        string _error;
        string _cacheFile;
        AssetBundle _bundle;

        public WWW(string url) : this(url, null, null) { }

        WWW(string url, string cacheFile, byte[] cached)
        {
            _url = url;
            _cacheFile = cacheFile;
            if (cached != null) Finish(cached, null);
            else if (url.StartsWith("file://"))
            {
                var path = Uri.UnescapeDataString(url.Substring(7).Split('?')[0]);
                try { Finish(File.ReadAllBytes(path), null); }
                catch (Exception e) { Finish(null, "Couldn't open file " + path + ": " + e.Message); }
            }
            else if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                Task.Run(async () =>
                {
                    try
                    {
                        using (var r = await http.GetAsync(url))
                        {
                            var b = await r.Content.ReadAsByteArrayAsync();
                            Finish(b, r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase);
                        }
                    }
                    catch (Exception e) { Finish(null, e.Message); }
                });
            }
            else Finish(null, "<url> malformed");
        }

        void Finish(byte[] bytes, string error)
        {
            _bytes = bytes ?? new byte[0];
            _error = error;
            if (error == null && _cacheFile != null)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_cacheFile));
                    File.WriteAllBytes(_cacheFile, _bytes);
                }
                catch (IOException) { }
            }
            _done = true;
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            var file = Caching.FileOf(url, version);
            return File.Exists(file) ? new WWW(url, null, File.ReadAllBytes(file)) : new WWW(url, file, null);
        }

        public bool isDone { get { return _done; } }
        public float progress { get { return _done ? 1f : 0f; } }
        public string error { get { return _done ? _error : null; } }
        public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }

        public Texture2D textureNonReadable
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!_done || _error != null) return null;
                return _bundle ?? (_bundle = new AssetBundle(_url, _bytes));
            }
        }

        public void Dispose() { }
    }

    public static class Caching
    {
        internal static string FileOf(string url, int version)
        {
            var hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url)));
            return Path.Combine(Application.temporaryCachePath, "UnityCache", hash + "_" + version);
        }

        public static bool IsVersionCached(string url, int version) { return File.Exists(FileOf(url, version)); }
    }
}
