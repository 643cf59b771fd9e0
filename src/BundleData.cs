using System.Xml;

/// <summary>
/// Miscellaneous.xml's description of a bundle pack: name, models and whether the player has seen
/// it.
/// </summary>
public abstract class BundleData : IDiscoverItem
{
	public abstract string Id { get; }

	public abstract string NameId { get; }

	public abstract string FullPrefab { get; }

	public abstract string ReducedPrefab { get; }

	public abstract string StorePrefab { get; }

	public abstract bool IsDiscover();

	public abstract void Discover();

	public abstract void Init(XmlNode node);
}
