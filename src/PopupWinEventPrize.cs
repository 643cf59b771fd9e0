/*
 * Grants a prize the player won in an event and shows it in a popup. Init looks up the prize's
 * shop item and casts it to each item kind it might be. It then credits currency or gives
 * inventory, reports the win to analytics, and records the prize ID as given in the saved event
 * info, except for mystery boxes. The cast fields it leaves set then decide what the icon plate,
 * texts and continue button show. Init must run before any of the UI setup, because the popup
 * window it creates is the one the continue button closes.
 */
using System.Collections.Generic;
using AAction = ControlledActions.ActionType;
using AState = ControlledActions.ActionState;
using Zenmetor.Localization;
using UnityEngine;

public class PopupWinEventPrize : MonoBehaviour {
    /// <summary>
    /// Set in Init from the prize's item ID. It stays null without a prize or when no item has that
    /// ID, and then every cast field below also stays null.
    /// </summary>
    private ShopConfigItem _shopConfigItem;
    private InventoryShopItem _inventoryShopItem;
    private CurrencyShopItem _currencyShopItem;
    private ConsumableShopItem _consumableShopItem;
    private WeaponShopItem _weaponShopItem;
    private ArmorShopItem _armorShopItem;
    private MisteryBoxShopItem _misteryBoxShopItem;

    private GameEvent.GameEventPrize _prize;
    private PopupWindow _mainPopup;
    /// <summary>
    /// Lets controller action A, pressed down, trigger the element named ContinueButton.
    /// </summary>
    private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo> { 
        new ControllerManager.MappingInfo(AAction.A, AState.Down, "ContinueButton", "ContinueButton"), 

    };


    public void Init(GameEvent.GameEventPrize prize, string eventNumber) {
        _prize = prize;
        // The title is empty, and the OK, currency and close elements are stripped, so only this
        // prefab's continue button closes the popup.
        _mainPopup = PopupManager.CreateOKPopupWindow(string.Empty, gameObject);
        _mainPopup.RemoveOKButton();
        _mainPopup.RemoveCurrency();
        _mainPopup.RemoveCloseButton();

        if (_prize != null) {
            _shopConfigItem = Singleton.ShopData.shopConfig.FindItemById(_prize.ItemID);
            if (_shopConfigItem != null) {
                // Each cast yields null unless the item is of that type, so an item can fill more
                // than one of these fields when its type derives from several of them.
                _inventoryShopItem = _shopConfigItem as InventoryShopItem;
                _currencyShopItem = _shopConfigItem as CurrencyShopItem;
                _weaponShopItem = _shopConfigItem as WeaponShopItem;
                _consumableShopItem = _shopConfigItem as ConsumableShopItem;
                _armorShopItem = _shopConfigItem as ArmorShopItem;
                _misteryBoxShopItem = _shopConfigItem as MisteryBoxShopItem;

                
                // Currency prizes are credited at once. The amount goes to the soft, hard or axis
                // balance, chosen by the first of those flags that is set; with none set nothing
                // is credited. The prize count is also written into the item's amount.
                if (_currencyShopItem != null) {
                    _currencyShopItem.amount = _prize.PrizeCount;

                    if (_currencyShopItem.CurrencySoft) {
                        Singleton.PlayerData.AddSoftCurrency((int)_prize.PrizeCount, "SC event prize", "CREDIT_SC");
                    } else if (_currencyShopItem.CurrencyHard) {
                        Singleton.PlayerData.AddHardCurrency((int)_prize.PrizeCount, PlayerData.HCSource.EventReward, "HC event prize", "CREDIT_IN_GAME_AWARD");
                    } else if (_currencyShopItem.CurrencyAxis) {
                        Singleton.PlayerData.AddAxisCurrency((int)_prize.PrizeCount, PlayerData.APSource.EventReward);
                    }
                } else if (_inventoryShopItem != null) {
                    if (_consumableShopItem != null) {
                        // The count is written onto the shop item before any Give call below.
                        _consumableShopItem.count = (int)_prize.PrizeCount;
                    }
                    // Mystery boxes are neither given nor saved here; only the close button is
                    // removed. Otherwise an unpurchased inventory item is given, an already
                    // purchased armor is added again, and any other purchased item gets nothing.
                    if (_misteryBoxShopItem != null) {
                        _mainPopup.RemoveCloseButton();
                    } else if (!_inventoryShopItem.IsPurchaised()) {
                        _inventoryShopItem.Give();
                    } else if(_armorShopItem != null) {
                        _armorShopItem.Add();
                    }
                }

                // Picks the analytics condition in priority order: leaderboard, then wave, then
                // score. For example, leader 0, wave 5 and score 100 gives WAVE_BEATEN. If none is
                // above zero, the condition stays empty.
                string condition = string.Empty;
                if (_prize.ConditionCompleteLeader > 0) {
                    condition = "TOP_LEADERBOARD";
                }else if (_prize.ConditionCompleteWave > 0) {
                    condition = "WAVE_BEATEN";
                } else if (_prize.ConditionCompleteScores > 0) {
                    condition = "SCORE_ACHIEVED";
                }

                GameAnalyticsKontagent.EventPrizeWon(_shopConfigItem.id, condition, eventNumber);
            }

            // This also runs when the item ID was not found, because the mystery box field is then
            // still null.
            if (_misteryBoxShopItem == null) {
                SavePrize();
            }
        }

        // init UI
        InitIconPlate();
        // The UI is built even with a null prize; the place name, description and equip hint then
        // stay empty.
        InitInfoTexts();
        InitContinueButton();
    }

    /// <summary>
    /// Appends the prize ID to the current event's list of given prizes and saves the info. With no
    /// current event info, nothing is stored.
    /// </summary>
    private void SavePrize() {
        GameEventInfo info = EndlessEventHelper.GetCurrentEventInfo();
        if (info != null) {
            info.GivedPrizesList.Add(_prize.PrizeID);
            EndlessEventHelper.SaveEventInfo(info);
        }
    }

    #region Controls
    private void InitContinueButton() {
        // This is hooked only if a child named ContinueButton exists, and pressing it closes the
        // main popup.
        UIButton button = Utils.FindComponent<UIButton>(transform, "ContinueButton");
        if (button != null) {
            GUIUtils.HookButton(button, () => { _mainPopup.Close(); });
            // Adds the button to the popup's controller elements so action A presses it. It is
            // skipped when no element comes back.
            var controlElement = ControllerManager.GetControlledElementFromObject(button.name, button, _mappingInfo);
            if (controlElement != null)
                _mainPopup.ControlledElements.Add(controlElement);
        }
    }

    private void InitInfoTexts() {
        // All four texts are looked up under Info and written below without null checks, so the
        // prefab needs every one of them.
        Transform textLogoTransform       = Utils.FindTransform(transform, "Info");
        SpriteText youEarnedText          = Utils.FindComponent<SpriteText>(textLogoTransform, "Text1");
        SpriteText gunNameText            = Utils.FindComponent<SpriteText>(textLogoTransform, "Text1_5");
        SpriteText descriptionText        = Utils.FindComponent<SpriteText>(textLogoTransform, "Text2");
        SpriteText equipRelationText      = Utils.FindComponent<SpriteText>(textLogoTransform, "Text3");

        string youEarnedString            = string.Empty;
        string gunName                    = string.Empty;
        string description                = string.Empty;
        string equipRelationString        = string.Empty;
        string prizePlaceName             = string.Empty;

        GameEventInfo info = EndlessEventHelper.GetCurrentEventInfo();
        if (info != null && _prize != null) {
            // Positions 1 to 3 map to grand, silver and bronze. Any other position, or missing
            // event info or prize, leaves the place name empty in the congratulation line.
            switch (_prize.PrizePosition) {
                case 1:
                    prizePlaceName = Strings.GetString("GRAND PRIZE");
                    break;
                case 2:
                    prizePlaceName = Strings.GetString("SILVER PRIZE");
                    break;
                case 3:
                    prizePlaceName = Strings.GetString("BRONZE PRIZE");
                    break;
                default:
                    break;
            }
        }

        youEarnedString     = Strings.GetStringFormat("CONGRATULATIONS! YOU'VE EARNED THE", prizePlaceName);
        if (_currencyShopItem != null) {
            description     = _currencyShopItem.LocalizatedName;
        } else if (_inventoryShopItem != null) {
            // With neither a currency nor an inventory item the description and gun name stay
            // empty.
            description     = _inventoryShopItem.GetLocalizatedInfo();
            // When the info text equals the item id, the localized name becomes the description
            // and the gun name line stays empty. Otherwise the info is the description and the
            // name goes on its own line.
            if (description == _inventoryShopItem.id) {
                description = _inventoryShopItem.LocalizatedName;
            }else{
                gunName     = _inventoryShopItem.LocalizatedName;
            }
        }
        string pageName     = string.Empty;
        string itemName     = string.Empty;

        // Armor is always described as a helmet on the armors page. Weapons map rifles and machine
        // guns to their own pages and every other type to the bureau page.
        if (_armorShopItem != null) {
            pageName        = Strings.GetString("ARMORS PAGE");
            itemName        = Strings.GetString("HELMET");
        } else if (_weaponShopItem != null 
                   && _weaponShopItem.Weapon != null) {
            itemName        = Strings.GetString("WEAPON");
            switch (_weaponShopItem.Weapon.Type) {
                case WeaponType.RIFLE:
                    pageName = Strings.GetString("RIFLES PAGE");
                    break;
                case WeaponType.MACHINE_GUN:
                    pageName = Strings.GetString("MACHINE GUNS PAGE");
                    break;
                default:
                    pageName = Strings.GetString("BUREAU PAGE");
                    break;
            }
        }

        // The equip hint appears only when both names are set, which means for armor, or for a
        // weapon item whose Weapon is present.
        if (pageName != string.Empty
            && itemName != string.Empty) {
                equipRelationString 
                = Strings.GetStringFormat("YOU CAN EQUIP THE X ON TH Y IN STORE.", itemName, pageName);
        }

        youEarnedText.Text      = youEarnedString;
        gunNameText.Text        = gunName;
        descriptionText.Text    = description;
        equipRelationText.Text  = equipRelationString;

        // Each text is rescaled after it is set, but only if it carries a TextScale component.
        TextScale youEarnedScale = youEarnedText.GetComponent<TextScale>();
        if (youEarnedScale != null) {
            youEarnedScale.Scale();
        }

        TextScale gunNameScale = gunNameText.GetComponent<TextScale>();
        if (gunNameScale != null) {
            gunNameScale.Scale();
        }

        TextScale descriptionScale = descriptionText.GetComponent<TextScale>();
        if (descriptionScale != null) {
            descriptionScale.Scale();
        }

        TextScale equipRelationScale = equipRelationText.GetComponent<TextScale>();
        if (equipRelationScale != null) {
            equipRelationScale.Scale();
        }
    }

    private void InitIconPlate() {
        // The icon is spawned under Offset/PlateOffset. A weapon prefab takes precedence over a
        // currency prefab, which takes precedence over a generic inventory prefab, and nothing is
        // spawned when no prefab name results.
        Transform offset = transform.FindChild("Offset/PlateOffset");
        if (offset != null && _shopConfigItem != null) {
            string prefabName = string.Empty;
            if (_weaponShopItem != null && _weaponShopItem.Weapon != null) {
                prefabName = _weaponShopItem.Weapon.StorePrefab;
            } else if (_currencyShopItem != null) {
                prefabName = _currencyShopItem.FullPrefab;
            } else if (_inventoryShopItem != null) {
                prefabName = _inventoryShopItem.StorePrefab;
            }

            if (prefabName != string.Empty) {
                GUIUtils.SpawnPrefab(offset, prefabName);
            }
        }
    }

    #endregion
}
