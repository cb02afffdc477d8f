/*
 * Fills the shop scroll list from shop messages kept in the joined lobby's extras, keyed by fixed
 * numeric ids. The ruby list shows localized bonus and price text. When it is opened for a gift,
 * each item carries the recipient's user number and the gift popup. The heart list ends with a
 * request-heart entry. A purchase callback registered at start shows the gift confirmation when
 * the in-app purchase had a nonzero recipient. If either shop message is missing, a reconnect
 * question is shown instead of the list.
 */
using UnityEngine;
using XDR;
using XInAppGoogle;
using XSerializable;

public class ShopControl : CaramelBehaviour {
    public UIScrollList     _shopList;
    public ShopListItem     _candyItem;
    public ShopListItem     _heartItem;
    public ShopListItem     _requestItem;
    public UIButton[]       _cashItemNotice;
    public GlobalSprite     _giftListTitle;
    public GlobalSprite     _shopListTitle;
    public RubyGiftPopup    _rubyGiftPopup;

    private void Start() {
        AddHandler<string>(ref caramel.OnPurchase, OnPurchase);
    }
    
    /// <summary>
    /// Returns null when there is no lobby, when id 214532186 is missing, or when the stored
    /// message has another type.
    /// </summary>
    private XXP_LINEPANGPANG_CashShopToC GetCashShopList() {
        if (caramel.joinedLobby == null) {
            return null;
        }

        XDR.IMessage internalMessage;
        if (!caramel.joinedLobby._extras.TryGetValue(214532186, out internalMessage)) {
            Logger.LogError("unable to find cash shop list");
            return null;
        }
        return internalMessage as XXP_LINEPANGPANG_CashShopToC;
    }
    
    public void OnCashShopList(long userNo) {
        XXP_LINEPANGPANG_CashShopToC cashShopList = GetCashShopList();
        if (cashShopList == null) {
            ShowRetryConnectQuestion();
            return;
        }

        Logger.LogWarning("itemcount = " + cashShopList.saleCashItemList.Count);

        foreach (var product in cashShopList.saleCashItemList) {
            ShopListItem item = _shopList.CreateItem(_candyItem.gameObject) as ShopListItem;
            item.category = ShopListItem.Category.Ruby;
            item.itemCode = product.itemCode;
            item._quantity.Text = product.count.ToString();
            item._bonus.Text = ((GlobalText.lang == SystemLanguage.Japanese)? "ボーナス[#FEE975]+": "BONUS[#FEE975]+") + product.bonusCount;
            item._price.Text = (GlobalText.lang == SystemLanguage.Japanese)? "¥" + product.priceJPY: "$" + product.priceUSD.ToString();
            
            // A userNo of 0 means a normal purchase; any other value turns each item into a gift
            // for that user.
            if (userNo != 0) {
                item.userNo = userNo;
                item.Data = _rubyGiftPopup;
            }

            PackedSprite icon = item._icon;
            if (!icon.gameObject.active) {
                icon.gameObject.active = true;
            }
            // Each icon shows the animation at the item's list index; indexes past the last
            // animation all reuse the last one.
            icon.PlayAnim(Mathf.Clamp(item.Index, 0, item._icon.animations.Length - 1));
            // The icon is activated only long enough to set its animation, then turned off again
            // if it is hidden.
            if (icon.IsHidden()) {
                icon.gameObject.active = false;
            }
        }

        foreach (var notice in _cashItemNotice) {
            notice.gameObject.active = (GlobalText.lang == SystemLanguage.Japanese)? true: false;
        }
    }

    private void OnPurchase(string goods)
    {
        var flavor = Caramel.instance.GetFlavor("Purchasing.InApp");
        if (flavor == null) {
            return;
        }
        var recipient = flavor["Recipient"];
        // object.Equals compares boxed values including their type, so only a boxed UInt64 zero
        // counts as no recipient; any other value shows the gift-sent message.
        if (!object.Equals(recipient, (System.UInt64)0)) {
            var popup = _rubyGiftPopup;
            if (popup) {
                popup.gameObject.SetActiveRecursively(true);
                popup._textMessage.Text = desc.OnGiftSent;
                
                // Without a popup in place, the gift-sent message falls back to a plain OK dialog.
                AdjustPosition(popup.transform, 20.0f);
            }
            else {
                Logger.LogError("unable to find rubygiftpopup");
                ShowOkayDialog(desc.OnGiftSent);
            }
        }         
    }
    
    private XXP_LINEPANGPANG_HPShopToC GetHeartShopToC() {
        if (caramel.joinedLobby == null) {
            return null;
        }

        XDR.IMessage internalMessage;
        // Same lookup pattern as GetCashShopList, using id 24122794.
        if (!caramel.joinedLobby._extras.TryGetValue(24122794, out internalMessage)) {
            Logger.LogError("unable to find HPShopToC");
            return null;
        }
        return internalMessage as XXP_LINEPANGPANG_HPShopToC;
    }

    public void OnHpShopList() {
        XXP_LINEPANGPANG_HPShopToC message = GetHeartShopToC();
        if (message == null) {
            ShowRetryConnectQuestion();
            return;
        }

        Logger.LogWarning("itemcount = " + message.saleHPItemList.Count);
        foreach (var product in message.saleHPItemList) {
            ShopListItem item = _shopList.CreateItem(_heartItem.gameObject) as ShopListItem;
            item.category = ShopListItem.Category.Heart;
            item.itemCode = product.itemCode.ToString();
            // The "x" prefix is removed again by ShopListItem.VerifyExceedHearts before it parses
            // the quantity.
            item._quantity.Text = "x" + product.count;
            item._price.Text = product.price_cash.ToString();
        }
        // The request-heart entry is appended after all heart products, so it is always last.
        _shopList.CreateItem(_requestItem.gameObject);
        
        foreach (var notice in _cashItemNotice) {
            notice.gameObject.active = false;
        }
    }

    /// <summary>
    /// The list is cleared and repositioned before refilling, so the new items start from the top.
    /// </summary>
    public void OnHeartTabClicked() {
        _shopList.ClearList(true);
        _shopList.RepositionItems();
        OnHpShopList();

        _shopListTitle.Hide(false);
        _giftListTitle.Hide(true);
    }
    
    public void OnRubyTabClicked() {
        _shopList.ClearList(true);
        _shopList.RepositionItems();
        OnCashShopList(0);

        _shopListTitle.Hide(false);
        _giftListTitle.Hide(true);
    }
    
    /// <summary>
    /// Unlike the tab handlers, this shows the gift title and passes the recipient, so every ruby
    /// item becomes a gift.
    /// </summary>
    public void OnGiftButtonClicked(long userNo) {
        _shopList.ClearList(true);

        _giftListTitle.Hide(false);
        _shopListTitle.Hide(true);

        OnCashShopList(userNo);
    }
    
    private void OnSpecificGoodsLawGuide() {        
        controller.LaunchWeb("特定商品取引法の表記", "http://legal.example/ebiz_rules/ja/");
    }
    
    private void OnFundingLawGuide() {
        // The notice page shown depends on whether the controller is in the REAL server zone.
        if (controller._serverZone == CaramelController.ServerZone.REAL) {
            controller.LaunchWeb("資金決済法に基づく表示", "http://help.example/help/notice/index.nhn?m=read&bbsid=1736&docid=3252927&fdate=0&fcate=0&ftitle=1");
        }
        else {
            controller.LaunchWeb("資金決済法に基づく表示", "http://alpha-help.example/help/notice/index.nhn?m=read&bbsid=2346&docid=51549&fdate=0&fcate=0&ftitle=1");
        }
    }
}
