/*
 * Shows the popup announcing that the bureau store group is unlocked, grants the unlock reward in
 * axis currency, and offers a button that opens the store on the bureau group. Init does the
 * granting and the storage writes first. It then creates the popup, wires the button through
 * InitBureauButton, lays out the reward row through InitRewardItem and places an icon inside the
 * first sentence. When no grant info is passed, Init looks one up and uses stored flags to decide
 * whether the popup comes from the tutorial, which changes the currency source and the texts
 * shown.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

public class PopupBureauUnlock : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Gap between neighbouring widgets in the reward row.
    /// </summary>
    private const float SPACING = 1f;

    #endregion

    #region Variables

    private PopupWindow _mainPopup;
    private StoreScreen _storeScreen;
    private MapFlowScript _mapFlow;
    private PlayerData.InitialGrantInfo _info;

    /// <summary>
    /// Maps the A button's Down state to the BureauStore button.
    /// </summary>
    private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>
		                                                             {
		                                                                    new ControllerManager.MappingInfo(
		                                                                        ControlledActions.ActionType.A,
		                                                                        ControlledActions.ActionState.Down,
		                                                                        "BureauStore", "BureauStore")
		                                                             };

    private SpriteText _rewardText;
    private SpriteText _rewardAxisCount;
    private PackedSprite _rewardAxisIcon;

    #endregion

    #region Methods

    /// <summary>
    /// The axis currency is added on every call, before any UI is built.
    /// </summary>
    public void Init(PlayerData.InitialGrantInfo info)
    {
        _info = info;

        bool fromTutorial = false;
        // Without explicit info, falls back to the grant whose MissionNumber is 106, which is null
        // when none matches. fromTutorial is true only when the stored ShouldGivePrize flag is set
        // and the ShowBureau statistic is 0.
        if (_info == null)
        {
            _info = Singleton.PlayerData.InitialGrantsInfo.Find(grant => grant.MissionNumber == 106);
            fromTutorial = (StorageHelper.ReadBool("ShouldGivePrize", false) && GameStatistic.GetValueInt("ShowBureau") == 0);
        }

        // The flag is cleared after being read above and is flushed together with the bureau
        // unlock, so a later call does not see it set unless it is written again.
        StorageManagerCached.WriteCached("ShouldGivePrize", false);
        Singleton.ShopData.UnlockBureauGroup();
        StorageManagerCached.Flush();
        if (_info != null)
        {
            Singleton.PlayerData.AddAxisCurrency(_info.CompleteReward, fromTutorial ? PlayerData.APSource.FromTutorial : PlayerData.APSource.InitialGrants);
        }

        Transform offset = transform.FindChild("Offset");

        Transform rewards = offset.FindChild("Rewards");
        // The reward widgets are looked up only when there is grant info; otherwise they stay null
        // and the Rewards node is destroyed further down.
        if (_info != null)
        {
            _rewardText = Utils.FindComponent<SpriteText>(rewards, "Text");
            _rewardAxisCount = Utils.FindComponent<SpriteText>(rewards, "AxText");
            _rewardAxisIcon = Utils.FindComponent<PackedSprite>(rewards, "AxIcon");
        }

        // The popup must exist before InitBureauButton runs, because that method adds its
        // controlled element to _mainPopup.ControlledElements.
        _mainPopup = PopupManager.CreateOKPopupWindow(string.Empty, gameObject, null);
        _mainPopup.DoBlackColorForBacground();
        _mainPopup.RemoveOKButton();
        _mainPopup.RemoveCloseButton();
        _mainPopup.RemoveCurrency();

        // On close, resets the spy check time on the scene's ButtonFlowCreate, if one exists.
        _mainPopup.AddOnCloseDelegate(() =>
        {
            var clf = FindObjectOfType(typeof(ButtonFlowCreate)) as ButtonFlowCreate;
            if (clf != null)
            {
                clf.ClearLastCheckSpyTime();
            }
        });

        _storeScreen = MapFlowScript.StoreScreen;
        _mapFlow = MapFlowScript.MapFlow;

        InitBureauButton();

        if (_info != null)
        {
        Utils.InitSpriteText(rewards, "Text", Strings.GetString("REWARDS:"));

        InitRewardItem();
        }
        else
        {
            Destroy(rewards.gameObject);
        }

        SpriteText _subText1 = Utils.FindComponent<SpriteText>(offset, "SubText1");
        if (_subText1 != null)
        {
            PackedSprite _icon = _subText1.transform.GetComponentInChildren<PackedSprite>();

            _subText1.Text = " ";
            float _single_space_width = _subText1.TotalWidth;

            // Enough spaces to span the icon: an icon width of 3.5 over a space width of 1 gives
            // 4.
            int _space_count = (int)(_icon.width / _single_space_width) + 1;

            string _spaces = string.Empty;
            for (int _space_index = 0; _space_index < _space_count; _space_index++)
            {
                _spaces += " ";
            }

            // The placeholder is appended in parentheses after the localized sentence. The raw
            // template is displayed first so that the index of {0} can be read before formatting.
            string _temp = (fromTutorial ? Strings.GetString("BUREAU_UNLOCK_TEXT_1_1") : Strings.GetString("BUREAU_UNLOCK_TEXT_1")) + " ({0})";

            _subText1.Text = _temp;

            int _index_of_device_icon_pos = _subText1.DisplayString.IndexOf("{0}");

            _subText1.Text = string.Format(_temp, _spaces);

            // The midpoint of the insertion points at the start and end of the space run gives the
            // gap's centre; the icon is then raised from there by half the BaseHeight.
            Vector3 _center_point = (_subText1.GetInsertionPointPos(_index_of_device_icon_pos)
                                     + _subText1.GetInsertionPointPos(_index_of_device_icon_pos + _space_count)) / 2;

            float _y = (2 * _center_point.y + _subText1.BaseHeight) / 2;

            _icon.transform.position = new Vector3(_center_point.x, _y, _center_point.z);
        }

        // In the tutorial case the remaining texts switch to the _1 localization keys, and
        // SubText3's first child gets the same key as SubText3.
        if (fromTutorial)
        {
            var subText2 = Utils.FindComponent<LocalizationComponent>(offset, "SubText2");
            var subText3 = Utils.FindComponent<LocalizationComponent>(offset, "SubText3");
            var subText32 = subText3.transform.GetChild(0).GetComponent<LocalizationComponent>();
            if (subText2 != null)
            {
                var _string = Strings.GetString("BUREAU_UNLOCK_TEXT_2_1");
                subText2.SetString("BUREAU_UNLOCK_TEXT_2_1");
            }
            if (subText3 != null)
            {
                var _string = Strings.GetString("BUREAU_UNLOCK_TEXT_3_1");
                subText3.SetString("BUREAU_UNLOCK_TEXT_3_1");
            }
            if (subText32 != null)
            {
                subText32.SetString("BUREAU_UNLOCK_TEXT_3_1");
            }
        }
    }

    /// <summary>
    /// Hooks the BureauStore button and registers it for controller input; _storeScreen, _mapFlow
    /// and _mainPopup are read only when the button is clicked.
    /// </summary>
    private void InitBureauButton()
    {
        UIButton _view_btn = Utils.FindComponent<UIButton>(transform, "BureauStore");
        GUIUtils.HookButton(_view_btn, () =>
                                        {
                                            // All store groups are unlocked before the bureau
                                            // group is selected.
                                            Singleton.ShopData.UnlockStoreGroups();

                                            _storeScreen.SelectGroupByName("bureau");

                                            // Only a click made while the stored flag is unset
                                            // points all three view fields at MainMenu; writing
                                            // the flag keeps later clicks from doing it again.
                                            if (!StorageHelper.ReadBool("GoAfterBureauUnlockedToMainMenu", false))
                                            {
                                                StorageManagerCached.WriteCached("GoAfterBureauUnlockedToMainMenu", true);
                                                MapFlowScript.FirstView = MapFlowScript.TypeView.MainMenu;
                                                MapFlowScript.LastView = MapFlowScript.TypeView.MainMenu;
                                                MapFlowScript.LastLastView = MapFlowScript.TypeView.MainMenu;
                                            }

                                            StartCoroutine(_mapFlow.GoToView(MapFlowScript.TypeView.Store, false));

                                            _mainPopup.Close();
                                        });

        BaseControlledElement _controlledElement = ControllerManager.GetControlledElementFromObject(_view_btn.name, _view_btn, _mappingInfo);
        if (_controlledElement != null)
        {
            _mainPopup.ControlledElements.Add(_controlledElement);
        }
    }

    /// <summary>
    /// Lays out the label, axis icon and count left to right, shifted so the row ends at the
    /// parent's origin. With label 6, icon 2 and count 3, the total is 13, where the 2 covers both
    /// SPACING gaps. The centres come out at -10, -5 and -1.5, and the count's right edge sits at
    /// 0. When any widget is missing, the Rewards node is destroyed instead.
    /// </summary>
    private void InitRewardItem()
    {
        if (_rewardText != null && _rewardAxisIcon != null && _rewardAxisCount != null)
        {
            _rewardAxisCount.Text = string.Format("{0}", _info.CompleteReward);

            float _width_plate_numbers = _rewardText.TotalWidth + _rewardAxisCount.TotalWidth + _rewardAxisIcon.width + 2;

            float _offset_next_x = 0.0f;

            _offset_next_x += _rewardText.TotalWidth / 2;
            _rewardText.transform.localPosition = Vector3.right*(_offset_next_x - _width_plate_numbers);
            _offset_next_x += _rewardText.TotalWidth / 2 + SPACING;

            _offset_next_x += _rewardAxisIcon.width / 2;
            _rewardAxisIcon.transform.localPosition = Vector3.right * (_offset_next_x - _width_plate_numbers);
            _offset_next_x += _rewardAxisIcon.width / 2 + SPACING;

            _offset_next_x += _rewardAxisCount.TotalWidth / 2;
            _rewardAxisCount.transform.localPosition = Vector3.right * (_offset_next_x - _width_plate_numbers);
        }
        else
        {
            Transform rewards = Utils.FindTransform(transform, "Rewards");
            if (rewards != null)
            {
                Destroy(rewards.gameObject);
            }
        }
    }

    #endregion
}
