/*
 * Shows the revive popup that appears when the player goes down, with a different layout for
 * endless mode and for the other modes. Init picks the first revive shop item, builds the
 * PopupWindow and keeps only the matching layout branch. Outside endless mode, a hard-currency
 * label stays in sync through a PlayerData delegate that is removed when the popup closes. In
 * endless mode it fills in the wave number, the revives left, the next special prize and a score
 * recap. The buy button spends a stored revive and sends PlayerRevive. The die button closes out
 * the attempt in a way that depends on the gameplay type, and controller A and B are mapped onto
 * these two buttons.
 */
using System.Collections;
using System.Collections.Generic;
using Syleren.AIHuman;
using UnityEngine;

public class PopupReviveMenu : MonoBehaviour
{
    /// <summary>
    /// The popup is created in Init and is closed by the buy, die and scene-loading paths.
    /// </summary>
    PopupWindow     _mainPopup = null;
    /// <summary>
    /// Set only outside endless mode. While it is null, UpdateCurrecy does nothing.
    /// </summary>
    SpriteText      _hcText = null;
    readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>
    {
        new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "BuyButton", "BuyButton"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.B, ControlledActions.ActionState.Down, "DieButton", "DieButton"),
    };

    public void Init()
    {
        List<ConsumableShopItem> reviveShopItemsList = Singleton.MiscellaneousManager.FindReviveShopItems();
        // Takes the first entry without a check, so the lookup must return at least one revive
        // item or this line throws.
        ConsumableShopItem item = reviveShopItemsList[0];

        // Endless mode gets no title. Every other mode gets the localized "Gravely wounded", in
        // upper case and later colored red.
        string titleStr = GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_ENDLESS ? string.Empty : Zenmetor.Localization.Strings.GetString("Gravely wounded");
        _mainPopup = PopupManager.CreatePopupWindow(titleStr.ToUpper(), gameObject, false);
        _mainPopup.RemoveCloseButton();
        _mainPopup.RemoveCurrency();

        Transform arcadeT = Utils.FindTransform(transform, "Normal");
        Transform endlessT = Utils.FindTransform(transform, "Endless");

        if (GameplayRoot.GameplayType != EGamePlayType.GAMEPLAY_ENDLESS)
        {
            _mainPopup.SetTitleColor(Color.red);

            if (endlessT != null)
            {
                Destroy(endlessT.gameObject);
            }

            SpriteText ST = Utils.FindComponent<SpriteText>(transform, "CustomText");
            ST.Text = Zenmetor.Localization.Strings.GetString("IDS_REVIVE");
            _hcText = Utils.FindComponent<SpriteText>(transform, "HardCurrencyText");
            UpdateCurrecy();
            // Registered here so the balance updates whenever currency changes, for example after
            // a purchase while the popup is open. The close delegate further down removes it.
            Singleton.PlayerData.AddCurrencyChangedDelegate(UpdateCurrecy);
        }
        else
        {
            if (endlessT != null)
            {
                int waveCount = GameStatistic.GetValueInt("wave_number");

                if (arcadeT != null)
                {
                    Destroy(arcadeT.gameObject);
                }

                SetWaveNumber(endlessT, waveCount);

                Utils.InitSpriteText(endlessT, "ReviveCountText", Zenmetor.Localization.Strings.GetStringFormat("REVIVES REMAINING", WinLoseProcessor.ReviveCount));

                SetSpecialPrize(endlessT);
                // Passes one less than the wave_number statistic, so a stat of 5 makes the
                // max-score lookups in SetRecapItems use 4.
                SetRecapItems(endlessT, waveCount - 1);
            }
        }

        List<StringControlledElement> controlledElements = new List<StringControlledElement>();
        BuyEquipEquippedHandler buyButton = Utils.FindComponent<BuyEquipEquippedHandler>(transform, "BuyButton");
        if (buyButton != null)
        {
            buyButton.Init(item, null);
            // With stored revives, it uses one, closes the popup and sends PlayerRevive.
            // ReviveCount is lowered only while above zero, so it never goes below 0. With no
            // revives, only the analytics call runs and the popup stays open.
            buyButton.BuyButtonDelegate += delegate()
            {
                Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);

                if (Singleton.PlayerData.RevivesAmount > 0)
                {
                    GameAnalytics.ReviveUsed();
                    Singleton.PlayerData.RevivesAmount--;
                    _mainPopup.Close();

                    if (WinLoseProcessor.ReviveCount > 0)
                    {
                        WinLoseProcessor.ReviveCount--;
                    }

                    GameMessenger.Send(GameMessenger.Messages.PlayerRevive);
                }
                else
                {
                    GameAnalytics.AddCurrency("Revive");
                }
            };

            // Collects the buy button's active elements so they can be mapped to controller
            // actions with the die button's element.
            controlledElements.AddRange(buyButton.GetActiveElements());
        }

        UIButton dieButton = Utils.FindComponent<UIButton>(transform, "DieButton");

        if (dieButton != null)
        {
            GUIUtils.HookButton(
                dieButton,
                delegate()
                {
                    // Reports the failure and clears the spy mission before the switch, so this
                    // runs for every gameplay type.
                    GameAnalyticsKontagent.MissionFailed("dead", false);

                    // In case of SpyVsSpy we should remove current mission as failed
                    SpyMissionHelper.SetCheckedMission(false, true);

                    switch (GameplayRoot.GameplayType)
                    {
                        // The default block covers every type except campaign. It closes the popup
                        // and counts a wave-group failure. Endless then returns to the maps scene
                        // with the Endless start view, and arcade opens a win/lose window from the
                        // descriptor. Any other type stops after closing.
                        default :
                        {
                            _mainPopup.Close();

                            // open lose window
                            PopupDescriptor popupDesc = new PopupDescriptor();
                            {
                                popupDesc.title = string.Empty;
                                popupDesc.showButtonRestart = true;
                                popupDesc.showButtonRevive = false;
                                Singleton.PlayerData.IncreaseNumberOfWaveGroupFails();

                                // The descriptor's popup type follows the level's recap layout:
                                // the airplane layout picks PopupAirPlane, anything else picks
                                // PopupDefault.
                                popupDesc.type = LevelRoot.RecapLayout == RecapLayout.AirPlaneRecapLayout ? PopupType.PopupAirPlane : PopupType.PopupDefault;
                                switch (GameplayRoot.GameplayType)
                                {
                                    case EGamePlayType.GAMEPLAY_ENDLESS :
                                    {
                                        MapFlowScript.StartView = MapFlowScript.TypeView.Endless;
                                        Loading loading = Loading.LoadScene("maps", "LoadingScreenSuccess", true, HintMessageType.Factoid);
                                        break;
                                    }
                                    case EGamePlayType.GAMEPLAY_ARCADE :
                                    {
                                        PopupManager.CreateWinLoseWindow(popupDesc);
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                        // In campaign mode the popup is hidden by scaling it to zero instead of
                        // being closed. The real Close happens in WaitAndLoadScene once the upsell
                        // is gone.
                        case EGamePlayType.GAMEPLAY_CAMPAIGN :
                        {
                            // return to the map view of the game
                            _mainPopup.transform.localScale = Vector3.zero;
                            GameMessenger.Send(GameMessenger.Messages.ShowUpsell, false);
                            Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);
                            StartCoroutine(WaitAndLoadScene());
                            break;
                        }
                    }
                }
            );

            controlledElements.Add(new StringControlledElement(dieButton.name, dieButton));
        }

        // Registered in every mode, though the delegate is only added outside endless mode.
        _mainPopup.AddOnCloseDelegate(delegate()
            {
                Singleton.PlayerData.RemoveCurrencyChangedDelegate(UpdateCurrecy);
            }
        );

        // The A and B mappings are matched to the collected elements by name. Only a non-empty
        // result is added to the popup.
        List<BaseControlledElement> mappedElements = ControllerManager.ParseListToControlledElements(controlledElements, _mappingInfo);

        if ((mappedElements != null) && (mappedElements.Count > 0))
        {
            _mainPopup.MappingActiveElements.AddRange(mappedElements);
        }
    }

    /// <summary>
    /// Checks once per frame until no InMissionUpsell exists, then closes the popup and loads the
    /// maps scene on the Store view.
    /// </summary>
    IEnumerator WaitAndLoadScene()
    {
        while (InMissionUpsell.Exist)
        {
            yield return null;
        }

        _mainPopup.Close();

        MapFlowScript.StartView = MapFlowScript.TypeView.Store;
        HintMessageType hintType = HintMessageType.None;

        // The cause of death stored as the "dead" statistic picks both the loading hint and the
        // store section to open. For a cause not listed, the hint stays None and StoreStart keeps
        // whatever value it already had.
        switch (GameStatistic.GetValueString("dead"))
        {
            case "Tank":
                {
                    hintType = HintMessageType.DeathFromTank;
                    MapFlowScript.StoreStart = "anti_tank";
                    break;
                }
            case "Fighter":
                {
                    hintType = HintMessageType.DeathFromPlane;
                    MapFlowScript.StoreStart = "powerups";
                    break;
                }
            case "Grenade":
                {
                    hintType = HintMessageType.DeathFromGrenade;
                    MapFlowScript.StoreStart = "armor";
                    break;
                }
            case "Bullet":
                {
                    hintType = HintMessageType.DeathFromBullet;
                    MapFlowScript.StoreStart = "powerups";
                    break;
                }
            case "Mine":
                {
                    hintType = HintMessageType.DeathFromMine;
                    MapFlowScript.StoreStart = "armor";
                    break;
                }
        }

        Loading.LoadScene("maps", "LoadingScreenFail", true, hintType);
        yield break;
    }

    void SetSpecialPrize(Transform parentT)
    {
        // Reads the current sub-wave by the spawner's index, so that index has to be within
        // SubWaveInfos.
        EndlessManager.SubWaveInfo currentSubWaveInfo = Singleton.EndlessManager.SubWaveInfos[AIHumanSpawnerEndless.CurrentWaveIndex];

        Transform prizeParentT = parentT.FindChild("SpecialPrizeOffset");

        if (prizeParentT != null)
        {
            Transform prizeT = prizeParentT.FindChild("IconOffset");

            if (prizeT != null)
            {
                string itemName = currentSubWaveInfo.itemRewardId;

                InventoryShopItem shopItem = null;
                if (itemName != string.Empty)
                {
                    shopItem = Singleton.ShopData.shopConfig.FindItemById(itemName) as InventoryShopItem;
                }

                EndlessManager.SubWaveInfo nextWaveInfo = null;
                int waveNumber = 0;

                // If the current sub-wave has no reward, or its reward is already bought, the list
                // is scanned from the start. waveNumber counts nextWave flags up to and including
                // the first sub-wave whose reward item is not yet bought.
                if ((shopItem == null || shopItem.IsPurchaised()))
                {
                    List<EndlessManager.SubWaveInfo> waveClone = new List<EndlessManager.SubWaveInfo>(Singleton.EndlessManager.SubWaveInfos);

                    foreach (EndlessManager.SubWaveInfo info in waveClone)
                    {
                        if (info.nextWave == true)
                        {
                            waveNumber++;
                        }

                        // When the scan finds nothing, shopItem is left as the last item looked
                        // up, which is null or bought. The check below then fails and the prize
                        // block is destroyed.
                        if (info.itemRewardId != string.Empty)
                        {
                            shopItem = Singleton.ShopData.shopConfig.FindItemById(info.itemRewardId) as InventoryShopItem;
                            if ((shopItem != null) && !shopItem.IsPurchaised())
                            {
                                nextWaveInfo = info;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // With an unbought reward on the current sub-wave, this counts nextWave flags
                    // from index 0 through the current index. With flags at 0, 3 and 6 and current
                    // index 4, waveNumber is 2.
                    for (int i = 0; i <= AIHumanSpawnerEndless.CurrentWaveIndex; ++i)
                    {
                        if (Singleton.EndlessManager.SubWaveInfos[i].nextWave == true)
                        {
                            waveNumber++;
                        }
                    }
                }

                // Shows the reduced prefab and the "next reward at wave" text, then returns early
                // so the prize block is kept.
                if (shopItem != null && !shopItem.IsPurchaised())
                {
                    GameObject rewardObj = Utils.LoadAndInstantiateAssetByPath(shopItem.ReducedPrefab);
                    rewardObj.transform.parent = prizeT;
                    rewardObj.transform.localPosition = Vector3.zero;
                    Utils.SetLayerToRenderers(rewardObj, Const.GUILayer);

                    SpriteText description = Utils.FindComponent<SpriteText>(prizeParentT, "NextWaveText");
                    if (description != null)
                    {
                        description.Text = Zenmetor.Localization.Strings.GetStringFormat("NEXT REWARD AT WAVE", waveNumber, shopItem.LocalizatedName);
                        TextScale ts = description.GetComponent<TextScale>();
                        if (ts != null)
                        {
                            ts.Scale();
                        }
                    }

                    return;
                }
            }

            // Reached when there is no IconOffset or no unbought reward, and removes the whole
            // SpecialPrizeOffset block.
            Destroy(prizeParentT.gameObject);
        }
    }

    void SetWaveNumber(Transform parentT, int numberWave)
    {
        Utils.InitSpriteText(parentT, "CurrentWaveNumber", Zenmetor.Localization.Strings.GetStringFormat("WAVE NUM", numberWave));
    }

    int CalculateRemaningEnemies()
    {
        // Walks the sub-waves in order. The flag is set only after the current entry has been
        // checked, so counting starts with the sub-wave after it and stops before the next one
        // flagged nextWave.
        EndlessManager.SubWaveInfo currentSubWaveInfo = Singleton.EndlessManager.SubWaveInfos[AIHumanSpawnerEndless.CurrentWaveIndex];

        int enemiesCount = 0;
        bool currentWaveFounded = false;

        foreach (EndlessManager.SubWaveInfo subWave in Singleton.EndlessManager.SubWaveInfos)
        {
            if (currentWaveFounded)
            {
                if (subWave.nextWave)
                {
                    break;
                }

                EndlessManager.EnemySetInfo pairDivider = Singleton.EndlessManager.EnemiesInfo.Find(delegate(EndlessManager.EnemySetInfo sets)
                    {
                        return sets.id == subWave.enemyID;
                    }
                );
                if (pairDivider != null)
                {
                    int enemyCount = 0;
                    foreach (EndlessManager.EnemyBaseInfo subSubWave in pairDivider.enemyBaseInfos)
                    {
                        enemyCount += subSubWave.squadData.EnemySettings.Length;
                    }
                    // Each counted sub-wave adds the average squad size across its enemy set's
                    // base infos, with integer division. Base infos with 3 and 4 enemies add 7 / 2
                    // = 3.
                    enemiesCount += enemyCount / pairDivider.enemyBaseInfos.Count;
                }
            }

            if (subWave.id == currentSubWaveInfo.id)
            {
                currentWaveFounded = true;
            }
        }

        // Adds every living human that is not an ally on the current stage to the enemies still to
        // be spawned.
        List<AIHumanBehaviour> notAllies = LevelRoot.CurrentStage.Hivemind.AllLivingHumans.FindAll(delegate(AIHumanBehaviour beh)
            {
                return !beh.Ally;
            }
        );

        if (notAllies != null)
        {
            enemiesCount += notAllies.Count;
        }

        return enemiesCount;
    }

    /// <summary>
    /// Runs only when the player exists and has a SurvivalScore. Recap children with other names
    /// are skipped in the first pass but still resized in the second.
    /// </summary>
    void SetRecapItems(Transform parentT, int waveNumber)
    {
        Transform recapT = Utils.FindTransform(parentT, "RecapOffset");

        if (PlayerRoot.Exist)
        {
            SurvivalScore surScore = PlayerRoot.Instance.gameObject.GetComponent<SurvivalScore>();

            if (surScore != null)
            {
                // Holds the character size of the last text measured after scaling, or 10 if none
                // was measured. The second loop applies it to every recap text so they all share
                // one size.
                float textScale = 10.0f;

                for (int i = 0; i < recapT.childCount; ++i)
                {
                    Transform childT = recapT.GetChild(i);

                    int iValue = 0;
                    bool newRecept = false;
                    bool found = true;

                    switch (childT.name)
                    {
                        case "CurrentScore":
                            iValue = surScore.GetCurrentWaveScore();
                            // A current wave score above the stored maximum for waveNumber counts
                            // as a new record. For example, 1200 against 1000 colors the count
                            // yellow and shows the badge.
                            if (iValue > (int)Singleton.EndlessManager.GetWaveMaxScore(waveNumber))
                            {
                                newRecept = true;
                            }
                            break;

                        case "HighScore":
                            iValue = surScore.GetCurrentWaveScore();
                            // HighScore shows the larger of the two values, so with 1200 against
                            // 1000 it shows 1200. If they are equal, it shows the stored maximum.
                            if (iValue <= (int)Singleton.EndlessManager.GetWaveMaxScore(waveNumber))
                            {
                                iValue = (int)Singleton.EndlessManager.GetWaveMaxScore(waveNumber);
                            }
                            break;

                        case "EnemiesRemaining":
                            iValue = CalculateRemaningEnemies();
                            break;

                        default:
                            found = false;
                            break;
                    }

                    if (found)
                    {
                        SpriteText valueST = childT.GetComponent<SpriteText>();
                        if (valueST != null)
                        {
                            TextScale tScale = valueST.GetComponent<TextScale>();
                            if (tScale != null)
                            {
                                tScale.Scale();
                            }

                            textScale = valueST.characterSize;
                        }

                        SpriteText countST = Utils.FindComponent<SpriteText>(childT.gameObject, "Count");
                        if (countST != null)
                        {
                            countST.Text = Utils.GetMoneyString(iValue);
                            TextScale tScale = countST.GetComponent<TextScale>();
                            if (tScale != null)
                            {
                                tScale.Scale();
                            }

                            if (newRecept)
                            {
                                countST.SetColor(Color.yellow);
                            }

                            textScale = countST.characterSize;
                        }

                        Transform newBadgeT = childT.FindChild("NewBadge");

                        if (newBadgeT != null)
                        {
                            if (countST != null)
                            {
                                // Places the badge to the right of the count text, with a gap of
                                // twice the character spacing. Its height and depth stay the same.
                                newBadgeT.position = new Vector3(countST.transform.position.x + countST.TotalWidth + countST.characterSpacing * 2.0f, newBadgeT.position.y, newBadgeT.position.z);
                            }

                            // The badge is moved to the GUI layer for a new record and to the
                            // default layer otherwise, instead of being shown or hidden directly.
                            if (newRecept)
                            {
                                Utils.SetLayerToRenderers(newBadgeT.gameObject, Const.GUILayer);
                            }
                            else
                            {
                                Utils.SetLayerToRenderers(newBadgeT.gameObject, Const.DefaultLayer);
                            }
                        }
                    }
                }

                for (int i = 0; i < recapT.childCount; ++i)
                {
                    Transform childT = recapT.GetChild(i);

                    SpriteText descST = childT.GetComponent<SpriteText>();
                    if (descST != null)
                    {
                        descST.SetCharacterSize(textScale);
                    }

                    SpriteText countST = Utils.FindComponent<SpriteText>(childT.gameObject, "Count");
                    if (countST != null)
                    {
                        countST.SetCharacterSize(textScale);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes the hard-currency balance into the label. It is called once in Init and then on every
    /// currency change until the popup closes.
    /// </summary>
    void UpdateCurrecy()
    {
        if (_hcText != null)
        {
            _hcText.Text = Singleton.PlayerData.HardCurrency.ToString();
        }
    }

    void Update()
    {
        // Every tap-anywhere release on this screen is reported to analytics with the touch
        // position and the position minus the touch distance.
        if (GameInput.GetButtonUp(GameInput.Buttons.TapAnywhere) == true)
        {
            GameAnalytics.TapReviveScreen(GameInput.TouchPosition, GameInput.TouchPosition - GameInput.TouchDistance);
        }
    }
}
