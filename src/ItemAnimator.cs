/*
 * Plays item effects at three button positions. Play runs one named effect once and hides it
 * afterwards. Glow and Pop go through _PlayOverlapped, which positions an effect over a column and
 * reuses the object, or clones it while an earlier run still plays. A coroutine hosted on
 * EZAnimator.instance then hides the original or destroys the clone when its animation stops.
 * _activeItems keeps per-column glow state: Glow(int, Cpp.Item) fills it, GetActiveItem reads it
 * and StopGlowing clears it. The component is a singleton reached through instance, and Awake
 * wires materials onto the effect slots.
 */
using UnityEngine;
using System.Collections;

/// 아이템 사용시 애니메이션 고려.
public class ItemAnimator : MonoBehaviour {
	/// <summary>
	/// Play indexes this array by (int)Cpp.Effect. Slot 2 is the pop and slot 3 the default glow.
	/// Awake touches slots 0 to 9 unless the array is empty, so a filled one needs ten entries.
	/// </summary>
	public GameObject[] _effects = new GameObject[0];
	public Material _glowMaterial;
	public Material _additiveMaterial;
	public Material _modulateMaterial;

	#region public	
	public enum GlowColor {
		blue,
		purple,
	}
	#endregion
	
	//left, center, right
	Vector3[] _buttons = new Vector3[] {
		new Vector3(52f, -46f),
		new Vector3(159f, -46f),
		new Vector3(264f, -46f),
	} ;
	
	/// <summary>
	/// One tracker per button column; each entry's _column equals its index, 0 to 2.
	/// </summary>
	Item[] _activeItems = new Item[] {
	   new Item(0),
	   new Item(1),
	 	new Item(2)
	} ;

	#region public
	private	static	ItemAnimator	_instance = null ;
	/// <summary>
	/// When no instance exists, the getter builds a bare GameObject. AddComponent runs Awake at
	/// once, and that Awake registers it through the empty-effects branch.
	/// </summary>
	public	static	ItemAnimator	instance {
		get {
			if (_instance == null) {
			    GameObject obj = new GameObject("ItemAnimator") ;
				_instance = obj.AddComponent<ItemAnimator>() ;
			}
			return _instance ;
		}
	}
	#endregion
	
	#region unity callbacks
	public void Awake()
	{
		// A later instance does not replace the first one. It only logs a warning and stays alive.
		if (_instance == null) {
			// The lazily created instance has no effects, so it only becomes the singleton.
			if (_effects.Length == 0) { _instance = this; return; }
			// material이랑 sheet에 따라서 수정해야함.
			_effects[2].renderer.sharedMaterial = _glowMaterial;
			// Slot 3, the default glow, is not reassigned here and keeps the material it already
			// has.
			_effects[0].renderer.sharedMaterial = _additiveMaterial;
			_effects[1].renderer.sharedMaterial = _additiveMaterial;
			_effects[6].renderer.sharedMaterial = _additiveMaterial;
			_effects[9].renderer.sharedMaterial = _additiveMaterial;
			_effects[7].renderer.sharedMaterial = _additiveMaterial;
			_effects[8].renderer.sharedMaterial = _additiveMaterial;
			
			_effects[4].renderer.sharedMaterial = _modulateMaterial;
			_effects[5].renderer.sharedMaterial = _modulateMaterial;
			
	        _instance = this;
	    }
	    else if (_instance != this)
			Debug.LogWarning("ItemAnimator is already exist.");
	}

	/// <summary>
	/// Hides every effect before first use. If a root object named Game exists, the animator moves
	/// under it.
	/// </summary>
	private void Start()
	{
		foreach (var an in _effects)
			an.active = false ;
		
		var game = GameObject.Find("/Game") ;
		if (game != null) {
			transform.parent = game.transform ;
		}
	}
	#endregion
	
	/// <summary>
	/// Clamps count to between 1 and the sprite's animation count, then plays animation count-1.
	/// For example, a count of 0 plays animation 0, and a count of 5 on a sprite with 3 animations
	/// plays animation 2.
	/// </summary>
	private void _Count(GameObject go, int count, int column) {
		_PlayOverlapped(column, go, (GameObject target) => {
			var sprite = target.GetComponent<PackedSprite>() ;
			count = Mathf.Max(1, count) ;
			count = Mathf.Min(sprite.animations.Length, count) ;
			
			sprite.PlayAnim(count-1) ;
			target.animation.wrapMode = WrapMode.ClampForever ;
			target.animation.Play();
		}) ;
	}
	
	/// <summary>
	/// An inactive go is used as is. An active go with ClampForever is stopped and replayed. Any
	/// other active go is cloned under this transform so the running copy can finish, and that
	/// includes one with no Animation component.
	/// </summary>
	private void _PlayOverlapped(int column, GameObject go, System.Action<GameObject> action) {
		GameObject target = go ;
		if (go.active) {
			// ClampForever 인 경우만 떄림.
			if (go.animation != null && go.animation.wrapMode == WrapMode.ClampForever)
				go.animation.Stop() ;
			else {
			// clampForever 가 아닌 경우 한 번 틀고, 새로 복제해서 연달아 떄림.
				target = Instantiate(go) as GameObject ;
				target.transform.parent = this.transform ;
			}

		}
		target.active = true ;
		// The column is clamped before it indexes _buttons, so -1 plays on the left button and 5
		// plays on the right.
		column = Mathf.Max(0, column) ;
		column = Mathf.Min(2, column) ;
		
		target.transform.localPosition = _buttons[column] ;
			
		action(target) ;
		
		// Looping or animation-less objects get no cleanup coroutine. They stay on until
		// StopGlowing, StopAllAnimations or OnEnable turns them off.
		if (target.animation == null || target.animation.wrapMode == WrapMode.Loop)
			return ;
		
		if (target == go) {
			// The coroutines run on EZAnimator.instance rather than this component, so
			// deactivating this object does not stop them.
			EZAnimator.instance.StartCoroutine(_HideOnFinish(target.animation)) ;
		} else {
			// 복제된 경우, 재생이 완료되면 제거 한다.
			EZAnimator.instance.StartCoroutine(_DestroyOnFinish(target.animation)) ;
		}
	}
	
	private	void OnDisable() {
		StopAllAnimations() ;
	}
	
	/// <summary>
	/// Instantiate names copies with "(Clone)", so the copies made by _PlayOverlapped are destroyed
	/// here. The original effects are stopped and deactivated instead. OnDisable calls this method.
	/// </summary>
	public	void	StopAllAnimations() {
		foreach (Transform t in this.transform) {
			if (!t)	continue ;
			var go = t.gameObject ;
			if (!go)	continue;
			
			if (go.name.Contains("(Clone)")) {
				Destroy(go) ;
			} else {
				if (go.animation) {
					go.animation.Stop() ;
				}
				go.SetActiveRecursively(false) ;
			}
		}
	}
	/// <summary>
	/// 아이템을 사용 할 수 없을때, 아이템을 누르면 실행하도록 구성.
	/// </summary>
    /// <param name="item">item.</param>
	public void Play(Cpp.Effect item) {		
		// The slot is found by the enum's integer value. If the object's name differs from the
		// enum name, the method logs an error and searches all slots by name, and it returns
		// silently when no slot matches. Unlike Glow and Pop, it neither clones nor repositions
		// the object.
		var go = _effects[(int)item];
		
		// 아이템이 추가될 떄 마다 순서를 조정해야한다.
		if (go.name != item.ToString()) {
			Debug.LogError("animation name mismatched " + item.ToString() + ", go : " + go.name) ;
			
			// go의 이름이 다르면 검색.
			string name = item.ToString() ;
			bool found = false ;
			foreach (var ao in _effects) {
				if (ao.name == name) {
					go = ao ;
					found = true ;
					break;
				}					
			}
			if (!found)
				return ;
		}
		
		var anim = go.animation ;
		if (anim == null)
			return;
		
		if (!go.active)
			go.active = true;
		
		if (anim.isPlaying) {
			anim.Stop();			
		}
		
		// Once restarts the clip from the beginning, so _HideOnFinish sees it stop and hides the
		// object.
		anim.wrapMode = WrapMode.Once;
		anim.Play();		
		
		EZAnimator.instance.StartCoroutine(_HideOnFinish(anim));
	}
	
	#region Coroutine
	/// <summary>
	/// Waits the clip length, or 0 seconds without a clip, and then polls each frame until playback
	/// ends. The Unity null check lets it exit quietly if the object was destroyed meanwhile.
	/// </summary>
	private IEnumerator _DestroyOnFinish(Animation animation) {
		
		float delay = 0;
		
		if (animation.clip != null) {
			delay = animation.clip.length;
		}

		yield return new WaitForSeconds(delay);
				
		while(animation && animation.isPlaying) {
			yield return null;	
		}
		
		if (animation == null)
			yield break;
		
		Destroy(animation.gameObject) ;
	}
	
	/// <summary>
	/// Polls every frame until the animation stops and then deactivates its GameObject. If the
	/// object is destroyed first, the method exits without touching it.
	/// </summary>
	private	IEnumerator	_HideOnFinish(Animation animation) {
		if (animation == null)
			yield break;
		
		while (animation && animation.isPlaying)
			yield return null;
		
		if (animation == null)
			yield break;
		
		animation.gameObject.active = false;
	}
	#endregion
	
	/// <summary>
	/// Only Lock and Blind glow purple; all other items glow blue.
	/// </summary>
	GlowColor GetColor(Cpp.Item item) {
		switch(item) {
		case Cpp.Item.Lock :
		case Cpp.Item.Blind :
			return GlowColor.purple ;
		}
		return GlowColor.blue ;
	}
 	
    // 사용시 영구적이냐...
	bool _IsPersistentGlow(Cpp.Item item)
	{
		// Only FastFever and LongFever are persistent, meaning a looping glow. The listed false
		// cases give the same result as the default.
		switch(item) {
		case Cpp.Item.HintPlus:
        case Cpp.Item.RefreshPlus:
        case Cpp.Item.Hyper:
        case Cpp.Item.Multiple2:
        case Cpp.Item.Multiple3:
        case Cpp.Item.Shield:
        case Cpp.Item.Lock:
        case Cpp.Item.Blind:	
			return false ; 
		case Cpp.Item.FastFever:
		case Cpp.Item.LongFever:
			return true ;
		}
		
		return false ;
	}
	
	/// <summary>
	/// 중첩 처리를 가진 아이템.
	/// </summary>
	public void Glow(int column, Cpp.Item item) {
		// Example: Glow(1, Lock) gives purple, _time 0 and no persistence, so the middle button
		// plays a one-shot purple glow and a purple pop, and the middle tracker becomes active for
		// Lock.
		var gc = GetColor(item) ;
		
		if (column < 0 || column >= _activeItems.Length) {
			Debug.LogError("column index is out of bounds. : " + column) ;
			return ;
		}
		
		var glow = _activeItems[column] ;
		glow._sort = item ;
		// Fever items get 1 and all others get 0, so GetActiveItem's _time <= 1 test passes for
		// every value assigned here.
		glow._time = GetItemCapacity(item) ;
		
		var persistent =_IsPersistentGlow(item) ;
		
		Glow(column, gc, persistent ) ;
		Pop(column, gc) ;
		
		// This is set even when the inner Glow returned early because a glow was still playing.
		_activeItems[column]._active = true ;
	}
	
	/// <summary>
	/// Returns the column of the first active tracker holding this item, or -1 if none. For
	/// example, after Glow(2, FastFever), GetActiveItem(FastFever) returns 2.
	/// </summary>
	public int GetActiveItem(Cpp.Item sort) {
		var glow = _GetActiveItem(sort) ;
		
		if (glow == null)
			return -1 ;
		
		if (glow._time <= 1) {
			return glow._column ;
		}
		return -1 ;
	}
	
	private	Item	_GetActiveItem(Cpp.Item item) {
		foreach (var glow in _activeItems) {
			if (glow._active && glow._sort == item) {
				return glow ;
			}
		}
		return null ;	
	}
	
	#region 구체화 된 꾸며주는 함수, 명시적으로 쓰지 않는다.
	// 실행되는 중에는 배제하고, 종료됐을때만 가능하게...
	/// <summary>
	/// 추천, 큐 버튼. 사용시 영구적임.(추천때문에)
	/// </summary>
	/// <param name='color'>
	/// Color.
	/// </param>
	/// <param name='persistent'>
	/// Persistent.
	/// </param>
	public void Glow(int column, GlowColor color, bool persistent) {
		// A column's first glow uses shared slot 3. Later calls reuse the object stored for that
		// column, which may be a clone, and do nothing while it is still active and playing.
		GameObject target = null;	

		if (column < 0 || _activeItems.Length <= column) {
			Debug.LogError("column index is out of bounds : " + column) ;
			return ;
		}

		if (_activeItems[column]._obj == null) {
			target = _effects[3] ;
		} else {
			target = _activeItems[column]._obj ;
			// This assumes the stored object has an Animation component.
			if (target.active && target.animation.isPlaying)
				return ;
		}
			
		_PlayOverlapped(column, target, (GameObject go) => {
			var sprite = go.GetComponent<PackedSprite>() ;
			if (sprite != null)
				sprite.PlayAnim(color.ToString()) ;
			
			// 추천버튼은 영구적인 글로우, 레벨2 상태를 기다려준다.
			if (persistent) {
				// Loop makes _PlayOverlapped skip the cleanup coroutine, so the glow lasts until
				// StopGlowing.
				go.animation.wrapMode = WrapMode.Loop;
			} else {
				go.animation.wrapMode = WrapMode.Once;
			}

			_activeItems[column]._obj = go;
			go.animation.Play();
		}) ;
	}
		
	public void Pop(int column, GlowColor color) {		
		Color c;
		
		// Every pop uses slot 2. Purple and blue get their own tints, and any other value falls
		// back to white.
		var go = _effects[2];		
		if (color == GlowColor.purple) {
			c = new Color(227f/255.0f, 70f/255.0f, 1, 1);
		} else if (color == GlowColor.blue) {
			c = new Color(70/255.0f, 147/255.0f, 1, 1) ;
		} else {
			c = new Color(1, 1, 1, 1) ;
		}
		
		// 무조건 출력시킨다 
		_PlayOverlapped(column, go, (GameObject target) => {
			var sprite = target.GetComponent<PackedSprite>();			
			var pop = sprite.GetAnim("pop");
			// These settings are reset before each play because the original and its clones share
			// the same setup. The sprite then hides the original or destroys a clone when the pop
			// ends.
			pop.loopCycles = 0;
			
			sprite.SetColor(c);
			if (go == target) {
				pop.onAnimEnd = UVAnimation.ANIM_END_ACTION.HIDE_SPRITE;
			} else {
				pop.onAnimEnd = UVAnimation.ANIM_END_ACTION.DESTROY;
			}
			
			sprite.PlayAnim(pop);
		});
	}	

	
	// 끌 떄는 예외가 거의 없다.
	public	void	StopGlowing(int column) {
		// Acts only when the column's object is active and still playing. It stops and hides the
		// object, then clears the tracker.
		if (column < 0 || column >= _activeItems.Length) {
			Debug.LogError("column index is out of bounds. : " + column) ;
			return ;
		}
		
		var go = _activeItems[column]._obj ;
		if (go == null || !go.active)
			return ;
		
		if (go.active && go.animation.isPlaying) {
			go.animation.Stop() ;
			go.active = false ;
		
			// 리스트 인덱스는 고려해야함.
			_activeItems[column].Clear() ;
		}
	}
	#endregion
	
	
	/// <summary>
	/// Fever items return 1 and all others 0; GetActiveItem compares this value against 1.
	/// </summary>
	int GetItemCapacity(Cpp.Item item) {
		switch (item) {
		case Cpp.Item.HintPlus:
        case Cpp.Item.RefreshPlus:
        case Cpp.Item.Hyper:
        case Cpp.Item.Multiple2:
        case Cpp.Item.Multiple3:
        case Cpp.Item.Shield:
        case Cpp.Item.Lock:
        case Cpp.Item.Blind:	
			return 0 ; 
		case Cpp.Item.FastFever:
		case Cpp.Item.LongFever:
			return 1 ;
		}
		return 0 ;
	}
	
	/// <summary>
	/// Deactivates every child, both effects and leftover clones, each time the animator is
	/// enabled.
	/// </summary>
	public	void	OnEnable() {
		foreach (Transform tr in this.transform) {
			tr.gameObject.SetActiveRecursively(false) ;
		}
	}
	
    /// <summary>
    /// Per-column glow record: the played object, the item, its capacity value, the column and
    /// whether it is in use.
    /// </summary>
    private class Item {
		public	GameObject _obj ;
		public	Cpp.Item _sort ;
		public	int _time ;
		public int _column ;
		public	bool	_active ;
		
		public Item(int col) {
			Clear();
			_column = col ;
			_active = false ;
		}
		
		/// <summary>
		/// Leaves _column and _active untouched, so a cleared tracker keeps its column and its
		/// active flag.
		/// </summary>
		public	void	Clear() {
			_sort = Cpp.Item.None;
			_time = 0 ;
			_obj = null ;
		}
	} ;	
}
