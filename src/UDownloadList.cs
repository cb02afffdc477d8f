/*
 * Holds the items of a downloadable list as a component on a list bundle's main GameObject. Items
 * are consumed in place: _downloadFails is both the failure count and the index of the current
 * item. Failed items stay before that index, and succeeded ones are removed and recorded in the
 * shared _history.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UDownloadList : MonoBehaviour {
	[Serializable]
    public class Item {
	    public string _path;
        public int _version;
        public Bundle _bundle;
        [NonSerialized]
        public string _cachePath;
        public Item(string path, int version, Bundle bundle) {
            _path = path;
            _version = version;
            _bundle = bundle;
        }
    }
	public const int       iOS       = 0;
	public const int       Android   = 1;
	public const string    ZipExtension = ".bytes";
	public const string    BundleExtension = ".unity3d";
    static public RuntimePlatform[] TargetPlatforms = new RuntimePlatform[] { RuntimePlatform.IPhonePlayer, RuntimePlatform.Android };
    static public string[] TargetNames = new string[] { "iOS", "Android" };
    /// <summary>
    /// Shared by all lists: maps each path to the last item removed as downloaded.
    /// </summary>
    static public Dictionary<string, Item> _history  = new Dictionary<string, Item>();
    static public int targetPlatform {
        // Index of the running platform in TargetPlatforms. An unknown platform gives -1, which is
        // clamped to 0, so it uses iOS.
        get { return Mathf.Min(Mathf.Max(Array.IndexOf(TargetPlatforms, Application.platform), 0), TargetPlatforms.Length - 1); }
    }
    static public string targetName {
        get { return TargetNames[targetPlatform]; }
    }
	public bool   _immediate;
	public List<Item> _items;
	[NonSerialized]
	public int    _downloadSucceeds;
	[NonSerialized]
	public int    _downloadFails;
	[NonSerialized]
	public WWW    _www;
	/// <summary>
	/// Null once every remaining item has failed.
	/// </summary>
	public Item item {
		get { return _downloadFails < _items.Count ? _items[_downloadFails] : null; }
	}
	/// <summary>
	/// With 5 items, 2 removed as succeeded and 1 failed, count is 3 + 2 = 5, remains is 3 - 1 = 2
	/// and downloads is 3.
	/// </summary>
	public int count {
		get { return _items.Count + _downloadSucceeds; }
	}
	public int remains {
		get { return _items.Count - _downloadFails; }
	}
	public int downloads {
		get { return _downloadSucceeds + _downloadFails; }
	}
    /// <summary>
    /// Needs item to be non-null; the removal shifts the next item into index _downloadFails.
    /// </summary>
    public void RemoveDownloaded() {
        var item = _items[_downloadFails];
        _history[item._path] = item;
        _items.RemoveAt(_downloadFails);
        _downloadSucceeds++;
    }
    public Item FindPath(string path) {
        return _items.Find((i) => { return i._path == path; });
    }
    public void AddPath(string path, int version, Bundle bundle) {
        _items.Add(new Item(path, version, bundle));
    }
	public enum Bundle {
        CompressedBundle,
        UncompressedBundle,
        ZippedBundle,
        ZippedRaw,
	}
};
