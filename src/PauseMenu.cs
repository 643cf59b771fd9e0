/*
 * Builds the pause popup (in a mission) or the settings popup (on the map), wires its buttons, and
 * lets a controller press them. Utils.IsInMission picks which layout is used. The constructor
 * fills a controller mapping table once. Init, which must run before the popup is used, creates
 * the popup window and hooks each button it finds to a sound, a close of the popup and a follow-up
 * action, collecting those buttons by name. In a mission it also fills the star-objective panel
 * and offers a forfeit that loads a scene or shows a result popup depending on gameplay type; the
 * collected buttons are then joined with the mapping table.
 */
using System.Collections.Generic;

using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    /// <summary>
    /// Created in Init; the button handlers and the close delegate all act on this window, so Init
    /// must run before any of them can fire.
    /// </summary>
    private PopupWindow _mainPopup;
    /// <summary>
    /// Maps a controller action to a button by name. ContinueButton and CreditsButton share A, and
    /// ForfeitButton and PrivacyTermsButton share Y. In each pair one button is hooked only in a
    /// mission and the other only on the map, so at most one of each pair reaches the element list.
    /// </summary>
    private readonly List<ControllerManager.MappingInfo> _mappingInfo;

    public PauseMenu()
    {
        _mappingInfo = new List<ControllerManager.MappingInfo>();
        _mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "ContinueButton", "ContinueButton"));
        _mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "CreditsButton", "CreditsButton"));
        _mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.Pause, ControlledActions.ActionState.Down, "SettingsButton", "SettingsButton"));
        _mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.Y, ControlledActions.ActionState.Down, "ForfeitButton", "ForfeitButton"));
        _mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.X, ControlledActions.ActionState.Down, "AboutButton", "AboutButton"));
        _mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.Y, ControlledActions.ActionState.Down, "PrivacyTermsButton", "PrivacyTermsButton"));
    }

    public void Init()
    {
        List<StringControlledElement> elementsList = new List<StringControlledElement>();
        // The same key set drives the caption here and the branch below, so the title always
        // matches the layout that stays visible.
        string caption = Utils.IsInMission ? Zenmetor.Localization.Strings.GetString("PAUSE MENU") : Zenmetor.Localization.Strings.GetString("SETTINGS MENU");
        // Passing false and then removing the currency display leaves a plain titled popup
        // parented to this object.
        _mainPopup = PopupManager.CreatePopupWindow(caption, gameObject, false);
        _mainPopup.RemoveCurrency();

        Transform InMap = Utils.FindTransform(transform, "InMap");
        Transform inMission = Utils.FindTransform(transform, "InMission");
		Transform mission2 = Utils.FindTransform(transform, "InMissionNoCheats");
        // The settings button is looked up under whichever group stays active; the other group is
        // hidden further down.
        UIButton settingsButton = Utils.FindComponent<UIButton>(Utils.IsInMission ? inMission : InMap, "SettingsButton");
        if (settingsButton != null)
        {
            GUIUtils.HookButton(settingsButton, () =>
            {
                Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
                _mainPopup.Close();
                PopupManager.CreateSettingsWindow();
            });
            elementsList.Add(new StringControlledElement(settingsButton.name, settingsButton));
        }

        if (Utils.IsInMission)
        {
            // The map-only group is hidden so its buttons are not shown, although the later
            // lookups still search from the root transform.
            InMap.gameObject.SetActive(false);

            UIButton continueButton = Utils.FindComponent<UIButton>(transform, "ContinueButton");
            if (continueButton != null)
            {
                GUIUtils.HookButton(continueButton, () =>
                {
                    Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
                    _mainPopup.Close();
                });
                elementsList.Add(new StringControlledElement(continueButton.name, continueButton));
            }

            UIButton forfeitButton = Utils.FindComponent<UIButton>(transform, "ForfeitButton");
            if (forfeitButton != null)
            {
                GUIUtils.HookButton(forfeitButton, () =>
                {
                    // Forfeit reports a failed mission, plays the cancel sound and closes the
                    // popup before choosing where play continues.
                    GameAnalyticsKontagent.MissionFailed("dead", false);
                    Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);
                    _mainPopup.Close();

                    // The mission name is stored before any scene load starts, so it is saved on
                    // every forfeit path.
                    GameStatistic.SetValue("last_player_mission", LevelRoot.LoadedLevelDescription.levelName);

                    if (LevelRoot.LoadedLevelDescription.missionWithSpy)
                    {
                        SpyMissionHelper.SetCheckedMission(false, true);
                    }

                    // If this is not the first tutorial mission, the player leaves by gameplay
                    // type. If it is, the else branch reloads the same mission instead.
                    if (!TutorialHelper.IsFirstMission)
                    {
                        switch (GameplayRoot.GameplayType)
                        {
                            case EGamePlayType.GAMEPLAY_MAIN:
                                {
                                    // Main gameplay returns to the map scene opened on the store
                                    // view, starting at the "featured" section.
                                    MapFlowScript.StartView = MapFlowScript.TypeView.Store;
                                    MapFlowScript.StoreStart = "featured";
                                    Loading.LoadScene("maps", "LoadingScreenFail", true, HintMessageType.None);
                                    break;
                                }
                            default:
                                {
                                    _mainPopup.Close();

                                    // The descriptor offers restart but not revive, and its layout
                                    // follows the level's recap layout. Only the arcade case below
                                    // uses it.
                                    var desr = new PopupDescriptor { title = string.Empty, showButtonRestart = true, showButtonRevive = false };

                                    switch (LevelRoot.RecapLayout)
                                    {
                                        case RecapLayout.AirPlaneRecapLayout:
                                            desr.type = PopupType.PopupAirPlane;
                                            break;
                                        default:
                                            desr.type = PopupType.PopupDefault;
                                            break;
                                    }

                                    switch (GameplayRoot.GameplayType)
                                    {
                                        case EGamePlayType.GAMEPLAY_ENDLESS:
                                            {
                                                // Endless mode counts one more wave-group failure,
                                                // then returns to the map opened on the endless
                                                // view. Gameplay types other than endless and arcade
                                                // get no further action after the popup closes.
                                                Singleton.PlayerData.IncreaseNumberOfWaveGroupFails();
                                                MapFlowScript.StartView = MapFlowScript.TypeView.Endless;
                                                var scene = Loading.LoadScene("maps", "LoadingScreenSuccess", true,
                                                                              HintMessageType.Factoid);
                                                break;
                                            }
                                        case EGamePlayType.GAMEPLAY_ARCADE:
                                            PopupManager.CreateWinLoseWindow(desr);
                                            break;
                                    }

                                    break;
                                }
                        }
                    }
                    else
                    {
                        // During the first tutorial mission, forfeiting restarts that same mission
                        // through the fail loading screen.
                        Loading.LoadMission(LevelRoot.LoadedLevelDescription, "LoadingScreenFail", true, HintMessageType.None);
                    }
                });
                elementsList.Add(new StringControlledElement(forfeitButton.name, forfeitButton));
            }

            Transform starContainer = Utils.FindTransform(inMission, "Stars");
            if (starContainer != null)
            {
                // The star panel is filled only for main gameplay without a spy; every other case
                // destroys it in the else branch.
                if (GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_MAIN && !LevelRoot.LoadedLevelDescription.missionWithSpy)
                {
                    LevelProgressionInformation prog = Singleton.LevelProgression.RetrieveLevelProgression(LevelRoot.LoadedLevelDescription.levelName);
                    LevelBuilderUtility.LevelInfo levelInfo = LevelRoot.LoadedLevelDescription.levelInfo;
                    // Child index 0, 1 and 2 stand for the first, second and third star. For
                    // example, if only SndStar is earned, child 1 becomes ACTIVE and children 0
                    // and 2 become DISABLED.
                    for (int i = 0; i < starContainer.GetChildCount(); ++i)
                    {
                        var button = starContainer.GetChild(i).GetComponent<UIButton>();
                        TextScale ts = null;
                        if (button != null)
                        {
                            // With no stored progression for this level (prog null), every star
                            // button is disabled.
                            if (prog != null && ((i == 0 && prog.FstStar) || (i == 1 && prog.SndStar) || (i == 2 && prog.TrdStar)))
                            {
                                button.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
                            }
                            else
                            {
                                button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                            }
                            ts = button.GetComponentInChildren<TextScale>();
                        }
                        // Only the first three children get an info caption; any further child
                        // keeps its existing text.
                        switch (i)
                        {
                            case 0:
                                Utils.InitSpriteText(button.transform, "info", Zenmetor.Localization.Strings.GetString("VICTORY"));
                                break;
                            case 1:
                                string str = string.Empty;
                                // Builds the second-star objective text from the level's star
                                // kind, formatting ValueForSndStar into it for counts such as
                                // headshots, health or grenade and bazooka kills. A kind not
                                // listed here leaves the caption empty.
                                switch (levelInfo.SndStar)
                                {
                                    case SecondStar.Fake:
                                        str = Zenmetor.Localization.Strings.GetString(levelInfo.ValueForSndStar);
                                        break;
                                    case SecondStar.Headshot:
                                        str = Zenmetor.Localization.Strings.GetStringFormat("HEADSHOTS", levelInfo.ValueForSndStar);
                                        break;
                                    case SecondStar.Health:
                                        str = Zenmetor.Localization.Strings.GetStringFormat("HEALTH", levelInfo.ValueForSndStar);
                                        break;
                                    case SecondStar.Multikill:
                                        str = Zenmetor.Localization.Strings.GetString("DO MULTIKILL");
                                        break;
                                    case SecondStar.Rifle:
                                        str = Zenmetor.Localization.Strings.GetString("RIFLE ONLY");
                                        break;
                                    case SecondStar.Machinegun:
                                        str = Zenmetor.Localization.Strings.GetString("MACHINEGUN ONLY");
                                        break;
                                    case SecondStar.Mine:
                                        str = Zenmetor.Localization.Strings.GetString("AVOID ALL MINES");
                                        break;
                                    case SecondStar.Grenade:
                                        str = Zenmetor.Localization.Strings.GetStringFormat("X BY GRENADES", levelInfo.ValueForSndStar);
                                        break;
                                    case SecondStar.Bazooka:
                                        str = Zenmetor.Localization.Strings.GetStringFormat("X BY BAZOOKA", levelInfo.ValueForSndStar);
                                        break;
                                }
                                Utils.InitSpriteText(button.transform, "info", str);
                                break;
                            case 2:
                                // The cast applies before the modulo, so a limit of 125.7 gives
                                // (int)125.7 % 60 = 5 seconds and (int)(2.095) = 2 minutes. Values
                                // below 10 get a leading zero, so this shows "02:05" after the
                                // localized label.
                                int seconds = (int)levelInfo.MaxTimeForThirdStar % 60;
                                int minutes = (int)(levelInfo.MaxTimeForThirdStar / 60f);
                                string str2 = string.Format("{0} {1}:{2}",
                                                            Zenmetor.Localization.Strings.GetString("TARGET TIME"),
                                                            minutes > 9 ? minutes.ToString() : "0" + minutes,
                                                            seconds > 9 ? seconds.ToString() : "0" + seconds);
                                Utils.InitSpriteText(button.transform, "info", str2);
                                break;
                        }
                        if (ts != null)
                        {
                            // The text is rescaled after it is set, so the new length is taken
                            // into account.
                            ts.Scale();
                        }
                    }
                    // Uses the same mm:ss formatting as the target time. A gameplay time of 59.9
                    // gives 59 seconds and 0 minutes, so it shows "00:59".
                    int curSeconds = (int)GameplayRoot.GameplayTime % 60;
                    int curMinutes = (int)(GameplayRoot.GameplayTime / 60);
                    Transform caption2 = Utils.FindTransform(starContainer.parent, "CurrentTimeText");
                    caption2.GetComponent<SpriteText>().Text = string.Format("{0} {1}:{2}",
                                                                             Zenmetor.Localization.Strings.GetString("CURRENT TIME"),
                                                                             curMinutes > 9 ? curMinutes.ToString() : "0" + curMinutes,
                                                                             curSeconds > 9 ? curSeconds.ToString() : "0" + curSeconds);
                    caption2.GetComponent<TextScale>().Scale();
                }
                else
                {
                    // Removes the whole panel holding the stars, not just the star container, so
                    // the current-time text goes with it.
                    Destroy(starContainer.parent.gameObject);
                }
            }

            // Makes the settings button a direct child of the in-mission group, so its local
            // position below is measured in that group's space.
            Transform settingSpr = Utils.FindTransform(inMission, "SettingsButton");
            settingSpr.parent = inMission;

            // This is the same case in which the star panel is destroyed. The remaining buttons
            // are moved to x = 0 while keeping their y and z.
            if (GameplayRoot.GameplayType != EGamePlayType.GAMEPLAY_MAIN || (GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_MAIN && LevelRoot.LoadedLevelDescription.missionWithSpy))
            {
                if (continueButton != null)
                {
                    continueButton.transform.localPosition = new Vector3(0f, continueButton.transform.localPosition.y, continueButton.transform.localPosition.z);
                }
                if (forfeitButton != null)
                {
                    forfeitButton.transform.localPosition = new Vector3(0f, forfeitButton.transform.localPosition.y, forfeitButton.transform.localPosition.z);
                }
                if (settingSpr != null)
                {
                    settingSpr.localPosition = new Vector3(0f, settingSpr.localPosition.y, settingSpr.localPosition.z);
                }
            }

            // Any DebugButton under this popup is destroyed in mission mode.
            Transform debugButton = Utils.FindTransform(transform, "DebugButton");
            if (debugButton != null)
            {
                Destroy(debugButton.gameObject);
            }

            // The in-mission group ends up parented under the InMissionNoCheats transform found at
            // the start.
            inMission.parent = mission2;
        }
        else
        {
            // Map mode hides the mission group and instead offers credits, about and
            // privacy/terms.
            inMission.gameObject.SetActive(false);

            UIButton creditsButton = Utils.FindComponent<UIButton>(transform, "CreditsButton");
            if (creditsButton != null)
            {
                GUIUtils.HookButton(creditsButton, () =>
                {
                    Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
                    _mainPopup.Close();
                    PopupManager.CreateCreditsWindow();
                });
                elementsList.Add(new StringControlledElement(creditsButton.name, creditsButton));
            }

            UIButton aboutButton = Utils.FindComponent<UIButton>(transform, "AboutButton");
            if (aboutButton != null)
            {
                GUIUtils.HookButton(aboutButton, () =>
                {
                    Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
                    _mainPopup.Close();
                    PopupManager.CreateAboutWindow();
                });
                elementsList.Add(new StringControlledElement(aboutButton.name, aboutButton));
            }

            UIButton privacyTermsButton = Utils.FindComponent<UIButton>(transform, "PrivacyTermsButton");
            if (privacyTermsButton != null)
            {
                GUIUtils.HookButton(privacyTermsButton, () =>
                {
                    // Opens an external page in the system browser. Unlike the other buttons, it
                    // plays no sound and leaves the popup open.
                    Application.OpenURL("http://www.publisher.example/legal");
                });
                elementsList.Add(new StringControlledElement(privacyTermsButton.name, privacyTermsButton));
            }
        }

        // Runs on every close, whether it comes from Continue, Forfeit or the navigation buttons,
        // so cached storage is flushed each time the popup goes away.
        _mainPopup.AddOnCloseDelegate(() =>
        {
            StorageManagerCached.Flush();
        });

        // The named buttons are matched with the mapping table. The result is added only when it
        // is non-null and non-empty, so a popup with no matched buttons gets no controller
        // elements.
        List<BaseControlledElement> mappingElements = ControllerManager.ParseListToControlledElements(elementsList, _mappingInfo);
        if (mappingElements != null && mappingElements.Count > 0)
        {
            _mainPopup.MappingActiveElements.AddRange(mappingElements);
        }
    }
}
