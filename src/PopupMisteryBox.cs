/*
 * Runs a mystery-box popup. Box definitions are read from XML once into a static cache. The saved
 * draws for each box shop item decide whether the popup opens in PRELOTERY (buy buttons and a
 * browsable reel), LOTERY (a spinning reel) or GETPRIZE (won prizes with Get It and respin
 * buttons), and Init builds the matching UI. In LOTERY, Update drives a slot-machine state
 * machine: FindPrize draws and persists a weighted random prize, then the reel decelerates onto
 * it. Popups nest: a buy or respin opens a child popup with this one as parent, and UpdateSave,
 * UpdateItemList and ClosePopup pass changes up that chain. _lastSaveMB, _showedList/_hidedList
 * and _mainBoxPrize are shared by most methods and must stay consistent with the reel contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.RuntimeDataProtection;

/// <summary>
/// Expects a child "Offset" holding "Lotery", "GetPrize", "EffectOffset", "WinText" and
/// "TitleMain". Update does nothing until Init has set _scrollList and moved _state off NULL.
/// </summary>
public class PopupMisteryBox : MonoBehaviour
{
    /// <summary>
    /// Base configuration; the file named by MISTERY_BOX_CONFIG_OVERRIDE is loaded afterwards and
    /// merged on top of it in ParseMisteryBoxXML.
    /// </summary>
    private const string MISTERY_BOX_CONFIG = "Assets/Configs/XML/mistery_box.xml";
    private const string MISTERY_BOX_CONFIG_OVERRIDE = "Assets/Configs/XML/mistery_boxOverride.xml";

    /// <summary>
    /// Each PRE* state lasts a single frame and does one-time setup before switching to the state
    /// after it. NULL means idle, and Update skips all reel work in that state.
    /// </summary>
    enum StatesOfSlotMachine
    {
        NULL,
        PRESTART,
        START,
        PREROTATE,
        ROTATE,
        PRESTOP,
        STOP,
        PREEND,
        END
    }

    /// <summary>
    /// Reel length kept while spinning. Init also uses it as the starting reel size outside
    /// PRELOTERY.
    /// </summary>
    private const int MAX_ITEM_ON_LIST = 4;

    /// <summary>
    /// Scroll speed reached at the end of START. It is also the divisor that turns the current
    /// speed into a blur coefficient, so full speed gives exactly MaxMovingShaderBlurCoefficient.
    /// </summary>
    public float MaxSpeed = 1;
    /// <summary>
    /// Speed gained per second in START; with both defaults at 1, the reel reaches full speed after
    /// about one second.
    /// </summary>
    public float StartAcceleration = 1;
    /// <summary>
    /// Filler items appended at PRESTOP ahead of the prize item, so the reel still travels past
    /// this many items while it decelerates.
    /// </summary>
    public int ElementsBeforeWinAfterStop = 4;
    /// <summary>
    /// Used as the duration of the final ScrollToItem and as the divisor in the blur decay during
    /// STOP.
    /// </summary>
    public float TimeOfStopToEnd = 2;
    public float ScaleWinItemParameter = 1.5f;
    /// <summary>
    /// When set, this shader replaces each reel icon's shader and must expose "_BlurCoefficient".
    /// </summary>
    public Shader MovingShader = null;
    public float MaxMovingShaderBlurCoefficient = 0.05f;
    /// <summary>
    /// Icon height used when a single prize is shown in the GETPRIZE slots; HeightWinItems is used
    /// when there are several.
    /// </summary>
    public float HeightWinItem = 20.0f;
    public float HeightWinItems = 40.0f;

    /// <summary>
    /// Collected during Init and AddItem, these are turned into controller mappings at the end of
    /// Init. Elements added after Init finishes are never passed to the window.
    /// </summary>
    List<StringControlledElement> _listControlledElements = new List<StringControlledElement>();

    /// <summary>
    /// True while PlayShowPrizeSound has other sounds paused, so OnDestroy can resume them if the
    /// object dies mid-coroutine.
    /// </summary>
    bool _showPrizeCoroutine = false;
    /// <summary>
    /// Controller names of reel items, filled only in PRELOTERY. _lastScrolledItemName links each
    /// new item to the one before it for left/right navigation.
    /// </summary>
    List<string> _scrolledItems = new List<string>();
    List<ControllerManager.MappingInfo> _generatedMapping = new List<ControllerManager.MappingInfo>();
    string _lastScrolledItemName = string.Empty;

    /// <summary>
    /// Fixed bindings. X is bound to both SpinButton and BuyButton1, and A to both GetItButton and
    /// ContinueButton. Init destroys either the GetPrize or the Lotery branch, so only one button
    /// of each pair survives.
    /// </summary>
    readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>()
    {
        new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "GetItButton", "GetItButton"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.X, ControlledActions.ActionState.Down, "SpinButton", "SpinButton"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.X, ControlledActions.ActionState.Down, "BuyButton1", "BuyButton1"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Y, ControlledActions.ActionState.Down, "BuyButton2", "BuyButton2"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "ContinueButton", "ContinueButton"),
    };

    /// <summary>
    /// Child transforms looked up in Init. Any of them can be null, which ShowOrHideOffset
    /// tolerates.
    /// </summary>
    Transform
        _bondOffset,
        _continueButtonOffset,
        _shadowOffset,
        _stopOffset,
        _winTextOffset,
        _winIconsOffset,
        _effectPlacement,
        _itemsList;

    /// <summary>
    /// _showedList holds prizes currently on the reel and _hidedList the pool still available.
    /// AddRandomItem moves a prize from pool to reel, and RemoveItem moves it back.
    /// </summary>
    List<MisteryBoxPrize>
        _showedList,
        _hidedList;

    UIScrollList _scrollList;
    DistanceVisibityContainer _distanceVisibilityContainer;

    CK2StoreFrontItemContainer _itemContainer;
    /// <summary>
    /// The popup that opened this one; null for the outermost popup.
    /// </summary>
    PopupMisteryBox _parentPopup;

    StatesOfSlotMachine _state = StatesOfSlotMachine.NULL;

    /// <summary>
    /// _speed is the scroll rate applied in START/ROTATE. _blurSpeed is the value ramped up in
    /// START and down in STOP. _timeOfRotation is compared with MaxTimeScrolling.
    /// _lastScrollPosition detects when the final scroll has come to rest.
    /// </summary>
    float
        _speed,
        _blurSpeed,
        _timeOfRotation,
        _lastScrollPosition;

    MisteryBox _currentMisteryBox;
    /// <summary>
    /// The highlighted main prize: its config entry (_mainPrize) and its box entry (_mainBoxPrize).
    /// Both are chosen by FindMainPrize.
    /// </summary>
    ShopConfigItem _mainPrize;
    MisteryBoxPrize _mainBoxPrize;

    /// <summary>
    /// The box shop item whose id keys the save, and that save: the drawn "item,count" strings plus
    /// the respin count.
    /// </summary>
    MisteryBoxShopItem _currentMisteryBoxSI;
    MisteryBoxSave _lastSaveMB;

    PopupWindow _mainPopup;

    /// <summary>
    /// Set by Init after any promotion from saved draws. A child popup reads its parent's value to
    /// decide whether to refresh that parent.
    /// </summary>
    public MisteryBoxPopupState MBPopupState = MisteryBoxPopupState.PRELOTERY;

    /// <summary>
    /// Lazily filled static cache shared by all instances. The XML is parsed on first access and
    /// reused afterwards, so later config edits are not picked up.
    /// </summary>
    private static List<MisteryBox> _boxes = null;
    private static List<MisteryBox> _allBoxes
    {
        get
        {
            if (_boxes == null)
            {
                _boxes = ParseMisteryBoxXML().ListMisteryBox;
            }

            return _boxes;
        }
    }

    /// <summary>
    /// Re-parses the XML instead of using the cache, so the dump reflects the current files.
    /// </summary>
    public static string DumpMisteryBoxes()
    {
        string dump = string.Empty;
        PopupMisteryBox.ParseMisteryBoxXML().Dump(ref dump);
        return dump;
    }

    /// <summary>
    /// Loads the base document, reads its "mistery_box" root, then loads the override file and
    /// applies it. Returns null only when the base document cannot be loaded.
    /// </summary>
    private static MisteryBoxList ParseMisteryBoxXML()
    {
        XmlDocument doc = Utils.LoadXMLConfig(MISTERY_BOX_CONFIG);

        if (doc == null)
            return null;

        XmlNode xml = doc.SelectSingleNode("mistery_box");
        MisteryBoxList mboxList = new MisteryBoxList();
        mboxList.Load(xml);

        MisteryBoxOverride mboxOverride = new MisteryBoxOverride();
        mboxOverride.Load(MISTERY_BOX_CONFIG_OVERRIDE);

        mboxList.OverrideMisteryBox(mboxOverride);
        return mboxList;
    }

    /// <summary>
    /// Returns the first mystery-box shop item, in config order, whose save holds at least one
    /// drawn prize, so an unfinished or unclaimed draw can be resumed. Returns null when a popup of
    /// this type already exists in the scene or when nothing is pending.
    /// </summary>
    public static InventoryShopItem GetLostItem()
    {
        PopupMisteryBox mBPopup = FindObjectOfType(typeof(PopupMisteryBox)) as PopupMisteryBox;
        if(mBPopup != null)
        {
            return null;
        }

        List<MisteryBoxShopItem> currentShopItems = new List<MisteryBoxShopItem>();
        if (_allBoxes.Count > 0)
        {
            foreach (MisteryBox mBox in _allBoxes)
            {
                foreach (ItemID itemID in mBox.ItemsId)
                {
                    MisteryBoxShopItem mBShopItem = Singleton.ShopData.shopConfig.FindItemById(itemID.id) as MisteryBoxShopItem;
                    if (mBShopItem != null)
                    {
                        currentShopItems.Add(mBShopItem);
                    }
                }
            }
        }
        else
        {
            return null;
        }

        foreach (MisteryBoxShopItem check in currentShopItems)
        {
            // A missing save yields the supplied default, whose item list is empty, so unsaved
            // items are skipped.
            MisteryBoxSave lastSave = StorageHelper.ReadXml<MisteryBoxSave>(check.id, new MisteryBoxSave());
            if(lastSave != null && lastSave.item.Count > 0)
            {
                return check;
            }
        }

        return null;
    }

    /// <summary>
    /// Finds the box listing itemID, then checks all shop items of that box, not only itemID. The
    /// first one with saved draws decides the result. Example: check.count 3 with 1 saved draw
    /// gives LOTERY and count 2; 3 saved draws give GETPRIZE and count 0. With no draws it returns
    /// PRELOTERY with count 0.
    /// </summary>
    public static MisteryBoxPopupState GetState(string itemID, ref int count)
    {
        count = 0;
        MisteryBoxPopupState result = MisteryBoxPopupState.PRELOTERY;
        MisteryBox mainMBox = null;
        if (_allBoxes.Count > 0)
        {
            foreach (MisteryBox mBox in _allBoxes)
            {
                // mainMBox is reassigned on every pass and the loop breaks on the first box whose
                // id list contains itemID, so the first matching box wins.
                mainMBox = (mBox.ItemsId.Find(delegate(ItemID itemId)
                {
                    return itemId.id == itemID;
                }) != null) ? mBox : null;

                if (mainMBox != null)
                {
                    break;
                }
            }

            if (mainMBox == null)
            {
                return MisteryBoxPopupState.PRELOTERY;
            }
        }
        else
        {
            return MisteryBoxPopupState.PRELOTERY;
        }

        MisteryBoxSave lastSave = new MisteryBoxSave();
        List<MisteryBoxShopItem> currentShopItems = new List<MisteryBoxShopItem>();
        foreach (ItemID boxItem in mainMBox.ItemsId)
        {
            MisteryBoxShopItem mBShopItem = Singleton.ShopData.shopConfig.FindItemById(boxItem.id) as MisteryBoxShopItem;
            if (mBShopItem != null)
            {
                currentShopItems.Add(mBShopItem);
            }
        }

        foreach (MisteryBoxShopItem check in currentShopItems)
        {
            lastSave = StorageHelper.ReadXml<MisteryBoxSave>(check.id, new MisteryBoxSave());
            if (lastSave != null && lastSave.item.Count > 0)
            {
                if (lastSave.item.Count < check.count)
                {
                    result = MisteryBoxPopupState.LOTERY;
                    count = check.count - lastSave.item.Count;
                } 
                else
                {
                    result = MisteryBoxPopupState.GETPRIZE;
                    count = 0;
                }

                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Builds the popup for popupState and must run once after the object is created. In PRELOTERY
    /// the state can be promoted to LOTERY or GETPRIZE from saved draws, so the stored MBPopupState
    /// may differ from the argument.
    /// </summary>
    public void Init(MisteryBoxPopupState popupState, InventoryShopItem item, PopupMisteryBox parentPopup)
    {
        _currentMisteryBox = null;
        _currentMisteryBoxSI = null;
        _parentPopup = parentPopup;

        Transform offset = transform.FindChild("Offset");
        Transform loteryOffset = offset.FindChild("Lotery");
        Transform getPrizeOffset = offset.FindChild("GetPrize");

        _shadowOffset = loteryOffset.FindChild("ShadowOffset");
        _effectPlacement = offset.FindChild("EffectOffset");

        // Creates the window that wraps this object and removes its OK button and currency
        // display. The close button is removed later once drawing has begun.
        _mainPopup = PopupManager.CreatePopupWindow(String.Empty, gameObject, false);
        _mainPopup.RemoveOKButton();
        _mainPopup.RemoveCurrency();

        if (_allBoxes.Count > 0)
        {
            // Picks the box whose id list contains the item, falling back to the first configured
            // box when item is null or matches none.
            if (item != null)
            {
                foreach (MisteryBox mBox in _allBoxes)
                {
                    _currentMisteryBox = (mBox.ItemsId.Find(delegate(ItemID itemId)
                    {
                        return itemId.id == item.id;
                    })) != null ? mBox : null;

                    if (_currentMisteryBox != null)
                    {
                        break;
                    }
                }
            }

            if (_currentMisteryBox == null)
            {
                _currentMisteryBox = _allBoxes[0];
            }
        }
        else
        {
            _mainPopup.Close();
        }
                   
        _lastSaveMB = new MisteryBoxSave();
        List<MisteryBoxShopItem> currentShopItems = new List<MisteryBoxShopItem>();
        // Outside PRELOTERY the caller's item must be a MisteryBoxShopItem, and its save is read
        // directly. In PRELOTERY every shop item of the box is collected, _currentMisteryBoxSI
        // ends as the last one found, and the first item with saved draws then takes over and
        // promotes the state. Reopening the shop mid-draw therefore resumes that draw.
        if(popupState != MisteryBoxPopupState.PRELOTERY)
        {
            _currentMisteryBoxSI = item as MisteryBoxShopItem;
            _lastSaveMB = StorageHelper.ReadXml<MisteryBoxSave>(_currentMisteryBoxSI.id, new MisteryBoxSave());
        }
        else
        {
            foreach (ItemID itemID in _currentMisteryBox.ItemsId)
            {
                MisteryBoxShopItem mBShopItem = Singleton.ShopData.shopConfig.FindItemById(itemID.id) as MisteryBoxShopItem;
                if (mBShopItem != null)
                {
                    currentShopItems.Add(mBShopItem);
                    _currentMisteryBoxSI = mBShopItem;
                }
            }

            foreach (MisteryBoxShopItem check in currentShopItems)
            {
                _lastSaveMB = StorageHelper.ReadXml<MisteryBoxSave>(check.id, new MisteryBoxSave());
                if (_lastSaveMB != null && _lastSaveMB.item.Count > 0)
                {
                    if (_lastSaveMB.item.Count < check.count)
                    {
                        popupState = MisteryBoxPopupState.LOTERY;
                    }
                    else
                    {
                        popupState = MisteryBoxPopupState.GETPRIZE;
                    }

                    _currentMisteryBoxSI = check;
                    break;
                }
            }
        }
        

        // Once drawing has begun the window has no close button; it closes through ClosePopup or
        // the Get It button.
        if (popupState != MisteryBoxPopupState.PRELOTERY)
        {
            _mainPopup.RemoveCloseButton();
        }

        MBPopupState = popupState;

        // FindMainPrize runs only when no main prize is cached yet. It returns true when the main
        // prize came from ChaseItems, which are not part of Prizes, so that prize must be added to
        // the pool separately.
        bool removeMainPrize = false;
        if (_mainPrize == null || _mainBoxPrize == null)
        {
            removeMainPrize = FindMainPrize();
        }
        _itemContainer = FindObjectOfType(typeof(CK2StoreFrontItemContainer)) as CK2StoreFrontItemContainer;
        _itemsList = loteryOffset.FindChild("ItemsList");
        _winTextOffset = offset.FindChild("WinText");
        _winIconsOffset = _winTextOffset.FindChild("Icons");

        // LOTERY and PRELOTERY build the reel and buy or continue controls; GETPRIZE builds the
        // prize view.
        if (popupState != MisteryBoxPopupState.GETPRIZE)
        {
            if (_itemsList != null)
            {
                _scrollList = _itemsList.GetComponent<UIScrollList>();
                _distanceVisibilityContainer = _itemsList.GetComponent<DistanceVisibityContainer>();
            }

            _showedList = new List<MisteryBoxPrize>();
            _hidedList = new List<MisteryBoxPrize>(_currentMisteryBox.Prizes);
            if(removeMainPrize)
            {
                _hidedList.Add(_mainBoxPrize);
            }

            RemovePurchasedElements();

            _stopOffset = loteryOffset.FindChild("StopArrow");

            if (_scrollList != null)
            {
                // Non-null only while the main prize is still in the pool after owned items are
                // removed. In that case the first reel item is added with withoutPrize set.
                MisteryBoxPrize mainPrize = _hidedList.Find(delegate(MisteryBoxPrize pr) {
                    return (pr.item == _mainBoxPrize.item) && (pr.count == _mainBoxPrize.count);
                });

                // PRELOTERY lays out the whole pool for browsing; the other states start with a
                // reel of MAX_ITEM_ON_LIST items.
                int maxElementCountToAdd = (popupState != MisteryBoxPopupState.PRELOTERY) ? MAX_ITEM_ON_LIST : _hidedList.Count;
                for (int i = 0; i < maxElementCountToAdd; i++)
                {
                    // With earlier draws in LOTERY, index 2 of 4 receives the last drawn prize.
                    // This is the Count-2 position that SetWinScrollList and ScrollToItem treat as
                    // the winning slot.
                    if (i == maxElementCountToAdd - 2 &&
                        popupState == MisteryBoxPopupState.LOTERY &&
                        _lastSaveMB.item.Count > 0)
                    {
                        MisteryBoxPrize lastPrize = ParseNameItem((string)_lastSaveMB.item[_lastSaveMB.item.Count - 1]);
                        ShopConfigItem lastPrizeI = Singleton.ShopData.shopConfig.FindItemById(lastPrize.item);
                        AddItem(lastPrizeI, lastPrize.item, lastPrize.count);
                        continue;
                    }

                    AddRandomItem((i == 0 && mainPrize != null) ? true : false);
                }

                if (popupState != MisteryBoxPopupState.PRELOTERY)
                {
                    (_scrollList.collider as BoxCollider).size = Vector3.zero;
                    // The second argument means hide, so true turns the renderers off.
                    ShowOrHideOffset(_winTextOffset, true);
                    ShowOrHideOffset(_continueButtonOffset, true);
                    ShowOrHideOffset(_stopOffset, true);
                }
                else
                {
                    ShowOrHideOffset(_winTextOffset, true);
                    ShowOrHideOffset(_stopOffset, true);             
                }
            }

            // The bond text describes the main prize and is shown above the reel.
            _bondOffset = loteryOffset.FindChild("BondText");
            SetBondText();

            Transform buyButtonOffset = loteryOffset.FindChild("BuyButtonOffset");
            Transform twoButtonsOffset = Utils.FindTransform(buyButtonOffset, "TwoButtonsOffset");
            Transform oneButtonOffset = Utils.FindTransform(buyButtonOffset, "OneButtonOffset");
            _continueButtonOffset = loteryOffset.FindChild("ContinueButtonOffset");

            // Lottery states get a continue button labelled "NEXT". Pressed during ROTATE it jumps
            // to PRESTOP to stop early. Pressed while idle with draws remaining, it draws the next
            // prize without clearing the save and restarts the spin. It does nothing in other
            // states.
            if (popupState != MisteryBoxPopupState.PRELOTERY)
            {
                UIButton continueButton = Utils.FindComponent<UIButton>(transform, "ContinueButton");
                if (continueButton != null)
                {
                    InitTextInChildes(Strings.GetString("NEXT"), continueButton.transform);
                    ShowOrHideOffset(_continueButtonOffset, true);

                    GUIUtils.HookButton(continueButton, delegate
                    {
                        switch(_state)
                        {
                            case StatesOfSlotMachine.ROTATE:
                                _state = StatesOfSlotMachine.PRESTOP;
                                break;
                            case StatesOfSlotMachine.NULL:
                                if ((_lastSaveMB.item.Count > 0) && (_lastSaveMB.item.Count < _currentMisteryBoxSI.count))
                                {
                                    FindPrize(false);
                                    _state = StatesOfSlotMachine.PRESTART;
                                }
                                break;
                        }
                    });

                    _listControlledElements.Add(new StringControlledElement(continueButton.name, continueButton));
                }

                // Buy buttons exist only in PRELOTERY.
                GameObject.Destroy(buyButtonOffset.gameObject);

                if (popupState == MisteryBoxPopupState.LOTERY)
                {
                    // A resumed LOTERY (earlier draws, more to go, no parent) shows the last win
                    // at once and jumps the reel to it with a zero duration. Any other LOTERY
                    // popup, such as one opened right after a purchase, starts spinning on the
                    // next Update.
                    if ((_lastSaveMB.item.Count > 0) &&
                        (_lastSaveMB.item.Count < _currentMisteryBoxSI.count) &&
                        (_parentPopup == null))
                    {
                        SpawnEffect("Assets/Resources/3D/SFX/MapEffects/gold_shine2.prefab");
                        SetWinScrollList();
                        _scrollList.ScrollToItem(_scrollList.Count - 2, 0);
                    }
                    else
                    {
                        _state = StatesOfSlotMachine.PRESTART;
                    }
                }
            }
            else
            {
                // PRELOTERY needs no continue button. The reel scrolls over one second to the main
                // prize, or to its middle when no main prize is set.
                GameObject.Destroy(_continueButtonOffset.gameObject);

                if (_scrollList != null)
                {
                    if (_mainBoxPrize != null)
                    {
                        _scrollList.ScrollToItem(_showedList.IndexOf(_mainBoxPrize), 1);
                    }
                    else
                    {
                        _scrollList.ScrollToItem((int)(_scrollList.Count / 2.0f), 1);
                    }
                }

                // Collects up to two priced shop items for the buy buttons. An item with price 0
                // or below is cloned for Discover after a purchase. A third priced item ends the
                // loop, so a zero-priced item listed after it is not seen.
                ConsumableShopItem misteryBoxItem1 = null;
                ConsumableShopItem misteryBoxItem2 = null;

                ConsumableShopItem storeMisteryBoxItem = null;

                foreach (MisteryBoxShopItem check in currentShopItems)
                {
                    if (check.price > 0)
                    {
                        if (misteryBoxItem1 == null)
                        {
                            misteryBoxItem1 = check;
                            misteryBoxItem1.isLotery = false;
                        }
                        else if (misteryBoxItem2 == null)
                        {
                            misteryBoxItem2 = check;
                            misteryBoxItem2.isLotery = false;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        storeMisteryBoxItem = check.Clone() as MisteryBoxShopItem;
                    }
                }

                if (misteryBoxItem1 != null || misteryBoxItem2 != null)
                {
                    // Exactly one priced item uses the one-button layout; two use the two-button
                    // layout, and the unused layout is destroyed.
                    if (misteryBoxItem1 == null || misteryBoxItem2 == null)
                    {
                        GameObject.Destroy(twoButtonsOffset.gameObject);

                        ConsumableShopItem misteryBoxItem = misteryBoxItem1;
                        if (misteryBoxItem == null)
                        {
                            misteryBoxItem = misteryBoxItem2;
                        }

                        BuyEquipEquippedHandler buyButton = Utils.FindComponent<BuyEquipEquippedHandler>(oneButtonOffset, "BuyButton");
                        if (buyButton != null)
                        {
                            buyButton.Init(misteryBoxItem, null);
                            // On purchase: play a click sound and withdraw funds. On success, draw
                            // the first prize with clear set (a fresh save), open a LOTERY child
                            // popup with this as parent, discover the free item, and report the
                            // purchase by currency type. Nothing happens if the withdrawal fails.
                            buyButton.BuyButtonDelegate = delegate()
                            {
                                Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
                                _currentMisteryBoxSI = misteryBoxItem as MisteryBoxShopItem;
                                if (_currentMisteryBoxSI.WithDrawFunds())
                                {
                                    FindPrize(true);
                                    PopupManager.CreateMisteryBoxWindow(MisteryBoxPopupState.LOTERY, _currentMisteryBoxSI, this);

                                    // storeMisteryBoxItem is set only when some item in the box
                                    // has a price of 0 or below. Otherwise it stays null and is
                                    // skipped.
                                    if (storeMisteryBoxItem != null)
                                    {
                                        storeMisteryBoxItem.Discover();
                                    }

                                    if (_currentMisteryBoxSI.CurrencyHard)
                                    {
                                        GameAnalyticsKontagent.HCConsumablePurchased(_currentMisteryBoxSI.id, _currentMisteryBoxSI.ShortClassName, _currentMisteryBoxSI.price);
                                    }
                                    else if (_currentMisteryBoxSI.CurrencySoft)
                                    {
                                        GameAnalyticsKontagent.SCConsumablePurchased(_currentMisteryBoxSI.id, _currentMisteryBoxSI.ShortClassName, _currentMisteryBoxSI.price);
                                    }
                                    else if (_currentMisteryBoxSI.CurrencyAxis)
                                    {
                                        GameAnalyticsKontagent.APConsumablePurchased(_currentMisteryBoxSI.id, _currentMisteryBoxSI.ShortClassName, _currentMisteryBoxSI.price);
                                    }
                                }
                            };

                            SpriteText[] texts = buyButton.GetComponentsInChildren<SpriteText>(true);
                            foreach (SpriteText text in texts)
                            {
                                if (text.name == "BuyLabel")
                                {
                                    text.Text = Strings.GetParticularStringFormat("LOTTERY", "PLAY", misteryBoxItem1.count);
                                    text.GetComponent<TextScale>().Scale();
                                }
                            }

                            _listControlledElements.AddRange(buyButton.GetActiveElements());
                        }
                    }
                    else
                    {
                        GameObject.Destroy(oneButtonOffset.gameObject);

                        BuyEquipEquippedHandler buyButton1 = Utils.FindComponent<BuyEquipEquippedHandler>(twoButtonsOffset, "BuyButton1");
                        if (buyButton1 != null)
                        {
                            // BuyButton1 gets the item with fewer draws and BuyButton2 the one
                            // with more. Example: counts 1 and 5 give 1 to button 1 and 5 to
                            // button 2. On equal counts the two comparisons pick different items,
                            // so the buttons never share one.
                            buyButton1.Init(misteryBoxItem1.count < misteryBoxItem2.count ? misteryBoxItem1 : misteryBoxItem2, null);
                            buyButton1.BuyButtonDelegate = delegate()
                            {
                                Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
                                // Repeats the Init-time choice at click time so the purchased item
                                // matches the button's label.
                                _currentMisteryBoxSI = (misteryBoxItem1.count < misteryBoxItem2.count ? misteryBoxItem1 : misteryBoxItem2) as MisteryBoxShopItem;
                                if (_currentMisteryBoxSI.WithDrawFunds())
                                {
                                    FindPrize(true);
                                    PopupManager.CreateMisteryBoxWindow(MisteryBoxPopupState.LOTERY, _currentMisteryBoxSI, this);

                                    if (storeMisteryBoxItem != null)
                                    {
                                        storeMisteryBoxItem.Discover();
                                    }

                                    if (_currentMisteryBoxSI.CurrencyHard)
                                    {
                                        GameAnalyticsKontagent.HCConsumablePurchased(_currentMisteryBoxSI.id, _currentMisteryBoxSI.ShortClassName, _currentMisteryBoxSI.price);
                                    }
                                    else if (_currentMisteryBoxSI.CurrencySoft)
                                    {
                                        GameAnalyticsKontagent.SCConsumablePurchased(_currentMisteryBoxSI.id, _currentMisteryBoxSI.ShortClassName, _currentMisteryBoxSI.price);
                                    }
                                    else if (_currentMisteryBoxSI.CurrencyAxis)
                                    {
                                        GameAnalyticsKontagent.APConsumablePurchased(_currentMisteryBoxSI.id, _currentMisteryBoxSI.ShortClassName, _currentMisteryBoxSI.price);
                                    }
                                }
                            };

                            SpriteText[] texts = buyButton1.GetComponentsInChildren<SpriteText>(true);
                            foreach (SpriteText text in texts)
                            {
                                if (text.name == "BuyLabel")
                                {
                                    text.Text = Strings.GetParticularStringFormat("LOTTERY", "PLAY", Mathf.Min(misteryBoxItem1.count, misteryBoxItem2.count));
                                    text.GetComponent<TextScale>().Scale();
                                }
                            }

                            _listControlledElements.AddRange(buyButton1.GetActiveElements());
                        }

                        BuyEquipEquippedHandler buyButton2 = Utils.FindComponent<BuyEquipEquippedHandler>(twoButtonsOffset, "BuyButton2");
                        if (buyButton2 != null)
                        {
                            buyButton2.Init(misteryBoxItem1.count >= misteryBoxItem2.count ? misteryBoxItem1 : misteryBoxItem2, null);
                            buyButton2.BuyButtonDelegate = delegate()
                            {
                                Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
                                _currentMisteryBoxSI =(misteryBoxItem1.count >= misteryBoxItem2.count ? misteryBoxItem1 : misteryBoxItem2) as MisteryBoxShopItem;
                                if (_currentMisteryBoxSI.WithDrawFunds())
                                {
                                    FindPrize(true);
                                    PopupManager.CreateMisteryBoxWindow(MisteryBoxPopupState.LOTERY, _currentMisteryBoxSI, this);

                                    if (storeMisteryBoxItem != null)
                                    {
                                        storeMisteryBoxItem.Discover();
                                    }

                                    if (_currentMisteryBoxSI.CurrencyHard)
                                    {
                                        GameAnalyticsKontagent.HCConsumablePurchased(_currentMisteryBoxSI.id, _currentMisteryBoxSI.ShortClassName, _currentMisteryBoxSI.price);
                                    }
                                    else if (_currentMisteryBoxSI.CurrencySoft)
                                    {
                                        GameAnalyticsKontagent.SCConsumablePurchased(_currentMisteryBoxSI.id, _currentMisteryBoxSI.ShortClassName, _currentMisteryBoxSI.price);
                                    }
                                    else if (_currentMisteryBoxSI.CurrencyAxis)
                                    {
                                        GameAnalyticsKontagent.APConsumablePurchased(_currentMisteryBoxSI.id, _currentMisteryBoxSI.ShortClassName, _currentMisteryBoxSI.price);
                                    }
                                }
                            };

                            SpriteText[] texts = buyButton2.GetComponentsInChildren<SpriteText>(true);
                            foreach (SpriteText text in texts)
                            {
                                if (text.name == "BuyLabel")
                                {
                                    text.Text = Strings.GetParticularStringFormat("LOTTERY", "PLAY", Mathf.Max(misteryBoxItem1.count, misteryBoxItem2.count));
                                    text.GetComponent<TextScale>().Scale();
                                }
                            }

                            _listControlledElements.AddRange(buyButton2.GetActiveElements());
                        }
                    }



                    // The Pass and GetSuperPrize children are always removed when present.
                    BuyEquipEquippedHandler buyPass = Utils.FindComponent<BuyEquipEquippedHandler>(buyButtonOffset, "Pass");
                    UIButton uiSuper = Utils.FindComponent<UIButton>(buyButtonOffset, "GetSuperPrize");
                    if (buyPass != null)
                    {
                        GameObject.Destroy(buyPass.gameObject);
                        buyPass = null;
                    }

                    if (uiSuper != null)
                    {
                        GameObject.Destroy(uiSuper.gameObject);
                        uiSuper = null;
                    }
                }
                else
                {
                    // With no priced items the whole buy area is removed.
                    GameObject.Destroy(buyButtonOffset.gameObject);
                }
            }

            GameObject.Destroy(getPrizeOffset.gameObject);
        }
        else
        {
            // GETPRIZE: the lottery panel goes. A respin is offered only while Spin is enabled and
            // fewer respins than Spin.count have been used.
            GameObject.Destroy(loteryOffset.gameObject);

            Transform spinButtonOffset = getPrizeOffset.FindChild("SpinButton");
            Transform getItButtonOffset = getPrizeOffset.FindChild("GetItButton");

            if (_currentMisteryBox.Spin.enabled && _lastSaveMB.spinCount < _currentMisteryBox.Spin.count)
            {
                MisteryBoxShopItem misteryBoxItem = null;

                // Respin price: the base is the sale price when on sale, otherwise the price.
                // Spin.price acts as a multiplier and is truncated to an int. Example: base 100
                // with Spin.price 0.5 gives 50; 0.33 gives 33. The clone keeps the shared shop
                // item unchanged.
                misteryBoxItem = _currentMisteryBoxSI.Clone() as MisteryBoxShopItem;
                misteryBoxItem.isLotery = false;
                misteryBoxItem.price = _currentMisteryBoxSI.isOnSale ? misteryBoxItem.salePrice.Value : misteryBoxItem.price;
                misteryBoxItem.discount = _currentMisteryBox.Spin.price;
                misteryBoxItem.salePrice = (int)(misteryBoxItem.price * _currentMisteryBox.Spin.price);
                misteryBoxItem.isOnSale = true;

                BuyEquipEquippedHandler buyButton = spinButtonOffset.GetComponent<BuyEquipEquippedHandler>();
                if (buyButton != null)
                {
                    buyButton.Init(misteryBoxItem, null);
                    // On paid respin: report it as "RESPIN", count the spin, empty the drawn list,
                    // and draw one new prize into it. The same save object is modified and written
                    // by FindPrize, so spinCount survives. A parent in LOTERY is refreshed and
                    // restarted; otherwise a new LOTERY popup opens with this as parent.
                    buyButton.BuyButtonDelegate = delegate()
                    {
                        Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
                        if (misteryBoxItem.WithDrawFunds())
                        {
                            if (misteryBoxItem.CurrencyHard)
                            {
                                GameAnalyticsKontagent.HCConsumablePurchased(misteryBoxItem.id, "RESPIN", misteryBoxItem.price);
                            }
                            else if (misteryBoxItem.CurrencySoft)
                            {
                                GameAnalyticsKontagent.SCConsumablePurchased(misteryBoxItem.id, "RESPIN", misteryBoxItem.price);
                            }
                            else if (misteryBoxItem.CurrencyAxis)
                            {
                                GameAnalyticsKontagent.APConsumablePurchased(misteryBoxItem.id, "RESPIN", misteryBoxItem.price);
                            }

                            _lastSaveMB.spinCount++;
                            _lastSaveMB.item = new List<Encrypted<string>>();
                            FindPrize(false);
                            _mainPopup.Close();

                            if (_parentPopup != null && _parentPopup.MBPopupState == MisteryBoxPopupState.LOTERY)
                            {
                                _parentPopup.UpdateItemList();
                                _parentPopup.UpdateSave();
                                _parentPopup.NewRotateStateMachine();
                            }
                            else
                            {
                                PopupManager.CreateMisteryBoxWindow(MisteryBoxPopupState.LOTERY, _currentMisteryBoxSI, this);
                            }
                        }
                    };

                    SpriteText[] texts = buyButton.GetComponentsInChildren<SpriteText>(true);
                    foreach (SpriteText text in texts)
                    {
                        if (text.name == "BuyLabel")
                        {
                            // Shows the respins left; Spin.count 3 with 1 used shows "(2)".
                            text.Text = string.Format("{0} ({1})", Strings.GetString("TRY AGAIN"), _currentMisteryBox.Spin.count - _lastSaveMB.spinCount);
                            text.GetComponent<TextScale>().Scale();
                        }
                    }

                    _listControlledElements.AddRange(buyButton.GetActiveElements());
                }
            }
            else
            {
                // Without a respin the spin button goes and Get It is centred horizontally. Each
                // label loses its LocalizationComponent before its text is set.
                GameObject.Destroy(spinButtonOffset.gameObject);
                getItButtonOffset.localPosition = new Vector3(0, getItButtonOffset.localPosition.y, getItButtonOffset.localPosition.z);

                foreach (SpriteText itText in getItButtonOffset.GetComponentsInChildren<SpriteText>())
                {
                    LocalizationComponent locC = itText.GetComponent<LocalizationComponent>();
                    if (locC != null)
                    {
                        GameObject.Destroy(locC);
                    }
                    itText.Text = Strings.GetString("GET IT!");
                }
            }

            UIButton getItButton = getItButtonOffset.GetComponent<UIButton>();

            if (getItButton != null)
            {
                // Get It grants every drawn prize first, because GivePrizes reads _lastSaveMB. The
                // save is then replaced by an empty one and written. The delivery counter is
                // decremented when the box has time delivery and the counter is positive. Finally
                // the window closes, the parent chain re-reads saves and closes, and the store
                // container refreshes.
                GUIUtils.HookButton(getItButton, delegate 
                {
                    GivePrizes();

                    _lastSaveMB = new MisteryBoxSave();
                    StorageManagerCached.WriteCached(_currentMisteryBoxSI.id, _lastSaveMB);
                    
                    if (_currentMisteryBox.HasTimeDelivery() && Singleton.PlayerData.DeliveryAmount > 0)
                    {
                        Singleton.PlayerData.DeliveryAmount--;
                    }

                    _mainPopup.Close();

                    if (_parentPopup != null)
                    {
                        _parentPopup.UpdateSave();
                        _parentPopup.ClosePopup();
                    }

                    if (_itemContainer != null)
                    {
                        _itemContainer.UpdateGroup();
                    }
                });

                _listControlledElements.Add(new StringControlledElement(getItButton.name, getItButton));
            }

            Transform prizesSlots = getPrizeOffset.FindChild("PrizesSlots");
            if (_lastSaveMB.item != null && prizesSlots != null)
            {
                InitPrizesSlots(prizesSlots);
            }

            // A single prize is described by the win text. With several prizes the win text is
            // hidden and the slots alone show them. In GETPRIZE _scrollList is unset, so
            // SetWinScrollList skips its reel part.
            if(_lastSaveMB.item.Count == 1)
            {
                SetWinScrollList();
                SpawnEffect("Assets/Resources/3D/SFX/MapEffects/daily_bonus.prefab");
                SpawnEffect("Assets/Resources/3D/SFX/MapEffects/gold_shine2.prefab");
            }
            else
            {
                ShowOrHideOffset(_winTextOffset, true);
            }
        }

        // The title shows the current shop item's name, or stays empty when there is none.
        Transform titleMain = offset.FindChild("TitleMain");
        if (titleMain != null)
        {
            SpriteText text = titleMain.GetComponent<SpriteText>();
            if (text != null)
            {
                if (_currentMisteryBoxSI != null)
                {
                    text.Text = Strings.GetString(_currentMisteryBoxSI.NameId);
                }
                else
                {
                    text.Text = string.Empty;
                }

                TextScale scale = text.GetComponent<TextScale>();
                if (scale != null)
                {
                    scale.Scale();
                }
            }

            // Outside GETPRIZE the attention line is cleared and disabled. In GETPRIZE it appears
            // only while respins remain.
            SpriteText titleAttention = Utils.FindComponent<SpriteText>(offset, "TitleAttention");
            if (titleAttention != null)
            {
                if (popupState != MisteryBoxPopupState.GETPRIZE)
                {
                    titleAttention.Text = string.Empty;
                    titleAttention.gameObject.SetActive(false);
                }
                else if ((_lastSaveMB != null) && (_lastSaveMB.spinCount < _currentMisteryBox.Spin.count) && (_currentMisteryBox.Spin.enabled))
                {
                    titleAttention.Text = Strings.GetString("KEEP YOUR REWARD OR RETURN IT AND TRY AGAIN");
                }
                else
                {
                    titleAttention.gameObject.SetActive(false);
                }

                TextScale scale = titleAttention.GetComponent<TextScale>();
                if (scale != null)
                {
                    scale.Scale();
                }
            }
        }

        // Fixed bindings plus, in PRELOTERY, a list binding over the reel items. Only elements
        // found in _listControlledElements are passed on.
        _generatedMapping.AddRange(_mappingInfo);
        if(_scrolledItems != null && _scrolledItems.Count > 0)
        {
            ControllerManager.ListMappingInfo prizeList = new ControllerManager.ListMappingInfo("scrollItems", _scrolledItems);
            _generatedMapping.Add(prizeList);
        }

        List<BaseControlledElement> addElements = ControllerManager.ParseListToControlledElements(_listControlledElements, _generatedMapping);
        if (addElements != null && addElements.Count > 0)
        {
            _mainPopup.MappingActiveElements.AddRange(addElements);
        }
    }

    /// <summary>
    /// Does nothing until a reel exists and the state is not NULL. During START and ROTATE the
    /// first block scrolls manually at _speed and keeps the reel at MAX_ITEM_ON_LIST items. The
    /// switch then performs the work of the current state.
    /// </summary>
    void Update()
    {
        if((_scrollList != null) && (_state != StatesOfSlotMachine.NULL))
        {
            if((_state == StatesOfSlotMachine.START) || (_state == StatesOfSlotMachine.ROTATE))
            {
                _timeOfRotation += Time.deltaTime;

                _scrollList.ScrollPosition += _speed * Time.deltaTime;

                for(int i = 0; i < _scrollList.Count; i++)
                {
                    UIListItemContainer item = _scrollList.GetItem(i) as UIListItemContainer;

                    // The first item is recycled once its renderer is off: it is removed, the
                    // position is reset to 0, and a random item is appended, which keeps the reel
                    // scrolling endlessly.
                    if(item.renderer != null && !item.renderer.enabled && item.Index == 0)
                    {
                        RemoveItem(item);
                        _scrollList.ScrollPosition = 0;
                        AddRandomItem(false);
                    }

                    // Undoes the enlargement that SetWinScrollList applied to the previous winning
                    // item.
                    item.transform.localScale = Vector3.one;
                }

                if(_scrollList.Count < MAX_ITEM_ON_LIST)
                {
                    int elementsForAdd = MAX_ITEM_ON_LIST - _scrollList.Count;
                    for(int i = 0; i < elementsForAdd; i++)
                    {
                        AddRandomItem(false);
                    }
                }
            }


            switch(_state)
            {
                // PRESTART runs one frame. It draws a prize only when none is saved, since a
                // resumed or continued draw already has one. It trims the reel from the front and
                // refills it to 4, zeroes the speed and timer, destroys the previous effects, and
                // hides the bond text, win text, continue button (relabelled "STOP") and arrow
                // until full speed.
                case StatesOfSlotMachine.PRESTART:
                    _state = StatesOfSlotMachine.START;

                    if((_lastSaveMB == null) || (_lastSaveMB.item.Count == 0))
                    {
                        FindPrize(true);
                    }

                    if(_scrollList.Count > MAX_ITEM_ON_LIST)
                    {
                        int elementsForDelete = _scrollList.Count - MAX_ITEM_ON_LIST;
                        for(int i = 0; i < elementsForDelete; i++)
                        {
                            UIListItemContainer lastItem = _scrollList.GetItem(0) as UIListItemContainer;
                            RemoveItem(lastItem);
                        }
                    }

                    if(_scrollList.Count < MAX_ITEM_ON_LIST)
                    {
                        int elementsForAdd = MAX_ITEM_ON_LIST - _scrollList.Count;
                        for(int i = 0; i < elementsForAdd; i++)
                        {
                            AddRandomItem(false);
                        }
                    }

                    _blurSpeed = 0.0f;
                    SetSpeed(_blurSpeed);
                    _timeOfRotation = 0;

                    // Destroy takes effect at the end of the frame, so childCount stays the same
                    // during this loop.
                    if(_effectPlacement.childCount > 0)
                    {
                        for (int i = 0; i < _effectPlacement.childCount; i++)
                        {
                            GameObject.Destroy(_effectPlacement.GetChild(i).gameObject);
                        }
                    }

                    ShowOrHideOffset(_bondOffset, false);
                    ShowOrHideOffset(_winTextOffset, true);
                    InitTextInChildes(Strings.GetString("STOP"), _continueButtonOffset);
                    ShowOrHideOffset(_continueButtonOffset, true);
                    ShowOrHideOffset(_stopOffset, true);
                    _shadowOffset.transform.localPosition = Vector3.zero;
                    break;
                case StatesOfSlotMachine.START:

                    // Linear ramp. With dt 0.02 and both defaults at 1, the reel reaches MaxSpeed
                    // after 50 frames, is clamped, and moves on to PREROTATE.
                    _blurSpeed += StartAcceleration * Time.deltaTime;

                    if(_blurSpeed >= MaxSpeed)
                    {
                        _state = StatesOfSlotMachine.PREROTATE;
                        _blurSpeed = MaxSpeed;
                    }

                    SetSpeed(_blurSpeed);
                    break;
                // At full speed the "STOP" continue button and the arrow become visible.
                case StatesOfSlotMachine.PREROTATE:
                    _state = StatesOfSlotMachine.ROTATE;
                    ShowOrHideOffset(_continueButtonOffset, false);
                    ShowOrHideOffset(_stopOffset, false);
                    break;
                case StatesOfSlotMachine.ROTATE:
                    // _timeOfRotation counts from PRESTART, so MaxTimeScrolling includes the
                    // acceleration time.
                    if(_timeOfRotation >= _currentMisteryBox.MaxTimeScrolling)
                    {
                        _state = StatesOfSlotMachine.PRESTOP;
                    }
                    break;
                case StatesOfSlotMachine.PRESTOP:
                    // Appends ElementsBeforeWinAfterStop fillers that avoid the drawn prize's
                    // type, then the prize, then one more filler, so the prize sits at Count-2.
                    // Example: 4 + 4 + 1 + 1 gives 10 items with the prize at index 8. The reel
                    // then scrolls there over TimeOfStopToEnd.
                    _state = StatesOfSlotMachine.STOP;

                    for(int i = 0; i < ElementsBeforeWinAfterStop; i++)
                    {
                        AddRandomItem(true);
                    }

                    MisteryBoxPrize prize = ParseNameItem((string)_lastSaveMB.item[_lastSaveMB.item.Count - 1]);
                    ShopConfigItem prizeI = Singleton.ShopData.shopConfig.FindItemById(prize.item);

                    AddItem(prizeI, prize.item, prize.count);
                    AddRandomItem(true);

                    _scrollList.ScrollToItem(_scrollList.Count - 2, TimeOfStopToEnd);

                    _lastScrollPosition = _scrollList.ScrollPosition;

                    InitTextInChildes(Strings.GetString("NEXT"), _continueButtonOffset);
                    ShowOrHideOffset(_continueButtonOffset, true);
                    ShowOrHideOffset(_stopOffset, false);
                    break;
                case StatesOfSlotMachine.STOP:
                    // During STOP the manual scroll above is skipped, because ScrollToItem moves
                    // the list; only the blur eases down. Example: dt 0.016 has square root about
                    // 0.126, so with defaults it drops about 0.063 per frame and reaches 0 after
                    // roughly 16 frames.
                    _blurSpeed -= MaxSpeed * Mathf.Sqrt(Time.deltaTime) / TimeOfStopToEnd;
                    if(_blurSpeed <= 0)
                    {
                        _blurSpeed = 0;
                    }

                    // The stop is complete on the first frame whose scroll position equals the
                    // previous frame's.
                    if(_lastScrollPosition == _scrollList.ScrollPosition)
                        {
                            _state = StatesOfSlotMachine.PREEND;
                            _blurSpeed = 0;
                        }
                        else
                        {
                            _lastScrollPosition = _scrollList.ScrollPosition;
                        }
                    SetSpeedBlur(_blurSpeed);
                    break;
                // Plays the prize sound and shows the win. When the draws reach the shop item's
                // count, a GETPRIZE child popup opens. END resets to NULL on the next frame.
                case StatesOfSlotMachine.PREEND:
                    _state = StatesOfSlotMachine.END;
                    StartCoroutine(PlayShowPrizeSound());
                    SetWinScrollList();
                    if (_lastSaveMB.item.Count == _currentMisteryBoxSI.count)
                    {
                        PopupManager.CreateMisteryBoxWindow(MisteryBoxPopupState.GETPRIZE, _currentMisteryBoxSI, this);
                    }
                    SpawnEffect("Assets/Resources/3D/SFX/MapEffects/daily_bonus.prefab");
                    SpawnEffect("Assets/Resources/3D/SFX/MapEffects/gold_shine2.prefab");
                    break;
                case StatesOfSlotMachine.END:
                    _state = StatesOfSlotMachine.NULL;
                    break;
            }
        }
    }

    /// <summary>
    /// Presents the last drawn prize. It fills the win text (with the currency icon laid out next
    /// to the amount) and drops weapons and armour from both prize lists. It enlarges the reel item
    /// at Count-2, moves it toward the camera and hides its labels. It then shows the continue
    /// button and hides the arrow and bond text.
    /// </summary>
    private void SetWinScrollList()
    {
        ShowOrHideOffset(_winTextOffset, false);

        MisteryBoxPrize lastPrize = ParseNameItem((string)_lastSaveMB.item[_lastSaveMB.item.Count - 1]);
        ShopConfigItem lastPrizeI = Singleton.ShopData.shopConfig.FindItemById(lastPrize.item);

        InventoryShopItem inventoryItem = lastPrizeI as InventoryShopItem;
        CurrencyShopItem currencyItem = lastPrizeI as CurrencyShopItem;
        WeaponShopItem weaponItem = lastPrizeI as WeaponShopItem;
        ConsumableShopItem consumableItem = lastPrizeI as ConsumableShopItem;
        ArmorShopItem armorItem = lastPrizeI as ArmorShopItem;

        string itemName = string.Empty;
        string itemDescription = string.Empty;
        PackedSprite currencyIcon = null;

        if (currencyItem != null)
        {
            itemName = Strings.GetParticularString("SIMPLE_STRING", currencyItem.nameId);
            itemDescription = string.Format("{0}", lastPrize.count);

            string currencyType = string.Empty;
            // The currency value selects which icon child is used. An unknown value matches no
            // icon, so every icon is hidden.
            switch (currencyItem.currency)
            {
                case "soft":
                    currencyType = "ScImage";
                    break;
                case "hard":
                    currencyType = "HcImage";
                    break;
                case "axis":
                    currencyType = "AxImage";
                    break;
            }

            // The matching icon is left as it is while every other icon is hidden.
            PackedSprite[] icons = _winIconsOffset.GetComponentsInChildren<PackedSprite>();
            foreach (PackedSprite icon in icons)
            {
                if (string.Equals(icon.name, currencyType))
                {
                    currencyIcon = icon;
                    continue;
                }
                ShowOrHideOffset(icon.transform, true);
            }

            Utils.InitSpriteText(_winTextOffset, "text1", itemName);

            SpriteText wintext2 = Utils.FindComponent<SpriteText>(_winTextOffset, "text2");
            wintext2.transform.localPosition = new Vector3(0, wintext2.transform.localPosition.y, wintext2.transform.localPosition.z);
            wintext2.Text = itemDescription;

            if (currencyIcon != null)
            {
                // totalLength is half the width of icon, 1-unit gap and amount together, which
                // centres the pair. Example: text 20 and icon 10 give 15.5, so the icon is centred
                // at -10.5 and the text at 5.5. They span -15.5 to -5.5 and -4.5 to 15.5.
                float totalLength = (wintext2.TotalWidth + 1 + currencyIcon.width) / 2;

                float iconPosLocal = currencyIcon.width / 2;
                currencyIcon.transform.localPosition = Vector3.right * (iconPosLocal - totalLength);

                iconPosLocal += currencyIcon.width / 2 + 1 + wintext2.TotalWidth / 2;
                wintext2.transform.localPosition = new Vector3(iconPosLocal - totalLength, wintext2.transform.localPosition.y, wintext2.transform.localPosition.z);
            }
        }
        else
        {
            ShowOrHideOffset(_winIconsOffset, true);

            if (armorItem != null)
            {
                itemName = Strings.GetString(armorItem.NameId);
                itemDescription = string.Format("+{0}%", armorItem.Armor.BonusHealth);
            }
            else if (consumableItem != null)
            {
                itemName = Strings.GetStringFormat(consumableItem.NameId, lastPrize.count);
                itemDescription = string.Empty;
            }
            else if (weaponItem != null)
            {
                itemName = Strings.GetString(weaponItem.NameId);
                itemDescription = string.Format("{0}{1}", Strings.GetString("POWER: "), weaponItem.Power);
            }
            else if (inventoryItem != null)
            {
                itemName = Strings.GetString(inventoryItem.NameId);
            }

            Utils.InitSpriteText(_winTextOffset, "text1", itemName);

            SpriteText wintext2 = Utils.FindComponent<SpriteText>(_winTextOffset, "text2");
            wintext2.transform.localPosition = new Vector3(0, wintext2.transform.localPosition.y, wintext2.transform.localPosition.z);
            wintext2.Text = itemDescription;
        }

        // Weapons and armour are removed from both lists by id, so they do not reappear on the
        // reel after being won.
        if (weaponItem != null || armorItem != null)
        {
            RemovePurchasedElement(lastPrize);
        }

        if (_scrollList != null)
        {
            // The winning item is always at Count-2, because both PRESTOP and the resumed-LOTERY
            // layout in Init place it there.
            Transform winItem = _scrollList.GetItem((_scrollList.Count - 2)).transform;          


            if (winItem != null)
            {
                winItem.localScale = Vector3.one * ScaleWinItemParameter;
                winItem.localPosition += Vector3.back;

                SpriteText[] texts = winItem.GetComponentsInChildren<SpriteText>();
                foreach(SpriteText component in texts)
                {
                    component.Hide(true);
                }
            }
        }

        ShowOrHideOffset(_continueButtonOffset, false);
        ShowOrHideOffset(_stopOffset, true);
        ShowOrHideOffset(_bondOffset, true);

        if (_shadowOffset != null)
        {
            _shadowOffset.transform.localPosition = Vector3.back * 3.5f;
        }
    }

    /// <summary>
    /// Re-reads the save from storage here and in every ancestor, because a child popup writes
    /// draws these popups hold in memory.
    /// </summary>
    public void UpdateSave()
    {
        _lastSaveMB = StorageHelper.ReadXml<MisteryBoxSave>(_currentMisteryBoxSI.id, new MisteryBoxSave());
        if (_parentPopup != null)
        {
            _parentPopup.UpdateSave();
        }
    }

    public void NewRotateStateMachine()
    {
        _state = StatesOfSlotMachine.PRESTART;
    }

    /// <summary>
    /// Closes only once drawing has begun, or when the box has a delivery item and the delivery
    /// counter is 0. In the latter case the reachability flag and the current server time are
    /// stored under keys built from the delivery item id. The parent chain is closed after this
    /// window.
    /// </summary>
    public void ClosePopup()
    {
        InventoryShopItem deliveryItem = _currentMisteryBox.GetDeliveryItem();
        bool hasDelivery = (deliveryItem != null) && (Singleton.PlayerData.DeliveryAmount == 0);
        if (MBPopupState != MisteryBoxPopupState.PRELOTERY || hasDelivery)
        {
            if (hasDelivery)
            {
                StorageManagerCached.WriteCachedNoDirty("DeliveryShopItem." + deliveryItem.id + "Start", Utils.IsNetworkReachable());
                StorageManagerCached.WriteCachedNoDirty("DeliveryShopItem." + deliveryItem.id + "ServerTime", ServerTime.GetCurrentUTCTime());
            }

            _mainPopup.Close();

            if (_parentPopup != null)
            {
                _parentPopup.ClosePopup();
            }
        }
    }

    /// <summary>
    /// Resumes sounds if the object is destroyed during the 5.2-second prize sound.
    /// </summary>
    void OnDestroy()
    {
        if (_showPrizeCoroutine)
            Singleton.SoundManager.ResumeSounds();
    }

    /// <summary>
    /// Weighted draw. The pool is the box prizes plus the main prize, minus owned inventory items
    /// and minus any item already drawn with count 1 or less. If the weights sum to 0 it returns
    /// null and saves nothing. Otherwise the result is appended as "item,count" and written under
    /// the current shop item id. clear, or a null save, replaces the whole save first, respin count
    /// included.
    /// </summary>
    private MisteryBoxPrize FindPrize(bool clear)
    {
        MisteryBoxPrize prize = null;
        List<MisteryBoxPrize> fakeBox = new List<MisteryBoxPrize>(_currentMisteryBox.Prizes);

        if(!fakeBox.Contains(_mainBoxPrize))
        {
            fakeBox.Add(_mainBoxPrize);
        }

        foreach(MisteryBoxPrize check in _currentMisteryBox.Prizes)
        {
            InventoryShopItem inventoryItem = Singleton.ShopData.shopConfig.FindItemById(check.item) as InventoryShopItem;
            if(inventoryItem != null && inventoryItem.IsPurchaised())
            {
                fakeBox.Remove(check);
            }
        }

        if(_lastSaveMB != null)
        {
            foreach(string item in _lastSaveMB.item)
            {
                MisteryBoxPrize lastPrize = ParseNameItem(item);
                if(lastPrize.count <= 1)
                {
                    fakeBox.RemoveAll(pri => pri.item == lastPrize.item);
                }
            }
        }
        else
        {
            clear = true;
        }

        float maxChance = FindMaxChance(fakeBox);

        if(maxChance == 0)
        {
            return prize;
        }

        // Random.value lies in [0,1] and is compared with the running share of the total. Example:
        // chances 1 and 3 give a total of 4. r 0.3 fails 0.25 and passes 1.0, so the second prize
        // wins.
        float random = UnityEngine.Random.value;
        float currentChance = 0;

        foreach(MisteryBoxPrize check in fakeBox)
        {
            currentChance += check.chance;

            if(random <= currentChance / maxChance)
            {
                prize = check;
                break;
            }
        }

        if(clear)
        {
            _lastSaveMB = new MisteryBoxSave();
        }
        _lastSaveMB.item.Add(string.Format("{0},{1}", prize.item, prize.count));
        StorageManagerCached.WriteCached(_currentMisteryBoxSI.id, _lastSaveMB);

        return prize;
    }

    /// <summary>
    /// Adds one random pool prize to the reel. Candidates are pool prizes whose type differs from
    /// the last reel item's type. When withoutPrize is set they must also differ from the last
    /// drawn prize's type, or the main prize's if none is drawn; currency items count as matching
    /// only with the same currency. If nothing qualifies, the whole pool is used. The chosen prize
    /// moves from pool to reel list.
    /// </summary>
    private void AddRandomItem(bool withoutPrize)
    {
        if (_showedList != null && _hidedList != null && _scrollList != null)
        {
            ShopConfigItem lastItemFromshowList = null;
            CurrencyShopItem lastCItemFromshowList = null;

            if (_showedList.Count > 0)
            {
                lastItemFromshowList = Singleton.ShopData.shopConfig.FindItemById(_showedList[_showedList.Count - 1].item);
                lastCItemFromshowList = lastItemFromshowList as CurrencyShopItem;                
            }

            ShopConfigItem lastPrizeIT = null;
            CurrencyShopItem lastPrizeCurrentIT = null;

            if (withoutPrize)
            {
                MisteryBoxPrize lastPrize = _lastSaveMB != null && _lastSaveMB.item.Count > 0 ? ParseNameItem((string)_lastSaveMB.item[(_lastSaveMB.item.Count - 1)]) : _mainBoxPrize;
                string lastPrizeI = lastPrize.item;
                lastPrizeIT = Singleton.ShopData.shopConfig.FindItemById(lastPrizeI);
                lastPrizeCurrentIT = lastPrizeIT as CurrencyShopItem;
            }

            List<MisteryBoxPrize> fakeArray = new List<MisteryBoxPrize>();
            foreach (MisteryBoxPrize Pr in _hidedList)
            {
                bool exclusion = true;

                ShopConfigItem prizeIT = Singleton.ShopData.shopConfig.FindItemById(Pr.item);
                CurrencyShopItem prizeCurrentIT = prizeIT as CurrencyShopItem;

                if (lastItemFromshowList != null && prizeIT.GetType() == lastItemFromshowList.GetType())
                {
                    if (prizeCurrentIT == null || (prizeCurrentIT != null && prizeCurrentIT.currency == lastCItemFromshowList.currency))
                    {
                        exclusion = false;
                    }
                }

                if (exclusion && lastPrizeIT != null && prizeIT.GetType() == lastPrizeIT.GetType())
                {
                    if (prizeCurrentIT == null || (prizeCurrentIT != null && prizeCurrentIT.currency == lastPrizeCurrentIT.currency))
                    {
                        exclusion = false;
                    }
                }

                if (exclusion)
                {
                    fakeArray.Add(Pr);
                }
            }

            if (fakeArray.Count == 0)
            {
                fakeArray = _hidedList;
            }

            // Random.Range with int arguments excludes the upper bound, so every index in the list
            // can be picked.
            MisteryBoxPrize prize = fakeArray[UnityEngine.Random.Range(0, fakeArray.Count)];

            if (prize != null)
            {
                ShopConfigItem prizeI = Singleton.ShopData.shopConfig.FindItemById(prize.item);

                if (_hidedList.Find(delegate(MisteryBoxPrize pr) {
                    return pr == prize;
                }) != null)
                {
                    _showedList.Add(prize);
                }
                _hidedList.Remove(prize);

                AddItem(prizeI, prize.item, prize.count);
            }
        }
    }

    /// <summary>
    /// Outermost popup: when removing owned prizes shrank the reel list, it recomputes the main
    /// prize and bond text, returns all shown prizes to the pool, clears the reel, refills it and
    /// scrolls to the main prize. Nested popup: it rebuilds both lists from config plus the main
    /// prize, appends MAX_ITEM_ON_LIST random items, then refreshes its parent.
    /// </summary>
    public void UpdateItemList()
    {
        if (_parentPopup == null)
        {
            int prevShowedListCount = _showedList.Count;

            RemovePurchasedElements();
            if (prevShowedListCount > _showedList.Count)
            {
                bool removeMainPrize = FindMainPrize();
                SetBondText();

                _scrollList.ClearList(true);

                foreach (MisteryBoxPrize item in _showedList)
                {
                    _hidedList.Add(item);
                }
                _showedList.Clear();

                int maxElementCountToAdd = _hidedList.Count;

                if (removeMainPrize && !_hidedList.Contains(_mainBoxPrize))
                {
                    _hidedList.Add(_mainBoxPrize);
                }

                MisteryBoxPrize mainPrize = _hidedList.Find(delegate(MisteryBoxPrize pr) {
                    return (pr.item == _mainBoxPrize.item) && (pr.count == _mainBoxPrize.count);
                });

                for (int i = 0; i < maxElementCountToAdd; i++)
                {
                    AddRandomItem((i == 0 && mainPrize != null) ? true : false);
                }

                _scrollList.ScrollToItem(_showedList.IndexOf(_mainBoxPrize), 1);
            }
        }
        else
        {
            _showedList = new List<MisteryBoxPrize>();
            _hidedList = new List<MisteryBoxPrize>(_currentMisteryBox.Prizes);
            _hidedList.Add(_mainBoxPrize);

            RemovePurchasedElements();
            for (int i = 0; i < MAX_ITEM_ON_LIST; i++)
            {
                AddRandomItem(false);
            }

            if(_parentPopup != null)
            {
                _parentPopup.UpdateItemList();
            }
        }
    }

    /// <summary>
    /// Takes the first chase item that is not an already owned inventory item and returns true.
    /// Otherwise it returns false and picks the lowest-chance entry in Prizes, where ties keep the
    /// earlier entry because the comparison is strict. Example: chances 0.5, 0.1, 0.1 select the
    /// second.
    /// </summary>
    private bool FindMainPrize()
    {
        bool result = true;
        InventoryShopItem inventoryItem = null;
        foreach (MisteryBoxPrize prize in _currentMisteryBox.ChaseItems)
        {
            _mainBoxPrize = prize;
            _mainPrize = Singleton.ShopData.shopConfig.FindItemById(_mainBoxPrize.item);
            inventoryItem = (_mainPrize as InventoryShopItem);

            if ((inventoryItem != null && !inventoryItem.IsPurchaised()) || inventoryItem == null)
            {
                break;
            }

            _mainPrize = null;
        }

        // The fallback runs once and keeps the rarest prize, even when it is already an owned
        // inventory item.
        if ((inventoryItem != null && inventoryItem.IsPurchaised()) || _mainPrize == null)
        {
            result = false;
            _mainBoxPrize = _currentMisteryBox.Prizes[0];
            foreach (MisteryBoxPrize prize in _currentMisteryBox.Prizes)
            {
                if(prize.chance < _mainBoxPrize.chance)
                {
                    _mainBoxPrize = prize;
                }
            }
            _mainPrize = Singleton.ShopData.shopConfig.FindItemById(_mainBoxPrize.item);
            inventoryItem = (_mainPrize as InventoryShopItem);
        }

        return result;
    }

    /// <summary>
    /// Removes every entry with the same item id, whatever its count.
    /// </summary>
    private void RemovePurchasedElement(MisteryBoxPrize prize)
    {
        if(_hidedList != null && _showedList != null)
        {
            _hidedList.RemoveAll(pr => pr.item == prize.item);
            _showedList.RemoveAll(pr => pr.item == prize.item);
        }
    }

    /// <summary>
    /// Removes owned inventory prizes by reference from both lists. The main prize is checked
    /// separately because a chase prize is not in Prizes.
    /// </summary>
    private void RemovePurchasedElements()
    {
        if(_hidedList != null && _showedList != null)
        {
            foreach (MisteryBoxPrize prize in _currentMisteryBox.Prizes)
            {
                InventoryShopItem inventoryItem = Singleton.ShopData.shopConfig.FindItemById(prize.item) as InventoryShopItem;
                if (inventoryItem != null && inventoryItem.IsPurchaised())
                {
                    _hidedList.Remove(prize);
                    _showedList.Remove(prize);
                }
            }

            if(_mainBoxPrize != null)
            {
                InventoryShopItem inventoryItem = Singleton.ShopData.shopConfig.FindItemById(_mainBoxPrize.item) as InventoryShopItem;
                if (inventoryItem != null && inventoryItem.IsPurchaised())
                {
                    _hidedList.Remove(_mainBoxPrize);
                    _showedList.Remove(_mainBoxPrize);
                }
            }
        }
    }

    /// <summary>
    /// Weapon main prize: the WeaponPrizeTextID string is formatted with the weapon name, plus the
    /// extra line when ShowAdditionalText is set and the main prize is the first chase item. Other
    /// main prizes: the default text plus a description. For currency it is a literal "{0}"
    /// followed by the amount, where the matching icon is later placed.
    /// </summary>
    private void SetBondText()
    {
        if (_bondOffset != null)
        {
            PackedSprite packPrefab = null;
            SpriteText bondText = Utils.FindComponent<SpriteText>(_bondOffset, "unlockText");

            string text = string.Empty;

            WeaponShopItem weaponItem = _mainPrize as WeaponShopItem;
            if (_mainPrize != null && weaponItem != null)
            {
                string additionalText = Strings.GetString(_currentMisteryBox.WeaponPrizeTextID);
                if (additionalText.Contains("{0}"))
                {
                    text = string.Format(additionalText, weaponItem.LocalizatedName);
                    if (_currentMisteryBox.ShowAdditionalText && _mainBoxPrize.item == _currentMisteryBox.ChaseItems[0].item && _mainBoxPrize.count == _currentMisteryBox.ChaseItems[0].count)
                    {
                        additionalText = Strings.GetString(_currentMisteryBox.AdditionalTextID);
                        if (additionalText != string.Empty)
                        {
                            text += "\n" + additionalText;
                        }
                    }
                }
                else
                {
                    text = additionalText;
                }
            }
            else
            {
                text = Strings.GetString(_currentMisteryBox.DefaultTextID);

                CurrencyShopItem currencyItem = _mainPrize as CurrencyShopItem;
                if (currencyItem != null)
                {
                    string currencyType = string.Empty;
                    switch (currencyItem.currency)
                    {
                        case "soft":
                            currencyType = "ScImage";
                            break;
                        case "hard":
                            currencyType = "HcImage";
                            break;
                        case "axis":
                            currencyType = "AxImage";
                            break;
                    }
                    PackedSprite[] icons = _bondOffset.GetComponentsInChildren<PackedSprite>(true);
                    foreach (PackedSprite icon in icons)
                    {
                        if (string.Equals(icon.name, currencyType))
                        {
                            packPrefab = icon;
                            packPrefab.gameObject.SetActive(true);
                            continue;
                        }
                        icon.gameObject.SetActive(false);
                    }

                    text += "{0}" + string.Format("{0}", _mainBoxPrize.count);
                }
                else
                {
                    ArmorShopItem armorItem = _mainPrize as ArmorShopItem;
                    ConsumableShopItem consumableItem = _mainPrize as ConsumableShopItem;
                    InventoryShopItem inventoryItem = _mainPrize as InventoryShopItem;
                    if (armorItem != null)
                    {
                        text += Strings.GetString(armorItem.NameId) + string.Format(": +{0}%", armorItem.Armor.BonusHealth);
                    }
                    else if (consumableItem != null)
                    {
                        text += Strings.GetStringFormat(consumableItem.NameId, _mainBoxPrize.count);
                    }
                    else if (inventoryItem != null)
                    {
                        text += Strings.GetString(inventoryItem.NameId);
                    }
                }
            }

            bondText.Text = text;
            bondText.GetComponent<TextScale>().Scale();

            // Fits the icon into the text. Example: icon width 12 and space width 5 give
            // length_space 2, and the inclusive loop adds 3 spaces. "{0}" is located in
            // DisplayString, the icon is centred between the insertion points at that index and 2
            // characters later, and its local y is zeroed.
            if (text.Contains("{0}") && packPrefab != null)
            {
                bondText.Text = " ";
                float length = bondText.TotalWidth;
                int length_space = (int)(packPrefab.width / length);
                string spaces = string.Empty;
                for (int i = 0; i <= length_space; i++)
                {
                    spaces += " ";
                }

                bondText.Text = text;
                int position = bondText.DisplayString.IndexOf("{0}", 0);

                bondText.Text = string.Format(text, spaces);

                Vector3 iconPos = (bondText.GetInsertionPointPos(position) + bondText.GetInsertionPointPos(position + length_space)) / 2;
                packPrefab.transform.position = iconPos;

                packPrefab.transform.localPosition = new Vector3(packPrefab.transform.localPosition.x, 0, packPrefab.transform.localPosition.z);
            }
            else
            {
                foreach (PackedSprite icon in _bondOffset.GetComponentsInChildren<PackedSprite>(true))
                {
                    icon.gameObject.SetActive(false);
                }
            }
        }
    }

    private void SetSpeed(float speed)
    {
        _speed = speed;
        SetSpeedBlur(_speed);
    }

    /// <summary>
    /// Blur scales linearly with speed: 0.5 with the default maximum gives 0.025. Reading
    /// Renderer.material gives each renderer its own material instance, so the value is set per
    /// object.
    /// </summary>
    private void SetSpeedBlur(float speed)
    {
        if (_itemsList != null)
        {
            Renderer[] rends = _itemsList.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer rend in rends)
            {
                rend.material.SetFloat("_BlurCoefficient", MaxMovingShaderBlurCoefficient * speed / MaxSpeed);
            }
        }
    }

    /// <summary>
    /// Pauses other sounds, plays the prize sound after 0.2 seconds, and resumes them 5 seconds
    /// later. The flag marks the paused span for OnDestroy.
    /// </summary>
    IEnumerator PlayShowPrizeSound()
    {
        _showPrizeCoroutine = true;
        Singleton.SoundManager.PauseSounds();
        yield return new WaitForSeconds(0.2f);
        Singleton.SoundManager.PlaySound(SoundManager.SOUND_SHOW_PRIZE);
        yield return new WaitForSeconds(5.0f);

        Singleton.SoundManager.ResumeSounds();
        _showPrizeCoroutine = false;
    }

    /// <summary>
    /// Effects are parented under _effectPlacement so the next PRESTART can destroy them all.
    /// </summary>
    private void SpawnEffect(string path)
    {
        GameObject effect = Utils.LoadAndInstantiateAssetByPath(path);
        effect.transform.parent = _effectPlacement;
        effect.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Saved draws use the format "item,count"; an entry without a comma counts as 1. Example:
    /// "abc,50" gives item "abc" with count 50.
    /// </summary>
    private MisteryBoxPrize ParseNameItem(string prize)
    {
        string[] items = prize.Split(",".ToCharArray());
        return new MisteryBoxPrize
        {
            item = items[0],
            count = items.Length > 1 ? int.Parse(items[1]) : 1
        };
    }


    /// <summary>
    /// hide set to true turns off every renderer below offset, inactive children included; a null
    /// offset is ignored.
    /// </summary>
    void ShowOrHideOffset(Transform offset, bool hide)
    {
        if (offset != null)
        {
            Renderer[] renderers = offset.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer renderer in renderers)
            {
                renderer.enabled = !hide;
            }
        }
    }

    void InitTextInChildes(string text, Transform offset)
    {
        SpriteText[] texts = offset.GetComponentsInChildren<SpriteText>(true);
        foreach (SpriteText itText in texts)
        {
            itText.Text = text;
        }
    }

    /// <summary>
    /// Sum of all chances; 0 for a null or empty list, which FindPrize treats as nothing to draw.
    /// </summary>
    float FindMaxChance(List<MisteryBoxPrize> mBox)
    {
        float maxRandom = 0;
        if (mBox != null)
        {
            foreach (MisteryBoxPrize prize in mBox)
            {
                maxRandom += prize.chance;
            }
        }
        return maxRandom;
    }

    /// <summary>
    /// Loads the item's prefab, keeps its SimpleSpriteAutoSized child, and detaches it before the
    /// rest of the prefab is destroyed. Only inventory and currency items produce an icon. Width
    /// keeps the sprite's aspect ratio: a 64x32 sprite at height 20 becomes 40 wide. The object is
    /// named "id,count", which RemoveItem parses back.
    /// </summary>
    private SimpleSpriteAutoSized InstantiateIconWithAmount(ShopConfigItem item, Transform parentT, float height, string name, int count)
    {
        InventoryShopItem inventoryItem = item as InventoryShopItem;
        CurrencyShopItem currencyItem = item as CurrencyShopItem;
        SimpleSpriteAutoSized icon = null;
        SpriteText countText = null;
        if (inventoryItem != null)
        {
            GameObject prefab = Utils.LoadAndInstantiateAssetByPath(inventoryItem.FullPrefab);
            icon = prefab.GetComponentInChildren<SimpleSpriteAutoSized>();

            icon.transform.parent = parentT;
            icon.transform.localPosition = Vector3.zero;
            icon.transform.localRotation = Quaternion.identity;
            Destroy(prefab);
        }
        else if (currencyItem != null)
        {
            GameObject prefab = Utils.LoadAndInstantiateAssetByPath(currencyItem.FullPrefab);
            icon = prefab.GetComponentInChildren<SimpleSpriteAutoSized>();

            icon.transform.parent = parentT;
            icon.transform.localPosition = Vector3.zero;
            icon.transform.localRotation = Quaternion.identity;
            Destroy(prefab);
        }

        float width = (icon.width * height / icon.height);
        float tHeight = height;

        // A label appears when count is above 1 ("x5"), or for a slot icon (non-null parent) with
        // count 1, which shows the item's name. Reel icons with count 1 and slot icons with count
        // 0 get no label.
        if (count > 1 || (parentT != null && count == 1))
        {
            GameObject text = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Common/CurrencyText.prefab");
            text.transform.parent = icon.transform;
            countText = text.GetComponentInChildren<SpriteText>();

            text.transform.localPosition = Vector3.back + Vector3.down * tHeight / 2;
        }

        if (countText != null)
        {
            countText.SetCharacterSize(10);
            if (count > 1)
            {
                countText.Text = "x" + count;
            }
            else if (item is InventoryShopItem)
            {
                countText.lineSpacing = 0.9f;
                countText.Text = (item as InventoryShopItem).LocalizatedName;
            }
            else if (item is CurrencyShopItem)
            {
                countText.lineSpacing = 0.9f;
                countText.Text = (item as CurrencyShopItem).LocalizatedName;
            }
            countText.anchor = SpriteText.Anchor_Pos.Lower_Center;
            countText.alignment = SpriteText.Alignment_Type.Center;
            countText.UpdateMesh();

            countText.transform.localRotation = Quaternion.identity;
        }

        icon.name = string.Format("{0},{1}", name, count);
        icon.SetSize(width, tHeight);
        Utils.SetLayerToRenderers(icon.gameObject, Const.GUILayer);

        // New icons take the current blur, so items added mid-spin match the rest of the reel.
        if (MovingShader != null)
        {
            icon.renderer.material.shader = MovingShader;
            icon.renderer.material.SetFloat("_BlurCoefficient", MaxMovingShaderBlurCoefficient * _speed / MaxSpeed);
        }

        // The main prize gets a shine effect wherever it appears, on the reel or in the slots.
        if (name == _mainBoxPrize.item && count == _mainBoxPrize.count)
        {
            GameObject effect = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/3D/SFX/MapEffects/gold_shine2.prefab");
            effect.transform.parent = icon.transform;
            effect.transform.localPosition = Vector3.forward * 2;
            effect.transform.localScale = new Vector3(1.5f, 0.68f, 1.74f);
        }

        return icon;
    }

    /// <summary>
    /// Appends an icon as tall as the reel's viewable area. In PRELOTERY it is also registered as
    /// "LoteryItem{n}", with n the reel count after adding, and linked by left/right bindings to
    /// the previously added item.
    /// </summary>
    private void AddItem(ShopConfigItem item, string name, int count)
    {
        if (_scrollList != null)
        {
            SimpleSpriteAutoSized icon = InstantiateIconWithAmount(item, null, _scrollList.viewableArea.y, name, count);
            UIListItemContainer itemContainer = icon.gameObject.AddComponent<UIListItemContainer>();
            itemContainer.ScanChildren();

            _scrollList.AddItem(itemContainer);
            _scrollList.UpdateCamera();


            if(MBPopupState == MisteryBoxPopupState.PRELOTERY)
            {
                string controlledName = string.Format("LoteryItem{0}", _scrollList.Count);
                _listControlledElements.Add(new StringControlledElement(controlledName, itemContainer));
                _scrolledItems.Add(controlledName);

                _generatedMapping.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.None, ControlledActions.ActionState.Down, controlledName, controlledName));
                if (_lastScrolledItemName != string.Empty)
                {
                    _generatedMapping.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.Left, ControlledActions.ActionState.Down, controlledName, _lastScrolledItemName));
                    _generatedMapping.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.Right, ControlledActions.ActionState.Down, _lastScrolledItemName, controlledName));
                }
                _lastScrolledItemName = controlledName;
            }

            if (itemContainer != null && _distanceVisibilityContainer != null)
            {
                _distanceVisibilityContainer.AddObjectMaterialsToList(itemContainer.transform);
            }
        }
    }

    /// <summary>
    /// Removes the item from the reel, parses "id,count" from its name, and returns the first
    /// matching shown prize to the pool.
    /// </summary>
    private void RemoveItem(UIListItemContainer listItem)
    {
        if (listItem != null && _distanceVisibilityContainer != null)
        {
            _distanceVisibilityContainer.AddObjectMaterialsToList(listItem.transform);
        }

        _scrollList.RemoveItem(listItem, true);

        string[] parseList = listItem.name.Split(",".ToCharArray());
        MisteryBoxPrize prize = _showedList.Find(delegate(MisteryBoxPrize pr) {
            return (pr.item == parseList[0] && pr.count == int.Parse(parseList[1]));
        });
        if (_showedList.Find(delegate(MisteryBoxPrize pr) {
            return pr == prize;
        }) != null)
        {
            _hidedList.Add(prize);
        }
        _showedList.Remove(prize);
    }

    /// <summary>
    /// Grants every drawn prize in save order. The saved count becomes the consumable count or the
    /// currency amount on the clone before it is given.
    /// </summary>
    private void GivePrizes()
    {
        foreach(string item in _lastSaveMB.item)
        {
            MisteryBoxPrize prize = ParseNameItem(item);
            ShopConfigItem prizeShopItem = Singleton.ShopData.shopConfig.FindItemById(prize.item).Clone();

            ConsumableShopItem consumableItem = prizeShopItem as ConsumableShopItem;
            CurrencyShopItem currencyItem = prizeShopItem as CurrencyShopItem;

            if(consumableItem != null)
            {
                consumableItem.count = prize.count;
            }
            else if(currencyItem != null)
            {
                currencyItem.amount = prize.count;
            }

            GiveItem(prizeShopItem);
        }
    }

    /// <summary>
    /// Inventory items are given directly, reporting the consumable count when the item is a
    /// consumable. Any other item is handled as currency and its amount added by currency type.
    /// After each item the parent's reel is refreshed and the reward reported to analytics.
    /// </summary>
    private void GiveItem(ShopConfigItem item)
    {
        if (item != null)
        {
            int countRecieveItem = 1;
            InventoryShopItem inventoryItem = item as InventoryShopItem;
            CurrencyShopItem currencyItem = item as CurrencyShopItem;
            ConsumableShopItem consumableItem = item as ConsumableShopItem;

            if (inventoryItem != null)
            {
                inventoryItem.Give();

                if(consumableItem != null)
                {
                    countRecieveItem = consumableItem.count;
                }
            }
            else
            {
                countRecieveItem = (int)(item as CurrencyShopItem).amount;

                if (currencyItem.currency == "soft")
                {
                    Singleton.PlayerData.AddSoftCurrency(countRecieveItem, "SC mystery box", "CREDIT_SC");
                }
                else if (currencyItem.currency == "hard")
                {
                    Singleton.PlayerData.AddHardCurrency(countRecieveItem, PlayerData.HCSource.MisteryBox, "HC mystery box", "CREDIT_IN_GAME_AWARD");
                }
                else if (currencyItem.currency == "axis")
                {
                    Singleton.PlayerData.AddAxisCurrency(countRecieveItem, PlayerData.APSource.Crate);
                }
            }

            if (_parentPopup != null)
            {
                _parentPopup.UpdateItemList();
            }

            GameAnalyticsKontagent.RecievedMysteryBoxReward(item.id, _currentMisteryBoxSI.NameId, countRecieveItem);
        }
    }

    /// <summary>
    /// A single prize goes to the child "slot" at HeightWinItem with no count label. Several go to
    /// "slot0", "slot1" and so on at HeightWinItems, with count labels.
    /// </summary>
    private void InitPrizesSlots(Transform prizesSlots)
    {
        int countSlots = 0;
        foreach(string item in _lastSaveMB.item)
        {
            MisteryBoxPrize prize = ParseNameItem(item);
            string slotName = _lastSaveMB.item.Count > 1 ? "slot" + countSlots : "slot";
            Transform slot = prizesSlots.FindChild(slotName);
            ShopConfigItem prizeItem = Singleton.ShopData.shopConfig.FindItemById(prize.item);
            SimpleSpriteAutoSized icon = InstantiateIconWithAmount(prizeItem, slot, _lastSaveMB.item.Count > 1 ? HeightWinItems : HeightWinItem, prizeItem.id, _lastSaveMB.item.Count > 1 ? (int)prize.count : 0);
            countSlots++;
        }
    }
}
