/*
 * Builds the shared HUD bar: it instantiates a background prefab and shows three currency amounts,
 * the player level with a rank badge, an XP bar and a get-free-gold button. Awake looks up the
 * child objects and subscribes to PlayerData currency and level events; OnDestroy removes those
 * subscriptions. Start stretches the bar sprites and reads the store screen. The first instance
 * ever started (static flag) waits for loading to end before a PlayHaven launch call. Resuming the
 * app repeats that call and reports leaderboards and achievements when signed in.
 */
using System.Collections;
using Zenmetor.Plugins.ASocial;
using UnityEngine;

public class CommonGUI : MonoBehaviour
{
	private const string BACKGROUND_PREFAB_PATH = "Assets/Resources/GUI/Prefabs/Common/CommonGUI_lightBottom.prefab";
	
	private GameObject _backgroundObject;
	private Transform _playerRankOffset;
	private int _levelRank;
	
	private Transform _hcIconTransform;
	private PackedSprite _hcIcon;
	private SpriteText _hcText;
	
	private Transform _scIconTransform;
	private PackedSprite _scIcon;
	private SpriteText _scText;
	
	private Transform _axIconTransform;
	private PackedSprite _axIcon;
	private SpriteText _axText;
	
	private StoreScreen _storeScreen;
	
	private bool _isNeedToUpdateXpBar = true;
	/// <summary>
	/// Rank badges are loaded as PlayerRank1 to PlayerRank{MAX_PLAYER_RANK} prefabs.
	/// </summary>
	private readonly int MAX_PLAYER_RANK = 6;
	
	private readonly float SPACING = 2.0f;
	
	private static bool _firstLaunch = true;
	
	private void Awake()
	{
		_backgroundObject = Utils.LoadAndInstantiateAssetByPath(BACKGROUND_PREFAB_PATH);
		_backgroundObject.transform.parent = transform;
		_backgroundObject.transform.localPosition = new Vector3(0, 0, -100);
		
		_playerRankOffset = Utils.FindTransform(transform, "PlayerRankOffset");

		// Levels per rank, rounded; e.g. MaxLevel 60 gives 10, MaxLevel 50 gives 8.33, which
		// rounds to 8.
		_levelRank = Mathf.RoundToInt((float)Singleton.PlayerData.MaxLevel/(float)MAX_PLAYER_RANK);
		
		_hcIconTransform = Utils.FindTransform(transform, "HcIcon");
		_hcText = Utils.FindComponent<SpriteText>(transform, "HardCurrencyText");
		_hcIcon = Utils.FindComponent<PackedSprite>(transform, "HcImage");
		
		_scIconTransform = Utils.FindTransform(transform, "ScIcon");
		_scText = Utils.FindComponent<SpriteText>(transform, "SoftCurrencyText");
		_scIcon = Utils.FindComponent<PackedSprite>(transform, "ScImage");
		
		_axIconTransform = Utils.FindTransform(transform, "AxIcon");
		_axText = Utils.FindComponent<SpriteText>(transform, "AxisCurrencyText");
		_axIcon = Utils.FindComponent<PackedSprite>(transform, "AxImage");
		
		Singleton.PlayerData.AddCurrencyChangedDelegate(UpdateCurrency);
		Singleton.PlayerData.AddLevelChangedDelegate(OnLevelChanged);
		
		// Fill the display once now instead of waiting for a change event.
		UpdateCurrency();
		UpdateLevel();
		UpdateXP();
		
		UIButton addButton = Utils.FindComponent<UIButton>(gameObject, "GetFreeButton");
		if (addButton != null)
		{
			// _storeScreen is assigned in Start, so this handler relies on taps arriving only
			// after Start has run.
			GUIUtils.HookButton(addButton,
				delegate
				{
					// One-shot flag: the pending currency analytics event is sent once, then
					// cleared.
					if (GameStatistic.GetValueBool("add_button_pressed"))
					{
						GameAnalyticsKontagent.AddCurrency(GameStatistic.GetValueString("add_button_pressed_on_window"), false);
						GameStatistic.SetValue("add_button_pressed", false);
					}
					if (!TutorialHelper.IsTutorialEnded)
					{
                        GameAnalytics.TutorialStepT("Press_Button_GetFree_NN");
						GameAnalyticsKontagent.ToutorialStepCompleted("Press_Button_GetFree_NN");
					}
					GameAnalytics.GetFreeButtonPressed(_storeScreen.GetSelectedGroup().id);
					if (Utils.IsNetworkReachable())
					{
						TapjoyManager.GetFreeGold();
					}
					else
					{
						PopupWindow popup = PopupManager.CreateOKPopupWindow(string.Empty,
							Zenmetor.Localization.Strings.GetString("NO NETWORK CONNECTION"),
					    	null, false);
						popup.RemoveCurrency();
					}
				});
		}
		
		EZScreenPlacement[] ezSPs = GetComponentsInChildren<EZScreenPlacement>(true);
		foreach (EZScreenPlacement ezSP in ezSPs)
		{
			ezSP.renderCamera = Singleton.UI.UICamera;
		}
	}
	
	private void Start()
	{
		// Repeats the camera assignment from Awake, this time through the RenderCamera property
		// rather than the renderCamera field.
		EZScreenPlacement[] ezSPs = GetComponentsInChildren<EZScreenPlacement>(true);
		foreach (EZScreenPlacement ezSP in ezSPs)
		{
			ezSP.RenderCamera = Singleton.UI.UICamera;
		}
        GUIElemetsPlacement(_backgroundObject);
		_storeScreen = MapFlowScript.StoreScreen;
		if (_firstLaunch)
        {
            _firstLaunch = false;
            StartCoroutine(PlayHavenGameLaunchDelayed());
        }
	}
    
    /// <summary>
    /// Widths are world-x distances to BarRight; e.g. BarCenter at x -100 and BarRight at 300 gives
    /// BarCenter a width of 400. Lookups search inside the background prefab passed in.
    /// </summary>
    private void GUIElemetsPlacement(GameObject commonGUIObject)
    {
        Transform commonGUITransform = commonGUIObject.transform;
        Transform topLeftTransform = Utils.FindTransform(commonGUITransform, "TopLeft");
        Transform topRightTransform = Utils.FindTransform(commonGUITransform, "TopRight");
        PackedSprite barLeft = Utils.FindTransform(topRightTransform, "MoneyBarLeft").GetComponent<PackedSprite>();
        PackedSprite barCenter = Utils.FindComponent<PackedSprite>(topLeftTransform, "BarCenter");
        PackedSprite barRight = Utils.FindComponent<PackedSprite>(topRightTransform, "BarRight");        
        float distance = barRight.transform.position.x - barCenter.transform.position.x;
        barCenter.SetSize(distance, barCenter.height);
        distance = barRight.transform.position.x - barLeft.transform.position.x;
        barLeft.SetSize(distance, barLeft.height);
    }

	private void OnDestroy()
	{
		// Unsubscribing is skipped when the singleton no longer exists, e.g. when it was destroyed
		// first.
		if (Singleton.Exists)
		{
			Singleton.PlayerData.RemoveCurrencyChangedDelegate(UpdateCurrency);
			Singleton.PlayerData.RemoveLevelChangedDelegate(OnLevelChanged);
		}
		PlayHavenHelper.Abort();
	}

	/// <summary>
	/// Lays the amounts out right to left, each text's position acting as its right edge; e.g. hard
	/// text at x 100 and width 30 with a 10-wide icon puts the icon centre at 100-30-2-5 = 63 and
	/// the soft text's edge at 63-5-2 = 56.
	/// </summary>
	private void UpdateCurrency()
	{
		_hcText.Text = Utils.GetMoneyString(Singleton.PlayerData.HardCurrency);
		_scText.Text = Utils.GetMoneyString(Singleton.PlayerData.SoftCurrency);
		_axText.Text = Utils.GetMoneyString(Singleton.PlayerData.AxisCurrency);
		
		Vector3 tmpPosition = _hcIconTransform.position;
		tmpPosition.x = _hcText.transform.position.x - _hcText.TotalWidth - SPACING - _hcIcon.width / 2;
		_hcIconTransform.position = tmpPosition;
		
		tmpPosition = _scText.transform.position;
		tmpPosition.x = _hcIconTransform.position.x - _hcIcon.width / 2 - SPACING;
		_scText.transform.position = tmpPosition;
		
		tmpPosition = _scIconTransform.position;
		tmpPosition.x = _scText.transform.position.x - _scText.TotalWidth - SPACING - _scIcon.width / 2;
		_scIconTransform.position = tmpPosition;
		
		tmpPosition = _axText.transform.position;
		tmpPosition.x = _scIconTransform.position.x - _scIcon.width / 2 - SPACING;
		_axText.transform.position = tmpPosition;
		
		tmpPosition = _axIconTransform.position;
		tmpPosition.x = _axText.transform.position.x - _axText.TotalWidth - SPACING - _axIcon.width / 2;
		_axIconTransform.position = tmpPosition;
	}

	private void UpdateLevel()
	{
		var levelText = Utils.FindComponent<SpriteText>(gameObject, "LevelNumberLabel");
		levelText.Text = Utils.GetMoneyString(Singleton.PlayerData.Level);
		// Zero-based rank; e.g. with 10 levels per rank, level 1..10 is 0 and 11 is 1. Max level
		// and the rank are forced to the last rank so rounding cannot push it past MAX_PLAYER_RANK.
		int rankInterval = Mathf.Min((Singleton.PlayerData.Level - 1) / _levelRank, MAX_PLAYER_RANK - 1);
		if (Singleton.PlayerData.Level == Singleton.PlayerData.MaxLevel)
		{
			rankInterval = MAX_PLAYER_RANK - 1;
		}
		//change rank
		string namePath = "Assets/Resources/GUI/Prefabs/Common/PlayerRank";
		string totalPath = namePath + (rankInterval + 1) + ".prefab";
		// Old badges are removed first so only one badge is shown; Unity defers Destroy until the
		// end of the frame.
		foreach(Transform target in _playerRankOffset) {Destroy(target.gameObject);}
		GameObject rankObject = Utils.LoadAndInstantiateAssetByPath(totalPath);
		rankObject.transform.parent = _playerRankOffset;
		rankObject.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Called only from Awake here, so the sprite's authored width is the full-bar width; e.g. 200
	/// wide at 0.25 gives 50.
	/// </summary>
	private void UpdateXP()
	{
		if (!_isNeedToUpdateXpBar)
		{
			return;
		}
		
		// At max level both bar objects are hidden and the flag stops any further updates.
		if (Singleton.PlayerData.Level == Singleton.PlayerData.MaxLevel)
		{
			var xpBar = Utils.FindObject(gameObject, "XPBar");
			var xpBarBackground = Utils.FindObject(gameObject, "XPBarBackground");
			xpBar.SetActive(false);
			xpBarBackground.SetActive(false);
			_isNeedToUpdateXpBar = false;
			return;
		}
		
		var xpSprite = Utils.FindComponent<PackedSprite>(gameObject, "XPBar");
		var newWidth = xpSprite.width;
		var percentage = Singleton.PlayerData.NextLevelXPPercentage;
		xpSprite.SetSize(newWidth * percentage, xpSprite.height);
	}

	/// <summary>
	/// Refreshes all three amounts; delta and newCount are ignored.
	/// </summary>
	protected void OnSoftCurrencyChanged(int delta, int newCount)
	{
		UpdateCurrency();
	}
	
	protected void OnHardCurrencyChanged(int delta, int newCount)
	{
		UpdateCurrency();
	}

	/// <summary>
	/// Rebuilds the level label and rank badge; the XP bar is not refreshed here.
	/// </summary>
	protected void OnLevelChanged(int delta, int newCount)
	{
		UpdateLevel();
	}

	private void Update()
	{
		TapjoyManager.UpdateTapjoy();
	}
	
	/// <summary>
	/// Polls every 0.5 s while a Loading object exists, then launches only when the tutorial is
	/// finished.
	/// </summary>
	private IEnumerator PlayHavenGameLaunchDelayed()
	{
		while(Loading.Exist)
		{
			yield return new WaitForSeconds(.5f);
		}
		if (TutorialHelper.IsTutorialEnded)
		{
			PlayHavenHelper.GameLaunch();
		}
	}
	
	void OnApplicationPause(bool pause)
	{
		// Only on resume, and only after the tutorial and any loading are over.
		if (!pause && TutorialHelper.IsTutorialEnded && !Loading.Exist)
		{
			StartCoroutine(PlayHavenGameLaunchDelayed());
			if (PlayGameServices.IsSignedIn)
			{
				ReportLeaderboardsAndAchievements();
			}
		}
	}
	
	public static void ReportLeaderboardsAndAchievements()
	{
		SocialHelper.ReportLeaderboards();
		SocialHelper.ReportAchievements();
	}
}
