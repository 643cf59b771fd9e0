/*
 * Builds the map screen's button layer. Awake loads each button prefab by asset path and parents
 * it under this object. It then finds the button inside by child name, hooks its tap handler and
 * gives it a MapsScreen_HideableElement with a shared hidden position and speed. Some buttons are
 * created only for certain build types or when a service reports support, and badges on the store
 * and main menu buttons depend on shop state. Start then gives the active buttons colliders and
 * kinematic rigidbodies. Update keeps the sign-in pair and the spy buttons and timer in step with
 * their services, and OnDestroy destroys the created roots and drops the shop unlock callback.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.Plugins;
using Zenmetor.Plugins.AAds;
using Zenmetor.Plugins.ASocial;
using UnityEngine;

//This script creates and handles the buttons on the map screen.  They are individually instantiated as prefabs in Awake().
public class ButtonFlowCreate : MonoBehaviour {

	/// <summary>
	/// Full asset paths handed to Utils.LoadAndInstantiateAssetByPath; each prefab root created
	/// from them in Awake is kept in a matching field so OnDestroy can remove it.
	/// </summary>
	private const string ButtonBackPrefabPath = "Assets/Resources/GUI/Prefabs/Common/ButtonBack.prefab";
	private const string ButtonMainMenuPrefabPath = "Assets/Resources/GUI/Prefabs/Maps/MainMenuButton.prefab";
	private const string MoreGameButtonPrefabPath = "Assets/Resources/GUI/Prefabs/Maps/MoreGamesButton.prefab";
	private const string GameCircleButtonPrefabPath = "Assets/Resources/GUI/Prefabs/Maps/GameCircleButton.prefab";
	private const string GPButtonPrefabPath = "Assets/Resources/GUI/Prefabs/Maps/GPlusButton.prefab";
	private const string GPOptionsPrefabPath = "Assets/Resources/GUI/Prefabs/Maps/GPController.prefab";
	private const string StoreMoreGameButtonPrefabPath = "Assets/Resources/GUI/Prefabs/Maps/StoreMoreGamesButton.prefab";
	private const string CampaignMoreGameButtonPrefabPath = "Assets/Resources/GUI/Prefabs/Maps/CampaignMoreGamesButton.prefab";
	private const string StarIndicatorPrefabPath = "Assets/Resources/GUI/Prefabs/Maps/StarCounter.prefab";
	private const string ButtonStorePrefabPath = "Assets/Resources/GUI/Prefabs/Maps/StoreButton.prefab";
	private const string ButtonRewardPrefabPath = "Assets/Resources/GUI/Prefabs/Maps/RewardButton.prefab";
	private const string TutorialMapViewPrefabPath = "Assets/Resources/GUI/Prefabs/Maps/TutorialMapView2.prefab";
	private const string ButtonSpyPrefabPath = "Assets/Resources/GUI/Prefabs/Maps/SpyButton.prefab";
	/// <summary>
	/// Badge prefabs are parented under a button's BadgeOffset child and are not kept in fields, so
	/// they are destroyed along with the button object they hang under.
	/// </summary>
	private const string SaleBadgeNormalPrefabPath = "Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/SaleBadgeButtonNormal.prefab";
	private const string SaleBadgeSmallPrefabPath = "Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/SaleBadgeButtonSmall.prefab";
	private const string NewBadgeNormalPrefabPath = "Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/NewBadgeButtonNormal.prefab";
	private const string NewBadgeSmallPrefabPath = "Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/NewBadgeButtonSmall.prefab";

	/// <summary>
	/// Cache for the _flow property, filled from MapFlowScript.MapFlow on first use.
	/// </summary>
	private MapFlowScript _mapFlow 			   = null;
	/// <summary>
	/// Cache for the _map property, filled on first use.
	/// </summary>
	private MapsScreen_HideableElement _mapElement	   = null;
	/// <summary>
	/// Roots of the instantiated prefabs; those behind a build or support check stay null when the
	/// check fails.
	/// </summary>
	private GameObject _buttonBackPrefab 	   = null;
	private GameObject _buttonMainMenuPrefab   = null;
	private GameObject _moreGamesButtonPrefab  = null;
	private GameObject _gamecircleButtonPrefab = null;
	private GameObject _gpButtonPrefab 		   = null;
	private GameObject _gpOptionsPrefab 	   = null;
	private GameObject _smPrefab 			   = null;
	private GameObject _giftingPrefab 			   = null;
	private GameObject _campaignMoreGamesButtonPrefab = null;
	private GameObject _storeMoreGamesButtonPrefab    = null;
	private GameObject _starIndicatorPrefab    = null;
	private GameObject _buttonStorePrefab 	   = null;
	private GameObject _buttonRewardPrefab 	   = null;
	private GameObject _tutorialMapViewPrefab  = null;
	private GameObject _buttonSpyPrefab  = null;
	/// <summary>
	/// Both spy buttons come from the one spy prefab, and SetSpyButtonState shows at most one of
	/// them.
	/// </summary>
	private UIButton _buttonSpySighted = null;
	
	private UIButton _buttonSpyIntell  = null;
	/// <summary>
	/// Assigned only when the device check in Awake passes; SetGPlusButtonState relies on both
	/// being set.
	/// </summary>
	private UIButton gpOptions;
	private UIButton gpButton;
	/// <summary>
	/// Cached result of the device check so Update calls SetGPlusButtonState only when the pair was
	/// created.
	/// </summary>
	public bool isPGSsupported = false;
	
	/// <summary>
	/// Every hideable element gets HiddenPosition (0, 10000, 0) from this value and Speed 10000
	/// from the next.
	/// </summary>
	private readonly float POSITION_MULTIPLIER = 10000.0f;
	private readonly float SPEED_MULTIPLIER    = 10000.0f;
	
	/// <summary>
	/// True while the spy-sighted button is meant to show a live countdown, and Update refreshes
	/// the timer only while it is set. SetSpyButtonState leaves it unchanged when the bureau group
	/// is locked, so in that case it stays at its initial true.
	/// </summary>
	private bool _visibility						= true;
	/// <summary>
	/// Starts at minus CHECK_TIME, so the first Update with Time.time above zero already passes the
	/// poll check: Time.time + 60 &gt; 60.
	/// </summary>
	private float _lastTimeCheckSpy 				= -60.0f;
	/// <summary>
	/// Seconds between polls of SpyMissionHelper.NewSpyMission in Update.
	/// </summary>
	private readonly float CHECK_TIME 		    	= 60.0f;
	
	/// <summary>
	/// Set once the main menu button has received its new badge or switched to its unlocked label;
	/// this stops Awake and OnUnlockBureauGroup from adding a second badge.
	/// </summary>
	private bool _unlockBureauGroup 				= false;
	
	/// <summary>
	/// Countdown text found under the spy-sighted button.
	/// </summary>
	private SpriteText _timer 				   = null;
	
	private MapFlowScript _flow
	{
		get
		{
			// Resolved lazily, so the static lookup happens on first use and is then reused.
			if( _mapFlow == null )
			{
				_mapFlow = MapFlowScript.MapFlow;
			}
			return _mapFlow;
		}
	}
	
	private MapsScreen_HideableElement _map
	{
		get
		{
			if(_mapElement == null)
			{
				// Takes the hideable element on the parent of the first MapView found. With no
				// MapView in the scene the as-cast yields null and the member access throws
				// NullReferenceException.
				_mapElement = (FindObjectOfType(typeof(MapView)) as MapView).transform.parent.GetComponent<MapsScreen_HideableElement>();
			}
			return _mapElement;
		}
	}
	
	/// <summary>
	/// Destroys every prefab root created in Awake; fields for prefabs that were never created are
	/// still null here.
	/// </summary>
	private void OnDestroy()
	{
		Destroy( _buttonBackPrefab );
		Destroy( _buttonMainMenuPrefab );
		Destroy( _moreGamesButtonPrefab );
		Destroy( _gamecircleButtonPrefab );
		Destroy( _gpButtonPrefab );
		Destroy( _gpOptionsPrefab );
		Destroy( _smPrefab );
		Destroy( _giftingPrefab );
		Destroy( _campaignMoreGamesButtonPrefab );
		Destroy( _storeMoreGamesButtonPrefab );
		Destroy( _starIndicatorPrefab );
		Destroy( _buttonStorePrefab );
		Destroy( _buttonSpyPrefab );
		Destroy( _tutorialMapViewPrefab );
		Destroy( _buttonRewardPrefab );
		
		// Unity's Destroy takes effect only after the current frame, so nulling the fields makes
		// the null checks in OnUnlockBureauGroup and OnMainMenuTapped see the objects as gone at
		// once.
		this._buttonBackPrefab = null;
		this._buttonMainMenuPrefab = null;
		this._moreGamesButtonPrefab = null;
		this._gamecircleButtonPrefab = null;
		this._gpButtonPrefab = null;
		this._gpOptionsPrefab = null;
		this._smPrefab = null;
		this._giftingPrefab = null;
		this._campaignMoreGamesButtonPrefab = null;
		this._storeMoreGamesButtonPrefab = null;
		this._starIndicatorPrefab = null;
		this._buttonStorePrefab = null;
		this._buttonSpyPrefab = null;
		this._tutorialMapViewPrefab = null;
		this._buttonRewardPrefab = null;
		
		// Pairs with the AddOnUnlockStoreGroupDelegate call in Awake, so the shop data no longer
		// calls OnUnlockBureauGroup on this component after it is destroyed.
		Singleton.ShopData.RemoveOnUnlockStoreGroupDelegate(OnUnlockBureauGroup);
		this._unlockBureauGroup = false;
	}
	
	/// <summary>
	/// Order matters here. Each button is moved before its VisiblePosition is captured, and
	/// SetSpyButtonState runs only after both spy buttons are found. Every button repeats the same
	/// hideable setup: reuse the prefab's own MapsScreen_HideableElement if present, otherwise add
	/// one.
	/// </summary>
	private void Awake( ) 
    {		
		this._unlockBureauGroup = false;
		
		// The reward prefab is placed at this object's local origin, as are most prefabs below.
		_buttonRewardPrefab = Utils.LoadAndInstantiateAssetByPath(ButtonRewardPrefabPath);
		_buttonRewardPrefab.transform.parent 		= this.transform;
		_buttonRewardPrefab.transform.localPosition = Vector3.zero;
		
		// The reward panel is found under the reward prefab by child name, and its element stores
		// the panel's own current local position as the visible one.
		GlobalRewardPanel obj 		   = Utils.FindTransform (this._buttonRewardPrefab.transform, "RewardPanel").GetComponent<GlobalRewardPanel> ();
		MapsScreen_HideableElement rewardElement = obj.transform.GetComponent<MapsScreen_HideableElement> ();
		if(rewardElement == null)
		{
			rewardElement = obj.gameObject.AddComponent<MapsScreen_HideableElement> ();
		}
		rewardElement.HiddenPosition		= POSITION_MULTIPLIER * Vector3.up;
		rewardElement.Speed				= SPEED_MULTIPLIER;
		rewardElement.VisiblePosition		= rewardElement.transform.localPosition;
		rewardElement.IsInstant			= true;
		
		_buttonBackPrefab = Utils.LoadAndInstantiateAssetByPath(ButtonBackPrefabPath);
		_buttonBackPrefab.transform.parent 			= this.transform;
		// The back prefab sits 100 units toward negative z relative to this object, unlike the
		// other prefabs at zero.
		_buttonBackPrefab.transform.localPosition 	= new Vector3(0.0f, 0.0f, -100.0f);
		
		// Searched from this.transform, so the lookup covers every prefab already parented here.
		UIButton button 					= Utils.FindComponent<UIButton>(this.transform, "BackButton");
		GUIUtils.HookButton(button, OnBackTapped);
		MapsScreen_HideableElement element  = button.transform.GetComponent<MapsScreen_HideableElement>();
		if(element == null)
		{
			element = button.gameObject.AddComponent<MapsScreen_HideableElement>();
		}
		element.HiddenPosition		= POSITION_MULTIPLIER * Vector3.up;
		element.Speed				= SPEED_MULTIPLIER;
		element.VisiblePosition		= button.transform.localPosition;
		element.IsInstant			= true;
		
		_buttonStorePrefab = Utils.LoadAndInstantiateAssetByPath(ButtonStorePrefabPath);
		_buttonStorePrefab.transform.parent 		= this.transform;
		_buttonStorePrefab.transform.localPosition 	= Vector3.zero;
		
		UIButton buttonStore 					= Utils.FindComponent<UIButton>(_buttonStorePrefab.transform, "AdditionalStoreButton");
		GUIUtils.HookButton(buttonStore, OnStoreTapped);
		List<ShopConfigItem> listSale 			= null;
		// A sale outranks new items. With both present only sale badges are added, and listSale
		// holds the discounted items. With neither, no badge is added and listSale stays null.
		bool haveSale = Singleton.ShopData.IsStoreHasDiscountItems();
		bool haveNew = Singleton.ShopData.IsStoreHasNewItems();
		if (haveSale)
			listSale = Singleton.ShopData.GetAllDiscountItemsInStore();
		else if (haveNew)
			listSale = Singleton.ShopData.GetAllNewItemsInStore();
		// Both store buttons get the same kind of badge and the same list: the normal-size badge
		// goes on the additional button, the small one on the main button.
		Transform badgeOffsetNormal 			= Utils.FindTransform(buttonStore.gameObject.transform, "BadgeOffset");
		if(haveSale)
		{
			GameObject goSaleBadgeNormal = Utils.LoadAndInstantiateAssetByPath(SaleBadgeNormalPrefabPath);
			goSaleBadgeNormal.transform.parent = badgeOffsetNormal;
			goSaleBadgeNormal.transform.localPosition = Vector3.zero;
			SaleBadgeButtonHandler goHandler = goSaleBadgeNormal.GetComponentInChildren<SaleBadgeButtonHandler>();
			// Init receives the discount list chosen above.
			goHandler.Init(listSale);
		}
		else if (haveNew)
		{
			GameObject goNewBadgeNormal = Utils.LoadAndInstantiateAssetByPath(NewBadgeNormalPrefabPath);
			goNewBadgeNormal.transform.parent = badgeOffsetNormal;
			goNewBadgeNormal.transform.localPosition = Vector3.zero;
			NewBadgeButtonHandler goHandler = goNewBadgeNormal.GetComponentInChildren<NewBadgeButtonHandler>();
			// Here haveSale was false, so Init receives the new-items list.
			goHandler.Init(listSale);
		}
		MapsScreen_HideableElement elementStore  = buttonStore.transform.GetComponent<MapsScreen_HideableElement>();
		if(elementStore == null)
		{
			elementStore = buttonStore.gameObject.AddComponent<MapsScreen_HideableElement>();
		}
		elementStore.HiddenPosition		= POSITION_MULTIPLIER * Vector3.up;
		elementStore.Speed				= SPEED_MULTIPLIER;
		elementStore.VisiblePosition	= buttonStore.transform.localPosition;
		elementStore.IsInstant			= true;
		
		UIButton buttonStoreMain 					= Utils.FindComponent<UIButton>(_buttonStorePrefab.transform, "MainStoreButton");
		GUIUtils.HookButton(buttonStoreMain, OnStoreTapped);
		Transform badgeOffsetSmall 			= Utils.FindTransform(buttonStoreMain.gameObject.transform, "BadgeOffset");
		if(haveSale)
		{
			GameObject goSaleBadgeSmall = Utils.LoadAndInstantiateAssetByPath(SaleBadgeSmallPrefabPath);
			goSaleBadgeSmall.transform.parent = badgeOffsetSmall;
			goSaleBadgeSmall.transform.localPosition = Vector3.zero;
			SaleBadgeButtonHandler goHandler = goSaleBadgeSmall.GetComponentInChildren<SaleBadgeButtonHandler>();
			goHandler.Init(listSale);
		}
		else if (haveNew)
		{
			GameObject goNewBadgeSmall = Utils.LoadAndInstantiateAssetByPath(NewBadgeSmallPrefabPath);
			goNewBadgeSmall.transform.parent = badgeOffsetSmall;
			goNewBadgeSmall.transform.localPosition = Vector3.zero;
			NewBadgeButtonHandler goHandler = goNewBadgeSmall.GetComponentInChildren<NewBadgeButtonHandler>();
			goHandler.Init(listSale);
		}
		MapsScreen_HideableElement elementStoreMain  = buttonStoreMain.transform.GetComponent<MapsScreen_HideableElement>();
		if(elementStoreMain == null)
		{
			elementStoreMain = buttonStoreMain.gameObject.AddComponent<MapsScreen_HideableElement>();
		}
		elementStoreMain.HiddenPosition		= POSITION_MULTIPLIER * Vector3.up;
		elementStoreMain.Speed				= SPEED_MULTIPLIER;
		elementStoreMain.VisiblePosition	= buttonStoreMain.transform.localPosition;
		elementStoreMain.IsInstant			= true;
		
		_buttonMainMenuPrefab = Utils.LoadAndInstantiateAssetByPath(ButtonMainMenuPrefabPath);
		_buttonMainMenuPrefab.transform.parent 			= this.transform;
		_buttonMainMenuPrefab.transform.localPosition 	= Vector3.zero;
		
		UIButton buttonMainMenu = Utils.FindComponent<UIButton> (this.transform, "MainMenuButton");
		GUIUtils.HookButton (buttonMainMenu, OnMainMenuTapped);
        
		// While the bureau group is locked, the button reads SETTINGS, opens the pause popup when
		// tapped and waits for the unlock callback. Once unlocked, it carries a new badge until
		// the player has opened the main menu once.
		if (!Singleton.ShopData.IsBureauGroupUnlocked ()) 
        {
			foreach(LocalizationComponent loc in buttonMainMenu.GetComponentsInChildren<LocalizationComponent>())
			{
				loc.SetString("SETTINGS");
			}
			// Subscribed only on this branch; OnDestroy removes it.
			Singleton.ShopData.AddOnUnlockStoreGroupDelegate(OnUnlockBureauGroup);
		} 
        else if (!StorageHelper.ReadBool ("Player.OpenMainMenu", false) && !this._unlockBureauGroup) 
        {
			GameObject badgeNewNormalMainMenu = Utils.LoadAndInstantiateAssetByPath (NewBadgeNormalPrefabPath);			
			badgeNewNormalMainMenu.transform.parent = Utils.FindTransform (buttonMainMenu.transform, "BadgeOffset");
			badgeNewNormalMainMenu.transform.localPosition = Vector3.zero;
			// The main menu badge is drawn at half scale.
			badgeNewNormalMainMenu.transform.localScale = Vector3.one * 0.5f;
			this._unlockBureauGroup = true;
		}
        
		MapsScreen_HideableElement element3  = buttonMainMenu.transform.GetComponent<MapsScreen_HideableElement>();
		if(element3 == null)
		{
			element3 = buttonMainMenu.gameObject.AddComponent<MapsScreen_HideableElement>();
		}
		element3.HiddenPosition		= POSITION_MULTIPLIER * Vector3.up;
		element3.Speed				= SPEED_MULTIPLIER;
		element3.VisiblePosition	= buttonMainMenu.transform.localPosition;
		element3.IsInstant			= true;
				
		// The top more-games button exists only in the builds these two checks select. It is still
		// instantiated, then deactivated, when PlayHavenHelper reports it unavailable.
		if(AJavaTools.Properties.IsBuildGoogle() || AJavaTools.Properties.IsBuildAmazon())
		{
			_moreGamesButtonPrefab = Utils.LoadAndInstantiateAssetByPath(MoreGameButtonPrefabPath);
			_moreGamesButtonPrefab.transform.parent 			= this.transform;
			_moreGamesButtonPrefab.transform.localPosition 	= Vector3.zero;
			
			UIButton moreGamesButton = Utils.FindComponent<UIButton> (this.transform, "MoreGamesButton");
			if (PlayHavenHelper.IsAvailable())
			{
				// This button checks reachability before opening more games. Without a network it
				// shows an OK popup with the no-network text and removes that popup's currency
				// display.
				GUIUtils.HookButton (moreGamesButton, delegate{
					if(Utils.IsNetworkReachable()){
						OnMoreGamesTapped();
					}else{
						PopupWindow popup = PopupManager.CreateOKPopupWindow(string.Empty, Strings.GetString("NO NETWORK CONNECTION"), null, false);
						popup.RemoveCurrency();
					}
				});
				MapsScreen_HideableElement elementMore = moreGamesButton.transform.GetComponent<MapsScreen_HideableElement>();
				if(elementMore == null)
				{
					elementMore = moreGamesButton.gameObject.AddComponent<MapsScreen_HideableElement> ();
				}
				elementMore.HiddenPosition	= POSITION_MULTIPLIER * Vector3.up;
				elementMore.Speed			= SPEED_MULTIPLIER;
				elementMore.VisiblePosition	= moreGamesButton.transform.localPosition;
				elementMore.IsInstant		= true;
			}
			else
			{
				moreGamesButton.gameObject.SetActive(false);
			}
		}
		
		// Whether this button is created also decides whether the options, sign-in and leaderboard
		// buttons below get their 22-unit upward shift.
		if (SessionMFacade.Supported)
		{
			_smPrefab = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Maps/SessionMButton.prefab");
			_smPrefab.transform.parent = this.transform;
			_smPrefab.transform.localPosition = Vector3.zero;
			UIButton sessionMButton = Utils.FindComponent<UIButton>(this.transform, "SessionMButton");
			// Tapping calls SessionMFacade.LaunchPortal directly, with no network check.
			GUIUtils.HookButton(sessionMButton, delegate(){SessionMFacade.LaunchPortal();});
			MapsScreen_HideableElement elementSM = sessionMButton.transform.GetComponent<MapsScreen_HideableElement>();
			if(elementSM == null)
			{
				elementSM = sessionMButton.gameObject.AddComponent<MapsScreen_HideableElement>();
			}
			elementSM.HiddenPosition		= POSITION_MULTIPLIER * Vector3.up;
			elementSM.Speed					= SPEED_MULTIPLIER;
			elementSM.VisiblePosition		= sessionMButton.transform.localPosition;
			elementSM.IsInstant				= true;
		}
		
		////////////////////
		////////////////////
		// campaign
		
		_campaignMoreGamesButtonPrefab = Utils.LoadAndInstantiateAssetByPath(CampaignMoreGameButtonPrefabPath);
		_campaignMoreGamesButtonPrefab.transform.parent 			= this.transform;
		_campaignMoreGamesButtonPrefab.transform.localPosition 		= Vector3.zero;
		
		UIButton campaignMoreGamesButton = Utils.FindComponent<UIButton> (this.transform, "CampaignMoreGamesButton");
		// The campaign and store more-games buttons are always instantiated. When available they
		// are hooked straight to OnMoreGamesTapped with no network check; otherwise they are
		// deactivated.
		if (PlayHavenHelper.IsAvailable())
		{
			GUIUtils.HookButton (campaignMoreGamesButton, OnMoreGamesTapped);
			MapsScreen_HideableElement elementMoreMainWindow = campaignMoreGamesButton.transform.GetComponent<MapsScreen_HideableElement>();
			if(elementMoreMainWindow == null)
			{
				elementMoreMainWindow = campaignMoreGamesButton.gameObject.AddComponent<MapsScreen_HideableElement> ();
			}
			elementMoreMainWindow.HiddenPosition	= POSITION_MULTIPLIER * Vector3.up;
			elementMoreMainWindow.Speed				= SPEED_MULTIPLIER;
			elementMoreMainWindow.VisiblePosition	= campaignMoreGamesButton.transform.localPosition;
			elementMoreMainWindow.IsInstant			= true;
		}
		else
		{
			campaignMoreGamesButton.gameObject.SetActive(false);
		}
		
		////////////////////
		////////////////////
		// store
		
		_storeMoreGamesButtonPrefab = Utils.LoadAndInstantiateAssetByPath(StoreMoreGameButtonPrefabPath);
		_storeMoreGamesButtonPrefab.transform.parent 			= this.transform;
		_storeMoreGamesButtonPrefab.transform.localPosition 	= Vector3.zero;
		
		UIButton storeMoreGamesButton = Utils.FindComponent<UIButton> (this.transform, "StoreMoreGamesButton");		
		if (PlayHavenHelper.IsAvailable())
		{
			GUIUtils.HookButton (storeMoreGamesButton, OnMoreGamesTapped);
			MapsScreen_HideableElement elementMoreStoreWindow = storeMoreGamesButton.transform.GetComponent<MapsScreen_HideableElement>();
			if(elementMoreStoreWindow == null)
			{
				elementMoreStoreWindow =storeMoreGamesButton.gameObject.AddComponent<MapsScreen_HideableElement> ();
			}
			elementMoreStoreWindow.HiddenPosition	= POSITION_MULTIPLIER * Vector3.up;
			elementMoreStoreWindow.Speed			= SPEED_MULTIPLIER;
			elementMoreStoreWindow.VisiblePosition	= storeMoreGamesButton.transform.localPosition;
			elementMoreStoreWindow.IsInstant		= true;
		}
		else
		{
			storeMoreGamesButton.gameObject.SetActive(false);
		}
        
		////////////////////
		////////////////////
		// gifting
        
        if (Gifting.Supported)
		{
			_giftingPrefab = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Maps/GiftingButton.prefab");
			_giftingPrefab.transform.parent = this.transform;
			_giftingPrefab.transform.localPosition = Vector3.zero;
			UIButton giftingButton = Utils.FindComponent<UIButton>(this.transform, "GiftingButton");
			GUIUtils.HookButton(giftingButton, delegate(){Gifting.Launch();});
			MapsScreen_HideableElement elementGifting = giftingButton.transform.GetComponent<MapsScreen_HideableElement>();
			if(elementGifting == null)
			{
				elementGifting = giftingButton.gameObject.AddComponent<MapsScreen_HideableElement>();
			}
			elementGifting.HiddenPosition		= POSITION_MULTIPLIER * Vector3.up;
			elementGifting.Speed				= SPEED_MULTIPLIER;
			// In other builds only the stored visible position gets an 18-unit downward offset;
			// the transform itself is not moved here. For a button at local y 40, the visible y
			// becomes 22.
			if (AJavaTools.Properties.IsBuildGoogle() || AJavaTools.Properties.IsBuildAmazon())
            {
                elementGifting.VisiblePosition		= giftingButton.transform.localPosition;
            }
            else
            {
                elementGifting.VisiblePosition = giftingButton.transform.localPosition + new Vector3(0, -18, 0);
            }
			elementGifting.IsInstant			= true;
		}
		
		////////////////////
		////////////////////
		// Google Play Games
		
		isPGSsupported = PlayGameServices.IsPlayServicesSupportedOnDevice();
		
		if(PlayGameServices.IsPlayServicesSupportedOnDevice())
		{
			_gpOptionsPrefab = Utils.LoadAndInstantiateAssetByPath(GPOptionsPrefabPath);
			_gpOptionsPrefab.transform.parent 			= this.transform;
			_gpOptionsPrefab.transform.localPosition 	= Vector3.zero;
			
			gpOptions = Utils.FindComponent<UIButton> (this.transform, "GPController");
			GUIUtils.HookButton (gpOptions, OnControllerTapped);
			// Shifted 22 units up when SessionMFacade reports no support, before VisiblePosition
			// is captured, so the element returns the button to the shifted spot. For a button at
			// y 10 the stored visible y is 32.
			if (!SessionMFacade.Supported)
			{
				gpOptions.transform.localPosition += new Vector3(0.0f, 22.0f, 0.0f);
			}
			MapsScreen_HideableElement elementgp = gpOptions.transform.GetComponent<MapsScreen_HideableElement> ();
			if(elementgp == null)
			{
				elementgp = gpOptions.gameObject.AddComponent<MapsScreen_HideableElement> ();
			}
			elementgp.HiddenPosition		= POSITION_MULTIPLIER * Vector3.up;
			elementgp.Speed					= SPEED_MULTIPLIER;
			elementgp.VisiblePosition		= gpOptions.transform.localPosition;
			elementgp.IsInstant				= true;
			
			_gpButtonPrefab = Utils.LoadAndInstantiateAssetByPath(GPButtonPrefabPath);
			_gpButtonPrefab.transform.parent 			= this.transform;
			_gpButtonPrefab.transform.localPosition 	= Vector3.zero;
	
			gpButton = Utils.FindComponent<UIButton> (this.transform, "GPlusButton");
			// Sign-in also requires a reachable network; otherwise the same no-network popup is
			// shown.
			GUIUtils.HookButton (gpButton, delegate{
				if(Utils.IsNetworkReachable()){
					PlayGameServices.SignIn ();
				}else{
					PopupWindow popup = PopupManager.CreateOKPopupWindow(string.Empty, Strings.GetString("NO NETWORK CONNECTION"), null, false);
					popup.RemoveCurrency();
				}
			});
			if (!SessionMFacade.Supported)
			{
				gpButton.transform.localPosition += new Vector3(0.0f, 22.0f, 0.0f);
			}
			MapsScreen_HideableElement element1 = gpButton.transform.GetComponent<MapsScreen_HideableElement>();
			if(element1 == null)
			{
				element1 = gpButton.gameObject.AddComponent<MapsScreen_HideableElement> ();
			}
			element1.HiddenPosition			= POSITION_MULTIPLIER * Vector3.up;
			element1.Speed					= SPEED_MULTIPLIER;
			element1.VisiblePosition		= gpButton.transform.localPosition;
			element1.IsInstant				= true;
		}
		
		
		////////////////////
		////////////////////
		// Game Circle
	
		if(AJavaTools.Properties.IsBuildAmazon())
		{
			// The leaderboard button exists only in IsBuildAmazon builds and follows the same
			// 22-unit shift rule as the buttons above.
			_gamecircleButtonPrefab = Utils.LoadAndInstantiateAssetByPath(GameCircleButtonPrefabPath);
			_gamecircleButtonPrefab.transform.parent 			= this.transform;
			_gamecircleButtonPrefab.transform.localPosition 	= Vector3.zero;
			
			UIButton gamecircleButton = Utils.FindComponent<UIButton> (this.transform, "GameCircleButton");
			GUIUtils.HookButton (gamecircleButton,delegate{Amazon.ShowLeaderBoards ();});
			
			if (!SessionMFacade.Supported)
			{
				gamecircleButton.transform.localPosition += new Vector3(0.0f, 22.0f, 0.0f);
			}
			MapsScreen_HideableElement elementgc = gamecircleButton.transform.GetComponent<MapsScreen_HideableElement> ();
			if(elementgc == null)
			{
				elementgc = gamecircleButton.gameObject.AddComponent<MapsScreen_HideableElement> ();
			}
			elementgc.HiddenPosition	= POSITION_MULTIPLIER * Vector3.up;
			elementgc.Speed				= SPEED_MULTIPLIER;
			elementgc.VisiblePosition	= gamecircleButton.transform.localPosition;
			elementgc.IsInstant			= true;
		}
		
		////////////////////
		////////////////////
		// Star Indicator
		
		_starIndicatorPrefab = Utils.LoadAndInstantiateAssetByPath(StarIndicatorPrefabPath);
		_starIndicatorPrefab.transform.parent 		 = this.transform;
		_starIndicatorPrefab.transform.localPosition = Vector3.zero;
		
		Transform starCounter				 = Utils.FindTransform (this.transform, "StarCounter");
		MapsScreen_HideableElement elementSI = starCounter.transform.GetComponent<MapsScreen_HideableElement> ();
		if(elementSI == null)
		{
			elementSI = starCounter.gameObject.AddComponent<MapsScreen_HideableElement> ();
		}
		elementSI.HiddenPosition	 = POSITION_MULTIPLIER * Vector3.up;
		elementSI.Speed				 = SPEED_MULTIPLIER;
		// Unlike the other elements, the star counter's visible position is fixed at the local
		// origin rather than taken from its transform.
		elementSI.VisiblePosition	 = Vector3.zero;
		elementSI.IsInstant			 = true;
		
		//icon
		_buttonSpyPrefab = Utils.LoadAndInstantiateAssetByPath(ButtonSpyPrefabPath);
		_buttonSpyPrefab.transform.parent = this.transform;
		_buttonSpyPrefab.transform.localPosition = Vector3.zero;
		
		_buttonSpySighted = Utils.FindComponent<UIButton>(_buttonSpyPrefab.transform, "SpySightedButton");
		GUIUtils.HookButton(_buttonSpySighted, this.OnSpySighted);
		
		_buttonSpyIntell = Utils.FindComponent<UIButton>(_buttonSpyPrefab.transform, "IntellButton");
		GUIUtils.HookButton(_buttonSpyIntell, this.OnSpyIntell);
		
		// TimerText is looked up under the sighted button; Update null-checks it before each use.
		_timer = Utils.FindComponent<SpriteText>(_buttonSpySighted.transform, "TimerText");
		MapsScreen_HideableElement elementSpySighted = _buttonSpySighted.transform.GetComponent<MapsScreen_HideableElement> ();
		if(elementSpySighted == null)
		{
			elementSpySighted = _buttonSpySighted.gameObject.AddComponent<MapsScreen_HideableElement> ();
		}
		elementSpySighted.HiddenPosition	 = POSITION_MULTIPLIER * Vector3.up;
		elementSpySighted.Speed				 = SPEED_MULTIPLIER;
		// Each spy button's visible position is its own local position as placed in the prefab.
		elementSpySighted.VisiblePosition	 = elementSpySighted.transform.localPosition;
		elementSpySighted.IsInstant			 = true;
		
		MapsScreen_HideableElement elementSpyIntell = _buttonSpyIntell.transform.GetComponent<MapsScreen_HideableElement> ();
		if(elementSpyIntell == null)
		{
			elementSpyIntell = _buttonSpyIntell.gameObject.AddComponent<MapsScreen_HideableElement> ();
		}
		elementSpyIntell.HiddenPosition	 = POSITION_MULTIPLIER * Vector3.up;
		elementSpyIntell.Speed				 = SPEED_MULTIPLIER;
		elementSpyIntell.VisiblePosition	 = elementSpyIntell.transform.localPosition;
		elementSpyIntell.IsInstant			 = true;
		// Sets the initial spy button pair and _visibility before the first Update.
		SetSpyButtonState();
		
		////////////////////
		////////////////////
		// Tutorial
		
		if(TutorialHelper.IsForcingPurchase || TutorialHelper.IsFirstMap || TutorialHelper.IsFinishUpgradeTutorial == false)
		{
			_tutorialMapViewPrefab = Utils.LoadAndInstantiateAssetByPath(TutorialMapViewPrefabPath);
			_tutorialMapViewPrefab.transform.parent 			= this.transform;
			_tutorialMapViewPrefab.transform.localPosition 	= Vector3.zero;
		}
		
		// includeInactive is true, so placements under buttons deactivated above also get the UI
		// camera.
		var _components = this.GetComponentsInChildren<EZScreenPlacement>(true);
		foreach(var _comp in _components)
		{
            _comp.renderCamera = Singleton.UI.UICamera;
		}
	}
	
	/// <summary>
	/// Runs after every prefab from Awake exists. GetComponentsInChildren skips inactive objects,
	/// so buttons deactivated in Awake get nothing. A button with no collider gets one plus a
	/// kinematic rigidbody if it has none. An enabled collider only gets the rigidbody if missing,
	/// and a disabled collider is left alone.
	/// </summary>
	private void Start()
	{
		foreach(var button in this.transform.GetComponentsInChildren<UIButton>())
		{
			BoxCollider collider = button.transform.GetComponent<BoxCollider>();

			if (collider == null)
			{
				button.gameObject.AddComponent<BoxCollider>();
				if (button.GetComponent<Rigidbody>() == null){
					button.gameObject.AddComponent<Rigidbody>().isKinematic = true;
				}
			}
			else if (collider.enabled)
			{
				if (button.GetComponent<Rigidbody>() == null){
					button.gameObject.AddComponent<Rigidbody>().isKinematic = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Acts at most once per component and only while the main menu object exists. It switches the
	/// label to MAIN MENU and adds the half-scale new badge unless the player has already opened
	/// the main menu.
	/// </summary>
	private void OnUnlockBureauGroup()
	{
		if (this._buttonMainMenuPrefab != null && !this._unlockBureauGroup)
		{
			LocalizationComponent[] locs = this._buttonMainMenuPrefab.GetComponentsInChildren<LocalizationComponent>();
			foreach(LocalizationComponent current in locs)
			{
				current.SetString("MAIN MENU");
			}
			if(!StorageHelper.ReadBool("Player.OpenMainMenu", false))
			{
				GameObject go = Utils.LoadAndInstantiateAssetByPath(NewBadgeNormalPrefabPath);
				go.transform.parent = Utils.FindTransform(this._buttonMainMenuPrefab.transform, "BadgeOffset");
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one * 0.5f;
			}
			this._unlockBureauGroup = true;
		}
	}
	
    public void OnBackTapped()
	{
		// A pending add-button statistic is reported with its window name and then cleared, so one
		// press is reported at most once.
		if(GameStatistic.GetValueBool("add_button_pressed"))
		{
			GameAnalyticsKontagent.AddCurrency(GameStatistic.GetValueString("add_button_pressed_on_window"), false);
			GameStatistic.SetValue("add_button_pressed", false);
		}
		
		Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);
		
		// GoToView runs as a coroutine on this component, so it stops if this object is destroyed
		// or deactivated.
		StartCoroutine(_flow.GoToView(MapFlowScript.TypeView.Back, Singleton.PlayerData.CurrentCampaign));
	}
	
	public void OnStoreTapped()
	{
		Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);
		
		StartCoroutine(_flow.GoToView(MapFlowScript.TypeView.Store, true));
		
		// The tutorial step is reported only when the store is entered on the second map.
		if(TutorialHelper.IsSecondMap)
		{
			GameAnalytics.TutorialStepT("Enter_the_store_NN");
			GameAnalyticsKontagent.ToutorialStepCompleted("Enter_the_store_NN");
		}
	}

	public void OnMainMenuTapped()
	{
		Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);
		
		if(Singleton.ShopData.IsBureauGroupUnlocked())
		{
			StartCoroutine(_flow.GoToView(MapFlowScript.TypeView.MainMenu, null));
			// On the first visit the flag is stored and the badge removed. The badge is found
			// through its handler, and Awake and OnUnlockBureauGroup together add at most one,
			// guarded by _unlockBureauGroup.
			if(!StorageHelper.ReadBool("Player.OpenMainMenu", false))
			{
				StorageManagerCached.WriteCached("Player.OpenMainMenu", true);
				if(_buttonMainMenuPrefab != null)
				{
					NewBadgeButtonHandler h = _buttonMainMenuPrefab.GetComponentInChildren<NewBadgeButtonHandler>();
					if(h != null)
					{
						Destroy(h.gameObject);
					}
				}
			}
		}
		else
		{
			// With the bureau group locked, the same button acts as settings and opens the pause
			// popup instead.
			PopupManager.CreatePauseMenuPopup();
		}
	}

	public void OnControllerTapped()
	{
		PopupManager.CreateGPlusOptions();
	}
	
	public void OnMoreGamesTapped()
	{
		PlayHavenHelper.MoreGames();
	}
	
	public void OnSpySighted()
	{
		PopupManager.CreateSpySightingWindow();
	}
	public void OnSpyIntell()
	{
		PopupManager.CreateBureauInfoWindow();
	}
	
	/// <summary>
	/// Shows exactly one of the pair: the options button when signed in, the sign-in button
	/// otherwise. It needs gpOptions and gpButton, which exist only when the device check in Awake
	/// passed.
	/// </summary>
	public void SetGPlusButtonState()
	{
		if(PlayGameServices.IsSignedIn)
		{
			gpOptions.gameObject.SetActive(true);
			gpButton.gameObject.SetActive(false);
		}
		else
		{
			gpButton.gameObject.SetActive(true);
			gpOptions.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// With the bureau locked, both buttons are hidden and _visibility is left alone. Unlocked with
	/// at least one mission id and positive time left, the sighted button shows and _visibility is
	/// set. Any other unlocked case shows the intel button and clears _visibility. TotalHours &gt;
	/// 0 holds for any positive span, so 30 seconds left still counts.
	/// </summary>
	private void SetSpyButtonState()
	{
		if(Singleton.ShopData.IsBureauGroupUnlocked())
		{
			if(SpyMissionHelper.SpyInfo != null && SpyMissionHelper.SpyInfo.ListAllMissionsKontagentIds.Count > 0)		
			{				
				if (SpyMissionHelper.GetTimeLeft().TotalHours > 0)
				{
					_buttonSpySighted.gameObject.SetActive(true);
					_buttonSpyIntell.gameObject.SetActive(false);
					_visibility = true;
				}
				else
				{
					_buttonSpySighted.gameObject.SetActive(false);
					_buttonSpyIntell.gameObject.SetActive(true);
					_visibility = false;
				}
			}
			else
			{
				_buttonSpySighted.gameObject.SetActive(false);
				_buttonSpyIntell.gameObject.SetActive(true);
				_visibility = false;
			}
		}
		else
		{
			_buttonSpySighted.gameObject.SetActive(false);
			_buttonSpyIntell.gameObject.SetActive(false);
		}
	}
	
	private void Update()
	{
		if(isPGSsupported)
			SetGPlusButtonState();
		
		// Polls at most once per CHECK_TIME seconds and only when the first view is the map. The
		// buttons are reset only when the poll result differs from _visibility.
		if (Time.time - _lastTimeCheckSpy > CHECK_TIME && MapFlowScript.FirstView == MapFlowScript.TypeView.Map)
		{
			_lastTimeCheckSpy = Time.time;
			bool newVisibility = SpyMissionHelper.NewSpyMission();
			if (newVisibility != _visibility)
			{
				_visibility = newVisibility;
				SetSpyButtonState();
			}
		}
		
		if (_visibility)
		{
			System.TimeSpan t = SpyMissionHelper.GetTimeLeft();
			if (_timer != null)
			{
				// The timer object follows SpyMissionHelper.NeedShowTimer and is toggled only when
				// its state differs.
				if(SpyMissionHelper.NeedShowTimer != _timer.gameObject.activeInHierarchy)
				{
					_timer.gameObject.SetActive(SpyMissionHelper.NeedShowTimer);
				}
				if (t.TotalSeconds >= 0)
				{
					if(_timer.gameObject.activeInHierarchy)
					{
						// The first field holds total hours, so 1 day 2 h 3 min 4 s shows
						// 26:03:04.
						int days = 24*t.Days + t.Hours;
						_timer.Text = string.Format("{0:00}:{1:00}:{2:00}", days,	t.Minutes,	t.Seconds);
					}
				}
				else
				{
					// Once the time left goes negative, the countdown stops and SetSpyButtonState
					// picks the buttons again.
					_visibility = false;
					SetSpyButtonState();
				}
			}
		}
	}
	
	/// <summary>
	/// Makes the elapsed time exceed CHECK_TIME again, so the next Update with Time.time above zero
	/// polls right away.
	/// </summary>
	public void ClearLastCheckSpyTime()
	{
		_lastTimeCheckSpy = -CHECK_TIME;
	}
}
