/*
 * Drives navigation between the map, campaign, brief, store, statistic, upgrade, main menu and
 * endless screens. Start finds the fixed buttons in the scene, instantiates the main menu,
 * campaign, map and endless prefabs under this object, and then starts GoToView on the start view.
 * GoToView hides the current view, shows the target and toggles the shared buttons through
 * ShowHideButtons. The static FirstView, LastView and LastLastView fields hold the current view
 * and the two before it, and they decide where Back leads. OnMappingActiveElements collects the
 * controller-navigable elements of the current view and clears the NeedRemapping flag that each
 * finished transition sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapFlowScript : MonoBehaviour {
	private const string CAMPAIGN_VIEW_OBJECT = "Assets/Resources/GUI/Prefabs/Maps/CampaignView.prefab";
	private const string MAIN_MENU_OBJECT = "Assets/Resources/GUI/Prefabs/MainMenu/Prefabs/MainMenu.prefab";
	private const string MAP_VIEW_OBJECT = "Assets/Resources/GUI/Prefabs/Maps/MapView.prefab";
	private const string ENDLESS_VIEW_OBJECT = "Assets/Resources/GUI/Prefabs/Maps/EndlessView.prefab";

	/// <summary>
	/// Back is never stored as a view: GoToView turns it into a real target based on FirstView.
	/// Statistic and Upgrade open through the store's EnableStats and EnableUpgrade, and Null has
	/// no view attached.
	/// </summary>
	public enum TypeView {
		Null,
		Statistic,
		Back,
		Map,
		Campaign,
		Brief,
		Endless,
		Store,
		Upgrade,
		MainMenu
	}
	
	/// <summary>
	/// FirstView is the view currently shown and is set at the end of every GoToView. LastView is
	/// the one before it, and LastLastView is the one before that; LastLastView holds the return
	/// target while Statistic or Upgrade is open.
	/// </summary>
	public static TypeView FirstView = TypeView.Map;
	public static TypeView LastView = TypeView.Map;
	public static TypeView LastLastView = TypeView.Map;
	/// <summary>
	/// StartView is read once in Start. MainMenu becomes Map there when the bureau group is still
	/// locked, and any value without its own case also becomes Map.
	/// </summary>
	public static TypeView StartView = TypeView.MainMenu;
	/// <summary>
	/// StoreStart is the store group selected in Start when StartView is Store.
	/// </summary>
	public static string StoreStart = "bank";
	
	public ButtonFlowCreate ButtonsFlow;
	/// <summary>
	/// Set the first time Map is shown, so the mission-finish report runs at most once for each
	/// instance of this script.
	/// </summary>
	private bool _isShowPlayHavenMissionFinish = false;	

	/// <summary>
	/// Filled on the first read of LevelDescriptions and then kept for every later read, because
	/// the field is static.
	/// </summary>
	private static List<LevelBuilderUtility.LevelDescription> _levelDescrs;
	public static List<LevelBuilderUtility.LevelDescription> LevelDescriptions {
		get {
			if(_levelDescrs == null) {
				_levelDescrs = LevelBuilderUtility.GetLevelDescriptions();
			}
			return _levelDescrs;
		}
	}
	
	/// <summary>
	/// True from the end of each GoToView until OnMappingActiveElements next runs. It is false when
	/// no instance exists.
	/// </summary>
	public static bool NeedRemapping {
		get {
			if(_flow != null) {
				return _flow._needRemapping;
			}
			return false;
		}
	}
	private bool _needRemapping;
	
	/// <summary>
	/// Static guard on GoToView: a call that arrives while a transition is running exits at once
	/// and is not queued. Start resets it because static values outlive this object.
	/// </summary>
	private static bool _isGoToView = false;
	
	private BriefView _brief;
	private MapView _map;
	private StoreFlowScript _store;
	private EndlessView _endless;
	
	private MapsScreen_HideableElement _mainMenuHE;
	private MapsScreen_HideableElement _campaignHE;
	private MapsScreen_HideableElement _backButton;
	private MapsScreen_HideableElement _mainMenuButton;
	private MapsScreen_HideableElement _spyButton1;
	private MapsScreen_HideableElement _spyButton2;
	private MapsScreen_HideableElement _additionalStoreButton;
	private MapsScreen_HideableElement _mainStoreButton;
	private MapsScreen_HideableElement _moreGamesButton;
	private MapsScreen_HideableElement _gamecircleButton;	
	private MapsScreen_HideableElement _gpcButton;
	private MapsScreen_HideableElement _smButton;
	private MapsScreen_HideableElement _gfButton;
	private MapsScreen_HideableElement _gpButton;
	private MapsScreen_HideableElement _campaignMoreGamesButton;
	private MapsScreen_HideableElement _storeMoreGamesButton;
	private MapsScreen_HideableElement _briefHE;
	private SpriteText _starIndicator;
	private SpriteText _starIndicatorMax;
	private MapsScreen_HideableElement _starIndicatorHE;
	private MapsScreen_HideableElement _rewardButtonHE;
	private MapsScreen_HAlpha _shadowHE;
	
	/// <summary>
	/// Static so that the static tutorial helpers can reach them. Both stay null when the scene has
	/// no TutorialMapView, and every helper then does nothing.
	/// </summary>
	private static MapsScreen_HideableElement _tutorialHE;
	private static TutorialMapView _tutorialMapView;
	
	private static MainMenu _mainMenu;
	private static CompareItemsScreen _compareItemsScreen;
	private static UpgradeScreen _upgradeScreen;
	private static CampaignView _campaign;
	private static StoreScreen _storeScreen;
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy. It backs MapFlow and the static members that read
	/// instance fields.
	/// </summary>
	private static MapFlowScript _flow;
	
	/// <summary>
	/// Set by CheckForButtonBack and cleared on entering Brief. While it is false and LastLastView
	/// is Brief, leaving Statistic or Upgrade returns to the brief rather than to LastView.
	/// </summary>
	private static bool _closeLastStat = false;
	
	/// <summary>
	/// Id of the store group that was active when Statistic or Upgrade opened. The currency group
	/// is skipped. Back from those screens selects this group again.
	/// </summary>
	private string _lastGroupName;
		
	private List<BaseControlledElement> _controlledElements = new List<BaseControlledElement>();
	/// <summary>
	/// Binds controller actions to element names, and these names must match the strings given to
	/// StringControlledElement. B triggers MainMenuButton or BackButton, and Pause triggers
	/// SettingsButton, which is the name the main menu button gets in Start while the bureau group
	/// is locked.
	/// </summary>
	private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>() {
		new ControllerManager.MappingInfo(ControlledActions.ActionType.LeftShoulder, ControlledActions.ActionState.Down, "MoreGamesButton", "MoreGamesButton"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.LeftShoulder, ControlledActions.ActionState.Down, "CampaignMoreGamesButton", "CampaignMoreGamesButton"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.LeftShoulder, ControlledActions.ActionState.Down, "StoreMoreGamesButton", "StoreMoreGamesButton"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.RightShoulder, ControlledActions.ActionState.Down, "SpyButton", "SpyButton"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.X, ControlledActions.ActionState.Down, "StoreButton", "StoreButton"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.B, ControlledActions.ActionState.Down, "MainMenuButton", "MainMenuButton"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.B, ControlledActions.ActionState.Down, "BackButton", "BackButton"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.Pause, ControlledActions.ActionState.Down, "SettingsButton", "SettingsButton")
	};

	/// <summary>
	/// Awake runs before any Start in the scene, so MapFlow is already set when other scripts
	/// start.
	/// </summary>
	private void Awake() {
		_flow = this;
	}
	
	// Use this for initialization
	void Start () {
		Camera camera = GameObject.Find("BackgroundCamera").GetComponent<Camera>();
		if (camera != null) {
			camera.backgroundColor = Color.black;
		}
		// The static navigation state from a previous scene is reset, so this scene always begins
		// as if the map were showing.
		_isGoToView = false;
		
		FirstView = TypeView.Map;
		LastView = TypeView.Map;
		LastLastView = TypeView.Map;
				
		// OnUnlockBureauGroup rebuilds the controller list once the main menu becomes available.
		// The delegate is removed in OnDestroy.
		Singleton.ShopData.AddOnUnlockStoreGroupDelegate(OnUnlockBureauGroup);

		Transform trans = Utils.FindTransform(ButtonsFlow.transform, "BackButton");
		_backButton = trans.GetComponent<MapsScreen_HideableElement>();

		List<StringControlledElement> stringControlledElements = new List<StringControlledElement>();
		// The back, main menu, spy and main store buttons are required: their lookups are not
		// null-checked here or in ShowHideButtons.
		stringControlledElements.Add(new StringControlledElement(_backButton.name, _backButton.GetComponent<UIButton>()));

		trans = Utils.FindTransform(ButtonsFlow.transform, "MainMenuButton");
		_mainMenuButton = trans.GetComponent<MapsScreen_HideableElement>();
		// While the bureau group is locked, this button is registered under SettingsButton, so
		// Pause activates it instead of B.
		stringControlledElements.Add(new StringControlledElement(Singleton.ShopData.IsBureauGroupUnlocked()
			? "MainMenuButton"
			: "SettingsButton"	, _mainMenuButton.GetComponent<UIButton>()));

		trans = Utils.FindTransform(ButtonsFlow.transform, "SpySightedButton", true);
		_spyButton1 = trans.GetComponent<MapsScreen_HideableElement>();
		trans = Utils.FindTransform(ButtonsFlow.transform, "IntellButton", true);
		_spyButton2 = trans.GetComponent<MapsScreen_HideableElement>();
		// Both spy buttons share the name SpyButton, so RightShoulder is mapped to whichever of
		// them is active.
		stringControlledElements.Add(new StringControlledElement("SpyButton", _spyButton1.GetComponent<UIButton>()));
		stringControlledElements.Add(new StringControlledElement("SpyButton", _spyButton2.GetComponent<UIButton>()));
		
		_additionalStoreButton = GameObject.Find("AdditionalStoreButton").GetComponent<MapsScreen_HideableElement>();
		_mainStoreButton = GameObject.Find("MainStoreButton").GetComponent<MapsScreen_HideableElement>();
		stringControlledElements.Add(new StringControlledElement("StoreButton", _mainStoreButton.GetComponent<UIButton>()));
		
		// The more-games buttons are optional: when one is missing its field stays null, and every
		// later use checks for null first.
		GameObject moreGamesGO = GameObject.Find("MoreGamesButton");
		if(moreGamesGO != null) {
			_moreGamesButton = moreGamesGO.GetComponent<MapsScreen_HideableElement>();
			stringControlledElements.Add(new StringControlledElement(_moreGamesButton.name, _moreGamesButton.GetComponent<UIButton>()));
		} else {
			_moreGamesButton = null;
		}
		
		GameObject campaignMoreGamesGO = GameObject.Find("CampaignMoreGamesButton");
		if(campaignMoreGamesGO != null) {
			_campaignMoreGamesButton = campaignMoreGamesGO.GetComponent<MapsScreen_HideableElement>();
			stringControlledElements.Add(new StringControlledElement(_campaignMoreGamesButton.name, _campaignMoreGamesButton.GetComponent<UIButton>()));
		} else {
			_campaignMoreGamesButton = null;
		}
		
		GameObject storeMoreGamesGO = GameObject.Find("StoreMoreGamesButton");
		if(storeMoreGamesGO != null) {
			_storeMoreGamesButton = storeMoreGamesGO.GetComponent<MapsScreen_HideableElement>();
			stringControlledElements.Add(new StringControlledElement(_storeMoreGamesButton.name, _storeMoreGamesButton.GetComponent<UIButton>()));
		} else {
			_storeMoreGamesButton = null;
		}
		
		// These optional buttons are only shown or hidden by ShowHideButtons and are never
		// registered for controller input.
		GameObject gamecircleGO = GameObject.Find("GameCircleButton");
		if(gamecircleGO != null) {
			_gamecircleButton = gamecircleGO.GetComponent<MapsScreen_HideableElement>();
		} else {
			_gamecircleButton = null;
		}
		
        GameObject gpGO = GameObject.Find("GPlusButton");
        if (gpGO != null) {
            _gpButton = gpGO.GetComponent<MapsScreen_HideableElement>();
        } else {
            _gpButton = null;
        }

		GameObject gpcGO = GameObject.Find("GPController");
		if (gpcGO != null) {
			_gpcButton = gpcGO.GetComponent<MapsScreen_HideableElement>();
		} else {
			_gpcButton = null;
		}
		
		GameObject smGO = GameObject.Find("SessionMButton");
		if (smGO != null) {
			_smButton = smGO.GetComponent<MapsScreen_HideableElement>();
		} else {
			_smButton = null;
		}
		
		GameObject gfGO = GameObject.Find("GiftingButton");
		if (gfGO != null) {
			_gfButton = gfGO.GetComponent<MapsScreen_HideableElement>();
		} else {
			_gfButton = null;
		}

		// On the star counter, Label1 shows the stars earned in a campaign and Label3 shows that
		// campaign's maximum.
		Transform t = GameObject.Find("StarCounter").transform;
		_starIndicatorHE = t.GetComponent<MapsScreen_HideableElement>();
		_starIndicator = Utils.FindTransform(t, "Label1").GetComponent<SpriteText>();
		_starIndicatorMax = Utils.FindTransform(t, "Label3").GetComponent<SpriteText>();
		
		t = GameObject.Find("RewardPanel").transform;
		_rewardButtonHE = t.GetComponent<MapsScreen_HideableElement>();
		
		GameObject tutorialMapView = GameObject.Find("TutorialMapView");
		if (tutorialMapView != null)
		{
			_tutorialHE = tutorialMapView.transform.GetComponent<MapsScreen_HideableElement>();
			_tutorialMapView = tutorialMapView.transform.GetComponent<TutorialMapView>();
		}

		HideTutorialMessage();


		// The brief popup is moved under this object and placed at its element's VisiblePosition
		// further down.
		_brief = PopupManager.CreateBriefViewPopup();
		_brief.transform.parent = transform;
		_brief.Init();
		
		// Each view prefab is parented here at local origin. The endless view starts disabled, and
		// the campaign view is enabled only through GoToView or the start branch below.
		GameObject mainMenuGO = Utils.LoadAndInstantiateAssetByPath(MAIN_MENU_OBJECT);
		
		mainMenuGO.transform.parent = transform;
		mainMenuGO.transform.localPosition = Vector3.zero;
		_mainMenu = mainMenuGO.GetComponentInChildren<MainMenu>();
		_mainMenuHE = mainMenuGO.GetComponent<MapsScreen_HideableElement>();
		_mainMenu.Init();
		
		GameObject campaignGO = Utils.LoadAndInstantiateAssetByPath(CAMPAIGN_VIEW_OBJECT);
		
		campaignGO.transform.parent = transform;
		campaignGO.transform.localPosition = Vector3.zero;
		_campaign = campaignGO.GetComponentInChildren<CampaignView>();
		_campaignHE = campaignGO.GetComponent<MapsScreen_HideableElement>();
		
		GameObject mapGO = Utils.LoadAndInstantiateAssetByPath(MAP_VIEW_OBJECT);

		mapGO.transform.parent = transform;
		mapGO.transform.localPosition = Vector3.zero;
		_map = mapGO.GetComponentInChildren<MapView>();
		_map.Init();
		
		GameObject endlessGO = Utils.LoadAndInstantiateAssetByPath(ENDLESS_VIEW_OBJECT);

		endlessGO.transform.parent = transform;
		endlessGO.transform.localPosition = Vector3.zero;
		_endless = endlessGO.GetComponent<EndlessView>();
		_endless.EnableView(false, false);
				
		// The store is an existing scene object, not one created here.
		_store = FindObjectOfType(typeof(StoreFlowScript)) as StoreFlowScript;
		
		_briefHE = _brief.transform.transform.GetComponent<MapsScreen_HideableElement>();
		_shadowHE = Utils.FindComponent<MapsScreen_HAlpha>(transform, "FirstShadow");
		
		_brief.transform.localPosition = _briefHE.VisiblePosition;
		
		_map.transform.localScale = Vector3.one;
				
		if(GameObject.Find("AddButton")) {
			UIButton addButton = GameObject.Find("AddButton").GetComponentInChildren<UIButton>();
			if (addButton != null) {
				GUIUtils.HookButton(addButton, AddButtonPressed);
			}
		}

		// The main menu needs the bureau group, so until that group is unlocked the flow starts on
		// the map instead.
		if (StartView == TypeView.MainMenu && !Singleton.ShopData.IsBureauGroupUnlocked())
		{
			MainMenu.EnableView(false);
			StartView = TypeView.Map;
		}

		// The param value is passed to GoToView. Campaign passes the campaign index, which
		// GoToView reads with int.Parse. Store passes false, which becomes the second argument of
		// the store's EnableView through bool.Parse.
		object param = null;
		switch(StartView) {
			case TypeView.Campaign: 
				param = Singleton.PlayerData.CurrentCampaign;
				_shadowHE.Show();
				break;
			case TypeView.Store:
				param = false;
				StoreScreen.SelectGroupByName(StoreStart);
				_campaignHE.Hide();
				break;
			case TypeView.MainMenu: 
				Singleton.EndlessManager.SaveHighScores();
				param = false;
				_campaignHE.Hide();
				_shadowHE.Hide();
				break;
			case TypeView.Endless:
				param = false;
				PlayHavenHelper.EndlessGroupWave();	
				_campaignHE.Hide();	
				_shadowHE.Hide();
				break;
			default: 
				Singleton.EndlessManager.SaveHighScores();
				StartView = TypeView.Map;
				_campaignHE.Hide();
				_shadowHE.Hide();
				break;
		}
		
		// The main menu element starts hidden. It appears only when GoToView reaches MainMenu.
		_mainMenuHE.Hide();
		
		// StartCoroutine runs GoToView up to its first yield at once. Because FirstView was set to
		// Map above, a Map start skips the hide step entirely.
		StartCoroutine(GoToView(StartView, param));
		
		// Every button under this object ends up with a collider. A button that has no BoxCollider
		// gets one, plus a kinematic Rigidbody if it has none. A button whose BoxCollider is
		// enabled but has no Rigidbody also gets a kinematic one. Kinematic bodies are not moved
		// by physics.
		UIButton[] buttons = transform.GetComponentsInChildren<UIButton>();

		foreach(var button in buttons) {
			BoxCollider bc = button.transform.GetComponent<BoxCollider>();
			if(bc == null) {
				button.gameObject.AddComponent<BoxCollider>();
				if(button.GetComponent<Rigidbody>() == null) {
					Rigidbody rb = button.gameObject.AddComponent<Rigidbody>();
					rb.isKinematic = true;
				}
			} else {
				if(bc.enabled && button.GetComponent<Rigidbody>()  == null) {
                    Rigidbody rb = button.gameObject.AddComponent<Rigidbody>();
                    rb.isKinematic = true;
				}
			}
		}		
		
		// Starting on a campaign also scrolls the campaign view to the first level that is not yet
		// passed.
		if(StartView == TypeView.Campaign) {
			_campaign.ShowCampaign(Singleton.PlayerData.CurrentCampaign);
			_campaign.ScrollToFirstNotPassedLevel();				
			_campaignHE.Show();
		}
		
		_map.SetCurrentCampaign(Singleton.PlayerData.CurrentCampaign);

		// Built last, after all buttons are found, so that every registered element refers to a
		// resolved button.
		_controlledElements = ControllerManager.ParseListToControlledElements(stringControlledElements, _mappingInfo);
	}
	
	/// <summary>
	/// Selects the currency group and reports which screen the button was pressed on. Views other
	/// than Map, Campaign and Store report the placeholder name. The add_button_pressed value stops
	/// the store launch report in GoToView, and the store is opened only if it is not already
	/// shown.
	/// </summary>
	void AddButtonPressed() {
		StoreScreen.SelectCurrencyGroup();
		
		string nodeName = "InknownScreen";
		switch(FirstView) {
			case TypeView.Map: nodeName = "MapScreen"; break;
			case TypeView.Campaign: nodeName = "CampaignScreen"; break;
			case TypeView.Store: nodeName = "StoreScreen"; break;
		}
		
		GameAnalytics.AddCurrency(nodeName);
		GameStatistic.SetValue("add_button_pressed", true);
		GameStatistic.SetValue("add_button_pressed_on_window", nodeName);
		if(FirstView != TypeView.Store) {
			StartCoroutine(GoToView(TypeView.Store, false));		
		}
	}
	
	/// <summary>
	/// Polls once per frame until the store leaves the currency group. It then marks the last
	/// statistic as closed, labels Back as the map, and restores LastView from LastLastView.
	/// </summary>
	IEnumerator CheckForButtonBack() {
		while(StoreScreen.IsCurrentGroupCurrency()) {
			yield return null;
		}
		
		_closeLastStat = true;
		SetBackButtonText(Zenmetor.Localization.Strings.GetString("MAP"));
		LastView = LastLastView;
	}

	/// <summary>
	/// Hides FirstView, shows toType, and updates the view history. The caller must pass a param
	/// that matches the target: an int-parsable campaign for Campaign, and a bool for Store when
	/// coming from outside Statistic or Upgrade. The transition can span frames while it waits for
	/// the brief element's HalfWay flag, and the static guard is held for that whole time.
	/// </summary>
	public IEnumerator GoToView(TypeView toType, object param = null) {
		if(_isGoToView) {
			yield break;
		}
		_isGoToView = true;
		MapsScreen_HideableElement hideElement = null;

		// Back is resolved from the current view. For example, with FirstView Brief, a LastView of
		// Campaign returns to Campaign, while a LastView of Map returns to Map. Endless goes back
		// to MainMenu, and MainMenu goes back to Map.
		if(toType == TypeView.Back) {
			switch(FirstView) {
				case TypeView.Map : toType = TypeView.Map; break;
				case TypeView.Campaign : toType = TypeView.Map; _shadowHE.Hide(); break;
				case TypeView.Brief: 
					if(LastView != TypeView.Map) {
						toType = TypeView.Campaign;	
					} else {
						toType = TypeView.Map;	
					}
					break;
				case TypeView.Endless: toType = TypeView.MainMenu; break;
				// Back from the store returns to LastView, skipping over Statistic or Upgrade to
				// LastLastView. While the tutorial forces a purchase, the tutorial message blinks
				// and the transition is cancelled; the guard is released before exiting.
				case TypeView.Store: 	
					toType = LastView;
					if(toType == TypeView.Statistic || toType == TypeView.Upgrade) {
						toType = LastLastView;
					} else {
						if(TutorialHelper.IsForcingPurchase) {
							BlinkTutorialMessage();		
							_isGoToView = false;
							yield break;
						} else {
							_store.EnableView(false, false);
						}							
					}
					break;
				// Closing statistics returns to LastView, with true passed to the store when that
				// view is the store. It returns to the brief instead if the stats were opened from
				// a brief that is still pending. The remembered store group is selected again.
				case TypeView.Statistic: 
					toType =  LastView;
					if (LastView == TypeView.Store) {
						_store.EnableStats(false, true);
					} else {
						_store.EnableStats(false, false);
					}
					
					if(LastLastView == TypeView.Brief && !_closeLastStat) {
						toType = LastLastView;
					}
					LastView = LastLastView;
						
					StoreScreen.SelectGroupByName(_lastGroupName);
					_compareItemsScreen = null;
					break;
				case TypeView.Upgrade: 
					toType = LastView;
					if(LastView == TypeView.Store) {
						_store.EnableUpgrade(false, true);
					} else {
						_store.EnableUpgrade(false, false);
					}
					
					if(LastLastView == TypeView.Brief && !_closeLastStat) {
						toType = LastLastView;
					}
					LastView = LastLastView;
					
					StoreScreen.SelectGroupByName(_lastGroupName);
					_upgradeScreen = null;
					break;
				case TypeView.MainMenu : toType = TypeView.Map; MainMenu.EnableView(false); break;
				default: toType = TypeView.Map; break;
			}
		}
		
		// When Statistic or Upgrade is entered from elsewhere, LastView is saved into LastLastView
		// as the return target. This is skipped when the currency group is selected or LastView is
		// already an overlay, so the saved target is not overwritten. Other transitions restore
		// LastView from LastLastView, and the hide cases below usually overwrite it again.
		if(FirstView != toType) {	
			if(FirstView != TypeView.Statistic && toType == TypeView.Statistic || FirstView != TypeView.Upgrade && toType == TypeView.Upgrade) {
				if(!StoreScreen.IsCurrentGroupCurrency() && LastView != TypeView.Statistic && LastView != TypeView.Upgrade) {
					LastLastView = LastView;
				}
			} else {
				LastView = LastLastView;
			}
				
			// Hides the current view according to the destination and records the view being left
			// in LastView.
			switch(FirstView) {
				case TypeView.Map: 
					if(toType != TypeView.Store) {
						if(toType != TypeView.Endless) {
							_map.EnableView(false, false);
						} else {
							_map.EnableView(false, true);
						}
					} else {
						_map.EnableView(false, true);							
					}
					
					// Map to Campaign is shown here. param must parse as an int, because int.Parse
					// throws on null or on non-numeric text.
					if(toType == TypeView.Campaign) {
						_shadowHE.Show();
						int camp = int.Parse(param.ToString());
						_starIndicator.Text = string.Format("{0}", _campaign.GetCampaignStarProgress(camp));
						_starIndicatorMax.Text = string.Format("{0}", _campaign.GetCampaignStarMax(camp));
						ShowHideButtons(false, false, true, true, false, false, true, false, false, true);
												
						if(FirstView != TypeView.Map) {
							_campaign.EnableView(true, camp, false);				
						} else {
							_campaign.EnableView(true, camp, true);				
						}
						hideElement = null;
						
						LastView = TypeView.Map;
					}					
					LastView = TypeView.Map;
					break;
				// Back passes a null param, so the campaign to hide falls back to the player's
				// current campaign. Going to the store leaves the campaign view enabled.
				case TypeView.Campaign: 
					if(toType != TypeView.Store) {
						int campHide;
						if(param == null || !int.TryParse(param.ToString(), out campHide)) {
							campHide = Singleton.PlayerData.CurrentCampaign;
						}
						if(toType != TypeView.Map) {
							_campaign.EnableView(false, campHide, false);				
						} else {
							_shadowHE.Hide();
							_campaign.EnableView(false, campHide, true);				
						}					
						hideElement = null;
					} 
					LastView = TypeView.Campaign;
					break;
				// The brief stays up under Statistic, Store and Upgrade and is recorded in
				// LastLastView so those screens can return to it. Any other target hides it and
				// waits for its HalfWay flag before showing the next view.
				case TypeView.Brief: 
					if(toType != TypeView.Statistic && toType != TypeView.Store && toType != TypeView.Upgrade) {
						_brief.EnableView(false, false);
						hideElement = _briefHE;
					} else {
						LastLastView = TypeView.Brief;
					}
					
					LastView = TypeView.Brief;
					break;
				// Leaving the store for a real view restores LastView from LastLastView. Opening
				// an overlay keeps Store as the view to return to.
				case TypeView.Store: 
					if(toType != TypeView.Statistic && toType != TypeView.Upgrade) {
						_store.EnableView(false, false);	
						LastView = LastLastView;
					} else {
						LastView = TypeView.Store;						
					}					
					break;
				case TypeView.Null: break;
				// The compare screen object is destroyed on leaving, and LastView keeps its value
				// while a purchase is being forced.
				case TypeView.Statistic: 
					_compareItemsScreen = FindObjectOfType(typeof(CompareItemsScreen)) as CompareItemsScreen;
					if(_compareItemsScreen != null) {
						Destroy(_compareItemsScreen.gameObject);
					}
					_compareItemsScreen = null;	
										
					if(!TutorialHelper.IsForcingPurchase) {						
						LastView = TypeView.Statistic;
					}
					break;
				case TypeView.Upgrade: 
					_upgradeScreen = FindObjectOfType(typeof(UpgradeScreen)) as UpgradeScreen;
					if(_upgradeScreen != null) {
						Destroy(_upgradeScreen.gameObject);
					}
					_upgradeScreen = null;
					
					if(!TutorialHelper.IsForcingPurchase) {
						LastView = TypeView.Upgrade;
					}
					break;
				case TypeView.MainMenu:
					_mainMenuHE.Hide();
					MainMenu.EnableView(false);
					LastView = TypeView.MainMenu;
					break;
				case TypeView.Endless:
					_endless.EnableView(false, false);
					LastView = TypeView.Endless;
					break;
				default:
					if(toType != TypeView.Store) {
						if(toType != TypeView.Endless) {
							_map.EnableView(false, false);
						} else {
							_map.EnableView(false, true);
						}
					}
					LastView = TypeView.Map;
					break;
			}		
			
			// The next view is shown only after the brief element reports HalfWay.
			if(hideElement != null) {
				while(!hideElement.HalfWay) {
					yield return null;
				}	
			}
		}		

		// The back label reads MENU when leaving the main menu or entering Endless, and BACK in
		// every other case.
		if(LastView != TypeView.MainMenu && toType != TypeView.Endless) {
			SetBackButtonText(Zenmetor.Localization.Strings.GetString("BACK"));
		} else {
			SetBackButtonText(Zenmetor.Localization.Strings.GetString("MENU"));
		}
		
		switch(toType) {
			case TypeView.Map:
				ButtonsFlow.ClearLastCheckSpyTime();	
				
				if(FirstView != TypeView.Endless && FirstView != TypeView.Store) {
					_map.EnableView(true, true);							
				} else {
					_map.EnableView(true, false);	
				}
				
				ShowHideButtons(true, true, false, false, true, true, true, true, false, false);

				CloudMove.MoveClouds = true;

				// The mission-finish report is scheduled only on the first visit to the map.
				if(!_isShowPlayHavenMissionFinish) {
					StartCoroutine(PlayHavenMissionFinishDelayed());
					_isShowPlayHavenMissionFinish = true;
				}
				break;
			case TypeView.Campaign:
				// From Map, the star labels and buttons were already set in the hide step, so only
				// the campaign view is enabled here. LastView is forced to Map.
				int camp = int.Parse(param.ToString());
				if(FirstView != TypeView.Map) {
					_starIndicator.Text = string.Format("{0}", _campaign.GetCampaignStarProgress(camp));
					_starIndicatorMax.Text = string.Format("{0}", _campaign.GetCampaignStarMax(camp));
					ShowHideButtons(false, false, true, true, false, false, true, false, false, true);
					_campaign.EnableView(true, camp, false);
				} else {
					_campaign.EnableView(true, camp, true);
				}
				hideElement = null;
				LastView = TypeView.Map;
				
				CloudMove.MoveClouds = true;
				break;
			case TypeView.Brief:
				// Entering a brief clears _closeLastStat, so a statistic opened from it returns
				// here. Coming back from the store or its overlays closes the stats and restores
				// the campaign button set.
				_closeLastStat = false;
				if(FirstView == TypeView.Upgrade || FirstView == TypeView.Statistic || FirstView == TypeView.Store) {
					_store.EnableStats(false, false);
					_brief.EnableView(true, true);	
					ShowHideButtons(false, false, true, true, false, false, true, false, false, true);
				} else {
					_brief.EnableView(true, false);
				}
				hideElement = _briefHE;
				
				// LastView becomes Campaign unless it is Map; Back from the brief relies on this
				// to choose its target.
				if(LastView != TypeView.Map) {
					LastView = TypeView.Campaign;
				}
				CloudMove.MoveClouds = true;
				break;
			case TypeView.Store: 			
				// Coming from Statistic or Upgrade, LastView is restored to the view saved before
				// the overlay. Otherwise param is read with bool.Parse, which accepts only True or
				// False.
				if(FirstView != TypeView.Statistic && FirstView != TypeView.Upgrade) {
					if(!GameStatistic.GetValueBool("add_button_pressed")) {
						StartCoroutine(PlayHavenStoreLaunchDelayed());
					}					
					_store.EnableView(true, bool.Parse(param.ToString()));
				} else {
					_store.EnableView(true, false);
					LastView = LastLastView;
				}
				ShowHideButtons(false, false, true, false, false, false, false, false, true, false);
				CloudMove.MoveClouds = false;
				
				if(LastView != TypeView.MainMenu && LastView != TypeView.Endless) {
					SetBackButtonText(Zenmetor.Localization.Strings.GetString("MAP"));
				} else {
					SetBackButtonText(Zenmetor.Localization.Strings.GetString("MENU"));
				}
				break;
			case TypeView.Statistic: 
				if(FirstView == TypeView.Store) {
					_store.EnableStats(true, true);	
				} else {
					_store.EnableStats(true, false);
					if(LastLastView == TypeView.Brief && !_closeLastStat) {
						SetBackButtonText(Zenmetor.Localization.Strings.GetString("MAP"));
					}
				}
				
				// The group id is remembered for Back, unless the current group is the currency
				// group.
				string name = StoreScreen.GetCurrentGroupConfig().id;
				if(!StoreScreen.IsCurrentGroupCurrency()) {
					_lastGroupName = name;
				}					
				
				ShowHideButtons(false, false, true, false, false, false, false, false, false, false);
				CloudMove.MoveClouds = false;

				// The screen is looked up after the stats are enabled so that CompareItemsScreen
				// and OnMappingActiveElements can return it.
				_compareItemsScreen = FindObjectOfType(typeof(CompareItemsScreen)) as CompareItemsScreen;
				break;
			case TypeView.Upgrade: 
				if(FirstView == TypeView.Store) {
					_store.EnableUpgrade(true, true);	
				} else {
					_store.EnableUpgrade(true, false);
					if(LastLastView == TypeView.Brief && !_closeLastStat) {
						SetBackButtonText(Zenmetor.Localization.Strings.GetString("MAP"));
					}
				}

				if(!StoreScreen.IsCurrentGroupCurrency()) {
					_lastGroupName = StoreScreen.GetCurrentGroupConfig().id;
				}					
				
				ShowHideButtons(false, false, true, false, false, false, false, false, false, false);
				CloudMove.MoveClouds = false;

				_upgradeScreen = FindObjectOfType(typeof(UpgradeScreen)) as UpgradeScreen;
				break;
			case TypeView.MainMenu: 	
				MainMenu.EnableView(true);
				MainMenu.ClearLastCheckSpyTime();
				_mainMenuHE.Show();
				
				ShowHideButtons(false, false, true, false, false, false, false, false, false, false);
				CloudMove.MoveClouds = false;
				break;
			case TypeView.Endless: 
				_endless.Init();
				_endless.EnableView(true, true);
				CloudMove.MoveClouds = true;
				
				ShowHideButtons(false, false, true, false, false, false, true, false, false, false);				
				break;
			case TypeView.Null: break;
			default: 
				if(toType != TypeView.Endless && toType != TypeView.Store) {
					_map.EnableView(true, true);							
				} else {
					_map.EnableView(true, false);
				}

				ShowHideButtons(true, true, false, false, true, true, true, true, false, false);
				CloudMove.MoveClouds = false;

				break;
		}
	
		// FirstView always receives the resolved view, because Back was replaced above.
		if(toType != TypeView.Back) {
			FirstView = toType;
		}

		if(hideElement != null) {
			while(!hideElement.HalfWay) {
				yield return null;
			}
		}
		
		// The guard is released only here or at the forced-purchase exit. NeedRemapping tells
		// controller code to call OnMappingActiveElements again.
		_isGoToView = false;
		_needRemapping = true;
		yield break;
	}

	/// <summary>
	/// Polls each fixed update until loading ends, then sends the store-launch report if the
	/// tutorial has ended, or the tutorial-store report if not.
	/// </summary>
	private IEnumerator PlayHavenStoreLaunchDelayed() {
		while(Loading.Exist) {
			yield return new WaitForFixedUpdate();
		}

		if (TutorialHelper.IsTutorialEnded) {
			PlayHavenHelper.StoreLaunch();
		} else {
			PlayHavenHelper.TutorialStoreEnter();
		}
	}

	/// <summary>
	/// Waits for loading to end plus 0.75 seconds, then reports the last mission. The report
	/// depends on the passed-level count: above 2 it reports a win or a fail. At exactly 2, a win
	/// reports tutorial completion and a loss reports a fail. Below 2, or with no mission name
	/// stored, nothing is sent.
	/// </summary>
	private IEnumerator PlayHavenMissionFinishDelayed() {
		while(Loading.Exist) {
			yield return new WaitForFixedUpdate();
		}

		yield return new WaitForSeconds(0.75f);

		int missionEndedNumber = Singleton.LevelProgression.PassedLevelsCount;

		bool isPlayerWinMission = GameStatistic.GetValueBool("player_win_mission");
		string missionName = GameStatistic.GetValueString("last_player_mission");

		if (!string.IsNullOrEmpty(missionName)) {
			if (missionEndedNumber > 2) {
				if (isPlayerWinMission) {
					PlayHavenHelper.MissionWin(missionName);
				} else {
					PlayHavenHelper.MissionFail(missionName);
				}
			} else if (missionEndedNumber == 2) {
				if (isPlayerWinMission) {					
					MobileAppTrackingManager.TutorialComplete();
					PlayHavenHelper.TutorialEnded();
				} else {
					PlayHavenHelper.MissionFail(missionName);
				}
			}
		}
	}
	
	public void GoToBriefFromExplanation() {
		// The current campaign is passed as param. It is parsed only if the flow later goes from
		// this brief to the campaign.
		StartCoroutine(GoToView(TypeView.Brief, Singleton.PlayerData.CurrentCampaign));
	}
	
	/// <summary>
	/// Each flag shows or hides its button group. The mainMenu flag also toggles every optional
	/// social button that exists, and the store more-games button appears only once the tutorial
	/// has ended.
	/// </summary>
	void ShowHideButtons(bool mainMenu, bool endless, bool back, bool starIndicator, bool rewards, bool additionalStore, bool mainStore, bool spy, bool storeMoreGames, bool campaignMoreGames) {
		if(_campaignMoreGamesButton != null) {
			if(campaignMoreGames) {
				_campaignMoreGamesButton.Show();
			} else {
				_campaignMoreGamesButton.Hide();	
			}
		}
		if(_storeMoreGamesButton != null) {
			if(storeMoreGames && TutorialHelper.IsTutorialEnded) {
				_storeMoreGamesButton.Show();
			} else {
				_storeMoreGamesButton.Hide();	
			}
		}
	
		if(spy) {
			_spyButton1.Show();
			_spyButton2.Show();		
		} else {
			_spyButton1.Hide();
			_spyButton2.Hide();	
		}
		
		if(mainMenu) {
			_mainMenuButton.Show();
			if(_moreGamesButton != null) _moreGamesButton.Show();
			if(_gamecircleButton != null) _gamecircleButton.Show();
			if(_gpButton != null) _gpButton.Show();
			if(_gpcButton != null) _gpcButton.Show();
			if(_smButton != null) _smButton.Show();
			if(_gfButton != null) _gfButton.Show();
		} else {
			_mainMenuButton.Hide();
			if(_moreGamesButton != null) _moreGamesButton.Hide();
			if(_gamecircleButton != null) _gamecircleButton.Hide();
			if(_gpButton != null) _gpButton.Hide();
			if(_gpcButton != null) _gpcButton.Hide();
			if(_smButton != null) _smButton.Hide();
			if(_gfButton != null) _gfButton.Hide();
		}
	
		if(back) {
			_backButton.Show();
		} else {
			_backButton.Hide();
		}
	
		if(starIndicator) {
			_starIndicatorHE.Show();
		} else {
			_starIndicatorHE.Hide();
		}
		
		if(rewards) {
			_rewardButtonHE.Show();
		} else {
			_rewardButtonHE.Hide();
		}
	
		if(additionalStore) {
			_additionalStoreButton.Show();
		} else {
			_additionalStoreButton.Hide();
		}	
		
		if(mainStore) {
			_mainStoreButton.Show();
		} else {
			_mainStoreButton.Hide();
		}
	}
	
	/// <summary>
	/// Sets the first SpriteText under the back button and rescales it with TextScale when one is
	/// attached. Nothing happens if there is no label.
	/// </summary>
	void SetBackButtonText(string text) {
		SpriteText label = _backButton.transform.transform.GetComponentInChildren<SpriteText>();
		if(label != null) {
			label.Text = text;
			TextScale ts = label.GetComponent<TextScale>();
			if(ts != null) {
				ts.Scale();
			}
		}
	}
	
	/// <summary>
	/// All tutorial helpers do nothing unless both tutorial references were found in Start.
	/// </summary>
	public static void ShowTutorialMessage(string message)
	{
		if (_tutorialHE == null)
			return;

		if (_tutorialMapView == null)
			return;
		
		_tutorialMapView.SetMessageText(message);
		_tutorialHE.Show();		
	}
	
	public static void ShowTutorialArrow(bool enable, Transform transf, float angle, float offset)
	{
		if (_tutorialHE == null)
			return;
		
		if (_tutorialMapView == null)
			return;
		
		_tutorialMapView.ShowArrow(enable, transf, angle, offset);
	}
	
	public static void HideTutorialMessage()
	{
		if (_tutorialHE == null)
			return;
		
		if (_tutorialMapView == null)
			return;
		
		_tutorialHE.Hide();
	}
	
	public static void BlinkTutorialMessage()
	{
		if (_tutorialHE == null)
			return;
		
		if (_tutorialMapView == null)
			return;
		
		_tutorialMapView.Blink();
	}
	
	/// <summary>
	/// The static references are cleared so that a later instance does not see destroyed objects.
	/// The components named here are destroyed, not their GameObjects.
	/// </summary>
	void OnDestroy() {
		if(_tutorialHE != null)	
			Destroy(_tutorialHE);
		_tutorialHE = null;
		
		if(_tutorialMapView != null)	
			Destroy(_tutorialMapView);
		_tutorialMapView = null;
		
		_flow = null;
		_storeScreen = null;
		
		Singleton.ShopData.RemoveOnUnlockStoreGroupDelegate(OnUnlockBureauGroup);
	}

	/// <summary>
	/// Rebuilds the controller list after the bureau group unlocks. The main menu button is now
	/// registered under MainMenuButton, so B activates it instead of Pause. The old list is
	/// replaced only when at least one button is still present.
	/// </summary>
	private void OnUnlockBureauGroup() {
		List<StringControlledElement> stringControlledElements = new List<StringControlledElement>();

		if (_backButton != null)
		{
			stringControlledElements.Add(new StringControlledElement(_backButton.name, _backButton.GetComponent<UIButton>()));
		}

		if (_mainMenuButton != null)
		{
			stringControlledElements.Add(new StringControlledElement("MainMenuButton", _mainMenuButton.GetComponent<UIButton>()));
		}

		if (_spyButton1 != null)
		{
			stringControlledElements.Add(new StringControlledElement("SpyButton", _spyButton1.GetComponent<UIButton>()));
		}

		if (_spyButton2 != null)
		{
			stringControlledElements.Add(new StringControlledElement("SpyButton", _spyButton2.GetComponent<UIButton>()));
		}

		if (_mainStoreButton != null)
		{
			stringControlledElements.Add(new StringControlledElement("StoreButton", _mainStoreButton.GetComponent<UIButton>()));
		}

		if (_moreGamesButton != null)
		{
			stringControlledElements.Add(new StringControlledElement(_moreGamesButton.name, _moreGamesButton.GetComponent<UIButton>()));
		}

		if (_campaignMoreGamesButton != null)
		{
			stringControlledElements.Add(new StringControlledElement(_campaignMoreGamesButton.name, _campaignMoreGamesButton.GetComponent<UIButton>()));
		}

		if (_storeMoreGamesButton != null)
		{
			stringControlledElements.Add(new StringControlledElement(_storeMoreGamesButton.name, _storeMoreGamesButton.GetComponent<UIButton>()));
		}

		if (stringControlledElements.Count > 0)
		{
			_controlledElements = ControllerManager.ParseListToControlledElements(stringControlledElements, _mappingInfo);
		}
	}

	public static void StopBlinkTutorialMessage()
	{	
		if (_tutorialHE == null)
			return;
		
		if (_tutorialMapView == null)
			return;
		
		_tutorialMapView.StopBlink();
	}
	
	public static MainMenu MainMenu {
		get {
			return _mainMenu;
		}
	}	
	
	public static CompareItemsScreen CompareItemsScreen {
		get {
			return _compareItemsScreen;
		}
	}	
	
	public static UpgradeScreen UpgradeScreen {
		get {
			return _upgradeScreen;
		}
	}
	
	public static CampaignView Campaign {
		get {
			return _campaign;
		}
	}	
	
	/// <summary>
	/// Looked up in the scene on first use and cached until OnDestroy clears it.
	/// </summary>
	public static StoreScreen StoreScreen {
		get {
			if(_storeScreen == null) {
				_storeScreen = FindObjectOfType(typeof(StoreScreen)) as StoreScreen;
			}
			return _storeScreen;
		}
	}
	
	public static MapFlowScript MapFlow {
		get {
			return _flow;
		}
	}
		
	
	/// <summary>
	/// Returns a new list with the navigable elements of FirstView, or with none when that view's
	/// screen is missing. Outside MainMenu and Brief it also adds the fixed buttons, after
	/// permanently removing the ones whose IsAlive is false. The NeedRemapping flag is cleared on
	/// every call.
	/// </summary>
	public static List<BaseControlledElement> OnMappingActiveElements()
	{
		List<BaseControlledElement> elements = new List<BaseControlledElement>();
		switch (FirstView)
		{
		case TypeView.MainMenu:
		{
			if (MainMenu != null)
			{
				elements.AddRange(MainMenu.MappingActiveElements);
			}

			break;
		}

		case TypeView.Brief:
		{
			if (MapFlow != null && MapFlow._brief != null)
			{
				elements.AddRange(MapFlow._brief.MappingActiveElements);
			}

			break;
		}

		case TypeView.Campaign:
		{
			if (Campaign != null)
			{
				elements.AddRange(Campaign.MappingActiveElements);
			}

			break;
		}

		case TypeView.Endless:
		{
			if (MapFlow != null && MapFlow._endless != null)
			{
				elements.AddRange(MapFlow._endless.OnMappingActiveElements());
			}

			break;
		}

		case TypeView.Map:
		{
			if (MapFlow != null && MapFlow._map != null)
			{
				elements.AddRange(MapFlow._map.MappingActiveElements);
			}

			break;
		}

		case TypeView.Store:
		{
			if (StoreScreen != null)
			{
				elements.AddRange(StoreScreen.OnMappingActiveElements());
			}

			break;
		}

		case TypeView.Statistic:
		{
			if (CompareItemsScreen != null)
			{
				elements.AddRange(CompareItemsScreen.OnMappingActiveElements());
			}

			break;
		}

		case TypeView.Upgrade:
		{
			if (UpgradeScreen != null)
			{
				elements.AddRange(UpgradeScreen.OnMappingActiveElements());
			}

			break;
		}
		}

		if (MapFlow != null)
			MapFlow._needRemapping = false;

		if (MapFlow != null && MapFlow._controlledElements != null && MapFlow._controlledElements.Count > 0 && FirstView != TypeView.MainMenu
		    && FirstView != TypeView.Brief)
		{
			MapFlow._controlledElements.RemoveAll(elm => !elm.IsAlive);

			foreach (var elm in MapFlow._controlledElements)
			{
				elements.Add(elm);
			}
		}

		return elements;
	}
}
