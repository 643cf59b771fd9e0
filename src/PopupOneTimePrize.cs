/*
 * Builds and fills a one-time prize popup, either unlocking a shop item or paying out soft or hard
 * currency, and saves which prize year was shown. Awake caches the store screen and map flow from
 * MapFlowScript statics, so Init has to run after Awake. Init creates the PopupWindow around this
 * object and sets the occasion and anniversary texts. In the unlock case it places an item plate
 * and removes the gold panel; otherwise it credits the currency and lays out the icon and amount.
 * It then adds the prize image and writes a cached key for the event.
 */
using UnityEngine;
using Zenmetor.Localization;
using System.Collections.Generic;

public class PopupOneTimePrize : MonoBehaviour
{
    StoreScreen _storeScreen = null;
    MapFlowScript _flow = null;
    /// <summary>
    /// Ties a controller A press to the ContinueButton, so a gamepad can confirm the popup like a
    /// tap.
    /// </summary>
    readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>
    {
        new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "ContinueButton", "ContinueButton")
    };

    private void Awake()
    {
        _storeScreen = MapFlowScript.StoreScreen;
        _flow = MapFlowScript.MapFlow;
    }

    public void Init(OneTimePrizeInfo prize, bool unlock)
    {
		// make the popup
        string title = string.Empty;
        // The title stays empty. The OK, currency and close buttons are removed further down,
        // which leaves the continue button as the popup's only exit.
        PopupWindow mainPopup = PopupManager.CreatePopupWindow(title, gameObject, false);

        Transform dataParentT = transform.FindChild("Offset");
        Transform anniversaryT = dataParentT.FindChild("Anniversary");
        Transform occaisionT = dataParentT.FindChild("Occasion");
        Transform goldT = dataParentT.FindChild("GiveMoney");
        Transform rewardInfoT = goldT.FindChild("RewardOffset");
        Transform itemPlateParentT = dataParentT.FindChild("ItemPlateOffset");
		
        string occaisionStr = Strings.GetString(prize.occaisionId);
        // Every SpriteText under Occasion gets the same localized string and is then rescaled, so
        // each of them needs a TextScale component.
        SpriteText[] occaisionSTs = occaisionT.GetComponentsInChildren<SpriteText>();
        for (int i = 0; i < occaisionSTs.Length; ++i)
        {
            occaisionSTs[i].Text = occaisionStr;
            occaisionSTs[i].transform.GetComponent<TextScale>().Scale();
        }

        InventoryShopItem unlockedItem = null;
        if (unlock)
        {
            // Only the unlock path fills unlockedItem. The continue handler reads it later through
            // its closure.
            unlockedItem = Singleton.ShopData.GetUnlockedItem(prize.weaponId);
            GameObject itemPlateGO = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/StarRewardPlate.prefab");
            itemPlateGO.transform.parent = itemPlateParentT;
            itemPlateGO.transform.localPosition = Vector3.zero;

            InventoryStoreFrontItemPlate frontItemPlate = itemPlateGO.GetComponent<InventoryStoreFrontItemPlate>();
            frontItemPlate.Init(unlockedItem, false, false);
            // Destroy takes effect at the end of the frame, so the searches under rewardInfoT
            // further down still find their children during this call.
            Destroy(goldT.gameObject);
        }

		// continue button
        UIButton continueButton = Utils.FindComponent<UIButton>(transform, "ContinueButton");
        if (continueButton != null)
        {
            if (unlock)
            {
                LocalizationComponent[] ST = continueButton.GetComponentsInChildren<LocalizationComponent>();
                for (int i = 0; i < ST.Length; ++i)
                {
                    ST[i].SetString("CHECK IT OUT");
                }
            }

            // The handler captures unlock and unlockedItem. When unlocking, it scrolls the store
            // to the item if a store screen was cached, then starts the switch to the Store view.
            // In both cases it closes the popup afterwards.
            GUIUtils.HookButton(continueButton, delegate()
            {
                if (unlock)
                {
                    if (_storeScreen != null)
                    {
                        _storeScreen.ScrollToItem(unlockedItem);
                    }
                    StartCoroutine(_flow.GoToView(MapFlowScript.TypeView.Store, false));
                }

                mainPopup.Close();
            });

            BaseControlledElement element = ControllerManager.GetControlledElementFromObject(continueButton.name, continueButton, _mappingInfo);
            if (element != null)
            {
                mainPopup.ControlledElements.Add(element);
            }
        }

        mainPopup.RemoveOKButton();
        mainPopup.RemoveCurrency();
        mainPopup.RemoveCloseButton();

        // The year count is the plain difference, so a currentYear 3 above anniversary gives 3.
        // That number fills the ANNIVERSARY format and is also the value saved at the end.
        int numYears = prize.currentYear - prize.anniversary;
        SpriteText ST1 = Utils.FindComponent<SpriteText>(anniversaryT.gameObject, "text");
        ST1.Text = Strings.GetStringFormat("ANNIVERSARY", numYears);
        ST1.transform.GetComponent<TextScale>().Scale();

        PackedSprite hcPS = Utils.FindComponent<PackedSprite>(rewardInfoT, "HcImage");
        PackedSprite scPS = Utils.FindComponent<PackedSprite>(rewardInfoT, "ScImage");

        // The currency is credited right here in Init, so each call to Init with unlock false pays
        // the reward once more.
        if (!unlock)
        {
			// if its gold
            PackedSprite goldPS = null;
            // Only the exact value "soft" gives soft currency. Any other value, null included,
            // gives hard currency. The unused currency sprite is destroyed.
            if (prize.currency == "soft")
            {
                Singleton.PlayerData.AddSoftCurrency(prize.countReward, "One Time Prize", "CREDIT_SC");
                goldPS = scPS;
                Destroy(hcPS.gameObject);
            }
            else
            {
                Singleton.PlayerData.AddHardCurrency(prize.countReward, PlayerData.HCSource.OneTimePrize, "One Time Prize", "CREDIT_IN_GAME_AWARD");
                goldPS = hcPS;
                Destroy(scPS.gameObject);
            }
			
            SpriteText ST2 = Utils.FindComponent<SpriteText>(rewardInfoT.gameObject, "Numbers");
            ST2.Text = string.Format("{0}", prize.countReward);

            float baseX = goldPS.width / 2.0f;
            // With an icon width of 40 and a text width of 60, the total width is 106. The icon
            // goes to 20 - 53 = -33 and the text to 20 + 6 + 30 - 53 = 3.
            float width = goldPS.width + ST2.TotalWidth + 6.0f;

            goldPS.transform.localPosition = Vector3.right * (baseX - width / 2.0f);

            baseX = (goldPS.width / 2.0f) + 6.0f + (ST2.TotalWidth / 2.0f);
            ST2.transform.localPosition = Vector3.right * (baseX - width / 2.0f);

            // The icon id has to resolve to a CurrencyShopItem. Its FullPrefab is placed under
            // RewardIconOffset on the GUI layer.
            CurrencyShopItem goldShopItem = Singleton.ShopData.shopConfig.FindItemById(prize.iconId) as CurrencyShopItem;
            GameObject rewardItemGO = Utils.LoadAndInstantiateAssetByPath(goldShopItem.FullPrefab);
            rewardItemGO.transform.parent = Utils.FindTransform(dataParentT, "RewardIconOffset");
            rewardItemGO.transform.localPosition = Vector3.zero;
            Utils.SetLayerToRenderers(rewardItemGO, Const.GUILayer);
        }

        GameObject imageGO = Utils.LoadAndInstantiateAssetByPath(prize.prefab);
        imageGO.transform.parent = Utils.FindTransform(dataParentT, "IconOffset");
        imageGO.transform.localPosition = Vector3.zero;
        Utils.SetLayerToRenderers(imageGO, Const.GUILayer);
		
        // The key prefix depends on the mode, SeasonStoreInfo for unlocks and OneTimePrize for
        // currency, with one key per eventId. Flush runs right after the write.
        if (unlock)
        {
            StorageManagerCached.WriteCached(string.Format("SeasonStoreInfo.{0}", prize.eventId), numYears);
            StorageManagerCached.Flush();
        }
        else
        {
            StorageManagerCached.WriteCached(string.Format("OneTimePrize.{0}", prize.eventId), numYears);
            StorageManagerCached.Flush();
        }
    }
}
