/*
 * Shows the stars-milestone reward popup. Init builds the popup window, fills the title, reward
 * and next-milestone texts, wires the continue button for touch and controller input, and stores
 * the reached star count. Init calls InitRewardItem once it has located _plateNumbers and
 * _unlockItemTransform. InitRewardItem looks up the reward item, lays out the amount plate, spawns
 * the item plate and credits the reward to the player. Init must run first, because the reward
 * lookup reads _info and the layout reads the transforms that Init assigns.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupStarsReward : MonoBehaviour 
{
    /// <summary>
    /// Reward entry passed to Init; InitRewardItem reads it again for the item id and the amount.
    /// </summary>
    private StarsRewardData.StarsRewardInfo _info;

    /// <summary>
    /// Item shown and granted; for currency rewards it is a new CurrencyShopItem rather than the
    /// config entry.
    /// </summary>
    private ShopConfigItem _unlockedItem;

    private Transform _unlockItemTransform;

    private Transform _plateNumbers;

    private string _textReward = string.Empty;

    /// <summary>
    /// Maps the controller A button press to ContinueButton so a pad can close the popup.
    /// </summary>
    private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>
    {
        new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "ContinueButton", "ContinueButton")
    };

    public void Init(StarsRewardData.StarsRewardInfo info)
    {
        _info = info;
        PopupWindow mainPopup = null;

        mainPopup = PopupManager.CreatePopupWindow(string.Empty, gameObject, false);
        
        Transform offset = transform.FindChild("Offset");
        Transform titleMain = offset.FindChild("TitleMain");
        Transform rewards = offset.FindChild("Rewards");
        _plateNumbers = offset.FindChild("PlateNumbers");
        
        Utils.InitSpriteText(titleMain, "Text", Zenmetor.Localization.Strings.GetStringFormat("STARS_REWARD", info.Stars));
        TextScale textScale = titleMain.FindComponent<TextScale>("Text");
        textScale.Scale();     
        
        _unlockItemTransform = rewards.FindChild("Plate");

        UIButton closeButton = transform.FindComponent<UIButton>("ContinueButton");
        GUIUtils.HookButton(closeButton,
            () =>
            {
                // Refreshes any GlobalRewardPanel in the scene with the current star total before
                // closing; when there is none, only the close happens.
                var globalRewardPanel = FindObjectOfType(typeof(GlobalRewardPanel)) as GlobalRewardPanel;
                if (globalRewardPanel != null)
                {
                    globalRewardPanel.Init(Singleton.LevelProgression.GetStarsCount());
                }
                mainPopup.Close();
            });
        // The controller element is added only when one can be built from the button and the
        // mapping.
        BaseControlledElement matchClosedElement = ControllerManager.GetControlledElementFromObject(closeButton.name, closeButton, _mappingInfo);
        if (matchClosedElement != null)
        {
            mainPopup.ControlledElements.Add(matchClosedElement);
        }
        // The popup closes through the ContinueButton found on this object, so the window's OK,
        // currency and close elements are removed.
        mainPopup.RemoveOKButton();
        mainPopup.RemoveCurrency();
        mainPopup.RemoveCloseButton();
        // Must run after _plateNumbers and _unlockItemTransform are assigned above, and before the
        // reward title text is set.
        InitRewardItem();                    
        
        string text = string.Format("{0}", Zenmetor.Localization.Strings.GetString("TEXT_REWARD"));
        Utils.InitSpriteText(rewards, "Title/Text", text);
        textScale = rewards.FindComponent<TextScale>("Text");
        textScale.Scale();

        // A NextRewardStars of zero destroys the InfoLabel object; any other value fills it with
        // the localized next-target text.
        if (info.NextRewardStars != 0)
        {
            Utils.InitSpriteText(offset, "InfoLabel", Zenmetor.Localization.Strings.GetStringFormat("NEXT_STARS_REWARD_POPUP", info.NextRewardStars));
            textScale = offset.FindComponent<TextScale>("InfoLabel");
            textScale.Scale();
        }
        else
        {
            Transform nextRevardPopup = offset.FindChild("InfoLabel");
            Destroy(nextRevardPopup.gameObject);
        }

        // Records the star count of this reward under LastStarsReward and flushes the cache right
        // after the write.
        StorageManagerCached.WriteCached("LastStarsReward", _info.Stars);
        StorageManagerCached.Flush();
    }

    private void InitRewardItem()
    {
        // An unknown id yields null, and the final else branch then removes the plate.
        _unlockedItem = Singleton.ShopData.shopConfig.FindItemById(_info.Reward);
        if (_unlockedItem != null)
        {
            // Initializing numbers
            PackedSprite hcSprite = _plateNumbers.FindComponent<PackedSprite>("HcImage");
            PackedSprite scSprite = _plateNumbers.FindComponent<PackedSprite>("ScImage");
            SpriteText numbers = _plateNumbers.FindComponent<SpriteText>("Numbers");
            // Consumables show "x" and the count with no currency icon; for example, a
            // RewardNumber of 3 gives "x3".
            if (_unlockedItem is ConsumableShopItem)
            {
                (_unlockedItem as ConsumableShopItem).count = _info.RewardNumber;
                _textReward = (_unlockedItem as InventoryShopItem).LocalizatedName;
                // remove plate
                Destroy(hcSprite.gameObject);
                Destroy(scSprite.gameObject);
                numbers.Text = string.Format("x{0}", _info.RewardNumber);
            }
            else if (_unlockedItem is CurrencyShopItem)
            {
                // Replaced by a fresh item of the same currency, so the amount set here never
                // changes the shared shop config entry.
                _unlockedItem = new CurrencyShopItem { currency = (_unlockedItem as CurrencyShopItem).currency };
                _unlockedItem.id = _info.Reward;
                (_unlockedItem as CurrencyShopItem).amount = _info.RewardNumber;
                _textReward = (_unlockedItem as CurrencyShopItem).LocalizatedName;

                numbers.Text = string.Format("{0}", _info.RewardNumber);
                // Lays out the icon, a 1-unit gap and the number from left to right starting at x
                // = 0, then shifts the whole plate left by half the total width to center it. For
                // example, an icon 20 wide sits at 10 and leaves offset at 20, and the gap makes
                // 21. A number 30 wide then sits at 36 and ends at 51, so the plate moves left by
                // 25.5.
                float offset = 0;
                // Only the "soft" currency uses the ScImage icon; any other currency string uses
                // HcImage.
                if ((_unlockedItem as CurrencyShopItem).currency == "soft")
                {
                    Destroy(hcSprite.gameObject);
                    offset += scSprite.width / 2;
                    scSprite.transform.localPosition = new Vector3(offset, 0, 0);
                    offset += scSprite.width / 2;
                }
                else
                {
                    Destroy(scSprite.gameObject);
                    offset += hcSprite.width / 2;
                    hcSprite.transform.localPosition = new Vector3(offset, 0, 0);
                    offset += hcSprite.width / 2;
                }
                offset += 1.0f;
                offset += numbers.TotalWidth / 2;
                numbers.transform.localPosition = new Vector3(offset, 0, 0);
                offset += numbers.TotalWidth / 2;

                _plateNumbers.transform.localPosition -= Vector3.right * offset / 2;
            }
            else
            {
                // Non-consumable inventory items show no amount, so the whole numbers plate is
                // destroyed.
                _textReward = (_unlockedItem as InventoryShopItem).LocalizatedName;
                Destroy(_plateNumbers.gameObject);
            }

            GameObject plate = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/StarRewardPlate.prefab");
            plate.transform.parent = _unlockItemTransform;
            plate.transform.localPosition = Vector3.zero;
            InventoryStoreFrontItemPlate frontPlate = plate.GetComponent<InventoryStoreFrontItemPlate>();
            frontPlate.Init( this._unlockedItem, false, false);

            // give item in player's storage
            InventoryShopItem item = _unlockedItem as InventoryShopItem;
            // Inventory items grant themselves through Give. Anything else reaches the currency
            // branch and is credited by RewardNumber with the source labels below.
            if (item != null)
            {
                item.Give();
            }
            else
            {
                // if currency
                CurrencyShopItem curShop = _unlockedItem as CurrencyShopItem;
                int amount = _info.RewardNumber;
                if (curShop.currency == "soft")
                {
                    Singleton.PlayerData.AddSoftCurrency(amount, "Stars Reward", "CREDIT_SC");
                }
                else
                {
                    Singleton.PlayerData.AddHardCurrency(amount, PlayerData.HCSource.StarsReward, "Stars Reward", "CREDIT_IN_GAME_AWARD");
                }
            }

            // Currency plates get their name text replaced with a fixed localized currency name,
            // using the same soft/other split as the icon choice.
            if (_unlockedItem is CurrencyShopItem)
            {
                var plateName = Utils.FindTransform(frontPlate.transform, "ShopPlateName").GetComponent<SpriteText>();
                if (plateName != null)
                {
                    if ((_unlockedItem as CurrencyShopItem).currency == "soft")
                    {
                        plateName.Text = Zenmetor.Localization.Strings.GetParticularString("SIMPLE_STRING", "WAR CASH");
                    }
                    else
                    {
                        plateName.Text = Zenmetor.Localization.Strings.GetParticularString("SIMPLE_STRING", "GOLD");
                    }
                }
            }
        }
        else
        {
            // Without a matching shop item the reward plate is removed, and the popup shows only
            // its texts.
            Transform plateItem = Utils.FindTransform(transform, "Plate");
            if (plateItem != null)
            {
                Destroy(plateItem.gameObject);
            }            
        }
    }
};
