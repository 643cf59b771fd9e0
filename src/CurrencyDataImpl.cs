/*
 * Holds a currency pack's id and its full and reduced prefab paths, which Init reads from the
 * pack's XML node. Each stays empty before Init, or when its attribute is absent.
 */
using System.Xml;

public class CurrencyDataImpl : CurrencyData
{
	private string _id = string.Empty;
	private string _fullPrefab = string.Empty;
	private string _reducedPrefab = string.Empty;

	public override string Id
	{
		get { return _id; }
	}

	public override string FullPrefab
	{
		get { return _fullPrefab; }
	}

	public override string ReducedPrefab
	{
		get { return _reducedPrefab; }
	}

	public override void Init(XmlNode node)
	{
		_id = XmlHelper.GetStringAttribute(node, "id", string.Empty);
		_fullPrefab = XmlHelper.GetStringAttribute(node, "fullPrefab", string.Empty);
		_reducedPrefab = XmlHelper.GetStringAttribute(node, "reducedPrefab", string.Empty);
	}
}
