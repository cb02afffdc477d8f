/*
 * Loads user portrait textures onto sprites, reading a per-user file in the temporary cache folder
 * when one exists and otherwise fetching the URL and caching its bytes. Download drops cached
 * files whose revision no longer matches the Versioning table, records the request in a URL-keyed
 * queue, and starts one coroutine that drains the queue an entry at a time. The _latch flag,
 * shared by both, keeps a second draining coroutine from starting. Versioning is written out once,
 * after the queue empties, when a fetched image has set the save flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;


public class PortraitLoader : CaramelBehaviour
{
	public Texture2D _emptyTexture;

	private static PortraitLoader _instance = null;
	/// <summary>
	/// Creates a GameObject carrying the component on first access, so callers need no scene
	/// object. Start and OnDestroy keep this static in step with copies placed in the scene.
	/// </summary>
	public static PortraitLoader instance
	{
		get
		{
			if(null == _instance)
			{
				GameObject obj = new GameObject("PortraitLoader");
				_instance = obj.AddComponent<PortraitLoader>();
			}
			return _instance;
		}
	}

	public void OnDestroy()
	{
		if(PortraitLoader._instance == this)		// 이 인스턴스가 실제로 이용되는 인스턴스라면
		{
			PortraitLoader._instance = null;	// 아예 제외시킨다.
		}
	}
	
	public void Start()
	{
		// A scene copy whose Start runs after the getter has already created an instance only logs
		// a warning and stays unregistered.
		if(null == PortraitLoader._instance)
		{
			PortraitLoader._instance = this;
		}
		else if(PortraitLoader._instance != this)
		{
			Logger.LogWarning("Portrait instance is already exist.");
		}
	}

	public struct PhotoInfo
	{
		public SimpleSprite _sprite;
		public long _userNo;
		public string _revision;
	}

	public GameObject _itemBlind;
	public GameObject _itemLock;

	/// <summary>
	/// True while the draining coroutine runs; Download checks it so that requests made during a
	/// fetch join the running loop.
	/// </summary>
	private bool _latch = false;

	public void Download(SimpleSprite sprite, string url, long userNo)
	{
		int pos1 = url.IndexOf("?r=");
		int pos2 = url.IndexOf("&size");

		PhotoInfo info = new PhotoInfo();
		info._sprite = sprite;
		info._userNo = userNo;
		try
		{
			// The revision is a substring cut between the "?r=" and "&size" markers, or "0" when
			// either marker is missing; it is only compared for equality with the stored revision.
			info._revision = (pos1 != -1 && pos2 != -1) ? url.Substring(pos1 + 2, pos2 - pos1) : "0";

			// The cache file is named by user number alone, so a newer revision overwrites the
			// same path.
			string localPath = Application.temporaryCachePath + "/" + userNo.ToString();
			if(File.Exists(localPath))						// 파일이 있다면.
			{
				Versioning.Picture picture = null;
				if(Versioning.dictionary.TryGetValue(userNo, out picture))		// 버전코드에 파일이 등록되어 있고.
				{					
					if(picture.revision != info._revision)	// 버전이 다르다면
					{
						Versioning.dictionary.Remove(userNo);
						File.Delete(picture.filename);
					}
				}
				else											// 버전코드에 파일이 등록되지 않았다면.
				{
					File.Delete(localPath);					// 원본은 손상되었다고 판단. 임시파일 삭제.
				}
			}
			else											// 파일이 없다면.
			{
				Versioning.dictionary.Remove(userNo);		// 버전코드에도 일단 삭제.
			}

			// Queuing the same URL again replaces its earlier entry instead of adding a second
			// one.
			_pendingTasks[url] = info;
		}
		catch(System.Exception exception)
		{
			Logger.LogWarning(exception.Message);
			Logger.LogError(exception.StackTrace);
		}

		if(false == _latch)						// 대기중인 작업이 이미 존재하느넥.
			StartCoroutine(_Download());
	}

	public bool CancelDownload(string url, long userNo)
	{
		try
		{
			// Only the URL identifies the entry; once the coroutine has taken an entry, removal
			// returns false.
			return _pendingTasks.Remove(url);
		}
		catch(System.Exception exception)
		{
			Logger.LogWarning(exception.Message);
			Logger.LogError(exception.StackTrace);
		}
		return false;
	}

	/// <summary>
	/// Entries stay sorted by URL, so the coroutine serves requests in key order, not in arrival
	/// order.
	/// </summary>
	private SortedList<string, PhotoInfo> _pendingTasks = new SortedList<string, PhotoInfo>();

	private IEnumerator _Download()
	{
		if(_latch)										// 미러링.
			yield break;
		_latch = true;

		bool bSave = false;
		while(0 < _pendingTasks.Count)
		{
			PhotoInfo info = _pendingTasks.Values[0];
			string url = _pendingTasks.Keys[0];
			_pendingTasks.Remove(url);					// 처리 완료.
			
			// Unity's bool conversion is false for destroyed objects, so requests for destroyed or
			// inactive sprites are dropped.
			if(false == info._sprite || false == info._sprite.gameObject.active)
				continue;
			
			string localPath = Application.temporaryCachePath + "/" + info._userNo.ToString();
			try
			{
				// A cache hit never touches the network; a file that fails to decode is deleted,
				// and that request is not retried in this pass.
				if(File.Exists(localPath))
				{
					byte[] bytes = File.ReadAllBytes(localPath);
					Texture2D tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
					if(tex.LoadImage(bytes))
					{
						info._sprite.renderer.material.mainTexture = tex;
					}
					else								// 이 파일은 손상됨. 임시파일을 제거하고. 다음에 다시 시도
					{
						Texture2D.Destroy(tex);
						File.Delete(localPath);
					}
					continue;
				}
			}
			catch(System.Exception exception)			// 만약 여기서 예외가 발생했다면 다음 시도하자 -_-;
			{
				Logger.LogWarning(exception.Message);
				Logger.LogError(exception.StackTrace);
				continue;
			}

			WWW www = new WWW(url);
			yield return www;
					
			// The sprite is checked again because it may have been destroyed or hidden during the
			// fetch.
			if(false == info._sprite || false == info._sprite.gameObject.active)
			{
				www.Dispose();
				continue;
			}
			
			if(null == www.error || string.Empty == www.error)
			{
				if(1.0f == www.progress)
				{
					try
					{
						Texture2D tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
						if(tex.LoadImage(www.bytes))
						{
							// An 8 by 8 decode result is treated as unusable, so it is neither
							// shown nor cached.
							if(8 == tex.width && 8 == tex.height)
							{
								Texture2D.Destroy(tex);
								www.Dispose();
								continue;
							}
							info._sprite.renderer.material.mainTexture = tex;
							bSave = true;
							Versioning.Picture pic = null;
							if(Versioning.dictionary.TryGetValue(info._userNo, out pic))
							{
								pic.revision = info._revision;
							}
							else
							{
								pic = new Versioning.Picture();
								pic.number   = info._userNo;
								pic.revision = info._revision;
								pic.filename = localPath;
								Versioning.AddPicture(pic);
							}
							// The bytes are written after the Versioning entry is updated, so the
							// entry and the file carry the same revision.
							File.WriteAllBytes(localPath, www.bytes);
						}
						else							// 이미지 파일이 아니다(손상된건가?)
						{
							Texture2D.Destroy(tex);
						}
					}
					catch(System.Exception exception)			// 만약 여기서 예외가 발생했다면 다음 시도하자 -_-;
					{
						Logger.LogWarning(exception.Message);
						Logger.LogError(exception.StackTrace);
						bSave = false;					// 이미지가 잘못된거라서 저장할 필요가 없다.
						Versioning.Flush();
					}
				}
			}
			www.Dispose();			
		}
		if(bSave)
		{
			Logger.Log("Versioning.Save");
			Versioning.Save();
		}
		// Released only after the queue is empty.
		_latch = false;
	}

	// WWW.texture : 이미지 자체가 로드되면 텍스쳐사이즈가 정해진 텍스쳐에 얹어짐. 읽기,쓰기 불가.
	// WWW.textureNonReadable : 읽기는 가능하고, 쓰기는 불가능한 우리에겐 쓸수없는 엄청 최적화 된 메모리 레벨에서의 이미지.
	private IEnumerator _Download(string url, System.Action<Texture2D> completed)
	{	
		WWW asset = new WWW(url);
		yield return asset;
		
		Texture2D texture = null;
		if(null == asset.error)
		{
			texture = asset.textureNonReadable;
			completed(texture);
		}
		else
		{
			Logger.LogWarning("unable to find texture from the url : " + url);
		}
		asset.Dispose();
	}
}
