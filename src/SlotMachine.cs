/*
 * Runs the daily bonus slot machine. Three columns of pooled items scroll from top to bottom, then
 * each column lands one item on the category chosen for the result. A spin is started by the
 * button, either locally with a random result or through a request to the lobby server. SpinSlots
 * then sets result, which fixes _slotAlignment, and starts each column. Each column keeps idle
 * items in itself and moving items in busyList; spinning is true while any busyList is non-empty,
 * and it gates the button, closing and the final effects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CaramelNET;

public class SlotMachine : CaramelBehaviour {
	/// <summary>
	/// Idle items wait in the list in order while animating items sit in busyList; Wind moves busy
	/// items back to the end, skipping any already present, and empties busyList.
	/// </summary>
	[Serializable]
	public class Column : LinkedList<GatchaItem> {
		public LinkedList<GatchaItem> busyList = new LinkedList<GatchaItem>();
		
		public void Wind() {
			foreach(var item in busyList) {
				if(Find(item) == null) {
					AddLast(item);
				}
			}
			busyList.Clear();
		}
	}
	
	/// <summary>
	/// Both the number of columns and the items per column; it also caps how many categories the
	/// result setter draws.
	/// </summary>
	private const int capacity = 3;
	/// <summary>
	/// Seconds the spin button stays locked waiting for a response before the timed reset may
	/// re-enable it.
	/// </summary>
	private const float WAIT_FOR_RESPONSE = 5f;
	public Transform _slot;
	public GatchaItem _gatchaItem;
	public PackedSprite[] _fragments;
	public UIButton _spinButton;
	public PackedSprite _glowLight;
	public PackedSprite _topStars;
	public PackedSprite _freeSpinLabel;
	public PackedSprite _rubySpinLabel;
	public Transform _halo;
	public SimpleSprite[] _haloBeams;
	public SimpleSprite[] _lightballs;
	public Material _blurMaterial;
	
	public GlobalText _footText;
	public DailyBonusResult _resultPopup;
	public GachaInfoPopup _gachaInfoPopup;
	/// <summary>
	/// Top start of each column's scroll pass; _destPositions is the bottom end and
	/// _settlePositions the middle, where the final item lands.
	/// </summary>
	public Vector3[] _positions = new Vector3[] { 
		new Vector3(-142, 195, -2),
		new Vector3(0, 195, -2),
		new Vector3(142, 195, -2)
	};
	private Vector3[] _destPositions = new Vector3[] { 
		new Vector3(-142, -195, -2),
		new Vector3(0, -195, -2),
		new Vector3(142, -195, -2)
	};
	private Vector3[] _settlePositions = new Vector3[] { 
		new Vector3(-142, 0, -2),
		new Vector3(0, 0, -2),
		new Vector3(142, 0, -2)
	};
	
	public List<Column> _columns; // column/line
	/// <summary>
	/// Column i spins for spinDuration + 0.4 * i seconds of passes, each pass taking spinTick
	/// seconds.
	/// </summary>
	const float spinDuration = 0.3f;
	const float spinTick = 0.3f;
	/// <summary>
	/// Length of one pass, 390 units from y 195 to y -195, set in Start.
	/// </summary>
	private float _totalDist;
	public SimpleSprite _slotBackground;
	
	/// <summary>
	/// Fixed landing category per column for each result type. The Max entries in the NONE row are
	/// holes that RandomizeHole fills with distinct categories, so a losing spin shows three
	/// different ones.
	/// </summary>
	SortedList<DailyBonusResultType_V3, GatchaItem.Category[]> _scenario = new SortedList<DailyBonusResultType_V3, GatchaItem.Category[]>() {
			{ DailyBonusResultType_V3.DBRT_V3_NONE, new GatchaItem.Category[] {
				GatchaItem.Category.Max,
				GatchaItem.Category.Max,
				GatchaItem.Category.Max
			} },
			{ DailyBonusResultType_V3.DBRT_V3_EASYCOMBO_1, new GatchaItem.Category[] {
				GatchaItem.Category.EasyCombo1,
				GatchaItem.Category.EasyCombo1,
				GatchaItem.Category.EasyCombo1
			} },
			{ DailyBonusResultType_V3.DBRT_V3_EASYCOMBO_3, new GatchaItem.Category[] {
				GatchaItem.Category.EasyCombo3,
				GatchaItem.Category.EasyCombo3,
				GatchaItem.Category.EasyCombo3,
			} },
			{ DailyBonusResultType_V3.DBRT_V3_LASTSPURT_1, new GatchaItem.Category[] {
				GatchaItem.Category.LastSpurt1,
				GatchaItem.Category.LastSpurt1,
				GatchaItem.Category.LastSpurt1
			} },
			{ DailyBonusResultType_V3.DBRT_V3_LASTSPURT_3, new GatchaItem.Category[] {
				GatchaItem.Category.LastSpurt3,
				GatchaItem.Category.LastSpurt3,
				GatchaItem.Category.LastSpurt3
			} },
			{ DailyBonusResultType_V3.DBRT_V3_MULTIPLESCORE_1, new GatchaItem.Category[] {
				GatchaItem.Category.Multiplier1,
				GatchaItem.Category.Multiplier1,
				GatchaItem.Category.Multiplier1,
			} },
			{ DailyBonusResultType_V3.DBRT_V3_MULTIPLESCORE_3, new GatchaItem.Category[] {
				GatchaItem.Category.Multiplier3,
				GatchaItem.Category.Multiplier3,
				GatchaItem.Category.Multiplier3
			} }
		};
	DailyBonusResultType_V3 _result;
	public GatchaItem.Category[] _slotAlignment;
	bool _free;
	Action _completed;
	/// <summary>
	/// Without a lobby root the scene runs alone and sizes its own viewport. The pool is the
	/// template plus 8 clones, 9 items for 3 columns of 3; if a clone fails, the column loop
	/// instantiates a replacement, and every item starts at its column's top.
	/// </summary>
	void Start() {
		if(!lobbyRoot) {
			Stage.AdjustViewPortSize();
		}
		_slotBackground.SetPixelDimensions(512, 256);
		_slotBackground.SetLowerLeftPixel(0, 256);
		_totalDist = Vector2.Distance(_positions[0], _destPositions[0]);
		// Beams set in the inspector are kept; only when none are set are they collected from the
		// halo's children.
		if(_haloBeams == null || _haloBeams.Length == 0) {
			_haloBeams = _halo.GetComponentsInChildren<SimpleSprite>();
		}
		_columns = new List<Column>(capacity);
		LinkedList<GatchaItem> items = new LinkedList<GatchaItem>();
		items.AddLast(_gatchaItem);
		for(int i = 0; i < 8; i++) {
			GatchaItem item = Instantiate(_gatchaItem) as GatchaItem;
			if(item != null) {
				items.AddLast(item);
			}
		}
		for(int i = 0; i < capacity; i++) {
			Column column = new Column();
			for(int j = 0; j < capacity; j++) {
				GatchaItem item = null;
				if(items.Count > 0) {
					item = items.First.Value;
					items.RemoveFirst();
				} else {
					item = Instantiate(_gatchaItem) as GatchaItem;
				}
				item.transform.parent = _slot;
				item.transform.localPosition = _positions[i];
				column.AddLast(item);
			}
			_columns.Add(column);
		}
	}
	private void OnInfoButtonClicked() {
		_gachaInfoPopup.transform.parent = transform;
		_gachaInfoPopup.ShowGachaInfoPopup(_free);
	}
	/// <summary>
	/// Ignored while any column moves. Otherwise it returns the lobby to Main, runs the completion
	/// callback once and clears it, and resets the footer to the first globalization entry for
	/// Japanese or the second for any other language.
	/// </summary>
	void OnCloseButtonClicked() {
		Logger.Log("OnCloseButtonClicked");
		if(!spinning) {
			LobbyControl.instance.SetState(LobbyState.Main);
			if(_completed != null) {
				_completed();
				_completed = null;
			}
			_footText.Text = (GlobalText.lang == SystemLanguage.Japanese) ? _footText.globalization[0] : _footText.globalization[1];
		}
	}
	/// <summary>
	/// Stops the spinning loop sound and tries to release the button lock, which also cancels any
	/// pending timed reset.
	/// </summary>
	private void OnDisable() {
		if(Speaker.instance.isPlaying(SoundTags.Spinning)) {
			Speaker.instance.StopLoop(SoundTags.Spinning);
		}
		UnlockSpinButton();
	}
	/// <summary>
	/// Without a lobby root, a random result type is spun locally. With one, a missing joined lobby
	/// triggers a reconnect and returns before the click sound. Otherwise a spin request is sent
	/// unless one is already pending, and the button stays locked until the response or the
	/// timeout. The click sound plays even during a spin.
	/// </summary>
	void OnSpinButtonClicked() {
		if(!spinning) {
			if(!lobbyRoot) {
				Array values = Enum.GetValues(typeof(DailyBonusResultType_V3));
				object value = values.GetValue(UnityEngine.Random.Range(0, values.Length));
				SpinSlots((int)value);
				LockSpinButton();
			} else {
				if(caramel.joinedLobby == null) {
					RetryConnect();
					return;
				}
				if(!HasPendingMessage(typeof(XXP_LINEPANGPANG_V3_DailyBonusSpinToS))) {
					LobbyRelay(MakeMessage(typeof(XXP_LINEPANGPANG_V3_DailyBonusSpinToS), "userNo", caramel.user._number));
				}
				LockSpinButton();
			}
		}
		Speaker.instance.Play(SoundTags.SpinButton);
	}
	/// <summary>
	/// Restarting the timer means each call pushes the timeout back to a full WAIT_FOR_RESPONSE
	/// from that call.
	/// </summary>
	void LockSpinButton() {
		_spinButton.controlIsEnabled = false;
		if(IsInvoking("_ResetSpinButtonState")) {
			CancelInvoke("_ResetSpinButtonState");
		}
		Invoke("_ResetSpinButtonState", WAIT_FOR_RESPONSE);
	}
	/// <summary>
	/// Does nothing when the button is already enabled; otherwise cancels the timer and re-enables
	/// it at once unless columns still spin.
	/// </summary>
	void UnlockSpinButton() {
		if(_spinButton.controlIsEnabled) {
			return;
		}
		if(IsInvoking("_ResetSpinButtonState")) {
			CancelInvoke("_ResetSpinButtonState");
		}
		_ResetSpinButtonState();
	}
	/// <summary>
	/// Refuses while spinning, so a timeout that fires mid-spin leaves the button disabled until a
	/// later UnlockSpinButton.
	/// </summary>
	void _ResetSpinButtonState() {
		if(spinning) {
			return;
		}
		_spinButton.controlIsEnabled = true;
	}
	public string plusCount {
		get {
			return _resultPopup._plusCount.Text;
		}
		set {
			_resultPopup._plusCount.Text = value;
		}
	}
	
	/// <summary>
	/// Sets result before starting the columns, so _slotAlignment is ready when SettleSlot reads
	/// it; the blur depth is raised only if the material has that property.
	/// </summary>
	public void SpinSlots(int resultType) {
		_glowLight.Hide(true);
		result = (DailyBonusResultType_V3)resultType;
		if(_blurMaterial.HasProperty("Depth")) {
			_blurMaterial.SetFloat("Depth", 3f);
		}
		_SpinSlots();
		Speaker.instance.PlayLoop(SoundTags.Spinning);
	}
	
	/// <summary>
	/// Items left in busyList by an interrupted spin go back to their column first, so each column
	/// starts with all of its items idle.
	/// </summary>
	void _SpinSlots() {
		BlinkLightballs();
		foreach(Column column in _columns) {
			if(column.busyList.Count != 0) {
				foreach(GatchaItem item in column.busyList) {
					if(column.Find(item) == null) {
						column.AddLast(item);
					}
				}
				column.busyList.Clear();
			}
		}
		SpinSingleSlotChain(0);
		SpinSingleSlotChain(1);
		SpinSingleSlotChain(2);
	}
	
	/// <summary>
	/// Resets every item of the column to the top, then starts three coroutines that each cycle one
	/// item. Durations are 0.3, 0.7 and 1.1 seconds, so the columns stop left to right.
	/// </summary>
	void SpinSingleSlotChain(int i) {
		Column column = _columns[i];
		foreach(GatchaItem item in column) {
			item.transform.localPosition = _positions[i];
		}
		float duration = spinDuration + (i * 0.4f);
		StartCoroutine(SpinSingleItem(i, spinTick, duration));
		StartCoroutine(SpinSingleItem(i, spinTick, duration));
		StartCoroutine(SpinSingleItem(i, spinTick, duration));
	}
	
	/// <summary>
	/// True when the column has no moving item, or when the newest moving item is more than a third
	/// of _totalDist (about 130 units) from the front idle item; this spaces the three items apart.
	/// An empty column gives false.
	/// </summary>
	bool HasEnoughDistance(int i) {
		Column column = _columns[i];
		if(column.Count == 0) {
			return false;
		}
		GatchaItem front = column.First.Value;
		if(column.busyList.Count == 0) {
			return true;
		}
		GatchaItem rear = column.busyList.Last.Value;
		float dist = Vector2.Distance(front.transform.localPosition, rear.transform.localPosition);
		return _totalDist * 0.333f < dist;
	}
	
	/// <summary>
	/// Each call moves the front item from top to bottom in tick seconds with a random category
	/// other than Max; the wait for spacing is capped at 1 second.
	/// </summary>
	IEnumerator SpinSingleItem(int i, float tick, float duration, float elapsed = 0) {
		Column column = _columns[i];
		if(column.Count == 0) {
			Logger.LogWarning("item is empty");
			yield break;
		}
		float started = Time.time;
		while(!HasEnoughDistance(i) && Time.time - started < 1f) {
			yield return null;
		}
		GatchaItem item = column.First.Value;
		column.RemoveFirst();
		column.busyList.AddLast(item);
		item.category = (GatchaItem.Category)UnityEngine.Random.Range(0, (int)GatchaItem.Category.Max);
		
		AnimatePosition.Do(item.gameObject, EZAnimation.ANIM_MODE.FromTo, _positions[i], _destPositions[i],
		                   EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), tick, 0f,
		                   null,
		                   (EZAnimation anim) => {
			item.transform.localPosition = _positions[i];
			column.busyList.Remove(item);
			column.AddLast(item);
			// With tick 0.3, column 0 (duration 0.3) makes 2 passes per coroutine and column 2
			// (1.1) makes 5; only the coroutine that finishes with busyList empty settles the
			// column.
			if(duration > elapsed) {
				StartCoroutine(SpinSingleItem(i, tick, duration, elapsed + tick));
			} else if(column.busyList.Count == 0) {
				SettleSlot(i, tick);
			}
		}
		);
	}
	
	internal DailyBonusResultType_V3 result {
		get {
			return _result;
		}
		// Any value found in _scenario takes that row; the NONE row has its holes filled first.
		set {
			_result = value;
			GatchaItem.Category[] slots;
			if(_scenario.TryGetValue(value, out slots)) {
				switch(_result) {
				case DailyBonusResultType_V3.DBRT_V3_NONE: {
					slots = RandomizeHole(slots);
					break;
				}
				}
				_slotAlignment = slots;
			} else {
				// playthrough에서 올라왔거나 서버에서 온 값에 따라 적용되는 슬롯이 결정되면 여기서 슬롯을 잡아준다.
				Array categories = Enum.GetValues(typeof(GatchaItem.Category));
				List<GatchaItem.Category> remainingCategories = new List<GatchaItem.Category>((GatchaItem.Category[])categories);
				remainingCategories.Remove(GatchaItem.Category.Max);
				List<GatchaItem.Category> luckyCategories = new List<GatchaItem.Category>(remainingCategories.Count);
				// 중복없이 추출하기 위해 나온 것은 다시 뽑지 않는다.
				while(remainingCategories.Count > 0 && luckyCategories.Count < capacity) {
					int index = UnityEngine.Random.Range(0, remainingCategories.Count);
					luckyCategories.Add(remainingCategories[index]);
					remainingCategories.RemoveAt(index);
				}
				_slotAlignment = luckyCategories.ToArray();
			}
		}
	}
	
	/// <summary>
	/// Each Max entry is replaced by a category drawn without repeats from all categories except
	/// Max, so the enum needs at least as many real categories as there are holes. Two random
	/// positions may then be swapped, and equal draws keep the order.
	/// </summary>
	GatchaItem.Category[] RandomizeHole(GatchaItem.Category[] slots) {
		Array categories = Enum.GetValues(typeof(GatchaItem.Category));
		List<GatchaItem.Category> assortments = new List<GatchaItem.Category>((GatchaItem.Category[])categories);
		assortments.Remove(GatchaItem.Category.Max);
		List<GatchaItem.Category> scenario = new List<GatchaItem.Category>(slots.Length);
		for(int j = 0; j < slots.Length; j++) {
			if(slots[j] == GatchaItem.Category.Max) {  // empty
				int index = UnityEngine.Random.Range(0, assortments.Count);
				scenario.Add(assortments[index]);
				assortments.RemoveAt(index);
			} else {
				scenario.Add(slots[j]);
			}
		}
		if(categories.Length == assortments.Count) {
			return scenario.ToArray();
		}
		int indexA = UnityEngine.Random.Range(0, scenario.Count);
		int indexB = UnityEngine.Random.Range(0, scenario.Count);
		if(indexA != indexB) {
			GatchaItem.Category temp = scenario[indexA];
			scenario[indexA] = scenario[indexB];
			scenario[indexB] = temp;
		}
		return scenario.ToArray();
	}
	
	/// <summary>
	/// Lands the front item on the middle with a back-ease overshoot. It uses the column's
	/// _slotAlignment entry, or a random category when there is none. When it arrives and no column
	/// is still busy, the lights stop and the fragments pop, so this happens once, after the last
	/// column lands.
	/// </summary>
	void SettleSlot(int i, float duration) {
		Column column = _columns[i];
		if(column.Count == 0) {
			Logger.LogWarning("item is empty");
			return;
		}
		GatchaItem item = column.First.Value;
		column.RemoveFirst();
		column.busyList.AddLast(item);
		if(_slotAlignment == null || _slotAlignment.Length <= i) {
			item.category = (GatchaItem.Category)UnityEngine.Random.Range(0, (int)GatchaItem.Category.Max);
		} else {
			item.category = _slotAlignment[i];
		}
		AnimatePosition.Do(item.gameObject, EZAnimation.ANIM_MODE.FromTo, _positions[i], _settlePositions[i],
		                   EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.BackEaseOut), duration, 0f,
		                   null,
		                   (EZAnimation anim) => {
			column.busyList.Remove(item);
			column.AddLast(item);
			Speaker.instance.Play(SoundTags.SpinStop);
			if(!spinning) {
				StopBlinkLightballs();
				PopFragments();
			}
		}
		);
	}
	
	/// <summary>
	/// Each fragment plays 34 units above its landed item and 1 lower in z, then hides when its
	/// animation ends. A winning result locks input and opens the popup 1.5 seconds later; NONE
	/// frees the button at once.
	/// </summary>
	void PopFragments() {
		Speaker.instance.StopLoop(SoundTags.Spinning);
		for(int i = 0; i < _settlePositions.Length; i++) {
			PackedSprite sprite = _fragments[i];
			sprite.transform.parent = _slot;
			if(!sprite.gameObject.active) {
				sprite.gameObject.active = true;
			}
			if(sprite.IsHidden()) {
				sprite.Hide(false);
			}
			Vector3 position = _settlePositions[i];
			position.y += 34;
			position.z -= 1;
			sprite.transform.localPosition = position;
			sprite.PlayAnim(0);
			sprite.SetAnimCompleteDelegate((SpriteBase s)=>{
				sprite.Hide(true);
				sprite.gameObject.active = true;
			});
		}
		if(result != DailyBonusResultType_V3.DBRT_V3_NONE) {
			UIManager.instance.LockInput();
			Invoke("PopupResult", 1.5f);
		} else {
			_glowLight.Hide(false);
			UnlockSpinButton();
		}
	}
	
	/// <summary>
	/// Releases the input lock taken in PopFragments, shows the result popup at local z -10 under
	/// the machine and requests fresh daily bonus info.
	/// </summary>
	void PopupResult() {
		Logger.LogWarning("popup result");
		UIManager.instance.UnlockInput();
		_glowLight.Hide(false);
		UnlockSpinButton();
		if(_resultPopup) {
			_resultPopup.gameObject.SetActiveRecursively(true);
			_resultPopup.transform.parent = transform;
			_resultPopup.transform.localPosition = new Vector3(0f, 0f, -10f);
			_resultPopup.SetType(result);
		}
		LobbyRelay(MakeMessage(typeof(XXP_LINEPANGPANG_V3_DailyBonusInfoToS), "userNo", (long)caramel.user._number));
	}
	
	public bool free {
		get {
			return _free;
		}
		set {
			_free = value;
			_freeSpinLabel.Hide(!value);
			_rubySpinLabel.Hide(value);
		}
	}
	
	/// <summary>
	/// Computed from the columns, not stored: true while any item is in flight.
	/// </summary>
	public bool spinning {
		get {
			foreach(Column column in _columns) {
				if(column.busyList.Count != 0) {
					return true;
				}
			}
			return false;
		}
	}
	
	public bool blinking {
		get {
			return IsInvoking("_BlinkLightballs");
		}
	}
	
	/// <summary>
	/// Flickers the lightballs every 0.5 seconds and shows the stars, lightballs and beams;
	/// StopBlinkLightballs undoes each part.
	/// </summary>
	void BlinkLightballs() {
		InvokeRepeating("_BlinkLightballs", 0, 0.5f);
		if(!_topStars.gameObject.active) {
			_topStars.gameObject.active = true;
		}
		if(_topStars.IsHidden()) {
			_topStars.Hide(false);
		}
		foreach(SimpleSprite lightball in _lightballs) {
			if(lightball.IsHidden()) {
				lightball.Hide(false);
			}
		}
		_topStars.PlayAnim(0);
		foreach(SimpleSprite beam in _haloBeams) {
			beam.Hide(false);
		}
		_halo.animation.Play();
	}
	
	/// <summary>
	/// The offset x toggles between 0 and 0.5 on a shared material, so every renderer using it
	/// flips together.
	/// </summary>
	void _BlinkLightballs() {
		Material material = _lightballs[0].renderer.sharedMaterial;
		Vector2 offset = material.GetTextureOffset("_MainTex");
		offset.x = offset.x == 0? 0.5f : 0f;
		material.SetTextureOffset("_MainTex", offset);
	}
	
	void StopBlinkLightballs() {
		if(blinking) {
			CancelInvoke("_BlinkLightballs");
		}
		_topStars.gameObject.active = false;
		_topStars.Hide(true);
		foreach(SimpleSprite lightball in _lightballs) {
			lightball.Hide(true);
		}
		foreach(SimpleSprite beam in _haloBeams) {
			beam.Hide(true);
		}
		_halo.animation.Stop();
	}
	
	public void SetCompleteDelegate(Action completed) {
		_completed = completed;
	}

	/// <summary>
	/// nextFreeSpin is seconds until the next free spin, and 0 makes this spin free; the assignment
	/// inside the condition sets free. For example, 5400 shows 1 hour and 30 minutes.
	/// </summary>
	public void Initialize(uint nextFreeSpin) {
		if(!(free = (nextFreeSpin == 0))) {
			TimeSpan time = TimeSpan.FromSeconds(nextFreeSpin);
			_footText.Text = string.Format(desc.NextFreeSpin, time.Hours, time.Minutes);
		}
		if(!_spinButton.controlIsEnabled) {
			_spinButton.controlIsEnabled = true;
		}
		AlignPosition();
	}
	
	/// <summary>
	/// Returns busy items, then puts each column's first item in the middle as LastSpurt1 and the
	/// rest at the top; an empty column is logged and skipped.
	/// </summary>
	public void AlignPosition() {
		for(int i = 0; i < _columns.Count; ++i) {
			Column column = _columns[i];
			if(column.busyList.Count > 0) {
				foreach(GatchaItem item in column.busyList) {
					if(column.Find(item) == null) {
						column.AddLast(item);
					}
				}
				column.busyList.Clear();
			}
			var e = column.GetEnumerator();
			if(!e.MoveNext()) {
				Logger.LogError("do not make this case.");
				continue;
			}
			GatchaItem target = e.Current;
			if(target) {
				target.category = GatchaItem.Category.LastSpurt1;
				target.transform.localPosition = _settlePositions[i];
			}
			while(e.MoveNext()) {
				GatchaItem item = e.Current;
				if(!item) {
					continue;
				}
				item.transform.localPosition = _positions[i];
			}
		}
	}
}
