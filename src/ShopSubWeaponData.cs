/*
 * Keeps a sub-weapon's shop-facing data: bar values and prefab names from XML, plus purchase,
 * discovery and equip state. Init reads the attributes, sets max power equal to the starting
 * power, then loads the saved purchase and discovery flags keyed by the weapon Id. Purchase and
 * Discover write those same keys back and flush. Equip state lives only in memory and fires an
 * optional callback. Upgrade adds to bar values by name and replaces prefab names.
 */
using System.Xml;

public class ShopSubWeaponData
{
  private int _guiAccuracy;
  private int _guiPower;
  private int _guiMaxPower;
  private int _guiDamage;
  private int _guiClipSize;
  private int _guiFireRate;
  private int _guiRange;
  private string _fullPrefab = string.Empty;
  private string _reducedPrefab = string.Empty;
  private string _storePrefab = string.Empty;
  private string _hudPrefab = string.Empty;
  private bool _isPurchased;
  /// <summary>
  /// While this is set, Equiped reports true whatever the stored equip state is. The stored value
  /// itself is left untouched.
  /// </summary>
  public bool PretendEquipped;
  private bool _isEquiped;
  private bool _isDiscover;
  /// <summary>
  /// This callback is invoked with no arguments after every SetEquiped call, whether or not the
  /// value actually changed.
  /// </summary>
  public GUIUtils.OnEquipStateChangedDelegate OnEquipStateChanged;

  public int GUIAccuracy
  {
    get
    {
      return this._guiAccuracy;
    }
  }

  public int GUIPower
  {
    get
    {
      return this._guiPower;
    }
  }

  public int GUIMaxPower
  {
    get
    {
      return this._guiMaxPower;
    }
  }

  public int GUIDamage
  {
    get
    {
      return this._guiDamage;
    }
  }

  public int GUIClipSize
  {
    get
    {
      return this._guiClipSize;
    }
  }

  public int GUIFireRate
  {
    get
    {
      return this._guiFireRate;
    }
  }

  public int GUIRange
  {
    get
    {
      return this._guiRange;
    }
  }

  public string FullPrefab
  {
    get
    {
      return this._fullPrefab;
    }
  }

  public string ReducedPrefab
  {
    get
    {
      return this._reducedPrefab;
    }
  }

  public string StorePrefab
  {
    get
    {
      return this._storePrefab;
    }
  }

  public string HUDPrefab
  {
    get
    {
      return this._hudPrefab;
    }
  }

  public void Purchase(int Id)
  {
    this._isPurchased = true;
    // The key has the form "Weapon" + Id + ".Purchased", for example "Weapon3.Purchased". It must
    // stay identical to the key LoadSave reads.
    StorageManagerCached.WriteCached("Weapon" + Id + ".Purchased", this._isPurchased);
    StorageManagerCached.Flush();
  }

  public void SetEquiped(bool isEquiped)
  {
    this._isEquiped = isEquiped;
    // With no listener attached, SetEquiped only stores the value.
    if (this.OnEquipStateChanged == null)
      return;
    this.OnEquipStateChanged();
  }

  public bool Purchased
  {
    get
    {
      return this._isPurchased;
    }
  }

  public bool Equiped
  {
    get
    {
      if (!this.PretendEquipped)
        return this._isEquiped;
      return true;
    }
  }

  public bool IsDiscover()
  {
    return this._isDiscover;
  }

  public void Discover(int Id)
  {
    this._isDiscover = true;
    StorageManagerCached.WriteCached("Weapon" + Id + ".Discovered", this._isDiscover);
    StorageManagerCached.Flush();
  }

  private void LoadSave(int Id)
  {
    // A missing key reads as false, so a fresh save shows the weapon as neither purchased nor
    // discovered.
    this._isPurchased = StorageHelper.ReadBool("Weapon" + Id + ".Purchased", false);
    this._isDiscover = StorageHelper.ReadBool("Weapon" + Id + ".Discovered", false);
  }

  /// <summary>
  /// This clears only the in-memory flags. The saved Purchased key is not rewritten, so a later
  /// Init reloads whatever was stored.
  /// </summary>
  public void ResetPurchaseEquip()
  {
    this._isPurchased = false;
    this._isEquiped = false;
  }

  public virtual void Init(int Id, XmlNode node)
  {
    this._guiPower = XmlHelper.GetIntAttribute(node, "guiPower", 0);
    this._guiAccuracy = XmlHelper.GetIntAttribute(node, "guiAccuracy", 0);
    this._guiDamage = XmlHelper.GetIntAttribute(node, "guiDamage", 0);
    this._guiClipSize = XmlHelper.GetIntAttribute(node, "guiClipSize", 0);
    this._guiFireRate = XmlHelper.GetIntAttribute(node, "guiFireRate", 0);
    this._guiRange = XmlHelper.GetIntAttribute(node, "guiRange", 0);
    this._fullPrefab = XmlHelper.GetStringAttribute(node, "fullPrefab");
    this._reducedPrefab = XmlHelper.GetStringAttribute(node, "reducedPrefab");
    this._storePrefab = XmlHelper.GetStringAttribute(node, "storePrefab");
    this._hudPrefab = XmlHelper.GetStringAttribute(node, "hudPrefab");
    // Max power starts equal to power, so guiPower 40 gives a max of 40, until SetMaxGUIPower
    // replaces it. Later guiPower upgrades do not move the max.
    this._guiMaxPower = this._guiPower;
    this.LoadSave(Id);
  }

  public void SetMaxGUIPower(int maxPower)
  {
    this._guiMaxPower = maxPower;
  }

  /// <summary>
  /// Names that match no case are ignored. Bar values add: guiDamage 30 with "5" becomes 35.
  /// int.Parse makes a decimal value throw, and prefab names are replaced outright.
  /// </summary>
  public virtual void Upgrade(UpgradePoint.UpgradeableParams param)
  {
    switch (param.Name)
    {
      case "guiAccuracy":
        this._guiAccuracy += int.Parse(param.UpgradeableValue);
        break;
      case "guiPower":
        this._guiPower += int.Parse(param.UpgradeableValue);
        break;
      case "guiDamage":
        this._guiDamage += int.Parse(param.UpgradeableValue);
        break;
      case "guiClipSize":
        this._guiClipSize += int.Parse(param.UpgradeableValue);
        break;
      case "guiFireRate":
        this._guiFireRate += int.Parse(param.UpgradeableValue);
        break;
      case "guiRange":
        this._guiRange += int.Parse(param.UpgradeableValue);
        break;
      case "fullPrefab":
        this._fullPrefab = param.UpgradeableValue;
        break;
      case "reducedPrefab":
        this._reducedPrefab = param.UpgradeableValue;
        break;
      case "storePrefab":
        this._storePrefab = param.UpgradeableValue;
        break;
      case "hudPrefab":
        this._hudPrefab = param.UpgradeableValue;
        break;
    }
  }
}
