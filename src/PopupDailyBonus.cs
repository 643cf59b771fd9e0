/*
 * Shows the daily bonus popup for a given day: it looks up that day's reward, displays it on a
 * reward plate, adds an amount row for currency rewards, and fills a strip of five day plates
 * around the current day. Its Continue button acknowledges the pending bonus and hands out the
 * reward: a mystery box, an inventory item that is also equipped, or soft or hard currency. It
 * then closes the popup and reports the reward to analytics. Init also resets the stored spy
 * mission counters when the popup opens. InitRewardItem relies on _plateNumbers and
 * _unlockItemTransform, which Init assigns before calling it.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

public class PopupDailyBonus : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Node under which the reward plate prefab is instantiated; Init sets it before InitRewardItem
    /// runs.
    /// </summary>
    private Transform _unlockItemTransform;
    /// <summary>
    /// Currency amount row: destroyed for inventory rewards and re-centred for currency rewards.
    /// </summary>
    private Transform _plateNumbers;
    private string _textReward;
    /// <summary>
    /// One plate per slot in the day strip, filled by InitDayPlates.
    /// </summary>
    private DailyBonusDayPlate[] _dayPlates;

    /// <summary>
    /// Maps the A button's Down state to the ContinueButton.
    /// </summary>
    private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>
		                                                             {
		                                                                 // Clicks
		                                                                 new ControllerManager.MappingInfo(
		                                                                     ControlledActions.ActionType.A,
		                                                                     ControlledActions.ActionState.Down,
		                                                                     "ContinueButton", "ContinueButton")
		                                                             };

    #endregion

    #region Constructors

    public PopupDailyBonus()
    {
        _textReward = string.Empty;
    }

    #endregion

    #region Methods

    /// <summary>
    /// The reward tuple carries either an inventory item, which may be a mystery box, or a currency
    /// item. The day strip is driven by the tuple's ActualDay rather than by the day argument.
    /// </summary>
    public void Init(int day)
    {
        StorageManagerCached.WriteCached("Player.LastTier", 0);
        var tuple = DailyBonusRewards.GetRewardForDay(day);

        var _invetoryItemReward = tuple.InventoryShopItem;
        var _misteryBoxItemReward = tuple.InventoryShopItem as MisteryBoxShopItem;
        var _currencyItemReward =  tuple.CurrencyShopItem;

        PopupWindow mainPopup = null;
        mainPopup = PopupManager.CreatePopupWindow(string.Empty, gameObject);

        var _offset = transform.FindChild("Offset");
        var _title_main = _offset.FindChild("TitleMain");
        var _rewards = _offset.FindChild("Rewards");
        _plateNumbers = _offset.FindChild("PlateNumbers");

        Utils.InitSpriteText(_title_main, "Text", Strings.GetString("DAILY SUPPLIES"));
        Utils.InitSpriteText(_title_main, "SubText", Strings.GetString("Earn supplies every day you play"));

        _unlockItemTransform = _rewards.FindChild("Plate");

        var _continueButton = Utils.FindComponent<UIButton>(transform, "ContinueButton");
        // Rewards are granted only here, when Continue is pressed.
        GUIUtils.HookButton(_continueButton, () =>
        {
            DailyBonusHelper.AcknowledgePendingDailyBonusReward();
               var flow = FindObjectOfType(typeof(ButtonFlowCreate)) as ButtonFlowCreate;

               // A mystery box may open its own popup through the ref argument. If it does, the
               // daily popup closes only when that popup is destroyed; otherwise it closes right
               // away.
               if(_misteryBoxItemReward != null)
               {
                   PopupWindow winPopUp = null;
                   _misteryBoxItemReward.Give(ref winPopUp);

                   if (winPopUp != null)
                    {
                        winPopUp.AddOnDestroyDelegate(() =>
                        {
                             mainPopup.Close();
                            if(flow != null)
                            {
                                flow.ClearLastCheckSpyTime();
                            }
                        });
                    }
                    else
                    {
                        mainPopup.Close();
                        if (flow != null)
                        {
                            flow.ClearLastCheckSpyTime();
                        }
                    }
               }
               else
               {
                   // An inventory reward is given and then equipped. A currency reward goes to
                   // soft currency when its currency is "soft" and to hard currency for any other
                   // value, with the amount truncated to int.
                   if (_invetoryItemReward != null)
                   {
                    _invetoryItemReward.Give();
                    _invetoryItemReward.Equip();
                   }
                   else if (_currencyItemReward != null)
                   {
                       if (_currencyItemReward.currency == "soft")
                       {
                           Singleton.PlayerData.AddSoftCurrency((int)_currencyItemReward.amount, "Daily Bonus", "CREDIT_SC");
                       }
                       else
                       {
                           Singleton.PlayerData.AddHardCurrency((int)_currencyItemReward.amount, PlayerData.HCSource.DailyBonus, "Daily Bonus", "CREDIT_IN_GAME_AWARD");
                       }
                   }

                mainPopup.Close();

                   if (flow != null)
                   {
                       flow.ClearLastCheckSpyTime();
                   }
               }

               // Analytics assume that either an inventory reward or a currency reward exists; a
               // non-consumable inventory item falls back to the currency amount, or to 1 when
               // there is no currency reward.
               string itemName = _invetoryItemReward != null ? _invetoryItemReward.NameId : _currencyItemReward.Name;
               int amount = _invetoryItemReward is ConsumableShopItem ? (_invetoryItemReward as ConsumableShopItem).count : (_currencyItemReward != null ? (int)_currencyItemReward.amount : 1);

               GameAnalyticsKontagent.RecievedDailyBonusReward(itemName, amount);
        });

        // Registers the Continue button for controller input through _mappingInfo; nothing is
        // added when the lookup returns null.
        BaseControlledElement _controlledElement = ControllerManager.GetControlledElementFromObject(_continueButton.name, _continueButton, _mappingInfo);
        if (_controlledElement != null)
        {
            mainPopup.ControlledElements.Add(_controlledElement);
        }

        mainPopup.RemoveOKButton();
        mainPopup.RemoveCurrency();
        mainPopup.RemoveCloseButton();

        // An inventory reward takes precedence over a currency reward when both are set.
        if (_invetoryItemReward != null)
        {
            InitRewardItem(_invetoryItemReward);
        }
        else if (_currencyItemReward != null)
        {
            InitRewardItem(_currencyItemReward);
        }

        InitDayPlates(tuple.ActualDay);

        var _titRewards = string.Empty;

        Utils.InitSpriteText(_rewards, "Title/Text", _titRewards);

        // Creates spy info when none exists and stores it with RewardCount -1000. It also resets
        // today's spy count and the hours since the last stop to zero.
        var _spyInfo = SpyMissionHelper.SpyInfo;
        if (_spyInfo == null)
        {
            _spyInfo = new SpyInformation();
        }
        _spyInfo.RewardCount = -1000; //Passed the point of taking a reward! :)
        StorageManagerCached.WriteCached("Spy.Info", _spyInfo);
        StorageManagerCached.WriteCached("Spy.CountToday", 0);
        StorageManagerCached.WriteCached("Spy.HoursLastStopSpy", 0f);
    }

    /// <summary>
    /// Fills five slots, starting one day before today, or at today when today is 1. When today is
    /// the day before the nearest special day, it starts one more day back, so the special day
    /// falls on the fourth slot instead of appearing twice. With today 5, nearest special 8 and
    /// further special 15, the slots show days 4 (passed), 5 (today), 6 (tomorrow, with the special
    /// arrow), 8 and 15.
    /// </summary>
    private void InitDayPlates(int today)
    {
        _dayPlates = new DailyBonusDayPlate[5];
        var offset = Utils.FindObject(gameObject, "DaysOffset");

        int day = today > 1 ? today - 1 : today;
        var specialDayNearestFuture = DailyBonusRewards.GetNextSpecialReward(today).ActualDay;
        var specialDayFurther = DailyBonusRewards.GetNextSpecialReward(specialDayNearestFuture).ActualDay;

        if(today == specialDayNearestFuture - 1)
        {
            day--;
        }

       for (int i = 0 ; i < _dayPlates.Length; i++)
       {
           var Slot = Utils.FindObject(offset, "slot" + (i + 1).ToString());
           _dayPlates[i] = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Popups/Parts/DailyBonusDayPlate.prefab").GetComponent<DailyBonusDayPlate>();
           _dayPlates[i].transform.parent = Slot.transform;
           _dayPlates[i].transform.localPosition = Vector3.zero;

           var state = DailyBonusDayPlate.EState.PASSED;
           var arrowState = DailyBonusDayPlate.EArrowState.HIDDEN;

           if (day < today)
           {
               state = DailyBonusDayPlate.EState.PASSED;
               arrowState = DailyBonusDayPlate.EArrowState.PASSED;
           }

           if (day == today)
           {
               state = DailyBonusDayPlate.EState.TODAY;
               arrowState = DailyBonusDayPlate.EArrowState.TODAY;
           }
           // For future slots, the third slot's arrow is marked special. The fourth slot's day is
           // replaced by the nearest special day, and the fifth slot's by the one after it, with
           // its arrow hidden. The state is chosen before the replacement, so those plates show
           // FUTURE or TOMORROW based on the running day.
           if (day > today)
            {
                if(day == today + 1)
                    state = DailyBonusDayPlate.EState.TOMORROW;
                else
                    state = DailyBonusDayPlate.EState.FUTURE;

                if (i == _dayPlates.Length - 3)
                {
                    arrowState = DailyBonusDayPlate.EArrowState.SPECIAL;
                }
                else
                {
                    arrowState = DailyBonusDayPlate.EArrowState.FUTURE;
                }

                if (i == _dayPlates.Length - 2)
                {
                    day = specialDayNearestFuture;
                }

                if(i == _dayPlates.Length - 1)
                {
                    day = specialDayFurther;
                    arrowState = DailyBonusDayPlate.EArrowState.HIDDEN;
                }
            }

            // Arrow width is half the world-space x distance to the next slot; when no next slot
            // is found it stays 0.
            var sprite_next = Utils.FindObject(offset, "slot" + (i + 2).ToString());
            float arrowWidth = 0.0f;
            if(sprite_next != null)
            {
                arrowWidth = (sprite_next.transform.position.x - Slot.transform.position.x) / 2;
            }

            _dayPlates[i].Init(state,
                arrowState,
                DailyBonusRewards.GetRewardForDay(day),
               arrowWidth);

           // Counting resumes from the value just used, including a replaced special day.
           day++;
       }
    }

    /// <summary>
    /// Consumable rewards and other inventory items both drop the amount row, while currency
    /// rewards keep one currency icon next to the amount. For any non-null reward, the reward plate
    /// prefab is placed under Plate at 0.8 scale, the daily bonus effect is spawned, and the
    /// plate's buy and equip handler is removed.
    /// </summary>
    private void InitRewardItem(ShopConfigItem rewardItem)
    {
      if(rewardItem != null)
      {
       
          PackedSprite sc_img = Utils.FindComponent<PackedSprite>(_plateNumbers, "HcImage");
          PackedSprite hc_img = Utils.FindComponent<PackedSprite>(_plateNumbers, "ScImage");
          SpriteText numbers = Utils.FindComponent<SpriteText>(_plateNumbers, "Numbers");

          if(rewardItem is ConsumableShopItem)
          {
              _textReward = (rewardItem as ConsumableShopItem).LocalizatedName;

              Destroy(sc_img.gameObject);
              Destroy(hc_img.gameObject);
              Destroy(_plateNumbers.gameObject);
          }
          else if (rewardItem is InventoryShopItem)
          {
              _textReward = (rewardItem as InventoryShopItem).LocalizatedName;
              Destroy(_plateNumbers.gameObject);
          }
          else if(rewardItem is CurrencyShopItem)
          {
              _textReward = (rewardItem as CurrencyShopItem).LocalizatedName;
              numbers.Text = string.Format("{0}", (rewardItem as CurrencyShopItem).amount);

              var _offset_next_x = 0.0f;

              // "soft" keeps the sprite found under ScImage; any other currency keeps the one
              // under HcImage.
              if((rewardItem as CurrencyShopItem).currency == "soft")
              {
                  Destroy(sc_img.gameObject);
                  _offset_next_x += hc_img.width / 2.0f;
                  hc_img.transform.localPosition = new Vector3(_offset_next_x, 0.0f, 0.0f);
                   _offset_next_x += hc_img.width / 2.0f;
              }
              else
              {
                  Destroy(hc_img.gameObject);
                    _offset_next_x += sc_img.width / 2.0f;
                    sc_img.transform.localPosition = new Vector3(_offset_next_x, 0.0f, 0.0f);
                   _offset_next_x += sc_img.width / 2.0f;
              }

              // Icon, a gap of 1, then the amount. With icon width 4 and amount width 6, the icon
              // centre is 2, the amount centre is 8 and the run ends at 11, so the row moves 5.5
              // to the left of its current position to centre it.
              _offset_next_x += 1.0f;
              _offset_next_x += numbers.TotalWidth / 2.0f;
              numbers.transform.localPosition = new Vector3(_offset_next_x, 0.0f, 0.0f);

              //PLATE Centring
              _offset_next_x += numbers.TotalWidth / 2.0f;              
              _plateNumbers.transform.localPosition -= Vector3.right * _offset_next_x /2;
          }

           GameObject instance = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/DailyBonusRewardPlate.prefab");
           instance.transform.parent = _unlockItemTransform;
           instance.transform.localPosition = Vector3.zero;

           var _inventoryStoreFrontItemPlate = instance.GetComponent<InventoryStoreFrontItemPlate>();
           _inventoryStoreFrontItemPlate.Init(rewardItem, false, false);
           instance.transform.localScale = 0.8f*Vector3.one;

           SpawnEffect("Assets/Resources/3D/SFX/MapEffects/daily_bonus.prefab");

           // Removes the buy and equip controls from the displayed plate after it has been
           // initialised.
           Destroy(_inventoryStoreFrontItemPlate.GetComponentInChildren<BuyEquipEquippedHandler>().gameObject);

      }
      else
      {
          // With no reward, the Plate node is destroyed.
          Transform unlock = Utils.FindTransform(transform, "Plate");

          if (unlock != null)
          {
              Destroy(unlock.gameObject);
          }
      }
    }

    /// <summary>
    /// Instantiates the prefab at path and parents it at the origin of EffectOffset.
    /// </summary>
    private void SpawnEffect(string path)
    {
        GameObject prefab = Utils.LoadAndInstantiateAssetByPath(path);
        GameObject offset = Utils.FindObject(gameObject, "EffectOffset");
        prefab.transform.parent = offset.transform;
        prefab.transform.localPosition = Vector3.zero;
    }

    #endregion
}
