/*
 * Presents one rare item, either free or paid. SetItem stores the item code and message, activates
 * the popup, and picks the background and decorations depending on whether the price is 0. It then
 * sets the material, icon animation, description and title frame for the item type, and parents
 * the input blocker to the popup. An unknown type closes the popup and makes SetItem return false.
 * Buying compares the price with the lobby's rubies, sends the buy request and tears the popup
 * down as closing does; closing also lets the first entry of the lobby startup sequence react.
 */
using UnityEngine;
using System;

using XDR;

public class RareItemPopup : CaramelBehaviour
{
    public Texture2D _paidPopup = null; // 유료
    public Texture2D _freePopup = null; // 무료

    public SimpleSprite _brown;
    public Material _background;
    public PackedSprite _icon;

    public Material[] _materials = null;
    public PackedSprite _title = null;
    public SpriteRoot[] _freeDecorations = null;
    public SpriteRoot[] _paidDecorations = null;
    
    public SpriteText _freeText = null; // 무료기간
    public SpriteText _priceText = null; // 가격

    public PackedSprite _rubyIcon = null;
    public UIButton _inputblocker;
    public GlobalText _description;

    /// <summary>
    /// Copied from the message in SetItem and sent in the buy request.
    /// </summary>
    long _itemCode;
    /// <summary>
    /// Read by the purchase button for the price, so SetItem must run before any purchase.
    /// </summary>
    XXP_LINEPANGPANG_RareItemInfo _msg = null;

    public Transform _popups = null;

    public void Start()
    {
    }

    public bool SetItem(XXP_LINEPANGPANG_RareItemInfo msg)
    {
        _itemCode = msg.itemCode;
        _msg = msg;
        type = (RareItemType_V3)msg.itemType;

        gameObject.SetActiveRecursively(true);

        // A price of 0 means free: the paid background, decorations, price label and ruby icon are
        // hidden and the free set is shown; any other price does the reverse.
        var isFree = msg.price == 0;

        if(isFree)
        {
            _background.SetTexture("_MainTex", _freePopup);
        }

        else
        {
            _background.SetTexture("_MainTex", _paidPopup);
            _priceText.Text = msg.price.ToString();
        }

        foreach (var decoration in _paidDecorations) decoration.Hide(isFree);
        _priceText.Hide(isFree);
        _rubyIcon.Hide(isFree);

        foreach (var decoration in _freeDecorations) decoration.Hide(!isFree);
        _freeText.Hide(!isFree);

		// Title frames come in pairs per item, Japanese first: time plus shows frame 2 in Japanese
		// and frame 3 otherwise. extra also picks which globalization slot receives the
		// description.
		var extra = GlobalText.lang == SystemLanguage.Japanese ? 0 : 1;
        switch(type)
        {
            case RareItemType_V3.RIT_V3_COLOR_SPLASH: // 컬러 스플래쉬
            Logger.Log("item : splash-of-color");
                // Material indexes 0 to 3 follow the case order, so _materials needs at least four
                // entries.
                _brown.renderer.sharedMaterial = _materials[0];
                _icon.PlayAnim(0);
                 
                _description.Text = desc.RareItemColorSplash;
                _description.globalization[extra] = desc.RareItemColorSplash;
                _title.PlayAnim(0);
                _title.SetCurFrame(0 + extra);
                // PlayAnim, then SetCurFrame, then PauseAnim leaves the title frozen on the chosen
                // frame.
                _title.PauseAnim();
            break;

            case RareItemType_V3.RIT_V3_TIME_PLUS: // 펑!펑!(타임 플러스)
            Logger.Log("item : time-plus");
                _brown.renderer.sharedMaterial = _materials[1];
                _icon.PlayAnim(1);

                _description.Text = desc.RareItemTimePlus;
                _description.globalization[extra] = desc.RareItemTimePlus;
                _title.PlayAnim(0);
                _title.SetCurFrame(2 + extra);
                _title.PauseAnim();
            break;

            case RareItemType_V3.RIT_V3_COMBINATION: // 콤보
            Logger.Log("item : combination");
                _brown.renderer.sharedMaterial = _materials[2];
                _icon.PlayAnim(2);

                _description.Text = desc.RareItemCombination;
                _description.globalization[extra] = desc.RareItemCombination;
                _title.PlayAnim(0);
                _title.SetCurFrame(4 + extra);
                _title.PauseAnim();
            break;

            case RareItemType_V3.RIT_V3_SPECIAL_BONUS: // 스페셜 보너스
            Logger.Log("item : special-bonus");
                _brown.renderer.sharedMaterial = _materials[3];
                _icon.PlayAnim(3);

                _description.Text = desc.RareItemSpecialBonus;
                _description.globalization[extra] = desc.RareItemSpecialBonus;
                _title.PlayAnim(0);
                _title.SetCurFrame(6 + extra);
                _title.PauseAnim();
            break;

            default:
            Logger.LogError("invalid rare item type : " + type);
                // An unknown type shuts the popup before it is shown and reports failure to the
                // caller.
                OnCloseButtonClicked();
                return false;
        }

        _inputblocker.transform.parent = transform;
        _inputblocker.transform.localPosition = new Vector3(0.0f, 0.0f, 1.0f);
        _inputblocker.gameObject.active = true;

        return true;
    }

    // 구매 하시겠습니까?
    public void OnPurchasingButtonClicked()
    {
        // Rubies equal to the price are enough; only a shortfall shows the dialog that leads to
        // buying rubies.
        if (_msg.price > LobbyControl.instance.rubies)
        {
            // 루비가 부족해요!
            ShowOkayDialog(desc.NeedMoreRubies, LobbyControl.instance.OnRubyPlusButtonClicked, null);
            return;
        }

        LobbyRelay(MakeMessage(typeof(XXP_LINEPANGPANG_BuyRareItemToS),
                        new object[] { "userNo", (long)Caramel.instance.user._number,
                                        "itemCode", _itemCode }));

        transform.parent = _popups;
        if(gameObject.active) gameObject.SetActiveRecursively(false);
        // The blocker is returned and disabled only while it is still a child of this popup.
        if (_inputblocker.transform.parent == transform)
        {
            _inputblocker.transform.parent = _popups;
            _inputblocker.gameObject.active = false;
        }

        Speaker.instance.Play(SoundTags.NewRuby);
    }

    void OnCloseButtonClicked()
    {
        Speaker.instance.Play(SoundTags.Close);

        transform.parent = _popups;
        if(gameObject.active) gameObject.SetActiveRecursively(false);
        if (_inputblocker.transform.parent == transform)
        {
            _inputblocker.transform.parent = _popups;
            _inputblocker.gameObject.active = false;
        }

        Speaker.instance.Play(SoundTags.Button);

        try
        {
            var lc = LobbyControl.instance;
            // Exceptions from the startup sequence are logged and do not escape the button
            // handler.
            if (lc.startupSequence.Count > 0)
            {
                lc.startupSequence[0].React(lc);
            }
        }
        catch (System.Exception e)
        {
            Logger.LogWarning(e.Message);
            Logger.LogError(e.StackTrace);
        }
    }

    internal RareItemType_V3 type
    {
        get;
        private set;
    }
}
