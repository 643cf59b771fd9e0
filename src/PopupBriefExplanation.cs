/*
 * Shows the pre-mission popup that states the minimum grenades or bazooka shots a level needs and
 * offers the level's recommended shop item for sale. Init lays out the requirement row, hooks the
 * buy button to controller input, spawns the item's store prefab and subscribes OnBoughtItem to
 * the item's purchases. Closing the popup unsubscribes that handler. After each purchase,
 * OnBoughtItem recounts the player's ammunition in grenade units. Once a requirement is met, it
 * moves the map flow on to the brief and closes the popup.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

public class PopupBriefExplanation : MonoBehaviour
{
    #region Constants
    private const float Spacing = 1f;
    /// <summary>
    /// Conversion factor that expresses bazooka and quadzooka ammunition in grenade units, so one
    /// bazooka counts as 6 grenades in every comparison below.
    /// </summary>
    private const int ONE_BAZOOKA_EQUALS_GRENADES = 6;
    #endregion

    #region Variables
    private LevelBuilderUtility.LevelInfo _levelInfo;
    private PopupWindow _mainPopup;
    private MapFlowScript _flowObject;

    /// <summary>
    /// Maps the A button's Down state to the element named BuyButton, so a controller press
    /// triggers the recommended item's buy button.
    /// </summary>
    private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>
		                                                             {
																			// Clicks
		                                                                    new ControllerManager.MappingInfo(ControlledActions.ActionType.A,
		                                                                                                      ControlledActions.ActionState.Down,
		                                                                                                      "BuyButton", "BuyButton")
		                                                             };
    #endregion

    #region Properties
    /// <summary>
    /// Caches MapFlowScript.MapFlow on first read; while that static is null, each read asks for it
    /// again.
    /// </summary>
    private MapFlowScript _flow
    {
        get
        {
            if (_flowObject == null)
            {
                _flowObject = MapFlowScript.MapFlow;
            }

            return _flowObject;
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// levelInfo is kept for OnBoughtItem. If the recommended id matches no inventory shop item,
    /// this returns right after the requirement row is laid out, so no purchase hook, controller
    /// mapping or item prefab is set up.
    /// </summary>
    public void Init(LevelBuilderUtility.LevelInfo levelInfo)
    {
        _levelInfo = levelInfo;

        _mainPopup = PopupManager.CreatePopupWindow(string.Empty, gameObject);
        Transform _offset = transform.FindChild("Offset");

        Transform _you_neeed = _offset.FindChild("YouNeed/Center");
        SpriteText you_nedd_text_1 = Utils.FindComponent<SpriteText>(_you_neeed, "Label1");
        SpriteText you_nedd_text_2 = Utils.FindComponent<SpriteText>(_you_neeed, "Label2");
        SpriteText you_nedd_text_3 = Utils.FindComponent<SpriteText>(_you_neeed, "Label3");
        SimpleSpriteAutoSized you_need_icon = Utils.FindComponent<SimpleSpriteAutoSized>(_you_neeed, "Icon");

        you_nedd_text_1.Text = Strings.GetStringFormat("YOU NEED: x", _levelInfo.MinGrenades);
        you_nedd_text_2.Text = Strings.GetString("OR");
        you_nedd_text_3.Text = Strings.GetStringFormat("x BAZOOKA SHOT", _levelInfo.MinBazookas);

        // Lays the four widgets out left to right with a running x: half a widget's width to reach
        // its centre, the other half to pass it, then a gap. With text widths 10, 4 and 12, icon
        // width 8 and Spacing 1, the centres land at 5, 13, 20 and 31, and the run ends at 37.
        float _offset_next_x = 0.0f;

        _offset_next_x += you_nedd_text_1.TotalWidth / 2;
        you_nedd_text_1.transform.localPosition = Vector3.right * _offset_next_x;
        _offset_next_x += you_nedd_text_1.TotalWidth / 2;

        _offset_next_x += Spacing;
        // The icon advances by a quarter of its width on each side, so it takes up half its width
        // in the row.
        _offset_next_x += you_need_icon.width / 4;
        you_need_icon.transform.localPosition = Vector3.right * _offset_next_x;
        _offset_next_x += you_need_icon.width / 4;

        _offset_next_x += Spacing * 3;
        _offset_next_x += you_nedd_text_2.TotalWidth / 2;
        you_nedd_text_2.transform.localPosition = Vector3.right * _offset_next_x;
        _offset_next_x += you_nedd_text_2.TotalWidth / 2;

        _offset_next_x += Spacing * 3;
        _offset_next_x += you_nedd_text_3.TotalWidth / 2;
        you_nedd_text_3.transform.localPosition = Vector3.right * _offset_next_x;
        _offset_next_x += you_nedd_text_3.TotalWidth / 2;

        // Shifting the container left by half the total run centres the row on its parent; in the
        // example above it moves to -18.5.
        _you_neeed.transform.localPosition = Vector3.left * _offset_next_x / 2.0f;

        _mainPopup.RemoveOKButton();
        _mainPopup.RemoveCurrency();

        var item = Singleton.ShopData.shopConfig.items.Find(item0 => item0.id == _levelInfo.IdRecommended) as InventoryShopItem;

        if (item == null)
            return;

        // The close delegate added below unsubscribes this handler, so purchases made after the
        // popup closes no longer reach OnBoughtItem.
        item.AddOnPurchaseDelegate(OnBoughtItem);

        BuyEquipEquippedHandler _recommended_buyEquipEquippedHandler = _offset.GetComponentInChildren<BuyEquipEquippedHandler>();
        _recommended_buyEquipEquippedHandler.Init(item, null);
        List<StringControlledElement> _list_StringControlledElement = _recommended_buyEquipEquippedHandler.GetActiveElements();
        if (_list_StringControlledElement != null && _list_StringControlledElement.Count > 0)
        {
            // Only active string elements from the buy handler are translated through
            // _mappingInfo; nothing is added when either list is null or empty.
            List<BaseControlledElement> _list_BaseControlledElement = ControllerManager.ParseListToControlledElements(_list_StringControlledElement,
                                                                                                                       _mappingInfo);
            if (_list_BaseControlledElement != null && _list_BaseControlledElement.Count > 0)
            {
                _mainPopup.ControlledElements.AddRange(_list_BaseControlledElement);
            }
        }

        GameObject _inventory_item_prefab =
            GUIUtils.SpawnPrefab(_offset.FindChild("CenterPlate/IconOffset"), item.StorePrefab);
        _inventory_item_prefab.transform.localScale = Vector3.one * 0.45f;

        // Current ammunition in grenade units: grenades, plus six per bazooka, plus six per round
        // of the quadzooka clip when any quadzooka is owned.
        int _amount_have = Singleton.PlayerData.GrenadesAmount +
                           Singleton.PlayerData.BazookasAmount * ONE_BAZOOKA_EQUALS_GRENADES;

        if (Singleton.PlayerData.QuadzookasAmount != 0)
            _amount_have += (int) Singleton.PlayerData.QuadzookaWeapon.WeaponClip.ClipSize * ONE_BAZOOKA_EQUALS_GRENADES;

        int _bazookas_need_min = (_levelInfo.MinBazookas * ONE_BAZOOKA_EQUALS_GRENADES - _amount_have) /
                                 ONE_BAZOOKA_EQUALS_GRENADES;
        int extra = (_levelInfo.MinBazookas*ONE_BAZOOKA_EQUALS_GRENADES - _amount_have)%ONE_BAZOOKA_EQUALS_GRENADES ==
                    0
                        ? 0
                        : 1;
        int _bazooka_need_min_one_more = _bazookas_need_min + extra;
        _mainPopup.AddOnCloseDelegate(() => item.RemoveOnPurchaseDelegate(OnBoughtItem));

        SpriteText item_name = _offset.FindChild("CenterPlate/Text").GetComponent<SpriteText>();
        item_name.Text = string.Format(Strings.GetString(item.NameId), (item as ConsumableShopItem).count);
    }

    /// <summary>
    /// Recomputes ammunition in grenade units from current player data each time a purchase fires.
    /// The popup advances when the level has no minimum at all, or when the total reaches either
    /// MinBazookas times six or MinGrenades. For example, 2 grenades plus 1 bazooka give 8, which
    /// passes MinBazookas 1 (6) even when MinGrenades is 10.
    /// </summary>
    private void OnBoughtItem(InventoryShopItem item)
    {
        int _amount_have = Singleton.PlayerData.GrenadesAmount +
                           Singleton.PlayerData.BazookasAmount*ONE_BAZOOKA_EQUALS_GRENADES;
        if (Singleton.PlayerData.QuadzookasAmount != 0)
            _amount_have += (int) Singleton.PlayerData.QuadzookaWeapon.WeaponClip.ClipSize*ONE_BAZOOKA_EQUALS_GRENADES;
        if ((_levelInfo.MinBazookas == 0 && _levelInfo.MinGrenades == 0)
            || (_amount_have >= _levelInfo.MinBazookas*ONE_BAZOOKA_EQUALS_GRENADES ||
                _amount_have >= _levelInfo.MinGrenades))
        {
            // The flow transition starts before Close, and Close runs the delegate that
            // unsubscribes this handler.
            _flow.GoToBriefFromExplanation();
            _mainPopup.Close();
        }
    }

    #endregion
}
