/*
 * Creates popup screens by instantiating prefabs and initializing their main component, and tracks
 * generic PopupWindow instances in a static list. The five-argument CreatePopupWindow is the one
 * place this class adds to that list, and each window it builds gets a destroy delegate that
 * removes it again. During a mission each such window pauses gameplay, and removing the last
 * tracked window resumes it, so the list count drives both pausing and the getters. The most
 * recently added window is treated as the top one for z position and controller mapping.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.Localization;

public class PopupManager
{
	//------------------------------------------------------------------------------------------
	#region Handlers

	public static float GetNearPopupWindowPosition()
	{
		// Returns the smallest world z among tracked windows, starting from the first window's z,
		// or 1000 when none are tracked; for z values 5, -250 and 0 the loop yields -250.
		float result = _popupWindows.Count > 0 ? _popupWindows[0].transform.position.z : 1000.0f ;
		for(int i = 0; i < _popupWindows.Count; i++ )
		{
			if( _popupWindows[i].transform.position.z < result )
			{
				result = _popupWindows[i].transform.position.z;
		    }
		}
		return result;
	}
	
	#endregion
	//------------------------------------------------------------------------------------------
    #region Create

    public static PopupWindow CreatePopupWindow(string title, string customText, bool large = false)
    {
        // Routed through the OK variant with no delegate, then the OK button is removed, so the
        // window has no OK button at all.
        PopupWindow popupWindow = CreateOKPopupWindow(title, customText, null, large);
        popupWindow.RemoveOKButton();

        return popupWindow;
    }

    /// <summary>
    /// Same as the text form, but a GameObject is placed inside the window and the custom text is
    /// empty.
    /// </summary>
    public static PopupWindow CreatePopupWindow(string title, GameObject content, bool large = false)
    {
        PopupWindow popupWindow = CreateOKPopupWindow(title, content, null, large);
        popupWindow.RemoveOKButton();

        return popupWindow;
    }

    /// <summary>
    /// Passes null content, so nothing is reparented into the window; a null onOK means no OK
    /// delegate is attached.
    /// </summary>
    public static PopupWindow CreateOKPopupWindow(string title, string customText, GUIUtils.ButtonDelegate onOK = null, bool large = false)
    {
        return CreatePopupWindow(title, customText, null, onOK, large);
    }

    /// <summary>
    /// Passes an empty custom text together with the content object to the shared builder.
    /// </summary>
    public static PopupWindow CreateOKPopupWindow(string title, GameObject content, GUIUtils.ButtonDelegate onOK = null, bool large = false)
    {
        return CreatePopupWindow(title, string.Empty, content, onOK, large);
    }

    /// <summary>
    /// Shared builder behind the other CreatePopupWindow and CreateOKPopupWindow overloads; large
    /// selects the bigger prefab, and the returned window is already registered in _popupWindows.
    /// </summary>
    public static PopupWindow CreatePopupWindow(string title, string customText, GameObject content, GUIUtils.ButtonDelegate onOK, bool large)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(large ? @"Assets/Resources/GUI/Prefabs/Common/PopupLargeWindow.prefab" : @"Assets/Resources/GUI/Prefabs/Common/PopupWindow.prefab");
        PopupWindow popupWindow = go.GetComponent<PopupWindow>();

        // switch window depending on whether or not we're in game
        Utils.FindObject(go, "Regular").SetActive(!Utils.IsInMission);
        Utils.FindObject(go, "InMission").SetActive(Utils.IsInMission);

        popupWindow.Init();
        popupWindow.SetTitle(title);
        popupWindow.SetCustomText(customText);
        // Assigning transform.parent keeps the object's world position, so localPosition is reset
        // afterwards to put the content at the window's origin.
        if (content != null)
        {
            content.transform.parent = go.transform;
            content.transform.localPosition = Vector3.zero;
        }

        // With a null onOK nothing is registered here; the no-button overloads also remove the OK
        // button afterwards.
        if (onOK != null)
        {
            popupWindow.AddOnOKDelegate(onOK);
        }

        // in-game popup
        if (Utils.IsInMission)
        {
            // need a currency ticker
            MulticurrencyWidget currencyWidget = Utils.FindComponent<MulticurrencyWidget>(popupWindow.transform, "Currency");
            // The ticker gets the player's soft and hard currency as they are when the window is
            // created; this is the one SetValues call here.
            currencyWidget.SetValues(Singleton.PlayerData.SoftCurrency, Singleton.PlayerData.HardCurrency);

            // set layer for ingame
            Utils.SetLayerToRenderers(popupWindow.gameObject, Const.HUDLayer);

            // attach root
            popupWindow.transform.parent = Singleton.UI.UICamera.transform;

            // only the first one offset on z
            if (_popupWindows.Count == 0)
            {
                // The count is checked before this window is added to _popupWindows, so 0 means it
                // is the first tracked window; only that one is moved 250 units toward negative z
                // after being parented to the UI camera.
                Vector3 pos = popupWindow.transform.position;
                pos.z -= 250.0f;
                popupWindow.transform.position = pos;
            }

            // pause game
            GameplayRoot.PauseGame();
        }

        // The delegate captures this window so that its own entry is removed on destroy; pauses
        // are not counted, so every in-mission window calls PauseGame but ResumeGame runs once,
        // when the list empties.
        popupWindow.AddOnDestroyDelegate(delegate { OnDestroyPopupWindow(popupWindow); });

        // Appended at the end, so the last entry is the newest remaining window, which
        // ZPosActivePopups and OnMappingActiveElements treat as the top one.
        _popupWindows.Add(popupWindow);
        return popupWindow;
    }

    /// <summary>
    /// The axis-plans prefab is used when currencyAxis is true, and that branch alone forwards the
    /// flag, so it always receives true; the other branch shows the general insufficient-funds
    /// dialog with the item and required amount.
    /// </summary>
    public static void CreateInsufficientFundsPopup( InventoryShopItem item, bool currencyAxis, int requiredAmountMoney)
    {
        if(currencyAxis)
        {
            GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Store/InsufficientAxisPlans.prefab");
            InsufficientAxisPlans insufficientAxisPlans = go.GetComponent<InsufficientAxisPlans>();
            insufficientAxisPlans.Init( item, currencyAxis, requiredAmountMoney );
        }
        else
        {
            GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Store/InsufficientFunds.prefab");
            InsufficientFunds insufficientFunds = go.GetComponent<InsufficientFunds>();
            insufficientFunds.Init( item, requiredAmountMoney );
        }
    }

    /// <summary>
    /// Loads the equip screen and initializes it with the weapon; nothing is tracked in
    /// _popupWindows or returned to the caller.
    /// </summary>
    public static void CreateWeaponEquipScreen(PlayerWeaponData weapon)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/WeaponEquipScreen.prefab");
        WeaponEquipScreen weaponEquipScreen = go.GetComponent<WeaponEquipScreen>();
        weaponEquipScreen.Init(weapon);
    }

    /// <summary>
    /// The dialog prefab is instantiated first and then reparented into a button-less PopupWindow,
    /// so it is tracked and pauses a mission like any wrapped window; the dialog's callback closes
    /// the wrapper rather than the dialog object.
    /// </summary>
    public static void CreateBundlePackPopup(BundleShopItem bundleShopItem)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Store/BundlePackDialog.prefab");
        PopupWindow popupWindow = CreatePopupWindow(string.Empty, go, false);
        BundlePackDialog dialog = go.GetComponent<BundlePackDialog>();

        dialog.Init(bundleShopItem,
            delegate
            {
                popupWindow.Close();
            });
    }

    /// <summary>
    /// Wraps the tips dialog the same way, hides the wrapper's currency ticker, and passes the
    /// wrapper to the dialog's Init.
    /// </summary>
    public static void CreateEndlessTipsPopup()
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupTipsDialog.prefab");
        PopupWindow popupWindow = CreatePopupWindow(string.Empty, go, false);
        popupWindow.RemoveCurrency();
        PopupTipsDialog tipsDialog = go.GetComponent<PopupTipsDialog>();
        tipsDialog.Init(popupWindow);
    }

    /// <summary>
    /// The pause, options and debug menus are instantiated and initialized directly, not through
    /// CreatePopupWindow, so this class does not add them to _popupWindows.
    /// </summary>
    public static PauseMenu CreatePauseMenuPopup()
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupPauseMenu.prefab");
        PauseMenu pauseMenu = go.GetComponent<PauseMenu>();
        pauseMenu.Init();
        return pauseMenu;
    }
    
    public static GPOptions CreateGPlusOptions()
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/GPlusOptions.prefab");
        GPOptions gpOpetions = go.GetComponent<GPOptions>();
        gpOpetions.Init();
        return gpOpetions;
    }
    
    public static DebugMenu CreateDebugMenuPopup()
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupDebugMenu.prefab");
        DebugMenu debugMenu = go.GetComponent<DebugMenu>();
        debugMenu.Init();
        return debugMenu;
    }

    /// <summary>
    /// Both store overloads load the same prefab; this one calls the single-argument Init, and the
    /// other also forwards buyAndUse.
    /// </summary>
    public static InMissionStore CreateInGameStorePopup(List<ConsumableShopItem> consumableItems)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Common/InMissionStore.prefab");
        InMissionStore inMissionStore = go.GetComponent<InMissionStore>();
        inMissionStore.Init(consumableItems);
        return inMissionStore;
    }

    public static InMissionStore CreateInGameStorePopup(List<ConsumableShopItem> consumableItems, bool buyAndUse)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Common/InMissionStore.prefab");
        InMissionStore inMissionStore = go.GetComponent<InMissionStore>();
        inMissionStore.Init(consumableItems, buyAndUse);
        return inMissionStore;
    }

    /// <summary>
    /// A null inventoryItem instantiates nothing and returns null, so callers must check the
    /// result; otherwise the new object's localPosition is zeroed before Init.
    /// </summary>
    public static InMissionUpsell CreateUpsellPopup(InventoryShopItem inventoryItem, string title, int discount)
    {
        if (inventoryItem != null)
        {
            GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Common/InMissionUpsell.prefab");

            go.transform.localPosition = Vector3.zero;

            InMissionUpsell popup = go.GetComponent<InMissionUpsell>();
            popup.Init(inventoryItem, title, discount);
            return popup;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The win/lose, guaranteed-rewards and revive windows return nothing; the descriptor, where
    /// there is one, goes straight to Init.
    /// </summary>
    public static void CreateWinLoseWindow(PopupDescriptor descriptor)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupWinLoseMenu.prefab");
        WinLoseMenu winLoseMenu = go.GetComponent<WinLoseMenu>();
        winLoseMenu.Init(descriptor);
    }

    public static void CreateGuaranteedRewardsWindow(PopupDescriptor descriptor)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupGuaranteedRewards.prefab");
        PopupGuaranteedRewards guaranteedRewards = go.GetComponent<PopupGuaranteedRewards>();
        guaranteedRewards.Init(descriptor);
    }

    public static void CreateReviveWindow()
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupReviveMenu.prefab");
        PopupReviveMenu reviveMenu = go.GetComponent<PopupReviveMenu>();
        reviveMenu.Init();
    }

    /// <summary>
    /// The reward, campaign, daily bonus, prize and spy-sighting creators below follow the same
    /// load, GetComponent and Init sequence and return the initialized component.
    /// </summary>
    public static PopupStarsReward CreateRewardWindow(StarsRewardData.StarsRewardInfo info)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupStarsReward.prefab");
        PopupStarsReward popup = go.GetComponent<PopupStarsReward>();
        popup.Init(info);

        return popup;
    }
    
    public static PopupEndCampaign CreateEndCampaignWindow(MapView.EndCampaignInfo info)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupEndCampaign.prefab");
        PopupEndCampaign popup = go.GetComponent<PopupEndCampaign>();
        popup.Init(info);

        return popup;
    }

    public static PopupDailyBonus CreateDailyBonusWindow(int day)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupDailyBonus.prefab");
        PopupDailyBonus popup = go.GetComponent<PopupDailyBonus>();
        popup.Init(day);

        return popup;
    }

    public static void CreateGetFreeGoldOptionsWindow()
    {
        return;
    }

    public static PopupOneTimePrize CreateOneTimePrizeWindow(OneTimePrizeInfo info, bool unlock)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupOneTimePrize.prefab");
        PopupOneTimePrize popup = go.GetComponent<PopupOneTimePrize>();
        popup.Init(info, unlock);
        return popup;
    }

    public static PopupSpySightings CreateSpySightingWindow()
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupSpySightings.prefab");
        PopupSpySightings popup = go.GetComponent<PopupSpySightings>();
        popup.Init();
        return popup;
    }

    /// <summary>
    /// parentPopup defaults to null and is forwarded unchanged, so one PopupMisteryBox can be
    /// created with another as its parent.
    /// </summary>
    public static PopupMisteryBox CreateMisteryBoxWindow(MisteryBoxPopupState popupState, InventoryShopItem item, PopupMisteryBox parentPopup = null)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupMisteryBox.prefab");
        PopupMisteryBox popup = go.GetComponent<PopupMisteryBox>();
        popup.Init(popupState, item, parentPopup);
        return popup;
    }

    public static PopupDeliverMisteryBox CreateDeliverMisteryBoxWindow(MisteryBoxShopItem misteryBoxItem)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupDeliveryMisteryBox.prefab");
        PopupDeliverMisteryBox popup = go.GetComponent<PopupDeliverMisteryBox>();

        popup.Init(misteryBoxItem);

        return popup;
    }

    /// <summary>
    /// All four arguments, including the optional parent popup and the upgrade screen, are
    /// forwarded to Init unchanged.
    /// </summary>
    public static PopupAttemptUpgrades CreateAttemptUpgradesWindow(AttemptPopupState popupState, UpgradePoint point, PopupAttemptUpgrades parentPopup, UpgradeScreen screen)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupAttemptUpgrades.prefab");
        PopupAttemptUpgrades popup = go.GetComponent<PopupAttemptUpgrades>();
        popup.Init(popupState, point, parentPopup, screen);
        return popup;
    }

    /// <summary>
    /// Unlike its neighbours, this returns nothing; stars, campaign number and price go straight to
    /// the popup's Init.
    /// </summary>
    public static void CreateUnlockCampaignWindow(int stars, int campaignNumber, int price)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupUnlockCampaign.prefab");
        PopupUnlockCampaign popup = go.GetComponent<PopupUnlockCampaign>();
        popup.Init(stars, campaignNumber, price);
    }

    public static PopupBureauUnlock CreateUnlockBureauWindow(PlayerData.InitialGrantInfo info)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupBureauUnlock.prefab");
        PopupBureauUnlock popup = go.GetComponent<PopupBureauUnlock>();
        popup.Init(info);
        return popup;
    }                                                                                                                            

    public static PopupBureauInfo CreateBureauInfoWindow()
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupBureauInfo.prefab");
        PopupBureauInfo popup = go.GetComponent<PopupBureauInfo>();
        popup.Init();

        return popup;
    }

    public static LevelUpScreen CreateLevelUpWindow()
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/LevelUpScreen.prefab");
        LevelUpScreen popup = go.GetComponent<LevelUpScreen>();
        popup.Init();

        return popup;
    }

    /// <summary>
    /// The close button is removed, leaving the OK button, whose delegate loads the scene named
    /// boot.
    /// </summary>
    public static PopupWindow CreateCheckUpdateWarningWindow()
    {
        PopupWindow popup = CreatePopupWindow(Strings.GetString("Info"),Strings.GetString("New updates are ready, the game will be restarted."),null, () => {Application.LoadLevel("boot");}, false);
        popup.RemoveCloseButton();

        return popup;
    }

    /// <summary>
    /// The OK behaviour is set after creation through SetOnOKDelegate and opens the URL that
    /// ForcedUpdate.GetUpdateURL returns; the close button is removed.
    /// </summary>
    public static PopupWindow CreateForcedUpdateQuitWindow()
    {
        PopupWindow popup = CreatePopupWindow(Strings.GetString("Please Update"),Strings.GetString("The version you currently have installed is not up to date!\nPlease install the latest version of the game."),
                                     null, null, false);
        popup.RemoveCloseButton();
        popup.SetOnOKDelegate( () =>  Application.OpenURL(ForcedUpdate.GetUpdateURL()));

        return popup;
    }

    /// <summary>
    /// True only while the recommend counter is zero, that is before the first
    /// CreateForcedUpdateRecommendWindow call or after Resume.
    /// </summary>
    public static bool CanShowForcedUpdateRecommendWindow
    {
        get 
        {
                 return _forceUpdateRecommendWindowShowsCount == 0;
        }
    }

    /// <summary>
    /// Increments the counter before building the window, so CanShowForcedUpdateRecommendWindow
    /// turns false from the first call until Resume; this method does not check that property
    /// itself, so the limit applies only to callers that check it.
    /// </summary>
    public static PopupWindow CreateForcedUpdateRecommendWindow()
    {
                _forceUpdateRecommendWindowShowsCount ++;
        return CreatePopupWindow(Strings.GetString("Please Update"),Strings.GetString("The version you currently have installed is not up to date!\nPlease install the latest version of the game."),
                                 null,() => ComponentsSingleton.FollowUpgradeLink(), false);
        
    }

    public static void CreateSettingsWindow()
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupSettingsMenu.prefab");
        PopupSettingsMenu  menu = go.GetComponent<PopupSettingsMenu>();
        menu.Init();
    }

    /// <summary>
    /// The version name, a newline and the build tag fill the {0} slot of the IDS_ABOUT text, and
    /// the plugin licence text is appended after the formatted result.
    /// </summary>
    public static void CreateAboutWindow()
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/TextWindow.prefab");
        TextWindow window = go.GetComponent<TextWindow>();
		string stringAbout = string.Format(Strings.GetString("IDS_ABOUT"), AJavaTools.GameInfo.GetVersionName()+"\n"+Zenmetor.UnityBuildSystem.BuildInfo.buildTag);
		stringAbout+= Zenmetor.Plugins.AJavaTools_Private.Licensing.GetPluginsLicenses();
        window.Init(Strings.GetString("ABOUT"),stringAbout );
    }

    public static void CreateCreditsWindow()
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/TextWindow.prefab");
        TextWindow window = go.GetComponent<TextWindow>();
        window.Init(Strings.GetString("CREDITS"), Strings.GetString("IDS_CREDITS"));
    }

    /// <summary>
    /// The description key is chosen from the build type and set on the CustomText localization
    /// component before Init runs.
    /// </summary>
    public static RateMePopupWindow CreateRateMeWindow()
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/RateMePopupWindow.prefab");
        string rateMeDescriptionKey;

        if(AJavaTools.Properties.IsBuildGoogle())
        {
          rateMeDescriptionKey = "RATE_ME_DESCRIPTION_GOOGLE";
        }
        else
        {
          rateMeDescriptionKey = "RATE_ME_DESCRIPTION_AMAZON";
        }

        Utils.FindComponent<LocalizationComponent>(go, "CustomText").SetString(rateMeDescriptionKey);
        RateMePopupWindow window = go.GetComponent<RateMePopupWindow>();
        window.Init();

        return window;
    }

    /// <summary>
    /// noButtonDelegate is optional and is passed to Init as null when omitted.
    /// </summary>
    public static YesNoPopupWindow CreateYesNoPopupWindow(string title, string text, GUIUtils.ButtonDelegate yesButtonDelegate, GUIUtils.ButtonDelegate noButtonDelegate = null)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/YesNoPopupWindow.prefab");
        YesNoPopupWindow window = go.GetComponent<YesNoPopupWindow>();
        window.Init(title, text, yesButtonDelegate, noButtonDelegate);
        return window;
    }
    
    /// <summary>
    /// Returns the view without calling Init, so the caller must initialize it.
    /// </summary>
    public static BriefView CreateBriefViewPopup()
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Maps/MissionBriefView.prefab");
        BriefView view = go.GetComponent<BriefView>();
        return view;
    }

    public static void CreateBriefExplanationWindow(LevelBuilderUtility.LevelInfo levelInfo)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupBriefExplanation.prefab");
        PopupBriefExplanation popup = go.GetComponent<PopupBriefExplanation>();
        popup.Init(levelInfo);
    }

    /// <summary>
    /// Returns the PopupWindow found from the popup's object upward through
    /// Utils.GetComponentInParent, not the prize component; the two event windows below return
    /// their window the same way.
    /// </summary>
    public static PopupWindow CreateEndlessPremissionPrizeWindow()
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupEndlessPremissionPrizes.prefab");
        PopupEndlessPremissionPrizes popup = go.GetComponent<PopupEndlessPremissionPrizes>();
        popup.Init();
        return Utils.GetComponentInParent<PopupWindow>(popup.gameObject);
    }
    
    public static PopupWindow CreateEventStartWindow(GameEvent curEvent)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupEventPrizes.prefab");
        PopupEventPrizes popup = go.GetComponent<PopupEventPrizes>();
        popup.Init(curEvent);
        return Utils.GetComponentInParent<PopupWindow>(popup.gameObject);
    }

    public static PopupWindow CreateWinEventPrizeWindow(GameEvent.GameEventPrize prize, string eventNumber)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupWinEventPrize.prefab");
        PopupWinEventPrize popup = go.GetComponent<PopupWinEventPrize>();
        popup.Init(prize, eventNumber);
        return Utils.GetComponentInParent<PopupWindow>(popup.gameObject);
    }

    public static void CreateGetFreeCreditsScreen(uint freeCredits)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/GetFreeCreditsScreen.prefab");
        GetFreeCreditsScreen popup = go.GetComponent<GetFreeCreditsScreen>();
        popup.Init(freeCredits);
    }

    /// <summary>
    /// The PopupWindow returned here is whatever the popup's Init returns.
    /// </summary>
    public static PopupWindow CreateNoNetworkConnectionWindow()
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupLoseInternetConnection.prefab");
        PopupLoseInternetConnection popup = go.GetComponent<PopupLoseInternetConnection>();
        return popup.Init();
    }

    /// <summary>
    /// The score data, leaderboard, challenge and event flags, user scope and rank are all passed
    /// to Init unchanged.
    /// </summary>
    public static PopupUserInfo CreateUserInfoWindow(SocialHelper.ScoreInfo scoreInfo, long maxScore, string leaderboardID, bool challengeToFriend, bool onEvent, UnityEngine.SocialPlatforms.UserScope userScope, int playerRank)
    {
        GameObject go = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/GUI/Prefabs/Popups/PopupUserInfo.prefab");
        PopupUserInfo popup = go.GetComponent<PopupUserInfo>();
        popup.Init(scoreInfo, maxScore, leaderboardID, challengeToFriend, onEvent, userScope, playerRank);

        return popup;
    }

    #endregion
    //------------------------------------------------------------------------------------------
    #region Operations

    private static void OnDestroyPopupWindow(PopupWindow popupWindow)
    {
        // Removing a window that is not in the list leaves the list unchanged; ResumeGame runs
        // only when this removal empties the list during a mission, so it is skipped if the
        // mission has ended by then.
        if (_popupWindows.Count > 0)
        {
            _popupWindows.Remove(popupWindow);

            // reset pause when n-popups open/closed (ingame)
            if (_popupWindows.Count == 0 && Utils.IsInMission)
            {
                GameplayRoot.ResumeGame();
            }
        }
    }

    #endregion
    //------------------------------------------------------------------------------------------
    #region Getters methods

    public static bool IsPopupActive
    {
        // True while at least one window built by CreatePopupWindow is still tracked.
        get { return _popupWindows.Count > 0; }
    }


    public static int CountActivePopups
    {
        get { return _popupWindows.Count; }
    }

    /// <summary>
    /// Gives the z of the most recently added tracked window, or 0 when none are tracked; unlike
    /// GetNearPopupWindowPosition this is not the minimum, and its empty value is 0 rather than
    /// 1000.
    /// </summary>
    public static float ZPosActivePopups
    {
        get { if(_popupWindows!=null && _popupWindows.Count>0) return  _popupWindows[_popupWindows.Count-1].transform.position.z; else return 0;  }
    }

    /// <summary>
    /// Only resets the recommend-window counter, so CanShowForcedUpdateRecommendWindow becomes true
    /// again; tracked windows and the gameplay pause are not touched.
    /// </summary>
    public static void Resume()
    {
        _forceUpdateRecommendWindowShowsCount = 0;
    }

    #endregion
    //---------------------------------------------------------------------------------
    #region Debug

    public static void LoggingDebugInfo()
    {
        int countAll = _popupWindows != null ? _popupWindows.Count : 0;
        foreach(PopupWindow popWin in _popupWindows)
        {
            if(popWin != null)
            {
            }
        }
    }

    #endregion
    //----------------------------------------------------------------------------------
    #region Mapping

    public static List<BaseControlledElement> OnMappingActiveElements()
    {
        // Outside gameplay a second tracked window is needed, so with gameplay not started and one
        // window open this returns an empty list; once gameplay has started, any tracked window
        // counts and the last one added supplies the elements.
        List<BaseControlledElement> result = new List<BaseControlledElement>();
        if((_popupWindows.Count > 0 && GameplayRoot.IsGameplayStarted) || (_popupWindows.Count > 1 && !GameplayRoot.IsGameplayStarted))
        {
            result = _popupWindows[_popupWindows.Count-1].MappingActiveElements;
        }
        return result;
    }

    #endregion
    //------------------------------------------------------------------------------------------
    #region Fields

    static List<PopupWindow> _popupWindows = new List<PopupWindow>();
    /// <summary>
    /// Counts recommend-window creations since the last Resume; only whether it equals zero is ever
    /// checked.
    /// </summary>
    static int _forceUpdateRecommendWindowShowsCount = 0;

    #endregion
}
