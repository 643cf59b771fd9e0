using System.Xml;

/// <summary>
/// Miscellaneous.xml's description of a consumable kind: its name.
/// </summary>
public abstract class ConsumableData
{
	public abstract string Id { get; }

	public abstract string NameId { get; }

	public abstract void Init(XmlNode node);
}
