/*
 * A concrete weapon slot built from XML. Init reads the id, name and prefab attributes, then loads
 * the saved discovery and purchase flags keyed by that id. Discover and Purchase set their flag,
 * store it under the same key and flush. Purchase also unlocks a slot in the player data.
 */
using System.Xml;

public class WeaponSlotDataImpl : WeaponSlotData
{
  private bool _isDiscover;
  private bool _isPurchased;
  private string _id = string.Empty;
  private string _nameId = string.Empty;
  private string _fullPrefab = string.Empty;
  private string _reducedPrefab = string.Empty;
  private string _storePrefab = string.Empty;

  public override string Id
  {
    get
    {
      return this._id;
    }
  }

  public override string NameId
  {
    get
    {
      return this._nameId;
    }
  }

  public override string FullPrefab
  {
    get
    {
      return this._fullPrefab;
    }
  }

  public override string ReducedPrefab
  {
    get
    {
      return this._reducedPrefab;
    }
  }

  public override string StorePrefab
  {
    get
    {
      return this._storePrefab;
    }
  }

  public override bool IsDiscover()
  {
    return this._isDiscover;
  }

  public override void Discover()
  {
    this._isDiscover = true;
    // Keys have the form "WeaponSlot" + Id + suffix, for example "WeaponSlot2.Discovered",
    // matching the keys LoadSave reads.
    StorageManagerCached.WriteCached("WeaponSlot" + this.Id + ".Discovered", this._isDiscover);
    StorageManagerCached.Flush();
  }

  public override bool IsPurchased()
  {
    return this._isPurchased;
  }

  public override void Purchase()
  {
    this._isPurchased = true;
    // No check is made for an earlier purchase, so every call unlocks a slot again.
    Singleton.PlayerData.UnlockWeaponSlot();
    StorageManagerCached.WriteCached("WeaponSlot" + this.Id + ".Purchased", this._isPurchased);
    StorageManagerCached.Flush();
  }

  public override void Init(XmlNode node)
  {
    this._id = XmlHelper.GetStringAttribute(node, "id");
    this._nameId = XmlHelper.GetStringAttribute(node, "nameId");
    this._fullPrefab = XmlHelper.GetStringAttribute(node, "fullPrefab");
    this._reducedPrefab = XmlHelper.GetStringAttribute(node, "reducedPrefab");
    this._storePrefab = XmlHelper.GetStringAttribute(node, "storePrefab");
    // LoadSave must run after the id is read, because its storage keys are built from Id.
    this.LoadSave();
  }

  private void LoadSave()
  {
    this._isDiscover = StorageHelper.ReadBool("WeaponSlot" + this.Id + ".Discovered", false);
    // A missing key reads as false, so a slot without a save starts undiscovered and unpurchased.
    this._isPurchased = StorageHelper.ReadBool("WeaponSlot" + this.Id + ".Purchased", false);
  }
}
