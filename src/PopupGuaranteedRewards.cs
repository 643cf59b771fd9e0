/*
 * Builds and drives the endless-mode popup shown after a wave ends. Init runs the whole setup
 * once, in a fixed order. It loads the recommendation rules, credits and lays out the guaranteed
 * rewards, records per-stat bests, and decides between the event-prize panel and the soldier
 * panel. It then shows a wave reward or the next one to chase, and wires the controller-mapped
 * buttons into _mainPopup. The outcome of each step feeds the next: SendEventScores' prize ID
 * hides the event panel and drives SetSpecialPrize, whose result gates the recommend button.
 * SetEventNextPrize leaves _timerText and _curEvent for Update, which ticks the countdown each
 * frame and removes the prizes button once the event has run out.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Xml;
using UnityEngine;

/// <summary>
/// Unity component on the popup prefab. It looks up children by name (Offset, EventOffset,
/// SoldierOffset, RecapOffset, TotalReward/All and the button names in _mappingInfo), so renaming
/// prefab objects silently disables the matching feature.
/// </summary>
public class PopupGuaranteedRewards : MonoBehaviour
{
    /// <summary>
    /// Horizontal gap, in local units, added after each currency icon when SetTotalRewardTexts lays
    /// out the reward line.
    /// </summary>
    private const float SPACING = 2f;

    /// <summary>
    /// Background tints for event prize positions 1, 2 and 3; GoldPrize is also the starting value,
    /// so any other position gets the gold background.
    /// </summary>
    public Color GoldPrize = Color.white;
    public Color SilverPrize = Color.white;
    public Color BronzePrize = Color.white;
    /// <summary>
    /// Border tints for positions 1 to 3. For any other position the border keeps the colour
    /// already chosen for the background, which is GoldPrize, not GoldBorderPrize.
    /// </summary>
    public Color GoldBorderPrize = Color.white;
    public Color SilverBorderPrize = Color.white;
    public Color BronzeBorderPrize = Color.white;

    /// <summary>
    /// Config path passed to Load at the start of Init; each recommend_item node in it becomes one
    /// RecommendItem.
    /// </summary>
    private string RECOMMEND_ITEM_CONFIG_NAME = "Assets/Configs/XML/endless_recommend_items.xml";
    /// <summary>
    /// Stays null when the config is missing or has no matching nodes, in which case
    /// SetRecommendItem returns without touching the button.
    /// </summary>
    private List<RecommendItem> _recommendItems;

    private PopupWindow _mainPopup;
    private Transform _offsetTransform;
    /// <summary>
    /// Set only when the won item is the event prize; GoToStoreButtonClicked then opens the store
    /// on "armor" instead of "bureau".
    /// </summary>
    private bool _storeGoToArmor;
    /// <summary>
    /// Wave info for the wave just finished; read by SetSpecialPrize, SetRecommendItem and
    /// SetTitleText, and used to update the last-ended-wave record.
    /// </summary>
    private EndlessManager.SubWaveInfo _currentWave;
    /// <summary>
    /// Assigned only when SetEventNextPrize keeps the event panel; while it is null, Update treats
    /// the event as expired.
    /// </summary>
    private SpriteText _timerText;
    /// <summary>
    /// Event whose TimeLeft Update renders; also supplies the event number for the win-prize window
    /// in CheckGetEventPrize, which falls back to "0".
    /// </summary>
    private GameEvent _curEvent;
    /// <summary>
    /// Found in SetEventNextPrize; Update destroys it and sets it to null the first frame the event
    /// counts as expired, so the destroy happens once.
    /// </summary>
    private UIButton _prizesButton;

    /// <summary>
    /// Controller bindings matched to buttons by object name: A continues, LeftShoulder opens the
    /// recommendation, X and Y go to the store, RightShoulder shows event prizes. Every button
    /// registered with _mainPopup is looked up in this list.
    /// </summary>
    private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>
	{
		new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "ContinueButton", "ContinueButton"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.LeftShoulder, ControlledActions.ActionState.Down, "RecommendedButton", "RecommendedButton"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.X, ControlledActions.ActionState.Down, "StoreButton", "StoreButton"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Y, ControlledActions.ActionState.Down, "GoToStore", "GoToStore"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.RightShoulder, ControlledActions.ActionState.Down, "EventPrizesButton", "EventPrizesButton")
    };

    /// <summary>
    /// Sets up the popup. The descriptor is not read; all data comes from singletons, statistics
    /// and storage.
    /// </summary>
    public void Init(PopupDescriptor descriptor)
    {
        // Must run before SetRecommendItem, which reads _recommendItems.
        Load(RECOMMEND_ITEM_CONFIG_NAME);

        // Indexes the sub-wave list with the spawner's current wave index, so that index must be
        // valid when the popup opens.
        _currentWave = Singleton.EndlessManager.SubWaveInfos[AIHumanSpawnerEndless.CurrentWaveIndex];
        _offsetTransform = transform.FindChild("Offset");
        // Created before any Set* call, because they add controlled elements to it and hook Close
        // on it.
        _mainPopup = PopupManager.CreatePopupWindow(string.Empty, this.gameObject, false);

        // Besides filling the reward line, this credits the guaranteed and kill-based currencies
        // and XP to PlayerData.
        SetTotalRewardTexts();
        SetRecapItems();

        // Keeps the highest sub-wave index ever finished; the -1 default means index 0 counts on
        // first play. Example: stored 4, finished index 6, so 6 is written; finished index 3
        // leaves 4.
        if (Singleton.EndlessManager.SubWaveInfos.IndexOf(_currentWave) > StorageHelper.ReadInt("Player.Endless.LastEndedWave", -1))
        {
            StorageManagerCached.WriteCached("Player.Endless.LastEndedWave", Singleton.EndlessManager.SubWaveInfos.IndexOf(_currentWave));
        }

        // The popup provides its own Continue and Store buttons and reward display, so the
        // window's default OK button and currency bar are removed.
        _mainPopup.RemoveOKButton();
        _mainPopup.RemoveCurrency();
        GameplayRoot.HideEndlessReward();

        // Reports the finished mission to analytics, then advances the stored mission ID and
        // reports a new mission start.
        GameAnalyticsKontagent.MissionCompleted(false, false, 0f);

        // The next ID is capped at 255: 254 becomes 255, and 255 stays 255 on every later popup.
        int missionID = GameStatistic.GetValueInt("kontagent_mission_id") + 1;
        if (missionID > 255) missionID = 255;
        GameStatistic.SetValue("kontagent_mission_id", missionID);
        StorageManagerCached.WriteCached("Player.LastPlayedKontagentMissionID", missionID);
        GameAnalyticsKontagent.MissionStarted();

        // Empty string when this run earned no event prize; otherwise the prize's shop item ID.
        string _prizeId = SendEventScores();
        // A prize earned now hides the next-prize panel. In that case the prizes button is left in
        // place but unhooked, and Update removes it because _timerText stays null.
        SetEventNextPrize(_prizeId != string.Empty);
        // False only when a wave or event item is shown as won, which also suppresses the
        // recommendation button.
        bool _showRecommendIcon = SetSpecialPrize(_prizeId);
        SetRecommendItem(_showRecommendIcon);
        SetEndlessDownButton();
        SetTitleText();
        // Runs last so the win-prize window opens over the fully built popup, using the _curEvent
        // set by SetEventNextPrize.
        CheckGetEventPrize();
    }

    /// <summary>
    /// Opens the event win window when the helper reports a standard prize due for the current
    /// event info.
    /// </summary>
    private void CheckGetEventPrize()
    {
        GameEventInfo curEventInfo = EndlessEventHelper.GetCurrentEventInfo();
        GameEvent.GameEventPrize prize = EndlessEventHelper.FindStandardPrizeForCurrentEvent(curEventInfo);
        if (prize != null)
        {
            PopupManager.CreateWinEventPrizeWindow(prize, _curEvent != null ? _curEvent.GameEventNumber : "0");
        }
    }

    /// <summary>
    /// Returns the ItemID of the event prize this run qualifies for, or an empty string. It returns
    /// empty when there is no current event, when the event has ended, or when the player has no
    /// SurvivalScore.
    /// </summary>
    private string SendEventScores()
    {
        GameEvent curEvent = Singleton.GameEventsManager.GetCurrentGameEvent();

        if (curEvent == null) return string.Empty;

        if (EndlessEventHelper.CheckEndedEvent(EndlessEventHelper.GetCurrentEventInfo())) return string.Empty;

        SurvivalScore score = PlayerRoot.Instance.gameObject.GetComponent<SurvivalScore>();

        if (score == null) return string.Empty;

        // Both checks are evaluated, but a wave-based prize takes precedence over a score-based
        // one when both are found.
        GameEvent.GameEventPrize prizeScores = EndlessEventHelper.CheckScoreForGivePrize(curEvent, score.GetSurvivalScore());
        GameEvent.GameEventPrize prizeWaves = EndlessEventHelper.CheckWaveForGivePrize(curEvent, GameStatistic.GetValueInt("wave_number"));

        if (prizeWaves != null)
        {
            return prizeWaves.ItemID;
        }
        else if (prizeScores != null)
        {
            return prizeScores.ItemID;
        }

        return string.Empty;
    }

    /// <summary>
    /// Chooses the next unclaimed event prize and shows it in EventOffset, replacing SoldierOffset.
    /// When there is no usable prize, or hide is true, EventOffset is destroyed instead and the
    /// soldier panel stays.
    /// </summary>
    private void SetEventNextPrize(bool hide)
    {
        Transform soldierOffset = Utils.FindTransform(transform, "SoldierOffset");
        Transform eventOffset = Utils.FindTransform(transform, "EventOffset");

        GameEvent curEvent = Singleton.GameEventsManager.GetCurrentGameEvent();
        GameEventInfo curEventInfo = EndlessEventHelper.GetCurrentEventInfo();

        // Any missing event, missing or ended event info, or a prize won this run rules out the
        // panel.
        bool destroy = curEvent == null || curEventInfo == null || curEventInfo.IsEnded || hide;
        string prefab = string.Empty;
        GameEvent.GameEventPrize prize = null;
        ShopConfigItem shopItem = null;
        InventoryShopItem inventoryItem = null;
        CurrencyShopItem currencyItem = null;

        _prizesButton = Utils.FindComponent<UIButton>(transform, "EventPrizesButton");

        if (!destroy)
        {
            if (_prizesButton != null)
            {
                // The closure captures the local curEvent, so the prizes window opens with the
                // event read at setup time.
                GUIUtils.HookButton(_prizesButton, () =>
                {
                    if (curEvent != null)
                    {
                        PopupManager.CreateEventStartWindow(curEvent);
                    }
                });
                BaseControlledElement controlledButton = ControllerManager.GetControlledElementFromObject(_prizesButton.name, _prizesButton, _mappingInfo);
                if (controlledButton != null)
                {
                    _mainPopup.ControlledElements.Add(controlledButton);
                }
            }

            // lastPosition never changes, so the test reduces to a position of at least 0. The
            // result is the last prize in GameEventPrizes order that is neither given nor queued
            // for giving.
            int lastPosition = -1;
            foreach (GameEvent.GameEventPrize evPrize in curEvent.GameEventPrizes)
            {
                if (evPrize.PrizePosition > lastPosition
                    && curEventInfo.GivedPrizesList.Find(prz => prz == evPrize.PrizeID) == null
                    && curEventInfo.NeedGivePrizesList.Find(prz => prz == evPrize.PrizeID) == null)
                {
                    prize = evPrize;
                }
            }

            // Only inventory and currency shop items give a prefab; any other shop item type
            // leaves prefab empty, and the panel is removed below.
            if (prize != null)
            {
                shopItem = Singleton.ShopData.shopConfig.FindItemById(prize.ItemID);
                inventoryItem = shopItem as InventoryShopItem;
                currencyItem = shopItem as CurrencyShopItem;
                if (inventoryItem != null)
                {
                    prefab = inventoryItem.FullPrefab;
                }
                else if (currencyItem != null)
                {
                    prefab = currencyItem.FullPrefab;
                }
            }
        }
        else if (_prizesButton != null && !hide)
        {
            Destroy(_prizesButton.gameObject);
        }

        // Folds in the outcome of the selection above: no prize or no prefab also destroys the
        // panel.
        destroy = destroy || prize == null || prefab == string.Empty;

        if (destroy)
        {
            Destroy(eventOffset.gameObject);
        }
        else
        {
            _timerText = Utils.FindComponent<SpriteText>(eventOffset, "TimerText");
            // Stored for Update's countdown; read again from the manager rather than reusing the
            // local.
            _curEvent = Singleton.GameEventsManager.GetCurrentGameEvent();

            SpriteText txtMain = Utils.FindComponent<SpriteText>(eventOffset, "EventMainText");
            // Generic event title, replaced by a specific one for the two known map names.
            txtMain.Text = Zenmetor.Localization.Strings.GetString("BASE DEFENSE SPECIAL EVENT");
            if (curEvent.GameEventMap == "mapEndless")
            {
                txtMain.Text = Zenmetor.Localization.Strings.GetString("PAINYARD EVENT");
            }
            else if (curEvent.GameEventMap == "EventVillage1")
            {
                txtMain.Text = Zenmetor.Localization.Strings.GetString("VILLAGE ASSAULT EVENT");
            }

            string title = string.Empty;
            // Title by podium position; positions other than 1 to 3 give an empty title.
            switch (prize.PrizePosition)
            {
                case 1:
                    title = Zenmetor.Localization.Strings.GetString("GRAND PRIZE");
                    break;
                case 2:
                    title = Zenmetor.Localization.Strings.GetString("SILVER PRIZE");
                    break;
                case 3:
                    title = Zenmetor.Localization.Strings.GetString("BRONZE PRIZE");
                    break;
                default:
                    break;
            }

            SpriteText spriteText = Utils.FindComponent<SpriteText>(eventOffset, "EventPrizeName");
            // The localized item name is preferred over the position title.
            if (inventoryItem != null)
            {
                spriteText.Text = inventoryItem.LocalizatedName;
            }
            else if (currencyItem != null)
            {
                spriteText.Text = currencyItem.LocalizatedName;
            }
            else
            {
                spriteText.Text = title;
            }

            // TextScale is run after each text change so the new string fits its box.
            TextScale scale = spriteText.GetComponent<TextScale>();
            if (scale != null)
            {
                scale.Scale();
            }

            spriteText = Utils.FindComponent<SpriteText>(eventOffset, "EventCompleteText");
            // Only the first non-zero condition is shown, checked in the order wave, leaderboard
            // share, then score.
            if (prize.ConditionCompleteWave > 0)
            {
                spriteText.Text = Zenmetor.Localization.Strings.GetStringFormat("Complete WAVE to win THE EVENT", prize.ConditionCompleteWave, title);
            }
            else if (prize.ConditionCompleteLeader > 0f)
            {
                // The leaderboard condition is a fraction shown as a percentage: 0.05 gives 5.
                spriteText.Text = Zenmetor.Localization.Strings.GetStringFormat("AWARDED TO THE TOP", prize.ConditionCompleteLeader * 100f);
            }
            else if (prize.ConditionCompleteScores > 0)
            {
                spriteText.Text = Zenmetor.Localization.Strings.GetStringFormat("Collect SCORE to win THE EVENT", prize.ConditionCompleteScores, title);
            }
            else
            {
                spriteText.Text = string.Empty;
            }

            scale = spriteText.GetComponent<TextScale>();
            if (scale != null)
            {
                scale.Scale();
            }

            if (prefab != string.Empty)
            {
                // The model is parented under PrizeIcon with identity local transform and moved to
                // the GUI layer so the UI camera draws it.
                Transform prizeOffset = Utils.FindTransform(eventOffset, "PrizeIcon");
                GameObject go = Utils.LoadAndInstantiateAssetByPath(prefab);
                // Weapon models reset the PrizeIcon holder to unit scale; other item types keep
                // the scale set on it in the prefab.
                if (inventoryItem is WeaponShopItem)
                {
                    prizeOffset.localScale = Vector3.one;
                }
                if (go != null)
                {
                    go.transform.parent = prizeOffset;
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;
                    Utils.SetLayerToRenderers(go, Const.GUILayer);
                }
            }

            Color prizeColor = GoldPrize;
            switch (prize.PrizePosition)
            {
                case 1:
                    prizeColor = GoldPrize; break;
                case 2:
                    prizeColor = SilverPrize; break;
                case 3:
                    prizeColor = BronzePrize; break;
                default: break;
            }
            // Tints every auto-sized sprite under Background through its material's _Color.
            Transform background = Utils.FindTransform(eventOffset, "Background");
            if (background != null)
            {
                foreach (SimpleSpriteAutoSized sprite in background.GetComponentsInChildren<SimpleSpriteAutoSized>())
                {
                    sprite.renderer.material.SetColor("_Color", prizeColor);
                }
            }
            switch (prize.PrizePosition)
            {
                case 1:
                    prizeColor = GoldBorderPrize; break;
                case 2:
                    prizeColor = SilverBorderPrize; break;
                case 3:
                    prizeColor = BronzeBorderPrize; break;
                default: break;
            }
            Transform border = Utils.FindTransform(eventOffset, "Border");
            if (border != null)
            {
                foreach (SimpleSpriteAutoSized sprite in border.GetComponentsInChildren<SimpleSpriteAutoSized>())
                {
                    sprite.renderer.material.SetColor("_Color", prizeColor);
                }
            }
            // The event panel replaces the soldier panel in the same popup.
            Destroy(soldierOffset.gameObject);
        }
    }

    /// <summary>
    /// Writes the completed-wave title from wave_number. It then writes the same value back and
    /// broadcasts WaveNumberChange so listeners refresh.
    /// </summary>
    private void SetTitleText()
    {
        int targetWave = GameStatistic.GetValueInt("wave_number");
        Transform titlesParent = Utils.FindTransform(_offsetTransform, "TitleMain");
        if (titlesParent != null)
        {
            SpriteText text = titlesParent.GetComponentInChildren<SpriteText>();
            if (text != null)
            {
                // The title text is left untouched when there is no current wave info.
                if (_currentWave != null)
                {
                    text.Text = Zenmetor.Localization.Strings.GetStringFormat("WAVE COMPLETED", targetWave);
                    TextScale scale = text.GetComponent<TextScale>();
                    if (scale != null)
                    {
                        scale.Scale();
                    }
                }
            }
        }
        GameStatistic.SetValue("wave_number", targetWave);
        GameMessenger.Send(GameMessenger.Messages.WaveNumberChange, targetWave);
    }

    /// <summary>
    /// Fills each recap row under RecapOffset by its object name, persists new personal bests and
    /// toggles each row's NEW badge. A second pass then gives every label and count the smallest
    /// character size found, so the rows read evenly.
    /// </summary>
    private void SetRecapItems()
    {
        Transform recapItemParent = Utils.FindTransform(_offsetTransform, "RecapOffset");

        // Without a player or its SurvivalScore no row is filled and no size is equalised.
        if (!PlayerRoot.Exist) return;

        SurvivalScore survivalScore = PlayerRoot.Instance.gameObject.GetComponent<SurvivalScore>();

        if (survivalScore == null) return;

        // Starting at 10 caps the shared character size: rows that scale larger are still set to
        // 10.
        float minSize = 10f;

        for (int i = 0; i < recapItemParent.childCount; i++)
        {
            Transform item = recapItemParent.GetChild(i);

            int targetValue = 0;
            bool isNewRecord = false;
            // Children with unknown names fall to default and are skipped in the first pass, but
            // still get resized in the second.
            bool processed = true;

            switch (item.name)
            {
                case "HighScore":
                    targetValue = survivalScore.GetSurvivalScore();
                    // High score relies on SurvivalScore's own session record and stores nothing
                    // here.
                    if (survivalScore.IsNewSessionHighScore())
                    {
                        isNewRecord = true;
                    }
                    break;

                case "LastWave":
                    targetValue = GameStatistic.GetValueInt("wave_number");
                    // Stored bests default to 0, so any positive value counts as a new record the
                    // first time.
                    if (targetValue > StorageHelper.ReadInt("BaseDefense.Stats.LastWave", 0))
                    {
                        StorageManagerCached.WriteCached("BaseDefense.Stats.LastWave", targetValue);
                        isNewRecord = true;
                    }
                    break;

                case "WavesBeat":
                    targetValue = GameStatistic.GetValueInt("wave_count");
                    if (targetValue > StorageHelper.ReadInt("BaseDefense.Stats.WavesBeat", 0))
                    {
                        StorageManagerCached.WriteCached("BaseDefense.Stats.WavesBeat", targetValue);
                        isNewRecord = true;
                    }
                    break;

                case "Kills":
                    // Sums four kill counters, headshot kills included as their own term. Example:
                    // 10 human, 2 explosion, 1 tank and 4 headshot kills give 17.
                    targetValue = GameStatistic.GetValueInt("killed_human_enemies") + GameStatistic.GetValueInt("killed_enemies_using_explosions") 
                        + GameStatistic.GetValueInt("killed_tanks") + GameStatistic.GetValueInt("killed_human_enemies_headshots");
                    if (targetValue > StorageHelper.ReadInt("BaseDefense.Stats.Kills", 0))
                    {
                        StorageManagerCached.WriteCached("BaseDefense.Stats.Kills", targetValue);
                        isNewRecord = true;
                    }
                    break;

                case "BossKills":
                    targetValue = GameStatistic.GetValueInt("killed_bosses");
                    if (targetValue > StorageHelper.ReadInt("BaseDefense.Stats.BossKills", 0))
                    {
                        StorageManagerCached.WriteCached("BaseDefense.Stats.BossKills", targetValue);
                        isNewRecord = true;
                    }
                    break;

                case "Headshots":
                    targetValue = GameStatistic.GetValueInt("killed_human_enemies_headshots");
                    if (targetValue > StorageHelper.ReadInt("BaseDefense.Stats.Headshots", 0))
                    {
                        StorageManagerCached.WriteCached("BaseDefense.Stats.Headshots", targetValue);
                        isNewRecord = true;
                    }
                    break;

                case "Combos":
                    targetValue = GameStatistic.GetValueInt("count_combo");
                    if (targetValue > StorageHelper.ReadInt("BaseDefense.Stats.Combos", 0))
                    {
                        StorageManagerCached.WriteCached("BaseDefense.Stats.Combos", targetValue);
                        isNewRecord = true;
                    }
                    break;

                case "MaxMultiplier":
                    targetValue = GameStatistic.GetValueInt("max_level_combo");
                    // The stored best defaults to 1, so a maximum multiplier of 1 never counts as
                    // a record.
                    if (targetValue > StorageHelper.ReadInt("BaseDefense.Stats.MaxMultiplier", 1))
                    {
                        StorageManagerCached.WriteCached("BaseDefense.Stats.MaxMultiplier", targetValue);
                        isNewRecord = true;
                    }
                    break;

                default:
                    processed = false;
                    break;
            }

            if (processed)
            {
                SpriteText text = item.GetComponent<SpriteText>();
                if (text != null)
                {
                    LocalizationComponent locComponent = text.GetComponent<LocalizationComponent>();
                    if (locComponent != null)
                    {
                        locComponent.UpdateText();
                    }
                    TextScale txtScale = text.GetComponent<TextScale>();
                    if (txtScale != null)
                    {
                        txtScale.Scale();
                    }
                    // Tracks the smallest size any TextScale produced across labels and counts.
                    if (minSize > text.characterSize)
                    {
                        minSize = text.characterSize;
                    }
                }
                SpriteText count = Utils.FindComponent<SpriteText>(item.gameObject, "Count");
                if (count != null)
                {
                    // Counts are formatted with the money formatter, the same as the reward
                    // totals.
                    count.Text = Utils.GetMoneyString(targetValue);
                    TextScale txtScale = count.GetComponent<TextScale>();
                    if (txtScale != null)
                    {
                        txtScale.Scale();
                    }
                    if (minSize > count.characterSize)
                    {
                        minSize = count.characterSize;
                    }
                }

                // The badge is shown by moving it onto the GUI layer and hidden by moving it to
                // the default layer; it is never destroyed.
                Transform newBadge = item.FindChild("NewBadge");
                if (newBadge != null)
                {
                    if (isNewRecord)
                    {
                        Utils.SetLayerToRenderers(newBadge.gameObject, Const.GUILayer);
                    }
                    else
                    {
                        Utils.SetLayerToRenderers(newBadge.gameObject, Const.DefaultLayer);
                    }
                }
            }
        }

        // Applies the minimum to every child's label and Count, processed or not.
        for (int i = 0; i < recapItemParent.childCount; i++)
        {
            Transform item = recapItemParent.GetChild(i);
            SpriteText text = item.GetComponent<SpriteText>();
            if (text != null)
            {
                text.SetCharacterSize(minSize);
            }
            SpriteText count = Utils.FindComponent<SpriteText>(item.gameObject, "Count");
            if (count != null)
            {
                count.SetCharacterSize(minSize);
            }
        }
    }
    
    /// <summary>
    /// Asks for confirmation, with an event-specific warning while an event runs. On yes it closes
    /// the popup, sets the map flow to open the store and loads the "maps" scene.
    /// </summary>
    private void GoToStoreButtonClicked()
    {
        string message = string.Empty;

        GameEvent curEvent = Singleton.GameEventsManager.GetCurrentGameEvent();

        if (curEvent != null)
        {
            message = Zenmetor.Localization.Strings.GetString("EVENT ATTENTION Are you sure you want to quit to the store?");
        }
        else
        {
            message = Zenmetor.Localization.Strings.GetString("ATTENTION Are you sure you want to quit to the store?");
        }

        PopupManager.CreateYesNoPopupWindow(string.Empty, message, delegate
        {
            _mainPopup.Close();

            MapFlowScript.StartView = MapFlowScript.TypeView.Store;
            // Opens the armor tab when the won item was the event prize, otherwise the bureau tab.
            MapFlowScript.StoreStart = _storeGoToArmor ? "armor" : "bureau"; 
            Loading.LoadScene("maps", "LoadingScreenSuccess", true, HintMessageType.None);
        }, null);
    }

    /// <summary>
    /// Shows either the item just won or the next wave reward still to earn, and returns false when
    /// a win is shown. The item is the wave's reward if set, else the event prize. An unknown item,
    /// or an owned wave reward, triggers a scan for the first unowned reward across all sub-waves.
    /// </summary>
    private bool SetSpecialPrize(string prizeId)
    {
        bool showRecommendIcon = true;

        Transform specialPrizeOffset = _offsetTransform.FindChild("SpecialPrizeOffset");
        if (specialPrizeOffset != null)
        {
            // Hooked before the outcome is known; the next-reward branch destroys this button
            // again.
            UIButton button = Utils.FindComponent<UIButton>(specialPrizeOffset.gameObject, "GoToStore");
            if (button != null)
            {
                GUIUtils.HookButton(button, GoToStoreButtonClicked);
                BaseControlledElement controlledButton = ControllerManager.GetControlledElementFromObject(button.name, button, _mappingInfo);
                if (controlledButton != null)
                {
                    _mainPopup.ControlledElements.Add(controlledButton);
                }
            }

            Transform iconOffset = specialPrizeOffset.FindChild("IconOffset");
            if (iconOffset != null)
            {
                // A wave reward takes precedence over an event prize.
                string itemId = _currentWave.itemRewardId != string.Empty ? _currentWave.itemRewardId : prizeId;
                // Only inventory items qualify; an empty ID or another shop item type yields null.
                var shopItem = itemId != string.Empty ? Singleton.ShopData.shopConfig.FindItemById(itemId) as InventoryShopItem : null;

                EndlessManager.SubWaveInfo nextReward = null;
                int count = 0;
                
                // An owned event prize is still shown as won, so only an owned wave reward or no
                // item starts the scan.
                if (shopItem == null || (shopItem.IsPurchaised() && itemId != prizeId))
                {
                    List<EndlessManager.SubWaveInfo> reward = new List<EndlessManager.SubWaveInfo>(Singleton.EndlessManager.SubWaveInfos);

                    // count includes the matching entry itself. Example: nextWave flags true,
                    // false, true with the first unowned reward on the third entry gives count 2.
                    foreach (var item in reward)
                    {
                        if (item.nextWave)
                        {
                            count++;
                        }

                        if (item.itemRewardId != string.Empty)
                        {
                            // shopItem is overwritten at every reward entry. If no unowned reward
                            // exists, it ends as the last reward examined, which is owned or null,
                            // so the panel is normally destroyed below.
                            shopItem = Singleton.ShopData.shopConfig.FindItemById(item.itemRewardId) as InventoryShopItem;

                            if (shopItem != null && !shopItem.IsPurchaised())
                            {
                                nextReward = item;
                                break;
                            }
                        }
                    }
                }

                if (shopItem != null)
                {
                    // Shows the item when it is unowned, or when it is the event prize even if
                    // owned.
                    if (!shopItem.IsPurchaised() || (itemId == prizeId && prizeId != string.Empty))
                    {
                        GameObject itemModel = Utils.LoadAndInstantiateAssetByPath(shopItem.ReducedPrefab);
                        itemModel.transform.parent = iconOffset;
                        itemModel.transform.localPosition = Vector3.zero;
                        itemModel.transform.localScale = Vector3.one;
                        Utils.SetLayerToRenderers(itemModel, Const.GUILayer);

                        Transform winOffset = Utils.FindTransform(specialPrizeOffset, "WinOffset");
                        Transform notWinOffset = Utils.FindTransform(specialPrizeOffset, "NotWinOffset");

                        // A found next reward means nothing was won now, so the win layout and the
                        // store button go.
                        if (nextReward != null)
                        {
                            if (winOffset != null)
                            {
                                Destroy(winOffset.gameObject);
                            }

                            SpriteText text = Utils.FindComponent<SpriteText>(notWinOffset, "NextWaveText");
                            text.Text = Zenmetor.Localization.Strings.GetStringFormat("NEXT REWARD AT WAVE", count, shopItem.LocalizatedName);
                            TextScale scale = text.GetComponent<TextScale>();
                            if (scale != null)
                            {
                                scale.Scale();
                            }

                            if (button != null)
                            {
                                Destroy(button.gameObject);
                            }
                        }
                        else
                        {
                            // The win layout centres the icon vertically by setting its local y to
                            // 0.
                            iconOffset.localPosition = new Vector3(iconOffset.localPosition.x, 0f, iconOffset.localPosition.z);
                            if (notWinOffset != null)
                            {
                                Destroy(notWinOffset.gameObject);
                            }
                            SpriteText text = Utils.FindComponent<SpriteText>(winOffset, "NextWaveText");
                            text.Text = Zenmetor.Localization.Strings.GetStringFormat("CONGRATULATIONS! YOU WIN ITEM", shopItem.LocalizatedName);
                            TextScale scale = text.GetComponent<TextScale>();
                            if (scale != null)
                            {
                                scale.Scale();
                            }

                            // An event prize prompts the player to equip it in the store.
                            if (itemId == prizeId && itemId != string.Empty)
                            {
                                LocalizationComponent locColponent = Utils.FindComponent<LocalizationComponent>(winOffset, "DopText");
                                if (locColponent != null)
                                {
                                    locColponent.SetString("Equip this powerful item in the Store to take advantage now!");
                                    TextScale locScale = locColponent.GetComponent<TextScale>();
                                    if (locScale != null)
                                    {
                                        locScale.Scale();
                                    }
                                }
                                _storeGoToArmor = true;
                            }

                            // Only wave rewards are granted and logged here; an event prize is not
                            // given by this method.
                            if (itemId != prizeId)
                            {
                                shopItem.Give();
                                GameAnalyticsKontagent.ItemUnlocked(shopItem.id);
                            }

                            showRecommendIcon = false;

                            // für Konsumgegenstände (z.B. Granaten)
                            if (shopItem is ConsumableShopItem && itemId == prizeId)
                            {
                                LocalizationComponent buttonText = button.GetComponentInChildren<LocalizationComponent>();
                                if (buttonText != null)
                                {
                                    buttonText.SetString("EQUIP");
                                    TextScale textScale = buttonText.GetComponent<TextScale>();
                                    if (textScale != null)
                                    {
                                        textScale.Scale();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // An owned wave reward with nothing to show removes the panel.
                        Destroy(specialPrizeOffset.gameObject);
                    }
                }
                else
                {
                    Destroy(specialPrizeOffset.gameObject);
                }
            }
            else
            {
                Destroy(specialPrizeOffset.gameObject);
            }
        }

        return showRecommendIcon;
    }

    /// <summary>
    /// Each frame, shows the event's remaining time as total hours, minutes and seconds. Example: 1
    /// day 2 h 5 min 9 s gives "26:05:09". No timer, no event or no time left counts as expired and
    /// removes the prizes button.
    /// </summary>
    private void Update()
    {
        bool curEventAreExpired = false;
        
        if (_timerText != null)
        {
            if (_curEvent != null)
            {
                if (_curEvent.TimeLeft.TotalSeconds > 0)
                {
                    // Days are folded into hours so counts above 24 hours stay correct.
                    int hours = 24 * _curEvent.TimeLeft.Days + _curEvent.TimeLeft.Hours;
                    _timerText.Text = string.Format("{0:00}:{1:00}:{2:00}", hours, _curEvent.TimeLeft.Minutes, _curEvent.TimeLeft.Seconds);
                }
                else
                {
                    curEventAreExpired = true;
                    _timerText.Text = "00:00:00";
                }
            }
            else
            {
                curEventAreExpired = true;
                _timerText.Text = "00:00:00";
            }
        }
        else
        {
            curEventAreExpired = true;
        }

        if (curEventAreExpired && _prizesButton != null)
        {
            Destroy(_prizesButton.gameObject);
            _prizesButton = null;
        }
    }

    /// <summary>
    /// Runs only if at least one guaranteed reward is positive. It credits kill-based currencies,
    /// adds the guaranteed ones and XP, and fills seven slots: HC, separator, AX, separator, SC,
    /// separator, XP. It then lays the groups onto up to two rows.
    /// </summary>
    private void SetTotalRewardTexts()
    {
        Transform rewardCount = _offsetTransform.FindChild("TotalReward/All");

        // Kill-based currencies are credited only inside this branch, so they are not added when
        // no guaranteed reward is positive.
        if (GameplayRoot.GuaranteedEndlessRewardHC > 0
            || GameplayRoot.GuaranteedEndlessRewardAP > 0
            || GameplayRoot.GuaranteedEndlessRewardSC > 0
            || GameplayRoot.GuaranteedEndlessRewardXP > 0)
        {
            // textFields
            SpriteText text1 = Utils.FindTransform(rewardCount, "total1").GetComponent<SpriteText>();
            SpriteText text2 = Utils.FindTransform(rewardCount, "total2").GetComponent<SpriteText>();
            SpriteText text3 = Utils.FindTransform(rewardCount, "total3").GetComponent<SpriteText>();
            SpriteText text4 = Utils.FindTransform(rewardCount, "total4").GetComponent<SpriteText>();
            SpriteText text5 = Utils.FindTransform(rewardCount, "total5").GetComponent<SpriteText>();
            SpriteText text6 = Utils.FindTransform(rewardCount, "total6").GetComponent<SpriteText>();
            SpriteText text7 = Utils.FindTransform(rewardCount, "total7").GetComponent<SpriteText>();
 
            // sprites
            PackedSprite sprite1 = Utils.FindTransform(rewardCount, "ScImage").GetComponent<PackedSprite>();
            PackedSprite sprite2 = Utils.FindTransform(rewardCount, "HcImage").GetComponent<PackedSprite>();
            PackedSprite sprite3 = Utils.FindTransform(rewardCount, "AxImage").GetComponent<PackedSprite>();

            // stringGameObjects
            Transform stringContainer1 = Utils.FindTransform(rewardCount, "firstString");
            Transform stringContainer2 = Utils.FindTransform(rewardCount, "secondString");

            // Kill-based currency is credited here in full, which is why the blocks below add only
            // the guaranteed part while displaying the sum.
            int axKills = GameStatistic.GetValueInt("killed_axis_ideas");
            if (axKills > 0)
            {
                Singleton.PlayerData.AddAxisCurrency(axKills, PlayerData.APSource.MegaArmor);
            }

            int hcKills = GameStatistic.GetValueInt("killed_hard_ideas");
            if (hcKills > 0)
            {
                Singleton.PlayerData.AddHardCurrency(hcKills, PlayerData.HCSource.MegaArmor, "HC reward", "CREDIT_IN_GAME_AWARD");
            }

            int scKills = GameStatistic.GetValueInt("killed_soft_ideas");
            if (scKills > 0)
            {
                Singleton.PlayerData.AddSoftCurrency(scKills, "SC reward", "CREDIT_SC");
            }

            // Records whether an earlier group is shown, so a " + " is placed only between groups.
            bool isBefore = false;

            // HC
            if (GameplayRoot.GuaranteedEndlessRewardHC + hcKills > 0)
            {
                // Shows guaranteed HC plus HC kills, but credits only the guaranteed HC, since the
                // kill part was credited above.
                text1.Text = string.Format("{0}", Utils.GetMoneyString(GameplayRoot.GuaranteedEndlessRewardHC + hcKills));
                Singleton.PlayerData.AddHardCurrency(GameplayRoot.GuaranteedEndlessRewardHC, PlayerData.HCSource.EndlessReward, "Endless Reward", "CREDIT_IN_GAME_AWARD");
                isBefore = true;
            }
            else
            {
                text1.Text = string.Empty;
                // Each hidden group clears its own value and separator slot and destroys its icon;
                // setting the icon to null makes the layout skip it.
                text2.Text = string.Empty;

                Destroy(sprite2.gameObject);
                sprite2 = null;
            }

            // AX
            if (GameplayRoot.GuaranteedEndlessRewardAP + axKills > 0)
            {
                if (isBefore)
                {
                    // The separator sits in the previous group's slot. With HC and SC but no AX,
                    // text4 gets " + " after AX cleared it, so the sign still lands between HC and
                    // SC.
                    text2.Text = " + ";
                }
                text3.Text = string.Format("{0}", Utils.GetMoneyString(GameplayRoot.GuaranteedEndlessRewardAP + axKills));
                Singleton.PlayerData.AddAxisCurrency(GameplayRoot.GuaranteedEndlessRewardAP, PlayerData.APSource.EndlessReward);
                isBefore = true;
            }
            else
            {
                text3.Text = string.Empty;
                text4.Text = string.Empty;

                Destroy(sprite3.gameObject);
                sprite3 = null;
            }

            // SC
            if (GameplayRoot.GuaranteedEndlessRewardSC + scKills > 0)
            {
                if (isBefore)
                {
                    text4.Text = " + ";
                }
                text5.Text = string.Format("{0}", Utils.GetMoneyString(GameplayRoot.GuaranteedEndlessRewardSC + scKills));
                Singleton.PlayerData.AddSoftCurrency(GameplayRoot.GuaranteedEndlessRewardSC, "Endless Reward", "CREDIT_SC");
                isBefore = true;
            }
            else
            {
                text5.Text = string.Empty;
                text6.Text = string.Empty;

                Destroy(sprite1.gameObject);
                sprite1 = null;
            }

            // XP
            if (GameplayRoot.GuaranteedEndlessRewardXP > 0)
            {
                if (isBefore)
                {
                    text6.Text = " + ";
                }
                text7.Text = string.Format("{0} {1}", Utils.GetMoneyString(GameplayRoot.GuaranteedEndlessRewardXP), Zenmetor.Localization.Strings.GetString("XP"));

                // XP has no kill-based part and no icon; its text carries the localized "XP"
                // suffix.
                Singleton.PlayerData.XP += GameplayRoot.GuaranteedEndlessRewardXP;
            }
            else
            {
                text7.Text = string.Empty;
            }

            // The slots are components that are never destroyed, so hidden slots with empty text
            // are scaled and placed too.
            List<SpriteText> texts = new List<SpriteText>();
            if (text1 != null) texts.Add(text1);
            if (text2 != null) texts.Add(text2);
            if (text3 != null) texts.Add(text3);
            if (text4 != null) texts.Add(text4);
            if (text5 != null) texts.Add(text5);
            if (text6 != null) texts.Add(text6);
            if (text7 != null) texts.Add(text7);

            // All seven slots get one character size so the line reads evenly.
            GlobalScaleForText(texts);

            float allWidth = 0f;
            // Row width limit in local units; a group that would overflow the first row moves,
            // with all later groups, to the second row.
            float maxWidth = 86f;
            
            Transform lastParent = stringContainer1;
            
            float addWidth = 0f;
            // Width check for a whole group: icon, SPACING, value and separator. Example: 40 units
            // already placed plus a 50-unit group is 90 > 86, so the group starts the second row
            // at 0. The second row never wraps further.
            if (sprite2 != null)
            {
                addWidth = sprite2.width + SPACING;
                if (text1 != null) addWidth += text1.TotalWidth;
                if (text2 != null) addWidth += text2.TotalWidth;
                if (allWidth + addWidth > maxWidth && lastParent != stringContainer2)
                {
                    allWidth = 0f;
                    lastParent = stringContainer2;
                }
            }

            if (sprite2 != null)
            {
                sprite2.transform.parent = lastParent;
                // Icons are centred, so half their width is added before positioning and the rest
                // after; text slots are placed by their left edge.
                allWidth += sprite2.width / 2;
                sprite2.transform.localPosition = Vector3.right * allWidth;
                allWidth += sprite2.width / 2 + SPACING;
            }
            if (text1 != null)
            {
                text1.transform.parent = lastParent;
                text1.transform.localPosition = Vector3.right * allWidth;
                allWidth += text1.TotalWidth;
            }
            if (text2 != null)
            {
                text2.transform.parent = lastParent;
                text2.transform.localPosition = Vector3.right * allWidth;
                allWidth += text2.TotalWidth;
            }

            addWidth = 0f;
            if (sprite3 != null)
            {
                addWidth = sprite3.width + SPACING;
                if (text3 != null) addWidth += text3.TotalWidth;
                if (text4 != null) addWidth += text4.TotalWidth;
                if (allWidth + addWidth > maxWidth && lastParent != stringContainer2)
                {
                    allWidth = 0f;
                    lastParent = stringContainer2;
                }
            }

            if (sprite3 != null)
            {
                sprite3.transform.parent = lastParent;
                allWidth += sprite3.width / 2;
                sprite3.transform.localPosition = Vector3.right * allWidth;
                allWidth += sprite3.width / 2 + SPACING;
            }
            if (text3 != null)
            {
                text3.transform.parent = lastParent;
                text3.transform.localPosition = Vector3.right * allWidth;
                allWidth += text3.TotalWidth;
            }
            if (text4 != null)
            {
                text4.transform.parent = lastParent;
                text4.transform.localPosition = Vector3.right * allWidth;
                allWidth += text4.TotalWidth;
            }

            addWidth = 0f;
            if (sprite1 != null)
            {
                addWidth = sprite1.width + SPACING;
                if (text5 != null) addWidth += text5.TotalWidth;
                if (text6 != null) addWidth += text6.TotalWidth;
                if (allWidth + addWidth > maxWidth && lastParent != stringContainer2)
                {
                    allWidth = 0f;
                    lastParent = stringContainer2;
                }
            }

            if (sprite1 != null)
            {
                sprite1.transform.parent = lastParent;
                allWidth += sprite1.width / 2;
                sprite1.transform.localPosition = Vector3.right * allWidth;
                allWidth += sprite1.width / 2 + SPACING;
            }
            if (text5 != null)
            {
                text5.transform.parent = lastParent;
                text5.transform.localPosition = Vector3.right * allWidth;
                allWidth += text5.TotalWidth;
            }
            if (text6 != null)
            {
                text6.transform.parent = lastParent;
                text6.transform.localPosition = Vector3.right * allWidth;
                allWidth += text6.TotalWidth;
            }

            addWidth = 0f;
            if (text7 != null)
            {
                addWidth = text7.TotalWidth;
                if (allWidth + addWidth > maxWidth && lastParent != stringContainer2)
                {
                    allWidth = 0f;
                    lastParent = stringContainer2;
                }
            }

            if (text7 != null)
            {
                text7.transform.parent = lastParent;
                text7.transform.localPosition = Vector3.right * allWidth;
                allWidth += text7.TotalWidth;
            }

            // Sent after the rewards are credited and displayed; listeners may reset the
            // guaranteed amounts.
            GameMessenger.Send(GameMessenger.Messages.ClearGuaranteedRewards);
        }
        else
        {
            // No guaranteed reward removes the whole TotalReward block, so no kill-based currency
            // is credited either.
            Destroy(rewardCount.parent.gameObject);
        }
    }

    /// <summary>
    /// Runs each text's TextScale, then sets all texts to the smallest resulting size, never above
    /// 11. The second loop dereferences every entry, so the list must hold no nulls.
    /// </summary>
    private void GlobalScaleForText(List<SpriteText> texts)
    {
        float scaleResult = 11f;
        foreach (var text in texts)
        {
            ScaleForText(text);

            if (text != null && text.characterSize < scaleResult)
            {
                scaleResult = text.characterSize;
            }
        }

        foreach (var text in texts)
        {
            text.SetCharacterSize(scaleResult);
        }
    }

    private void ScaleForText(SpriteText sText)
    {
        if (sText != null)
        {
            TextScale scale = sText.GetComponent<TextScale>();
            if (scale != null)
            {
                scale.Scale();
            }
        }
    }

    /// <summary>
    /// Uses only the first rule in config order whose conditions all hold. If it can be shown, the
    /// button opens the in-game store with that item category and gets a boss or tank hint;
    /// otherwise the button is destroyed. With no matching rule, the button is left as the prefab
    /// made it.
    /// </summary>
    private void SetRecommendItem(bool canShow)
    {
        UIButton button = Utils.FindComponent<UIButton>(_offsetTransform, "RecommendedButton");
        if (button == null || _recommendItems == null) return;

        foreach (var recomItem in _recommendItems)
        {
            if (!recomItem.CompleteCondition()) 
                continue;

            List<ConsumableShopItem> recItems = new List<ConsumableShopItem>();

            // A NONE type keeps the empty list, which leads to the button being destroyed.
            switch (recomItem.GetRecommendedTypeItem())
            {
                case RecommendItem.TypeItem.MEDKIT:
                    recItems = Singleton.MiscellaneousManager.FindMedkitShopItems();
                    break;
                case RecommendItem.TypeItem.GRENADE:
                    recItems = Singleton.MiscellaneousManager.FindGrenadeShopItems();
                    break;
                case RecommendItem.TypeItem.BAZOOKA:
                    recItems = Singleton.MiscellaneousManager.FindBazookaShopItems();
                    break;
                case RecommendItem.TypeItem.ARTILLERY:
                    recItems = Singleton.MiscellaneousManager.FindAirStrikeShopItems();
                    break;
            }

            // All four must hold: the wave allows showing rewards, no win is shown, and the
            // category has shop items.
            if (_currentWave.showReward && canShow && recItems != null && recItems.Count > 0)
            {
                Transform offset = Utils.FindTransform(button.transform, "IconOffset");

                // The lambda captures this iteration's list, so the store popup shows the
                // recommended category.
                GUIUtils.HookButton(button, () =>
                {
                    PopupManager.CreateInGameStorePopup(recItems, false);
                }, true);

                BaseControlledElement controlledButton = ControllerManager.GetControlledElementFromObject(button.name, button, _mappingInfo);
                if (controlledButton != null)
                {
                    _mainPopup.ControlledElements.Add(controlledButton);
                }
                
                SpriteText text = Utils.FindComponent<SpriteText>(button.gameObject, "MainText");
                text.Text = Zenmetor.Localization.Strings.GetString(recomItem.TextID);
                TextScale scale = text.GetComponent<TextScale>();
                if (scale != null)
                {
                    scale.Scale();
                }

                LocalizationComponent locText = Utils.FindComponent<LocalizationComponent>(button.transform, "SimpleText");
                if (locText != null)
                {
                    // Boss takes precedence over tank; with neither, SimpleText keeps its existing
                    // string but is still rescaled.
                    AIHumanSpawnerEndless endlessManager = FindObjectOfType(typeof(AIHumanSpawnerEndless)) as AIHumanSpawnerEndless;
                    if (endlessManager != null)
                    {
                        string text1 = string.Empty;
                        if (endlessManager.CheckNextWaveHasBoss())
                        {
                            text1 = "BOSS INCOMING NEXT WAVE!";
                        }
                        else if (endlessManager.CheckNextWaveHasTank())
                        {
                            text1 = "HIGH CHANCE OF TANK SPOTTED ON THE NEXT WAVE!";
                        }

                        if (text1 != string.Empty)
                        {
                            locText.SetString(text1);
                        }
                        TextScale localScale = locText.GetComponent<TextScale>();
                        if (localScale != null)
                        {
                            localScale.Scale();
                        }
                    }
                }
            }
            else
            {
                Destroy(button.gameObject);
            }
            // Returns after the first matching rule, whether the button was filled or destroyed.
            return;
        }
    }

	/// <summary>
	/// Points every screen placement in the popup at the UI camera, then hooks Continue to close
	/// the popup. It also hooks Store to the confirmation flow, or destroys Store when the store
	/// has nothing to offer.
	/// </summary>
	private void SetEndlessDownButton()
	{
		foreach (EZScreenPlacement screenPlacement in GetComponentsInChildren<EZScreenPlacement>())
		{
			screenPlacement.renderCamera = Singleton.UI.UICamera;
		}

        UIButton button = Utils.FindComponent<UIButton>(transform, "ContinueButton");
        if (button != null)
        {
            GUIUtils.HookButton(button, () =>
            {
                _mainPopup.Close();
            });
            BaseControlledElement controlledButton = ControllerManager.GetControlledElementFromObject(button.name, button, _mappingInfo);
            if (controlledButton != null)
            {
                _mainPopup.ControlledElements.Add(controlledButton);
            }
        }

        button = Utils.FindComponent<UIButton>(transform, "StoreButton");
        if (button != null)
        {
            if (Singleton.ShopData.IsStoreHasAvailableItems())
            {
                GUIUtils.HookButton(button, GoToStoreButtonClicked);
            }
            else
            {
                Destroy(button.gameObject);
            }
            BaseControlledElement controlledButton = ControllerManager.GetControlledElementFromObject(button.name, button, _mappingInfo);
            if (controlledButton != null)
            {
                _mainPopup.ControlledElements.Add(controlledButton);
            }
        }
	}

    /// <summary>
    /// Parses each recommend_items/recommend_item node into a RecommendItem, in document order.
    /// That order decides priority in SetRecommendItem. A null, empty or unloadable path leaves
    /// _recommendItems null.
    /// </summary>
    private void Load(string doc)
    {
        if (doc == null || doc == string.Empty)
        {
            return;
        }

        var configDoc = Utils.LoadXMLConfig(doc);
        if (configDoc == null)
        {
            return;
        }

        var nodes = configDoc.SelectNodes("recommend_items/recommend_item");
        if (nodes == null)
        {
            return;
        }

        _recommendItems = new List<RecommendItem>();
        foreach (XmlNode node in nodes)
        {
            RecommendItem item = new RecommendItem();
            item.Load(node);
            _recommendItems.Add(item);
        }	
    }

    /// <summary>
    /// One recommendation rule: an item category to suggest, plus conditions that must all hold at
    /// the end of the wave.
    /// </summary>
    private class RecommendItem
    {
        public enum TypeItem
        {
            NONE,
            MEDKIT,
            BAZOOKA,
            GRENADE,
            ARTILLERY
        }

        private TypeItem _type;
        /// <summary>
        /// Stays null when the type attribute is not a TypeItem name, which makes CompleteCondition
        /// always false.
        /// </summary>
        private List<ConditionBase> _conditions;

        public string TextID;

        public RecommendItem()
        {

        }

        /// <summary>
        /// Reads the category from "type" (an exact, case-sensitive enum name) and builds the
        /// conditions from the optional attributes count_less, wave_has and health_less.
        /// </summary>
        public void Load(XmlNode node)
        {
            string type = XmlHelper.GetStringAttribute(node, "type");

            if (!System.Enum.IsDefined(typeof(TypeItem), type))
            {
                return;
            }

            _type = (TypeItem)System.Enum.Parse(typeof(TypeItem), type);

            _conditions = new List<ConditionBase>();

            // count_less becomes a stock-below condition for the item's own category; float.Parse
            // uses the current culture's number format.
            var count_less = node.Attributes["count_less"];
            if (count_less != null)
            {
                float count = float.Parse(count_less.Value);

                switch (_type)
                {
                    case TypeItem.MEDKIT:
                        _conditions.Add(new ConditionMedkitsCountLess(count));
                        break;
                    case TypeItem.ARTILLERY:
                        _conditions.Add(new ConditionArtilleryCountLess(count));
                        break;
                    case TypeItem.GRENADE:
                        _conditions.Add(new ConditionGrenadesCountLess(count));
                        break;
                    case TypeItem.BAZOOKA:
                        _conditions.Add(new ConditionBazookasCountLess(count));
                        break;
                    default:
                        break;
                }
            }

            // textID is read without a null check, so every node with a valid type must carry it.
            TextID = node.Attributes["textID"].Value;

            var waveHas = node.Attributes["wave_has"];
            if (waveHas != null)
            {
                // Only the values "tank" and "boss" add a condition; any other value adds nothing.
                if (waveHas.Value == "tank")
                {
                    _conditions.Add(new ConditionWaveHasTank());
                }
                if (waveHas.Value == "boss")
                {
                    _conditions.Add(new ConditionWaveHasBoss());
                }
            }

            if (node.Attributes["health_less"] != null)
            {
                // The player's health percentage must be at or below this value.
                _conditions.Add(new ConditionHealth(XmlHelper.GetFloatAttribute(node, "health_less", 1.0f)));
            }
        }

        /// <summary>
        /// Returns true only when every condition holds. A rule with a valid type but no condition
        /// attributes always passes.
        /// </summary>
        public bool CompleteCondition()
        {
            if (_conditions == null) 
                return false;

            foreach (var condition in _conditions)
            {
                if (!condition.Completed())
                {
                    return false;
                }
            }

            return true;
        }

        public TypeItem GetRecommendedTypeItem()
        {
            return _type;
        }

        private interface ConditionBase
        {
            bool Completed();
        }

        private class ConditionHealth: ConditionBase
        {
            private float healthPersent;
            public ConditionHealth(float health)
            {
                healthPersent = health;
            }
            public bool Completed()
            {
                // Inclusive comparison: health equal to the threshold counts as met.
                return PlayerRoot.HealthPercentage <= healthPersent;
            }
        }

        private class ConditionWaveHasTank : ConditionBase
        {
            public ConditionWaveHasTank()
            {
            }
            public bool Completed()
            {
                return Singleton.EndlessManager.HasTankOnCurrentWave();
            }
        }

        private class ConditionWaveHasBoss : ConditionBase
        {
            public ConditionWaveHasBoss()
            {
            }
            public bool Completed()
            {
                return Singleton.EndlessManager.HasBossOnCurrentWave();
            }
        }

        private class ConditionMedkitsCountLess: ConditionBase
        {
            private float _count;

            public ConditionMedkitsCountLess(float count)
            {
                _count = count;
            }

            public bool Completed()
            {
                // Strictly less: count_less 2 matches 0 or 1 medkits. The other stock conditions
                // compare the same way.
                return Singleton.PlayerData.MedkitsAmount < _count;
            }
        }

        private class ConditionGrenadesCountLess: ConditionBase
        {
            private float _count;

            public ConditionGrenadesCountLess(float count)
            {
                _count = count;
            }

            public bool Completed()
            {
                return Singleton.PlayerData.GrenadesAmount < _count;
            }
        }

        private class ConditionArtilleryCountLess: ConditionBase
        {
            private float _count;

            public ConditionArtilleryCountLess(float count)
            {
                _count = count;
            }

            public bool Completed()
            {
                return Singleton.PlayerData.AirStrikeAmount < _count;
            }
        }

        private class ConditionBazookasCountLess: ConditionBase
        {
            private float _count;

            public ConditionBazookasCountLess(float count)
            {
                _count = count;
            }

            public bool Completed()
            {
                return Singleton.PlayerData.BazookasAmount < _count;
            }
        }
    }
}
