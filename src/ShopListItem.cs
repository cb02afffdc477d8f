/*
 * Represents one row in the shop list and confirms a purchase before making it. The row category
 * decides the flow. A ruby row checks the 99999 ruby cap and then launches an in-app purchase,
 * addressed to the recipient when userNo is nonzero. A heart row checks the 999 heart cap and then
 * relays a buy message with the numeric item code. Quantities are read back from the text that
 * ShopControl wrote into the row.
 */
using UnityEngine;
using XDR;
using Crittercism.Reporting;
using static CaramelBehaviour;

public class ShopListItem : UIListItemContainer {
    public enum Category {
        Heart,
        Ruby
    }
    
    public PackedSprite _icon;
    public SpriteText   _quantity;
    public SpriteText   _price;
    public string       itemCode;
    public GlobalText   _bonus;

    public Category     _category;    
    public Category     category {
        get {
            return _category;
        }
        set {
            _category = value;
        }
    }

    private long _userNo;
    public long userNo {
        get {
            return _userNo;
        }
        set {
            _userNo = value;
        }
    }

    /// <summary>
    /// True whenever a recipient user number was set by ShopControl.
    /// </summary>
    public bool isGift {
        get {
            return !(_userNo == 0);
        }
    }

    public override void Start() {
        base.Start();
    }

    /// <summary>
    /// Drops the leading "x" that ShopControl adds to heart quantities. For example, "x10" with 995
    /// hearts owned gives 1005 &gt; 999, so a warning is shown and true is returned. If the text
    /// cannot be parsed, the check returns false and the purchase continues.
    /// </summary>
    private bool VerifyExceedHearts() {
        int howMany = 0;
        string value = _quantity.Text.Remove(0, 1);
        if (int.TryParse(value, out howMany)) {
            Logger.LogWarning("howMany + LobbyControl.instance._hearts.count" + howMany + LobbyControl.instance._hearts.count);
            if (howMany + LobbyControl.instance._hearts.count > 999) {
                ShowOkayDialog(desc.WarningExceedHearts);
                return true;
            }
            return false;
        }
        else {
            Logger.LogError("unable to parse 'quantity' : " + value);
            return false;
        }
    }

    /// <summary>
    /// Ruby quantities have no prefix, so the whole text is parsed; the same parse-failure rule
    /// applies, with a total cap of 99999.
    /// </summary>
    private bool VerifyExceedRuby() {
        int howMany = 0;
        string value = _quantity.Text;
        if (int.TryParse(value, out howMany)) {
            Logger.LogWarning("howMany + LobbyControl.instance.rubies = " + howMany + LobbyControl.instance.rubies);
            if (howMany + LobbyControl.instance.rubies > 99999) {
                ShowOkayDialog(desc.WarningExceedRuby);
                return true;
            }
            return false;
        }
        else {
            Logger.LogError("unable to parse 'quantity'");
            return false;
        }
    }
    private void OnBuyButtonClicked() {
        Logger.LogWarning("on buy button clicked");
        Speaker.instance.Play(SoundTags.Button);

        if (category == Category.Ruby) {
            if (VerifyExceedRuby()) {
                return;
            }
            string message = string.Format(desc.RubyPurchasingQuestion, _quantity.Text, _price.Text);
            // Nothing is bought until the OK button in the confirmation dialog runs this callback;
            // the delivery retry counter is zeroed before each launch.
            ShowOkayDialog(message, () => {
                Bootstrap._retryDeliverCnt = 0;
                if (isGift) {
                    Logger.Log("send a gift");
                    Caramel.instance.controller.LaunchPurchase(itemCode, (System.UInt64) userNo);
                }
                else {
                    Caramel.instance.controller.LaunchPurchase(itemCode);
                }
            });
        }
        else {
            if (VerifyExceedHearts()) {
                return;
            }
            string message = string.Format(desc.HeartPurchasingQuestion, _quantity.Text);
            ShowOkayDialog(message, () => {
                long number = 0;
                // Heart item codes are stored as strings and must parse as a long, otherwise no
                // buy message is sent.
                if (!long.TryParse(itemCode, out number)) {
                    Logger.LogError("unable to parse itemCode = " + itemCode);
                    return;
                }
                Scoreboard.instance.Relay(MakeMessage(typeof(XXP_LINEPANGPANG_BuyHPItemInShopToS), "userNo", (long)Caramel.instance.user._number, "itemCode", number));
            });
        }
    }
    private void OnRequestHeartClicked() {
        Logger.Log("Shop - OnRequestHeartClicked");
        LobbyControl.instance.SetState(LobbyState.RequestHeart);
    }
}
