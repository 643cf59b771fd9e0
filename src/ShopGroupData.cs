using System.Xml;

/// <summary>
/// Miscellaneous.xml's description of a store group: the short name its button shows.
/// </summary>
public abstract class ShopGroupData
{
	public abstract string Id { get; }

	public abstract string ShortNameId { get; }

	public abstract void Init(XmlNode node);
}
