/*
 * Turns a met win or lose condition into rewards, saved progress, analytics events and the
 * end-of-mission popup. OnConditionMet branches on the result type: a win adds up star, kill and
 * surrender rewards in the static Reward fields and updates level progression, while losses and
 * finished endless wave groups grant rewards based on waves, and a death outside standard play
 * also updates a stored arcade tier. Every branch ends in ProcessEndMission, which either plays a
 * cutscene and then shows the popup, or waits and shows it directly through WaitAndShowPopup.
 * OnShowUpsell offers one discounted shop item per level and outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Zenmetor.Localization;
using LevelInfo = LevelBuilderUtility.LevelInfo;


/// <summary>
/// Both handlers are registered with GameMessenger in Awake; the reward totals are public statics,
/// so they stay readable after the handler returns and the popup opens.
/// </summary>
public class WinLoseProcessor : MonoBehaviour
{
	/// <summary>
	/// Seconds waited before the popup when no cutscene is played; copied into each descriptor's
	/// showDelay.
	/// </summary>
	public float PopupShowDelay = 1.0f;
	/// <summary>
	/// Seconds waited before an end-of-mission cutscene starts; after it ends, the popup follows
	/// with no extra delay.
	/// </summary>
	public float CutsceneStartDelay = 1.0f;
	/// <summary>
	/// Zeroed only in the win branch; the endless-loss branches add to whatever value it already
	/// holds.
	/// </summary>
	public static float RewardXP;
	/// <summary>
	/// Zeroed at the start of every OnConditionMet and set only on a won spy mission.
	/// </summary>
	public static int RewardSpyAxis;
	public static bool FindSpy;
	public static bool FindSuperSpy;
	public static int RewardSoftCurrency;
	public static int RewardHardCurrency;
	public static int RewardAxisCurrency;
	public static int RewardGrenades;
	public static int RewardMedkits;
	/// <summary>
	/// -1 means not yet initialised; the first condition in a scene replaces any negative value
	/// with MaxReviveCount, and Awake resets it so each scene starts again.
	/// </summary>
	public static int ReviveCount = -1;
	/// <summary>
	/// Snapshot of the level's star flags from before this mission's progression update, used to
	/// count newly gained stars; cleared to null at the end for spy missions.
	/// </summary>
	public static LevelProgressionInformation LastLevelProgression;
	/// <summary>
	/// True when an endless run ended by death and false when it ended through MissionFailed;
	/// standard missions leave it unchanged.
	/// </summary>
	public static bool EndConditionDied;

	/// <summary>
	/// Tier table parsed from the arcade XML config, rebuilt on every death outside standard play.
	/// </summary>
	private List<ArcadeAckAckTiers> _ackackTiers;
	
	private void Awake()
	{
		GameMessenger.Subscribe(GameMessenger.Messages.ConditionMet, this);
		GameMessenger.Subscribe(GameMessenger.Messages.ShowUpsell, this);
		WinLoseProcessor.ReviveCount = -1;
	}

	/// <summary>
	/// Only the airplane recap layout maps to its own popup type; every other layout falls back to
	/// the default popup.
	/// </summary>
	PopupType SetTypePopup()
	{
		RecapLayout recapType = LevelRoot.RecapLayout;
		switch (recapType)
		{
			case RecapLayout.AirPlaneRecapLayout:
				return PopupType.PopupAirPlane;
		}
		return PopupType.PopupDefault;
	}

	/// <summary>
	/// With a cutscene, the popup is shown only after the cutscene completes. Without one, a win
	/// sends ShowUpsell at once and WaitAndShowPopup sends it again after the delay; if the first
	/// send shows an upsell, it stores its key, so the second send returns early.
	/// </summary>
	void ProcessEndMission(PopupDescriptor popupDescriptor, string cutsceneID)
	{
		// Null and empty both mean the level has no cutscene for this outcome.
		if (cutsceneID != null
		    && cutsceneID != String.Empty)
		{
			StartCoroutine(ShowEndMissionCutscene(CutsceneStartDelay, cutsceneID,
			                                popupDescriptor));
		}
		else
		{
			if(popupDescriptor.playerWin)
			{
				GameMessenger.Send(GameMessenger.Messages.ShowUpsell, true);
			}

			StartCoroutine(WaitAndShowPopup(popupDescriptor, popupDescriptor.showDelay));
		}
	}

	/// <summary>
	/// Handles the ConditionMet message. Each result type fills a PopupDescriptor, grants and
	/// tallies rewards, logs analytics and hands the popup to ProcessEndMission.
	/// </summary>
	void OnConditionMet(WinLoseConditionDescriptor descriptor)
	{
		// Design-time autoruns grant nothing, save nothing and show no popup.
		if (LevelRoot.IsDesignTimeAutorun)
		{
			return;
		}
		RewardSpyAxis = 0;
		if(ReviveCount < 0)
		{
			ReviveCount = Singleton.PlayerData.EndlessPlayerSettings.MaxReviveCount;
		}

		// Fixed at 1, so every multiplication by it below leaves the amount unchanged.
		int complianceLevel = 1;

		FindSpy = LevelRoot.LoadedLevelDescription.missionWithSpy;
		// On a won spy mission, the super-spy flag and the axis reward are read now, but the axis
		// currency is credited only near the end of the win branch.
		if( FindSpy && descriptor.type == ResultConditionType.MissionWin ) {
			FindSuperSpy = SpyMissionHelper.SpyInfo.MaxChance;
			RewardSpyAxis = SpyMissionHelper.SpyInfo.RewardCount;
			SpyMissionHelper.SetCheckedMission(false, true);
		}

        GameStatistic.SetValue("last_player_mission", LevelRoot.LoadedLevelDescription.levelName);

		switch (descriptor.type)
		{
			case ResultConditionType.MissionWin:
				{
					PopupDescriptor popup = new PopupDescriptor();
					popup.title = Strings.GetString("MISSION COMPLETE");
					popup.showButtonRestart = true;
					popup.showButtonRevive = false;
					popup.playerWin = true;
					popup.showDelay = PopupShowDelay;
					popup.type = SetTypePopup();
				
					// Null means the level has never been completed before; firstPass is later
					// sent to the stars analytics.
					LevelProgressionInformation levelProgess = Singleton.LevelProgression.RetrieveLevelProgression(LevelRoot.LoadedLevelDescription.levelName);

					bool firstPass = levelProgess == null;
					
					// Clears the totals from any earlier mission before this win is added up.
					RewardXP = 0;
					RewardSoftCurrency = 0;
					RewardGrenades = 0;
					RewardMedkits = 0;
					RewardAxisCurrency = 0;
					RewardHardCurrency = 0;

					// Copies the star flags before AddLevelToList changes them, so the later
					// subtraction yields only the stars gained in this run.
					LastLevelProgression = new LevelProgressionInformation();
				
					if (levelProgess != null)
					{
						LastLevelProgression.SceneName = levelProgess.SceneName;
						LastLevelProgression.FstStar = levelProgess.FstStar;
						LastLevelProgression.SndStar = levelProgess.SndStar;
						LastLevelProgression.TrdStar = levelProgess.TrdStar;
					}
					else
					{
						LastLevelProgression.SceneName = LevelRoot.LoadedLevelDescription != null ? LevelRoot.LoadedLevelDescription.levelName : "n/a";
						LastLevelProgression.FstStar = false;
						LastLevelProgression.SndStar = false;
						LastLevelProgression.TrdStar = false;	
					}

					LevelInfo levelInfo = LevelRoot.LoadedLevelDescription.levelInfo;
				
					//Выдает топ секретное оружие при первом прохождении топ секретной миссии
					if( levelInfo.IdTopSecretWeapon != string.Empty && levelInfo.IdTopSecretWeapon != null
						&& ! StorageHelper.ReadBool( string.Format("IsPlayingTopSecretMission."+LevelRoot.LoadedLevelDescription.levelName), false ) ) 
					{
						// The per-level key checked in the condition makes these flags get written
						// only on the first win of a top secret level; they are cached and
						// persisted by the Flush at the end of this branch.
						StorageManagerCached.WriteCached("ShouldGivePrize", true);
						StorageManagerCached.WriteCached( string.Format("IsPlayingTopSecretMission."+LevelRoot.LoadedLevelDescription.levelName), true );
						StorageManagerCached.WriteCached("IsPlayingTopSecretMission", true);
					}
				
					// True when the level's second-star challenge was met in this run; it stays
					// false for spy missions and for unknown star types.
					bool allowAchievement = false;

					if (levelInfo != null 
					    && !FindSpy )
					{
						// ValueForSndStar is a string parsed per criterion, so a non-numeric value
						// makes int.Parse or float.Parse throw for the numeric types.
						switch (levelInfo.SndStar)
						{
							case SecondStar.Fake:
								allowAchievement = true;
								break;

							// For example, a ValueForSndStar of "5" needs at least five headshot
							// kills.
							case SecondStar.Headshot:
								if (GameStatistic.GetValueInt("killed_human_enemies_headshots")
									>= int.Parse(levelInfo.ValueForSndStar))
								{
									allowAchievement = true;
								}
								break;

							case SecondStar.Health:
								// The value is a percentage and HealthPercentage a fraction: "75"
								// becomes 0.75, so 0.8 health passes and 0.7 fails.
								if (PlayerRoot.HealthPercentage >= float.Parse(levelInfo.ValueForSndStar) / 100f)
								{
									allowAchievement = true;
								}
								break;

							case SecondStar.Multikill:
								if (GameStatistic.GetValueInt("multi_kill") > 0)
								{
									allowAchievement = true;
								}
								break;

							case SecondStar.Rifle:
								// Rifle-only rule: at least one rifle kill and no kills with any
								// other listed weapon.
								if (GameStatistic.GetValueInt("killed_with_rifle") > 0
								    && GameStatistic.GetValueInt("killed_with_stationary") == 0
								    && GameStatistic.GetValueInt("killed_with_machinegun") == 0
								    && GameStatistic.GetValueInt("killed_with_grenade") == 0
								    && GameStatistic.GetValueInt("killed_with_airstrike") == 0
								    && GameStatistic.GetValueInt("killed_with_rocketlauncher") == 0)
								{
									allowAchievement = true;
								}
								break;

							case SecondStar.Machinegun:
								// Handheld and stationary machine gun kills count together, and
								// other weapon kills must be zero.
								if (GameStatistic.GetValueInt("killed_with_machinegun")
								    + GameStatistic.GetValueInt("killed_with_stationary") > 0
								    && GameStatistic.GetValueInt("killed_with_rifle") == 0
								    && GameStatistic.GetValueInt("killed_with_grenade") == 0
								    && GameStatistic.GetValueInt("killed_with_airstrike") == 0
								    && GameStatistic.GetValueInt("killed_with_rocketlauncher") == 0)
								{
									allowAchievement = true;
								}
								break;

							case SecondStar.Mine:
								// Met when no mine exploded during the mission.
								if (GameStatistic.GetValueInt("mine_explosion") == 0)
								{
									allowAchievement = true;
								}
								break;

							case SecondStar.Grenade:
								if (GameStatistic.GetValueInt("killed_with_grenade")
								    >= int.Parse(levelInfo.ValueForSndStar))
								{
									allowAchievement = true;
								}
								break;

							case SecondStar.Bazooka:
								if (GameStatistic.GetValueInt("killed_with_rocketlauncher")
								    >= int.Parse(levelInfo.ValueForSndStar))
								{
									allowAchievement = true;
								}
								break;
							default:
								break;
						}

						// Each star not already held pays XPSCPerStar XP, the same amount
						// truncated to int as soft currency, and one grenade. For example,
						// XPSCPerStar 50 on a first win with the second star met but too slow for
						// the third gives 100 XP, 100 soft currency and 2 grenades.
						if (levelProgess == null || !levelProgess.FstStar)
						{
							RewardXP += levelInfo.XPSCPerStar * complianceLevel;
							RewardSoftCurrency += (int) levelInfo.XPSCPerStar * complianceLevel;
							RewardGrenades++;
						}

						if (levelProgess == null || !levelProgess.SndStar)
						{
							if (allowAchievement)
							{
								//criteria - "Passthough the single player game \"2 star\"";                   
								RewardXP += levelInfo.XPSCPerStar * complianceLevel;
								RewardSoftCurrency += (int) levelInfo.XPSCPerStar * complianceLevel;
								RewardGrenades++;
							}
						}

						// The third star depends only on gameplay time; replays pay only for stars
						// the saved progress lacks.
						if (GameplayRoot.GameplayTime <= levelInfo.MaxTimeForThirdStar)
						{
							if (levelProgess == null || !levelProgess.TrdStar)
							{
								RewardXP += levelInfo.XPSCPerStar * complianceLevel;
								RewardSoftCurrency += (int) levelInfo.XPSCPerStar * complianceLevel;
								RewardGrenades ++;
							}
						}
					}
				
					// Credits the star XP and soft currency added up so far; amounts added to the
					// Reward fields later in this branch are not part of these two calls.
					Singleton.PlayerData.XP += RewardXP;
					Singleton.PlayerData.AddSoftCurrency(RewardSoftCurrency, "Mission reward", "CREDIT_SC");
				
					// Kill statistics for the three currency types are credited one for one and
					// added to the matching totals.
					int axisIdeas = GameStatistic.GetValueInt("killed_axis_ideas");
					if (axisIdeas > 0)
					{
						Singleton.PlayerData.AddAxisCurrency(axisIdeas, PlayerData.APSource.MegaArmor);
						RewardAxisCurrency += axisIdeas;
					}
				
					int hardIdeas = GameStatistic.GetValueInt("killed_hard_ideas");
					if (hardIdeas > 0)
					{
						Singleton.PlayerData.AddHardCurrency(hardIdeas, PlayerData.HCSource.MegaArmor, "HC reward", "CREDIT_IN_GAME_AWARD");
						RewardHardCurrency += hardIdeas;
					}
				
					int softIdeas = GameStatistic.GetValueInt("killed_soft_ideas");
					if (softIdeas > 0)
					{
						Singleton.PlayerData.AddSoftCurrency(softIdeas, "SC reward", "CREDIT_SC");
						RewardSoftCurrency += softIdeas;
					}
									
					// The surrender count feeds both the kill-based formulas below and the capped
					// surrender bonus.
					int surrendered = GameStatistic.GetValueInt("surrendered_human_enemies");
					RewardXP += Singleton.PlayerData.GetXPForKillMission(GameStatistic.GetValueInt("killed_human_enemies"),
					                                                    GameStatistic.GetValueInt("killed_human_enemies_headshots"),
					                                                    GameStatistic.GetValueInt("killed_enemies_using_explosions"),
					                                                    GameStatistic.GetValueInt("killed_tanks"),
					                                                    GameStatistic.GetValueInt("killed_airplanes"),
					                                                    surrendered,
					                                                    complianceLevel);
					RewardSoftCurrency += Singleton.PlayerData.GetSCForKillMission(GameStatistic.GetValueInt("killed_human_enemies"),
					                                                              GameStatistic.GetValueInt("killed_human_enemies_headshots"),
					                                                              GameStatistic.GetValueInt("killed_enemies_using_explosions"),
					                                                              GameStatistic.GetValueInt("killed_tanks"),
					                                                              GameStatistic.GetValueInt("killed_airplanes"),
					                                                              surrendered,
					                                                              complianceLevel);

					// Caps the surrender bonus count; for example, with a maximum of 5 and 8
					// surrendered, 5 are counted.
					int surrenderingAmount = surrendered >= Singleton.PlayerData.SurrenderingHumanRewardMaxPeople
						? Singleton.PlayerData.SurrenderingHumanRewardMaxPeople : surrendered;

					if (surrenderingAmount > 0)
					{
						// The configured reward type decides the bonus: grenades are added to the
						// total and credited with the stars' grenades, medkits and currencies are
						// credited at once, and any other type string grants nothing.
						switch (Singleton.PlayerData.SurrenderingHumanRewardType)
						{
							case "grenade":
								RewardGrenades += surrenderingAmount * Singleton.PlayerData.SurrenderingHumanRewardCount;
								break;
							case "medkit":
								RewardMedkits += surrenderingAmount * Singleton.PlayerData.SurrenderingHumanRewardCount;
								Singleton.PlayerData.MedkitsAmount += RewardMedkits;
								break;
							case "hc":
								RewardHardCurrency = surrenderingAmount * Singleton.PlayerData.SurrenderingHumanRewardCount * complianceLevel;
								Singleton.PlayerData.AddHardCurrency(RewardHardCurrency,
								                                      PlayerData.HCSource.Surrenderer,
								                                      "Surrenderer", "CREDIT_IN_GAME_AWARD");
								break;
							case "sc":
								Singleton.PlayerData.AddSoftCurrency(surrenderingAmount * Singleton.PlayerData.SurrenderingHumanRewardCount * complianceLevel,
								                                    "Surrenderer", "CREDIT_SC");
								RewardSoftCurrency += surrenderingAmount * Singleton.PlayerData.SurrenderingHumanRewardCount * complianceLevel;
								break;
						}
					}

					// Credits grenades from stars and from a grenade-type surrender bonus
					// together.
					Singleton.PlayerData.GrenadesAmount += RewardGrenades;
					GameStatistic.SetValue("player_win_mission", true);


					// Spy missions skip level progression, star achievements and star analytics;
					// their reward is the axis currency below.
					if (!FindSpy)
					{
						// The third-star flag here is a strict time comparison, while the
						// third-star reward above accepts a time equal to the limit.
						Singleton.LevelProgression.AddLevelToList(LevelRoot.LoadedLevelDescription.levelName, true,
																  allowAchievement,
																  (GameplayRoot.GameplayTime < levelInfo.MaxTimeForThirdStar));

						// Stars after the update minus the snapshot; for example, 1 star before
						// and 3 now gives 2, and a replay that gains nothing gives 0.
						int newStarts = Singleton.LevelProgression.GetPassedByName(LevelRoot.LoadedLevelDescription.levelName).StarsCount -
						                LastLevelProgression.StarsCount;
						Singleton.AchievementsManager.GainedStarts(newStarts);

						GameAnalytics.MissionCompleted(RewardSoftCurrency, GameplayRoot.GameplayTime, newStarts);
						GameAnalytics.MissionCompletedRewards(RewardSoftCurrency, GameplayRoot.GameplayTime, newStarts, GameStatistic.GetValueInt("killed_allies"));
						GameAnalyticsKontagent.MissionCompleted(allowAchievement,
					                                     (GameplayRoot.GameplayTime < levelInfo.MaxTimeForThirdStar),
					                                     GameplayRoot.GameplayTime);

						int starsCount =
							Singleton.LevelProgression.GetPassedByName(LevelRoot.LoadedLevelDescription.levelName).StarsCount;
						GameAnalyticsKontagent.StarsDistribution(!firstPass, starsCount);
					}
				
					// The popup coroutine waits for loading and the delay, so the achievement,
					// currency and sound work below still runs before the popup appears.
					ProcessEndMission(popup, LevelRoot.LoadedLevelDescription.completeCutsceneID);
				
					if (!FindSpy) 
					{
						Singleton.AchievementsManager.AcumulatePerLevelStatistics();
						Singleton.AchievementsManager.SessionMStats();
					}
					else
					{
						Singleton.PlayerData.AddAxisCurrency(RewardSpyAxis, PlayerData.APSource.Spy);
						GameAnalyticsKontagent.SpyMissionCompleted("WIN", RewardSpyAxis);
					}
				
					Singleton.SoundManager.PlaySound(SoundManager.SOUND_ANNOUNCER_MISSION_COMPLETE);
					// Winning during a tank tutorial marks its hint as already shown.
					if (GameplayRoot.TankTutorial == ETankTutorial.BAZOOKA_TANK_TUTORIAL)
					{
						Singleton.PlayerData.ShowedHintTankBazooka = true;
					}
				
					if (GameplayRoot.TankTutorial == ETankTutorial.GRENADE_TANK_TUTORIAL)
					{
						Singleton.PlayerData.ShowedHintTankGrenade = true;
					}

                    // Persists the cached writes from this branch, including the top secret prize
                    // flags.
                    StorageManagerCached.Flush();
					
					break;
				}

			// Outside standard play the death ends an endless or arcade run with wave rewards and
			// a tier update; in standard play it offers a revive.
			case ResultConditionType.MissionFailedPlayerDead:
				{
					PopupDescriptor popup = new PopupDescriptor();
					popup.playerLose = true;

					if (GameplayRoot.GameplayType != EGamePlayType.GAMEPLAY_STANDARD)
					{
						LevelBuilderUtility.LevelDescription description = LevelRoot.LoadedLevelDescription;
						popup.title = Strings.GetString("You lose");
						popup.showButtonRestart = false;

						// A revive is offered only when the level has endlessDoctor set and
						// revives remain.
						if (description != null && description.endlessDoctor && WinLoseProcessor.ReviveCount > 0)
						{
							popup.showButtonRevive = true;
						}
						else
						{
							popup.showButtonRevive = false;
						}

						popup.showDelay = PopupShowDelay;
						popup.type = SetTypePopup();

						// The Add calls credit the wave rewards, and the Get calls only compute
						// the same rewards again for the totals shown to the player.
						Singleton.PlayerData.AddXPForCompletedWavesInEndlessMode(GameplayRoot.EndlessModeWavesCount);
						Singleton.PlayerData.AddSCForCompletedWavesInEndlessMode(GameplayRoot.EndlessModeWavesCount);

						RewardXP += Singleton.PlayerData.GetXPForEndless(GameplayRoot.EndlessModeWavesCount);
						RewardSoftCurrency += Singleton.PlayerData.GetSCForEndless(GameplayRoot.EndlessModeWavesCount);

                        GameAnalyticsKontagent.MissionFailed("dead", true);
						ProcessEndMission(popup, null);
                        StorageManagerCached.Flush();
                        EndConditionDied = true;
						
						// May be null, and then the tier update below is skipped.
						ArcadeScore arcadeScore = PlayerRoot.Instance.gameObject.GetComponent<ArcadeScore>();

						// Last reached tier number, 0 when nothing is stored yet.
						int lastTier = StorageHelper.ReadXml("Player.LastTier", 0);
						XmlDocument doc = Utils.LoadXMLConfig("Assets/Configs/XML/arcade_descr.xml");
						XmlNode nodeTiers = doc.SelectSingleNode("arcadeMode/tiers");
						this._ackackTiers = new List<ArcadeAckAckTiers>();
						
						// Each child node becomes one tier; a missing attribute leaves that field
						// at its default, and a non-numeric value makes Int32.Parse throw.
						if (nodeTiers != null)
							foreach (XmlNode nodeTier in nodeTiers.ChildNodes)
							{
								ArcadeAckAckTiers tier = new ArcadeAckAckTiers();
								if (nodeTier.Attributes["number"] != null)
									tier.number = Int32.Parse(nodeTier.Attributes["number"].Value);
								if (nodeTier.Attributes["points"] != null)
									tier.points = Int32.Parse(nodeTier.Attributes["points"].Value);
								if (nodeTier.Attributes["doubleRewardInMission"] != null)
									tier.doubleRewardInMission = Int32.Parse(nodeTier.Attributes["doubleRewardInMission"].Value);

								this._ackackTiers.Add(tier);
							}

						if (this._ackackTiers != null && arcadeScore != null)
						{
							// An unknown stored tier number falls back to a new tier with default
							// fields.
							ArcadeAckAckTiers currentTier = this._ackackTiers.Find(ti => ti.number == lastTier);
							if(currentTier == null)
								currentTier = new ArcadeAckAckTiers();

							ArcadeAckAckTiers newTier = null;

							int userTierPoints = arcadeScore.GetTiersPoints();
							// Assumes tiers are listed by rising points and stops at the first
							// tier whose threshold is not below the score; for example, thresholds
							// 0, 100 and 300 with a score of 250 select the 100 tier.
							foreach (ArcadeAckAckTiers tier in this._ackackTiers)
							{
								if (tier.points < userTierPoints)
								{
									newTier = tier;
								}
								else
								{
									break;
								}
							}

							if(newTier == null)
								newTier = new ArcadeAckAckTiers();
							
							// Only a move to a higher tier number is stored.
							if (newTier.number > currentTier.number)
							{
								int doubleRewards = 0;
								foreach (ArcadeAckAckTiers tier in this._ackackTiers)
								{
									if (tier.number > currentTier.number && tier.number <= newTier.number)
									{
										doubleRewards += tier.doubleRewardInMission;
									}
								}
								
								StorageManagerCached.WriteCached("Player.LastTier", newTier.number);
							}
						}
					}
					else
					{
						// A death in standard play always offers the revive window instead of
						// restart.
						popup.title = Strings.GetString("You lose");
						popup.showButtonRestart = false;
						popup.showButtonRevive = true;
						
						popup.showDelay = PopupShowDelay;
						popup.type = SetTypePopup();
						popup.playerWin = false;
						GameAnalytics.MissionFailed( "dead" );
						if( FindSpy ) {
							GameAnalyticsKontagent.SpyMissionCompleted("FAIL", 0);
						} else {
							GameAnalyticsKontagent.MissionFailed( "dead", true );
						}
						ProcessEndMission(popup, null);
					}

					Singleton.SoundManager.PlaySound(SoundManager.SOUND_ANNOUNCER_MISSION_FAIL);
					GameStatistic.SetValue("player_win_mission", false);
					break;
				}
			// A mission lost without the player dying; in standard play it may play the level's
			// fail cutscene before the popup.
			case ResultConditionType.MissionFailed:
				{
					PopupDescriptor popup = new PopupDescriptor();
					popup.playerLose = true;
					
					if (GameplayRoot.GameplayType != EGamePlayType.GAMEPLAY_STANDARD)
					{
						// Endless runs show an untitled popup with restart and record that the run
						// did not end by death.
						popup.title = String.Empty;
						popup.showButtonRestart = true;
						popup.showButtonRevive = false;
						
						popup.showDelay = PopupShowDelay;
						popup.type = SetTypePopup();

						Singleton.PlayerData.AddXPForCompletedWavesInEndlessMode(GameplayRoot.EndlessModeWavesCount);
						Singleton.PlayerData.AddSCForCompletedWavesInEndlessMode(GameplayRoot.EndlessModeWavesCount);

						RewardXP += Singleton.PlayerData.GetXPForEndless(GameplayRoot.EndlessModeWavesCount);
						RewardSoftCurrency += Singleton.PlayerData.GetSCForEndless(GameplayRoot.EndlessModeWavesCount);
						EndConditionDied = false;
						ProcessEndMission(popup, null);
                        StorageManagerCached.Flush();
					}
					else
					{
						// Standard failure still refreshes the star snapshot, but leaves SceneName
						// unset.
						LevelProgressionInformation levelProgess = Singleton.LevelProgression.RetrieveLevelProgression(LevelRoot.LoadedLevelDescription.levelName);
												
						LastLevelProgression = new LevelProgressionInformation();
						if (levelProgess != null)
						{
							LastLevelProgression.FstStar = levelProgess.FstStar;
							LastLevelProgression.SndStar = levelProgess.SndStar;
							LastLevelProgression.TrdStar = levelProgess.TrdStar;	
						}
						else
						{
							LastLevelProgression.FstStar = false;
							LastLevelProgression.SndStar = false;
							LastLevelProgression.TrdStar = false;	
						}

						popup.title = Strings.GetString("MISSION FAILED");
						popup.showButtonRestart = true;
						popup.showButtonRevive = false;
						popup.playerWin = false;
						
						popup.showDelay = PopupShowDelay;
						popup.type = SetTypePopup();
						GameAnalytics.MissionFailed( "percent" );
						if( FindSpy ) {
							GameAnalyticsKontagent.SpyMissionCompleted("FAIL", 0);
						} else {
							GameAnalyticsKontagent.MissionFailed( "percent", false );
						}
						ProcessEndMission(popup, LevelRoot.LoadedLevelDescription.failCutsceneID);
                        StorageManagerCached.Flush();
					}
					GameStatistic.SetValue("player_win_mission", false);
					Singleton.SoundManager.PlaySound(SoundManager.SOUND_ANNOUNCER_MISSION_FAIL);
					break;
				}
			
			// Finishing a wave group in endless mode credits the wave rewards and shows a popup at
			// once, with no title and no buttons.
			case ResultConditionType.MissionEndlessFinishedWaveGroup:
				{
					// Neither playerWin nor playerLose is set, so in endless play WaitAndShowPopup
					// opens the guaranteed rewards window instead of leaving the scene.
					PopupDescriptor popup = new PopupDescriptor();

					LevelBuilderUtility.LevelDescription description = LevelRoot.LoadedLevelDescription;
					popup.title = String.Empty;
					popup.showButtonRestart = false;
					popup.showButtonRevive = false;

					popup.showDelay = 0;
					popup.type = SetTypePopup();

					Singleton.PlayerData.AddXPForCompletedWavesInEndlessMode(GameplayRoot.EndlessModeWavesCount);
					Singleton.PlayerData.AddSCForCompletedWavesInEndlessMode(GameplayRoot.EndlessModeWavesCount);

					ProcessEndMission(popup, null);
                    StorageManagerCached.Flush();
					break;
				}
		}

		// Runs after every branch, so spy missions never leave a star snapshot behind.
		if( FindSpy )
		{
			WinLoseProcessor.LastLevelProgression = null;
		}
	}

	/// <summary>
	/// Shows a discounted offer for the item configured for this level and outcome, at most once
	/// per level and outcome across sessions.
	/// </summary>
	private void OnShowUpsell(bool playerWin)
	{
		if(!SylerenQualityRenderSettings.UpsellEnabled)
		{
			return;
		}

		LevelInfo levelInfo = LevelRoot.LoadedLevelDescription.levelInfo;
		// Holds one key per level and outcome already shown, read as an empty list when nothing is
		// stored.
		List<string> showedUpsells = StorageHelper.ReadXml<List<string>>("ShowedUpsell", new List<string>());

		if(levelInfo.UpsellsInfo.Count == 0)
			return;

		// Takes the first upsell whose VictoryDeath matches the outcome.
		LevelBuilderUtility.UpsellInfo upsell = levelInfo.UpsellsInfo.Find(inf => playerWin == inf.VictoryDeath);
		if(upsell == null)
			return;
		// Keys join the level name and the bool, for example "m01" and true give "m01True".
		if (showedUpsells.Find(ups => ups == String.Format("{0}{1}", LevelRoot.LoadedLevelDescription.levelName, upsell.VictoryDeath)) != null)
			return;

		InventoryShopItem item = null;
		// Stops at the first shop item whose id matches; the "as" cast leaves item null if that
		// entry is not an InventoryShopItem.
		foreach (ShopConfigGroup group in Singleton.ShopData.shopConfig.groups)
		{
			if(item != null)
				break;

			if(group.itemRefs == null)
				continue;

			foreach (ShopConfigGroup.Reference reference in group.itemRefs)
			{
				if(item != null)
					break;

				ShopConfigItem cfgItem = reference.item;
				if (cfgItem != null && cfgItem.id == upsell.ItemID)
				{
					item = cfgItem as InventoryShopItem;
				}
			}
		}

		// Owned items get no offer; otherwise the sale flag and price are set on the shop item
		// itself before the popup opens.
		if(item != null && !item.IsPurchaised())
		{
			item.isOnSale = true;
			item.salePrice = upsell.NewPrice;
			PopupManager.CreateUpsellPopup(item, Strings.GetString(upsell.TitleText), upsell.Discount);

			// Records and flushes the key so the same offer is not shown again after a restart.
			showedUpsells.Add(String.Format("{0}{1}", LevelRoot.LoadedLevelDescription.levelName, upsell.VictoryDeath));
			StorageManagerCached.WriteCached("ShowedUpsell", showedUpsells);
			StorageManagerCached.Flush();
		}
	}

	/// <summary>
	/// Waits until loading ends and the delay passes, then opens the window that fits the outcome
	/// and game mode and plays the end sound.
	/// </summary>
	IEnumerator WaitAndShowPopup(PopupDescriptor descriptor, float time)
	{
		// Polls once per frame until no loading screen exists.
		while (Loading.Exist)
		{
			yield return null;
		}

		yield return new WaitForSeconds(time);

		// After a win, the popup waits until the upsell offer is closed.
		if(descriptor.playerWin)
		{
			GameMessenger.Send(GameMessenger.Messages.ShowUpsell, true);
			while (InMissionUpsell.Exist)
			{
				yield return null;
			}
		}

		// A descriptor that allows a revive opens the revive window instead of any result window.
		if (!descriptor.showButtonRevive)
		{
			if (GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_ENDLESS)
			{
				// Endless wins or losses return to the maps scene in endless view; a finished wave
				// group has neither flag and gets the rewards window.
				if (descriptor.playerWin || descriptor.playerLose)
				{
					MapFlowScript.StartView = MapFlowScript.TypeView.Endless;
					Loading loading = Loading.LoadScene("maps", "LoadingScreenSuccess", true, HintMessageType.Factoid);
				}
				else
				{	
					PopupManager.CreateGuaranteedRewardsWindow(descriptor);
					GameMessenger.Send(GameMessenger.Messages.ShowRewardsWindow);
				}
			}
			else
			{
				PopupManager.CreateWinLoseWindow(descriptor);

				GameMessenger.Send(GameMessenger.Messages.ShowWinLoseWindow);
			}			
		}
		else
		{
			PopupManager.CreateReviveWindow();
		}

		// A finished wave group has playerLose false, so it plays the completion sound.
		if (!descriptor.playerLose)
		{
			Singleton.SoundManager.PlaySound(SoundManager.MISSION_COMPLETE_SOUND);
		}
		else
		{
			Singleton.SoundManager.PlaySound(SoundManager.MISSION_FAIL_SOUND);
		}	
	}

	/// <summary>
	/// Creates a temporary object to play the cutscene; its completion callback starts the popup
	/// with no delay and destroys that object.
	/// </summary>
	IEnumerator ShowEndMissionCutscene(float waitTime, string cutsceneID, PopupDescriptor popupDescriptor)
	{
		yield return new WaitForSeconds(waitTime);
		
		GameObject completeCutsceneGameObject = new GameObject();
		CutscenePlayer cutscene = completeCutsceneGameObject.AddComponent<CutscenePlayer>();
		cutscene.enabled = true;
		cutscene.CutsceneID = cutsceneID;
		cutscene.SetupCompleteCutsceneDelegate(() =>
		{
			StartCoroutine(WaitAndShowPopup(popupDescriptor, 0));
			UnityEngine.Object.Destroy(completeCutsceneGameObject);
		});
	}

	/// <summary>
	/// Pauses game sounds while a popup window is open; OnClosePopupWindow resumes them.
	/// </summary>
	private void OnOpenPopupWindow()
	{
		Singleton.SoundManager.PauseSounds();
	}
	
	private void OnClosePopupWindow()
	{
		Singleton.SoundManager.ResumeSounds();
	}
}
