/*
 * Runs the lobby's item panel, where three paid items are bought with rubies and three spin items
 * are spent from a counted inventory. RefreshLockedItems and RefreshSpinItems read the offers from
 * the joined lobby's extra messages. They store them in _itemCodes and _spinitemCodes and lock
 * anything above the player's level. SetInventory must supply counts before any spin item is
 * clicked. Toggle handlers run after the toggle has already changed state: they update the static
 * items flags and show or hide buy slots. spinItems and purchasedItems later turn those flags into
 * codes, and Initialize clears the selection and re-reads the offers.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using XDR;

public class ItemShop : SpriteManager
{
	public UIStateToggleBtn[] _purchaseItem; //0:new hyper, 1:add time, 2:bonus score
	public UIStateToggleBtn[] _spinItem;    //0:last spurt, 1:multiplier, 2:easy combo
	
	public SpriteText[] _prices;
	public SpriteText[] _level;
	public SpriteText[] _spinItemCnt;
	
	public UIButton[] _buySlots;
	
	public SpriteText _totalPrice;

	public GlobalText _description;
	
	public GameObject _itemInfoPopup;
	
	public UIButton _inputblocker;
	
	/// <summary>
	/// The selection flags are static, so every ItemShop shares them, and they stay set until
	/// Initialize, ResetSpinItems or a handler clears them.
	/// </summary>
	private static CalvirixItem _items = CalvirixItem.None;
	public static CalvirixItem items{
		get{ return _items; }
		set{ _items = value; }
	}
	
	private Dictionary<INVENTORY_INDEX, ushort> _inventory = new Dictionary<INVENTORY_INDEX, ushort>();
	/// <summary>
	/// Rebuilds the counts so that list position i becomes key (INVENTORY_INDEX)i. Any of the three
	/// spin keys the list did not reach is added with count 0, so the spin handlers can index those
	/// keys directly.
	/// </summary>
	public void SetInventory(List<ushort> inventory)
	{
		Logger.Log("SetInventory inventory Count" + inventory.Count);
		_inventory.Clear();

		for ( int i = 0; i < inventory.Count; i++) 
		{
			Logger.Log("SetInventory inventory index = " + i + " Count = " + inventory[i]);

			_inventory.Add((INVENTORY_INDEX)i, inventory[i]);
		}
		
		if(!_inventory.ContainsKey(INVENTORY_INDEX.INVEN_COMBINATION)){
			_inventory.Add(INVENTORY_INDEX.INVEN_COMBINATION, 0);
		}
		
		if(!_inventory.ContainsKey(INVENTORY_INDEX.INVEN_MULTIPLE_SCORE)){
			_inventory.Add(INVENTORY_INDEX.INVEN_MULTIPLE_SCORE, 0);
		}
		
		if(!_inventory.ContainsKey(INVENTORY_INDEX.INVEN_EASYCOMBO)){
			_inventory.Add(INVENTORY_INDEX.INVEN_EASYCOMBO, 0);
		}
	}

	/// <summary>
	/// Filled by RefreshLockedItems; GetPrice and purchasedItems read from it.
	/// </summary>
	private SortedList<ItemType, XXP_LINEPANGPANG_GameItemInfo> _itemCodes = new SortedList<ItemType, XXP_LINEPANGPANG_GameItemInfo>(); //price and level
	
	/// <summary>
	/// Filled by RefreshSpinItems; spinItems reads each entry's inventoryIndex from it.
	/// </summary>
	private SortedList<INVENTORY_INDEX, XXP_LINEPANGPANG_V2_InventoryItemInfo> _spinitemCodes = new SortedList<INVENTORY_INDEX, XXP_LINEPANGPANG_V2_InventoryItemInfo>();

	/// <summary>
	/// Skips toggles that are UnChecked or disabled, so locked items never count. For example, if
	/// index 0 costs 10 and index 2 costs 30 and both are selected, the result is 40.
	/// </summary>
	public int totalPrice{ 
		get{
			int result = 0;
			for(int i = 0; i < _purchaseItem.Length; i++){
				if(_purchaseItem[i].StateName == "UnChecked" || !_purchaseItem[i].controlIsEnabled) continue;
				
				result += GetPrice((ItemType)(i+1)); //ItemType(code) = index + 1
			}
			return result;
		}
	}
	
	
	/// <summary>
	/// A type missing from _itemCodes makes the indexer throw. The error is logged and int.MaxValue
	/// is returned, so a lone item with no offer fails the ruby check.
	/// </summary>
	private int GetPrice(ItemType i)
	{
		try
		{
			return (int)_itemCodes[i].price;
		}
		catch(System.Exception e){
			Logger.LogWarning (e.Message);
			Logger.LogError (e.StackTrace);
			
			return int.MaxValue;
		}
	}
	
	/// <summary>
	/// Called when the toggle already reads Checked, so totalPrice already includes the new item
	/// and the whole selection is compared with the player's rubies. On success the total label is
	/// refreshed; on failure the ruby dialog opens and the caller reverts the toggle.
	/// </summary>
	private bool HasEnoughRubies(ItemType itemType)
	{
		int price = GetPrice(itemType);
		Logger.Log("rubies = " + LobbyControl.instance.rubies + ", price = " + price);
		bool enough = totalPrice <= LobbyControl.instance.rubies;
		if(!enough){
			NeedMoreRubies();
		}
		else{
			_totalPrice.Text = totalPrice.ToString();
		}
		return enough;
	}
	
	/// <summary>
	/// Checks the whole selection. When rubies are short, it shows the dialog and Initialize drops
	/// every selection before false is returned.
	/// </summary>
	public bool HasEnoughRubies()
	{
		bool enough = totalPrice <= LobbyControl.instance.rubies;
		Logger.Log("rubies = " + LobbyControl.instance.rubies + ", totalPrice = " + totalPrice);
		
		if(!enough){
			NeedMoreRubies();
			
			Initialize();
		}
		return enough;
	}
	
	private void NeedMoreRubies(){
		// The dialog's confirm callback is the lobby's ruby-plus handler.
		CaramelBehaviour.ShowOkayDialog(desc.NeedMoreRubies, LobbyControl.instance.OnRubyPlusButtonClicked);
	}
	
	/// <summary>
	/// A locked item keeps its toggle visible but disabled and shows its level requirement instead
	/// of its price; an unlocked item shows its price. Types outside these three cases are ignored.
	/// </summary>
	void LockItem(ItemType type, bool locked)
	{
		switch(type)
		{
		case ItemType.IT_CREATE_SPBLOCK:
			_purchaseItem[0].Hide(false);
			_purchaseItem[0].controlIsEnabled = !locked;
			_level[0].Hide(!locked);
			_prices[0].Hide(locked);
			break;
		case ItemType.IT_ADD_PLAYTIME:
			_purchaseItem[1].Hide(false);
			_purchaseItem[1].controlIsEnabled = !locked;
			_level[1].Hide(!locked);
			_prices[1].Hide(locked);
			break;
		case ItemType.IT_ADD_BONUSSCORE:
			_purchaseItem[2].Hide(false);
			_purchaseItem[2].controlIsEnabled = !locked;
			_level[2].Hide(!locked);
			_prices[2].Hide(locked);
			break;
		}
	}
	
	/// <summary>
	/// Follows the same pattern for spin items, using the count label in place of the price and
	/// level labels 3 to 5. The count text is empty when SetInventory has not provided that key.
	/// </summary>
	void LockSpinItem(INVENTORY_INDEX type, bool locked)
	{
		switch(type){
		case INVENTORY_INDEX.INVEN_COMBINATION:
			_spinItem[0].Hide(false);
			_spinItem[0].controlIsEnabled = !locked;
			_spinItemCnt[0].Text = _inventory.ContainsKey(INVENTORY_INDEX.INVEN_COMBINATION)?
				_inventory[INVENTORY_INDEX.INVEN_COMBINATION].ToString() : string.Empty;
			_spinItemCnt[0].Hide(locked);
			_level[3].Hide(!locked);
			break;
		case INVENTORY_INDEX.INVEN_MULTIPLE_SCORE:
			_spinItem[1].Hide(false);
			_spinItem[1].controlIsEnabled = !locked;
			_spinItemCnt[1].Text = _inventory.ContainsKey(INVENTORY_INDEX.INVEN_MULTIPLE_SCORE)?
				_inventory[INVENTORY_INDEX.INVEN_MULTIPLE_SCORE].ToString() : string.Empty;
			_spinItemCnt[1].Hide(locked);
			_level[4].Hide(!locked);
			break;
		case INVENTORY_INDEX.INVEN_EASYCOMBO:
			_spinItem[2].Hide(false);
			_spinItem[2].controlIsEnabled = !locked;
			_spinItemCnt[2].Text = _inventory.ContainsKey(INVENTORY_INDEX.INVEN_EASYCOMBO)?
				_inventory[INVENTORY_INDEX.INVEN_EASYCOMBO].ToString() : string.Empty;
			_spinItemCnt[2].Hide(locked);
			_level[5].Hide(!locked);
			break;
		}
	}
	
	/// <summary>
	/// Turns the selected spin flags into inventory indexes in a fixed order. Each selected flag
	/// needs an entry stored by RefreshSpinItems, or the SortedList indexer throws
	/// KeyNotFoundException.
	/// </summary>
	public List<byte> spinItems{
		get{
			List<byte> items = new List<byte>();
		
			if(ItemShop.items.HasFlag(CalvirixItem.LastSpurt))
				items.Add(_spinitemCodes[INVENTORY_INDEX.INVEN_COMBINATION].inventoryIndex);
			
			if(ItemShop.items.HasFlag(CalvirixItem.Multiplier))
				items.Add(_spinitemCodes[INVENTORY_INDEX.INVEN_MULTIPLE_SCORE].inventoryIndex);
			
			if(ItemShop.items.HasFlag(CalvirixItem.EasyCombo))
				items.Add(_spinitemCodes[INVENTORY_INDEX.INVEN_EASYCOMBO].inventoryIndex);
				
			return items;
		}
	}
	
	/// <summary>
	/// Builds the codes of the selected paid items. If an offer is missing, the exception is logged
	/// and the codes added before it are still returned.
	/// </summary>
	public List<long> purchasedItems{
		get{
			List<long> items = new List<long>();
	
			try{
				if((ItemShop.items & CalvirixItem.NewHypers) != 0)
					items.Add (_itemCodes[ItemType.IT_CREATE_SPBLOCK].itemCode);
				
				if((ItemShop.items & CalvirixItem.Plus5sec) != 0)
					items.Add (_itemCodes[ItemType.IT_ADD_PLAYTIME].itemCode);
				
				if((ItemShop.items & CalvirixItem.BonusScore) != 0)
					items.Add (_itemCodes[ItemType.IT_ADD_BONUSSCORE].itemCode);
			}
			catch(System.Exception e){
				Logger.LogWarning (e.Message);
				Logger.LogError (e.StackTrace);
			}
			
			return items;
		}
	}
	
	/// <summary>
	/// Labels are zeroed first, and then the two refresh calls rewrite prices, levels, counts and
	/// lock state from the lobby data, so these steps must stay in this order.
	/// </summary>
	public void Initialize()
	{
		Logger.Log("ItemShop : Initialize");
		
		items = CalvirixItem.None;
		
		for(int i = 0; i < _purchaseItem.Length; i++){
			_purchaseItem[i].SetToggleState("UnChecked");
		}
		
		for(int i = 0; i < _spinItem.Length; i++){
			_spinItem[i].SetToggleState("UnChecked");
		}
		
		for(int i = 0; i < _buySlots.Length; i++){
			_buySlots[i].Hide(true);	
		}
		
		for(int i = 0; i < _spinItemCnt.Length; i++){
			_spinItemCnt[i].Text = "0";
		}
		
		_totalPrice.Text = "0";
		
		_description.Text = desc.Item_Default;
		
		RefreshLockedItems();
		
		RefreshSpinItems();
	}
	
	public void ResetSpinItems()
	{
		Logger.Log("ItemShop : ResetSpinItems");
		
		for(int i = 0; i < _spinItem.Length; i++){
			_spinItem[i].SetToggleState("UnChecked");
		}
		
		// Clears the SpinItem flag and each single spin flag and hides slots 3 to 5, leaving the
		// paid selection untouched.
		items &= ~CalvirixItem.SpinItem;
		_buySlots[3].Hide(true);
		
		items &= ~CalvirixItem.LastSpurt;
		_buySlots[4].Hide(true);
		
		items &= ~CalvirixItem.Multiplier;
		_buySlots[5].Hide(true);
		
		items &= ~CalvirixItem.EasyCombo;
		
		RefreshLockedItems();
		RefreshSpinItems();
	}
	
	/// <summary>
	/// Reads the spin-item list from the joined lobby's extras by its message ID. Each entry gets
	/// its level label, is stored, and is locked when its limit is above the player's level; for
	/// example, limit 10 at level 7 is locked. With no lobby or no message, all three spin items
	/// are locked.
	/// </summary>
	public void RefreshSpinItems()
	{
		Logger.LogWarning("refresh-locked-spinitems");
		Lobby joined = Caramel.instance.joinedLobby;
		IMessage msg;
		if(joined != null && joined._extras.TryGetValue(XXP_LINEPANGPANG_V2_InventoryItemInfoToC.nMsgID, out msg)){
			XXP_LINEPANGPANG_V2_InventoryItemInfoToC itemInfos = msg as XXP_LINEPANGPANG_V2_InventoryItemInfoToC;
			foreach(XXP_LINEPANGPANG_V2_InventoryItemInfo info in itemInfos.inventoryItemInfoList){
				bool locked = (info.lvLimit > LobbyControl.instance.level);
				switch((INVENTORY_INDEX)info.inventoryIndex){
				case INVENTORY_INDEX.INVEN_COMBINATION:
						_level[3].Text = "Lv." + info.lvLimit.ToString();
					break;
				case INVENTORY_INDEX.INVEN_MULTIPLE_SCORE:
						_level[4].Text = "Lv." + info.lvLimit.ToString();
					break;
				case INVENTORY_INDEX.INVEN_EASYCOMBO:
						_level[5].Text = "Lv." + info.lvLimit.ToString();
					break;
				}
				// Stored before LockSpinItem is called. Entries are overwritten on each refresh,
				// never removed.
				_spinitemCodes[(INVENTORY_INDEX)info.inventoryIndex] = info;
				LockSpinItem((INVENTORY_INDEX)info.inventoryIndex, locked);
			}
		}
		else{
			LockSpinItem(INVENTORY_INDEX.INVEN_COMBINATION, true);
			LockSpinItem(INVENTORY_INDEX.INVEN_MULTIPLE_SCORE, true);
			LockSpinItem(INVENTORY_INDEX.INVEN_EASYCOMBO, true);
		}
	}
	
	/// <summary>
	/// Same flow for paid items, using the shop message, and it also writes the prices. The stored
	/// entries feed GetPrice, totalPrice and purchasedItems.
	/// </summary>
	public void RefreshLockedItems()
	{
		Logger.LogWarning("refresh-locked-items");
		Lobby joined = Caramel.instance.joinedLobby;
		IMessage msg;
		if(joined != null && joined._extras.TryGetValue(15999546, out msg)){
			XXP_LINEPANGPANG_GameItemShopToC shop = msg as XXP_LINEPANGPANG_GameItemShopToC;
			foreach(XXP_LINEPANGPANG_GameItemInfo item in shop.saleGameItemList){
				bool locked = (item.lvLimit > LobbyControl.instance.level);
				switch((ItemType)item.itemType){
				case ItemType.IT_CREATE_SPBLOCK: 
					_prices[0].Text = item.price.ToString(); 
					_level[0].Text = "Lv." + item.lvLimit.ToString();
					break;
					
				case ItemType.IT_ADD_PLAYTIME: 
					_prices[1].Text = item.price.ToString(); 
					_level[1].Text = "Lv." + item.lvLimit.ToString();
					break;
					
				case ItemType.IT_ADD_BONUSSCORE: 
					_prices[2].Text = item.price.ToString(); 
					_level[2].Text = "Lv." + item.lvLimit.ToString();
					break;
				}
				// Item types outside the three cases are still stored and passed on to LockItem,
				// which ignores them.
				_itemCodes[(ItemType)item.itemType] = item;
				LockItem((ItemType)item.itemType, locked);
				Logger.LogWarning("item = " + item.itemType + ", level = " + LobbyControl.instance.level
					+ ", limit = " + item.lvLimit);
			}
		}
		else{
			LockItem(ItemType.IT_ADD_BONUSSCORE, true);
			LockItem(ItemType.IT_ADD_PLAYTIME, true);
			LockItem(ItemType.IT_CREATE_SPBLOCK, true);
		}
	}
	
	
	/// <summary>
	/// Runs after the toggle has flipped. Checked verifies the ruby total and reverts the toggle on
	/// failure; otherwise it sets the flag and shows buy slot 0. UnChecked clears the flag,
	/// refreshes the total label and hides the slot. Any other state does nothing.
	/// </summary>
	void OnNewHyperItemClicked()
	{	
		Logger.Log("OnNewHyperItemClicked - " + _purchaseItem[0].StateName );
		
		if(_purchaseItem[0].StateName == "Checked"){
			if(!HasEnoughRubies(ItemType.IT_CREATE_SPBLOCK)){
				_purchaseItem[0].SetToggleState("UnChecked");
				return;
			}
			
			_description.Text = desc.Item_NewHyper;
			
			Speaker.instance.Play(SoundTags.NewRuby);
			items |= CalvirixItem.NewHypers;
			
			//show buy slot
			_buySlots[0].Hide(false);
		}
		else if(_purchaseItem[0].StateName == "UnChecked"){
			_description.Text = desc.Item_Default;
			
			Speaker.instance.Play(SoundTags.ItemMinus);
			items &= ~CalvirixItem.NewHypers;
			
			_totalPrice.Text = totalPrice.ToString();
			
			_buySlots[0].Hide(true);
		}
	}
	
	/// <summary>
	/// Same flow as the new hyper handler, using toggle 1 and buy slot 1.
	/// </summary>
	void OnPlusTimeItemClicked()
	{
		Logger.Log("OnPlusTimeItemClicked - " + _purchaseItem[1].StateName );
		
		if(_purchaseItem[1].StateName == "Checked"){
			if(!HasEnoughRubies(ItemType.IT_ADD_PLAYTIME)){
				_purchaseItem[1].SetToggleState("UnChecked");
				return;
			}
			
			_description.Text = desc.Item_PlusTime;
			
			Speaker.instance.Play(SoundTags.NewRuby);
			items |= CalvirixItem.Plus5sec;
			
			_buySlots[1].Hide(false);
		}
		else if(_purchaseItem[1].StateName == "UnChecked"){
			_description.Text = desc.Item_Default;
			
			Speaker.instance.Play(SoundTags.ItemMinus);
			items &= ~CalvirixItem.Plus5sec;
			
			_totalPrice.Text = totalPrice.ToString();
			
			_buySlots[1].Hide(true);
		}
	}
	
	/// <summary>
	/// Same flow as the new hyper handler, using toggle 2 and buy slot 2.
	/// </summary>
	void OnBonusScoreItemClicked()
	{
		Logger.Log("OnBonusScoreItemClicked - " + _purchaseItem[2].StateName );
		
		if(_purchaseItem[2].StateName == "Checked"){
			if(!HasEnoughRubies(ItemType.IT_ADD_BONUSSCORE)){
				_purchaseItem[2].SetToggleState("UnChecked");
				return;
			}
			
			_description.Text = desc.Item_BonusScore;
			
			Speaker.instance.Play(SoundTags.NewRuby);
			items |= CalvirixItem.BonusScore;
			
			_buySlots[2].Hide(false);
		}
		else if(_purchaseItem[2].StateName == "UnChecked"){
			_description.Text = desc.Item_Default;
			
			Speaker.instance.Play(SoundTags.ItemMinus);
			items &= ~CalvirixItem.BonusScore;
			
			_totalPrice.Text = totalPrice.ToString();
			
			_buySlots[2].Hide(true);
		}
	}
	
	/// <summary>
	/// Checking a spin item unchecks the other two, clears their flags and hides their slots, so at
	/// most one of the three is selected. A count of zero reverts the toggle and offers the daily
	/// bonus instead. The chosen count is shown minus one to preview its use, so 3 shows 2, while
	/// the others show their full counts.
	/// </summary>
	void OnLastSpurtItemClicked()
	{
		if(_spinItem[0].StateName == "Checked"){
			if(_inventory[INVENTORY_INDEX.INVEN_COMBINATION] == 0){
				_description.Text = desc.Item_Default;
				
				_spinItem[0].SetToggleState("UnChecked");
				
				CaramelBehaviour.ShowOkayDialog(desc.MoveToDailyBonus,
					LobbyControl.instance.OnDailyBonusButtonClicked);
				
				return;
			}
			
			_description.Text = desc.Item_LastSpurt;
			
			Speaker.instance.Play(SoundTags.NewRuby);
			
			_spinItem[1].SetToggleState("UnChecked");
			_spinItem[2].SetToggleState("UnChecked");
			
			_spinItemCnt[0].Text = (_inventory[INVENTORY_INDEX.INVEN_COMBINATION]-1).ToString();

			_spinItemCnt[1].Text = _inventory[INVENTORY_INDEX.INVEN_MULTIPLE_SCORE].ToString();
			_spinItemCnt[2].Text = _inventory[INVENTORY_INDEX.INVEN_EASYCOMBO].ToString();
			
			//show slots
			_buySlots[3].Hide(false);
			_buySlots[4].Hide(true);
			_buySlots[5].Hide(true);
			
			items |= CalvirixItem.LastSpurt;
			items &= ~CalvirixItem.Multiplier;
			items &= ~CalvirixItem.EasyCombo;
		}
		else if(_spinItem[0].StateName == "UnChecked"){
			// Unchecking shows the full count again.
			_description.Text = desc.Item_Default;
			
			Speaker.instance.Play(SoundTags.ItemMinus);
			_spinItemCnt[0].Text = _inventory[INVENTORY_INDEX.INVEN_COMBINATION].ToString();
			_buySlots[3].Hide(true);
			items &= ~CalvirixItem.LastSpurt;
		}
	}
	
	/// <summary>
	/// Same flow as last spurt, using toggle 1, count label 1 and buy slot 4.
	/// </summary>
	void OnMultipleScoreItemClicked()
	{
		if(_spinItem[1].StateName == "Checked"){
			if(_inventory[INVENTORY_INDEX.INVEN_MULTIPLE_SCORE] == 0){
				_description.Text = desc.Item_Default;
				
				_spinItem[1].SetToggleState("UnChecked");
				
				CaramelBehaviour.ShowOkayDialog(desc.MoveToDailyBonus,
					LobbyControl.instance.OnDailyBonusButtonClicked);
				
				return;
			}
			
			_description.Text = desc.Item_MultipleScore;
			
			Speaker.instance.Play(SoundTags.NewRuby);
			_spinItem[0].SetToggleState("UnChecked");
			_spinItem[2].SetToggleState("UnChecked");
			
			_spinItemCnt[0].Text = _inventory[INVENTORY_INDEX.INVEN_COMBINATION].ToString();
			_spinItemCnt[1].Text = (_inventory[INVENTORY_INDEX.INVEN_MULTIPLE_SCORE]-1).ToString();
			_spinItemCnt[2].Text = _inventory[INVENTORY_INDEX.INVEN_EASYCOMBO].ToString();
			
			//show slots
			_buySlots[3].Hide(true);
			_buySlots[4].Hide(false);
			_buySlots[5].Hide(true);

			items |= CalvirixItem.Multiplier;
			items &= ~CalvirixItem.LastSpurt;
			items &= ~CalvirixItem.EasyCombo;
			
		}
		else if(_spinItem[1].StateName == "UnChecked"){
			_description.Text = desc.Item_Default;
			
			Speaker.instance.Play(SoundTags.ItemMinus);
			_spinItemCnt[1].Text = _inventory[INVENTORY_INDEX.INVEN_MULTIPLE_SCORE].ToString();
			_buySlots[4].Hide(true);
			items &= ~CalvirixItem.Multiplier;
		}
	}
	
	/// <summary>
	/// Same flow as last spurt, using toggle 2, count label 2 and buy slot 5.
	/// </summary>
	void OnEasyComboItemClicked()
	{
		if(_spinItem[2].StateName == "Checked"){
			if(_inventory[INVENTORY_INDEX.INVEN_EASYCOMBO] == 0){
				_description.Text = desc.Item_Default;
				
				_spinItem[2].SetToggleState("UnChecked");
				
				CaramelBehaviour.ShowOkayDialog(desc.MoveToDailyBonus,
					LobbyControl.instance.OnDailyBonusButtonClicked);
				
				return;
			}
			
			_description.Text = desc.Item_EasyCombo;
			
			Speaker.instance.Play(SoundTags.NewRuby);
			_spinItem[0].SetToggleState("UnChecked");
			_spinItem[1].SetToggleState("UnChecked");
			
			_spinItemCnt[0].Text = _inventory[INVENTORY_INDEX.INVEN_COMBINATION].ToString();
			_spinItemCnt[1].Text = _inventory[INVENTORY_INDEX.INVEN_MULTIPLE_SCORE].ToString();
			_spinItemCnt[2].Text = (_inventory[INVENTORY_INDEX.INVEN_EASYCOMBO]-1).ToString();
			
			//show slots
			_buySlots[3].Hide(true);
			_buySlots[4].Hide(true);
			_buySlots[5].Hide(false);

			items |= CalvirixItem.EasyCombo;
			items &= ~CalvirixItem.LastSpurt;
			items &= ~CalvirixItem.Multiplier;
		}
		else if(_spinItem[2].StateName == "UnChecked"){
			_description.Text = desc.Item_Default;
			
			Speaker.instance.Play(SoundTags.ItemMinus);
			_spinItemCnt[2].Text = _inventory[INVENTORY_INDEX.INVEN_EASYCOMBO].ToString();
			_buySlots[5].Hide(true);
			items &= ~CalvirixItem.EasyCombo;
		}
	}
	
	void OnNewHyperSlotClicked ()
	{
		// Clicking a buy slot forces its toggle to UnChecked and then reuses the handler's
		// unchecked branch to drop that item.
		_purchaseItem[0].SetToggleState("UnChecked");
		OnNewHyperItemClicked();
	}
	
	void OnPlusTimeSlotClicked ()
	{
		_purchaseItem[1].SetToggleState("UnChecked");
		OnPlusTimeItemClicked();
	}
	
	void OnBonusScoreSlotClicked ()
	{
		_purchaseItem[2].SetToggleState("UnChecked");
		OnBonusScoreItemClicked();
	}
	
	void OnLastSpurtSlotClicked ()
	{
		_spinItem[0].SetToggleState("UnChecked");
		OnLastSpurtItemClicked();
	}
	
	void OnMultipleScoreSlotClicked ()
	{
		_spinItem[1].SetToggleState("UnChecked");
		OnMultipleScoreItemClicked();
	}
	
	void OnEasyComboSlotClicked ()
	{
		_spinItem[2].SetToggleState("UnChecked");
		OnEasyComboItemClicked();
	}
	
	//item-info
	void OnItemInfoButtonClicked(){
		// Puts the info popup under this panel and borrows the lobby's input blocker, reparenting
		// the blocker here so that OnCloseInfoClicked can tell from its parent whether to hand it
		// back.
		_itemInfoPopup.transform.parent = transform;
		_itemInfoPopup.transform.localPosition = new Vector3(5, -10, -10);
		_itemInfoPopup.SetActiveRecursively(true);
		
		_inputblocker = LobbyControl.instance._inputblocker;
		_inputblocker.gameObject.active = true;
		_inputblocker.transform.parent = transform;
		_inputblocker.transform.localPosition = new Vector3(0, 0 , -9);
	}
	
	void OnCloseInfoClicked()
	{
		// The blocker is returned to the lobby's popups and hidden only while this panel is still
		// its parent.
		if(_inputblocker.transform.parent == transform){
			_inputblocker.transform.parent = LobbyControl.instance._popups;
			_inputblocker.gameObject.active = false;
		}
		
		_itemInfoPopup.transform.parent = LobbyControl.instance._popups;
		_itemInfoPopup.SetActiveRecursively(false);
	}
}
