/*
 * Shows a weapon's power, plus its maximum when that is higher. It can colour the numbers and show
 * an up or down arrow against the player's equipped weapon in the matching slot. The weapon Init
 * looks up the shop item for upgrade callbacks and fills the text through the float Init. It then
 * picks which equipped slot to compare with and subscribes to that slot's change event.
 * CompareWith recolours the numbers and arrows, OnDestroy drops the subscriptions, and ReInit
 * repeats the weapon Init with the stored flags.
 */
using UnityEngine;

using Zenmetor.Localization;
using System.Text;

public class PowerHandler : MonoBehaviour
{
	private PlayerWeaponData _weapon = null;
	
	private WeaponShopItem _weaponShopItem;
	
	private bool _wasInited = false;
	
	private float _power;							// Power level
	private float _maxPower;							// MAxPower level
	private bool _shouldShowArrows;
	private bool _shouldInverseArrows;
	
	private bool _canHidePowerText;
	
	private SpriteText _countText;						// Ref to something from hierarchie
	private SpriteText _powerLabel;						// Ref to something from hierarchie
	private AlignedParent _alignedParent;					// Ref to something from hierarchie
	private GameObject _powerArrowGreen;					// Power arrow Gameobject
	private GameObject _powerArrowRed;					// Power arrow Gameobject
	
	/// <summary>
	/// Replaced on first Init by the count text's own colour; used for equal values and for the OF
	/// word.
	/// </summary>
	private UnityEngine.Color _neutralColor = Color.white;		// Neutral color
	public UnityEngine.Color BetterColor = Color.green;	// Better color
	public UnityEngine.Color WorseColor = Color.red;		// Worse color
	
	private ShopConfigGroup _primaryWeaponShopGroup;
	private ShopConfigGroup _secondaryWeaponShopGroup;
	private ShopConfigGroup _primaryTurretShopGroup;
	private ShopConfigGroup _currentWeaponShopGroup;
	
	public PowerHandler() {}
	
	/// <summary>
	/// The shorter Init overloads pass false for the arrow and inversion flags they omit.
	/// </summary>
	public void Init(PlayerWeaponData weapon, bool canHidePowerText)
	{
		Init(weapon, false, canHidePowerText);
    }
	
	public void Init(float power, float maxPower, bool canHidePowerText)
	{
		Init(power, maxPower, false, canHidePowerText);
    }			
	
	public void Init(PlayerWeaponData weapon, bool shouldShowArrows, bool canHidePowerText)
	{
		Init(weapon, shouldShowArrows, false, canHidePowerText);
	}				
	
	public void Init(float power, float maxPower, bool shouldShowArrows, bool canHidePowerText)
	{
		Init(power, maxPower, shouldShowArrows, false, canHidePowerText);
	}
	
	public void Init(PlayerWeaponData weapon, bool shouldShowArrows, bool shouldInverseArrows, bool canHidePowerText)
	{
		_weapon = weapon;
		
		if (_weapon != null)
		{
			// _wasInited is set by the float Init below, so the shop item lookup and upgrade
			// subscription happen on the first call only.
			if (!_wasInited)
			{
				_weaponShopItem = Singleton.ShopData.FindWeaponItemByGameId(_weapon.Id);
				if (_weaponShopItem != null)
				{
					_weaponShopItem.AddOnUpgradeDelegate(OnUpgrade);
				}
			}
			Init(_weapon.GUIPower, _weapon.GUIMaxPower, shouldShowArrows, shouldInverseArrows, canHidePowerText);
			
			if (_shouldShowArrows)
			{
				// Each group is looked up once and cached, so a later ReInit compares against the
				// groups found the first time.
				if (_primaryWeaponShopGroup == null)
				{
					_primaryWeaponShopGroup = Singleton.WeaponManager.GetShopGroupByWeaponId(Singleton.PlayerData.PrimaryWeapon.Id);
				}
				if (_secondaryWeaponShopGroup == null)
				{
					_secondaryWeaponShopGroup = Singleton.WeaponManager.GetShopGroupByWeaponId(Singleton.PlayerData.SecondaryWeapon.Id);
				}
				if (_primaryTurretShopGroup == null)
				{
					_primaryTurretShopGroup = Singleton.WeaponManager.GetShopGroupByWeaponId(Singleton.PlayerData.PrimaryTurret.Id);
				}
				if (_currentWeaponShopGroup == null)
				{
					_currentWeaponShopGroup = Singleton.WeaponManager.GetShopGroupByWeaponId(weapon.Id);
				}
				
				// OnPrimaryWeaponChanged is called on Main menu UI loading
				// We must check primary weapon group id instead current group
				
				if (_primaryWeaponShopGroup.id.Equals(_currentWeaponShopGroup.id) ||
					_currentWeaponShopGroup.id.Equals(Singleton.PlayerData.InitialPrimaryShopGroup.id))
				{
					// Removing before adding stops repeated Init calls from registering the
					// handler twice. The call right after compares at once with the currently
					// equipped value.
					Singleton.PlayerData.OnPrimaryWeaponChanged -= OnPrimaryWeaponChanged;
					Singleton.PlayerData.OnPrimaryWeaponChanged += OnPrimaryWeaponChanged;
					OnPrimaryWeaponChanged();
				}
				else if (_secondaryWeaponShopGroup.id.Equals(_currentWeaponShopGroup.id) ||
					_currentWeaponShopGroup.id.Equals(Singleton.PlayerData.InitialSecondaryShopGroup.id))
				{
					Singleton.PlayerData.OnSecondaryWeaponChanged -= OnSecondaryWeaponChanged;
					Singleton.PlayerData.OnSecondaryWeaponChanged += OnSecondaryWeaponChanged;
					OnSecondaryWeaponChanged();
				}
				else if (_primaryTurretShopGroup.id.Equals(_currentWeaponShopGroup.id))
				{
					Singleton.PlayerData.OnPrimaryTurretChanged -= OnPrimaryTurretChanged;
					Singleton.PlayerData.OnPrimaryTurretChanged += OnPrimaryTurretChanged;
					OnPrimaryTurretChanged();
				}
				else if (Singleton.PlayerData.PrimaryWeapon.GUIPower > Singleton.PlayerData.SecondaryWeapon.GUIPower)
				{
					CompareWith(Singleton.PlayerData.PrimaryWeapon.GUIPower);
				}
				else
				{
					CompareWith(Singleton.PlayerData.SecondaryWeapon.GUIPower);
				}
			}
		}
	}
	
	public void Init(float power, float maxPower, bool shouldShowArrows, bool shouldInverseArrows, bool canHidePowerText)
	{
		// Uses Unity's destroyed-object equality, so a call on a destroyed handler does nothing.
		if (this != null)
		{
			Transform caption = Utils.FindTransform(transform, "Caption");
			
			// The child lookups run once; later calls only refresh values and text.
			if (!_wasInited)
			{
				_countText = Utils.FindComponent<SpriteText>(transform, "PowerCount");
				_powerLabel = Utils.FindComponent<SpriteText>(transform, "PowerLabel");
				_neutralColor = _countText.Color;
				
				_alignedParent = caption.GetComponent<AlignedParent>();
				
				_powerArrowGreen = Utils.FindObject(gameObject, "PowerArrowGreen", true);
				_powerArrowRed = Utils.FindObject(gameObject, "PowerArrowRed", true);
				
				_wasInited = true;
			}
	
			_power = power;
			_maxPower = maxPower;
			_shouldShowArrows = shouldShowArrows;
			_shouldInverseArrows = shouldInverseArrows;
			_canHidePowerText = canHidePowerText;
						
			// Power 3 of max 5 shows "3 OF 5" with OF localised; power 5 of max 5 shows just "5".
			_countText.Text = _power.ToString() + ((_maxPower > _power) ? " " + Strings.GetString("OF") + " " + _maxPower.ToString() : string.Empty);
			
			if (!_shouldShowArrows)
			{
				// Without arrows, the caption takes the red arrow's place and both arrows are
				// hidden.
				caption.transform.position = _powerArrowRed.transform.position;
				_powerArrowRed.SetActive(false);
				_powerArrowGreen.SetActive(false);
			}
			
			if (_canHidePowerText)
			{
				// The label shows only when power has reached the maximum.
				_powerLabel.gameObject.SetActive((_maxPower > _power) ? false : true);
			}
			
			_alignedParent.UpdateChildren();			
		}
    }
	
	private void OnPrimaryWeaponChanged()
	{
		CompareWith(Singleton.PlayerData.PrimaryWeapon.GUIPower);
	}
	
	private void OnSecondaryWeaponChanged()
	{
		CompareWith(Singleton.PlayerData.SecondaryWeapon.GUIPower);
	}
	
	private void OnPrimaryTurretChanged()
	{
		CompareWith(Singleton.PlayerData.PrimaryTurret.GUIPower);
	}
	
	
	public void CompareWith(float powerToCompare)
	{
		// Equal power: no arrow, and power is in the neutral colour. A higher maximum is coloured
		// better when it exceeds the compared power; inverting the arrows flips that.
		if (_power == powerToCompare)
		{
			_powerArrowRed.SetActive(false);
			_powerArrowGreen.SetActive(false);
			
			// Each piece is wrapped in RGBA(r,g,b,1)…[#] markup built from the colour's channels.
			string text = string.Format("RGBA({0},{1},{2},1){3}[#]", _neutralColor.r, _neutralColor.g, _neutralColor.b, _power.ToString());
			
			if (_maxPower > _power)
			{
				text += string.Format(" RGBA({0},{1},{2},1){3}[#] ", _neutralColor.r, _neutralColor.g, _neutralColor.b, Strings.GetString("OF"));
				
				bool isGreater = _maxPower > powerToCompare;
				
				if (_shouldInverseArrows)
				{
					isGreater = !isGreater;
				}
				
				UnityEngine.Color color = isGreater ? BetterColor : WorseColor;
				
				text += string.Format("RGBA({0},{1},{2},1){3}[#]", color.r, color.g, color.b, _maxPower.ToString());
			}
			
			_countText.Text = text;
		}
		else
		{
			// Unequal power, e.g. power 3, max 5, compared 4: red arrow, 3 in the worse colour and
			// 5 in the better colour. Inverting gives the green arrow and swaps both colours.
			bool isGreater = _power > powerToCompare;
			bool isMaxGreater = _maxPower > powerToCompare;
			
			if (_shouldInverseArrows)
			{
				isGreater = !isGreater;
				isMaxGreater = !isMaxGreater;
			}
			
			_powerArrowRed.SetActive(!isGreater);
			_powerArrowGreen.SetActive(isGreater);
			
			UnityEngine.Color color = isGreater ? BetterColor : WorseColor;
			
			string text = string.Format("RGBA({0},{1},{2},1){3}[#]", color.r, color.g, color.b, _power.ToString());
			
			if (_maxPower > _power)
			{
				text += string.Format(" RGBA({0},{1},{2},1){3}[#] ", _neutralColor.r, _neutralColor.g, _neutralColor.b, Strings.GetString("OF"));
				
				UnityEngine.Color maxColor = isMaxGreater ? BetterColor : WorseColor;
				
				text += string.Format("RGBA({0},{1},{2},1){3}[#]", maxColor.r, maxColor.g, maxColor.b, _maxPower.ToString());
			}
			
			_countText.Text = text;
		}
	}
	
	private void OnDestroy()
	{
		if (_weaponShopItem != null)
		{
			_weaponShopItem.RemoveOnUpgradeDelegate(OnUpgrade);
		}
		
		// Repeats the slot match from Init to remove the one event handler Init added.
		if (_shouldShowArrows && _weapon != null)
		{
			if (_primaryWeaponShopGroup.id.Equals(_currentWeaponShopGroup.id) ||
				_currentWeaponShopGroup.id.Equals(Singleton.PlayerData.InitialPrimaryShopGroup.id))
			{
				Singleton.PlayerData.OnPrimaryWeaponChanged -= OnPrimaryWeaponChanged;
			}
			else if (_secondaryWeaponShopGroup.id.Equals(_currentWeaponShopGroup.id) ||
				_currentWeaponShopGroup.id.Equals(Singleton.PlayerData.InitialSecondaryShopGroup.id))
			{
				Singleton.PlayerData.OnSecondaryWeaponChanged -= OnSecondaryWeaponChanged;
			}
			else if (_primaryTurretShopGroup.id.Equals(_currentWeaponShopGroup.id))
			{
				Singleton.PlayerData.OnPrimaryTurretChanged -= OnPrimaryTurretChanged;
			}
		}
	}
	
	private void OnUpgrade(InventoryShopItem item)
	{
		// Acts only when the upgrade changed the weapon's power from the shown value. It then asks
		// every item plate under the store screen to refresh its power.
		if (_weapon != null && _power != _weapon.GUIPower)
		{
			if (MapFlowScript.StoreScreen != null)
			{
				foreach (var plate in MapFlowScript.StoreScreen.GetComponentsInChildren<InventoryStoreFrontItemPlate>())
				{
					plate.ReInitPower();	
				}
			}
		}
	}

	public void ReInit()
	{
		// Without a weapon, which only the weapon Init sets, ReInit does nothing.
		if(_weapon != null)
		{
			Init(_weapon, _shouldShowArrows, _shouldInverseArrows, _canHidePowerText);
		}
	}
}
