/*
 * Builds an in-mission store popup for consumable items. Init fills the child slots "Offer1" and
 * "Offer2" from the first items in the list. For each slot it sets the name, star and icon, wires
 * the buy button and subscribes to the item's purchase event, and then creates the popup. A
 * purchase of either offer logs analytics and closes the popup. OnDestroy removes those
 * subscriptions. The two-argument Init can relabel the slots' localized texts to "BUY".
 * AddOnCloseDelegate has an effect only after Init has run with a non-empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Plugins.AAds;

public class InMissionStore : MonoBehaviour
{
    #region fields and properties
    /// <summary>
    /// Number of offer slots. Slots are looked up by "Offer" plus a 1-based index, so the value 2
    /// selects Offer1 and Offer2.
    /// </summary>
    readonly int MAX_OFFERS_COUNT = 2;
    PopupWindow _mainPopup;
    List<ConsumableShopItem> _offers;
    List<GameObject> _offersGameObjects;
    ConsumableShopItem _consumableItem;
    #endregion


    public void Init(List<ConsumableShopItem> consumableItems, bool buyAndUse)
    {
        Init(consumableItems);

        // Runs after the base Init, so the offer objects already exist; when the list was empty
        // they are null and the loop is skipped.
        if (!buyAndUse && _offersGameObjects != null)
        {
            // Change text to "Buy"
            foreach (GameObject go in _offersGameObjects)
            {
                LocalizationComponent[] components = go.GetComponentsInChildren<LocalizationComponent>();
                foreach (LocalizationComponent comp in components)
                {
                    comp.SetString("BUY");
                }
            }
        }
    }

    public void Init(List<ConsumableShopItem> consumableItems)
    {
        if (consumableItems != null && consumableItems.Count > 0)
        {
            // Only the first item sets the popup title, for example "BUY" followed by its
            // localized consumable name.
            _consumableItem = consumableItems[0];
            gameObject.name = "InMissionStore";
            ConsumableData consumableData = Singleton.MiscellaneousManager.FindConsumableData(_consumableItem.id);
            string consumableName = Zenmetor.Localization.Strings.GetParticularString("ConsumableName", consumableData.NameId);
            string title = string.Format(Zenmetor.Localization.Strings.GetString("BUY {0}"), consumableName);

            // _offers and _offersGameObjects are parallel lists: index i in both describes the
            // same offer, and InitOffer relies on this.
            _offers = consumableItems.GetRange(0, MAX_OFFERS_COUNT);
            _offersGameObjects = new List<GameObject>(MAX_OFFERS_COUNT);

            GameObject offer;
            for (int i = 0; i < MAX_OFFERS_COUNT; ++i)
            {
                offer = Utils.FindObject(gameObject, "Offer" + (i + 1));
                _offersGameObjects.Add(offer);
                // The slot object is added before InitOffer(i) because InitOffer reads
                // _offersGameObjects[i].
                InitOffer(i);
            }

            _mainPopup = PopupManager.CreatePopupWindow(title, gameObject);
            _mainPopup.RemoveOKButton();
            _mainPopup.AddOnCloseDelegate(delegate
            {
                // Do nothing, just close
            });
        }
    }
    
    void OnDestroy()
    {
        if (_offers != null)
        {
            foreach (InventoryShopItem item in _offers)
            {
                if (item != null)
                {
                    item.RemoveOnPurchaseDelegate(OnItemPurchased);
                }
            }
        }
    }
    private void InitOffer(int i)
    {
        InventoryShopItem item = _offers[i];
        GameObject offerObject = _offersGameObjects[i];
        Transform offer = offerObject.transform;
        
        SpriteText shopPlateNameText = Utils.FindComponent<SpriteText>(offer, "ShopPlateName");
        shopPlateNameText.Text = item.LocalizatedName;
        
        // Each slot's "Amount" child is removed.
        Destroy(Utils.FindTransform(offer, "Amount").gameObject);
        
        PackedSprite plateStar = Utils.FindComponent<PackedSprite>(offer, "Star");
        if (plateStar != null)
        {
            // The star is placed to the right of the name: it starts from the name's local
            // position and moves by the text width plus the star's own width. For example, a text
            // width of 40 and a star width of 8 move it 48 along x.
            Vector3 plateStarLocalPosition = shopPlateNameText.transform.localPosition;
            float plateStarXOffset = shopPlateNameText.GetWidth(shopPlateNameText.Text);
            plateStarLocalPosition += Vector3.right * (plateStarXOffset + plateStar.width);
            plateStar.transform.localPosition = plateStarLocalPosition;
        }
        
        GameObject itemPrefab = Utils.LoadAndInstantiateAssetByPath(item.FullPrefab);
        itemPrefab.transform.parent = offerObject.transform.FindChild("IconOffset");
        itemPrefab.transform.localPosition = Vector3.zero;
        
        BuyEquipEquippedHandler buyButtonHandler = Utils.FindComponent<BuyEquipEquippedHandler>(offerObject, "BuyButton");
        buyButtonHandler.Init(item, null);
        // A click records analytics here, and a completed purchase records more in
        // OnItemPurchased, so a click without a purchase logs only the click.
        buyButtonHandler.BuyButtonDelegate += delegate
        {
            GameAnalytics.InGameStoreConsumableClicked(item.ShortClassName);
        };
        item.AddOnPurchaseDelegate(OnItemPurchased);
    }

    /// <summary>
    /// Both offers share this handler, so buying either item closes the whole popup.
    /// </summary>
    private void OnItemPurchased(InventoryShopItem item)
    {
        GameAnalytics.InGameStoreConsumablePurchased(item);
        _mainPopup.Close();
    }

    /// <summary>
    /// Before Init, or after Init with an empty list, there is no popup and the delegate is
    /// dropped.
    /// </summary>
    public void AddOnCloseDelegate(GUIUtils.ButtonDelegate deleg)
    {
        if (_mainPopup != null)
        {
            _mainPopup.AddOnCloseDelegate(deleg);
        }
    }
}
