/*
 * Runs a mission briefing popup. It fills the popup with a level's three star objectives, picks
 * one weapon to feature (top secret, free trial or recommended), and wires the start and close
 * buttons plus gamepad mappings. Awake creates the popup, Start hooks the close button and caches
 * scene objects, and Init() finds the child widgets. Init(levelDescription) must come after
 * Init(), since it uses _startButton, _rewardTitle and _stars. EnableView moves the shared shadow
 * between the map root and this view, and starting a mission either loads the level or opens the
 * store. MappingActiveElements hands the collected controller elements to whoever polls them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.Localization;
using System.Runtime;
public class BriefView : MonoBehaviour
{

	/// <summary>
	/// Set only by Init(levelDescription). EnableView(true) reads its levelName, so enabling before
	/// that Init throws.
	/// </summary>
	private LevelBuilderUtility.LevelDescription _levelDescription;
	private LevelBuilderUtility.LevelInfo _levelInfo;
	
	private SpriteText _rewardTitle;
	private Transform _stars;
	
	private InventoryStoreFrontItemPlate _plate;
	private UIButton _passButton;
	private UIButton _startButton;
	
	private InventoryShopItem _inventoryShopItem;
	/// <summary>
	/// Set by OnBoughtItem when the featured item is purchased and reported to analytics when the
	/// mission starts. Only Init() resets it to false.
	/// </summary>
	private bool _itemBought;
	
	private MapsScreen_HideableElement _elementHE;
	
	private PopupWindow _mainPopup;
	private Transform _shadow;
	
	private Transform _parent;
	private Transform _topSecretInfo;
	MapFlowScript _flow;
	
	/// <summary>
	/// The close button element is added once in Start. Init(levelDescription) removes every
	/// element except "CloseButton" before adding the start button and plate elements again, so
	/// repeated briefings do not pile up elements.
	/// </summary>
	private List<BaseControlledElement> _controlledElements = new List<BaseControlledElement>();
	/// <summary>
	/// Both A and Pause press ButtonStart. X is mapped to both BuyButton and EquipButton, so it
	/// acts on whichever of the two the plate exposes.
	/// </summary>
	private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>
		{
			new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "ButtonStart", "ButtonStart"),
			new ControllerManager.MappingInfo(ControlledActions.ActionType.Pause, ControlledActions.ActionState.Down, "ButtonStart", "ButtonStart"),
			new ControllerManager.MappingInfo(ControlledActions.ActionType.B, ControlledActions.ActionState.Down, "CloseButton", "CloseButton"),
			new ControllerManager.MappingInfo(ControlledActions.ActionType.Y, ControlledActions.ActionState.Down, "UpgradeButton", "UpgradeButton"),
			new ControllerManager.MappingInfo(ControlledActions.ActionType.RightShoulder, ControlledActions.ActionState.Down, "StatsButton", "StatsButton"),
			new ControllerManager.MappingInfo(ControlledActions.ActionType.X, ControlledActions.ActionState.Down, "BuyButton", "BuyButton"),
			new ControllerManager.MappingInfo(ControlledActions.ActionType.X, ControlledActions.ActionState.Down, "EquipButton", "EquipButton"),
		};
	
	// Unity methods
	
	private void Awake()
	{
		// Created in Awake so the popup already exists when Start and Init() use it.
		_mainPopup = PopupManager.CreatePopupWindow("Title", gameObject, false);
	}
	
	private void Start()
	{
		_mainPopup.RemoveCurrency();
		
		UIButton closeButtonUIButton = Utils.FindComponent<UIButton>(_mainPopup.gameObject, "CloseButton");
		GUIUtils.UnHookButton(closeButtonUIButton);
		// Only a non-null result is kept, so a close button with no matching mapping is simply not
		// controllable by pad.
		BaseControlledElement closeButtonControlledElement = ControllerManager.GetControlledElementFromObject(closeButtonUIButton.name, closeButtonUIButton, _mappingInfo);
		if (closeButtonControlledElement != null) {
			_controlledElements.Add(closeButtonControlledElement);
		}
		// The delegate reads _flow when it is clicked, not when it is hooked, so the assignment a
		// few lines below is already in place by the first click.
		GUIUtils.HookButton(closeButtonUIButton, delegate {
			Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
			StartCoroutine(_flow.GoToView(MapFlowScript.TypeView.Back,Singleton.PlayerData.CurrentCampaign));

		});
		_flow = MapFlowScript.MapFlow;
		_shadow = Utils.FindTransform(_mainPopup.transform, "Shadow");
		_elementHE = gameObject.GetComponent<MapsScreen_HideableElement>();
		// GameObject.Find returns null when no "FlowMap" object is active, and reading .transform
		// then throws, so that object must exist before Start.
		_parent = GameObject.Find("FlowMap").transform;
		_topSecretInfo = Utils.FindTransform(transform, "TopSecretInfo");
	}
	#region Public methods

	public void Init()
	{
		// FindChild returns null for a missing child and the chained call then throws, so
		// ButtonPass and ButtonStart must both exist.
		_passButton = transform.FindChild("ButtonPass").GetComponentInChildren<UIButton>();
		_startButton = transform.FindChild("ButtonStart").GetComponentInChildren<UIButton>();
		
		_rewardTitle = Utils.FindTransform(transform, "TitleReward").GetComponent<SpriteText>();
		_stars = Utils.FindTransform(transform, "Stars");
		
		// Reparenting puts the popup under this view, so the popup moves with it.
		_mainPopup.transform.parent = transform;
		
		_itemBought = false;
	}
	
	public void EnableView(bool enable, bool fast)
	{
		if (enable)
		{
			// Both analytics calls fire on every enable that matches these conditions.
			if (TutorialHelper.IsFirstMap && _levelDescription.levelName.Equals("mission102")) {
				GameAnalytics.TutorialStepT("Choose_the_mission");
				GameAnalyticsKontagent.ToutorialStepCompleted("Choose_the_mission");
			}
			else if (TutorialHelper.IsSecondMap) {
				GameAnalytics.TutorialStepT("Choose_Next_Mission_NN",_levelDescription.levelName);
				GameAnalyticsKontagent.ToutorialStepCompleted("Choose_Next_Mission_NN");
			}
			// On enable the shadow goes under the FlowMap root. Setting position and then
			// localPosition to x,y = 0 (keeping z) leaves it centred in its new parent's space.
			_shadow.parent = _parent;
			_shadow.position = new Vector3(0f, 0f, _shadow.position.z);
			_shadow.localPosition = new Vector3(0f, 0f, _shadow.localPosition.z);

			// With fast, the view jumps straight to HiddenPosition before _elementHE.Hide() runs.
			if (fast)
			{
				transform.localPosition = _elementHE.HiddenPosition;
			}
			
			_elementHE.Hide();
		}
		else
		{
			// On disable the buttons are unhooked, so presses do nothing while the view is away.
			// The shadow returns under this view and the view snaps to VisiblePosition before
			// Show().
			if (_passButton != null)
			{
				GUIUtils.UnHookButton(_passButton);
			}
			
			GUIUtils.UnHookButton(_startButton);
			
			if (_levelInfo != null && _levelInfo.ExploisionMission)
			{
				GUIUtils.UnHookButton(_startButton);
			}
			_shadow.parent = this.transform;
			_shadow.position = new Vector3(0f, 0f, _shadow.position.z);
			_shadow.localPosition = new Vector3(0f, 0f, _shadow.localPosition.z);
			transform.localPosition = _elementHE.VisiblePosition;
			
			_elementHE.Show();
		}
	}
	#endregion
	
	#region Start missions

	void PassButtonPressed()
	{
		// The three false flags are passed straight to AddLevelToList. The campaign is then
		// redrawn and scrolled to the first level not yet passed.
		Singleton.LevelProgression.AddLevelToList(_levelDescription.levelName, false, false, false);

		CampaignView campaignView = FindObjectOfType(typeof(CampaignView)) as CampaignView;
		
		// FindObjectOfType may return null, and this call has no check for it.
		campaignView.ShowCampaign(Singleton.PlayerData.CurrentCampaign);
		campaignView.ScrollToFirstNotPassedLevel();
		MapView mapView = FindObjectOfType(typeof(MapView)) as MapView;
		if (mapView != null) {
			mapView.UpdatePopupVisibility();
		}
	}
	
	private void StartMission()
	{
		// While a purchase is forced, the mission does not load and the flow goes to the store
		// view.
		if (!TutorialHelper.IsForcingPurchase)
		{
			CampaignView campaignView = FindObjectOfType(typeof(CampaignView)) as CampaignView;
			if (campaignView != null)
			{
				// The campaign view and the store front container are cleared, where present,
				// before the loading screen starts.
				campaignView.ClearAndDestroy();
			}

			CK2StoreFrontItemContainer storeFrontItemContainer = FindObjectOfType(typeof(CK2StoreFrontItemContainer)) as CK2StoreFrontItemContainer;
			if (storeFrontItemContainer != null)
			{
				storeFrontItemContainer.ClearAndDestroy();
			}
			
			Singleton.GameEventsManager.ClearEventForNormalGameplay();
			Loading.LoadMission(_levelDescription, "LoadingScreenBrief", true, HintMessageType.Factoid);
			// Analytics are sent only when an item was featured, together with whether it was
			// bought during this briefing.
			if (_inventoryShopItem != null)
			{
				GameAnalytics.WeaponRecommended(_inventoryShopItem.NameId, _itemBought, _inventoryShopItem.price);
				GameAnalyticsKontagent.WeaponRecommended(_inventoryShopItem.NameId, _inventoryShopItem.price, _itemBought);
			}
		}
		else
		{
			StartCoroutine(_flow.GoToView(MapFlowScript.TypeView.Store, false));
		}
	}
	
	void StartButtonPressed()
	{
		Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
		StartMission();
	}

	
	private void OnBoughtItem(InventoryShopItem item)
	{
		_itemBought = true;
	}
	#endregion
	
	public void Init(LevelBuilderUtility.LevelDescription levelDescription)
	{
		// Runs first so a reused view starts with only the close element.
		_controlledElements.RemoveAll( elm => elm.Index != "CloseButton" );
		_levelDescription = levelDescription;
		_levelInfo = _levelDescription.levelInfo;
		
		// Unhooking before hooking keeps repeated Init calls from attaching StartButtonPressed
		// twice.
		GUIUtils.UnHookButton(_startButton);
		GUIUtils.HookButton(_startButton, StartButtonPressed);
		BaseControlledElement startButtonControlledElement = ControllerManager.GetControlledElementFromObject(_startButton.name, _startButton, _mappingInfo);
		if (startButtonControlledElement != null) {
			_controlledElements.Add(startButtonControlledElement);
		}
		
		if (_passButton != null)
		{
			Destroy(_passButton.gameObject);
			_passButton = null;
		}
		
		// Null for a level never played. Then all three boxes show DISABLED and the free trial
		// branch below becomes possible.
		LevelProgressionInformation levelProgression = Singleton.LevelProgression.RetrieveLevelProgression(_levelDescription.levelName);
		
		_rewardTitle.Text = Strings.GetString("OBJECTIVES:");
		
		// Children 0, 1 and 2 of _stars match FstStar, SndStar and TrdStar. Each box shows ACTIVE
		// only if that star is earned.
		for (int i = 0; i < 3; ++i)
		{
			UIButton colorBox = _stars.GetChild(i).GetComponent<UIButton>();	
			
			if (colorBox != null)
			{
				if (levelProgression != null)
				{
					if (( i == 0 && levelProgression.FstStar) || 
					    ( i == 1 && levelProgression.SndStar)||
						( i == 2 && levelProgression.TrdStar))
					{
						colorBox.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
					}
					else
					{
						colorBox.SetControlState(UIButton.CONTROL_STATE.DISABLED);
					}
				}
				else
				{
					colorBox.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				}
			}
			
			// The TextScale is fetched before the text changes, and Scale() runs after the text is
			// set so it fits the new string.
			TextScale _textScale = null;
			if (colorBox != null) {
				_textScale = colorBox.GetComponentInChildren<TextScale>();
			}
			switch (i)
			{
				case 0:
					Utils.InitSpriteText(colorBox.transform, "info", Strings.GetString("VICTORY"));
					break;
				case 1:
					string function = String.Empty;
					// The text depends on the second star type. A type not listed here leaves
					// function as String.Empty.
					switch (_levelInfo.SndStar)
					{
						case SecondStar.Fake:
							function = Strings.GetString(_levelInfo.ValueForSndStar);
							break;
						case SecondStar.Headshot:
							function = Strings.GetStringFormat("HEADSHOTS",_levelInfo.ValueForSndStar);
							break;
						case SecondStar.Health:
							function = Strings.GetStringFormat("HEALTH",_levelInfo.ValueForSndStar);
							break;
						case SecondStar.Multikill:
							function = Strings.GetString("DO MULTIKILL");
							break;
						case SecondStar.Rifle:
							function = Strings.GetString("RIFLE ONLY");
							break;
						case SecondStar.Machinegun:
							function = Strings.GetString("MACHINEGUN ONLY");
							break;
						case SecondStar.Mine:
							function = Strings.GetString("AVOID ALL MINES");
							break;
						case SecondStar.Grenade:
							function = Strings.GetStringFormat("X BY GRENADES", _levelInfo.ValueForSndStar);
							break;
						case SecondStar.Bazooka:
							function = Strings.GetStringFormat("X BY BAZOOKA", _levelInfo.ValueForSndStar);
							break;
					}
					Utils.InitSpriteText(colorBox.transform, "info", function);
					break;
				case 2:
					// Example: a MaxTimeForThirdStar of 125.7 gives seconds (int)5.7 = 5 and
					// minutes (int)2.095 = 2, shown as "02:05". Values below 10 get a leading
					// zero.
					int seconds = (int)(_levelInfo.MaxTimeForThirdStar % 60);
					int minutes = (int)(_levelInfo.MaxTimeForThirdStar / 60);

					string functionForThirdStar = string.Format("{0} {1}:{2}",Strings.GetString("TARGET TIME"), minutes > 9 ? "" + minutes : "0" + minutes, seconds > 9 ? "" + seconds : "0" + seconds);
					Utils.InitSpriteText(colorBox.transform, "info", functionForThirdStar);
					break;

			}
			if (_textScale != null) {
				_textScale.Scale();
			}
		}
		
		bool isTrial = false;
		bool isTopSecret = false;
		_inventoryShopItem = null;
		// The top secret weapon is considered for an unplayed level, or when the stored flag for
		// this level name is false (it reads as true if unset).
		if (levelProgression == null || !StorageHelper.ReadBool(string.Format("IsPlayingTopSecretMission." + _levelDescription.levelName), true))
		{
			if (_levelInfo.IdTopSecretWeapon != null)
			{
				_inventoryShopItem = Singleton.ShopData.shopConfig.items.Find(item => item.id == _levelInfo.IdTopSecretWeapon) as InventoryShopItem;
				WeaponShopItem weaponShopItem = _inventoryShopItem as WeaponShopItem;
				// The assignment inside the condition sets isTopSecret only when the item is a
				// WeaponShopItem not yet purchased. Otherwise the trial id on the shared LevelInfo
				// object is cleared, so the change outlasts this call, and the item drops so the
				// recommended fallback applies.
				if (isTopSecret = null != weaponShopItem && ! weaponShopItem.IsPurchaised())
				{
					SpriteText recommendedText = transform.Find("Recommended/Title").GetComponent<SpriteText>();
					recommendedText.Text = string.Empty;
				}
				else 
				{
					_levelInfo.IdTrialWeapon = null;
					_inventoryShopItem = null;
				}
			}
		}
		// A free trial is offered only on a never-played level, and never together with a top
		// secret weapon.
		if (levelProgression == null && _levelInfo.IdTrialWeapon != null && !isTopSecret)
		{
			SpriteText recommendedText = transform.Find("Recommended/Title").GetComponent<SpriteText>();
			recommendedText.Text = Strings.GetString("FREE TRIAL");
			recommendedText.Color = Const.TRIAL_WEAPON_BRIEF_TITLE_COLOR; 
			_inventoryShopItem = Singleton.ShopData.shopConfig.FindItemById(_levelInfo.IdTrialWeapon) as InventoryShopItem;
			isTrial = _inventoryShopItem != null;
		}
		// The recommended weapon is the fallback whenever neither top secret nor trial produced an
		// item.
		if (_inventoryShopItem == null)
		{
			SpriteText recommendedText = transform.Find("Recommended/Title").GetComponent<SpriteText>();
			recommendedText.Text = Strings.GetString("RECOMMENDED");
			recommendedText.Color = Const.RECOMMENDED_WEAPON_BRIEF_TITLE_COLOR;
			_inventoryShopItem = Singleton.ShopData.shopConfig.items.Find(item => item.id == _levelInfo.IdRecommended) as InventoryShopItem;
		}
		// With no item at all, the method returns here. The previous plate, the panel visibility
		// and the popup title are left as they were.
		if (_inventoryShopItem == null)
		{
			return;
		}
		if (_plate != null)
		{
			Destroy(_plate.gameObject);
		}
		// Any earlier plate is destroyed just above, so only one plate sits under "Item".
		_plate = Utils.LoadAndInstantiateAssetByPath(_inventoryShopItem.prefab).GetComponent<InventoryStoreFrontItemPlate>();
		_plate.transform.parent = Utils.FindTransform(transform, "Item");
		_plate.transform.localPosition = Vector3.zero;
		
		// OnDestroy removes this delegate only from the item held in _inventoryShopItem at that
		// time.
		_inventoryShopItem.AddOnPurchaseDelegate(OnBoughtItem);
		
		if (isTrial || isTopSecret)
		{
			PlayerWeaponData pwd = null;
			WeaponShopItem wsi = _inventoryShopItem as WeaponShopItem;
			if (wsi != null)
			{
				pwd = wsi.Weapon;
			}
			else
			{
				QuadzookaShopItem quad = _inventoryShopItem as QuadzookaShopItem;
				if (quad != null)
				{
					pwd = Singleton.PlayerData.QuadzookaWeapon;
				}
			}
			// PretendEquipped is true only for the plate's Init and is reset right after, so the
			// plate draws the weapon as equipped without the player data changing.
			if (pwd != null)
			{
				pwd.PretendEquipped = true;					
			}
			_plate.Init(_inventoryShopItem, false, false);
			if (pwd != null)
			{
				pwd.PretendEquipped = false;					
			}
			// Top secret plates also lose the first child of EquippedOffset. Trial and top secret
			// plates both lose their upgrade button.
			if (isTopSecret)
			{
				Transform equippedOffset = Utils.FindTransform(_plate.transform, "EquippedOffset");
				if (equippedOffset != null && equippedOffset.GetChildCount() > 0)
				{
					Destroy(equippedOffset.GetChild(0).gameObject);
				}
			}
			Transform upgradeButtonOffset = Utils.FindTransform(_plate.transform, "UpgradeButtonOffset");
			if (upgradeButtonOffset != null && upgradeButtonOffset.GetChildCount() > 0)
			{
				Destroy(upgradeButtonOffset.GetChild(0).gameObject);
			}
		}
		else 
		{
			// For an ordinary recommended item, plate elements join the controller list only when
			// IsLevelFit is true.
			_plate.Init(_inventoryShopItem, false, false, true);
			if (_inventoryShopItem.IsLevelFit)
			{
				List<StringControlledElement> plateControlledElements = _plate.GetActiveElements();
				if (plateControlledElements != null && plateControlledElements.Count > 0)
				{
					List<BaseControlledElement> parsedElements = ControllerManager.ParseListToControlledElements(plateControlledElements, _mappingInfo);
					if (parsedElements != null && parsedElements.Count > 0)
					{
						_controlledElements.AddRange(parsedElements);
					}
				}
			}
		}
		// The top secret panel takes the place of the star container, which is the parent of
		// _stars.
		if (isTopSecret)
		{
			_topSecretInfo.gameObject.SetActive(true);
			foreach (TextScale textScale in _topSecretInfo.GetComponentsInChildren<TextScale>())
			{
				textScale.Scale();
			}
			_stars.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			_topSecretInfo.gameObject.SetActive(false);
			_stars.transform.parent.gameObject.SetActive(true);
		}
		
		string title = Strings.GetString("EXPERIMENTAL_FIELD_TEST");
		// The experimental title is used only for top secret, and only when the lookup returns
		// neither the key itself nor an empty string. Otherwise the title is the level's title
		// name plus its TitleDateTime.
		if (!isTopSecret || title == "EXPERIMENTAL_FIELD_TEST" || title == string.Empty)
		{
			title = Strings.GetString(_levelInfo.TitleName) + " " + _levelInfo.TitleDateTime;
		}
		_mainPopup.SetTitle(title);
	}
	
	/// <summary>
	/// Destroys the objects this view created or cached, closes the popup and unregisters the
	/// purchase delegate.
	/// </summary>
	private void OnDestroy()
	{
		if (_levelDescription != null)
		{
			_levelDescription = null;
		}
		
		if (_levelInfo != null)
		{
			_levelInfo = null;
		}
		
		if (_rewardTitle != null)
		{
			Destroy(_rewardTitle.gameObject);
			_rewardTitle = null;
		}
		
		if (_stars != null)
		{
			Destroy(_stars.gameObject);
			_stars = null;
		}
		
		if (_passButton != null)
		{
			Destroy(_passButton.gameObject);
			_passButton = null;
		}
		
		if (_startButton != null)
		{
			Destroy(_startButton.gameObject);
			_startButton = null;
		}
		
		if (_shadow != null)
		{
			Destroy(_shadow.gameObject);
			_shadow = null;
		}
		
		if (_mainPopup != null)
		{
			_mainPopup.Close();
			Destroy(_mainPopup.gameObject);
			_mainPopup = null;
		}
		if (_inventoryShopItem != null) {
			_inventoryShopItem.RemoveOnPurchaseDelegate(OnBoughtItem);
		}
		if (_plate != null) {
			Destroy(_plate.gameObject);
			_plate = null;
		}
		if (_elementHE != null){
			Destroy(_elementHE.gameObject);	
			_elementHE = null;
		}
		if (_flow != null) {
			_flow=null;
		}
	}
	
	/// <summary>
	/// Removes elements whose IsAlive is false, then returns the same list instance, so callers see
	/// later changes to it.
	/// </summary>
	public List<BaseControlledElement> MappingActiveElements
	{
		get
		{
			if (_controlledElements != null)
			{
				_controlledElements.RemoveAll(elm => !elm.IsAlive);
			}
			return _controlledElements;
		}
	}
}
