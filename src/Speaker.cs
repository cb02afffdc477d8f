/*
 * Plays game audio through one persistent object with two AudioSources, one for music and one for
 * effects. A static table maps each SoundTags value to a resource path. The Start coroutine loads
 * one clip per frame from that table into a cache, and GetClip loads any missing clip on demand.
 * Play collects effect requests during a frame, and LateUpdate plays them as one-shots. PlayLoop,
 * IsLooping, isPlaying and StopLoop work on the clip assigned to the effect source.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Speaker : MonoBehaviour
{
	bool _started = false;
	
	public bool started {get{return _started;}}

	private AudioSource _music;
	private AudioSource _effect;
	
	private static Speaker _instance;
	
	private bool _mute;
	
	/// <summary>
	/// Loaded clips by tag. Several tags may share one clip when their paths end in the same name.
	/// </summary>
	private SortedList<SoundTags, AudioClip> _clips = new SortedList<SoundTags, AudioClip>();
	
	/// <summary>
	/// Tag-to-path table that doubles as a to-load list: LoadClip removes each entry it reads, and
	/// TagClips refills it.
	/// </summary>
	private static SortedList<SoundTags, string> _tags;
	
	/// <summary>
	/// Effects requested this frame. Because it is a set, several requests for one tag in the same
	/// frame play it once.
	/// </summary>
	private HashSet<SoundTags> _reservations = new HashSet<SoundTags>();
	/// <summary>
	/// Used for HyperExp1 only: the time until which new requests for it are ignored.
	/// </summary>
	private SortedList<SoundTags, float> _barrier = new SortedList<SoundTags, float>();
	
	private static float _musicVolume = 0.5f;
	
	private static float _effectVolume = 0.5f;
	
	/// <summary>
	/// The static volumes keep their value even before the instance exists and apply it to the
	/// source once it does. The instance properties EffectVolume and MusicVolume change only the
	/// source.
	/// </summary>
	public static float musicVolume
	{ 
		get
		{
			return _musicVolume;
		}
		set
		{
			_musicVolume = value;
			if(_instance == null) return;
			_instance._music.volume = value;
		}
	}
	
	public static float effectVolume
	{
		set
		{
			_effectVolume = value;
			
			if(_instance == null) return;
			_instance._effect.volume = value;
		}
	}
	
	public bool Mute
	{
		get{ return _mute; }
		set
		{
			Logger.LogWarning("mute = " + value);
			_mute = value;
			_effect.mute = value;
			_music.mute = value;
		}
	}
	
	/// <summary>
	/// Creates a Speaker object on first use. AddComponent runs Awake at once, which builds the
	/// table and the sources and registers the instance.
	/// </summary>
	public static Speaker instance
	{
		get
		{ 
			if(_instance == null)
			{
				GameObject obj = new GameObject("Speaker");
				_instance = obj.AddComponent<Speaker>();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Only the first Speaker initialises; a later one destroys its own object, so one instance and
	/// one pair of sources remain. The sources start enabled only if this component is.
	/// </summary>
	public void Awake()
	{
		if(_instance == null)
		{
			TagClips();
			_music = gameObject.AddComponent<AudioSource>();
			_effect = gameObject.AddComponent<AudioSource>();
			_music.enabled = _effect.enabled = enabled;
			
			_instance = this;
		}
		else if(_instance != this)
		{
			Destroy(gameObject);
			Logger.LogWarning("speaker object already exist.");
			return;
			
		}
		else
		{
			Logger.Log("already asigned same object instance.");
			return;
		}
	}
	
	private static void TagClips() //enum 참조를 복사하면서 리소스 파일위치까지 추가한 사본
	{
		if(_tags == null)
		{
			_tags = new SortedList<SoundTags, string>();
		}
		else
		{
			_tags.Clear();
		}
		_tags.Add(SoundTags.Combo1, "Compressed/Pang_fx_combo1");
		_tags.Add(SoundTags.Combo2, "Compressed/Pang_fx_combo2");
		_tags.Add(SoundTags.Combo3, "Compressed/Pang_fx_combo3");
		_tags.Add(SoundTags.Combo4, "Compressed/Pang_fx_combo4");
		_tags.Add(SoundTags.Combo5, "Compressed/Pang_fx_combo5");
		_tags.Add(SoundTags.Combo6, "Compressed/Pang_fx_combo6");
		_tags.Add(SoundTags.Combo7, "Compressed/Pang_fx_combo7");
		_tags.Add(SoundTags.Combo8, "Compressed/Pang_fx_combo8");
		_tags.Add(SoundTags.Combo9, "Compressed/Pang_fx_combo9");
		_tags.Add(SoundTags.Combo10, "Compressed/Pang_fx_combo10");
		_tags.Add(SoundTags.Alarm, "Compressed/Pang_fx_caution");
		_tags.Add(SoundTags.Select, "Compressed/Pang_fx_blocktouch");
		_tags.Add(SoundTags.Move, "Compressed/Pang_fx_blockreturn");
		_tags.Add(SoundTags.Hyper, "Compressed/Pang_fx_specialblock");
		_tags.Add(SoundTags.Music, "Compressed/Stream/Pang_bgm_play");
		_tags.Add(SoundTags.Button, "Compressed/Pang_fx_btn");
		_tags.Add(SoundTags.HyperExp3, "Compressed/Pang_fx_sameblock");
		_tags.Add(SoundTags.HyperExp1, "Compressed/Pang_fx_8block");
		_tags.Add(SoundTags.HyperExp2, "Compressed/Pang_fx_crossblock");
		_tags.Add(SoundTags.LobbyMusic, "Compressed/Stream/Pang_bgm_lobby");
		_tags.Add(SoundTags.Ready, "Compressed/Pang_fx_ready");
		_tags.Add(SoundTags.Start, "Compressed/Pang_fx_go");
		_tags.Add(SoundTags.Hint, "Compressed/Pang_fx_hint");
		_tags.Add(SoundTags.PlayButton, "Compressed/Pang_fx_play");
		_tags.Add(SoundTags.PlayButton2, "Compressed/Pang_fx_play2");
		_tags.Add(SoundTags.CounterBuzz, "Compressed/Pang_fx_score");
 		_tags.Add(SoundTags.NewHeart, "Compressed/Pang_fx_heart");
	 	_tags.Add(SoundTags.NewRuby, "Compressed/Pang_fx_ruby");
	 	_tags.Add(SoundTags.ItemMinus, "Compressed/Pang_fx_itemminus");
 		_tags.Add(SoundTags.Guide, "Compressed/Pang_fx_guide");
 		_tags.Add(SoundTags.Popup, "Compressed/Pang_fx_popup");
		_tags.Add(SoundTags.Close, "Compressed/Pang_fx_btnClose");
		_tags.Add(SoundTags.Fever, "Compressed/Pang_fx_fever");
		_tags.Add(SoundTags.Levelup, "Compressed/pang_fx_levelup");
	 	_tags.Add(SoundTags.Best, "Compressed/pang_fx_best");
 		_tags.Add(SoundTags.Result, "Compressed/pang_fx_result");
 		_tags.Add(SoundTags.Timeup, "Compressed/Pang_fx_timeup");
	 	_tags.Add(SoundTags.Buy, "Compressed/Pang_fx_buy");
	 	_tags.Add(SoundTags.LastBonus, "Compressed/Pang_fx_lastbonus");
		_tags.Add(SoundTags.RareItemOpen, "Compressed/Pang_fx_specialitem");
	 	_tags.Add(SoundTags.TimeAdded, "Compressed/Pang_fx_timeadd");
	 	_tags.Add(SoundTags.Refresh, "Compressed/Mo_pangpang_FX_levelup_refresh");
	 	_tags.Add(SoundTags.FallRainbowBall, "Compressed/Pang_fx_blockfall");
	 	_tags.Add(SoundTags.HitRainbowBall, "Compressed/Pang_fx_block");
	 	_tags.Add(SoundTags.Blinded, "Compressed/Mo_pangpang_FX_distblock eff masking_start");
	 	_tags.Add(SoundTags.Sighted, "Compressed/Pang_fx_rareitem");
	 	_tags.Add(SoundTags.Locked, "Compressed/Mo_pangpang_FX_distblock eff lock");
	 	_tags.Add(SoundTags.DailyBonusOpen, "Compressed/Pang_fx_dailybonus");
	 	_tags.Add(SoundTags.SpinButton, "Compressed/Pang_fx_spinbtn");
	 	_tags.Add(SoundTags.Spinning, "Compressed/Pang_fx_spin");
	 	_tags.Add(SoundTags.SpinStop, "Compressed/Pang_fx_spinstop");
	 	_tags.Add(SoundTags.NormalSpin, "Compressed/Pang_fx_normwin");
	 	_tags.Add(SoundTags.Mission, "Compressed/Pang_fx_missionblock");
	}
	
	/// <summary>
	/// Takes the tag's path out of the table and caches its clip. It returns false when the path is
	/// missing or the resource fails to load. The path's last segment is compared with the names of
	/// cached clips, so "Compressed/Pang_fx_combo1" reuses a clip named "Pang_fx_combo1" instead of
	/// loading it again.
	/// </summary>
	private bool LoadClip(SoundTags tag)
	{
		string filename;
		// The entry is removed before loading, so a failed load is not retried until TagClips
		// refills the table.
		if (_tags.TryGetValue(tag, out filename))
		{
			//성공
			_tags.Remove(tag);
		}
		else //실패
		{
			Logger.LogError("unable to find filename : " + tag);
			return false;
		}
	
		//파일위치 및 파일명을 분리하여 확장자 제거
		if(filename != null)
		{
			int lastSlash = filename.LastIndexOf('/');
			string clipName = filename.Substring(lastSlash+1);
			
			foreach(AudioClip cached in _clips.Values)
			{
				if(cached != null && cached.name == clipName)
	 			{
					// Returning right after the set keeps the enumeration of _clips from continuing
					// over a modified list. The tag may already be there when the map was rebuilt.
					_clips[tag] = cached; //같은 리스소가 있으면 추가만 하고 로딩은 생략
					Logger.Log("already loaded AudioClip : " + filename);
					return true;
	 			}
			}
		}
		else
		{
			Logger.LogError("tag (" + tag + ") does not have a filename.");
		}
		
		AudioClip clip;
		if(_clips.TryGetValue(tag, out clip)) //이미 추가되어 있으면 로딩 생략
 		{
			Logger.Log("already loaded AudioClip : " + tag.ToString());
			return true;
 		}
		
		clip = Resources.Load("Audio/"+filename, typeof(AudioClip)) as AudioClip;
		
		if(clip == null) //로딩에 실패했으면...
		{
 			Logger.LogError("unable to find audio clip  : " + filename);
 			return false;
 		}
		
		try
		{
			_clips.Add(tag, clip);
		}
		catch(System.ArgumentException)
		{
			//실패해도 진행하는데 문제는 없음
			Logger.LogError(tag + " is already exist. : " + clip.name);
		}
		return true;
	}
	
	/// <summary>
	/// Each pass loads the lowest remaining tag and then waits a frame. The loop ends because every
	/// pass removes that tag whether the load succeeds or not. Music settings and saved volumes,
	/// defaulting to 0.5, are applied only after every clip is tried, and started becomes true
	/// last.
	/// </summary>
	IEnumerator Start()
	{
		while (_tags.Count > 0)
		{
			SoundTags tag = _tags.Keys[0];
			LoadClip(tag);
			yield return null;
		}
		
		_music.clip = GetClip(SoundTags.LobbyMusic);
		_music.loop = true;
		_music.playOnAwake = false;
		
		_musicVolume = PlayerPrefs.GetFloat("musicVolume", 0.5f);
		_music.volume = _musicVolume;
		
		_effect.loop = true;
		_effect.playOnAwake = false;
		
		_effectVolume = PlayerPrefs.GetFloat("effectVolume", 0.5f);
		_effect.volume = _effectVolume;
		_started = true;
	}
	
	/// <summary>
	/// Looks in the cache first, then calls LoadClip. If that fails because the tag was already
	/// taken out of the table, TagClips refills every entry and the load is tried once more; the
	/// lambda writes the captured clip on both tries.
	/// </summary>
	private AudioClip GetClip(SoundTags tag)
	{
		AudioClip clip;
		if (_clips.TryGetValue(tag, out clip)) 
		{
			return clip;
		}
		
		System.Func<bool> tryLoad = () =>
		{
			if(LoadClip(tag))
			{
				return _clips.TryGetValue(tag, out clip);
			}
			else
			{
				return false;
			}
		};
		if(tryLoad())
		{
			return clip;
		}
		
		// Refilling the table while Start is still looping makes it walk the whole table again,
		// with clips already cached reused by name.
		TagClips();
		//SoundTags랑 파일위치를 강제 복사했기 때문에 무조건 성공할 거여야함
		return tryLoad() ? clip : null;
	}
	
	public float EffectVolume
	{
		get{ return _effect.volume; }
		set{ _effect.volume = value; }
	}
	
	public float MusicVolume
	{
		get{ return _music.volume; }
		set{ _music.volume = value; }
	}
	
	public void PlayMusic(SoundTags tag)
	{
		if(enabled == false)
		{
			return;
		}
		
		if (_music.isPlaying) 
		{
			_music.Stop();
		}
		_music.clip = GetClip(tag);
		_music.Play();
	}
	
	public void StopMusic() { _music.Stop();}
	
	public void Stop()
	{
		_effect.Stop();
		_music.Stop();
	}
	
	/// <summary>
	/// Only queues the tag, which LateUpdate then plays. A HyperExp1 request is dropped while
	/// Time.time is still before its barrier.
	/// </summary>
	public void Play(SoundTags tag)
	{
		if( tag == SoundTags.HyperExp1 )
		{
			float barrierTime = 0 ;
			// A missing entry leaves the barrier time at 0, so the first request always passes.
			_barrier.TryGetValue(tag, out barrierTime) ;
			if( Time.time < barrierTime ) return ;
		}
		
		_reservations.Add(tag);
	}
		
	/// <summary>
	/// Plays each queued tag as a one-shot on the effect source, so the sounds overlap with any
	/// loop. For HyperExp1 the barrier becomes now plus the clip length: a 0.8 s clip played at 10
	/// s blocks requests until 10.8 s. Tags without a clip are logged and skipped.
	/// </summary>
	public void LateUpdate()
	{
		foreach(SoundTags sound in _reservations)
		{
			AudioClip next = GetClip(sound) ;
			
			if( sound == SoundTags.HyperExp1 && next != null )
			{
				_barrier[sound] = Time.time + next.length ; 
			}
			
			if(next == null)
			{
				Logger.LogError("unable to find audio clip : " + sound.ToString());
				continue;
			}			
			_effect.PlayOneShot(next);
		}
		_reservations.Clear();
	}
	
	/// <summary>
	/// PlayOneShot does not change the source's clip, so only a clip started by PlayLoop can match.
	/// </summary>
	public bool IsLooping(SoundTags tag)
	{
		AudioClip next = GetClip(tag) ;
		
		return ( _effect.isPlaying && _effect.clip == next ) ;
	}
	
	/// <summary>
	/// Starts the tag's clip looping on the effect source. If that clip is already playing it
	/// returns at once; any other clip is stopped first. A disabled Speaker ignores the call.
	/// </summary>
	public void PlayLoop(SoundTags tag)
	{
		if(enabled == false)
		{
			return;
		}
		
		AudioClip next = GetClip(tag) ;
		
		if (_effect.isPlaying)
		{
			if ( _effect.clip != next )
			{
				// A one-shot may be sounding while no loop clip was ever set.
				Logger.LogWarning("forced to stop playing audio clip : " + (_effect.clip ? _effect.clip.name : string.Empty));
				_effect.Stop();
			}
			else	//다른 오디오 클립을 연주중이지 않으면 리턴
			{
				return;
			}
		}
		_effect.clip = next;
		_effect.loop = true;
		_effect.Play();
	}
	
	/// <summary>
	/// 지정한 효과음 클립을 재생중인지 확인합니다.
	/// </summary>
	/// <returns>지정한 클립을 재생하는 중이면 참을 반환합니다. 그렇지 않으면 거짓을 반환합니다.</returns>
	public bool isPlaying (SoundTags tag)
	{
		if( _effect.isPlaying == false ) return false ; 
		
		AudioClip next = GetClip( tag ) ;
		
		return ( _effect.clip == next ) ;
	}
	
	/// <summary>
	/// With the default MAX, any playing effect is stopped. With a tag, the source stops only if
	/// its assigned clip is that tag's clip. Returns false when nothing is playing or the clip
	/// differs.
	/// </summary>
	public bool StopLoop(SoundTags tag = SoundTags.MAX)
	{
		if(! _effect.isPlaying) 
		{
			return false;
		}
		
		if(tag == SoundTags.MAX)
		{
			_effect.Stop();
			return true;
		}
	
		{
			AudioClip next = GetClip(tag);
			if ( _effect.clip != next )
			{
				Logger.LogWarning("playing different audio clip. : " + _effect.clip.name);
				return false;
			}
			else
			{
				_effect.Stop();
			}
		}
		return true;
	}
	
	/// <summary>
	/// Removes both AudioSources added in Awake.
	/// </summary>
	private void OnDestroy()
	{
		Destroy(_effect);
		
		Destroy(_music);
	}
}
