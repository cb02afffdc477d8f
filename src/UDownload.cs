/*
 * Runs one shared download queue that the caller advances by calling Iterate over and over, always
 * working on the head node. A node may first step an optional finder coroutine. It then downloads
 * through WWW, is cancelled if it stalls for 30 seconds, and runs its validator and then its
 * completer. QueueList queues a node whose completer, IterateList, opens a bundle holding a
 * UDownloadList and then keeps that node at the head, rewriting its URL for each item still to
 * fetch. _queue, _state and _www are shared by all of these, and Cancel resets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UDownload {
    /// <summary>
    /// One queued request. For list nodes, _url is rewritten for each item, _caches maps a cache
    /// directory to {version, size} parsed from its one file name, _path is the list URL's folder
    /// with a trailing slash, and _paused keeps the node at the head until IterateList asks the
    /// evaluator again.
    /// </summary>
    public class Node {
        public string _url;
        public Action<WWW> _completer;
        public Func<WWW, bool> _validator;
        public Func<string, IEnumerator> _finder;
        public IEnumerator _finding;
        public UDownloadList _list;
        public Dictionary<string, int[]> _caches;
        public string _path;
        public bool _paused;
        public int _retries;
        public WWW www {
            // Plain and immediate-list requests go straight to the network. Other list items use
            // Unity's versioned cache with the current item's version, so _list.item must be
            // non-null here.
            get { return _list == null || _list._immediate ? new WWW(_url) : WWW.LoadFromCacheOrDownload(_url, _list.item._version); }
        }
        public void Completer(WWW www) {
            if (_completer != null) { _completer(www); }
        }
        public bool Validator(WWW www) {
            return _validator != null ? _validator(www) : true;
        }
        /// <summary>
        /// Iterate steps _finding afterwards: yielding null waits, yielding true or ending starts
        /// the download, and yielding false fails the node.
        /// </summary>
        public bool Finder() {
            if (_finder != null) {
                _finding = _finder(_url);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Non-immediate lists trust Unity's cache for compressed and uncompressed bundles, while
        /// zipped items fall through to the file check. The file must be named size.version, match
        /// the item's version, and have a length from the recorded size up to just under ten times
        /// it: a recorded size of 1000 accepts lengths 1000 to 9999.
        /// </summary>
        public bool IsCached(UDownloadList.Item item) {
            if (!_list._immediate) {
                if (Caching.IsVersionCached(_url, item._version)) {
                    if (item._bundle == UDownloadList.Bundle.CompressedBundle || item._bundle == UDownloadList.Bundle.UncompressedBundle) {
                        return true;
                    }
                }
                else {
	                return false;
                }
            }
            if (_caches == null) { return false; }
            int[] pair = null;
            if (!_caches.TryGetValue(item._cachePath, out pair)) { return false; }
            var info = new System.IO.FileInfo(item._cachePath + '/' + pair[1] + '.' + pair[0]);
            // A file with the wrong version or size is deleted. With no file at all, the cache
            // directory, or a plain file at that path, is removed, so the item is extracted
            // afresh.
            if (info.Exists) {
                if (pair[0] == item._version) {
                    int size = (int)info.Length;
                    if (pair[1] <= size && pair[1] * 10 > size) { return true; }
                }
                info.Delete();
            }
            else if (System.IO.Directory.Exists(item._cachePath)) { System.IO.Directory.Delete(item._cachePath, true); }
            else if (System.IO.File.Exists(item._cachePath))    { System.IO.File.Delete(item._cachePath); }
            return false;
        }
    }
	public const string    HttpScheme     = "http://";
	public const string    HttpsScheme    = "https://";
	public const string    FileScheme     = "file://";
	public const string    TextureExtension = ".png";
    static    public WWW _www = null;
    /// <summary>
    /// The last progress value seen and the real time it changed, used to cancel a download that
    /// has started and then stalls.
    /// </summary>
    static float          _wwwProgress;
    static float          _wwwTime;
    static AssetBundle    _zippedBundle;
	static public List<Node> _queue = new List<Node>();
	static public State _state = State.Initial;
	static public bool justQueued {
        get { return _queue.Count == 1; }
    }
    static public string url {
        get { return _queue.Count > 0 ? _queue[0]._url : string.Empty; }
    }
	static public void Queue(string url, Action<WWW> completer) {
		// Defaults to ValidateError, so any WWW error fails the node.
		UDownload.Queue(url, completer, ValidateError, null);
	}
	static public void Queue(string url, Action<WWW> completer, Func<WWW, bool> validator) {
		UDownload.Queue(url, completer, validator, null);
	}
	static public void Queue(string url, Action<WWW> completer, Func<WWW, bool> validator, Func<string, IEnumerator> finder) {
        var node = new Node();
        node._url          = url;
        node._completer    = completer;
        node._validator    = validator;
        node._finder       = finder;
		_queue.Add(node);
	}
	static public void QueueList(string url, Action<WWW> completer) {
		UDownload.QueueList(url, completer, null, null);
	}
	static public void QueueList(string url, Action<WWW> completer, Action<string, object> loader) {
		UDownload.QueueList(url, completer, loader, null);
	}
	/// <summary>
	/// The node first downloads the list bundle. IterateList then calls loader once per item and
	/// calls completer once, with the list's WWW, after the last item or when the list fails.
	/// </summary>
	static public void QueueList(string url, Action<WWW> completer, Action<string, object> loader, Func<string, bool?> evaluator) {
		UDownload.Queue(url, (www) => { UDownload.IterateList(www, url, completer, loader, evaluator); } );
    }
	/// <summary>
	/// An unfinished request is handed back undisposed, and the caller then owns it. A finished one
	/// is disposed and null is returned. Completers of the dropped nodes are not called.
	/// </summary>
	static public WWW Cancel() {
		// A list being walked still holds its own bundle request.
		if (_queue.Count > 0 && _queue[0]._list != null && _queue[0]._list._www != null) {
			_queue[0]._list._www.Dispose();
			_queue[0]._list._www = null;
		}
		_queue.Clear();
		_state = State.Initial;
        if (_www != null) {
            if (!_www.isDone) {
                var www = _www;
                _www = null;
                return www;
            }
            else {
                _www.Dispose();
                _www = null;
            }
	    }
	    return null;
	}
	static public bool Iterate() {
		switch (_state) {
		case State.Initial:
			// Iterate returns false only when it reaches an empty queue.
			if (_queue.Count == 0) return false;
		    var node = _queue[0];
            if (node.Finder()) {
                _state = State.Finding;
                return Iterate();
            }

            _www = node.www;
            _wwwProgress = 0f;
            _wwwTime = Time.realtimeSinceStartup;
            _state = State.Downloading;
			break;
		case State.Finding:
			node = _queue[0];
			var yielded = node._finding.MoveNext();
			// A null yield means the finder is still working.
			if (yielded && node._finding.Current == null) return true;
			if (!yielded || ((bool)node._finding.Current)) {
                if (_www == null) {
                    _www = node.www;
                }
				_wwwProgress = 0f;
				_wwwTime = Time.realtimeSinceStartup;
				_state = State.Downloading;
			} else {
				// Current is non-null here, so this sets Failed. The completer receives _www,
				// which can still be null.
				_state = ((node._finding.Current == null) ? State.Cancelled : State.Failed);
                node.Completer(_www);
				// List nodes with items left stay at the head for their next item.
				if (node._list == null || node._list.item == null) {
					if (_queue.Count > 0) { _queue.RemoveAt(0); }
				}
				_state = State.Initial;
                return Iterate();
			}
			break;
		// A node paused after a failed item resumes like one paused after a download.
		case State.Failed:
		case State.Cancelled:
		case State.Downloading:
			node = _queue[0];
			// A download stuck at progress 0 never times out; only a stall after progress has
			// begun does.
			if (!_www.isDone) {
				if (_wwwProgress != _www.progress) {
					_wwwProgress = _www.progress;
					_wwwTime = Time.realtimeSinceStartup;
                    return true;
				}
				else if (_wwwProgress > 0f && Time.realtimeSinceStartup - _wwwTime > 30f) {
					// For example, progress stuck at 0.4 since time 100 is cancelled on the first
					// call after time 130.
					_state = State.Cancelled;
				}
				else {
					    return true;
				    }
			}
			else if (!node.Validator(_www)) {
                // An invalid response with no error counts as Failed; one with an error counts as
                // Cancelled.
                _state = (_www.error == null ? State.Failed : State.Cancelled);
            }
            node.Completer(_www);
            // A node with retries keeps its place and downloads again from Initial.
            if (node._retries > 0) {
                if (_www != null) {
                    _www.Dispose();
                    _www = null;
                }
            }
            else if (node._list == null) {
                if (_www != null) {
                    _www.Dispose();
                    _www = null;
                }
                if (_queue.Count > 0) { _queue.RemoveAt(0); }
            }
            else if (node._list.item == null) {
                _www = null;
                if (_queue.Count > 0) { _queue.RemoveAt(0); }
            }
            // A paused node keeps its state and its place. Each later call reruns this case and
            // the completer, which lets IterateList consult the evaluator again.
            if (!node._paused) {
                _www = null;
                _state = State.Initial;
                return Iterate();
            }
			break;
		}
		return true;
	}
	/// <summary>
	/// Used as a list node's completer. The first call, with no list yet, loads the list bundle;
	/// later calls pass the finished item to loader. Each call then skips ahead to the next item
	/// that needs downloading and points node._url at it.
	/// </summary>
	static void IterateList(WWW www, string url, Action<WWW> completer, Action<string, object> loader, Func<string, bool?> evaluator) {
		var node = _queue[0];
		var list = node._list;
        if (list == null) {
	        // A failed list download ends the list: completer gets the WWW, and Iterate removes
	        // the node.
	        if (_state == State.Failed || _state == State.Cancelled) {
		        if (completer != null) { completer(www); }
				return;
	        }
            var bundle = www.assetBundle;
		    if (bundle == null) {
                _state = State.Failed;
		        if (completer != null) { completer(www); }
		        return;
		    }
		    var main = bundle.mainAsset;
		    if (main is GameObject) {
		        list = ((GameObject)main).GetComponent<UDownloadList>();
                // Unloading with false frees the bundle but keeps the loaded component usable. Its
                // WWW stays in list._www until the list ends or Cancel runs.
                bundle.Unload(false);
			    list._www = www;
			    node._list = list;
				var folder = Application.temporaryCachePath;
				if (list._immediate) {
					// Each subdirectory of the temporary cache holding exactly one file, for
					// example 2048.3, maps to {3, 2048}.
					node._caches = new Dictionary<string, int[]>();
			        foreach (var path in ListCaches(folder)) {
				        int i = path.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
				        var pair = path.Substring(i + 1).Split('.');
				        if (pair.Length <= 1) { continue; }
				        int version, size;
				        if (int.TryParse(pair[1], out version) && int.TryParse(pair[0], out size)) {
					        node._caches[path.Substring(0, i)] = new int[2] { version, size };
				        }
			        }
				}
				node._path = url.Substring(0, url.LastIndexOf('/') + 1);
				foreach (var i in list._items) {
				    // Slashes are flattened, so a/b becomes a_b. Zipped items get a local cache
				    // path, while other items store a URL in _cachePath.
				    var name = i._path.Replace('/', '_');
					if (i._bundle == UDownloadList.Bundle.ZippedBundle || i._bundle == UDownloadList.Bundle.ZippedRaw) {
						i._cachePath = folder + System.IO.Path.DirectorySeparatorChar + name;
						if (i._bundle == UDownloadList.Bundle.ZippedBundle) { i._cachePath += UDownloadList.BundleExtension; }
					}
					else {
						i._cachePath = node._path + name + UDownloadList.BundleExtension;
					}
				}
		    } else {
                _state = State.Failed;
		        if (completer != null) { completer(www); }
		        bundle.Unload(true);
                return;
		    }
		}
		else if (!node._paused && (_state == State.Failed || _state == State.Cancelled)) {
            if (loader != null) {
                var i = list.item;
                loader(i != null ? i._path : string.Empty, www);
                // While retries remain the item stays current; otherwise raising _downloadFails
                // moves item past it.
                if (node._retries <= 0) { list._downloadFails++;  }
            }
            else {
			    list._downloadFails++;
		    }
            www.Dispose();
		}
		else if (!node._paused) {
			var i = list.item;
			switch (i._bundle) {
			case UDownloadList.Bundle.CompressedBundle:
			case UDownloadList.Bundle.UncompressedBundle:
                if (loader != null) { loader(i._path, www); }
                www.Dispose();
				list.RemoveDownloaded();
				break;
			case UDownloadList.Bundle.ZippedBundle:
			case UDownloadList.Bundle.ZippedRaw:
                // The saved state lets loader see Failed during its call, and Iterate's state is
                // then restored.
                var state = _state;
                if (_zippedBundle != null) { _zippedBundle.Unload(true); }
				_zippedBundle = www.assetBundle;
				if (_zippedBundle != null && _zippedBundle.mainAsset is TextAsset) {
					var asset = (TextAsset)_zippedBundle.mainAsset;
					if (asset != null) {
						var data = asset.bytes;
						_zippedBundle.Unload(true);
						_zippedBundle = null;
						var archive = new UZip.Archive(data);
						var entry = archive.ReadLocal();
						// A path still ending in an extension has no file name yet, so it becomes
						// a directory holding size.version, the layout that ListCaches and
						// IsCached read back.
						if (i._cachePath.EndsWith(UDownloadList.ZipExtension) || i._cachePath.EndsWith(UDownloadList.BundleExtension)) {
							System.IO.Directory.CreateDirectory(i._cachePath);
							i._cachePath += "/" + entry.Size + '.' + i._version;
						}
	                    using (var stream = new System.IO.FileStream(i._cachePath, System.IO.FileMode.Create)) {
							archive.ExtractLocal(entry, stream);
					    }
					} else {
                        _zippedBundle.Unload(true);
                        _zippedBundle = null;
                        _state = State.Failed;
                    }
				} else {
				    if (_zippedBundle != null) { _zippedBundle.Unload(true); _zippedBundle = null; }
				    _state = State.Failed;
				}
			    // loader receives the local file path even when the extraction failed.
			    if (loader != null) { loader(i._path, i._cachePath); }
                _state = state;
			    www.Dispose();
                if (node._retries <= 0) { list.RemoveDownloaded(); }
				break;
			}
		}
		node._paused = false;
		// The loop stops at the first item that needs a download, leaving node._url pointing at it
		// so that the next Initial state fetches it.
		while (true) {
			var i = list.item;
	        if (i == null) {
                // When no items remain, completer is called with the list bundle's WWW, which is
                // then disposed.
                if (completer != null) { completer(list._www); }
                if (list._www != null) {
                    list._www.Dispose();
                    list._www = null;
                }
				return;
	        }
            if (evaluator != null) {
                bool? eval = evaluator(i._path);
                // An undecided item pauses the node, and false skips the item as failed.
                if (!eval.HasValue) {
                    node._paused = true;
                    return;
                }
                else if (!eval.Value) {
                    list._downloadFails++;
                    continue;
                }
            }
	        if (i._bundle == UDownloadList.Bundle.ZippedBundle || i._bundle == UDownloadList.Bundle.ZippedRaw) {
				// The zipped file is fetched from the list folder as its name plus .bytes plus
				// .unity3d.
				node._url = node._path + System.IO.Path.GetFileName(i._cachePath) + UDownloadList.ZipExtension + UDownloadList.BundleExtension;
				if (node.IsCached(i)) {
					var pair = node._caches[i._cachePath];
					i._cachePath += "/" + pair[1] + '.' + pair[0];
                    if (loader != null) { loader(i._path, i._cachePath); }
                    list.RemoveDownloaded();
				    continue;
				}
			}
			else {
				node._url = i._cachePath;
                if (loader == null && node.IsCached(i)) { list.RemoveDownloaded(); continue; }
			}
			break;
		}
	}
	/// <summary>
	/// Only subdirectories with exactly one file count, and that file's path is returned.
	/// </summary>
	static List<string> ListCaches(string path) {
		var result = new List<string>();
		foreach (var i in System.IO.Directory.GetDirectories(path, "*")) {
			var files = System.IO.Directory.GetFiles(i, "*.*");
			if (files.Length == 1) { result.Add(files[0]); }
		}
		return result;
	}
    public static bool ValidateError(WWW www) {
        return www.error == null;
    }
    public enum State {
        Initial,
        Finding,
        Downloading,
        Failed,
        Cancelled,
    }
}
