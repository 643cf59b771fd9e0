/*
 * Shows a confirmation popup for unlocking a campaign. Init finds the CampaignShopItem whose
 * numeric short id equals the campaign number, overwrites its price and hands it to the buy
 * handler. Pressing buy spends one stored campaign unlock and asks the map to open that campaign.
 * While the popup is open, the hard currency label follows currency changes through a delegate
 * that the close handler unregisters.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Request to unlock campaign
/// </summary>
public class PopupUnlockCampaign : MonoBehaviour 
{
	private PopupWindow _mainPopup;
	private SpriteText _hcText;
    /// <summary>
    /// Set once a matching item is found, so the outer group loop stops as well.
    /// </summary>
    private bool _find;
    private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>
    {
        new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "BuyButton", "BuyButton")
    };

    /// <summary>
    /// Initialize diolog: find campaign shop item by campaign number, setting required stars count for unlock,
    /// create popup window, setting main proceed button, text etc. 
    /// </summary>
    /// <param name="stars">Stars count to unlock campaign</param>
    public void Init(int stars, int campaignNumber, int price)
    {
        System.Type type = typeof(CampaignShopItem);

        InventoryShopItem unlockItem = null;
        _find = false;
        foreach (ShopConfigGroup group in Singleton.ShopData.shopConfig.groups)
        {
            if (_find)
            {
                break;
            }

            if (group.rawItemRefs == null)
            {
                continue;
            }

            foreach (ShopConfigGroup.Reference shopItem in group.rawItemRefs)
            {
                InventoryShopItem item = shopItem.item as InventoryShopItem;
                // Only items whose runtime type is exactly CampaignShopItem qualify, so subclasses
                // are skipped. Their ShortNameId is parsed as an int, which throws if it is not
                // numeric.
                if (item == null || item.GetType() != type || int.Parse(item.ShortNameId) != campaignNumber)
                {
                    continue;
                }

                // Writes the price onto the shop config item itself. If no item matches,
                // unlockItem stays null and is passed to the buy handler as is.
                item.price = price;
                unlockItem = item;
                _find = true;
                break;
            }
        }

        var text = Zenmetor.Localization.Strings.GetString("UNLOCK_CAMPAIGN");
        _mainPopup = PopupManager.CreatePopupWindow(text.ToUpper(), gameObject, false);
        _mainPopup.RemoveCurrency();
        _mainPopup.SetCustomText(string.Format(Zenmetor.Localization.Strings.GetString("IDS_UNLOCK_CAMPAIGN"), stars));

        _hcText = Utils.FindComponent<SpriteText>(transform, "HardCurrencyText");
        
        // Sets the label once now; the registered delegate keeps it current until the close
        // handler removes it.
        UpdateCurrecy();
        Singleton.PlayerData.AddCurrencyChangedDelegate(UpdateCurrecy);
        BuyEquipEquippedHandler fps = Utils.FindComponent<BuyEquipEquippedHandler>(transform, "BuyButton");
        fps.Init(unlockItem, null);
        fps.BuyButtonDelegate += () =>
        {
            // The unlock proceeds only while a campaign unlock is available; with zero, this
            // delegate does nothing and the popup stays open.
            if (Singleton.PlayerData.CampaignsUnlockAmount > 0)
            {
                Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
                
                Singleton.PlayerData.CampaignsUnlockAmount--;
                // unlock campaign
                var mapView = FindObjectOfType(typeof(MapView)) as MapView;
                if (mapView != null)
                {
                    mapView.UnlockCampaignWithNumber(campaignNumber);
                }
                
                _mainPopup.Close();
            }
            
        };

        // The buy handler's active elements are mapped through the single BuyButton A-press entry.
        List<StringControlledElement> elements = fps.GetActiveElements();
        if (elements != null && elements.Count > 0)
        {
            List<BaseControlledElement> list = ControllerManager.ParseListToControlledElements(elements, _mappingInfo);
            if (list != null && list.Count > 0)
            {
                _mainPopup.ControlledElements.AddRange(list);
            }
        }
        _mainPopup.AddOnCloseDelegate(() =>
        {
            Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
            Singleton.PlayerData.RemoveCurrencyChangedDelegate(UpdateCurrecy);
        });
	}

	/// <summary>
	/// Update currency text
	/// </summary>
	void UpdateCurrecy()
	{
		if (_hcText != null) 
		{
			_hcText.Text 	= Singleton.PlayerData.HardCurrency.ToString() ;
		}
	}
}
