/*
 * Reads a bundle's id, name id and three prefab paths from an XML node, then keeps the player's
 * seen flag, reading it from storage in Init and saving it in Discover.
 */
using System.Xml;

/// <summary>
/// Bundle data loaded from XML; the seen flag is stored under "Bundle{Id}.Discovered".
/// </summary>
public class BundleDataImpl : BundleData
{
	private bool _isDiscover;
	private string _id = string.Empty;
	private string _nameId = string.Empty;
	private string _fullPrefab = string.Empty;
	private string _reducedPrefab = string.Empty;
	private string _storePrefab = string.Empty;

	public override string Id
	{
		get { return _id; }
	}

	public override string NameId
	{
		get { return _nameId; }
	}

	public override string FullPrefab
	{
		get { return _fullPrefab; }
	}

	public override string ReducedPrefab
	{
		get { return _reducedPrefab; }
	}

	public override string StorePrefab
	{
		get { return _storePrefab; }
	}

	public override bool IsDiscover()
	{
		return _isDiscover;
	}

	public override void Discover()
	{
		_isDiscover = true;
		// The seen flag is written to the cache and flushed at once, so it is saved right away.
		StorageManagerCached.WriteCached("Bundle" + Id + ".Discovered", _isDiscover);
		StorageManagerCached.Flush();
	}

	public override void Init(XmlNode node)
	{
		_id = XmlHelper.GetStringAttribute(node, "id", string.Empty);
		_nameId = XmlHelper.GetStringAttribute(node, "nameId", string.Empty);
		_fullPrefab = XmlHelper.GetStringAttribute(node, "fullPrefab", string.Empty);
		_reducedPrefab = XmlHelper.GetStringAttribute(node, "reducedPrefab", string.Empty);
		_storePrefab = XmlHelper.GetStringAttribute(node, "storePrefab", string.Empty);
		// Id returns _id, so this read must stay after _id is set above; otherwise every bundle
		// would read the key "Bundle.Discovered".
		_isDiscover = StorageHelper.ReadBool("Bundle" + Id + ".Discovered", false);
	}
}
