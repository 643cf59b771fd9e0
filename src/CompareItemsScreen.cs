/*
 * Shows a store comparison between a tapped weapon or turret on the right and the player's
 * matching owned item on the left. Each Init overload fills the tapped, left and right fields from
 * its own kind of input and then calls the shared Init(). Init() spawns one or two item plates,
 * sets up power and parameter comparison on the right plate, repositions the borders and arrow,
 * and hooks the buy button. BackwarderGenerator captures the current input so the same screen can
 * be rebuilt later, and OnDestroy drops the buy-button subscription made in Init().
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CompareItemsScreen : MonoBehaviour
{
    InventoryShopItem    _tappedWeaponItem;
    PlayerWeaponData     _tappedWeapon;
    
    InventoryShopItem    _leftWeaponItem;
    PlayerWeaponData     _leftWeapon;
    InventoryShopItem    _rightWeaponItem;
    PlayerWeaponData     _rightWeapon;

    InventoryStoreFrontItemPlate _leftItemPlate;
    InventoryStoreFrontItemPlate _rightItemPlate;
    
    BuyEquipEquippedHandler      _buyEquipEquippedHandler;
    
    /// <summary>
    /// Copies the fields into locals so the returned delegate keeps this screen's input after this
    /// component is gone. It then calls the matching Init overload on the screen component of the
    /// object it is given. A stored item that is neither a weapon item nor a turret item leaves
    /// that screen uninitialized.
    /// </summary>
    public GUIUtils.Backwarder BackwarderGenerator()
    {
        InventoryShopItem tappedWeaponItem  = _tappedWeaponItem;
        WeaponShopItem    tappedPlayerWeaponItem      = tappedWeaponItem as WeaponShopItem;
        TurretShopItem    tappedTurretItem  = tappedWeaponItem as TurretShopItem;
        PlayerWeaponData  tappedWeapon      = _tappedWeapon;
        
        return delegate (GameObject compareItemsScreen)
        {
            CompareItemsScreen screen = compareItemsScreen.GetComponent<CompareItemsScreen>();
            if (tappedWeaponItem != null)
            {
                if (tappedPlayerWeaponItem != null)
                {
                    screen.Init(tappedPlayerWeaponItem);
                }
                else if (tappedTurretItem != null)
                {
                    screen.Init(tappedTurretItem);
                }
            }
            else
            {
                screen.Init(tappedWeapon);
            }
        };
    }

    public void Init(WeaponShopItem tappedWeaponItem)
    {
        _tappedWeaponItem = tappedWeaponItem;
        _tappedWeapon     = tappedWeaponItem.Weapon;
        
        _rightWeaponItem  = _tappedWeaponItem;
        _rightWeapon      = _tappedWeapon;
        
        // Scans player weapon slots 0 to 4 and takes the first owned weapon whose shop group
        // matches the tapped one.
        var tappedWeaponShopGroup = Singleton.WeaponManager.GetShopGroupByWeaponId(_tappedWeapon.Id);
        
        _leftWeapon = null;
        for (int slotIndex = 0; slotIndex < 5; ++slotIndex)
        {
            PlayerWeaponData weapon = Singleton.PlayerData.GetWeapon(slotIndex);
            if (weapon != null)
            {
                var shopGroup = Singleton.WeaponManager.GetShopGroupByWeaponId(weapon.Id);
                if (shopGroup.id.Equals(tappedWeaponShopGroup.id))
                {
                    _leftWeapon = weapon;
                    break;
                }
            }
        }
        
        // With no match, a weapon from an initial primary or secondary group compares with itself.
        // Any other group leaves the left side null, and Init() then shows the tapped weapon alone.
        if (_leftWeapon == null)
        {
            if (tappedWeaponShopGroup.id.Equals(Singleton.PlayerData.InitialPrimaryShopGroup.id)
             || tappedWeaponShopGroup.id.Equals(Singleton.PlayerData.InitialSecondaryShopGroup.id))
            {
                _leftWeapon = _rightWeapon;
            }
        }
        
        Init();
    }
    
    public void Init(TurretShopItem tappedTurretItem)
    {
        _tappedWeaponItem = tappedTurretItem;
        _tappedWeapon     = tappedTurretItem.Turret;
        
        // A turret is compared against the player's primary turret.
        _leftWeapon       = Singleton.PlayerData.PrimaryTurret;

        _rightWeaponItem  = _tappedWeaponItem;
        _rightWeapon      = _tappedWeapon;
        
        Init();
    }

    /// <summary>
    /// For weapon data without a shop item; the right plate's item is looked up by the weapon's Id.
    /// </summary>
    public void Init(PlayerWeaponData tappedWeapon)
    {
        _tappedWeaponItem = null;
        _tappedWeapon     = tappedWeapon;
        
        var tappedWeaponShopGroup = Singleton.WeaponManager.GetShopGroupByWeaponId(_tappedWeapon.Id);
        
        _rightWeaponItem  = Singleton.WeaponManager.GetShopItemByWeaponId(_tappedWeapon.Id);
        _rightWeapon      = _tappedWeapon;

        // A weapon is compared against the equipped primary, then the equipped secondary,
        // whichever shares its shop group.
        if (tappedWeapon is TurretData)
        {
            _leftWeapon = Singleton.PlayerData.PrimaryTurret;
        }
        else
        {
            var primaryWeaponShopGroup    = Singleton.WeaponManager.GetShopGroupByWeaponId(Singleton.PlayerData.PrimaryWeapon.Id);
            var secondaryWeaponShopGroup  = Singleton.WeaponManager.GetShopGroupByWeaponId(Singleton.PlayerData.SecondaryWeapon.Id);
            if (primaryWeaponShopGroup.id.Equals(tappedWeaponShopGroup.id))
            {
                _leftWeapon = Singleton.PlayerData.PrimaryWeapon;
            }
            else if (secondaryWeaponShopGroup.id.Equals(tappedWeaponShopGroup.id))
            {
                _leftWeapon = Singleton.PlayerData.SecondaryWeapon;
            }
            else if (tappedWeaponShopGroup.id.Equals(Singleton.PlayerData.InitialPrimaryShopGroup.id)
                  || tappedWeaponShopGroup.id.Equals(Singleton.PlayerData.InitialSecondaryShopGroup.id))
            {
                _leftWeapon = _rightWeapon;
            }
        }
        
        Init();
    }

    /// <summary>
    /// Expects the right weapon to be set; a null left weapon falls back to it. When the two share
    /// an Id, only a single plate is shown and no comparison or arrow appears.
    /// </summary>
    public void Init()
    {
        if (_leftWeapon == null)
        {
            _leftWeapon = _rightWeapon;
        }
        bool isSameWeaponId = _leftWeapon.Id == _rightWeapon.Id;
        
        // Spawn first left item at position with same parameters
        Transform leftItemTransform = Utils.FindTransform(transform, "LeftItem");
        GameObject leftItemPlate = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/WeaponFullPlate.prefab");
        leftItemPlate.transform.parent = leftItemTransform;
        leftItemPlate.transform.localPosition = Vector3.zero;
        _leftItemPlate  = leftItemPlate.GetComponent<InventoryStoreFrontItemPlate>();
        // The left plate's shop item always comes from the weapon Id lookup, even when the left
        // weapon is the tapped one.
        _leftWeaponItem = Singleton.WeaponManager.GetShopItemByWeaponId(_leftWeapon.Id);
        _leftItemPlate.Init(_leftWeaponItem, false);
        
        if (!isSameWeaponId)
        {    
            // Also spawn right item at same position as left item
            Transform rightItemTransform = Utils.FindTransform(transform, "RightItem");
            GameObject rightItemPlate = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/WeaponFullPlate.prefab");
            rightItemPlate.transform.parent = rightItemTransform;
            rightItemPlate.transform.localPosition = Vector3.zero;
            _rightItemPlate  = rightItemPlate.GetComponent<InventoryStoreFrontItemPlate>();
            _rightItemPlate.Init(_rightWeaponItem, false);

            // Compare weapon power
            PowerHandler powerHandler = Utils.FindComponent<PowerHandler>(rightItemPlate, "Power");
            // The right plate's power and parameter displays are set to show differences against
            // the left weapon.
            powerHandler.CompareWith(_leftWeapon.GUIPower);
            
            // Compare weapon parameters
            ParametersHandler parametersHandler = Utils.FindComponent<ParametersHandler>(rightItemPlate, "Parameters");
            parametersHandler.CompareWith(_leftWeapon);
        }
        
        _buyEquipEquippedHandler = Utils.FindComponent<BuyEquipEquippedHandler>(transform, "BuyButton");
        if (_buyEquipEquippedHandler != null)
        {
            _buyEquipEquippedHandler.BuyButtonDelegate += OnBuyButtonPressed;
        }
        
        // Resize/reposition backgrouds and borders so they encompass the items properly
        CompositeFrame backgroundFrame = Utils.FindComponent<CompositeFrame>(leftItemPlate, "Background");
        float itemPlateWidth        = backgroundFrame.width;
        // This is the extra width from the screen aspect. Example: a plate 200 wide with an aspect
        // modifier of 1.2 gives an offset of 40, which moves the left border 40 left and the right
        // border 40 right.
        float backgroundWidthOffset = itemPlateWidth * (GUIUtils.GetAspectModifier() - 1f);

        // With a single plate, the left border's x is halved after the offset is applied. Example:
        // (-150 - 40) * 0.5 = -95.
        float leftBorderPlateModifier = isSameWeaponId ? 0.5f : 1.0f;
        Transform leftBorder = Utils.FindTransform(transform, "LeftBorder");
        Vector3 leftBorderLocalPosition = leftBorder.localPosition;
        leftBorderLocalPosition.x = (leftBorderLocalPosition.x - backgroundWidthOffset) * leftBorderPlateModifier;
        leftBorder.localPosition = leftBorderLocalPosition;

        Transform rightBorder = Utils.FindTransform(transform, "RightBorder");
        Vector3 rightBorderLocalPosition = rightBorder.localPosition;
        rightBorderLocalPosition.x += backgroundWidthOffset;
        rightBorder.localPosition = rightBorderLocalPosition;

        // Spawn arrow between backgound's centers
        PackedSprite arrow = Utils.FindTransform(transform, "Arrow").GetComponent<PackedSprite>();
        arrow.gameObject.SetActive(!isSameWeaponId);
        
        // Both plates are lowered by 10, and the right one is placed half the arrow's width to the
        // right of its anchor.
        Vector3 centersOffset = new Vector3(0f, -10f, 0f);
        if (_leftItemPlate != null)
        {
            _leftItemPlate.transform.localPosition += centersOffset;
        }
        if (_rightItemPlate != null)
        {
            _rightItemPlate.transform.localPosition = Vector3.right * arrow.width / 2 + centersOffset;
        }
    }
    
    void OnDestroy()
    {
        if (_buyEquipEquippedHandler != null)
        {
            _buyEquipEquippedHandler.BuyButtonDelegate -= OnBuyButtonPressed;
        }
    }
    
    void OnBuyButtonPressed()
    {
        // Reports the tapped and compared names. _leftWeapon is set once Init() has run, because
        // Init() falls back to the right weapon.
        GameAnalytics.StoreCompareBuy(_rightWeapon.NameId, _leftWeapon.NameId);
        GameAnalyticsKontagent.StoreCompareBuy(_rightWeapon.NameId);
    }

    /// <summary>
    /// Returns an empty list, so this screen exposes no controller-mapped elements.
    /// </summary>
    public List<BaseControlledElement> OnMappingActiveElements()
    {
        List<BaseControlledElement> commandsList  = new List<BaseControlledElement>();
        return commandsList;
    }
}
