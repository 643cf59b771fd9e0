/*
 * Abstract contract for a weapon slot that can be purchased and discovered: identity and prefab
 * names plus purchase and discovery state, filled from one XML node by Init.
 */
using System.Xml;

public abstract class WeaponSlotData : IDiscoverItem
{
  public abstract string Id { get; }

  public abstract string NameId { get; }

  public abstract string FullPrefab { get; }

  public abstract string ReducedPrefab { get; }

  public abstract string StorePrefab { get; }

  public abstract void Purchase();

  public abstract bool IsPurchased();

  public abstract bool IsDiscover();

  public abstract void Discover();

  public abstract void Init(XmlNode node);
}
