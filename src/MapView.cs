/*
 * Runs the campaign map screen. Init reads saved progress and the unlocked-campaign list, then
 * lays out every chapter button in MapChapterButtons as locked or unlocked and sets its height
 * from completion. It also queues data for a campaign-complete popup, an initial grant or a star
 * count-up animation. CheckMapBecameVisible waits until both _init and _enable are true, then
 * calls CheckAndShowNeedPopup, which opens at most one popup per call in a fixed priority order.
 * When that popup is destroyed, a callback resets _currentState and schedules another check, so
 * pending popups open one after another. Unlocked campaigns are saved under "Campaign.Unlocked" as
 * zero-based button indices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Zenmetor.Localization;
using UnityEngine;

public class MapView : MonoBehaviour
{
	/// <summary>
	/// Handlers pass this to TrimStart as a character set, so any leading M, a, p, B, u, t, o or n
	/// is stripped and digits survive: "MapButton3" becomes "3", which int.Parse turns into
	/// campaign number 3.
	/// </summary>
	private const string MAP_BUTTON_PREFIX = "MapButton";

	private const string LOCK_PAIN_EFFECT = "Assets/Resources/3D/SFX/MapEffects/fire_map_lock.prefab";

	private const string UNLOCK_PAIN_EFFECT = "Assets/Resources/3D/SFX/MapEffects/fire_map_main.prefab";

	private const string Medal1 = "Assets/Resources/GUI/MedalsImages/Medal1.png";

	private const string Medal2 = "Assets/Resources/GUI/MedalsImages/Medal2.png";

	private const string Medal3 = "Assets/Resources/GUI/MedalsImages/Medal3.png";

	private const string Medal4 = "Assets/Resources/GUI/MedalsImages/Medal4.png";

	private const string Medal5 = "Assets/Resources/GUI/MedalsImages/Medal5.png";

	/// <summary>
	/// The button at list index i stands for campaign number i + 1; every lookup here uses
	/// IndexOf(button) + 1. Handlers parse the number back out of names of the form "MapButtonN".
	/// </summary>
	public List<Transform> MapChapterButtons;

	/// <summary>
	/// Locked buttons are placed at this y. Unlocked buttons go to progress * (EndForButton -
	/// StartForButton): with 0 and -60, a half-finished campaign sits at y = -30.
	/// </summary>
	public float StartForButton;

	public float EndForButton = -60f;

	/// <summary>
	/// For each locked campaign, Init moves the whole view down by this amount and that button's
	/// text up by it. UnlockCampaignWithNumber moves the chapter button up and its text down by the
	/// same amount.
	/// </summary>
	public float LockedDeltaY = 10f;

	/// <summary>
	/// Set by EnableView. While false, CheckMapBecameVisible keeps waiting and unlock taps are
	/// ignored.
	/// </summary>
	public bool _enable;

	/// <summary>
	/// Static backing store for _campaignInfo. It is filled from the XML config on first use and
	/// then shared by all instances.
	/// </summary>
	private static List<CampaignInfo> _campaignsinfo;

	private MapFlowScript _flow;

	/// <summary>
	/// Scene name of the level that was just played, taken from WinLoseProcessor in Init.
	/// GetCampaignLastProgress leaves it out of its count when _lastStar is 0.
	/// </summary>
	private string _addingMission = string.Empty;

	/// <summary>
	/// StarsCount from the last level result. Init subtracts it from the stored star count of that
	/// level to get addedStars.
	/// </summary>
	private int _lastStar;

	/// <summary>
	/// Total stars at Init time. It is compared with each campaign's unlock threshold and fed to
	/// the reward panel.
	/// </summary>
	private int _allStars;

	/// <summary>
	/// False while Init runs and true at its end. CheckMapBecameVisible will not check for popups
	/// before then.
	/// </summary>
	private bool _init;

	/// <summary>
	/// Campaign of the mission that was just played, computed as missionNumber / 100 truncated:
	/// "mission205" gives 2. It stays 0 when there is no such mission.
	/// </summary>
	private int _addingCampaign;

	/// <summary>
	/// Static flag, reset to true on every check and in Init. It becomes false only when a check
	/// finds nothing to show, and CheckPopupUpdate exposes it.
	/// </summary>
	private static bool _checkPopupUpdate = true;

	/// <summary>
	/// Lets the endless polling coroutine start only once per instance. StopAllCoroutines in
	/// OnDestroy ends it.
	/// </summary>
	private Coroutine _dlcUpdatesCoroutine;

	/// <summary>
	/// Size given to the AngleArrowN sprite of an unlocked campaign; locked campaigns get a 0 by 0
	/// arrow.
	/// </summary>
	public float ArrowWidth = 12f;

	public float ArrowHeight = 152f;

	private CampaignView _campaignView;

	private GlobalRewardPanel _buttonReward;

	/// <summary>
	/// Per-instance cache of loaded effect prefabs keyed by asset path. OnDestroy clears it.
	/// </summary>
	private Dictionary<string, UnityEngine.Object> _prefabCache;

	/// <summary>
	/// Records which popup or animation is running. A new popup chain is picked only while this is
	/// None.
	/// </summary>
	private PopupState _currentState;

	/// <summary>
	/// Data for a pending campaign-complete popup. Init fills it with the first finished campaign
	/// whose name is not in the saved "EndedCampaigns" list. CheckAndShowNeedPopup clears it once
	/// shown and may queue the next one.
	/// </summary>
	private EndCampaignInfo _endCampaignInfo;

	/// <summary>
	/// Initial grant picked once, when "WasGranted" is unset. It is shown through the bureau unlock
	/// popup and then cleared.
	/// </summary>
	private PlayerData.InitialGrantInfo _grantInfo;

	/// <summary>
	/// First entry in ListOfStarRewards whose Stars exceeds _countLastStarWithReward. Find takes
	/// list order, so the config order decides which reward comes next.
	/// </summary>
	private StarsRewardData.StarsRewardInfo _nextInfo;

	/// <summary>
	/// Star threshold of the last reward given, read from "LastStarsReward".
	/// ShouldShowStarsRewardWindow uses it so the same threshold is not shown twice.
	/// </summary>
	private int _countLastStarWithReward;

	/// <summary>
	/// Star count-up for the campaign that was just played. IncrementProgress sets it to null when
	/// it ends, which lets the MapStarPresentation state finish.
	/// </summary>
	private InfoProgression _progressionPresentation;

	/// <summary>
	/// Zero-based indices of campaigns unlocked for good, whether by stars or by
	/// UnlockCampaignWithNumber. It is loaded and saved through StorageHelper and
	/// StorageManagerCached.
	/// </summary>
	private List<int> _unlockedCampaignsList;

	/// <summary>
	/// Controller-navigable elements built at the end of Init from the chapter buttons and
	/// _mappingInfo.
	/// </summary>
	private List<BaseControlledElement> _controlledElements = new List<BaseControlledElement>();

	/// <summary>
	/// A on any button activates it. Left and Right walk the buttons in the order 1, 5, 3, 4, 2 and
	/// stop at either end: Right from 1 goes to 5, and Left from 2 goes to 4. The list entry groups
	/// all five buttons as "mapList".
	/// </summary>
	private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>
	{
		new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "MapButton1", "MapButton1"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "MapButton2", "MapButton2"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "MapButton3", "MapButton3"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "MapButton4", "MapButton4"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "MapButton5", "MapButton5"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.Left, ControlledActions.ActionState.Down, "MapButton2", "MapButton4"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.Left, ControlledActions.ActionState.Down, "MapButton4", "MapButton3"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.Left, ControlledActions.ActionState.Down, "MapButton3", "MapButton5"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.Left, ControlledActions.ActionState.Down, "MapButton5", "MapButton1"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.Right, ControlledActions.ActionState.Down, "MapButton1", "MapButton5"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.Right, ControlledActions.ActionState.Down, "MapButton5", "MapButton3"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.Right, ControlledActions.ActionState.Down, "MapButton3", "MapButton4"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.Right, ControlledActions.ActionState.Down, "MapButton4", "MapButton2"),
		new ControllerManager.ListMappingInfo("mapList", new List<string> { "MapButton1", "MapButton2", "MapButton3", "MapButton4", "MapButton5" })
	};

	/// <summary>
	/// Loads the campaign config on first access, then keeps returning the same list.
	/// </summary>
	private static List<CampaignInfo> _campaignInfo
	{
		get
		{
			if (_campaignsinfo == null)
			{
				_campaignsinfo = GetCampaignsInfo();
			}
			return _campaignsinfo;
		}
	}

	/// <summary>
	/// Loads each path at most once per instance. A null result is stored as well, so a later call
	/// returns the cached value instead of loading again.
	/// </summary>
	private UnityEngine.Object GetPrefabFromCache(string prefabName)
	{
		if (_prefabCache == null)
		{
			_prefabCache = new Dictionary<string, UnityEngine.Object>();
		}
		UnityEngine.Object value;
		if (!_prefabCache.TryGetValue(prefabName, out value))
		{
			value = Utils.LoadAssetByPath(prefabName);
			_prefabCache.Add(prefabName, value);
		}
		return value;
	}

	/// <summary>
	/// Asks the store for owned items unless the bureau group is already unlocked, marks the map as
	/// shown and resumes Tapjoy. It then calls CheckForUpdates every 20 seconds and ignores the
	/// result, until the coroutine is stopped.
	/// </summary>
	private IEnumerator CheckForTheDLCUpdates()
	{
		if (!Singleton.ShopData.IsBureauGroupUnlocked())
		{
			Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.QueryOwnedItems();
		}
		TapjoyManager.mapHasBeenShowed = true;
		TapjoyManager.Resume();
		while (true)
		{
			Zenmetor.DynamicContentPipeline.DynamicContent.CheckForUpdates();
			yield return new WaitForSeconds(20f);
		}
	}

	/// <summary>
	/// False after the most recent check reached the final branch with no popup to show.
	/// </summary>
	public static bool CheckPopupUpdate
	{
		get
		{
			return _checkPopupUpdate;
		}
	}

	/// <summary>
	/// In the None state, opens the first matching popup in this order: forced-quit,
	/// dynamic-content warning, recommended update, level-up, daily bonus, one-time prize, store
	/// season, campaign win, star count-up, stars reward, bureau unlock or grant, top-secret
	/// reward, mystery box. In LevelUp it may add the rate-me window. In MapStarPresentation it
	/// polls until the animation is done. Other states do nothing until the open popup's destroy
	/// callback resets the state.
	/// </summary>
	private void CheckAndShowNeedPopup()
	{
		_checkPopupUpdate = true;
		if (_currentState == PopupState.None)
		{
			PopupWindow popupWindow = null;
			// A forced quit returns at once, without setting a state or registering a destroy
			// callback, so this path schedules no further checks.
			if (ForcedUpdate.NeedToQuit())
			{
				popupWindow = PopupManager.CreateForcedUpdateQuitWindow();
				return;
			}
			else if (Zenmetor.DynamicContentPipeline.DynamicContent.CheckForUpdates())
			{
				// With a dynamic-content warning open, the recommended-update branch is skipped on
				// this pass.
				popupWindow = PopupManager.CreateCheckUpdateWarningWindow();
				_currentState = PopupState.DynamicContent;
			}
			else
			{
				// This starts the endless 20-second polling coroutine the first time this branch
				// runs with no popup pending.
				if (_dlcUpdatesCoroutine == null)
				{
					_dlcUpdatesCoroutine = StartCoroutine(CheckForTheDLCUpdates());
				}
				if (ForcedUpdate.NeedToUpdate() && PopupManager.CanShowForcedUpdateRecommendWindow)
				{
					popupWindow = PopupManager.CreateForcedUpdateRecommendWindow();
					_currentState = PopupState.RecommendedForceUpdate;
				}
			}
			// Reached on every None-state pass except the forced-quit one.
			Zenmetor.Plugins.AAds.SessionMFacade.ShowAchievement();
			if (popupWindow == null)
			{
				// The LevelUp state is set even if no window came back. The re-check 0.5 s later
				// lands in the LevelUp branch below and may show the rate-me popup.
				if (GUIUtils.ShouldShowLevelUpScreen())
				{
					LevelUpScreen levelUpScreen = PopupManager.CreateLevelUpWindow();
					if (levelUpScreen != null)
					{
						popupWindow = levelUpScreen.transform.parent.GetComponent<PopupWindow>();
					}
					_currentState = PopupState.LevelUp;
					StartCoroutine(CheckMapBecameVisible(0.5f));
				}
				else
				{
					DailyBonusRewards.DailyBonusRewardItem pendingDailyBonusReward = DailyBonusHelper.GetPendingDailyBonusReward();
					// The daily bonus, one-time prize and store-season popups all require at least
					// two passed levels.
					if (pendingDailyBonusReward != null && Singleton.LevelProgression.PassedLevelsCount >= 2)
					{
						PopupDailyBonus popupDailyBonus = PopupManager.CreateDailyBonusWindow(pendingDailyBonusReward.ActualDay);
						if (popupDailyBonus != null)
						{
							popupWindow = popupDailyBonus.transform.parent.GetComponent<PopupWindow>();
						}
						_currentState = PopupState.DailyBonus;
					}
					else
					{
						OneTimePrizeInfo oneTimePrize = Singleton.GetOneTimePrize();
						if (oneTimePrize != null && Singleton.LevelProgression.PassedLevelsCount >= 2)
						{
							PopupOneTimePrize popupOneTimePrize = PopupManager.CreateOneTimePrizeWindow(oneTimePrize, false);
							if (popupOneTimePrize != null)
							{
								popupWindow = popupOneTimePrize.transform.parent.GetComponent<PopupWindow>();
							}
							_currentState = PopupState.OneTimePrize;
							// Setting this statistic to 1 blocks the store-season popup below,
							// which requires the value to be 0.
							GameStatistic.SetValue("OneTimePrize", 1);
						}
						else
						{
							OneTimePrizeInfo storeInfoSeason = Singleton.GetStoreInfoSeason();
							if (storeInfoSeason != null && GameStatistic.GetValueInt("OneTimePrize") == 0 && Singleton.LevelProgression.PassedLevelsCount >= 2)
							{
								PopupOneTimePrize popupOneTimePrize2 = PopupManager.CreateOneTimePrizeWindow(storeInfoSeason, true);
								if (popupOneTimePrize2 != null)
								{
									popupWindow = popupOneTimePrize2.transform.parent.GetComponent<PopupWindow>();
								}
								_currentState = PopupState.StoreSeasonInfo;
							}
							else if (ShouldShowCampaignWinScreen())
							{
								// Shows the queued campaign-complete data and then looks for the
								// next finished campaign whose name is not in "EndedCampaigns".
								// The break keeps at most one queued. The search is skipped when
								// the saved list already has one entry per button.
								PopupEndCampaign popupEndCampaign = PopupManager.CreateEndCampaignWindow(_endCampaignInfo);
								if (popupEndCampaign != null)
								{
									popupWindow = popupEndCampaign.transform.parent.GetComponent<PopupWindow>();
								}
								_currentState = PopupState.CampaignWin;
								_endCampaignInfo = null;
								List<string> endedCampaigns = StorageHelper.ReadXml<List<string>>("EndedCampaigns", new List<string>());
								if (endedCampaigns.Count != MapChapterButtons.Count)
								{
									foreach (Transform mapChapterButton in MapChapterButtons)
									{
										int indexOfBtn = MapChapterButtons.IndexOf(mapChapterButton);
										if (GetCampaignProgress(indexOfBtn + 1) >= 1f)
										{
											string campaignId = Utils.FindTransform(mapChapterButton, "CampaignName").GetComponent<LocalizationComponent>().Id;
											if (endedCampaigns.Find((string end) => end == campaignId) == null)
											{
												_endCampaignInfo = new EndCampaignInfo();
												_endCampaignInfo.CampaignName = campaignId;
												CampaignInfo campaignInfo = _campaignInfo.Find((CampaignInfo campa) => campa.Number == indexOfBtn + 1);
												_endCampaignInfo.CompleteReward = ((campaignInfo != null) ? campaignInfo.CompleteReward : 0);
												if (campaignInfo != null)
												{
													_endCampaignInfo.CurrencyReward = campaignInfo.CurrencyReward;
												}
												_endCampaignInfo.RecievedStars = _campaignView.GetCampaignStarProgress(indexOfBtn + 1);
												_endCampaignInfo.MaxStars = _campaignView.GetCampaignStarMax(indexOfBtn + 1);
												break;
											}
										}
									}
								}
							}
							else if (ShouldShowProgressionPresentation())
							{
								// Plays the star count-up over 1.5 s without opening a popup
								// window, so no destroy callback is set. The 1 s re-check runs the
								// MapStarPresentation branch, which keeps re-checking every second
								// until IncrementProgress clears _progressionPresentation.
								StartCoroutine(IncrementProgress(_progressionPresentation, 1.5f));
								_currentState = PopupState.MapStarPresentation;
								StartCoroutine(CheckMapBecameVisible(1f));
							}
							else if (ShouldShowStarsRewardWindow())
							{
								PopupStarsReward popupStarsReward = PopupManager.CreateRewardWindow(_nextInfo);
								if (popupStarsReward != null)
								{
									popupWindow = popupStarsReward.transform.parent.GetComponent<PopupWindow>();
								}
								_currentState = PopupState.StarsReward;
								// When the reward window closes, the last-rewarded threshold is
								// read again and the next reward is recomputed. Setting _nextInfo
								// to null right after this keeps the same reward from matching
								// again while the window is open.
								popupWindow.AddOnDestroyDelegate(delegate
								{
									_countLastStarWithReward = StorageHelper.ReadXml("LastStarsReward", 0);
									_nextInfo = _buttonReward.GetComponent<StarsRewardData>().ListOfStarRewards.Find((StarsRewardData.StarsRewardInfo inf) => inf.Stars > _countLastStarWithReward);
								});
								_nextInfo = null;
							}
							else if (GUIUtils.ShouldShowUnlockBureauWindow() || ShouldShowInitialGrantScreen())
							{
								// _grantInfo is cleared after the window is created, so the
								// initial grant can only be shown once.
								GameStatistic.SetValue("ShowBureau", 1);
								PopupBureauUnlock popupBureauUnlock = PopupManager.CreateUnlockBureauWindow(_grantInfo);
								if (popupBureauUnlock != null)
								{
									popupWindow = popupBureauUnlock.transform.parent.GetComponent<PopupWindow>();
								}
								_currentState = PopupState.UnlockBureau;
								_grantInfo = null;
							}
							else if (GUIUtils.ShouldShowPrizeForTestBureauWindow())
							{
								PopupBureauUnlock popupBureauUnlock2 = PopupManager.CreateUnlockBureauWindow(null);
								if (popupBureauUnlock2 != null)
								{
									popupWindow = popupBureauUnlock2.transform.parent.GetComponent<PopupWindow>();
								}
								_currentState = PopupState.TopSecretMissionReward;
							}
							else
							{
								InventoryShopItem lostItem = PopupMisteryBox.GetLostItem();
								if (lostItem != null)
								{
									PopupMisteryBox popupMisteryBox = PopupManager.CreateMisteryBoxWindow(MisteryBoxPopupState.PRELOTERY, lostItem, null);
									if (popupMisteryBox != null)
									{
										popupWindow = popupMisteryBox.transform.parent.GetComponent<PopupWindow>();
									}
									_currentState = PopupState.MisteryBox;
								}
								else
								{
									// Nothing is left to show. The public flag turns false and any
									// ButtonFlowCreate in the scene has its last spy-check time
									// cleared.
									_checkPopupUpdate = false;
									ButtonFlowCreate buttonFlowCreate = FindObjectOfType(typeof(ButtonFlowCreate)) as ButtonFlowCreate;
									if (buttonFlowCreate != null)
									{
										buttonFlowCreate.ClearLastCheckSpyTime();
									}
								}
							}
						}
					}
				}
			}
			// This callback is what chains the popups: closing a window resets the state and, if
			// this MapView has not been destroyed (the bool cast on a Unity object), schedules the
			// next check after 0.3 s.
			if (popupWindow != null)
			{
				popupWindow.AddOnDestroyDelegate(delegate
				{
					_currentState = PopupState.None;
					if ((bool)this)
					{
						StartCoroutine(CheckMapBecameVisible(0.3f));
					}
				});
				GameMessenger.Send(GameMessenger.Messages.NeedClosePopup, popupWindow);
			}
		}
		else if (_currentState == PopupState.LevelUp)
		{
			// Rate-me is offered only on Google, Amazon and "samsung" build types. The state stays
			// LevelUp until the level-up window's destroy callback resets it.
			if (AJavaTools.Properties.IsBuildGoogle() || AJavaTools.Properties.IsBuildAmazon() || AJavaTools.Properties.GetBuildType() == "samsung")
			{
				if (RateMePopupWindow.ShouldShow())
				{
					PopupManager.CreateRateMeWindow();
				}
			}
		}
		else if (_currentState == PopupState.MapStarPresentation)
		{
			// The count-up is finished once IncrementProgress has cleared
			// _progressionPresentation. Until then the state stays and the loop keeps polling
			// every second.
			if (!ShouldShowProgressionPresentation())
			{
				_currentState = PopupState.None;
			}
			StartCoroutine(CheckMapBecameVisible(1f));
		}
	}

	/// <summary>
	/// Waits until the view is both initialized and enabled, waits the delay, then waits again for
	/// _enable in case the view was disabled during the delay. Several of these may be pending at
	/// once; the _currentState check in CheckAndShowNeedPopup stops a second popup chain from
	/// starting while one is tracked.
	/// </summary>
	private IEnumerator CheckMapBecameVisible(float delayTime)
	{
		while (!_enable || !_init)
		{
			yield return null;
		}
		yield return new WaitForSeconds(delayTime);
		while (!_enable)
		{
			yield return null;
		}
		CheckAndShowNeedPopup();
	}

	private bool ShouldShowInitialGrantScreen()
	{
		return _grantInfo != null;
	}

	private bool ShouldShowCampaignWinScreen()
	{
		return _endCampaignInfo != null;
	}

	private bool ShouldShowProgressionPresentation()
	{
		// A count-up with equal start and end values has nothing to animate, so it does not count.
		return _progressionPresentation != null && _progressionPresentation.endValue - _progressionPresentation.startValue != 0;
	}

	private bool ShouldShowStarsRewardWindow()
	{
		// All three conditions must hold: a next reward exists, the player has enough stars for
		// it, and that threshold is not the one already rewarded.
		return _nextInfo != null && _allStars >= _nextInfo.Stars && _countLastStarWithReward != _nextInfo.Stars;
	}

	/// <summary>
	/// Order matters. Flags are reset, the one-time grant and top-secret flags are seeded, and the
	/// first popup check is scheduled (it waits on _init). Then the last level result is used up,
	/// every chapter button is laid out, the reward panel is set and the unlocked list is saved.
	/// Only after that does _init become true so popups can appear, followed by achievement
	/// reporting and the controller mapping.
	/// </summary>
	public void Init()
	{
		List<StringControlledElement> elements = new List<StringControlledElement>();
		_checkPopupUpdate = true;
		_init = false;
		List<string> endedCampaigns = StorageHelper.ReadXml("EndedCampaigns", new List<string>());
		Shader.SetGlobalVector("_LightingMultiplying", new Vector4(1f, 1f, 1f, 2f));
		if (_grantInfo == null)
		{
			bool grantFlag = StorageHelper.ReadBool("WasGranted", false);
			if (!grantFlag)
			{
				int maxReward = 0;
				// Picks the passed mission with the highest CompleteReward. Because the comparison
				// is strict, the earlier entry wins a tie: rewards of 50 and 100 on two passed
				// missions select the 100 one. "WasGranted" is written even when nothing
				// qualifies, so this runs once per save.
				foreach (PlayerData.InitialGrantInfo initialGrantsInfo in Singleton.PlayerData.InitialGrantsInfo)
				{
					if (Singleton.LevelProgression.GetPassedByName(string.Format("mission{0}", initialGrantsInfo.MissionNumber)) != null && initialGrantsInfo.CompleteReward > maxReward)
					{
						_grantInfo = initialGrantsInfo;
						maxReward = initialGrantsInfo.CompleteReward;
					}
				}
				StorageManagerCached.WriteCached("WasGranted", true);
			}
			// Read returns an object that is null when the key is absent. The general flag is
			// copied to the mission-specific key for UnlockBureauMissionWin only if that key does
			// not exist yet.
			object playingTopSecret = StorageManagerCached.Read<bool>("IsPlayingTopSecretMission");
			if (playingTopSecret != null)
			{
				object playingWinMission = StorageManagerCached.Read<bool>(string.Format("IsPlayingTopSecretMission.mission" + Singleton.PlayerData.UnlockBureauMissionWin));
				if (playingWinMission == null)
				{
					StorageManagerCached.WriteCached(string.Format("IsPlayingTopSecretMission.mission" + Singleton.PlayerData.UnlockBureauMissionWin), (bool)playingTopSecret);
				}
			}
			// Every level that has a tree position and a top-secret weapon id gets its
			// IsPlayingTopSecretMission key set to false if missing. WithNewTopSecretMissions
			// reads these keys.
			List<LevelBuilderUtility.LevelDescription> topSecretLevels = new List<LevelBuilderUtility.LevelDescription>(MapFlowScript.LevelDescriptions);
			topSecretLevels.RemoveAll((LevelBuilderUtility.LevelDescription lev) => lev.levelInfo.TreePosition == null || lev.levelInfo.IdTopSecretWeapon == string.Empty || lev.levelInfo.IdTopSecretWeapon == null);
			foreach (LevelBuilderUtility.LevelDescription level in topSecretLevels)
			{
				object playingFlag = StorageManagerCached.Read<bool>(string.Format("IsPlayingTopSecretMission." + level.levelName));
				if (playingFlag == null)
				{
					StorageManagerCached.WriteCached(string.Format("IsPlayingTopSecretMission." + level.levelName), false);
				}
			}
		}
		_flow = MapFlowScript.MapFlow;
		LoadUnlockedCampaigns();
		int addedStars = 0;
		_addingCampaign = 0;
		// With a loading screen present, the first popup check waits for the loading screen to
		// finish.
		Loading loading = FindObjectOfType(typeof(Loading)) as Loading;
		if (loading != null)
		{
			loading.SetPostLoadingEndDelegate(delegate
			{
				StartCoroutine(CheckMapBecameVisible(0f));
			});
		}
		else
		{
			StartCoroutine(CheckMapBecameVisible(0f));
		}
		// The last level result is used once and then set to null, so opening the map again does
		// not repeat the star animation.
		if (WinLoseProcessor.LastLevelProgression != null)
		{
			LevelProgressionInformation passedByName = Singleton.LevelProgression.GetPassedByName(WinLoseProcessor.LastLevelProgression.SceneName);
			_lastStar = WinLoseProcessor.LastLevelProgression.StarsCount;
			_addingMission = WinLoseProcessor.LastLevelProgression.SceneName;
			if (passedByName != null && WinLoseProcessor.LastLevelProgression.SceneName.Contains("mission"))
			{
				addedStars = passedByName.StarsCount - _lastStar;
				// TrimStart with the letters of "mission" removes the prefix: "mission205" becomes
				// "205". int.Parse throws if what remains is not a number.
				int missionNumber = int.Parse(WinLoseProcessor.LastLevelProgression.SceneName.TrimStart("mission".ToCharArray()));
				_addingCampaign = (int)((float)missionNumber / 100f);
			}
			WinLoseProcessor.LastLevelProgression = null;
		}
		_campaignView = FindObjectOfType(typeof(CampaignView)) as CampaignView;
		_allStars = Singleton.LevelProgression.GetStarsCount();
		foreach (Transform btn in MapChapterButtons)
		{
			int indexOfBtn = MapChapterButtons.IndexOf(btn);
			Transform lockedTransform = Utils.FindTransform(btn, "Locked");
			PackedSprite packedSprite = null;
			if (lockedTransform != null)
			{
				packedSprite = Utils.FindTransform(lockedTransform, "lock").GetComponent<PackedSprite>();
			}
			bool isLocked = true;
			// A button counts as unlocked if its zero-based index is in the saved list; otherwise
			// only stars can unlock it below.
			if (_unlockedCampaignsList != null)
			{
				foreach (int unlockedCampaign in _unlockedCampaignsList)
				{
					if (unlockedCampaign == indexOfBtn)
					{
						isLocked = false;
					}
				}
			}
			CampaignInfo campaignInfo = _campaignInfo.Find((CampaignInfo campa) => campa.Number == indexOfBtn + 1);
			int starsForUnlock = (campaignInfo != null) ? campaignInfo.StarsForUnlock : 0;
			// Unlocked when the star total meets the threshold or the index was saved before. A
			// campaign missing from the config has a threshold of 0 and is always unlocked. A
			// campaign unlocked by stars for the first time is reported to analytics and added to
			// the list, and SaveUnlockedCampaigns stores it after the loop.
			if (_allStars >= starsForUnlock || !isLocked)
			{
				UIButton[] buttons = btn.GetComponentsInChildren<UIButton>();
				foreach (UIButton button in buttons)
				{
					button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
					button.AddInputDelegate(OnMapChapterButtonInput);
					elements.Add(new StringControlledElement(btn.name, button));
				}
				if (isLocked)
				{
					string number = ((campaignInfo != null) ? campaignInfo.Number.ToString() : "unknown");
					GameAnalytics.CampaignUnlockedStars(number, indexOfBtn + 1);
					GameAnalyticsKontagent.CampaingUnlocked(number, 0, true);
					_unlockedCampaignsList.Add(indexOfBtn);
				}
				if (lockedTransform != null)
				{
					UnityEngine.Object.Destroy(packedSprite);
					UnityEngine.Object.Destroy(lockedTransform.gameObject);
					packedSprite = null;
					lockedTransform = null;
				}
			}
			else
			{
				// On a locked campaign every button except the one named "Locked" is disabled.
				// That one opens the unlock offer. All of them are still registered for controller
				// navigation.
				UIButton[] buttons = btn.GetComponentsInChildren<UIButton>();
				foreach (UIButton button in buttons)
				{
					if (button.name != "Locked")
					{
						button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
					}
					else
					{
						button.AddInputDelegate(OnUnlockButtonInput);
					}
					elements.Add(new StringControlledElement(btn.name, button));
				}
			}
			Transform textTransform = Utils.FindTransform(btn, "Text");
			Transform starTextTransform = Utils.FindTransform(textTransform, "StarText");
			UIButton starButton = Utils.FindTransform(starTextTransform, "Star").GetComponent<UIButton>();
			SpriteText starValueText = Utils.FindTransform(starTextTransform, "Value").GetComponent<SpriteText>();
			SpriteText unlockText = Utils.FindTransform(btn, "UnlockText").GetComponent<SpriteText>();
			Transform painTransform = Utils.FindTransform(btn, "Pain");
			float campaignProgress = GetCampaignProgress(indexOfBtn + 1);
			// The locked look: the name at 30% opacity, the required star count with "TO UNLOCK",
			// a lock effect 8 units up at 0.7 scale, a hidden arrow and the button placed at
			// StartForButton.
			if (starsForUnlock > _allStars && isLocked)
			{
				Color color = Color.white;
				color.a = 0.3f;
				Utils.InitSpriteTextColor(btn, "Text/CampaignName", color);
				starValueText.Text = string.Format("{0}", starsForUnlock);
				starValueText.gameObject.GetComponent<TextScale>().Scale();
				unlockText.Text = string.Format("{0}", Strings.GetString("TO UNLOCK"));
				unlockText.gameObject.GetComponent<TextScale>().Scale();
				UnityEngine.Object lockPrefab = GetPrefabFromCache("Assets/Resources/3D/SFX/MapEffects/fire_map_lock.prefab");
				GameObject lockEffect = UnityEngine.Object.Instantiate(lockPrefab) as GameObject;
				lockEffect.transform.parent = painTransform;
				lockEffect.transform.localPosition = Vector3.up * 8f;
				lockEffect.transform.localScale = Vector3.one * 0.7f;
				starButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				Utils.FindComponent<SimpleSpriteAutoSized>(base.transform, string.Format("AngleArrow{0}", indexOfBtn + 1)).SetSize(0f, 0f);
				btn.localPosition = new Vector3(0f, StartForButton, btn.localPosition.z);
				// Star icon, a 1-unit gap and the value text are placed side by side, and the
				// group is moved left by half its width to centre it. Star width 20 and text width
				// 30 put the star at 10 and the text at 36, for a total of 51, so StarText goes to
				// x = -25.5.
				float offset = 0f;
				if (starButton != null)
				{
					offset += starButton.width / 2f;
					starButton.transform.localPosition = Vector3.right * offset;
					offset += starButton.width / 2f + 1f;
				}
				offset += (float)starValueText.TotalWidth / 2f;
				starValueText.transform.localPosition = Vector3.right * offset;
				offset += (float)starValueText.TotalWidth / 2f;
				starTextTransform.localPosition = new Vector3(0f - offset / 2f, starTextTransform.localPosition.y, starTextTransform.localPosition.z);
				// The shift applies once per locked button, so with two locked campaigns the whole
				// view ends up 2 * LockedDeltaY lower.
				base.transform.localPosition -= Vector3.up * LockedDeltaY;
				textTransform.localPosition += Vector3.up * LockedDeltaY;
			}
			else
			{
				unlockText.Text = string.Empty;
				Utils.InitSpriteTextColor(btn, "Text/CampaignName", Color.white);
				int starProgress = _campaignView.GetCampaignStarProgress(indexOfBtn + 1);
				int starMax = _campaignView.GetCampaignStarMax(indexOfBtn + 1);
				// For the campaign just played, the label starts at the count before the new stars
				// and a count-up is recorded. With 14 stars now and 3 added, it shows 11 and
				// IncrementProgress later counts up to 14.
				if (indexOfBtn + 1 == _addingCampaign)
				{
					starProgress -= addedStars;
					_progressionPresentation = new InfoProgression();
					_progressionPresentation.campaignNumber = _addingCampaign;
					_progressionPresentation.startValue = starProgress;
					_progressionPresentation.endValue = starProgress + addedStars;
					_progressionPresentation.locked = false;
					_progressionPresentation.starFlag = starTextTransform;
					_progressionPresentation.star = starButton;
					_progressionPresentation.stext = starValueText;
					_progressionPresentation.starMax = starMax;
				}
				starValueText.Text = string.Format(Strings.GetString("STARSOF"), starProgress, starMax);
				starValueText.gameObject.GetComponent<TextScale>().Scale();
				UnityEngine.Object unlockPrefab = GetPrefabFromCache("Assets/Resources/3D/SFX/MapEffects/fire_map_main.prefab");
				GameObject unlockEffect = UnityEngine.Object.Instantiate(unlockPrefab) as GameObject;
				unlockEffect.transform.parent = painTransform;
				unlockEffect.transform.localPosition = Vector3.zero;
				unlockEffect.transform.localScale = Vector3.one * 0.7f;
				starButton.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
				Utils.FindComponent<SimpleSpriteAutoSized>(base.transform, string.Format("AngleArrow{0}", indexOfBtn + 1)).SetSize(ArrowWidth, ArrowHeight);
				// When stars were added, the button starts at its height before this result, so
				// IncrementProgress can slide it to the current height.
				if (addedStars == 0)
				{
					float yPos = campaignProgress * (EndForButton - StartForButton);
					btn.localPosition = new Vector3(0f, yPos, btn.localPosition.z);
				}
				else
				{
					float campaignLastProgress = GetCampaignLastProgress(indexOfBtn + 1);
					float lastYPos = campaignLastProgress * (EndForButton - StartForButton);
					btn.localPosition = new Vector3(0f, lastYPos, btn.localPosition.z);
				}
				float offset = 0f;
				if (starButton != null)
				{
					offset += starButton.width / 2f;
					starButton.transform.localPosition = Vector3.right * offset;
					offset += starButton.width / 2f + 1f;
				}
				offset += (float)starValueText.TotalWidth / 2f;
				starValueText.transform.localPosition = Vector3.right * offset;
				offset += (float)starValueText.TotalWidth / 2f;
				starTextTransform.localPosition = new Vector3(0f - offset / 2f, starTextTransform.localPosition.y, starTextTransform.localPosition.z);
			}
			// The PLAY label is centred at x = 0. If the lock sprite still exists (a locked
			// campaign), the lock and label are then centred as a pair: lock width 10 and text
			// width 20 put them at -11 and 10.
			SpriteText spriteText = Utils.FindComponent<SpriteText>(btn, "ButtonText");
			spriteText.Text = Strings.GetString("PLAY");
			TextScale textScale = spriteText.gameObject.GetComponent<TextScale>();
			if (textScale != null)
			{
				textScale.Scale();
			}
			spriteText.transform.localPosition = new Vector3(0f, spriteText.transform.localPosition.y, spriteText.transform.localPosition.z);
			if (packedSprite != null)
			{
				float lockOffset = 0f;
				lockOffset += packedSprite.width / 2f;
				packedSprite.transform.localPosition = new Vector3(lockOffset, packedSprite.transform.localPosition.y, packedSprite.transform.localPosition.z);
				lockOffset += packedSprite.width / 2f;
				lockOffset += 1f;
				lockOffset += (float)spriteText.TotalWidth / 2f;
				spriteText.transform.localPosition = new Vector3(lockOffset, spriteText.transform.localPosition.y, spriteText.transform.localPosition.z);
				lockOffset += (float)spriteText.TotalWidth / 2f;
				packedSprite.transform.localPosition -= Vector3.right * lockOffset / 2f;
				spriteText.transform.localPosition -= Vector3.right * lockOffset / 2f;
			}
			// Only the first finished campaign not yet in "EndedCampaigns" is queued, because
			// _endCampaignInfo is checked for null first.
			if (_endCampaignInfo == null && campaignProgress >= 1f)
			{
				string campaignId = Utils.FindTransform(btn, "CampaignName").GetComponent<LocalizationComponent>().Id;
				if (endedCampaigns.Find((string end) => end == campaignId) == null)
				{
					_endCampaignInfo = new EndCampaignInfo();
					_endCampaignInfo.CampaignName = campaignId;
					_endCampaignInfo.CompleteReward = ((campaignInfo != null) ? campaignInfo.CompleteReward : 0);
					if (campaignInfo != null)
					{
						_endCampaignInfo.CurrencyReward = campaignInfo.CurrencyReward;
					}
					_endCampaignInfo.RecievedStars = _campaignView.GetCampaignStarProgress(indexOfBtn + 1);
					_endCampaignInfo.MaxStars = _campaignView.GetCampaignStarMax(indexOfBtn + 1);
				}
			}
			// The medal is shown only for a fully finished campaign, and its texture is chosen by
			// button index 0 to 4. A different index keeps the sprite's current texture.
			Transform medals = Utils.FindTransform(btn, "Medals");
			if (medals != null)
			{
				SimpleSpriteAutoSized medalSprite = medals.GetComponentInChildren<SimpleSpriteAutoSized>();
				if ((bool)medalSprite && campaignProgress >= 1f)
				{
					medals.gameObject.SetActive(true);
					string medalPath = string.Empty;
					switch (indexOfBtn)
					{
					case 0:
						medalPath = "Assets/Resources/GUI/MedalsImages/Medal1.png";
						break;
					case 1:
						medalPath = "Assets/Resources/GUI/MedalsImages/Medal2.png";
						break;
					case 2:
						medalPath = "Assets/Resources/GUI/MedalsImages/Medal3.png";
						break;
					case 3:
						medalPath = "Assets/Resources/GUI/MedalsImages/Medal4.png";
						break;
					case 4:
						medalPath = "Assets/Resources/GUI/MedalsImages/Medal5.png";
						break;
					}
					if (medalPath != string.Empty)
					{
						medalSprite.GetComponent<Renderer>().material.SetTexture("_MainTex", Utils.LoadAssetByPath(medalPath) as Texture);
					}
				}
				else
				{
					medals.gameObject.SetActive(false);
				}
			}
			// Adds a half-scale "new" badge under BadgeOffset when the campaign has a passed
			// top-secret mission whose weapon is still not equippable.
			if (WithNewTopSecretMissions(indexOfBtn + 1))
			{
				Transform badgeOffset = btn.FindChild("BadgeOffset");
				GameObject badge = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/NewBadge.prefab");
				badge.transform.parent = badgeOffset;
				badge.transform.localPosition = Vector3.zero;
				badge.transform.localScale = Vector3.one * 0.5f;
				TextScale[] badgeTextScales = badge.GetComponentsInChildren<TextScale>();
				foreach (TextScale badgeTextScale in badgeTextScales)
				{
					badgeTextScale.Scale();
				}
				Utils.SetLayerToRenderers(badge, Const.GUILayer);
			}
		}
		// The reward panel is looked up only once per instance.
		if (_buttonReward == null)
		{
			_buttonReward = (FindObjectOfType(typeof(GlobalRewardPanel)) as GlobalRewardPanel);
		}
		// While a count-up is pending, the panel starts from the total before the new stars: 40 -
		// (14 - 11) = 37. _nextInfo is then computed by IncrementProgress when the animation ends.
		if (addedStars != 0 && _progressionPresentation != null)
		{
			_buttonReward.Init(_allStars - _progressionPresentation.endValue + _progressionPresentation.startValue);
		}
		else
		{
			_countLastStarWithReward = StorageHelper.ReadXml("LastStarsReward", 0);
			_nextInfo = _buttonReward.GetComponent<StarsRewardData>().ListOfStarRewards.Find((StarsRewardData.StarsRewardInfo inf) => inf.Stars > _countLastStarWithReward);
			_buttonReward.Init(_allStars);
		}
		// Saved after the loop so campaigns unlocked by stars during this Init are kept.
		SaveUnlockedCampaigns();
		_init = true;
		// Progress of campaigns 1 to 5 is passed in a fixed order, whatever the number of buttons.
		Singleton.AchievementsManager.CampaignsPassed(GetCampaignProgress(1), GetCampaignProgress(2), GetCampaignProgress(3), GetCampaignProgress(4), GetCampaignProgress(5));
		Singleton.AchievementsManager.Aquire();
		Singleton.AchievementsManager.TriggerCampaignsPassed(GetCampaignProgress(1), GetCampaignProgress(2), GetCampaignProgress(3), GetCampaignProgress(4), GetCampaignProgress(5));
		Singleton.AchievementsManager.TriggerAchievementsUnlocked();
		// The controller mapping is replaced only when at least one button was registered.
		if (elements != null && elements.Count > 0)
		{
			_controlledElements = ControllerManager.ParseListToControlledElements(elements, _mappingInfo);
		}
	}

	/// <summary>
	/// Interpolates linearly over longTime seconds of Time.time, using fraction t = 1 - remaining /
	/// duration. With 11 to 14 stars at t = 0.5 the value is 12.5 and is shown as 12. The label,
	/// button height, reward panel and star layout change only for an unlocked count-up of
	/// _addingCampaign. At the end the final values are set, the next star reward is recomputed and
	/// the count-up is cleared.
	/// </summary>
	private IEnumerator IncrementProgress(InfoProgression progression, float longTime)
	{
		float yposE = 0f;
		float yposS = 0f;
		Vector3 endPos = Vector3.zero;
		Vector3 staPos = Vector3.zero;
		if (!progression.locked)
		{
			yposE = GetCampaignProgress(progression.campaignNumber) * (EndForButton - StartForButton);
			endPos = new Vector3(0f, yposE, MapChapterButtons[progression.campaignNumber - 1].localPosition.z);
			yposS = GetCampaignLastProgress(progression.campaignNumber) * (EndForButton - StartForButton);
			staPos = new Vector3(0f, yposS, MapChapterButtons[progression.campaignNumber - 1].localPosition.z);
		}
		float dliTime = longTime;
		longTime += Time.time;
		while (Time.time < longTime)
		{
			// A locked count-up adds 1 to the interpolated value.
			float start = (float)progression.startValue + (1f - (longTime - Time.time) / dliTime) * (float)(progression.endValue - progression.startValue) + (progression.locked ? 1 : 0);
			if (!progression.locked && progression.campaignNumber == _addingCampaign)
			{
				progression.stext.Text = string.Format(Strings.GetString("STARSOF"), (int)start, progression.starMax);
				if (staPos != endPos)
				{
					Vector3 position = staPos + (1f - (longTime - Time.time) / dliTime) * (endPos - staPos);
					MapChapterButtons[progression.campaignNumber - 1].localPosition = position;
				}
				_buttonReward.Init(_allStars - progression.endValue + (int)start);
				float width = 0f;
				if (progression.star != null)
				{
					width += progression.star.width / 2f;
					progression.star.transform.localPosition = Vector3.right * width;
					width += progression.star.width / 2f + 1f;
				}
				width += (float)progression.stext.TotalWidth / 2f;
				progression.stext.transform.localPosition = Vector3.right * width;
				width += (float)progression.stext.TotalWidth / 2f;
				progression.starFlag.localPosition = new Vector3(0f - width / 2f, progression.starFlag.localPosition.y, progression.starFlag.localPosition.z);
			}
			yield return null;
		}
		if (!progression.locked && progression.campaignNumber == _addingCampaign)
		{
			progression.stext.Text = string.Format(Strings.GetString("STARSOF"), progression.endValue, progression.starMax);
			if (staPos != endPos)
			{
				// After the loop Time.time has reached the end time, so this is evaluated at a
				// fraction of at least 1.
				Vector3 position2 = staPos + (1f - (longTime - Time.time) / dliTime) * (endPos - staPos);
				MapChapterButtons[progression.campaignNumber - 1].localPosition = position2;
			}
			_buttonReward.Init(_allStars);
			float width2 = 0f;
			if (progression.star != null)
			{
				width2 += progression.star.width / 2f;
				progression.star.transform.localPosition = Vector3.right * width2;
				width2 += progression.star.width / 2f;
			}
			width2 += (float)progression.stext.TotalWidth / 2f;
			progression.stext.transform.localPosition = Vector3.right * width2;
			width2 += (float)progression.stext.TotalWidth / 2f;
			progression.starFlag.localPosition = new Vector3(0f - width2 / 2f, progression.starFlag.localPosition.y, progression.starFlag.localPosition.z);
		}
		// The next reward is computed only now, after Init skipped it while the count-up was
		// pending.
		if (_buttonReward != null)
		{
			_countLastStarWithReward = StorageHelper.ReadXml("LastStarsReward", 0);
			_nextInfo = _buttonReward.GetComponent<StarsRewardData>().ListOfStarRewards.Find((StarsRewardData.StarsRewardInfo inf) => inf.Stars > _countLastStarWithReward);
		}
		_progressionPresentation = null;
	}

	/// <summary>
	/// Counts the same single-position levels as GetCampaignProgress, but leaves out _addingMission
	/// when _lastStar is 0, giving the fraction before that result. With 10 such levels and 4
	/// passed, one of them the just-played mission with _lastStar 0, it returns 3 / 10 = 0.3. A
	/// campaign with no counted levels returns 0.
	/// </summary>
	public float GetCampaignLastProgress(int campaignNumber)
	{
		List<LevelBuilderUtility.LevelDescription> levels = new List<LevelBuilderUtility.LevelDescription>(MapFlowScript.LevelDescriptions);
		levels.RemoveAll((LevelBuilderUtility.LevelDescription lev) => lev.levelInfo.TreePosition == null || lev.levelInfo.TreePosition.CampaignNumber != campaignNumber);
		int total = 0;
		int passed = 0;
		foreach (LevelBuilderUtility.LevelDescription level in levels)
		{
			string[] positions = level.levelInfo.TreePosition.Position.Split(",".ToCharArray());
			if (positions.Length == 1)
			{
				total++;
				if (Singleton.LevelProgression.GetPassedByName(level.levelName) != null)
				{
					if (level.levelName != _addingMission)
					{
						passed++;
					}
					else if (_lastStar != 0)
					{
						passed++;
					}
				}
			}
		}
		return (total == 0) ? 0f : ((float)passed / (float)total);
	}

	/// <summary>
	/// Counts only levels of the given campaign whose tree position has no comma, unless all is
	/// true, in which case every level with a tree position counts. Returns passed / total, or 0
	/// when none count: 6 of 8 passed gives 0.75.
	/// </summary>
	public float GetCampaignProgress(int campaignNumber, bool all)
	{
		List<LevelBuilderUtility.LevelDescription> levels = new List<LevelBuilderUtility.LevelDescription>(MapFlowScript.LevelDescriptions);
		levels.RemoveAll((LevelBuilderUtility.LevelDescription lev) => lev.levelInfo.TreePosition == null || lev.levelInfo.TreePosition.CampaignNumber != campaignNumber);
		int total = 0;
		int passed = 0;
		foreach (LevelBuilderUtility.LevelDescription level in levels)
		{
			string[] positions = level.levelInfo.TreePosition.Position.Split(",".ToCharArray());
			if (all || positions.Length == 1)
			{
				total++;
				if (Singleton.LevelProgression.GetPassedByName(level.levelName) != null)
				{
					passed++;
				}
			}
		}
		return (total == 0) ? 0f : ((float)passed / (float)total);
	}

	public float GetCampaignProgress(int campaignNumber)
	{
		return GetCampaignProgress(campaignNumber, false);
	}

	/// <summary>
	/// True as soon as any level in the campaign meets all of these: it has a top-secret weapon id,
	/// it is passed, it is not flagged as playing, and its weapon exists in the shop but is not yet
	/// available for equipment.
	/// </summary>
	public bool WithNewTopSecretMissions(int campaignNumber)
	{
		List<LevelBuilderUtility.LevelDescription> levels = new List<LevelBuilderUtility.LevelDescription>(MapFlowScript.LevelDescriptions);
		levels.RemoveAll((LevelBuilderUtility.LevelDescription lev) => lev.levelInfo.TreePosition == null || lev.levelInfo.TreePosition.CampaignNumber != campaignNumber);
		foreach (LevelBuilderUtility.LevelDescription level in levels)
		{
			if (level.levelInfo.IdTopSecretWeapon != null && !(level.levelInfo.IdTopSecretWeapon == string.Empty))
			{
				WeaponShopItem weaponShopItem = Singleton.ShopData.shopConfig.FindItemById(level.levelInfo.IdTopSecretWeapon) as WeaponShopItem;
				if (Singleton.LevelProgression.GetPassedByName(level.levelName) != null && !StorageHelper.ReadBool(string.Format("IsPlayingTopSecretMission." + level.levelName), false) && weaponShopItem != null && !weaponShopItem.IsAvailableForEquipment())
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Reacts only to taps and only while the view is enabled.
	/// </summary>
	private void OnUnlockButtonInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && _enable)
		{
			Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
			UIButton button = (UIButton)ptr.targetObj;
			UnlockPressedButton(button.transform);
		}
	}

	/// <summary>
	/// Climbs from the tapped object to the ancestor whose grandparent holds the MapView, which is
	/// the chapter button, and parses the campaign number from its name. The popup gets the missing
	/// stars, e.g. 30 required - 22 owned = 8, plus the config price, with 0 for both when the
	/// campaign is not configured.
	/// </summary>
	private void UnlockPressedButton(Transform button)
	{
		string numberText = string.Empty;
		Transform current = button;
		while (!current.parent.parent.GetComponent<MapView>())
		{
			current = current.parent;
		}
		numberText = current.name.TrimStart(MAP_BUTTON_PREFIX.ToCharArray());
		int campaignNumber = int.Parse(numberText);
		CampaignInfo campaignInfo = _campaignInfo.Find((CampaignInfo campa) => campa.Number == campaignNumber);
		int price = (campaignInfo != null) ? campaignInfo.Price : 0;
		PopupManager.CreateUnlockCampaignWindow(((campaignInfo != null) ? campaignInfo.StarsForUnlock : 0) - _allStars, campaignNumber, price);
	}

	/// <summary>
	/// The number comes from the tapped button's own name, then from the chapter-level ancestor
	/// found by climbing until the grandparent holds the MapView. The campaign is always shown,
	/// highlighted and scrolled, but only a button in the ACTIVE state moves on to the campaign
	/// view.
	/// </summary>
	private void OnMapChapterButtonInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
			UIButton button = (UIButton)ptr.targetObj;
			string numberText = button.name.TrimStart(MAP_BUTTON_PREFIX.ToCharArray());
			Transform current = button.transform;
			while (!current.parent.parent.GetComponent<MapView>())
			{
				current = current.parent;
				if (current.parent.parent.GetComponent<MapView>() != null)
				{
					numberText = current.name.TrimStart(MAP_BUTTON_PREFIX.ToCharArray());
				}
			}
			int campaignNumber = int.Parse(numberText);
			_campaignView.ShowCampaign(campaignNumber);
			SetCurrentCampaign(campaignNumber);
			if ((bool)button && button.controlState == UIButton.CONTROL_STATE.ACTIVE)
			{
				if (campaignNumber >= 0)
				{
					OnMapChapterButtonPressed(campaignNumber);
				}
			}
			_campaignView.ScrollToFirstNotPassedLevel();
		}
	}

	/// <summary>
	/// The flow's view switch runs as a coroutine on this MapView.
	/// </summary>
	private void OnMapChapterButtonPressed(int index)
	{
		StartCoroutine(_flow.GoToView(MapFlowScript.TypeView.Campaign, index));
	}

	/// <summary>
	/// Only the enable flag is stored; it gates popup checks and unlock taps.
	/// </summary>
	public void EnableView(bool enable, bool hide)
	{
		_enable = enable;
	}

	/// <summary>
	/// Builds one entry per campaignsList/campaign node. Missing attributes keep their defaults (0,
	/// or "hard" for the currency), and int.Parse throws on an attribute that is not a number.
	/// </summary>
	private static List<CampaignInfo> GetCampaignsInfo()
	{
		List<CampaignInfo> list = new List<CampaignInfo>();
		XmlDocument xMLConfig = Utils.LoadXMLConfig("Assets/Configs/XML/campaigns_descr.xml");
		XmlNodeList xmlNodeList = xMLConfig.SelectNodes("campaignsList/campaign");
		foreach (XmlNode item in xmlNodeList)
		{
			CampaignInfo campaignInfo = new CampaignInfo();
			if (item.Attributes["number"] != null)
			{
				campaignInfo.Number = int.Parse(item.Attributes["number"].Value);
			}
			if (item.Attributes["unlockStars"] != null)
			{
				campaignInfo.StarsForUnlock = int.Parse(item.Attributes["unlockStars"].Value);
			}
			if (item.Attributes["price"] != null)
			{
				campaignInfo.Price = int.Parse(item.Attributes["price"].Value);
			}
			if (item.Attributes["completeReward"] != null)
			{
				campaignInfo.CompleteReward = int.Parse(item.Attributes["completeReward"].Value);
			}
			if (item.Attributes["currencyReward"] != null)
			{
				campaignInfo.CurrencyReward = item.Attributes["currencyReward"].Value;
			}
			list.Add(campaignInfo);
		}
		return list;
	}

	/// <summary>
	/// The matching campaign gets an active blink and Pain children at scale 1; all others get a
	/// disabled blink and scale 0.7. A number outside 1 to Count dims every button.
	/// </summary>
	public void SetCurrentCampaign(int campaignNumber)
	{
		foreach (Transform mapChapterButton in MapChapterButtons)
		{
			UIButton blink = Utils.FindComponent<UIButton>(mapChapterButton, "Blink");
			Transform pain = Utils.FindTransform(mapChapterButton, "Pain");
			if (MapChapterButtons.IndexOf(mapChapterButton) + 1 == campaignNumber)
			{
				blink.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
				for (int i = 0; i < pain.GetChildCount(); i++)
				{
					pain.GetChild(i).localScale = Vector3.one;
				}
				continue;
			}
			blink.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			for (int j = 0; j < pain.GetChildCount(); j++)
			{
				pain.GetChild(j).localScale = Vector3.one * 0.7f;
			}
		}
	}

	private void LoadUnlockedCampaigns()
	{
		_unlockedCampaignsList = StorageHelper.ReadXml("Campaign.Unlocked", new List<int>());
	}

	/// <summary>
	/// Writes the list through the cache and flushes it, so the unlock is stored at once.
	/// </summary>
	private void SaveUnlockedCampaigns()
	{
		StorageManagerCached.WriteCached("Campaign.Unlocked", _unlockedCampaignsList);
		StorageManagerCached.Flush();
	}

	/// <summary>
	/// Gives one campaign the unlocked look at runtime without running Init again. It records and
	/// saves the index, enables its buttons, removes the lock, replaces the Pain effect, resets
	/// text and layout, then highlights the current campaign and reports the unlock with the number
	/// of stars still missing.
	/// </summary>
	public void UnlockCampaignWithNumber(int campaignNumber)
	{
		foreach (Transform mapChapterButton in MapChapterButtons)
		{
			int index = MapChapterButtons.IndexOf(mapChapterButton);
			if (index + 1 != campaignNumber)
			{
				continue;
			}
			Transform lockedTransform = Utils.FindTransform(mapChapterButton, "Locked");
			if (_unlockedCampaignsList != null)
			{
				bool isLocked = true;
				foreach (int unlockedCampaign in _unlockedCampaignsList)
				{
					if (unlockedCampaign == index)
					{
						isLocked = false;
					}
				}
				if (isLocked)
				{
					_unlockedCampaignsList.Add(campaignNumber - 1);
				}
			}
			SaveUnlockedCampaigns();
			UIButton[] buttons = mapChapterButton.GetComponentsInChildren<UIButton>();
			foreach (UIButton uIButton in buttons)
			{
				uIButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				uIButton.AddInputDelegate(OnMapChapterButtonInput);
			}
			if (lockedTransform != null)
			{
				UnityEngine.Object.Destroy(lockedTransform.gameObject);
			}
			Utils.InitSpriteTextColor(mapChapterButton.transform, "Text/CampaignName", Color.white);
			SpriteText spriteText = Utils.FindComponent<SpriteText>(mapChapterButton, "ButtonText");
			spriteText.transform.localPosition = new Vector3(0f, spriteText.transform.localPosition.y, spriteText.transform.localPosition.z);
			Transform pain = Utils.FindTransform(mapChapterButton.transform, "Pain");
			// Destroy takes effect at the end of the frame, so the child count stays the same
			// while this loop runs and every old effect is removed.
			for (int j = 0; j < pain.GetChildCount(); j++)
			{
				UnityEngine.Object.Destroy(pain.GetChild(j).gameObject);
			}
			UnityEngine.Object prefabFromCache = GetPrefabFromCache("Assets/Resources/3D/SFX/MapEffects/fire_map_main.prefab");
			GameObject gameObject = UnityEngine.Object.Instantiate(prefabFromCache) as GameObject;
			gameObject.transform.parent = pain;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = Vector3.one * 0.7f;
			Transform textTransform = Utils.FindTransform(mapChapterButton, "Text");
			Transform starTextTransform = Utils.FindTransform(textTransform, "StarText");
			SpriteText starValueText = Utils.FindComponent<SpriteText>(starTextTransform, "Value");
			SpriteText unlockText = Utils.FindTransform(mapChapterButton, "UnlockText").GetComponent<SpriteText>();
			mapChapterButton.transform.localPosition += Vector3.up * LockedDeltaY;
			textTransform.localPosition -= Vector3.up * LockedDeltaY;
			unlockText.Text = string.Empty;
			UIButton btn = Utils.FindComponent<UIButton>(mapChapterButton.transform, "Star");
			Utils.FindComponent<SimpleSpriteAutoSized>(base.transform, string.Format("AngleArrow{0}", index + 1)).SetSize(ArrowWidth, ArrowHeight);
			starValueText.Text = string.Format(Strings.GetString("STARSOF"), _campaignView.GetCampaignStarProgress(index + 1), _campaignView.GetCampaignStarMax(index + 1));
			starValueText.gameObject.GetComponent<TextScale>().Scale();
			btn.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
			float offset = 0f;
			if (btn != null)
			{
				offset += btn.width / 2f;
				btn.transform.localPosition = Vector3.right * offset;
				offset += btn.width / 2f;
			}
			offset += (float)starValueText.TotalWidth / 2f;
			starValueText.transform.localPosition = Vector3.right * offset;
			offset += (float)starValueText.TotalWidth / 2f;
			starTextTransform.localPosition = new Vector3(0f - offset / 2f, starTextTransform.localPosition.y, starTextTransform.localPosition.z);
		}
		// Highlighting is restored for the player's current campaign, which may differ from the
		// one just unlocked.
		SetCurrentCampaign(Singleton.PlayerData.CurrentCampaign);
		CampaignInfo campaignInfo = _campaignInfo.Find((CampaignInfo campa) => campa.Number == campaignNumber);
		string number = ((campaignInfo != null) ? campaignInfo.Number.ToString() : "unknown");
		GameAnalytics.CampaignUnlockedHC(number, campaignNumber, ((campaignInfo != null) ? campaignInfo.StarsForUnlock : 0) - Singleton.LevelProgression.GetStarsCount());
		GameAnalyticsKontagent.CampaingUnlocked(number, ((campaignInfo != null) ? campaignInfo.StarsForUnlock : 0) - Singleton.LevelProgression.GetStarsCount(), false);
		if (TutorialHelper.IsSecondMap)
		{
			GameAnalytics.TutorialStepT("New_campaign_unlock_NN", number);
			GameAnalyticsKontagent.ToutorialStepCompleted("New_campaign_unlock_NN");
		}
	}

	/// <summary>
	/// Stopping every coroutine also ends the 20-second polling loop and any pending popup checks.
	/// </summary>
	private void OnDestroy()
	{
		if (_prefabCache != null)
		{
			_prefabCache.Clear();
			_prefabCache = null;
		}
		StopAllCoroutines();
	}

	/// <summary>
	/// Public trigger for a popup check half a second after the view is enabled.
	/// </summary>
	public void UpdatePopupVisibility()
	{
		StartCoroutine(CheckMapBecameVisible(0.5f));
	}

	/// <summary>
	/// On resume from pause, a popup check is scheduled, for example to catch updates or bonuses
	/// that became due meanwhile.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			StartCoroutine(CheckMapBecameVisible(0.5f));
		}
	}

	/// <summary>
	/// Elements that are no longer alive are removed on every read, so callers only see live ones.
	/// </summary>
	public List<BaseControlledElement> MappingActiveElements
	{
		get
		{
			if (_controlledElements != null)
			{
				_controlledElements.RemoveAll((BaseControlledElement elm) => !elm.IsAlive);
			}
			return _controlledElements;
		}
	}

	/// <summary>
	/// Data handed to the campaign-complete popup: stars earned and maximum, reward amount and
	/// currency, and the localization id of the campaign name.
	/// </summary>
	public class EndCampaignInfo
	{
		public int RecievedStars;

		public int MaxStars;

		public int CompleteReward;

		public string CampaignName = string.Empty;

		public string CurrencyReward = "hard";
	}

	/// <summary>
	/// One entry per campaign node in the XML config. Number is 1-based and matches button index +
	/// 1.
	/// </summary>
	public class CampaignInfo
	{
		public int Number;

		public int StarsForUnlock;

		public int Price;

		public int CompleteReward;

		public string CurrencyReward = "hard";
	}

	/// <summary>
	/// State for one star count-up. starFlag, star and stext are the layout objects of the
	/// campaign's button that IncrementProgress updates each frame.
	/// </summary>
	private class InfoProgression
	{
		public int startValue;

		public int endValue;

		public bool locked;

		public Transform starFlag;

		public UIButton star;

		public SpriteText stext;

		public int starMax;

		public int campaignNumber = 1;
	}

	/// <summary>
	/// What the map is currently showing or animating; None means a new popup can be chosen.
	/// </summary>
	private enum PopupState
	{
		None,
		LevelUp,
		DailyBonus,
		CampaignWin,
		MapStarPresentation,
		StarsReward,
		RecommendedForceUpdate,
		DynamicContent,
		OneTimePrize,
		StoreSeasonInfo,
		MisteryBox,
		UnlockBureau,
		TopSecretMissionReward
	}
}
