/*
 * Shows the level-up popup. Awake increments the player's stored old level and uses the new value
 * as the level being rewarded. Init builds a plate pairing the first shop item unlocked at that
 * level with the level's hard-currency reward, pays that reward, and starts a sound sequence. The
 * single button opens the store scrolled to the unlocked item; when no item is unlocked, it reads
 * "CONTINUE" and only closes the popup. OnDestroy resumes other sounds if the sound sequence was
 * still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelUpScreen : MonoBehaviour
{
    InventoryShopItem _unlockedItem;
    PopupWindow _mainPopup;
    StoreScreen _storeScreen;
    UIButton _storeButton;
    MapFlowScript _flow;
    /// <summary>
    /// True while PlayLevelUpSound has other sounds paused. OnDestroy reads it so sounds are
    /// resumed even if the coroutine is cut short.
    /// </summary>
    bool _levelUpCoroutine;
    int _numberOfLevelReward = 1;
    readonly List<ControllerManager.MappingInfo> _mappingInfo;

    public LevelUpScreen()
    {
        _mappingInfo = new List<ControllerManager.MappingInfo>
        {
            new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "StoreButton", "StoreButton")
        };
    }

    void Awake()
    {
        PlayerData py = Singleton.PlayerData;
        // Each instance increments OldLevel once, so consecutive screens reward consecutive
        // levels: starting from OldLevel 3, the first screen rewards level 4 and the second level
        // 5.
        py.OldLevel++;
        _numberOfLevelReward = py.OldLevel;
        _storeScreen = MapFlowScript.StoreScreen;
        _flow = MapFlowScript.MapFlow;
    }

    public void Init()
    {
        _mainPopup = PopupManager.CreatePopupWindow(string.Empty, gameObject, false);
        _mainPopup.RemoveOKButton();
        _mainPopup.RemoveCurrency();
        _mainPopup.RemoveCloseButton();
        InitUnlockedItem();
        InitButton();

        // Each screen pays the reward of its own level, so with several levels gained each one is
        // paid once. With no entry for this level, Find returns null and the call below throws.
        PlayerData.LevelUPReward reward =
           Singleton.PlayerData.LevelsHCReward.Find(rew => rew.Level == _numberOfLevelReward);

        // Get the level up reward
        Singleton.PlayerData.AddHardCurrency((int)reward.HardReward, PlayerData.HCSource.LevelUpReward, "LevelUp Reward", "CREDIT_IN_GAME_AWARD");
        
        StartCoroutine(PlayLevelUpSound());
    }

    /// <summary>
    /// Pauses other sounds, plays the level-up sound after 1 second, and resumes the other sounds 5
    /// seconds later, 6 seconds after the start.
    /// </summary>
    IEnumerator PlayLevelUpSound()
    {
        _levelUpCoroutine = true;
        Singleton.SoundManager.PauseSounds();

        yield return new WaitForSeconds(1);
        Singleton.SoundManager.PlaySound(SoundManager.LEVEL_UP_SOUND);

        yield return new WaitForSeconds(5);
        Singleton.SoundManager.ResumeSounds();
        _levelUpCoroutine = false;
    }

    void OnDestroy()
    {
        if (_unlockedItem != null)
        {
            _unlockedItem.RemoveOnPurchaseDelegate(OnItemPurchased);
        }
        if (_levelUpCoroutine)
        {
            Singleton.SoundManager.ResumeSounds();
        }
    }

    void InitUnlockedItem()
    {
        _unlockedItem = GetFirstUnlockedShopItem(_numberOfLevelReward);
        //Set reward to create the plate
        CurrencyShopItem item = new CurrencyShopItem();
        item.id = "medium_glucredits_pack";
        item.amount = Singleton.PlayerData.LevelsHCReward.Find(lev => lev.Level == _numberOfLevelReward).HardReward;

        Transform unlockItemHolder = Utils.FindTransform(transform, "UnlockItem");
        GameObject plateObject = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/LevelUpPlate.prefab");
        plateObject.transform.parent = unlockItemHolder;
        plateObject.transform.localPosition = Vector3.zero;
        InventoryStoreFrontItemPlate plate = plateObject.GetComponent<InventoryStoreFrontItemPlate>();
        plate.DoubleInit(_unlockedItem, item, false, false);

        // The title key depends on whether an item is unlocked at this level.
        if (_unlockedItem != null)
        {
            Utils.InitSpriteText(unlockItemHolder, "Title/Text", Zenmetor.Localization.Strings.GetString("NEW ITEM UNLOCKED:"));
        }
        else
        {
            Utils.InitSpriteText(unlockItemHolder, "Title/Text", Zenmetor.Localization.Strings.GetString("NEW ITEM UNLOCKED2:"));
        }
        TextScale ts = Utils.FindComponent<TextScale>(unlockItemHolder, "Text");
        if (ts != null)
        {
            ts.Scale();
        }

        if (_unlockedItem != null)
        {
            // When an item is unlocked, the plate's own buy/equip button is removed, leaving the
            // store button as the only action.
            BuyEquipEquippedHandler equipButton = plate.GetComponentInChildren<BuyEquipEquippedHandler>();
            if (equipButton != null)
            {
                Destroy(equipButton.gameObject);
            }
        }
    }

    /// <summary>
    /// Switches the store button to a plain close: it is relabelled "CONTINUE" and unhooked first,
    /// so the store-opening handler no longer runs alongside the new one.
    /// </summary>
    void OnItemPurchased(InventoryShopItem item)
    {
        if (_storeButton != null)
        {
            _storeButton.gameObject.GetComponent<CompositeButton>().SetCaptionText(Zenmetor.Localization.Strings.GetString("CONTINUE"));
            GUIUtils.UnHookButton(_storeButton);
            GUIUtils.HookButton(_storeButton, delegate
            {
                _mainPopup.Close();
            });
        }
    }

    void InitButton()
    {
        _storeButton = Utils.FindComponent<UIButton>(gameObject, "StoreButton");
        if (_unlockedItem != null)
        {
            GUIUtils.HookButton(_storeButton, delegate
            {
                // Records a tutorial step only while the tutorial is forcing a purchase.
                if (TutorialHelper.IsForcingPurchase)
                {
                    GameAnalytics.TutorialStepT("Leave_LevelUp_popup");
                    GameAnalyticsKontagent.ToutorialStepCompleted("Leave_LevelUp_popup");
                }
                if (_storeScreen != null)
                {
                    // The scroll target is set before the store view is opened. With no store
                    // screen, only the scroll is skipped.
                    _storeScreen.ScrollToItem(_unlockedItem);
                }
                StartCoroutine(_flow.GoToView(MapFlowScript.TypeView.Store, false));
                _mainPopup.Close();
            });
        }
        else
        {
            _storeButton.gameObject.GetComponent<CompositeButton>().SetCaptionText(Zenmetor.Localization.Strings.GetString("CONTINUE"));
            GUIUtils.HookButton(_storeButton, delegate
            {
                _mainPopup.Close();
            });
        }
        BaseControlledElement be = ControllerManager.GetControlledElementFromObject(_storeButton.name, _storeButton, _mappingInfo);
        if (be != null)
        {
            _mainPopup.ControlledElements.Add(be);
        }
    }

    /// <summary>
    /// Returns the first item, in group and then reference order, whose unlockLevel equals level
    /// exactly. Returns null when none matches, which makes the button a plain "CONTINUE" close.
    /// </summary>
    InventoryShopItem GetFirstUnlockedShopItem(int level)
    {
        foreach (ShopConfigGroup group in Singleton.ShopData.shopConfig.groups)
        {
            if (group.itemRefs != null)
            {
                foreach (ShopConfigGroup.Reference shopConfigRef in group.itemRefs)
                {
                    InventoryShopItem item = shopConfigRef.item as InventoryShopItem;
                    if (item != null && item.unlockLevel == level)
                    {
                        return item;
                    }
                }
            }
        }
        return null;
    }
}
