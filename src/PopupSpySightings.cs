/*
 * Shows a popup of spy-sighting missions taken from SpyMissionHelper.SpyInfo, one slot per mission
 * id with up to five, each slot holding a mission plate and a try button that starts a spy copy of
 * that level. Init builds the popup, may offer an informant purchase that is free when
 * GetFreeInformant returns a window, fills the reward line and calls InitMissionsPlates. Every
 * interactive element goes into _listControlledElements and is matched by name against
 * _mappingInfo to build controller navigation. Spending an informant rebuilds the plates and
 * replaces every popup mapping except the close button, and _tryButtonActive lets only one mission
 * launch per Init.
 */
using UnityEngine;
using Zenmetor.Localization;
using System.Collections.Generic;
using System;

public class PopupSpySightings : MonoBehaviour
{
    private const string BUTTON_PREFAB = "Assets/Resources/GUI/Prefabs/Maps/MissionNodeBtn.prefab";
    private const float SPACING = 1;
    /// <summary>
    /// Horizontal span the mission slots are spread across, centred on zero by subtracting 125 in
    /// InitMissionsPlates.
    /// </summary>
    private const float WIDTH_LEFT_TO_RIGHT = 250;


    private Transform _missionOffset;
    private Transform _titleOffset;
    /// <summary>
    /// Set true by Init and cleared after the first mission launch, so later taps on any try button
    /// do nothing.
    /// </summary>
    private bool _tryButtonActive;
    private SpriteText _rewardText;
    private SpriteText _rewardAxisCount;
    private PackedSprite _rewardAxisIcon;

    private int _axisReward;

    private PopupWindow _mainPopup;

    private System.Collections.Generic.List<StringControlledElement> _listControlledElements = new System.Collections.Generic.List<StringControlledElement>();
    /// <summary>
    /// X triggers BuyButton; A triggers the focused slot; Right and Left step between neighbouring
    /// slots, 1 to 5. Slot names must match the "slot{i+1}" objects named in InitMissionsPlates.
    /// </summary>
    private readonly System.Collections.Generic.List<ControllerManager.MappingInfo> _mappingInfo = new System.Collections.Generic.List<ControllerManager.MappingInfo>()
    {
        new ControllerManager.MappingInfo(ControlledActions.ActionType.X, ControlledActions.ActionState.Down, "BuyButton", "BuyButton"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "slot1", "slot1"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "slot2", "slot2"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "slot3", "slot3"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "slot4", "slot4"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "slot5", "slot5"),

        new ControllerManager.MappingInfo(ControlledActions.ActionType.Right, ControlledActions.ActionState.Down, "slot1", "slot2"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Right, ControlledActions.ActionState.Down, "slot2", "slot3"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Right, ControlledActions.ActionState.Down, "slot3", "slot4"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Right, ControlledActions.ActionState.Down, "slot4", "slot5"),

        new ControllerManager.MappingInfo(ControlledActions.ActionType.Left, ControlledActions.ActionState.Down, "slot5", "slot4"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Left, ControlledActions.ActionState.Down, "slot4", "slot3"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Left, ControlledActions.ActionState.Down, "slot3", "slot2"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Left, ControlledActions.ActionState.Down, "slot2", "slot1"),

        new ControllerManager.ListMappingInfo("missionsList", new System.Collections.Generic.List<string>()
        {
            "slot1", "slot2", "slot3", "slot4", "slot5",
        }),
    };    

    public void Init()
	{
        // Resets the launch guard each time the popup is built.
        _tryButtonActive = true;
        _mainPopup = PopupManager.CreatePopupWindow(string.Empty, gameObject, false);
        _mainPopup.DoBlackColorForBacground();

        Transform offset = transform.FindChild("Offset");
        _titleOffset = offset.FindChild("TitleMain");
        _missionOffset = offset.FindChild("MissionOffset");
        Transform buyButtonOffset = offset.FindChild("ButtonOffset");
        Transform rewardsOffset = offset.FindChild("Rewards");
        _rewardText = Utils.FindComponent<SpriteText>(rewardsOffset, "Text");
        _rewardAxisCount = Utils.FindComponent<SpriteText>(rewardsOffset, "AxText");
        _rewardAxisIcon = Utils.FindComponent<PackedSprite>(rewardsOffset, "AxIcon");



        // Takes the first informant shop item and uses its clone; the cast gives null when the
        // clone is not an InformantShopItem, and then the buy block is removed below.
        ConsumableShopItem informant = Singleton.MiscellaneousManager.FindInformantShopItems()[0].Clone() as InformantShopItem;

        // On close, finds the scene's ButtonFlowCreate, if there is one, and clears its last spy
        // check time.
        _mainPopup.AddOnCloseDelegate(delegate()
        {
            // set last clicked informant normal
            ButtonFlowCreate buttonFlow = FindObjectOfType(typeof(ButtonFlowCreate)) as ButtonFlowCreate;
            if (buttonFlow != null)
            {
                buttonFlow.ClearLastCheckSpyTime();
            }
        });

        // Without spy data the popup closes at once; the mapping step at the end still runs on an
        // empty list and adds nothing.
        if (SpyMissionHelper.SpyInfo == null)
        {
            _mainPopup.Close();
        }
        else
        {
            // An informant can be bought only when one exists and MaxChance is false; otherwise
            // the whole buy block is destroyed.
            if (informant != null && !SpyMissionHelper.SpyInfo.MaxChance)
            {
                
                Transform onTimeTextTrans = Utils.FindTransform(buyButtonOffset, "SubTextOffer");

                if (onTimeTextTrans != null)
                {
                    // When a free informant window exists, the item's price becomes 0 and the "ONE
                    // TIME OFFER" label is shown; otherwise that label is destroyed.
                    SpyMissionHelper.FreeInformantsDates free = SpyMissionHelper.GetFreeInformant();
                    if (free != null)
                    {
                        informant.salePrice = 0;
                        informant.isOnSale = true;
                        SpriteText text = onTimeTextTrans.GetComponent<SpriteText>();
                        if(text != null)
                        {
                            text.Text = Strings.GetString("ONE TIME OFFER");
                            text.GetComponent<TextScale>().Scale();
                        }                        
                    }
                    else if(onTimeTextTrans != null)
                    {
                        Destroy(onTimeTextTrans.gameObject);
                    }
                }
                BuyEquipEquippedHandler button = Utils.FindComponent<BuyEquipEquippedHandler>(buyButtonOffset, "BuyButton");
                if (button != null)
                {
                    button.Init(informant, null);
                    // Does something only when the player owns an informant. It spends one, marks
                    // the mission checked, rebuilds the plates, removes the offer texts and
                    // records the free window as used.
                    button.BuyButtonDelegate += delegate()
                    {
                        Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);

                        if (Singleton.PlayerData.InformantAmount > 0)
                        {
                            // Cleared first so the rebuild holds only the new try buttons; the buy
                            // button's own elements are not added back.
                            _listControlledElements.Clear();
                            Singleton.PlayerData.InformantAmount--;
                            SpyMissionHelper.SetCheckedMission(true, false);
                            InitMissionsPlates();

                            Transform subText = Utils.FindTransform(buyButtonOffset, "SubText3");
                            if (subText != null)
                            {                                
                                Destroy(subText.gameObject);
                            }
                            if (onTimeTextTrans != null)
                            {
                                Destroy(onTimeTextTrans.gameObject);
                            }

                            SpyMissionHelper.FreeInformantsDates free = SpyMissionHelper.GetFreeInformant();
                            if (free != null)
                            {
                                // The key includes the free window's start and end, so each window
                                // is recorded separately.
                                StorageManagerCached.WriteCached(string.Format("Player.UseInformant.{0}.{1}",free.Start, free.End), true);
                            }
                            
                            // Drops every mapped element except the one indexed "CloseButton",
                            // then adds the freshly parsed ones and forces the controller to
                            // remap.
                            _mainPopup.MappingActiveElements.RemoveAll((BaseControlledElement elm) => { return elm.Index != "CloseButton"; });
                            System.Collections.Generic.List<BaseControlledElement> newListControl = ControllerManager.ParseListToControlledElements(_listControlledElements, _mappingInfo);
                            if (newListControl != null && newListControl.Count > 0)
                            {
                                _mainPopup.MappingActiveElements.AddRange(newListControl);
                            }
                            Singleton.ControllerManager.ForcedRemapping();
                        }
                    };                    
                    // The buy button's elements are added to the navigation list only on this
                    // first build.
                    _listControlledElements.AddRange(button.GetActiveElements());
                }
            }
            else
            {
                 Destroy(buyButtonOffset.gameObject);
            }

            // The popup has no OK button or currency display; the reward line and the slots are
            // filled next.
            _mainPopup.RemoveOKButton();
            _mainPopup.RemoveCurrency();
            InitRewardItem();
            InitMissionsPlates();
        }       

        // Builds the initial controller mapping from whatever was collected above; nothing is
        // added if the list is empty.
        System.Collections.Generic.List<BaseControlledElement> listControl = ControllerManager.ParseListToControlledElements(_listControlledElements, _mappingInfo);
        if (listControl != null && listControl.Count > 0)
        {
            _mainPopup.MappingActiveElements.AddRange(listControl);
        }        
	}

    /// <summary>
    /// For each mission id at index i, fills "slot{i+1}": it clears any earlier icon, makes a
    /// plate, copies the level description as a spy mission, sets the two title lines, wires the
    /// try button and places the slot. It then destroys the unused slots, and it runs again after
    /// an informant is spent.
    /// </summary>
    private void InitMissionsPlates()
    {
        GameObject missionSlots = Utils.FindObject(gameObject, "MissionsOffset");

        for(int i = 0; i < SpyMissionHelper.SpyInfo.ListAllMissionsKontagentIds.Count; i++)
        {
            GameObject slot = Utils.FindObject(missionSlots, "slot" + (i + 1).ToString());
            Transform missionIconOffset = slot.transform.FindChild("IconOffset");
            // Removes the plate from an earlier build so a rebuild does not stack two plates.
            if (missionIconOffset.childCount > 0)
            {                
                Destroy(missionIconOffset.GetChild(0).gameObject);
            }
            ButtonItem btnItem = null;
            if (MapFlowScript.Campaign != null)
            {
                // Uses the campaign's prefab cache when a campaign exists, otherwise loads and
                // instantiates the prefab from its path.
                btnItem = (Instantiate(MapFlowScript.Campaign.GetPrefabFromCache(BUTTON_PREFAB)) as GameObject).GetComponent<ButtonItem>();
            }
            ButtonItem currentPlate = btnItem != null ? btnItem : Utils.LoadAndInstantiateAssetByPath(BUTTON_PREFAB).GetComponentInChildren<ButtonItem>();            
            currentPlate.transform.parent = missionIconOffset;
            currentPlate.transform.localPosition = Vector3.zero;

            // Looks up the level whose kontagentMissionID equals this slot's mission id.
            LevelBuilderUtility.LevelDescription origLevel = MapFlowScript.LevelDescriptions.Find(delegate(LevelBuilderUtility.LevelDescription lev)
            {
                return lev.kontagentMissionID == SpyMissionHelper.SpyInfo.ListAllMissionsKontagentIds[i];
            });

            // Builds a new description field by field, so setting missionWithSpy and replacing
            // levelInfo leave the original in LevelDescriptions unchanged.
            LevelBuilderUtility.LevelDescription choosedLevel = new LevelBuilderUtility.LevelDescription();
            choosedLevel.ambientTheme = origLevel.ambientTheme;
            choosedLevel.cameraCollisionMode = origLevel.cameraCollisionMode;
            choosedLevel.completeCutsceneID = origLevel.completeCutsceneID;
            choosedLevel.failCutsceneID = origLevel.failCutsceneID;
            choosedLevel.gamePlayDescription = origLevel.gamePlayDescription;
            choosedLevel.isReference = origLevel.isReference;
            choosedLevel.kontagentMissionID = origLevel.kontagentMissionID;
            choosedLevel.landmineID = origLevel.landmineID;
            choosedLevel.levelName = origLevel.levelName;
            choosedLevel.levelStartInfo = origLevel.levelStartInfo;
            choosedLevel.lightmapPreset = origLevel.lightmapPreset;
            choosedLevel.musicTheme = origLevel.musicTheme;
            choosedLevel.recapLayout = origLevel.recapLayout;
            choosedLevel.scenePath = origLevel.scenePath;
            choosedLevel.stages = origLevel.stages;
            choosedLevel.missionWithSpy = true;
            choosedLevel.levelInfo = new LevelBuilderUtility.LevelInfo();
            choosedLevel.levelInfo.TitleName = origLevel.levelInfo.TitleName;
            choosedLevel.levelInfo.TitleDateTime = origLevel.levelInfo.TitleDateTime;
            choosedLevel.levelInfo.IdRecommended = origLevel.levelInfo.IdRecommended;
            choosedLevel.levelInfo.RewardWarCach = origLevel.levelInfo.RewardWarCach;
            choosedLevel.levelInfo.ExploisionMission = origLevel.levelInfo.ExploisionMission;
            choosedLevel.levelInfo.MinGrenades = origLevel.levelInfo.MinGrenades;
            choosedLevel.levelInfo.MinBazookas = origLevel.levelInfo.MinBazookas;
            choosedLevel.levelInfo.MissionIconLocked = origLevel.levelInfo.MissionIconLocked;
            choosedLevel.levelInfo.MissionIconNotPassed = origLevel.levelInfo.MissionIconNotPassed;
            choosedLevel.levelInfo.MissionIconPassed = origLevel.levelInfo.MissionIconPassed;
            // The spy copy has no upsells and no trial or top-secret weapon.
            choosedLevel.levelInfo.UpsellsInfo = new List<LevelBuilderUtility.UpsellInfo>();
            choosedLevel.levelInfo.IdTrialWeapon = null;
            choosedLevel.levelInfo.IdTopSecretWeapon = null;

            // True when MaxChance is set and this slot's index is not the super-spy index. With
            // MaxChance and IdOfMisssionWithSuperSpy = 2, only slot3 keeps its try button; with
            // the default -1, every slot loses it.
            bool onlySpyButtonActive = SpyMissionHelper.SpyInfo.MaxChance && !(SpyMissionHelper.SpyInfo.IdOfMisssionWithSuperSpy == i);
            
            Vector2 size = currentPlate.Init(choosedLevel, 0.08f, onlySpyButtonActive) * 0.08f;

            // set name of mission
            string prev = Strings.GetString(choosedLevel.levelInfo.TitleName);
            // Tries an ASCII comma, a full-width comma, an ideographic comma, an ideographic
            // space, then a plain space, and keeps the first split that gives more than one part.
            // "Alpha, Beta" gives "Alpha" on line one and "Beta" plus TitleDateTime on line two;
            // with no separator the whole title goes on line one.
            string[] array = prev.Split(",".ToCharArray());
            if (array.Length <= 1)
                array = prev.Split("，".ToCharArray());
            if (array.Length <= 1)
                array = prev.Split("、".ToCharArray());
            if (array.Length <= 1)
                array = prev.Split("　".ToCharArray());
            if (array.Length <= 1)
                array = prev.Split(" ".ToCharArray());

            currentPlate.Campaign = null;
            UIButton mainButton = Utils.FindComponent<UIButton>(slot, "TryButton");
            SpriteText text1 = Utils.FindComponent<SpriteText>(mainButton.gameObject, "Text1");
            SpriteText text2 = Utils.FindComponent<SpriteText>(mainButton.gameObject, "Text2");
            if (text1 != null && array != null)
            {
                text1.Text = array[0];
                text1.GetComponent<TextScale>().Scale();
            }
            if (text2 != null && array != null && array.Length > 1)
            {
                text2.Text = string.Format("{0} {1}", array[1].TrimStart(" ".ToCharArray()), choosedLevel.levelInfo.TitleDateTime);
                text2.GetComponent<TextScale>().Scale();
            }
            if (mainButton != null)
            {
                if (!onlySpyButtonActive)
                {
                    // Acts only on a tap while the guard is set. It bumps the daily spy count,
                    // stores the current hour, recalculates the reward, clears events, loads the
                    // copied level and then clears the guard.
                    mainButton.SetInputDelegate(delegate(ref POINTER_INFO ptr)
                    {
                        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && _tryButtonActive)
                        {                            
                            Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);

                            int spyCountToday = StorageHelper.ReadXml<int>("Spy.CountToday", 0);
                            spyCountToday++;

                            StorageManagerCached.WriteCached("Spy.CountToday", spyCountToday);
                            StorageManagerCached.WriteCached("Spy.HoursLastStopSpy", SpyMissionHelper.GetHoursOfCurrentDay());

                            // recalculate spy and reward, so it cant be recalculated by another ingame click
                            SpyMissionHelper.CalculateSpyReward();

                            // clear events because screen will change
                            Singleton.GameEventsManager.ClearEventForNormalGameplay();
                            Loading.LoadMission(choosedLevel, "LoadingScreenBrief", true, HintMessageType.Factoid);
                            _tryButtonActive = false;
                        }
                    });
                    // Registered under the slot's name so the slotN entries in _mappingInfo reach
                    // this button.
                    _listControlledElements.Add(new StringControlledElement(slot.name, mainButton));
                }
                else
                {
                    // Removes any earlier entry for this slot and destroys its try button, leaving
                    // only the plate.
                    _listControlledElements.RemoveAll((StringControlledElement nam) => { return nam.Index == slot.name; });
                    Destroy(mainButton.gameObject);
                }
            }

            // x = 250 / (n + 1) * (i + 1) - 125 for n missions; with n = 3 the slots sit at -62.5,
            // 0 and 62.5.
            slot.transform.localPosition = Vector3.right *  (WIDTH_LEFT_TO_RIGHT / (SpyMissionHelper.SpyInfo.ListAllMissionsKontagentIds.Count + 1) * (i + 1) - 125);
        }

        // Destroys the slots after the last mission, from slot{n+1} up to slot6.
        for (int i = SpyMissionHelper.SpyInfo.ListAllMissionsKontagentIds.Count; i <= 5; i++)
        {
            GameObject missionSlot = Utils.FindObject(missionSlots, "slot" + (i + 1).ToString());
            Destroy(missionSlot);
        }


    }

    private void InitRewardItem()
    {
        // The shown reward is SpyMissionHelper's maximum reward.
        _axisReward = SpyMissionHelper.FindMaxReward();
        // All three parts must be present; otherwise the whole Rewards group is removed.
        if (_rewardText != null && _rewardAxisIcon != null && _rewardAxisCount != null)
        {
            _rewardAxisCount.Text = string.Format("{0}", _axisReward);
            // Refreshes the localized text before its width is measured below.
            _rewardText.GetComponent<LocalizationComponent>().UpdateText();

            // calculate positions
            float cmdX = 0;
            cmdX += _rewardText.TotalWidth / 2;
            _rewardText.transform.localPosition = Vector3.right * cmdX;
            cmdX += _rewardText.TotalWidth / 2 + 1;

            cmdX += _rewardAxisIcon.width / 2;
            _rewardAxisIcon.transform.localPosition = Vector3.right * cmdX;
            cmdX += _rewardAxisIcon.width / 2 + 1;

            cmdX += _rewardAxisCount.TotalWidth / 2;
            _rewardAxisCount.transform.localPosition = Vector3.right * cmdX;
        }
        else
        {
            Transform transRewardOffset = Utils.FindTransform(transform, "Rewards");
            if (transRewardOffset != null)
            {
                Destroy(transRewardOffset.gameObject);
            }
        }
    }
}
