/*
 * Holds one persistent game object that, on the first read of Instance, builds the game's
 * managers, loads the save, hooks store, ad and social plugin events, and hands the managers out
 * through static properties. Each frame it makes the screen orientation follow the device, sends
 * the Escape key to whichever popup, back button or exit prompt applies, and records a real-time
 * frame delta. UpdateStoreConfig rearranges the bank group's items from GWalletHelper
 * recommendations. Cloud saves come in through plugin callbacks into static byte buffers, which
 * LoadFromICloud writes over the local save file before an alert lets the game continue or
 * relaunch. A coroutine flushes cached storage every five seconds and again when the app pauses.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Zenmetor;
using Zenmetor.Localization;
using Debug = UnityEngine.Debug;
using LitJson;
using Zenmetor.Plugins.AAds;
using Zenmetor.Plugins.AInAppPurchase;
using Zenmetor.Plugins.AGooglePlayDownloader;
using Zenmetor.Plugins.ASocial;

public class Singleton : MonoBehaviour
{
	/// <summary>
	/// CheckForDebugDecorator looks for this file name under the persistent data path. The file
	/// only has to exist to switch string decoration on; its contents are never read.
	/// </summary>
	private const string DEBUG_DECORATOR_FILENAME = "localization_decorate_strings.txt";
	/// <summary>
	/// While decoration is on, every string that has a translation is returned as this marker
	/// instead of its text.
	/// </summary>
	private const string DEBUG_DECORATOR_REPLACE_STRING = "###";

    /// <summary>
    /// This class only ever sets these two flags to true, in ResetGame and in the failure branch of
    /// LoadICloudResult. It never clears them.
    /// </summary>
    public static bool 		 loadingFromCloudDone = false;
	public static bool 		 cloudLoadError       = false;
	/// <summary>
	/// Set by onCloudConflictHandler and cleared by Resolver only on a reply of -1 or -2. While it
	/// is true, the LoadFromICloud coroutine keeps resetting its timeout.
	/// </summary>
	private bool       		 isResolvingCloudDataConflict = false;

	private ShopData           _shopData;
	private ArmorManager       _armorManager;
	private KilledMessagesManager _killedMessagesManager;
	private WeaponManager      _weaponManager;
	private MiscellaneousManager _miscellaneousManager;
	private LevelProgression   _levelProgression;
	private SoundManager	   _soundManager;
	private TutorialData	   _tutorialData;
	private AIConfiguration    _aiConfiguration;
	private AchievementsManager _achievementManager;
	private EndlessManager		_endlessManager;
    private EndlessChallengeHelper _endlessChallengeHelper;
    private EndlessChallengeHelper _endlessChallengeHelperAlphaGroup;
    private EndlessChallengeHelper _endlessChallengeHelperBravoGroup;
    private EndlessChallengeHelper _endlessChallengeHelperCharlieGroup;
    private EndlessChallengeHelper _endlessChallengeHelperDeltaGroup;
    private EndlessChallengeHelper _endlessChallengeHelperEchoGroup;
    private EndlessChallengeHelper _endlessChallengeHelperFoxtrotGroup;
    private EndlessChallengeHelper _endlessChallengeHelperGoldGroup;
    private EndlessChallengeHelper _endlessChallengeHelperHotelGroup;
    /// <summary>
    /// Keyed by each helper's LeaderboardID and filled once in Init. GetEndlessChallengeHelper
    /// reads it.
    /// </summary>
    private Dictionary<string, EndlessChallengeHelper> _endlessChallengeHelperDictionary = new Dictionary<string, EndlessChallengeHelper>();
	private ControllerManager   _controllerManager;
	private GameEventsManager 	_gameEventsManager;
	private SeasonalContentManager _seasonalContentManager;
	private PlayerData          _playerData;
    private UI _ui;

    /// <summary>
    /// Exists flips to true before Init runs, and Instance tests it instead of testing _instance
    /// for null.
    /// </summary>
    private static Singleton _instance;
    public static bool Exists = false;
    public static bool isSubscriptionSupported = false;
	
	/// <summary>
	/// Store properties
	/// </summary>
    public static ShopData            ShopData            { get { return Instance._shopData; } }
	public static ArmorManager        ArmorManager        { get { return Instance._armorManager; } }
	public static WeaponManager       WeaponManager       { get { return Instance._weaponManager; } }
    public static PlayerData          PlayerData          { get { return Instance._playerData; } }
	public static LevelProgression    LevelProgression    { get { return Instance._levelProgression; } }
	public static TutorialData        TutorialData		  { get { return Instance._tutorialData; } }
	public static MiscellaneousManager MiscellaneousManager {get {return Instance._miscellaneousManager; } }
	public static UI                  UI				 		  { get{ return Instance._ui;}}
	public static SoundManager        SoundManager			  { get{ return Instance._soundManager;}}
	public static AIConfiguration     AIConfiguration		  { get{ return Instance._aiConfiguration;}}
	public static AchievementsManager AchievementsManager	  { get{ return Instance._achievementManager;}}
	public static EndlessManager      EndlessManager		  { get{ return Instance._endlessManager;}}
	public static ControllerManager   ControllerManager	      { get{ return Instance._controllerManager;}}
	public static GameEventsManager   GameEventsManager		  { get{ return Instance._gameEventsManager; }}
	public static SeasonalContentManager SeasonalContentManager    { get{return Instance._seasonalContentManager;} }
	public static KilledMessagesManager KilledMessagesManager	  { get{ return Instance._killedMessagesManager; } }
	
	public bool  IsResolvingCloudDataConflict { get { return isResolvingCloudDataConflict; }}
    public static EndlessChallengeHelper EndlessChallengeHelper { get { return Instance._endlessChallengeHelper; } }
    public static EndlessChallengeHelper EndlessChallengeHelperAlphaGroup { get { return Instance._endlessChallengeHelperAlphaGroup; } }
    public static EndlessChallengeHelper EndlessChallengeHelperBravoGroup { get { return Instance._endlessChallengeHelperBravoGroup; } }
    public static EndlessChallengeHelper EndlessChallengeHelperCharlieGroup { get { return Instance._endlessChallengeHelperCharlieGroup; } }
    public static EndlessChallengeHelper EndlessChallengeHelperDeltaGroup { get { return Instance._endlessChallengeHelperDeltaGroup; } }
    public static EndlessChallengeHelper EndlessChallengeHelperEchoGroup { get { return Instance._endlessChallengeHelperEchoGroup; } }
    public static EndlessChallengeHelper EndlessChallengeHelperFoxtrotGroup { get { return Instance._endlessChallengeHelperFoxtrotGroup; } }
    public static EndlessChallengeHelper EndlessChallengeHelperGoldGroup { get { return Instance._endlessChallengeHelperGoldGroup; } }
    public static EndlessChallengeHelper EndlessChallengeHelperHotelGroup { get { return Instance._endlessChallengeHelperHotelGroup; } }

    /// <summary>
    /// Returns the helper whose LeaderboardID equals the argument, or null for an unknown id.
    /// Dictionary.TryGetValue throws ArgumentNullException on a null id.
    /// </summary>
    public static EndlessChallengeHelper GetEndlessChallengeHelper(string leaderboardID)
    {
        EndlessChallengeHelper _endlessChallengeHelper = null;
        Instance._endlessChallengeHelperDictionary.TryGetValue(leaderboardID, out _endlessChallengeHelper);
        return _endlessChallengeHelper;
    }

	/// <summary>
	/// Builds everything in a fixed order. Plugins and the player data come first, then the
	/// managers and leaderboard helpers. The save is loaded next, and then the armor manager, store
	/// unlocks, UI, string decoration, timers and event subscriptions follow it.
	/// </summary>
	private void Init()
	{
		ComponentsSingleton.InitAssetMapping();
		SylerenQualityRenderSettings.SetupQualityCategoryForCurrentDevice();

		_playerData        	  = new PlayerDataImpl();
		_levelProgression     = new LevelProgression();

        // The in-app purchase plugin is initialised with revenue tracking turned off, before
        // ShopData is created and before its store config is reloaded.
        Zenmetor.Plugins.AInAppPurchase.InAppPurchaseProperties initParams = new Zenmetor.Plugins.AInAppPurchase.InAppPurchaseProperties();
        initParams.MobileAppTrackingRevenueTracking = false;
        Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.Init(initParams);


        // The helper object survives scene loads, and its name is passed to the Tapjoy init call
        // along with a size string.
        GameObject tapjoyHelper = new GameObject("TapjoyHelper",typeof (TapjoyHelper));
        DontDestroyOnLoad(tapjoyHelper);
        AAds.Tapjoy.Init(tapjoyHelper.name,"640x100");

		// The Amazon ad init runs only on Amazon builds. GWalletHelper below is initialised only
		// on the other builds, on this object.
		if(AJavaTools.Properties.IsBuildAmazon())
		{
			AAds.Amazon.Init("600x90");
		}
		ANotificationManager.Init (String.Empty);
		// ShopData, SoundManager, TutorialData and ControllerManager are components added to this
		// persistent object. The remaining managers are plain objects.
		_shopData             = gameObject.AddComponent<ShopData>();
        if(!AJavaTools.Properties.IsBuildAmazon())
            GWalletHelper.Init(gameObject);

        if (_shopData != null)
            _shopData.ReloadStoreConfig();

		_miscellaneousManager = new MiscellaneousManager();
		_killedMessagesManager = new KilledMessagesManager();
        _weaponManager        = new WeaponManager();
        _soundManager		  = gameObject.AddComponent<SoundManager>();
 		_tutorialData		  = gameObject.AddComponent<TutorialData>();
		_aiConfiguration	  = new AIConfiguration();
		_achievementManager	  = new AchievementsManager();
		_endlessManager       = new EndlessManager();
		_gameEventsManager    = new GameEventsManager();
		_seasonalContentManager  = new SeasonalContentManager();
		_controllerManager	  = gameObject.AddComponent<ControllerManager>();

		// Setup endless challenge helpers
        _endlessChallengeHelper = new EndlessChallengeHelper("FLCN_LAB_DEFENCE");
        _endlessChallengeHelperAlphaGroup = new EndlessChallengeHelper("FLCN_BOARD_LAB_GROUP_1");
        _endlessChallengeHelperBravoGroup = new EndlessChallengeHelper("FLCN_BOARD_LAB_GROUP_2");
        _endlessChallengeHelperCharlieGroup = new EndlessChallengeHelper("FLCN_BOARD_LAB_GROUP_3");
        _endlessChallengeHelperDeltaGroup = new EndlessChallengeHelper("FLCN_BOARD_LAB_GROUP_4");
        _endlessChallengeHelperEchoGroup = new EndlessChallengeHelper("FLCN_BOARD_LAB_GROUP_5");
        _endlessChallengeHelperFoxtrotGroup = new EndlessChallengeHelper("FLCN_BOARD_LAB_GROUP_6");
        _endlessChallengeHelperGoldGroup = new EndlessChallengeHelper("FLCN_BOARD_LAB_GROUP_7");
        _endlessChallengeHelperHotelGroup = new EndlessChallengeHelper("FLCN_BOARD_LAB_GROUP_8");
        // Dictionary.Add throws ArgumentException on a repeated key, so the nine LeaderboardID
        // values above must stay distinct or Init stops here.
        _endlessChallengeHelperDictionary.Add(_endlessChallengeHelper.LeaderboardID, _endlessChallengeHelper);
        _endlessChallengeHelperDictionary.Add(_endlessChallengeHelperAlphaGroup.LeaderboardID, _endlessChallengeHelperAlphaGroup);
        _endlessChallengeHelperDictionary.Add(_endlessChallengeHelperBravoGroup.LeaderboardID, _endlessChallengeHelperBravoGroup);
        _endlessChallengeHelperDictionary.Add(_endlessChallengeHelperCharlieGroup.LeaderboardID, _endlessChallengeHelperCharlieGroup);
        _endlessChallengeHelperDictionary.Add(_endlessChallengeHelperDeltaGroup.LeaderboardID, _endlessChallengeHelperDeltaGroup);
        _endlessChallengeHelperDictionary.Add(_endlessChallengeHelperEchoGroup.LeaderboardID, _endlessChallengeHelperEchoGroup);
        _endlessChallengeHelperDictionary.Add(_endlessChallengeHelperFoxtrotGroup.LeaderboardID, _endlessChallengeHelperFoxtrotGroup);
        _endlessChallengeHelperDictionary.Add(_endlessChallengeHelperGoldGroup.LeaderboardID, _endlessChallengeHelperGoldGroup);
        _endlessChallengeHelperDictionary.Add(_endlessChallengeHelperHotelGroup.LeaderboardID, _endlessChallengeHelperHotelGroup);
		
		// The save loads after the helpers and managers above exist. ArmorManager is constructed
		// and store groups are unlocked only after it has loaded.
		_playerData.LoadSave();
		
        _armorManager         = new ArmorManager();
		
		_shopData.UnlockStoreGroups();
		
        // The UI prefab is parented under this DontDestroyOnLoad object, so it persists across
        // scene loads together with it.
        GameObject gui = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/Prefabs/UI.prefab");
        gui.transform.parent = transform;
		_ui = gui.GetComponent<UI>();
		
		// The texture replacer prefab is instantiated only when the device quality category asks
		// for it, and it is also kept as a child.
		if (SylerenQualityRenderSettings.ReplaceHugeMenuTextures)
		{
			GameObject replacer = Utils.LoadAndInstantiateAssetByPath(@"Assets/Resources/Prefabs/GuiReplacer.prefab");
			replacer.transform.parent = transform;
		}
		
		CheckForDebugDecorator();
		
		TimeManager.Reset();

		//load the store items only if we have internet connection
		isSubscriptionSupported = AInAppPurchase.IsSupported(Zenmetor.Plugins.AInAppPurchase.StoreCapability.SubscriptionVerification);
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			ShopData.IAPLoading.QueryStoreItems();
		}

        // Cloud, leaderboard, Amazon and gifting events are hooked here. OnApplicationQuit removes
        // them again.
        Zenmetor.Plugins.ASocial.PlayGameServices.onConnectedToPGSHandler += onConnectedToPGS;
        Zenmetor.Plugins.ASocial.PlayGameServices.onConnectionToPGSFailed += onConnectionToPGSFailed;
        Zenmetor.Plugins.ASocial.PlayGameServices.onCloudLoadSuccessHandler += onCloudLoadSuccess;
        Zenmetor.Plugins.ASocial.PlayGameServices.onCloudLoadNoDataHandler += onCloudLoadNoData;
        Zenmetor.Plugins.ASocial.PlayGameServices.onCloudLoadNetworkErrorHandler += onCloudLoadNetworkError;
        Zenmetor.Plugins.ASocial.PlayGameServices.onCloudConflictHandler += onCloudConflictHandler;
        Zenmetor.Plugins.ASocial.PlayGameServices.onLeaderboardScoresRetrievalCompleteHandler += onLeaderboardScoresRetrieval;
        Zenmetor.Plugins.ASocial.PlayGameServices.onLeaderboardScoresRetrievalCompleteNoDataHandler += onLeaderboardScoresNoData;
        Zenmetor.Plugins.ASocial.PlayGameServices.onLeaderboardScoresRetrievalFailedHandler += onLeaderboardScoresFailed;
        Zenmetor.Plugins.ASocial.PlayGameServices.onCloudLoadSuccessPostConflictResolutionHandler += onCloudConflictResolutionHandler;
        Zenmetor.Plugins.ASocial.Amazon.LeaderboardsRetrievedSuccessfullyHandler += AmazonLeaderboardsRetrieved;
        Zenmetor.Plugins.ASocial.Amazon.LeaderboardsRetrievalFailedHandler += AmazonLeaderboardsRetrievalFailed;
        Zenmetor.Plugins.ASocial.Amazon.LeaderboardQueryScoreHandler += AmazonScoreHandle;
        Zenmetor.Plugins.ASocial.Amazon.LeaderboardQueryRankHandler += AmazonRankHandle;
        Zenmetor.Plugins.ASocial.Amazon.WhispersyncConflictHandler += WhispersyncConflict;
        Zenmetor.Plugins.AAds.Gifting.RewardsReceived += HandleGiftingRewardsReceived;

	}

	/// <summary>
	/// Decoration is switched on only if the marker file exists. Otherwise the localization
	/// manager's handlers are left untouched.
	/// </summary>
	private void CheckForDebugDecorator()
	{
		string decorator_path = System.IO.Path.Combine(Application.persistentDataPath, DEBUG_DECORATOR_FILENAME);
		
		if(System.IO.File.Exists(decorator_path))
		{
			// Untranslated lookups yield null, so the decorator below receives s == null for them.
			// Example: id "OK" in context "menu" with no translation is shown as "#^OK^menu^#".
			Zenmetor.Localization.Strings.Manager.UntranslatedStringHandler = (context, id) => {return null;};
			Zenmetor.Localization.Strings.Manager.StringDecorator = (context, id, s) => {
				if(s == null)
				{
					return "#^" + id + "^" + context + "^#";
				}
				else
				{
					return DEBUG_DECORATOR_REPLACE_STRING;
				}
			};
		}
	}

	void OnDestroy()
	{
		// nothing to clean up at this time, but future time may need something cleaned up
	}
	
    /// <summary>
    /// Creates the object lazily on first access and returns the same component on every later
    /// access.
    /// </summary>
    public static Singleton Instance
    {
        get
        {
            if (Exists == true)
            {
                return _instance;
            }

			// Exists is set before Init runs, and AddComponent assigns _instance before Init as
			// well. A read of Instance during Init, such as ShopData.IAPLoading in Init, therefore
			// returns this object instead of building a second one.
			Exists = true;
            GameObject gameManagerObject = new GameObject("Singleton");
            DontDestroyOnLoad(gameManagerObject);
            _instance = gameManagerObject.AddComponent<Singleton>();
            _instance.Init();

            return _instance;
        }

    }

	#region garbage_collection

	public delegate void GCCompletedDelegate();

	/// <summary>
	/// Starts unloading and collecting on the Singleton and returns right away. The work finishes
	/// over later frames.
	/// </summary>
	public static void GC()
	{
		GC(null);
	}

	public static void GC(GCCompletedDelegate onGCCompleted)
	{
		Instance.StartGC(onGCCompleted);
	}

	private void StartGC(GCCompletedDelegate onGCCompleted)
	{
		StartCoroutine(ProcessGarbageCollection(onGCCompleted));
	}

	/// <summary>
	/// The coroutine yields until Resources.UnloadUnusedAssets finishes, then forces a managed
	/// collection and waits for finalizers. Only after that does it invoke the optional callback,
	/// which may be null.
	/// </summary>
	private IEnumerator ProcessGarbageCollection(GCCompletedDelegate onGCCompleted)
	{
		AsyncOperation async = Resources.UnloadUnusedAssets();
		yield return async;
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();

		if(onGCCompleted != null)
		{
			onGCCompleted();
		}
	}

	#endregion

	#region real time delta
	/// <summary>
	/// Both values are static and are refreshed at the end of every Update.
	/// </summary>
	static float _realtimeAtLastFrame;
	static float _dt;
	/// <summary>
	/// The delta is measured with Time.realtimeSinceStartup, so Time.timeScale does not scale it;
	/// it still advances when timeScale is zero.
	/// </summary>
	public static float RealTimeDelta
	{
		get
		{
			return _dt;
		}
	}
	#endregion
	
	/// <summary>
	/// The frame clock starts from the current real time, so the first Update reports only the time
	/// since Awake.
	/// </summary>
	void Awake()
	{
		_realtimeAtLastFrame = Time.realtimeSinceStartup;
		_dt = 0.0f;

		// The flush loop starts once and runs for as long as this persistent object lives.
		StartCoroutine(FlushStorageManager());
	}
	
	void onCancelButton(string info)
	{
        GameplayRoot.ResumeGame();
	}
	
	/// <summary>
	/// Three things happen each frame: the screen orientation is made to follow the device, Escape
	/// is handled, and the real-time delta is updated.
	/// </summary>
	void Update()
	{
        // For these exact model strings the screen orientation is set opposite to the reported
        // device orientation. For all other models it matches the device orientation. Face-up,
        // portrait and unknown orientations leave the screen as it is.
        if(SystemInfo.deviceModel == "Amazon KFSOWI" ||
            SystemInfo.deviceModel == "Amazon KFTHWA" ||
            SystemInfo.deviceModel == "Amazon KFTHWI" ||
            SystemInfo.deviceModel == "Amazon KFAPWA" ||
            SystemInfo.deviceModel == "Amazon KFAPWI")
        {
            Debug.Log(">_< IF THE SCREEN IS UPSIDE DOWN ON NEW AMAZON DEVICES, REMOVE THIS CODE >_<");

            if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
            {
                UnityEngine.Screen.orientation = ScreenOrientation.LandscapeRight;
            }
            else if(Input.deviceOrientation == DeviceOrientation.LandscapeRight)
            {
                UnityEngine.Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
        }
        else
        {
            if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
            {
                UnityEngine.Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
            else if(Input.deviceOrientation == DeviceOrientation.LandscapeRight)
            {
                UnityEngine.Screen.orientation = ScreenOrientation.LandscapeRight;
            }
        }
		PopupMisteryBox mBox;
		PopupAttemptUpgrades _popupAttemptUpgrades;
		PopupWindow _popupWindow;
		UnityEngine.Object[] UIButtons;
		MapFlowScript _mapFlow;
		IAPLoading _iapLoading;
		InMissionUpsell _inMissionUpsell;
		PopupDailyBonus _popupDailyBonus;
		LevelUpScreen _levelUpScreen;
		HUD_Controller _HUD;
		bool _backButtonClick;

		// Escape is handled on key release. Each press searches the scene for the popups and
		// screens below and acts only on the first branch that matches.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			mBox = FindObjectOfType(typeof(PopupMisteryBox)) as PopupMisteryBox;
			
			// An active mystery box popup swallows the press completely. This return also skips
			// the delta update at the end, so the next frame's delta covers both frames.
			if(mBox != null && mBox.MBPopupState != MisteryBoxPopupState.Off)
			{
				return;
			}
			
			_popupAttemptUpgrades = FindObjectOfType(typeof(PopupAttemptUpgrades)) as PopupAttemptUpgrades;
			
			// The upgrade-attempt popup is closed when present, and handling then goes on with the
			// other checks on the same press.
			if(_popupAttemptUpgrades != null)
			{
				_popupAttemptUpgrades.ClosePopup();
			}
			
			_popupWindow = FindObjectOfType(typeof(PopupWindow)) as PopupWindow;
			UIButtons = FindObjectsOfType(typeof(UIButton));
			_mapFlow = FindObjectOfType(typeof(MapFlowScript)) as MapFlowScript;
			_iapLoading = FindObjectOfType(typeof(IAPLoading)) as IAPLoading;
			_inMissionUpsell = FindObjectOfType(typeof(InMissionUpsell)) as InMissionUpsell;
			_popupDailyBonus = (PopupDailyBonus)FindObjectOfType(typeof(PopupDailyBonus));
			_levelUpScreen = (LevelUpScreen)FindObjectOfType(typeof(LevelUpScreen));
			_HUD = (HUD_Controller)FindObjectOfType(typeof(HUD_Controller));
			
			// With no PopupWindow open, a pause menu opens only when no loading screen exists and
			// a HUD is in the scene. After the tutorial, no other popup may be active either.
			if(_popupWindow == null)
			{
				if(TutorialHelper.IsTutorialEnded == false)
				{
					if(Loading.Exist == false && _HUD != null)
					{
						PopupManager.CreatePauseMenuPopup();
					}
				}
				else if(TutorialHelper.IsTutorialEnded == true && PopupManager.IsPopupActive == false
				        && Loading.Exist == false && _HUD != null)
				{
					PopupManager.CreatePauseMenuPopup();
				}
				
				// The first UIButton named "BackButton" decides the outcome. It counts only if its
				// position in the UI camera's viewport lies strictly between 0 and 1 on both axes.
				// Example: x = 0.5, y = 1.2 is off screen, so nothing is pressed, but the loop
				// still stops at that button.
				_backButtonClick = false;
				
				if(UIButtons != null)
				{
					foreach (UnityEngine.Object obj in UIButtons)
					{
						UIButton button = obj as UIButton;
						
						if(button.name.Equals("BackButton") == true)
						{
							Vector3 viewportPosition = UI.UICamera.WorldToViewportPoint(button.transform.position);
							
							if(viewportPosition.x > 0.0 && viewportPosition.x < 1.0
							   && viewportPosition.y > 0.0 && viewportPosition.y < 1.0)
							{
								SoundManager.PlaySound(global::SoundManager.SOUND_CANCEL_BUTTON_CLICK);
								// The back button is acted on by moving the map flow back one
								// view, with 0 as the second argument.
								StartCoroutine(_mapFlow.GoToView(MapFlowScript.TypeView.Back, 0));
								_backButtonClick = true;
							}
							
							break;
						}
					}
				}
				
				// With no visible back button and a map flow present, the exit prompt is shown.
				if(_backButtonClick == false && _mapFlow != null)
				{
                    ShowInGameExitPrompt();
				}
			}
			else if(_popupWindow != null && _popupWindow.transform.parent.gameObject.name != "PopupParent")
			{
				// These branches cover a PopupWindow that is not a child of "PopupParent". During
				// a mission, the child menus of this object decide what closing it means.
				if(Utils.IsInMission == true)
				{
					// The win/lose check and the revive check are separate ifs. When both menus
					// are children, both sets of actions run on the same press.
					if(gameObject.GetComponentInChildren<WinLoseMenu>() != null)
					{
						_popupWindow.Close();
						MapFlowScript.StartView = MapFlowScript.TypeView.Map;
						Loading.LoadScene("maps", "LoadingScreenSuccess", true, HintMessageType.Factoid);
					}
					
					// Backing out of the revive menu counts as a failed mission. It is reported to
					// analytics and passed to SpyMissionHelper before the popup is replaced.
					if(gameObject.GetComponentInChildren<PopupReviveMenu>() != null)
					{
						GameAnalyticsKontagent.MissionFailed("dead", false);
						SpyMissionHelper.SetCheckedMission(false, true);
						
						// Outside campaign mode, the revive popup is swapped for a restart-only
						// recap, and the wave-group fail count goes up by one.
						if(GameplayRoot.GameplayType != EGamePlayType.GAMEPLAY_CAMPAIGN)
						{
							_popupWindow.Close();
							
							PopupDescriptor _popupDescriptor = new PopupDescriptor();
							
							_popupDescriptor.title = string.Empty;
							_popupDescriptor.showButtonRestart = true;
							_popupDescriptor.showButtonRevive = false;
							PlayerData.IncreaseNumberOfWaveGroupFails();
							
							// The recap style follows the level's RecapLayout. AirPlaneRecapLayout
							// gets the airplane popup, and every other layout gets the default
							// one.
							switch (LevelRoot.RecapLayout)
							{
							case RecapLayout.AirPlaneRecapLayout:
								_popupDescriptor.type = PopupType.PopupAirPlane;
								break;
							default:
								_popupDescriptor.type = PopupType.PopupDefault;
								break;
							}
							
							// Endless mode goes back to the maps scene with the Endless view
							// first. Arcade mode shows the recap window. Other non-campaign types
							// only close the popup and count the fail.
							if (GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_ENDLESS)
							{
								MapFlowScript.StartView = MapFlowScript.TypeView.Endless;
								Loading _loading = Loading.LoadScene("maps", "LoadingScreenSuccess", true, HintMessageType.Factoid);
							}
							else if (GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_ARCADE)
							{
							    PopupManager.CreateWinLoseWindow(_popupDescriptor);
							}
						}
						else
						{
							// In campaign mode, the player goes back to the maps scene through the
							// fail loading screen, with a death hint.
							_popupWindow.Close();
							MapFlowScript.StartView = MapFlowScript.TypeView.Map;
							Loading.LoadScene("maps", "LoadingScreenFail", true, HintMessageType.DeathFromBullet);
						}
					}
					else if(_inMissionUpsell != null)
					{
						// An in-mission upsell is closed through its own Close, and the
						// PopupWindow is left as it is.
						_inMissionUpsell.Close();
					}
					else
					{
						// Any other in-mission popup is simply closed, with the cancel sound.
						_popupWindow.Close();
						SoundManager.PlaySound(global::SoundManager.SOUND_CANCEL_BUTTON_CLICK);
					}
				}
				else if(TutorialHelper.IsForcingPurchase == true)
				{
                    // Outside a mission, a forced purchase during the tutorial turns Escape into
                    // the exit prompt.
                    ShowInGameExitPrompt();
				}
				else if(MapFlowScript.FirstView == MapFlowScript.TypeView.MainMenu && ShopData.IsBureauGroupUnlocked())
                {
                    // When the flow started on the main menu and the bureau group is unlocked,
                    // Escape turns into the exit prompt.
                    ShowInGameExitPrompt();
                }
				else if(GameObject.Find("FlowMap").transform.gameObject.GetComponentInChildren<MapFlowScript>().gameObject.GetComponentInChildren<MapView>()._enable == true)
				{
                    // With the map view enabled, Escape shows the exit prompt while the bureau
                    // group is still locked. Once it is unlocked, Escape returns to the main menu.
                    if(!ShopData.IsBureauGroupUnlocked())
                    {
                        ShowInGameExitPrompt();
                    }
                    else
                    {
                        StartCoroutine(_mapFlow.GoToView(MapFlowScript.TypeView.MainMenu, null));
                    }
				}
				else
				{
					// Otherwise the map flow moves back one view, passing the current campaign.
					SoundManager.PlaySound(global::SoundManager.SOUND_CANCEL_BUTTON_CLICK);
					StartCoroutine(_mapFlow.GoToView(MapFlowScript.TypeView.Back, PlayerData.CurrentCampaign));
				}
			}
			else if(_popupWindow != null)
			{			
				// A popup under "PopupParent" is closed, except while the daily bonus popup exists
				// or while a level-up screen shows during the tutorial.
				if(_popupDailyBonus != null || (_levelUpScreen != null && TutorialHelper.IsTutorialEnded == false))
				{
					// do nothing
				}
				else
				{
					_popupWindow.Close();
				}
			}
		}
		
		// Update delta time
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		// Example: real time 10.25 s now and 10.20 s last frame gives a delta of 0.05 s.
		_dt = realtimeSinceStartup - _realtimeAtLastFrame;
		_realtimeAtLastFrame = realtimeSinceStartup;
	}

	/// <summary>
	/// Every five seconds of scaled game time, the cached storage is written out if it has unsaved
	/// changes. While Time.timeScale is zero, WaitForSeconds does not finish, so no periodic flush
	/// happens.
	/// </summary>
	private IEnumerator FlushStorageManager()
	{
		while(true)
		{
			yield return new WaitForSeconds(5f);
			if(StorageManagerCached.Dirty)
			{
				StorageManagerCached.Flush();
			}
		}
	}

	/// <summary>
	/// When the app goes to the background, the storage cache and the analytics cache are both
	/// flushed right away, without waiting for the five-second loop.
	/// </summary>
	void OnApplicationPause(bool pause) 
	{
		if(pause)
		{
			StorageManagerCached.Flush();
			FlurryCache.Flush();
		}
	}

	/// <summary>
	/// These seasonal getters test _instance before touching the property, so they return null
	/// instead of creating the Singleton when it does not exist yet.
	/// </summary>
	public static OneTimePrizeInfo GetCurrentSeasonInfo()
	{
		if(_instance == null || SeasonalContentManager == null)
			return null;	
		return SeasonalContentManager.GetCurrentSeasonInfo();
	}

	public static OneTimePrizeInfo GetStoreInfoSeason()
	{
		if(_instance == null || SeasonalContentManager == null)
			return null;	
		return SeasonalContentManager.GetStoreInfoSeason();
	}

	public static OneTimePrizeInfo GetOneTimePrize()
	{

		if(_instance == null || SeasonalContentManager == null)
			return null;	
		return SeasonalContentManager.GetOneTimePrize();
		
	}

	public static SeasonalContentInfo GetSeasonalContentInfo()
	{
		if(_instance == null || SeasonalContentManager == null)
			return null;	
		return SeasonalContentManager.GetSeasonalContentInfo();
	}

	/// <summary>
	/// Unlike the getters above, this reads ArmorManager through Instance. It creates the Singleton
	/// and runs Init when none exists.
	/// </summary>
	public static void SeasonalContentReload(bool allowedSeasonableContent)
	{
		if(ArmorManager == null)
			return;	
		ArmorManager.SeasonalContentReload(allowedSeasonableContent);
	}

    /// <summary>
    /// Removes the plugin handlers added in Init and shuts the purchase plugin down.
    /// </summary>
    public void OnApplicationQuit()
    {
        Zenmetor.Plugins.ASocial.PlayGameServices.onConnectedToPGSHandler -= onConnectedToPGS;
        Zenmetor.Plugins.ASocial.PlayGameServices.onConnectionToPGSFailed -= onConnectionToPGSFailed;
        Zenmetor.Plugins.ASocial.PlayGameServices.onCloudLoadSuccessHandler -= onCloudLoadSuccess;
        Zenmetor.Plugins.ASocial.PlayGameServices.onCloudLoadNoDataHandler -= onCloudLoadNoData;
        Zenmetor.Plugins.ASocial.PlayGameServices.onCloudLoadNetworkErrorHandler -= onCloudLoadNetworkError;
        Zenmetor.Plugins.ASocial.PlayGameServices.onCloudConflictHandler -= onCloudConflictHandler;
        Zenmetor.Plugins.ASocial.PlayGameServices.onCloudLoadSuccessPostConflictResolutionHandler -= onCloudConflictResolutionHandler;
        Zenmetor.Plugins.ASocial.PlayGameServices.onLeaderboardScoresRetrievalCompleteHandler -= onLeaderboardScoresRetrieval;
        Zenmetor.Plugins.ASocial.PlayGameServices.onLeaderboardScoresRetrievalCompleteNoDataHandler -= onLeaderboardScoresNoData;
        Zenmetor.Plugins.ASocial.PlayGameServices.onLeaderboardScoresRetrievalFailedHandler -= onLeaderboardScoresFailed;
        Zenmetor.Plugins.ASocial.PlayGameServices.onCloudLoadSuccessPostConflictResolutionHandler -= onCloudConflictResolutionHandler;
        Zenmetor.Plugins.ASocial.Amazon.LeaderboardsRetrievedSuccessfullyHandler -= AmazonLeaderboardsRetrieved;
        Zenmetor.Plugins.ASocial.Amazon.LeaderboardsRetrievalFailedHandler -= AmazonLeaderboardsRetrievalFailed;
        Zenmetor.Plugins.ASocial.Amazon.LeaderboardQueryScoreHandler -= AmazonScoreHandle;
        Zenmetor.Plugins.ASocial.Amazon.LeaderboardQueryRankHandler -= AmazonRankHandle;
        Zenmetor.Plugins.ASocial.Amazon.WhispersyncConflictHandler -= WhispersyncConflict;
        Zenmetor.Plugins.AAds.Gifting.RewardsReceived -= HandleGiftingRewardsReceived;
        Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.Destroy();
    }
    public static byte[] buffer = null;
    public static byte[] conflictbuffer = null;

    /// <summary>
    /// Calls AddHardCurrency with an amount of 0, source IAP, an empty string and the purchase
    /// credit key.
    /// </summary>
    private void onGWalletBalanceChanged()
    {
        PlayerData.AddHardCurrency(0, PlayerData.HCSource.IAP, string.Empty, "CREDIT_GC_PURCHASE");
    }


    /// <summary>
    /// Reloads the store config, logs the product ids of every currency item, and refreshes the
    /// open storefront only when its current group is "bank".
    /// </summary>
    private void onGWalletBillingRecommendationsChanged()
    {
        Debug.Log("onGWalletBillingRecommendationsChanged()");
        ShopData.ReloadStoreConfig();
        Debug.Log("all ids:" + string.Join(",",ShopData.shopConfig.items.FindAll(e => e is CurrencyShopItem).Select(e => ((CurrencyShopItem)e).productId).ToArray()));
       
        CK2StoreFrontItemContainer csf=FindObjectOfType(typeof(CK2StoreFrontItemContainer)) as CK2StoreFrontItemContainer;
        
        
        if(csf!=null && csf.CurGroup.id=="bank") csf.UpdateGroup();
        
        
        
    }

    /// <summary>
    /// Finds the first reference whose itemId equals the recommendation's item name and overwrites
    /// that currency item's store fields. It returns null when no reference matches.
    /// </summary>
    static ShopConfigGroup.Reference UpdateFromIAP(IEnumerable<ShopConfigGroup.Reference> items, GWIAPRecommendation_Unity iap)
    {
        var item=items.Where(e => e.itemId == iap.m_itemName);
        if (item.Count() <= 0) return null;

        ShopConfigGroup.Reference rv = item.First();
            CurrencyShopItem currency = rv.item as CurrencyShopItem;
            currency.productId = iap.m_storeSkuCode;
            // The price arrives in hundredths. Example: m_currencyValue 1999 gives 19.99, rounded
            // to two places, with midpoint values rounded away from zero.
            currency.defaultPrice = Math.Round(iap.m_currencyValue / 100.0m, 2, MidpointRounding.AwayFromZero);
            // The pack amount is parsed from m_displayUrl. Convert.ToInt32 throws FormatException
            // if that text is not a whole number.
            currency.amount = Convert.ToInt32(iap.m_displayUrl);
            currency.defaultIsOnSale = iap.m_sale.m_isPresent;
           
            // The display name joins m_displayUrl, a space and one of two localized labels. The
            // label depends on whether the product id contains the checked substring.
            if (currency.productId.Contains("glucredits")){
                currency.nameId = iap.m_displayUrl+" "+Strings.GetString("ZENMETOR CREDITS");
            }else{
                currency.nameId = iap.m_displayUrl +" "+ Strings.GetString("CASH");
            }
            
            
        return rv;
    }

    /// <summary>
    /// Maps a subscription recommendation onto the bank reference whose itemId is the first five
    /// dot-separated parts of its SKU. It returns null when no reference matches.
    /// </summary>
    static ShopConfigGroup.Reference UpdateFromSub(IEnumerable<ShopConfigGroup.Reference> items, GWSubscriptionRecommendation_Unity sub)
    {
        ItemDescription newPrice = null;
        string newPriceStr = null;
        Dictionary<string,ItemDescription> itemsList = ShopData.IAPLoading.ItemsRecieved;
        // Example: SKU "a.b.c.d.e.monthly" gives the id "a.b.c.d.e". string.Join throws
        // ArgumentOutOfRangeException when the SKU has fewer than five parts.
        string[] subData = sub.m_storeSkuCode.Split('.');
        string id = string.Join(".", subData, 0, 5);
        itemsList.TryGetValue(id, out newPrice );
        // Only a non-empty store price is used. Convert.ToInt32 turns a null string into 0, so a
        // missing price leaves defaultPrice unchanged. Text that is not a whole number throws
        // FormatException.
        if (newPrice != null && !string.IsNullOrEmpty(newPrice.Price))
        {
            newPriceStr = newPrice.Price;
        }

        var item = items.Where(e => e.itemId == id);
        if (item.Count() <= 0) return null;

        ShopConfigGroup.Reference rv = item.First();
        SubscriptionShopItem newSub = rv.item as SubscriptionShopItem;
        int result = Convert.ToInt32(newPriceStr);
        newSub.productId = sub.m_storeSkuCode;
        // Example: price text "299" gives 2.99.
        if(result !=0){
            newSub.defaultPrice =  Math.Round(result / 100.0m, 2, MidpointRounding.AwayFromZero);
        }
        newSub.nameId = Strings.GetString("GOLD");
        return rv;
    }

    /// <summary>
    /// Rebuilds visibility and order of the bank group's items. It uses exactly one of three
    /// sources, tested in this order: a store that sells through Unity IAP, GWalletHelper IAP
    /// recommendations, or subscription recommendations. If none applies, the items stay unchanged.
    /// </summary>
    public static void UpdateStoreConfig()
    {
        
        // List.Find returns null when no group has the id "bank", and the next line would then
        // throw.
        ShopConfigGroup shopBank = ShopData.shopConfig.rawGroups.Find(i => i.id == "bank");
        List<ShopConfigGroup.Reference> list = shopBank.rawItemRefs;

        // On this store only the two pack ids compared below are shown, and every other bank item
        // is hidden.
        if (AInAppPurchase.IsSupported(Zenmetor.Plugins.AInAppPurchase.StoreCapability.UnityIAPSoldByGoogle))
        {

            foreach (var i in list)
            {
                if ((i.item as CurrencyShopItem).id == "com.zenmetor.flcn.hc_pack" || (i.item as CurrencyShopItem).id == "com.zenmetor.flcn.sc_pack")
                {
                    i.visible = true;
                }
                else
                {
                    i.visible = false;
                }
            }
        }
        else if (GWalletHelper.IsIAPRecommendationAvailable())
        {
            // All bank items start hidden. Each recommendation that matches a reference is then
            // shown, with orders numbered by recommendation position. Example: three matches get
            // orders 1, 2 and 3, and unmatched ones consume no number.
            GWalletHelper.GWCombinedBillingRecommendation_Unity[] recommendations = GWalletHelper.combined_recommendations;

            foreach (var i in list)
            {
                i.visible = false;
            }
            int order = 1;
            bool hardFound = false, subFound = false;
            foreach (var i in recommendations)
            {
                ShopConfigGroup.Reference target = null;
                // Non-subscription recommendations go through UpdateFromIAP, subscription ones
                // through UpdateFromSub.
                if (!i.isSubscription)
                {
                    target = UpdateFromIAP(list, i.iap);
                }
                else
                {
                    target = UpdateFromSub(list, i.sub);
                   }

                if (target == null) continue;

                // A matched soft-currency item sets hardFound. A matched item that is neither soft
                // nor a SubscriptionShopItem sets subFound.
                if ((target.item as CurrencyShopItem).currency == "soft")
                {
                    hardFound = true;
                }
                else if (!(target.item is SubscriptionShopItem))
                {
                            subFound = true;
                        
                }
                target.order = order++;
                target.visible = true;
            }
            // If subFound stayed false, every hard-currency item that is not a subscription is
            // shown again, along with the recommended ones.
            if(!subFound)
            {
                foreach (var i in list)
                {
                    if (!(i.item is SubscriptionShopItem))
                    {
                        if ((i.item as CurrencyShopItem).currency == "hard")
                            i.visible = true;
                    }
                }
            }

            // If no matched item was soft, every soft-currency item is shown again.
            if (!hardFound)
            {
                foreach (var i in list)
                {
                    if ((i.item as CurrencyShopItem).currency == "soft")
                        i.visible = true;
                }
            }
        }
        else if (isSubscriptionSupported && GWalletHelper.IsSubscriptionRecommendationAvailable())
        {
            // The static subscriptions are hidden, soft items move back by 10 in order, and hard
            // items lose their sale text. Only matched subscription recommendations are then
            // shown.
            foreach (var i in list)
            {
                if (i.item is SubscriptionShopItem)
                {
                    i.visible = false;
                }
                else if ((i.item as CurrencyShopItem).currency == "soft")
                {
                    // The offset adds up over calls. Example: order 2 becomes 12 on the first call
                    // and 22 on the second.
                    i.order += 10;
                }
                else if ((i.item as CurrencyShopItem).currency == "hard")
                {
                    (i.item as CurrencyShopItem).saleDescription = string.Empty;
                }
            }
            // Each combined recommendation's sub entry is passed to UpdateFromSub, whether or not
            // it is a subscription.
            var recommendations = GWalletHelper.combined_recommendations;
            foreach (var s in recommendations)
            {
                var target = UpdateFromSub(list, s.sub);
                if (target == null) continue;

                target.visible = true;
            }
        }
    }

    private void onGWalletSubscriptionRecommendationsChanged()
    {

    }

    private void onGWalletLaunchItem(string item)
    {

    }

    private void onGWalletDisplayDismissed(bool prestitial)
    {

    }

    public delegate void ICloudResult(bool results);
    public delegate void RestartGame(bool result);

    /// <summary>
    /// The quit is delayed by a coroutine instead of happening at once.
    /// </summary>
    public void QuitApplicaiton()
    {
        StartCoroutine(CoQuit());
    }

    private IEnumerator CoQuit()
    {
        // WaitForSeconds uses scaled time, so the quit waits for as long as Time.timeScale stays
        // at zero.
        yield return new WaitForSeconds(0.5f);
        Application.Quit();
    }

    public void OnClickYes()
    {
        QuitApplicaiton();
    }

    /// <summary>
    /// True when the device model contains one of the three listed substrings. On Amazon builds it
    /// is also true for screens of at least 1920 by 1200.
    /// </summary>
    public static bool UsePreciseAiming()
    {
        bool HiDefTablets = SystemInfo.deviceModel.Contains("Nexus 10") || SystemInfo.deviceModel.Contains("KFTT") || SystemInfo.deviceModel.Contains("KFJWI");

        if(AJavaTools.Properties.IsBuildAmazon())
        {
            // Example: 2560 x 1600 qualifies, while 1920 x 1080 does not because its height is
            // under 1200.
            if(UnityEngine.Screen.width >= 1920 && UnityEngine.Screen.height >= 1200)
            {
                HiDefTablets = true;
            }
        }

        return HiDefTablets;
    }

    /// <summary>
    /// Requests a cloud load and waits out the full timeout even when data arrives early. It then
    /// writes whatever landed in Singleton.buffer over the local save and reports the result to the
    /// callback.
    /// </summary>
    public IEnumerator LoadFromICloud(float timeout,ICloudResult icr)
    {
        // The buffer is cleared first, so only data that onCloudLoadSuccess delivers during this
        // wait can count as success.
        Singleton.buffer = null;

		PlayGameServices.LoadFromCloud();


        float timer = timeout;
        // The timer counts down by scaled frame time. Example: a timeout of 10 ends after about 10
        // seconds of unpaused frames, plus one final yield.
        while (timer >= 0)
        {
            // While a conflict is being resolved, the countdown restarts from the full timeout on
            // every frame. The wait lasts until Resolver clears the flag.
            if(IsResolvingCloudDataConflict == true)
            {
                timer = timeout;
            }
            else
            {
                timer -= Time.deltaTime;
            }

            yield return null;
        }

        if (Singleton.buffer != null)
        {
            // The same "save" path under the app files directory is passed as both locations.
            StorageManager.WriteToLocation(System.IO.Path.Combine(AJavaTools.GameInfo.GetFilesPath(), "save"),
                                                    System.IO.Path.Combine(AJavaTools.GameInfo.GetFilesPath(), "save"),
                                                    Singleton.buffer);

            // The storage cache is reset after the file is overwritten, so later reads come from
            // the new file.
            StorageManagerCached.Reset();
                      
            Debug.Log("success to open cloud file");
            if (icr != null)
            {
                icr(true);
            }
        }
        else
        {
            if (icr != null)
            {
                icr(false);
            }
            Debug.Log("fail to open cloud file");
        }
    }

    /// <summary>
    /// Writes the data from conflict resolution over the local save, resets the storage cache and
    /// reports the result to the callback. The buffer is cleared only on success, after the
    /// callback.
    /// </summary>
    public void LoadFromICloud(RestartGame icr)
    {
        if (Singleton.conflictbuffer != null)
        {
            StorageManager.WriteToLocation(System.IO.Path.Combine(AJavaTools.GameInfo.GetFilesPath(), "save"),
                                                    System.IO.Path.Combine(AJavaTools.GameInfo.GetFilesPath(), "save"),
                                                    conflictbuffer);
			StorageManagerCached.Reset();
            
            Debug.Log("success to open cloud file");
            if (icr != null)
            {
                icr(true);
            }
            Singleton.conflictbuffer = null;
        }
        else
        {
            if (icr != null)
            {
                icr(false);
            }
            Debug.Log("fail to open cloud file");
        }

    }

    /// <summary>
    /// Gets the result of LoadFromICloud(RestartGame). On success it shows an alert; on failure it
    /// only logs, and the local save stays in use.
    /// </summary>
    public void ShowRestartGame(bool rr)
    {
		if (rr) 
		{
			// The alert receives this object's name and the string "Relaunch", which matches the
			// private Relaunch method below. Keep the two names the same.
			AJavaTools.UI.ShowAlert(this.name, "Relaunch", Strings.GetString("ATTENTION"), Strings.GetString("CLOUD_SAVE_FILE_LOADED"), Strings.GetString("OK"), string.Empty, string.Empty);
		}
		else 
		{
			Debug.Log("Unable to load cloud save. Continue with local save");
		}
    }

    /// <summary>
    /// Gets the result of the timed cloud load. On success, an alert names "ResetGame", which
    /// matches the private ResetGame below. On failure, both static flags are set right away.
    /// </summary>
    public void LoadICloudResult(bool rr)
    {
        if (rr)
        {
            AJavaTools.UI.ShowAlert(this.name, "ResetGame", Strings.GetString("ATTENTION"), Strings.GetString("CLOUD_SAVE_FILE_LOADED"), Strings.GetString("OK"), string.Empty, string.Empty);
        }
		else 
		{
			cloudLoadError = true;
			loadingFromCloudDone = true;
		}
    }

    /// <summary>
    /// Static handler. It only stores the raw save bytes for the waiting LoadFromICloud coroutine
    /// to pick up.
    /// </summary>
    public static void onCloudLoadSuccess(object sender,Zenmetor.Plugins.ASocial.CloudDataLoadedEventArgs args)
    {
        Debug.Log("onCloudLoadSuccess success");
        Singleton.buffer = args.GetRawSaveData();
       
    }

    public static void onCloudLoadNoData(object sender, System.EventArgs args)
    {
        Debug.Log("onCloudLoadNoData");

    }

    public static void onCloudLoadNetworkError(object sender, System.EventArgs args)
    {
        Debug.Log("onCloudLoadNetworkError");

    }

    /// <summary>
    /// Marks a conflict in progress, which holds the LoadFromICloud timer. It then shows an alert
    /// that compares the local level and stars with the cloud values, and names "Resolver" for the
    /// reply.
    /// </summary>
    private void onCloudConflictHandler(object sender, Zenmetor.Plugins.ASocial.CloudConflictEventArgs args)
    {

        isResolvingCloudDataConflict = true;

        string LocalLevel = PlayerData.Level.ToString();
        string Cloud      = args.GetCloudData();
        char[] delimiter = {'|'};
        // The cloud descriptor is split on '|', with field 0 taken as the level and field 1 as the
        // star count. Example: "12|35" shows level 12 and 35 stars. Fewer than two fields throws
        // IndexOutOfRangeException.
        string[] temp = Cloud.Split(delimiter);

        AJavaTools.UI.ShowAlert(this.gameObject.name, "Resolver", Strings.GetString("Cloud Data and Local Data Conflicted!"), Strings.GetString("Local Data")
            +"\n"+Strings.GetString("LEVEL") + ": " + LocalLevel + "     " + Strings.GetString("Stars Count") + ": " + LevelProgression.GetStarsCount() + "\n\n" + Strings.GetString("Cloud Data")+"\n"+Strings.GetString("LEVEL") + ": " + temp[0] + "     " + Strings.GetString("Stars Count") + ": "+temp[1], Strings.GetString("Cloud Data"), Strings.GetString("Local Data"), string.Empty);

    }

    /// <summary>
    /// Stores the save data returned after resolution and writes it at once. ShowRestartGame then
    /// reports the outcome.
    /// </summary>
    private void onCloudConflictResolutionHandler(object sender, Zenmetor.Plugins.ASocial.CloudDataLoadedEventArgs args)
    {
        Debug.Log("onCloudLoadSuccessPostConflictResolution()");
        conflictbuffer = args.GetRawSaveData();
        LoadFromICloud(ShowRestartGame);
    }

    /// <summary>
    /// The reply text is parsed as an integer, and Convert.ToInt32 throws on text that is not a
    /// whole number. Only -1 and -2 resolve the conflict and clear the flag. Any other value leaves
    /// the coroutine waiting.
    /// </summary>
    private void Resolver(string info)
    {
        int result = Convert.ToInt32(info);
        if (result == -1)
        {
            PlayGameServices.ResolveConflict(true);
            isResolvingCloudDataConflict = false;
        }
        else if (result == -2)
        {
            PlayGameServices.ResolveConflict(false);
            isResolvingCloudDataConflict = false;
        }
    }

    /// <summary>
    /// Builds the same local-versus-cloud alert as onCloudConflictHandler from the Amazon
    /// descriptor, with its reply going to "AmazonResolver". It does not set the conflict flag.
    /// </summary>
    private void WhispersyncConflict(object sender, Zenmetor.Plugins.ASocial.WhispersyncConflictEventArgs args)
    {
        string LocalLevel = PlayerData.Level.ToString();
        string Cloud = args.GetCloudStringDescriptor();
        char[] delimiter = { '|' };
        string[] temp = Cloud.Split(delimiter);

        AJavaTools.UI.ShowAlert(this.gameObject.name, "AmazonResolver", Strings.GetString("Cloud Data and Local Data Conflicted!"),
            Strings.GetString("Local Data")
            + "\n" + Strings.GetString("LEVEL") + ": " + LocalLevel + "     " + Strings.GetString("Stars Count") + ": " + LevelProgression.GetStarsCount() + "\n\n" + Strings.GetString("Cloud Data") + "\n" + Strings.GetString("LEVEL") + ": " + temp[0] + "     " + Strings.GetString("Stars Count") + ": " + temp[1], Strings.GetString("Cloud Data"), Strings.GetString("Local Data"), string.Empty);
    }

    /// <summary>
    /// Only a reply of -1 loads the server data into conflictbuffer and writes it over the local
    /// save. Any other reply leaves local data as it is.
    /// </summary>
    private void AmazonResolver(string info)
    {
        int result = Convert.ToInt32(info);
        if(result == -1)
        {
            conflictbuffer = Zenmetor.Plugins.ASocial.Amazon.GetServerData();
            LoadFromICloud(ShowRestartGame);
        }
    }

    /// <summary>
    /// Target of the "ResetGame" alert reply. It marks cloud loading as done.
    /// </summary>
    private void ResetGame()
    {
        loadingFromCloudDone = true;
    }

    /// <summary>
    /// Target of the "Relaunch" alert reply.
    /// </summary>
    private void Relaunch()
    {
        AJavaTools.Util.RelaunchGame(2000);
    }

	#region pgs_callbacks

	private void onConnectedToPGS(object sender, System.EventArgs args)
	{
        Debug.Log("onConnectedToPGS");
	}

	private void onConnectionToPGSFailed(object sender, System.EventArgs args)
	{
        Debug.Log("onConnectionToPGSFailed");
	}

    /// <summary>
    /// Failed gifting results are ignored. Each reward of type "HC" adds hard currency, each of
    /// type "SC" adds soft currency, and rewards of any other type are skipped.
    /// </summary>
    private void HandleGiftingRewardsReceived(object sender, RewardsReceivedEventArgs e)
    {
        if (!e.Successful)
        {
            return;
        }

        IList<IReward> rewards = e.Rewards;
        
        foreach(IReward reward in rewards)
        {
            Debug.Log("Amount rewarded: " + reward.Amount);
            Debug.Log("Amount type: " + reward.Type);
            
            if(reward.Type == "HC")
            {
                Singleton.PlayerData.AddHardCurrency(reward.Amount, PlayerData.HCSource.Gifting, "Gifting award", "CREDIT_GIFTING_AWARD");
            }
            else if(reward.Type == "SC")
            {
                Singleton.PlayerData.AddSoftCurrency(reward.Amount, "Gifting award", "CREDIT_SC");
            }
        }
    }

	/// <summary>
	/// Converts each retrieved score entry into a ScoreInfo, passes the whole list to the pending
	/// callback, and then clears the callback.
	/// </summary>
	private void onLeaderboardScoresRetrieval(object sender, RetrievedLeaderboardScoresArgs args)
	{
        Debug.Log("================================ onLeaderboardScoresRetrieval: sender, args = " + sender + ", " + args);

        List<SocialHelper.ScoreInfo> scores = new List<SocialHelper.ScoreInfo>();

        foreach (PlayGameServices.RetrievedTopLeaderboard leaderboard in args.mLeaderboards)
        {
            // Score strings lose their commas before parsing, so "1,234,567" becomes 1234567. Rank
            // keeps only its leading digits through ParseInt, so "12th" becomes 12.
            Debug.Log("SLID:" + leaderboard.PlayerID + " SLNAME:" + leaderboard.PlayerName + " SLScore:" + Convert.ToInt64(leaderboard.Score.Replace(",", "")) + " SLRank:" + ParseInt(leaderboard.Rank));

            scores.Add(new SocialHelper.ScoreInfo(new CustomUser(leaderboard.PlayerName, leaderboard.PlayerID, null, false, UnityEngine.SocialPlatforms.UserState.Offline), new CustomScore(System.DateTime.Now, string.Empty, leaderboard.LeaderboardID, ParseInt(leaderboard.Rank), leaderboard.PlayerID, Convert.ToInt64(leaderboard.Score.Replace(",", "")), Utils.CreateRandomLeaderboardContext()), 100f));
        }

        // The callback is used once. It is cleared right after it is invoked, so each request
        // needs a new assignment.
        if(OnFriendsOrGlobalScoresLoaded != null)
        {
            OnFriendsOrGlobalScoresLoaded(scores);
            OnFriendsOrGlobalScoresLoaded = null;
        }
	}

	private void onLeaderboardScoresNoData(object sender, RetrievedLeaderboardScoresArgs args)
	{
        Debug.Log("================================ onLeaderboardScoresNoData: sender, args = " + sender + ", " + args);

		// On no data or on failure the pending callback is dropped without being invoked, so its
		// owner gets no call at all.
		if(OnFriendsOrGlobalScoresLoaded != null)
		{
			OnFriendsOrGlobalScoresLoaded = null;
		}
	}

	private void onLeaderboardScoresFailed(object sender, System.EventArgs args)
	{
        Debug.Log("================================ onLeaderboardScoresFailed: sender, args = " + sender + ", " + args);

		if(OnFriendsOrGlobalScoresLoaded != null)
		{
			OnFriendsOrGlobalScoresLoaded = null;
		}
	}

	#endregion

    /// <summary>
    /// A single pending consumer for the next leaderboard result. Assigning to it replaces any
    /// request still waiting.
    /// </summary>
    public static System.Action<IEnumerable<SocialHelper.ScoreInfo>> OnFriendsOrGlobalScoresLoaded;

    /// <summary>
    /// Same flow as onLeaderboardScoresRetrieval, for Amazon results. The player name serves as
    /// both the user name and the id, and rank and score are used as they arrive.
    /// </summary>
    private void AmazonLeaderboardsRetrieved(object sender, LeaderboardsQueryArgs args)
    {
        Debug.Log("================================ LeaderboardsRetrievedSuccessfullyHandler: sender, args = " + sender + ", " + args);

        List<SocialHelper.ScoreInfo> scores = new List<SocialHelper.ScoreInfo>();

        foreach (Zenmetor.Plugins.ASocial.Amazon.LeaderboardData leaderboard in args.mRetrievedLeaderboards)
        {
            scores.Add(new SocialHelper.ScoreInfo(new CustomUser(leaderboard.mPlayerName, leaderboard.mPlayerName, null, false, UnityEngine.SocialPlatforms.UserState.Offline), new CustomScore(System.DateTime.Now, string.Empty, args.GetLeaderboardId(), leaderboard.mRank, leaderboard.mPlayerName, leaderboard.mScore, Utils.CreateRandomLeaderboardContext()), 100f));
        }

        if (OnFriendsOrGlobalScoresLoaded != null)
        {
            OnFriendsOrGlobalScoresLoaded(scores);
            OnFriendsOrGlobalScoresLoaded = null;
        }
    }

    /// <summary>
    /// Drops the pending callback without invoking it.
    /// </summary>
    private void AmazonLeaderboardsRetrievalFailed(object sender, System.EventArgs args)
    {
        Debug.Log("================================ onLeaderboardScoresFailed: sender, args = " + sender + ", " + args);

        if(OnFriendsOrGlobalScoresLoaded != null)
        {
            OnFriendsOrGlobalScoresLoaded = null;
        }
    }

    /// <summary>
    /// These two handlers only log the score or rank reported for a leaderboard.
    /// </summary>
    private void AmazonScoreHandle(object sender, LeaderboardQueryArgs args)
    {
        Debug.Log("<<<<<Score is " + args.GetLeaderboardScore() + "for leaderboard ID " + args.GetLeaderboardId());
    }

    private void AmazonRankHandle(object sender, LeaderboardQueryArgs args)
    {
        Debug.Log("<<<<<Rank is " + args.GetLeaderboardRank() + "for leaderboard ID " + args.GetLeaderboardId());
    }

    /// <summary>
    /// Parses only the leading digits of the text. Example: "42abc" gives 42. Text without a
    /// leading digit throws FormatException, and too many digits for an int makes int.Parse throw
    /// OverflowException.
    /// </summary>
    public static int ParseInt(string s)
    {
        Match m = Regex.Match(s, @"^(\d+)");
        if (m.Success)
        {
            return int.Parse(m.Groups[1].Value);
        }
        else
        {
            throw new System.FormatException(string.Format("Can't parse integer in {0}", s));
        }
    }

	/// <summary>
	/// Reloads all saved state after the cloud data has been written. The cache is reset first,
	/// then the player save loads before armor config, store unlocks and level progression.
	/// </summary>
	public static void AmazonLoadfromCloud()
	{
		StorageManagerCached.Reset();
		PlayerData.LoadSave();
		ArmorManager.LoadConfig();
		ShopData.UnlockStoreGroups();
		LevelProgression.Load();
	}

    /// <summary>
    /// Opens a yes/no popup with localized exit text. Yes quits after the short delay in CoQuit,
    /// and No has no delegate.
    /// </summary>
    public void ShowInGameExitPrompt()
    {
        GUIUtils.ButtonDelegate yesButtonDelegate = delegate {OnClickYes(); };
        PopupManager.CreateYesNoPopupWindow(AJavaTools.UI.GetString("exit_prompt_title"), AJavaTools.UI.GetString("exit_prompt_message"), yesButtonDelegate, null);
    }
}
