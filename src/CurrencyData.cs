using System.Xml;

/// <summary>
/// Miscellaneous.xml's description of a currency pack: the models that picture it.
/// </summary>
public abstract class CurrencyData
{
	public abstract string Id { get; }

	public abstract string FullPrefab { get; }

	public abstract string ReducedPrefab { get; }

	public abstract void Init(XmlNode node);
}
