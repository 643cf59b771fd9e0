/*
 * Drives the in-game HUD from one scene instance that holds a list of HUD elements and decides
 * which are hidden, disabled or active. Subscribed gameplay messages and the public static methods
 * change private flags and call MakeDirty. Each frame, Update polls player, weapon and target data
 * and marks the HUD dirty on any change. When dirty it runs SetState over every element and clears
 * the flag; when only the crosshair geometry changed, it refreshes just the crosshair. SetState's
 * decisions pass through SetVisibilityByTutorial, directly or via SetStateButton, so tutorial data
 * can override them. Enemy health bars are pooled per non-ally human or airplane enemy and are
 * shown or hidden directly rather than through SetState.
 */
using System.Text;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// Only the most recently awakened instance is reachable through Instance. Every public static
/// method below returns early, or returns false, while no instance exists.
/// </summary>
public class HUD_Controller : MonoBehaviour
{
	/// <summary>
	/// Elements assigned in the Inspector. Awake takes typed references from it, OnWeaponInstalled
	/// removes old scope and crosshair entries and appends new ones, and SetState walks it on every
	/// dirty frame.
	/// </summary>
	[SerializeField]
	private List<HUD_Element> _hudElements;
	/// <summary>
	/// Set only when OnWeaponInstalled instantiates a crosshair model. Update uses it for the cheap
	/// redraw path taken when only the crosshair geometry changed.
	/// </summary>
	private HUD_Element _crosshair;
	private HUD_ReloadButton _reloadButton;
	private HUD_PlayerHealthBar _playerHealthBar;
	/// <summary>
	/// Divisor for the tank health bar. Both the target's current health and its max health times
	/// HealthMultiply are divided by it before SetHealth. With 1000, a tank at 1500 health, max
	/// 2000 and multiplier 1.5 gives 1.5 of 3.0.
	/// </summary>
	public float GrenadeHealth = 1000;
	private HUD_TankHealthBar _tankHealthBar;
	
	/// <summary>
	/// Player-state flags set by the message handlers and static setters. Each change calls
	/// MakeDirty, and SetState reads the flags to hide or disable controls; for example _moving
	/// hides most shooting controls while the player travels between vantage points.
	/// </summary>
	private bool _pause = false;
	private bool _moving = false;
	private bool _grenading = false;
	private bool _stationary = false;
	private bool _reloading = false;
	private bool _reloadResult;
	private bool _switchPose = false;
	private bool _switchWeapon = false;
	private bool _placedStationaryGun = false;
	private bool _hasScope = false;
	private bool _scope = false;
	private bool _directorCut = false;
	private bool _visibleTutorialArrow = false;
	private bool _visibleDodgeButton = false;
    private bool _debugHideElements = false;

	/// <summary>
	/// Three-step cover state. START_ENTER_COVER and IN_COVER both hide the normal crosshair and
	/// allow the grenade crosshair, while NOT_COVER does the reverse.
	/// </summary>
	private ECoverState _cover = ECoverState.NOT_COVER;
	
	/// <summary>
	/// Starts true, so the first Update that passes its guards sets the state of every element. It
	/// is cleared after each full pass.
	/// </summary>
	private bool _dirty = true;
	/// <summary>
	/// Powerup stock counts shown on the buttons. While a powerup runs, its Enable flag is false:
	/// Update ticks the matching timer, and SetState disables the button and switches it to its
	/// second text.
	/// </summary>
	private int _extraDamageCount;
	private int _airStrikeCount;
	private bool _extraDamageEnable = true;
	 private HUD_Timer _timerExtraDamage = new HUD_Timer(true);
	private bool _airStrikeEnable = true;
	 private HUD_Timer _timerAirStrike = new HUD_Timer(true);
	 
	/// <summary>
	/// Cached copies of gameplay values. Update compares each one with the live value and only
	/// marks dirty, or pushes the value to a bar, when they differ, so most frames skip the full
	/// SetState pass.
	/// </summary>
	private bool _isTankHealthBar = false;
	private bool _haveTargetEnemy = false;
	private float _enemyHealthPercentage;
	private float _totalHealthValue;
	private float _reloadTime;
	private int _medkitCount;
	private int _grenadeCount;
	private int _bazookaCount;
	private float _ammoTotalCount;
	private float _ammoCount;
	private float _playerHealthPercentage;
	private float _playerArmorPercentage;
	private bool _grenadeWarning = false;
	private bool _tankShotWarning = false;
	private bool _showWeaponSelector = false;
	private bool _playerAlive = false;
	private int _waveIndex;
	private bool _timing = false;
	private string _subtitlesText;
	private HUD_Message _message;
	private HUD_TutorialHint _tutorialHint;
	/// <summary>
	/// Selects which branch of SetState runs; OnFlowChanged replaces it.
	/// </summary>
	FlowTypes _currentFlow = new FlowTypes();
	/// <summary>
	/// Half-extent of the crosshair rectangle in UI units, converted in Update from the weapon's
	/// width in pixels.
	/// </summary>
	private float _shootingRectGUIWidth;
	/// <summary>
	/// Parent for the instantiated scope, crosshair and enemy health bars. Awake finds it as the
	/// Center child of HUD_Common.
	/// </summary>
	private Transform _screenCenterTransform;
	/// <summary>
	/// Full vertical height of the orthographic UI camera in world units, that is orthographicSize
	/// times two. It is used to convert screen pixels to UI units.
	/// </summary>
	private float _uiCameraDoubleSize;
	/// <summary>
	/// Whether the occupied vantage point has a neighbour on each side. In the shooting flow, the
	/// move button for a missing side is hidden.
	/// </summary>
	private bool _haveLeftVP;
	private bool _haveRightVP;
	/// <summary>
	/// Static element caches. _timerText is filled in Awake; the others are filled lazily by the
	/// private static properties further down.
	/// </summary>
	private static SpriteText _timerText;
	private AIBehaviour _previousEnemyTarget = null;
	private static HUD_ArcadeTextArray _arcade;
	private static HUD_SpyMarker _spy;
	private static HUD_BossMarker _boss;

	private SurvivalHudInfo _scoreSurvivalInfo = new SurvivalHudInfo();
	private MulLevelHudInfo _mulLevelInfo = new MulLevelHudInfo();
	private HUD_Timer _timer = new HUD_Timer(false);
	/// <summary>
	/// Crosshair geometry. Update moves each edge point along one axis to _center plus or minus the
	/// half-extent, and SetState passes the four points to HUD_Crosshair.SetParams.
	/// </summary>
	private Vector2 _center = Vector3.zero;
	private Vector3 _leftPos = Vector3.zero;
	private Vector3 _rightPos = Vector3.zero;
	private Vector3 _topPos = Vector3.zero;
	private Vector3 _bottomPos = Vector3.zero;

	/// <summary>
	/// Local offsets under the screen center: crosshairs sit at z -10 and scopes at z 10, so the
	/// two are placed at different depths.
	/// </summary>
	private readonly Vector3 _crosshairLocalPosition = new Vector3(0, 0, -10);
	private readonly Vector3 _scopeLocalPosition = new Vector3(0, 0, 10);
	
	/// <summary>
	/// Vertical lift for health bars. It is added to the top crosshair point for the tank bar and
	/// passed to GetPositionHealthBar for enemy bars.
	/// </summary>
	public float HealthBarUp;
	
	/// <summary>
	/// Health bar pool. The first dictionary maps each registered enemy to its bar. The second
	/// lists every bar ever created, with true when the bar is free for reuse and false while it is
	/// assigned.
	/// </summary>
	private Dictionary<AIBehaviour, HUD_EnemyHealthBar> _enemiesHealthBarsDictionary = new Dictionary<AIBehaviour, HUD_EnemyHealthBar>();
	private Dictionary<HUD_EnemyHealthBar, bool> _enemiesHealthBars = new Dictionary<HUD_EnemyHealthBar, bool>();
	/// <summary>
	/// Instantiated by OnAISpawned when the pool has no free bar.
	/// </summary>
	public HUD_EnemyHealthBar HUDEnemyHealthBarPrefab;

	#region REGION PUBLIC
	/// <summary>
	/// OnPlayerStartUseBazooka sets READY and OnPlayerEndUseBazooka sets NOT_READY. The bazooka
	/// button shows switch state 1 for READY and 0 otherwise.
	/// </summary>
	private enum EBazookaState
    {
        BAZOOKA_READY,
        BAZOOKA_NOT_READY
    };

    private EBazookaState _bazookaState = EBazookaState.BAZOOKA_NOT_READY;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the static API reads it through Instance.
	/// </summary>
	private static HUD_Controller _instance = null;

    private static HUD_Controller Instance
    {
        get
        {
            return _instance;
        }
    }

		

	/// <summary>
	/// Looked up on first use as the first MESSAGE element, cast to HUD_Message. If the search or
	/// the cast yields null, the lookup is repeated on the next access.
	/// </summary>
	private HUD_Message Message
	{
		get
		{

			if ((_message == null) && (_hudElements != null))
			{
				_message = _hudElements.Find(item =>
				{
					if (item != null)
						return item.Type == EHUDElementType.MESSAGE;
					return false;
				}) as HUD_Message;
			}
			return _message;
		}
	}

	/// <summary>
	/// Lazy lookup of the first TUTORIAL_TEXT element, with the same retry-on-null behaviour as
	/// Message.
	/// </summary>
	private HUD_TutorialHint TutorialHint
	{
		get
		{

			if ((_tutorialHint == null) && (_hudElements != null))
			{
				_tutorialHint = _hudElements.Find(item =>
				{
					if (item != null)
						return item.Type == EHUDElementType.TUTORIAL_TEXT;
					return false;
				}) as HUD_TutorialHint;
			}
			return _tutorialHint;
		}
	}

	/// <summary>
	/// Registers the singleton before anything else, so that HideTutorialArrow and later static
	/// calls can reach this instance. It then subscribes to gameplay messages, caches the UI camera
	/// height and picks typed elements out of _hudElements.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		// The handlers further down named On plus a message name, such as OnFlowChanged or
		// OnAISpawned, match these subscriptions.
		GameMessenger.Subscribe(GameMessenger.Messages.FlowChanged, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerStartMoveBetweenVantagePoints, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerOccupiedVantagePoint, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerStartReloadWeapon, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerCompleteReloadWeapon, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerEnterScope, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerLeaveScope, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerStartEnterCover, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerEnterCover, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerExitCover, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerStartThrowGrenade, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerEndThrowGrenade, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerStartUseBazooka, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerEndUseBazooka, this);
		GameMessenger.Subscribe(GameMessenger.Messages.WeaponInstalled, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerStartUsePowerup, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerEndUsePowerup, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerEnterStationary, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerLeaveStationary, this);
		GameMessenger.Subscribe(GameMessenger.Messages.WaveCountChange, this);
		GameMessenger.Subscribe(GameMessenger.Messages.WaveNumberChange, this);
		GameMessenger.Subscribe(GameMessenger.Messages.ScoreSurvivleChange, this);
		GameMessenger.Subscribe(GameMessenger.Messages.MulLevelScoreSurvivalChange, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerStartUseBazooka, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerEndUseBazooka, this);
		GameMessenger.Subscribe(GameMessenger.Messages.AISpawned, this);
		GameMessenger.Subscribe(GameMessenger.Messages.AIDied, this);

		// A HUD_Common object with a Center child must exist in the scene by this point;
		// GameObject.Find returns null otherwise, and reading .transform from null throws.
		Transform hudCommon = GameObject.Find("HUD_Common").transform;
		_screenCenterTransform = hudCommon.FindChild("Center");
		HideTutorialArrow();

		MakeDirty();
		// For example, an orthographic size of 5 gives 10, so on a screen 1000 pixels tall Update
		// maps 100 pixels to 1 UI unit.
		_uiCameraDoubleSize = Singleton.UI.UICamera.orthographicSize * 2;

		// When several elements share a listed type, the last one wins, because later matches
		// overwrite earlier ones. The crosshair is not picked here; OnWeaponInstalled supplies it.
		foreach (HUD_Element item in _hudElements)
		{
			switch (item.Type)
			{
				case EHUDElementType.RELOAD_BUTTON:
					_reloadButton = item as HUD_ReloadButton;
					break;
				case EHUDElementType.PLAYER_HEALTH_BAR:
					_playerHealthBar = item as HUD_PlayerHealthBar;
					break;
				case EHUDElementType.TANK_HEALTH_BAR:
					_tankHealthBar = item as HUD_TankHealthBar;
					break;
				case EHUDElementType.TIMER_PANEL:
					_timerText = item.GetComponent<SpriteText>();
					break;

			}
		}
	}

	/// <summary>
	/// Clearing the singleton makes static calls that arrive after destruction return early.
	/// </summary>
	private void OnDestroy()
	{
		_instance = null;
	}

	#endregion

	private void MakeDirty()
	{
		_dirty = true;
	}

	/// <summary>
	/// True while the player is on a stationary gun or gameplay requires stationary mode. It hides
	/// the cover, scope, scope, bazooka, grenade and weapon-switch controls.
	/// </summary>
	private bool InStationary()
	{
		return _stationary || GameplayRoot.NeedToStationary;
	}

	/// <summary>
	/// Works in two halves. First it syncs cached values from player data, player state and the
	/// current weapon, marking dirty on changes. Then it updates crosshair geometry and powerup
	/// timers and, if the HUD is dirty, applies SetState to every non-null element.
	/// </summary>
	private void Update()
	{
		// Nothing updates before gameplay starts, in the scene named HUD, or while the Singleton
		// holder is missing. Flags set in the meantime stay pending until these checks pass.
		if (!GameplayRoot.IsGameplayStarted)
			return;
		if (Application.loadedLevelName.Equals("HUD"))
			return;
		if (!Singleton.Exists)
			return;

		#region Update data to show in HUD
		// Inventory counts only mark the HUD dirty; SetState writes their text onto the buttons.
		if (_grenadeCount != Singleton.PlayerData.GrenadesAmount)
		{
			_grenadeCount = Singleton.PlayerData.GrenadesAmount;
			MakeDirty();
		}
		if (_bazookaCount != Singleton.PlayerData.BazookasAmount)
		{
			_bazookaCount = Singleton.PlayerData.BazookasAmount;
			MakeDirty();
		}
		if (_medkitCount != Singleton.PlayerData.MedkitsAmount)
		{
			_medkitCount = Singleton.PlayerData.MedkitsAmount;
			MakeDirty();
		}
		if (_extraDamageCount != Singleton.PlayerData.DamageBoostAmount)
		{
			_extraDamageCount = Singleton.PlayerData.DamageBoostAmount;
			MakeDirty();
		}
		if (_airStrikeCount != Singleton.PlayerData.AirStrikeAmount)
		{
			_airStrikeCount = Singleton.PlayerData.AirStrikeAmount;
			MakeDirty();
		}
		// Health and armor go straight to the bar without a full SetState pass.
		// Mathf.Approximately prevents resending values that differ only by float noise.
		if (_playerHealthBar != null)
		{
			if (!Mathf.Approximately(_playerHealthPercentage, PlayerRoot.HealthPercentage))
			{
				_playerHealthBar.SetPlayerHealthPercentage(PlayerRoot.HealthPercentage);
				_playerHealthPercentage = PlayerRoot.HealthPercentage;
			}
			if (!Mathf.Approximately(_playerArmorPercentage, PlayerRoot.ArmorPercentage))
			{
				_playerHealthBar.SetPlayerArmorPercentage(PlayerRoot.ArmorPercentage);
				_playerArmorPercentage = PlayerRoot.ArmorPercentage;
			}
		}
		if (_playerAlive != PlayerRoot.IsAlive)
		{
			_playerAlive = PlayerRoot.IsAlive;
			// Dying during cover entry drops the state back to NOT_COVER; IN_COVER is kept as it
			// is.
			if (!_playerAlive && _cover == ECoverState.START_ENTER_COVER)
				_cover = ECoverState.NOT_COVER;
			MakeDirty();
		}
		if (PlayerWeaponRoot.CurrentWeaponBehaviour)
		{
			// targetEnemy is true only on the frame the player gains or loses a non-ally target,
			// while _haveTargetEnemy holds the current status. An ally target counts as no target.
			bool targetEnemy = false;
			if (PlayerWeaponRoot.CurrentWeaponBehaviour.CurrentEnemyTarget && !PlayerWeaponRoot.CurrentWeaponBehaviour.CurrentEnemyTarget.Ally)
			{
				if (_haveTargetEnemy != true)
				{
					_haveTargetEnemy = true;
					targetEnemy = true;
				}
			}
			else if (_haveTargetEnemy != false)
			{
				_haveTargetEnemy = false;
				targetEnemy = true;
			}
			if (_haveTargetEnemy)
			{
				// The check uses exact type equality, so only AITankBehaviour_Wrapper itself
				// switches to the tank bar. While there is no target, the last value is kept.
				bool isTankHealthBar = PlayerWeaponRoot.CurrentWeaponBehaviour.CurrentEnemyTarget && (PlayerWeaponRoot.CurrentWeaponBehaviour.CurrentEnemyTarget.GetType() == typeof(AITankBehaviour_Wrapper));
				_isTankHealthBar = isTankHealthBar;
			}
			// This block runs every frame while a target is held, and once more on the frame the
			// target is lost so that the bars can be hidden.
			if (targetEnemy || _haveTargetEnemy)
			{
				if (_isTankHealthBar)
				{
					if (_tankHealthBar != null && PlayerWeaponRoot.CurrentWeaponBehaviour != null && PlayerWeaponRoot.CurrentWeaponBehaviour.CurrentEnemyTarget != null)
					{
						// Tank values are in GrenadeHealth units; for example, health 500 with
						// GrenadeHealth 1000 gives 0.5. The bar is placed at the top crosshair
						// point, lifted by HealthBarUp.
						_enemyHealthPercentage = PlayerWeaponRoot.CurrentWeaponBehaviour.CurrentEnemyTarget.Health / GrenadeHealth;
						_totalHealthValue = PlayerWeaponRoot.CurrentWeaponBehaviour.CurrentEnemyTarget.MaxHealth * PlayerWeaponRoot.CurrentWeaponBehaviour.CurrentEnemyTarget.HealthMultiply / GrenadeHealth;
						 _tankHealthBar.SetHealth(_totalHealthValue, _enemyHealthPercentage);
						_tankHealthBar.SetPosition(_topPos + new Vector3(0,HealthBarUp,0));
					}
				}
				else
				{
					// Walks every pooled bar. Only the bar mapped to the current target is
					// positioned and shown, and all the others are hidden, so at most one enemy
					// bar is visible. On the frame the target is lost, or while debug hiding is
					// on, every bar is hidden.
					foreach (var item in _enemiesHealthBars)
					{
						if (item.Key != null)
						{
						HUD_EnemyHealthBar enemyHealthBar = item.Key;
						if (_haveTargetEnemy)
						{
						_enemyHealthPercentage = PlayerWeaponRoot.CurrentWeaponBehaviour.CurrentEnemyTarget.HealthPercentage;

						HUD_EnemyHealthBar currentEnemyHealthBar = null;
						if ((PlayerWeaponRoot.CurrentWeaponBehaviour.CurrentEnemyTarget != null) && (_enemiesHealthBarsDictionary.ContainsKey(PlayerWeaponRoot.CurrentWeaponBehaviour.CurrentEnemyTarget)))
							currentEnemyHealthBar = _enemiesHealthBarsDictionary[PlayerWeaponRoot.CurrentWeaponBehaviour.CurrentEnemyTarget];

						if ((enemyHealthBar == currentEnemyHealthBar) && !_debugHideElements)
							ShowEnemyHealthBar(PlayerWeaponRoot.CurrentWeaponBehaviour.CurrentEnemyTarget);
						else
							HideEnemyHealthBar(enemyHealthBar);
						}
						else
							HideEnemyHealthBar(enemyHealthBar);
						}
					}
				}
				// Marks dirty on a target change and, while the target's health is below 1%, on
				// every frame, so the below-0.01 hide rule for the tank bar is applied.
				if (targetEnemy || _enemyHealthPercentage < 0.01f)
					MakeDirty();
			}
			// Ammo is read only for weapons with a clip. This code rewrites the reload button text
			// every frame instead of going through SetState.
			if (PlayerWeaponRoot.CurrentWeaponBehaviour.CommonSubWeaponData.WeaponClip != null)
			{
				float ammoCount = PlayerWeaponRoot.GetBulletsInClipCurWeapon();
				
				if (!Mathf.Approximately(_ammoCount, ammoCount))
				{
					_ammoCount = ammoCount;
				}
				float ammoTotalCount = PlayerWeaponRoot.GetClipSizeCurWeapon();
				if (!Mathf.Approximately(_ammoTotalCount, ammoTotalCount))
				{
					_ammoTotalCount = ammoTotalCount;
				}
				SetReloadButtonState();
			}
			// A new reload time marks the HUD dirty, so the reload progress element gets the new
			// duration on the next pass.
			if (_reloadTime != PlayerWeaponRoot.CurrentWeaponBehaviour.CommonSubWeaponData.ReloadTime)
			{
				_reloadTime = PlayerWeaponRoot.CurrentWeaponBehaviour.CommonSubWeaponData.ReloadTime;
				MakeDirty();
			}
			_previousEnemyTarget = PlayerWeaponRoot.CurrentWeaponBehaviour.CurrentEnemyTarget;
		}
		// Warnings come from the occupied vantage point. With no vantage point, the last values
		// stay in place.
		if ((PlayerRoot.CurrentVP != null) && (_grenadeWarning != PlayerRoot.CurrentVP.NeedGrenadeMarker))
		{
			_grenadeWarning = PlayerRoot.CurrentVP.NeedGrenadeMarker;
			MakeDirty();
		}
		if ((PlayerRoot.CurrentVP != null) && (_tankShotWarning != PlayerRoot.CurrentVP.NeedTankShotMarker))
		{
			_tankShotWarning = PlayerRoot.CurrentVP.NeedTankShotMarker;
			MakeDirty();
		}

		#endregion

		if ((PlayerWeaponRoot.CurrentWeaponBehaviour) && (_crosshair != null))
		{
			// Converts the weapon's shooting width from screen pixels to UI units as width times
			// camera height divided by screen height. With width 100, doubled size 10 and height
			// 1000 this gives 1.0, so each edge point sits one unit from the center.
			float length = PlayerWeaponRoot.CurrentWeaponBehaviour.ShootingRectGUIWidth * _uiCameraDoubleSize / Screen.height;
			if (!Mathf.Approximately(_shootingRectGUIWidth, length))
			{
				_shootingRectGUIWidth = length;
				_topPos.y = _center.y + length;
				_bottomPos.y = _center.y - length;
				_rightPos.x = _center.x + length;
				_leftPos.x = _center.x - length;
				// Setting this flag lets the else branch below redraw only the crosshair when
				// nothing else is dirty.
				_crosshair.Dirty = true;
			}
		}

		// Each timer ticks only while its powerup is active. OnPlayerStartUsePowerup connects each
		// timer to its button's second text.
		if (!_extraDamageEnable)
			_timerExtraDamage.Update();
		if (!_airStrikeEnable)
			_timerAirStrike.Update();

		// A full pass covers every element. Otherwise only a crosshair whose geometry changed is
		// refreshed, which keeps the cost per frame low.
		if (_dirty)
		{
			foreach (HUD_Element item in _hudElements)
			{
				if (item != null)
					SetState(item);
			}
			_dirty = false;
		}
		else if ((_crosshair != null) && (_crosshair.Dirty))
		{
			SetState(_crosshair);
			_crosshair.Dirty = false;
		}
	}


	/// <summary>
	/// Switching flow changes which SetState branch applies, so every element is re-evaluated.
	/// </summary>
	private void OnFlowChanged(FlowTypes new_flow)
	{
		_currentFlow = new_flow;
		MakeDirty();
	}

	/// <summary>
	/// True when the level is finished, there is no current stage, or the stage has failed. Most
	/// gameplay elements are hidden then, while the score labels only check whether the player is
	/// alive.
	/// </summary>
	private bool NeedHideHUDElement()
	{
		return GameplayRoot.IsLevelFinished || (LevelRoot.CurrentStage == null) || LevelRoot.CurrentStage.CompleteFailed;
	}

	/// <summary>
	/// Decides one element's visibility from pause state, the current flow and player flags. While
	/// paused, each element is requested Hidden and the method returns before the debug step.
	/// Otherwise the debug hide flag is applied in both directions: it is cleared before the flow
	/// switch when off and set after it when on.
	/// </summary>
	private void SetState(HUD_Element hudElement)
	{
		if (_pause)
		{
			SetVisibilityByTutorial(hudElement, EHUDElementState.Hidden);
			return;
		}

        if (!_debugHideElements)
            hudElement.SetDebugHide(_debugHideElements);

		// Tutorial text is left as it is; SetState does not change its visibility.
		if (hudElement.Type == EHUDElementType.TUTORIAL_TEXT)
			return;

		// For flows other than the three handled below, the element keeps its current visibility
		// apart from the debug step.
		switch (_currentFlow)
		{
			// During cutscenes only the message, the director cut and the pause button can appear;
			// everything else is hidden. The director cut shows while ShowDirectorCut or
			// ShowSubtitles is in effect and takes the subtitle text when there is one.
			case FlowTypes.CutsceneFlow:
				switch (hudElement.Type)
				{
					case EHUDElementType.MESSAGE:
						SetVisibilityByTutorial(hudElement, EHUDElementState.Active);
						SetVisibilityByTutorial(hudElement, EHUDElementState.Active);
						break;
					case EHUDElementType.DIRECTOR_CUT:
						if (_directorCut)
						{
							SetVisibilityByTutorial(hudElement, EHUDElementState.Active);
							HUD_DirectorCut directorCut = hudElement as HUD_DirectorCut;
							if ((directorCut != null) && (_subtitlesText != null))
							{
								directorCut.SetText(_subtitlesText);
							}
						}
						else
							SetVisibilityByTutorial(hudElement, EHUDElementState.Hidden);
						break;
					case EHUDElementType.PAUSE_BUTTON:
						SetStateButton(hudElement, NeedHideHUDElement(), false);
						break;

					default:
						SetVisibilityByTutorial(hudElement, EHUDElementState.Hidden);
						break;
				}
				break;
			// While running, wave and score elements go through CommonElementSetState first. Among
			// the rest, buttons and the health bar follow death and level end, markers follow
			// level end, and types not listed are hidden.
			case FlowTypes.RunningFlow:
				if (!CommonElementSetState(hudElement))
				{
					switch (hudElement.Type)
					{
						case EHUDElementType.MESSAGE:
							SetVisibilityByTutorial(hudElement, EHUDElementState.Active);
							break;
						case EHUDElementType.MEDKIT_BUTTON:
							if (SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive, false))
							{
								var medKitButton = hudElement as HUD_ComplexButton;
								if (!medKitButton)
									break;
								// A count of zero shows + instead of 0; the other stock buttons
								// below use the same rule.
								string textButton = _medkitCount > 0 ? _medkitCount.ToString() : "+";
								medKitButton.SetFirstText(textButton);
							}
							break;
						case EHUDElementType.MOVE_LEFT_BUTTON:
						case EHUDElementType.MOVE_RIGHT_BUTTON:
							SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive, false);
							break;
						case EHUDElementType.PAUSE_BUTTON:
							SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive, false);
							break;
						case EHUDElementType.PLAYER_HEALTH_BAR:
						SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive, false);
							break;
						case EHUDElementType.TAP_ANYWHERE:
							SetVisibilityByTutorial(hudElement, EHUDElementState.Active);
							break;
						case EHUDElementType.DODGE_BUTTON:
							SetVisibilityByTutorial(hudElement, (!NeedHideHUDElement() && _visibleDodgeButton) ? EHUDElementState.Active : EHUDElementState.Hidden);
							break;
						case EHUDElementType.TUTORIAL_ARROW:
							SetVisibilityByTutorial(hudElement, (!NeedHideHUDElement() && _visibleTutorialArrow) ? EHUDElementState.Active : EHUDElementState.Hidden);
							break;
						case EHUDElementType.SPY_MARKER:
							SetVisibilityByTutorial(hudElement, (NeedHideHUDElement()) ? EHUDElementState.Hidden : EHUDElementState.Active);
							break;
						case EHUDElementType.BOSS_MARKER:
							SetVisibilityByTutorial(hudElement, (NeedHideHUDElement()) ? EHUDElementState.Hidden : EHUDElementState.Active);
							break;
						case EHUDElementType.ARCADE_TEXT_ARRAY:
							SetVisibilityByTutorial(hudElement, (NeedHideHUDElement()) ? EHUDElementState.Hidden : EHUDElementState.Active);
							break;
						default:
							SetVisibilityByTutorial(hudElement, EHUDElementState.Hidden);
							break;
					}
				}
				break;
			// In the shooting flow, hide conditions remove an element, while SetStateButton's
			// second argument only disables it. For example, the fire button is hidden while
			// moving but disabled during a weapon switch, a grenade throw or a pose switch.
			case FlowTypes.ShootingFlow:
				if (!CommonElementSetState(hudElement))
				{
					switch (hudElement.Type)
					{
						case EHUDElementType.MESSAGE:
							SetVisibilityByTutorial(hudElement, EHUDElementState.Active);
							break;
						case EHUDElementType.COVER_BUTTON:
							if (SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || _moving || InStationary(), false))
							{
								var coverButton = hudElement as HUD_SwitchButton;
								if (!coverButton)
									break;
								// Switch state 0 while in cover and 1 otherwise, which includes
								// the cover entry phase.
								if (_cover == ECoverState.IN_COVER)
									coverButton.SetState(0);
								else
									coverButton.SetState(1);
							}
							break;
						case EHUDElementType.GRENADE_CROSSHAIR:
							// The grenade crosshair and the normal crosshair use opposite cover
							// tests, so at most one of them can be shown at a time.
							SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || _moving || _switchWeapon || (_cover == ECoverState.NOT_COVER) || _switchPose || _reloading || _scope, false);
							break;
						case EHUDElementType.CROSSHAIR:
							if (SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || _moving || _switchWeapon || (_cover != ECoverState.NOT_COVER) || _switchPose || _reloading || _scope, false))
							{
								var crosshair = hudElement as HUD_Crosshair;
								if (!crosshair)
									break;
								// The four edge points are passed only while the crosshair is
								// visible.
								crosshair.SetParams(_bottomPos, _topPos, _leftPos, _rightPos);
							}
							break;
						case EHUDElementType.SCOPE:
							SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || !_scope || InStationary(), false);
							break;
						case EHUDElementType.ENEMY_HEALTH_BAR:
							break;
						case EHUDElementType.TANK_HEALTH_BAR:
							// The tank bar needs a current tank target whose health is at least
							// 1%.
							SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || _moving || !_haveTargetEnemy || !_isTankHealthBar || _switchWeapon || _enemyHealthPercentage < 0.01f, false);
							break;
						case EHUDElementType.EXTRADAMAGE_BUTTON:
							// While the powerup runs, the button is disabled and shows its second
							// text, which the running timer writes to. Otherwise it shows the
							// stock count, or + at zero.
							if (SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || _moving, _grenading || _switchPose || !_extraDamageEnable))
							{
								var dmgButton = hudElement as HUD_ComplexButton;
								if (!dmgButton)
									break;
								if (_extraDamageEnable)
								{
									var textButton = _extraDamageCount > 0 ? _extraDamageCount.ToString() : "+";
									dmgButton.SetFirstText(textButton);
									dmgButton.SetEnableFirstText(true);
									dmgButton.SetEnableSecondText(false);
								}
								else
								{
									dmgButton.SetEnableFirstText(false);
									dmgButton.SetEnableSecondText(true);
								}
							}
							break;
						case EHUDElementType.AIRSTRIKE_BUTTON:
							// Behaves like the extra damage button and is also hidden in AckAck
							// mode.
							if (SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || _moving || GameplayRoot.AckAckMode, _grenading || _switchPose || !_airStrikeEnable))
							{
								var airStrikeButton = hudElement as HUD_ComplexButton;
								if (!airStrikeButton)
									break;
								if (_airStrikeEnable)
								{
									var textButton = _airStrikeCount > 0 ? _airStrikeCount.ToString() : "+";
									airStrikeButton.SetFirstText(textButton);
									airStrikeButton.SetEnableFirstText(true);
									airStrikeButton.SetEnableSecondText(false);
								}
								else
								{
									airStrikeButton.SetEnableFirstText(false);
									airStrikeButton.SetEnableSecondText(true);
								}
							}
							break;
						case EHUDElementType.BAZOOKA_BUTTON:
							if (SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || _moving || InStationary(), _switchWeapon || _grenading || _switchPose))
							{
								var bazookaButton = hudElement as HUD_SwitchButton;
								if (!bazookaButton)
									break;
								
								string textButton = string.Empty;
								// Quadzooka ammo takes over the button when quadzookas are owned
								// or on trial and the clip is not empty: icon set 1 with the
								// bullets left in the clip. Otherwise the button shows icon set 0
								// with the bazooka stock.
								if((Singleton.PlayerData.QuadzookasAmount > 0) || PlayerWeaponRoot.IsUsingTrialWeaponQuadzooka)
								{
									if(!Singleton.PlayerData.QuadzookaWeapon.WeaponClip.IsClipEmpty)
									{
										bazookaButton.SetIconCollection(1);
										textButton = Singleton.PlayerData.QuadzookaWeapon.WeaponClip.BulletsInClip.ToString();
									}
									else
									{
										bazookaButton.SetIconCollection(0);
										textButton = _bazookaCount > 0 ? _bazookaCount.ToString() : "+";
									}
								}
								else
								{
									bazookaButton.SetIconCollection(0);
									textButton = _bazookaCount > 0 ? _bazookaCount.ToString() : "+";
								}
								
								bazookaButton.SetFirstText(textButton);
								bazookaButton.SetEnableFirstText(true);
								if (_bazookaState == EBazookaState.BAZOOKA_NOT_READY)
									bazookaButton.SetState(0);
								else
									bazookaButton.SetState(1);
							}
							break;
						case EHUDElementType.FIRE_BUTTON:
							SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || _moving, _switchWeapon || _grenading || _switchPose);
							break;
						case EHUDElementType.GRENADE_BUTTON:
							if (SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || _moving || InStationary(), _switchWeapon || _grenading || _switchPose))
							{
								var grenadeButton = hudElement as HUD_ComplexButton;
								if (!grenadeButton)
									break;
								string textButton = _grenadeCount > 0 ? _grenadeCount.ToString() : "+";
								grenadeButton.SetFirstText(textButton);
							}
							break;
						case EHUDElementType.MEDKIT_BUTTON:
							if (SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive, false))
							{
								var medKitButton = hudElement as HUD_ComplexButton;
								if (medKitButton)
								{
									var textButton = _medkitCount > 0 ? _medkitCount.ToString() : "+";
									medKitButton.SetFirstText(textButton);
								}
							}
							break;
						case EHUDElementType.MOVE_RIGHT_BUTTON:
							// Move buttons are hidden in the air plane recap layout and when the
							// vantage point has no neighbour on that side.
							SetStateButton(hudElement, NeedHideHUDElement() || (LevelRoot.RecapLayout == RecapLayout.AirPlaneRecapLayout) || !PlayerRoot.IsAlive || _moving || !_haveRightVP, false);
							break;
						case EHUDElementType.MOVE_LEFT_BUTTON:
							SetStateButton(hudElement, NeedHideHUDElement() || (LevelRoot.RecapLayout == RecapLayout.AirPlaneRecapLayout) || !PlayerRoot.IsAlive || _moving || !_haveLeftVP, false);
							break;
						case EHUDElementType.PAUSE_BUTTON:
							SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive, false);
							break;
						case EHUDElementType.PLAYER_HEALTH_BAR:
						SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive, false);
							break;
						case EHUDElementType.RELOAD_PROGRESS:
							// Returning here when the element is hidden also skips the debug hide
							// step at the end of SetState.
							if (!SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || !_reloading, false))
								return;
							var reloadTimer = hudElement as HUD_SimpleView;
							if (!reloadTimer)
								break;
							reloadTimer.SetTimeAnimAndPlay(_reloadTime);
							break;
						case EHUDElementType.RELOAD_BUTTON:
							SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || _moving, _switchWeapon || _grenading || _switchPose);
							break;
						case EHUDElementType.SCOPE_BUTTON:
							SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || _moving || InStationary(), _switchWeapon || _grenading || _switchPose);
							break;
						case EHUDElementType.LEAVE_BUTTON:
							// Shown only while the player is on a stationary gun by choice. When
							// gameplay forces stationary mode it is hidden, so there is no way to
							// leave.
							SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || !_stationary || GameplayRoot.NeedToStationary, false);
							break;
						case EHUDElementType.STATIONARY_BUTTON:
							// Offered only at a vantage point with a placed gun, when the player
							// is not already on it and is not looking through a real scope.
							SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || _moving || !_placedStationaryGun || _stationary || (_hasScope && _scope), _switchWeapon || _grenading || _switchPose);
							break;
						case EHUDElementType.TIMER_PANEL:
							// In arcade mode the timer shows whenever the player is alive and the
							// level is running; other modes also require _timing.
							EGamePlayType type = GameplayRoot.GameplayType;
							if(type == EGamePlayType.GAMEPLAY_ARCADE)
							{
								if (!SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive, false))
									return;
							}
							else
								SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || !_timing, false);
							break;
						case EHUDElementType.WEAPON_SWITCH_BUTTON:
							// Disabled rather than hidden during the first mission.
							SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || _moving || InStationary(), _switchWeapon || _grenading || _switchPose || TutorialHelper.IsFirstMission);
							break;

						case EHUDElementType.TAP_ANYWHERE:
							SetVisibilityByTutorial(hudElement, EHUDElementState.Active);
							break;

						case EHUDElementType.GRENADE_MARKER:
							// The tank-shot marker takes priority: the grenade marker is hidden
							// whenever a tank-shot warning is active.
							SetVisibilityByTutorial(hudElement, (!NeedHideHUDElement() && !_tankShotWarning && _grenadeWarning && !_moving) ? EHUDElementState.Active : EHUDElementState.Hidden);
							break;
						case EHUDElementType.TANK_MARKER:
							SetVisibilityByTutorial(hudElement, (!NeedHideHUDElement() && _tankShotWarning && !_moving) ? EHUDElementState.Active : EHUDElementState.Hidden);
							break;
						case EHUDElementType.TUTORIAL_ARROW:
							SetVisibilityByTutorial(hudElement, (!NeedHideHUDElement() && !_moving && _visibleTutorialArrow) ? EHUDElementState.Active : EHUDElementState.Hidden);
							break;
						case EHUDElementType.ARCADE_TEXT_ARRAY:
							if (!SetStateButton(hudElement, NeedHideHUDElement() || ! PlayerRoot.IsAlive, false))
								return;
							break;
						case EHUDElementType.SPY_MARKER:
							SetVisibilityByTutorial(hudElement, (NeedHideHUDElement()) ? EHUDElementState.Hidden : EHUDElementState.Active);
							break;
						case EHUDElementType.BOSS_MARKER:
							SetVisibilityByTutorial(hudElement, (NeedHideHUDElement()) ? EHUDElementState.Hidden : EHUDElementState.Active);
							break;
						// The selector, its elements and the HUD lock share _showWeaponSelector,
						// so they open and close together.
						case EHUDElementType.WEAPON_SELECTOR:
							SetVisibilityByTutorial(hudElement, _showWeaponSelector ? EHUDElementState.Active : EHUDElementState.Hidden);
							break;
						case EHUDElementType.WEAPON_SELECTOR_ELEMENT:
							SetVisibilityByTutorial(hudElement, _showWeaponSelector ? EHUDElementState.Active : EHUDElementState.Hidden);
							break;
						case EHUDElementType.HUD_LOCK:
							SetVisibilityByTutorial(hudElement, _showWeaponSelector ? EHUDElementState.Active : EHUDElementState.Hidden);
							break;
						default:
							SetVisibilityByTutorial(hudElement, EHUDElementState.Hidden);
							break;
					}
				}
				break;
		}

		if (_debugHideElements)
			hudElement.SetDebugHide(_debugHideElements);
	}

	/// <summary>
	/// Handles the wave counter and score elements the same way in the running and shooting flows.
	/// It returns true when it handled the element, so the caller skips its own switch. Outside
	/// endless and arcade modes these elements are hidden, and the multiplier indicator appears
	/// only in endless mode.
	/// </summary>
	private bool CommonElementSetState(HUD_Element hudElement)
	{
		switch (hudElement.Type)
		{
			case EHUDElementType.WAVE_COUNTER:
				switch (GameplayRoot.GameplayType)
				{
					case EGamePlayType.GAMEPLAY_ENDLESS:
					case EGamePlayType.GAMEPLAY_ARCADE:
						// Hidden until a wave index above 0 arrives. The text is the localized
						// Wave string followed by the index, for example Wave 3.
						if (SetStateButton(hudElement, NeedHideHUDElement() || !PlayerRoot.IsAlive || !(_waveIndex > 0), false))
						{
							var waveCounter = hudElement as HUD_Text;
							if (!waveCounter)
								break;
							waveCounter.SetText(Strings.GetString("Wave") + " " + _waveIndex.ToString());
						}
						break;
					default:
						SetVisibilityByTutorial(hudElement, EHUDElementState.Hidden);
						break;
				}
				return true;
			case EHUDElementType.SCORE_SURVIVAL_LABEL:
				switch (GameplayRoot.GameplayType)
				{
					case EGamePlayType.GAMEPLAY_ENDLESS:
					case EGamePlayType.GAMEPLAY_ARCADE:
						SetStateButton(hudElement, !PlayerRoot.IsAlive, false);
						break;
					default:
						SetVisibilityByTutorial(hudElement, EHUDElementState.Hidden);
						break;
				}
				return true;
			case EHUDElementType.SCORE_SURVIVAL:
				switch (GameplayRoot.GameplayType)
				{
					case EGamePlayType.GAMEPLAY_ENDLESS:
					case EGamePlayType.GAMEPLAY_ARCADE:
						if (SetStateButton(hudElement, !PlayerRoot.IsAlive, false))
						{
							var scoreSurvival = hudElement as HUD_PopupText;
							if (!scoreSurvival)
								break;
							scoreSurvival.SetText(_scoreSurvivalInfo);
						}
						break;
					default:
						SetVisibilityByTutorial(hudElement, EHUDElementState.Hidden);
						break;
				}
				return true;
			case EHUDElementType.MUL_SUR_SCORE_INDICATOR:
				switch (GameplayRoot.GameplayType)
				{
					case EGamePlayType.GAMEPLAY_ENDLESS:
						if (SetStateButton(hudElement, !PlayerRoot.IsAlive, false))
						{
							var scoreSurvival = hudElement as HUD_MulLevelViewer;
							if (!scoreSurvival)
								break;
							scoreSurvival.SetText(_mulLevelInfo);
						}
						break;
					default:
						SetVisibilityByTutorial(hudElement, EHUDElementState.Hidden);
						break;
				}
				return true;
		}
		return false;
	}

	/// <summary>
	/// Writes the ammo line and a Reload label. Weapons without CommonAmmoType show a rounded
	/// percentage: 12 of 30 gives 40% with the label, a full clip gives 100% with an empty label,
	/// and a clip size of 0 gives 0%. Other weapons show count over size, for example 12/30.
	/// </summary>
	private void SetReloadButtonState()
	{
		if (_reloadButton == null)
			return;

		if(!PlayerWeaponRoot.CurrentWeaponBehaviour.CommonAmmoType)
		{
			float percent = 0;
			if (_ammoTotalCount > 0)
				percent = 100 * _ammoCount / _ammoTotalCount;
			_reloadButton.SetText( string.Format("{0}%", Mathf.RoundToInt(percent)), percent < 100.0 ? Strings.GetString("Reload") : string.Empty);
		}
		else 
		{
			_reloadButton.SetText( string.Format("{0}/{1}", _ammoCount, _ammoTotalCount), _ammoCount < _ammoTotalCount ? Strings.GetString("Reload") : string.Empty);			
		}
	}

	 /// <summary>
	 /// Hide takes precedence over disable. The result is true unless the tutorial-filtered state
	 /// ends up Hidden, so callers fill in text for both active and disabled elements.
	 /// </summary>
	 private bool SetStateButton(HUD_Element hudElement, bool hide, bool disable)
	 {
		 if (hide)
			 return SetVisibilityByTutorial(hudElement, EHUDElementState.Hidden);

		 if (disable)
			 return SetVisibilityByTutorial(hudElement, EHUDElementState.Disabled);

		 return SetVisibilityByTutorial(hudElement, EHUDElementState.Active);
	}

	/// <summary>
	/// Applies tutorial rules in order. A type in the visible list keeps the requested state. If
	/// the visible list is non-empty, every other type is hidden. Otherwise the hidden list, then
	/// the disabled list, apply. With visible list {FIRE_BUTTON}, a medkit requested Active ends
	/// Hidden. The disabled list can turn a requested Hidden into Disabled. With no tutorial data,
	/// the requested state passes through unchanged.
	/// </summary>
	private EHUDElementState GetVisibleByTutorial(HUD_Element hudElement, EHUDElementState state)
	{
		if (Singleton.TutorialData != null)
		{
			if (Singleton.TutorialData.VisibleHUDElements.Contains(hudElement.Type))
				return state;

			if (Singleton.TutorialData.VisibleHUDElements.Count != 0)
				return EHUDElementState.Hidden;

			if (Singleton.TutorialData.HiddenHUDElements.Contains(hudElement.Type))
				return EHUDElementState.Hidden;

			if (Singleton.TutorialData.DisabledHUDElements.Contains(hudElement.Type))
				return EHUDElementState.Disabled;
		}
		return state;
	}

	/// <summary>
	/// Writes the filtered state to the element and reports whether it is anything other than
	/// Hidden.
	/// </summary>
	private bool SetVisibilityByTutorial(HUD_Element hudElement, EHUDElementState state)
	{
		state = GetVisibleByTutorial(hudElement, state);
		hudElement.Visibility = state;

		if (state == EHUDElementState.Hidden)
			return false;

		return true;
	}

	#region REGION PUBLIC
	/// <summary>
	/// The pose and weapon switch flags disable most shooting buttons until they are cleared.
	/// </summary>
	public static void SetSwitchPose(bool switchPose)
	{
		if (Instance == null)
			return;
		Instance._switchPose = switchPose;
		Instance.MakeDirty();
	}

	public static void SetSwitchWeapon(bool switchWeapon)
	{
		if (Instance == null)
			return;
		Instance._switchWeapon = switchWeapon;
		Instance.MakeDirty();
	}

	/// <summary>
	/// Messages are dropped while the debug hide toggle is on or no message element exists.
	/// </summary>
	public static void ShowMessage(HUD_Message.MessagePriority priority, string message)
	{
		if ((Instance == null) || (Instance.Message == null) || (Instance._debugHideElements))
			return;
		Instance.Message.ShowMessage(priority, message);
	}

	public static void ShowMessage(HUD_Message.MessagePriority priority, string message, float time)
	{
		if ((Instance == null) || (Instance.Message == null) || (Instance._debugHideElements))
			return;
		Instance.Message.ShowMessage(priority, message, time);
	}

	public static void ShowMessage(HUD_Message.MessagePriority priority, string message, float time, Color newColor)
	{
		if ((Instance == null) || (Instance.Message == null) || (Instance._debugHideElements))
			return;
		Instance.Message.ShowMessage(priority, message, time, newColor);
	}

	/// <summary>
	/// Hiding works whatever the debug toggle is.
	/// </summary>
	public static void HideMessage(HUD_Message.MessagePriority priority)
	{
		if ((Instance == null) || (Instance.Message == null))
			return;
		Instance.Message.HideMessage(priority);
	}

	public static void ShowDirectorCut()
	{
		if (Instance == null)
			return;
		Instance._directorCut = true;
		Instance.MakeDirty();
	}

	/// <summary>
	/// Subtitles also switch the director cut on. The cutscene branch of SetState applies the text
	/// on the next pass.
	/// </summary>
	public static void ShowSubtitles(string message)
	{
		if (Instance == null)
			return;
		Instance._directorCut = true;
		Instance._subtitlesText = message;
		Instance.MakeDirty();
	}

	/// <summary>
	/// Clears both the flag and the text, so the director cut element is hidden on the next
	/// cutscene pass.
	/// </summary>
	public static void HideSubtitles()
	{
		if (Instance == null)
			return;
		Instance._directorCut = false;
		Instance._subtitlesText = null;
		Instance.MakeDirty();
	}

	public static void HideAllMessages()
	{
		if ((Instance == null) || (Instance.Message == null))
			return;
		Instance.Message.HideAllMessages();
	}
	#endregion

	/// <summary>
	/// While moving, most shooting controls and markers are hidden.
	/// </summary>
	private void OnPlayerStartMoveBetweenVantagePoints()
	{
		_moving = true;
		MakeDirty();
	}

	/// <summary>
	/// Arriving ends movement and records which neighbours and which stationary gun the new point
	/// has; these drive the move and stationary buttons.
	/// </summary>
	private void OnPlayerOccupiedVantagePoint(VantagePoint TargetVantagePoint)
	{
		_moving = false;
		_haveLeftVP = (TargetVantagePoint.LeftVantagePoint != null);
		_haveRightVP = (TargetVantagePoint.RightVantagePoint != null);
		_placedStationaryGun = (TargetVantagePoint.PlacedStationaryGun != null);
		MakeDirty();
	}

	private void OnPlayerStartReloadWeapon()
	{
		_reloading = true;
		MakeDirty();
	}

	/// <summary>
	/// Ends the reload state and stores the result flag as it is given.
	/// </summary>
	private void OnPlayerCompleteReloadWeapon(bool positive)
	{
		_reloading = false;
		_reloadResult = positive;
		MakeDirty();
	}

	/// <summary>
	/// Entering scope is ignored when the installed weapon has no HUD_Scope, so the scope element
	/// and the crosshair hiding apply only with a real scope.
	/// </summary>
	private void OnPlayerEnterScope()
	{
		if (!_hasScope)
			return;

		_scope = true;
		MakeDirty();
	}

	private void OnPlayerLeaveScope()
	{
		_scope = false;
		MakeDirty();
	}

	private void OnPlayerStartEnterCover()
	{
		_cover = ECoverState.START_ENTER_COVER;
		MakeDirty();
	}

	private void OnPlayerEnterCover()
	{
		_cover = ECoverState.IN_COVER;
		MakeDirty();
	}

	private void OnPlayerExitCover()
	{
		_cover = ECoverState.NOT_COVER;
		MakeDirty();

	}

	private void OnPlayerStartThrowGrenade()
	{
		_grenading = true;
		MakeDirty();
	}

	private void OnPlayerEndThrowGrenade()
	{
		_grenading = false;
		MakeDirty();
	}

	private void OnPlayerEnterStationary()
	{
		_stationary = true;
		MakeDirty();
	}

	private void OnPlayerLeaveStationary()
	{
		_stationary = false;
		MakeDirty();
	}

	/// <summary>
	/// Swaps the HUD parts that belong to a weapon. It updates the reload button icon, destroys the
	/// old scope and crosshair, then instantiates the new weapon's models under the screen center
	/// and appends them, hidden until the next pass.
	/// </summary>
	private void OnWeaponInstalled(PlayerWeaponBehaviour playerWeaponBehaviour)
	{
		if (!playerWeaponBehaviour)
			return;
		// Iterating backwards keeps the indexes valid while RemoveAt shifts later entries.
		for (int i = _hudElements.Count - 1; i >= 0; i--)
		{
			if (!_hudElements[i])
				continue;

			if (_hudElements[i].Type == EHUDElementType.RELOAD_BUTTON)
			{
				var reload = _hudElements[i] as HUD_ReloadButton;
				if (reload)
					reload.SetIconWeapon(playerWeaponBehaviour.HUDPrefab);
			}
			else if ((_hudElements[i].Type == EHUDElementType.SCOPE) || (_hudElements[i].Type == EHUDElementType.CROSSHAIR))
			{
				Destroy(_hudElements[i].gameObject);
				_hudElements.RemoveAt(i);
			}
		}

		// Becomes true only when the new scope model carries a HUD_Scope component.
		_hasScope = false;
		if (playerWeaponBehaviour.ScopeModel)
		{
			GameObject scopeGO = Instantiate(playerWeaponBehaviour.ScopeModel) as GameObject;
			scopeGO.transform.parent = _screenCenterTransform;
			scopeGO.transform.localPosition = _scopeLocalPosition;
			HUD_Scope scope = scopeGO.GetComponent<HUD_Scope>();
			if (scope)
			{
				_hudElements.Add(scope);
				scope.Visibility = EHUDElementState.Hidden;
				_hasScope = true;
			}
		}
		if (playerWeaponBehaviour.CrosshairModel)
		{
			GameObject crosshairGO = Instantiate(playerWeaponBehaviour.CrosshairModel) as GameObject;
			crosshairGO.transform.parent = _screenCenterTransform;
			crosshairGO.transform.localPosition = _crosshairLocalPosition;
			HUD_Crosshair crosshair = crosshairGO.GetComponent<HUD_Crosshair>();
			if (crosshair)
			{
				_hudElements.Add(crosshair);
				_crosshair = crosshair;
				crosshair.Visibility = EHUDElementState.Hidden;
			}
		}
		MakeDirty();
	}

	/// <summary>
	/// Starts the countdown for extra damage or air strike. The timer receives the powerup's action
	/// time and writes to the button's second text. Clearing the Enable flag makes Update tick the
	/// timer and SetState disable the button. If the button element is missing, nothing changes and
	/// no sound plays.
	/// </summary>
	private void OnPlayerStartUsePowerup(PowerupBase powerup)
	{
		if (powerup is PowerupExtraDamage)
		{
			var texDamageButton = _hudElements.Find(item => { return item.Type == EHUDElementType.EXTRADAMAGE_BUTTON; }) as HUD_ComplexButton;
			if (!texDamageButton)
				return;
			Singleton.SoundManager.PlaySound(SoundManager.SOUND_EXTRA_DAMAGE_USE);
			_timerExtraDamage.SetTimer(powerup.ActionTime);
			_timerExtraDamage.SetDelegate(texDamageButton.SetSecondText);
			_extraDamageEnable = false;
			MakeDirty();
		}
		else if (powerup is PowerupAirStrike)
		{
			var textAirStrikeButton = _hudElements.Find(item => { return item.Type == EHUDElementType.AIRSTRIKE_BUTTON; }) as HUD_ComplexButton;
			if (!textAirStrikeButton)
				return;
			Singleton.SoundManager.PlaySound(SoundManager.SOUND_EXTRA_DAMAGE_USE);
			_timerAirStrike.SetTimer(powerup.ActionTime);
			_timerAirStrike.SetDelegate(textAirStrikeButton.SetSecondText);
			_airStrikeEnable = false;
			MakeDirty();
		}
	}

	/// <summary>
	/// Zeroing the timer and setting the Enable flag stops Update from ticking it and brings the
	/// stock count back onto the button.
	/// </summary>
	private void OnPlayerEndUsePowerup(PowerupBase powerup)
	{
		if (powerup is PowerupExtraDamage)
		{
			_timerExtraDamage.SetTimer(0.0f);
			_extraDamageEnable = true;
			MakeDirty();
		}
		else if (powerup is PowerupAirStrike)
		{
			_timerAirStrike.SetTimer(0.0f);
			_airStrikeEnable = true;
			MakeDirty();
		}
	}

	/// <summary>
	/// The argument means the HUD may be shown: true clears _pause, and false sets it so that each
	/// element is requested Hidden on the next full pass.
	/// </summary>
	public void SetPause(bool enable)
	{
		_pause = !enable;
		MakeDirty();
	}

	/// <summary>
	/// Stores the index as given; OnWaveNumberChange below adds one, so wave number 0 displays as
	/// Wave 1.
	/// </summary>
	public void OnWaveCountChange(int waveIndex)
	{
		_waveIndex = waveIndex;
		MakeDirty();
	}

	public void OnWaveNumberChange(int waveNumber)
	{
		_waveIndex = waveNumber + 1;
		MakeDirty();
	}

	/// <summary>
	/// The new info is shown by the score element on the next pass.
	/// </summary>
	public void OnScoreSurvivleChange(SurvivalHudInfo scoreHudInfo)
	{
		_scoreSurvivalInfo = scoreHudInfo;
		MakeDirty();
	}

	public void OnMulLevelScoreSurvivalChange(MulLevelHudInfo mulLevelInfo)
	{
		_mulLevelInfo = mulLevelInfo;
		MakeDirty();
	}

	public void OnPlayerStartUseBazooka()
	{
		_bazookaState = EBazookaState.BAZOOKA_READY;
		MakeDirty();
	}

	public void OnPlayerEndUseBazooka()
	{
		_bazookaState = EBazookaState.BAZOOKA_NOT_READY;
		MakeDirty();
	}

	public static void ShowTutorialMessage(string message)
	{
		if ((Instance == null) || (Instance.TutorialHint == null))
			return;
		Instance.TutorialHint.ShowMessage(message);
	}

	public static void ShowTutorialMessage(string message, float time)
	{
		if ((Instance == null) || (Instance.TutorialHint == null))
			return;
		Instance.TutorialHint.ShowMessage(message, time);
	}

	public static void HideTutorialMessage()
	{
		if ((Instance == null) || (Instance.TutorialHint == null))
			return;
		Instance.TutorialHint.HideMessage();
	}

	/// <summary>
	/// Points the arrow at the first element of the given type. If no element matches, the arrow
	/// keeps its old parameters and is not made visible by this call.
	/// </summary>
	public static void ShowTutorialArrow(EHUDElementType type, float angle, float offset)
	{
		if ((Instance == null) || (Instance._hudElements == null))
			return;
		foreach ( HUD_Element item in Instance._hudElements)
		{
			if (item.Type == type)
			{
				ShowTutorialArrow(item.transform.position, angle, offset);
				break;
			}			
		}
		Instance.MakeDirty();
	}

	/// <summary>
	/// Uses the position of the last element of each type. A type with no match leaves that end of
	/// the arrow at the world origin, and the arrow is shown either way.
	/// </summary>
	public static void ShowDoublePlacedTutorialArrow(EHUDElementType type1, float angle1, float offset1, EHUDElementType type2, float angle2, float offset2)
	{
		if ((Instance == null) || (Instance._hudElements == null))
			return;

		Vector3 position1 = Vector3.zero;
		Vector3 position2 = Vector3.zero;

		foreach (HUD_Element item in Instance._hudElements)
		{
			if (item.Type == type1)
				position1 = item.transform.position;

			if (item.Type == type2)
				position2 = item.transform.position;
		}

		ShowDoublePlacedTutorialArrow(position1, angle1, offset1, position2, angle2, offset2);
		Instance.MakeDirty();
	}

	/// <summary>
	/// Configures the first TUTORIAL_ARROW element and makes it visible. SetState still hides it at
	/// level end, and in the shooting flow while the player is moving.
	/// </summary>
	public static void ShowTutorialArrow(Vector3 position, float angle, float offset)
	{
		if ((Instance == null))
			return;

		foreach (HUD_Element item in Instance._hudElements)
		{
			if (item.Type == EHUDElementType.TUTORIAL_ARROW)
			{
				HUD_TutorialArrow tutorialArrow = item as HUD_TutorialArrow;
				if(tutorialArrow != null)
				{
					tutorialArrow.SetParams(position, angle, offset);
				}
				break;
			}
		}
		Instance._visibleTutorialArrow = true;
		Instance.MakeDirty();
	}

	public static void ShowDoublePlacedTutorialArrow(Vector3 position1, float angle1, float offset1, Vector3 position2, float angle2, float offset2)
	{
		if ((Instance == null))
			return;

		foreach (HUD_Element item in Instance._hudElements)
		{
			if (item.Type == EHUDElementType.TUTORIAL_ARROW)
			{
				HUD_TutorialArrow tutorialArrow = item as HUD_TutorialArrow;
				if (tutorialArrow != null)
				{
					tutorialArrow.SetDoubleParams(position1, angle1, offset1, position2, angle2, offset2);
				}
				break;
			}
		}
		Instance._visibleTutorialArrow = true;
		Instance.MakeDirty();
	}

	/// <summary>
	/// Marks dirty only when the value actually changes.
	/// </summary>
	public static void ShowDodgeButton(bool enable)
	{
		if ((Instance == null) || (Instance._hudElements == null))
			return;

		if (Instance._visibleDodgeButton != enable)
			Instance.MakeDirty();

		Instance._visibleDodgeButton = enable;
	}

	public static void HideTutorialArrow()
	{
		if ((Instance == null))
			return;
		Instance._visibleTutorialArrow = false;
		Instance.MakeDirty();
	}

    /// <summary>
    /// Toggles debug hiding. SetState applies it to every element on the next pass, and ShowMessage
    /// drops messages while it is on.
    /// </summary>
    public static void SwitchHUDDebugVisidle()
    {
        if ((Instance == null))
            return;

        Instance._debugHideElements = !Instance._debugHideElements;

        Instance.MakeDirty();
    }

    /// <summary>
    /// Reports the visibility of the first element of the given type only, and false when no such
    /// element exists.
    /// </summary>
    public static bool IsActiveHUDElement(EHUDElementType type)
    {
        if ((Instance == null))
            return false;
            
        foreach (HUD_Element item in Instance._hudElements)
        {
            if (item.Type == type)
            {
                return item.Visibility == EHUDElementState.Active;
            }           
        }

        return false;
    }

	/// <summary>
	/// Writes straight to the timer text cached in Awake, without a dirty pass.
	/// </summary>
	public static void SetArcadeTimerText(string text)
	{
		if ((Instance == null) || (_timerText == null))
			return;
		_timerText.Text = text;
	}

	/// <summary>
	/// Found on first use and cached in a static field, and a failed lookup is retried on each
	/// call. Callers check Instance first, so this getter reads Instance only while an instance
	/// exists.
	/// </summary>
	private static HUD_ArcadeTextArray _arcadeArray
	{
		get
		{
			if (_arcade == null)
			{
				_arcade = Instance._hudElements.Find(elem => { return elem.Type == EHUDElementType.ARCADE_TEXT_ARRAY; }) as HUD_ArcadeTextArray;
			}
			return _arcade;
		}
	}

	public static void SetSurvivalArcadeText(string text, float x, float y, Color color, float clearTime, bool up = true)
	{
		if ((Instance == null) || (_arcadeArray == null))
			return;
		_arcadeArray.SetText(text, x, y, color, clearTime, up);
	}

	private static HUD_SpyMarker _spyMarker
	{
		get
		{
			if (_spy == null)
			{
				_spy = Instance._hudElements.Find(elem => { return elem.Type == EHUDElementType.SPY_MARKER; }) as HUD_SpyMarker;
			}
			return _spy;
		}
	}

	public static void SetSpyTransform(Transform spyTransform)
	{
		if ((Instance == null) || (_spyMarker == null))
			return;
		_spyMarker.SetTransform(spyTransform);
	}

	/// <summary>
	/// Acts on every WEAPON_SELECTOR element and opens the selector group in the shooting flow.
	/// </summary>
	public static void SelectNextWeaponSlot()
	{
		if ((Instance != null) && (Instance._hudElements != null))
		{
			foreach (HUD_Element item in Instance._hudElements)
			{
				if (item.Type == EHUDElementType.WEAPON_SELECTOR)
				{
					HUD_WeaponSelector weaponSelector = item as HUD_WeaponSelector;
					weaponSelector.SelectNextSlot();
				}
			}
			Instance._showWeaponSelector = true;
			Instance.MakeDirty();
		}
	}

	public static void SetLastSelectedWeapon()
	{
		if ((Instance != null) && (Instance._hudElements != null))
		{
			foreach (HUD_Element item in Instance._hudElements)
			{
				if (item.Type == EHUDElementType.WEAPON_SELECTOR)
				{
					HUD_WeaponSelector weaponSelector = item as HUD_WeaponSelector;
					weaponSelector.SetLastSelectedWeapon();
				}
			}
			Instance._showWeaponSelector = true;
			Instance.MakeDirty();
		}
	}

	public static void ShowWeaponSlots()
	{
		if ((Instance != null) && (Instance._hudElements != null))
		{
			foreach (HUD_Element item in Instance._hudElements)
			{
				if (item.Type == EHUDElementType.WEAPON_SELECTOR)
				{
					HUD_WeaponSelector weaponSelector = item as HUD_WeaponSelector;
					weaponSelector.Show();
				}
			}
			Instance._showWeaponSelector = true;
			Instance.MakeDirty();
		}
	}

	/// <summary>
	/// Hides every selector and closes the group, which also hides the selector elements and the
	/// HUD lock on the next pass.
	/// </summary>
	public static void HideWeaponSlots()
	{
		if ((Instance != null) && (Instance._hudElements != null))
		{
			foreach (HUD_Element item in Instance._hudElements)
			{
				if (item.Type == EHUDElementType.WEAPON_SELECTOR)
				{
					HUD_WeaponSelector weaponSelector = item as HUD_WeaponSelector;
					weaponSelector.Hide();
				}
			}
			Instance._showWeaponSelector = false;
			Instance.MakeDirty();
		}
	}

	private static HUD_BossMarker _bossMarker
	{
		get
		{
			if (_boss == null)
			{
				_boss = Instance._hudElements.Find(elem => { return elem.Type == EHUDElementType.BOSS_MARKER; }) as HUD_BossMarker;
			}
			return _boss;
		}
	}

	public static void SetBossTransform(Syleren.AIHuman.AIHumanBehaviour beh)
	{
		if ((Instance == null) || (_bossMarker == null))
			return;
		_bossMarker.SetTransform(beh);
	}

	/// <summary>
	/// Only enemies registered by OnAISpawned have a bar; any other enemy is ignored. The bar is
	/// placed at the enemy's health bar point, lifted by HealthBarUp, and made active outside
	/// SetState.
	/// </summary>
	public static void ShowEnemyHealthBar(AIBehaviour aiBehaviour)
	{
		if ((Instance == null) || (Instance._hudElements == null) || (Instance._debugHideElements))
            return;
		HUD_EnemyHealthBar healthBarObject = null;
		if (!Instance._enemiesHealthBarsDictionary.TryGetValue(aiBehaviour, out healthBarObject))
			return;
		
		Vector3 position = aiBehaviour.GetPositionHealthBar(Instance.HealthBarUp);

		bool isCurrentTargetEnemy = false;
		if (PlayerWeaponRoot.CurrentWeaponBehaviour != null)
		{
			isCurrentTargetEnemy = PlayerWeaponRoot.CurrentWeaponBehaviour.CurrentEnemyTarget == aiBehaviour;
		}	
		
		float healthPercentage = aiBehaviour.HealthPercentage;
		ShowEnemyHealthBar(healthBarObject, healthPercentage, position, isCurrentTargetEnemy);
	}

	/// <summary>
	/// Sets the position and percentage first, then requests Active through the tutorial filter.
	/// </summary>
	private static void ShowEnemyHealthBar(HUD_EnemyHealthBar enemyHealthBar, float healthPercentage, Vector3 position, bool selected)
	{
		enemyHealthBar.SetPosition(position);
		enemyHealthBar.SetEnemyHealthPercentage(healthPercentage);
		Instance.SetStateButton(enemyHealthBar, false, false);
	}

	public static void HideEnemyHealthBar(AIBehaviour aiBehaviour)
	{
		if ((Instance != null) && (Instance._hudElements != null))
		{
			HUD_EnemyHealthBar healthBarObject = null;
			if (Instance._enemiesHealthBarsDictionary.TryGetValue(aiBehaviour, out healthBarObject))
			{
				HideEnemyHealthBar(healthBarObject);
			}       
        }
    }

	private static void HideEnemyHealthBar(HUD_EnemyHealthBar enemyHealthBar)
	{
		Instance.SetStateButton(enemyHealthBar, true, false);
	}

	/// <summary>
	/// Gives each non-ally human or airplane enemy a bar. The first free pooled bar is reused;
	/// otherwise a new one is created, numbered by pool size (the third bar gets the suffix  - 3),
	/// parented at the screen center and hidden. The mapping is added only when the enemy is not
	/// already present.
	/// </summary>
	private void OnAISpawned(AIBehaviour aiBehaviour)
	{
		if (aiBehaviour.Ally)
			return;
		if ((aiBehaviour is AIHumanBehaviour_Wrapper) || (aiBehaviour is AIAirPlaneBase))
		{
			HUD_EnemyHealthBar healthBarObject = null;
			foreach (var item in _enemiesHealthBars)
			{
				if (item.Value)
				{
					healthBarObject = item.Key;
					break;
				}
			}
			if (healthBarObject != null)
			{
				_enemiesHealthBars[healthBarObject] = false;
			}
			else
			{
				healthBarObject = Instantiate(HUDEnemyHealthBarPrefab) as HUD_EnemyHealthBar;
				healthBarObject.name += ( " - " + (_enemiesHealthBars.Count + 1).ToString());
				healthBarObject.transform.parent = _screenCenterTransform;
				healthBarObject.transform.localPosition = Vector3.zero;
				healthBarObject.transform.localRotation = Quaternion.identity;
				_enemiesHealthBars.Add(healthBarObject, false);
				HideEnemyHealthBar(healthBarObject);
			}
			if (!_enemiesHealthBarsDictionary.ContainsKey(aiBehaviour))
		{  
			_enemiesHealthBarsDictionary.Add(aiBehaviour, healthBarObject);
		}
		}
	}

	/// <summary>
	/// Unmaps the enemy, marks its bar free for the next spawn and hides it.
	/// </summary>
	private void OnAIDied(AIBehaviour aiBehaviour)
	{
		if (aiBehaviour.Ally)
			return;
		if ((aiBehaviour is AIHumanBehaviour_Wrapper) || (aiBehaviour is AIAirPlaneBase))
		{
			HUD_EnemyHealthBar healthBarObject = null;
			if (_enemiesHealthBarsDictionary.TryGetValue(aiBehaviour, out healthBarObject))
			{
				_enemiesHealthBarsDictionary.Remove(aiBehaviour);
				_enemiesHealthBars[healthBarObject] = true;
				HideEnemyHealthBar(healthBarObject);
			}
		}
	}

	private enum ECoverState
	{
		NOT_COVER,
		START_ENTER_COVER,
		IN_COVER
	}
}
