/*
 * Shows a popup announcing a gold grant. Init creates the popup without its OK, currency and close
 * controls. It then places a plate holding the icon of a hard-currency shop item picked by the
 * granted amount, and writes the amount into the texts. The confirm button closes the popup. When
 * the controller manager returns an element for that button, the element is added to the popup so
 * an A-button press reaches it. Init must run before the button can fire, because the button's
 * handler closes the popup that Init creates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GetFreeCreditsScreen : MonoBehaviour
{
    PopupWindow _mainPopup;
    /// <summary>
    /// One mapping: an A-button press (Down state) drives the object named "OKButton". It is built
    /// in the constructor and only read afterwards.
    /// </summary>
    readonly List<ControllerManager.MappingInfo> _mappingInfo;

    public GetFreeCreditsScreen()
    {
        _mappingInfo = new List<ControllerManager.MappingInfo>
        {
            new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "OKButton", "OKButton")
        };
    }

    public void Init(uint freeCredits)
    {
        // The popup is created before the plate and the button because InitButton adds a
        // controlled element to it and the button's handler closes it.
        _mainPopup = PopupManager.CreatePopupWindow(string.Empty, gameObject);
        _mainPopup.RemoveOKButton();
        _mainPopup.RemoveCurrency();
        _mainPopup.RemoveCloseButton();
        InitGetFreeItem(freeCredits);
        InitButton();
        SpriteText creditsText = Utils.FindComponent<SpriteText>(transform, "FreeCreditsText");
        creditsText.Text = string.Format(Zenmetor.Localization.Strings.GetStringFormat("You received {0} Gold", freeCredits));
    }

    /// <summary>
    /// Returns the cheapest "hard" item whose amount exceeds freePoints, or the largest one when
    /// none exceeds it. For example, with amounts 100, 500 and 1200, freePoints 300 gives 500 and
    /// freePoints 2000 gives 1200. Returns null when no hard-currency item exists.
    /// </summary>
    private CurrencyShopItem FindCurrencyShopItem(uint freePoints)
    {
        CurrencyShopItem optimalItem = null;
        CurrencyShopItem maxItem = null;
        foreach (ShopConfigGroup group in Singleton.ShopData.shopConfig.groups)
        {
            if (group.itemRefs != null)
            {
                // find the smallest hard currency item above the free points, else the biggest one
                foreach (ShopConfigGroup.Reference shopConfigRef in group.itemRefs)
                {
                    CurrencyShopItem currency = shopConfigRef.item as CurrencyShopItem;
                    if (currency != null && currency.currency.Equals("hard"))
                    {
                        // we need to buy faster, take purchase greater than free points
                        if (currency.amount > freePoints)
                        {
                            // The comparison is strict, so of two items with equal amounts the one
                            // found first is kept.
                            if (optimalItem == null || (optimalItem != null && optimalItem.amount > currency.amount))
                            {
                                optimalItem = currency;
                            }                    
                        }
                        else if (maxItem == null || (maxItem != null && maxItem.amount < currency.amount))
                        {
                            maxItem = currency;
                        }
                    }
                }
            }
        }
        // maxItem is used only when no hard item's amount exceeds freePoints.
        return optimalItem != null ? optimalItem : maxItem;
    }

    private void InitGetFreeItem(uint freeCredits)
    {
        Transform itemParent = Utils.FindTransform(transform, "Item");
        // Get Free Plate
        GameObject getFreeItemPlate = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/GetFreeItemPlate.prefab");
        getFreeItemPlate.transform.parent = itemParent;
        getFreeItemPlate.transform.localPosition = Vector3.zero;
        
        // Get Free Item
        CurrencyShopItem shopItem = FindCurrencyShopItem(freeCredits);
        // The chosen item supplies only the icon; the number shown is freeCredits, not the item's
        // amount.
        GameObject getFreeItem = Utils.LoadAndInstantiateAssetByPath(shopItem.Data.FullPrefab);
        
        getFreeItem.transform.parent = Utils.FindTransform(getFreeItemPlate.transform, "IconFull");
        getFreeItem.transform.localPosition = Vector3.zero;
        
        SpriteText currencyText = Utils.FindComponent<SpriteText>(getFreeItemPlate.transform, "HardCurrencyText");
        currencyText.Text = freeCredits.ToString();
        // This runs after the icon is parented, so the icon's renderers are moved to the GUI layer
        // along with the plate.
        Utils.SetLayerToRenderers(getFreeItemPlate, Const.GUILayer);
    }
    
    private void InitButton()
    {
        UIButton confirmButton = Utils.FindComponent<UIButton>(transform, "OKButton");
        GUIUtils.HookButton(confirmButton, delegate
        {
            _mainPopup.Close();
        });
        BaseControlledElement be = ControllerManager.GetControlledElementFromObject(confirmButton.name, confirmButton, _mappingInfo);
        if (be != null)
        {
            _mainPopup.ControlledElements.Add(be);
        }
    }
}
