/*
 * Drives the main menu screen. Init looks up the menu buttons, hooks their tap handlers, fills
 * their labels, adds a store badge and maps the buttons to controller actions; Update then keeps
 * the spy and event widgets current while the view is enabled. Two toggles share state: the spy
 * pair (intelligence button versus spy-sighted button with countdown) is chosen by
 * SetSpyButtonState and tracked in _visibility, and the lab defence event panel is chosen by
 * SetEventActivity and tracked in _eventEnabled. The heavier checks in Update run at most once per
 * CHECK_TIME seconds, while countdown texts refresh every frame. Init must run before Update,
 * which uses the fields Init fills.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MainMenu : MonoBehaviour
{
    private UIButton _spySightedButton = null;
    private UIButton _bureauIntellegenceButton = null;
    private UIButton _labDefenceFirstTapButton = null;
    private UIButton _labDefenceButton = null;
    private Transform _eventActiveTransform = null;
    private Transform _eventPasiveTransform = null;
    private SpriteText _eventTimer = null;
    private SpriteText _eventName = null;
    /// <summary>
    /// True while the active event panel shows; only SetEventActivity changes it.
    /// </summary>
    private bool _eventEnabled = false;
    /// <summary>
    /// Update does nothing until EnableView(true) is called.
    /// </summary>
    private bool _viewEnabled = false;
    private SpriteText _timer = null;
    private const float CHECK_TIME = 60.0f;
    /// <summary>
    /// True while the spy-sighted button with its countdown is in use; Update compares it with
    /// SpyMissionHelper.NewSpyMission to decide when to redo the button switch.
    /// </summary>
    private bool _visibility = true;
    /// <summary>
    /// Starting at minus CHECK_TIME makes the first Update pass the 60-second test at once, since
    /// Time.time minus -60 exceeds 60 as soon as Time.time is above zero.
    /// </summary>
    private float _lastTimeCheck = -CHECK_TIME;

    private List<BaseControlledElement> _controlledElements = new List<BaseControlledElement>();

    /// <summary>
    /// Pairs controller buttons with menu elements by name; the names must match the keys added to
    /// tmpStrList in Init, where both spy buttons use "SpyButton".
    /// </summary>
    private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>(new[] {
        new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "CampaignButton", "CampaignButton"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.B, ControlledActions.ActionState.Down, "LabDefenceButton", "LabDefenceButton"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.X, ControlledActions.ActionState.Down, "SpyButton", "SpyButton"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Y, ControlledActions.ActionState.Down, "StoreButton", "StoreButton"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Pause, ControlledActions.ActionState.Down, "SettingsButton", "SettingsButton")
    });

    public void Init()
    {
        Transform buttons = Utils.FindTransform(transform, "Buttons");

        UIButton campaignButton = Utils.FindComponent<UIButton>(buttons, "CampaignButton");
        GUIUtils.HookButton(campaignButton, OnCampaignButtonTapped);
        SpriteText campaignButtonText = Utils.FindComponent<SpriteText>(campaignButton.gameObject, "Text2");
        if (campaignButtonText != null)
        {
        	// Shows stars earned over the maximum, counted as three per level that has a tree
        	// position; for example 20 such levels give a maximum of 60.
        	campaignButtonText.Text = string.Format("RGBA(0,1,0,1){0}[#] / {1}", Singleton.LevelProgression.GetStarsCount(), MapFlowScript.LevelDescriptions.FindAll(lev => lev.levelInfo.TreePosition != null).Count * 3);
            TextScale scanedTextScale = campaignButtonText.GetComponent<TextScale>();
            if (scanedTextScale != null)
            {
                scanedTextScale.Scale();
            }
        }
        

        // Each entry pairs a lookup name with a button; the list is turned into controller
        // elements at the end of Init using _mappingInfo.
        List<StringControlledElement> tmpStrList = new List<StringControlledElement>();
        tmpStrList.Add(new StringControlledElement( campaignButton.name, campaignButton));

		_labDefenceButton = Utils.FindComponent<UIButton>(buttons, "LabDefenceButton");
        GUIUtils.HookButton(_labDefenceButton, OnLabDefenceButtonTapped);
        SpriteText labDefenceButtonTextLabel = Utils.FindComponent<SpriteText>(_labDefenceButton.gameObject, "Text2");
        if (labDefenceButtonTextLabel != null)
        {
            labDefenceButtonTextLabel.Text = Utils.GetMoneyString(Singleton.PlayerData.SurvivalScore);
        }

        _eventActiveTransform = Utils.FindTransform(_labDefenceButton.transform,"EventActive");
        _eventPasiveTransform = Utils.FindTransform(_labDefenceButton.transform,"EventPasive");

        _eventName = Utils.FindComponent<SpriteText>(_eventActiveTransform,"EventName",true);
        _eventTimer = Utils.FindComponent<SpriteText>(_eventActiveTransform,"TimerText",true);
        // Starts with the passive panel; Update turns on the active one when a running event is
        // found.
        SetEventActivity(false);
	
        tmpStrList.Add(new StringControlledElement( _labDefenceButton.name, _labDefenceButton));

        _labDefenceFirstTapButton = Utils.FindComponent<UIButton>(buttons, "FirstTapLabDefenceButton");
        GUIUtils.HookButton(_labDefenceFirstTapButton, OnLabDefenceButtonTapped);
        SpriteText labDefenceFirstTapButtonTextLabel = Utils.FindComponent<SpriteText>(_labDefenceFirstTapButton.gameObject, "Text2");
        if (labDefenceFirstTapButtonTextLabel != null)
        {
            labDefenceFirstTapButtonTextLabel.Text = Utils.GetMoneyString(Singleton.PlayerData.SurvivalScore);
        }

        // The first-tap variant shows until the stored flag is cleared by a lab defence tap; a
        // missing flag reads as true, so it shows when nothing has been stored yet.
        if(_labDefenceFirstTapButton != null && _labDefenceButton != null)
            if(StorageHelper.ReadBool("IsFirstTimeOpenedBaseDefense", true))
            {                                                        
                _labDefenceFirstTapButton.gameObject.SetActive(true);
                _labDefenceButton.gameObject.SetActive(false);
            }
            else
            {
                _labDefenceFirstTapButton.gameObject.SetActive(false);
                _labDefenceButton.gameObject.SetActive(true);
            }

        // Added under the regular lab defence button's name, so both lab defence buttons share one
        // key in the list.
        tmpStrList.Add(new StringControlledElement( _labDefenceButton.name, _labDefenceFirstTapButton));

        _bureauIntellegenceButton = Utils.FindComponent<UIButton>(buttons, "IntellButton");
        GUIUtils.HookButton(_bureauIntellegenceButton, OnBureauIntellegenceButtonTapped);
        // Both spy buttons use the "SpyButton" key, matching the X entry in _mappingInfo;
        // SetSpyButtonState leaves at most one of them active.
        tmpStrList.Add(new StringControlledElement( "SpyButton", _bureauIntellegenceButton));

        _spySightedButton = Utils.FindComponent<UIButton>(buttons, "SpySightedButton");
        GUIUtils.HookButton(_spySightedButton, OnSpySightedButtonTapped);
        _timer = Utils.FindComponent<SpriteText>(_spySightedButton.transform, "TimerText");
        tmpStrList.Add(new StringControlledElement( "SpyButton", _spySightedButton));

        UIButton settingsButton = Utils.FindComponent<UIButton>(buttons, "SettingsButton");
        GUIUtils.HookButton(settingsButton, OnSettingsButtonTapped);
        tmpStrList.Add(new StringControlledElement( settingsButton.name, settingsButton));

        UIButton storeButton = Utils.FindComponent<UIButton>(buttons, "StoreButton");
        GUIUtils.HookButton(storeButton, OnStoreButtonTapped);
        tmpStrList.Add(new StringControlledElement( storeButton.name, storeButton));

        UIButton moreGamesButton = Utils.FindComponent<UIButton>(buttons, "MenuMoreGamesButton");
        GUIUtils.HookButton(moreGamesButton, OnMoreGamesTapped);
        tmpStrList.Add(new StringControlledElement( moreGamesButton.name, moreGamesButton));

        List<ShopConfigItem> items = null;
        bool isDiscount = Singleton.ShopData.IsStoreHasDiscountItems();
        bool isNew = Singleton.ShopData.IsStoreHasNewItems();
        // Discount items take precedence: when both discount and new items exist, only the sale
        // badge is built, with the discount items.
        if (isDiscount)
        {
            items = Singleton.ShopData.GetAllDiscountItemsInStore();
        } else if (isNew)
        {
            items = Singleton.ShopData.GetAllNewItemsInStore();
        }

        Transform badgePosition = Utils.FindTransform(storeButton.transform, "BadgeOffset");
        if (isDiscount)
        {
            GameObject badgePrefab = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/SaleBadgeButtonNormal.prefab");
            badgePrefab.transform.parent = badgePosition;
            badgePrefab.transform.localPosition = Vector3.zero;
            badgePrefab.transform.localScale = Vector3.one*.5f;
            SaleBadgeButtonHandler handler = badgePrefab.GetComponentInChildren<SaleBadgeButtonHandler>();
            handler.Init(items);
        } else if (isNew)
        {
            GameObject badgePrefab = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/NewBadgeButtonNormal.prefab");
            badgePrefab.transform.parent = badgePosition;
            badgePrefab.transform.localPosition = Vector3.zero;
            badgePrefab.transform.localScale = Vector3.one*.5f;
            NewBadgeButtonHandler handler = badgePrefab.GetComponentInChildren<NewBadgeButtonHandler>();
            handler.Init(items);
        }

        // Must follow the lookups above, since it toggles the two spy buttons found there.
        SetSpyButtonState();
        _controlledElements = ControllerManager.ParseListToControlledElements(tmpStrList, _mappingInfo);
        Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.QueryOwnedItems();
    }

    public void OnMoreGamesTapped()
    {
        if (PlayHavenHelper.IsAvailable())
        {
            PlayHavenHelper.MoreGames();
        }
    }

    void OnCampaignButtonTapped()
    {
        Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);
        if (MapFlowScript.MapFlow != null)
            StartCoroutine(MapFlowScript.MapFlow.GoToView(MapFlowScript.TypeView.Back, null));
    }

    void OnBureauIntellegenceButtonTapped()
    {
        Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);
        PopupManager.CreateBureauInfoWindow();
    }

    void OnSpySightedButtonTapped()
    {
        Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);
        PopupManager.CreateSpySightingWindow();
    }

    void OnSettingsButtonTapped()
    {
        Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);
        PopupManager.CreatePauseMenuPopup();
    }

    void OnStoreButtonTapped()
    {
        Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);
        if (MapFlowScript.MapFlow != null)
            StartCoroutine(MapFlowScript.MapFlow.GoToView( MapFlowScript.TypeView.Store, false));
    }

    void OnMultiplayerButtonTapped()
    {
        Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);
        Application.LoadLevel("challenge");
    }

    void OnLabDefenceButtonTapped()
    {
        Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);
        if (MapFlowScript.MapFlow != null)
            StartCoroutine(MapFlowScript.MapFlow.GoToView(MapFlowScript.TypeView.Endless, null));

        // Tapping either variant switches to the regular button and clears the stored flag that
        // Init reads to pick the variant.
        if(_labDefenceButton != null && _labDefenceFirstTapButton != null)
        {
            _labDefenceFirstTapButton.gameObject.SetActive(false);
            _labDefenceButton.gameObject.SetActive(true);
            StorageManagerCached.WriteCached("IsFirstTimeOpenedBaseDefense", false);
        }
    }

    /// <summary>
    /// Shows the spy-sighted button only when the bureau group is unlocked, the spy info lists at
    /// least one mission, and time is left; otherwise the intelligence button shows. When the
    /// bureau is locked both are hidden and _visibility keeps its value.
    /// </summary>
    private void SetSpyButtonState()
    {
        if(_bureauIntellegenceButton != null && _spySightedButton != null)
        {
            #region bureauIntellegenceButton/_spySightedButton switch
            if (Singleton.ShopData.IsBureauGroupUnlocked())
            {
                if (SpyMissionHelper.SpyInfo != null && SpyMissionHelper.SpyInfo.ListAllMissionsKontagentIds.Count > 0)
                {
                    // TotalHours is above zero for any positive time left, even a few seconds.
                    if (SpyMissionHelper.GetTimeLeft().TotalHours > 0)
                    {
                        _spySightedButton.gameObject.SetActive(true);
                        _bureauIntellegenceButton.gameObject.SetActive(false);
                        _visibility = true;
                    }
                    else
                    {
                        _spySightedButton.gameObject.SetActive(false);
                        _bureauIntellegenceButton.gameObject.SetActive(true);
                        _visibility = false;
                    }
                }
                else
                {
                    _spySightedButton.gameObject.SetActive(false);
                    _bureauIntellegenceButton.gameObject.SetActive(true);
                    _visibility = false;
                }
            }
            else
            {
                _spySightedButton.gameObject.SetActive(false);
                _bureauIntellegenceButton.gameObject.SetActive(false);
            }

            #endregion
        }
    }

    public void EnableView (bool enable)
    {
        _viewEnabled = enable;
    }

    void Update()
    {
        if(!_viewEnabled)
            return;

        #region Spy Timer

        // The spy and event checks run once per CHECK_TIME seconds and only while the map flow's
        // first view is the main menu; ClearLastCheckSpyTime makes the next frame run them.
        if(Time.time - _lastTimeCheck > CHECK_TIME && MapFlowScript.FirstView == MapFlowScript.TypeView.MainMenu)
        {
            _lastTimeCheck = Time.time;
            bool newState = SpyMissionHelper.NewSpyMission();
            
            // The buttons are switched only when the result differs from the current state, so
            // repeated equal results leave them alone.
            if (newState != _visibility)
            {
                _visibility = newState;
                SetSpyButtonState();
            }

            // Searched for only while no event panel is active; once active, the per-frame timer
            // below takes over until the event runs out.
            if(!_eventEnabled)
            {
                GameEvent ev = EndlessEventHelper.GetCurrentEvent();
                GameEventInfo ei = EndlessEventHelper.GetCurrentEventInfo();
                if( ev != null && ei != null )
                {
                    // The event counts as running when its info is not marked ended, or when the
                    // info names a different event than the current one.
                    if( !ei.IsEnded || ev.GameEventName != ei.NameEvent )
                    {
                        SetEventActivity(true);
                        _eventName.Text = Zenmetor.Localization.Strings.GetStringFormat("EVENT NUM",ev.GameEventNumber);
                    }
                }
            }
        }

        if( _visibility ){

            TimeSpan ts = SpyMissionHelper.GetTimeLeft();

            if( _timer != null){
                // Keeps the timer object's active state in step with NeedShowTimer, setting it
                // only when they differ.
                if( SpyMissionHelper.NeedShowTimer != _timer.gameObject.activeInHierarchy ){
                    _timer.gameObject.SetActive(SpyMissionHelper.NeedShowTimer);
                }
                if( ts.TotalSeconds >= 0){
                    if( _timer.gameObject.activeInHierarchy){
                        // Days are folded into the hour field so times over a day read correctly:
                        // 1 day 3 h 5 min 9 s prints 27:05:09.
                        int Hours = 24 * ts.Days + ts.Hours;
                        _timer.Text = string.Format("{0:00}:{1:00}:{2:00}", Hours, ts.Minutes, ts.Seconds);
                    }
                }
                else{
                    // Once the countdown goes negative the state flips back and SetSpyButtonState
                    // re-evaluates which button to show.
                    _visibility = false;
                    SetSpyButtonState();
                }                
            }
        }

        #endregion

        #region EndlessEventTimer

        // Runs every frame while the event panel is active; the panel is switched off when the
        // event is gone or its time is up.
        if( _eventEnabled && _eventTimer != null )
        {
            GameEvent ev = EndlessEventHelper.GetCurrentEvent();
            if( ev != null )
            {
                if( ev.TimeLeft.TotalSeconds > 0 )
                {
                    // Same day folding as the spy timer: 2 days 1 hour prints as 49 hours.
                    int hours = 24 * ev.TimeLeft.Days + ev.TimeLeft.Hours;
                    _eventTimer.Text = string.Format("{0:00}:{1:00}:{2:00}", hours, ev.TimeLeft.Minutes, ev.TimeLeft.Seconds);
                }
                else
                {
                    SetEventActivity( false );
                }
            }
            else
            {
                SetEventActivity( false );
            }
        }

        #endregion
    }

    /// <summary>
    /// Shows exactly one of the active and passive event panels and records the choice; both
    /// transforms are looked up in Init, so this must not run before them.
    /// </summary>
    private void SetEventActivity(bool show)
    {
        _eventEnabled = show;
        _eventActiveTransform.gameObject.SetActive( show );
        _eventPasiveTransform.gameObject.SetActive( !show );
    }

    /// <summary>
    /// Resets the throttle so the next enabled Update on the main menu rechecks spy missions and
    /// events at once.
    /// </summary>
    public void ClearLastCheckSpyTime()
    {
        _lastTimeCheck = -CHECK_TIME;
    }

    public List<BaseControlledElement> MappingActiveElements
    {
        get
        {
            if(_controlledElements != null)
            {
                // Drops elements whose IsAlive is false on every read, changing the list in place,
                // so callers get only live elements.
                _controlledElements.RemoveAll(elm => !elm.IsAlive);
            }
            return _controlledElements;
        }
    }
}
