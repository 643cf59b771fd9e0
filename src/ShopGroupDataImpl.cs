using System.Xml;

public class ShopGroupDataImpl : ShopGroupData
{
	private string _id = string.Empty;
	private string _shortNameId = string.Empty;

	public override string Id
	{
		get { return _id; }
	}

	/// <summary>
	/// Empty when the config gives none, so the button falls back to the group's name.
	/// </summary>
	public override string ShortNameId
	{
		get { return _shortNameId; }
	}

	public override void Init(XmlNode node)
	{
		_id = XmlHelper.GetStringAttribute(node, "id", string.Empty);
		_shortNameId = XmlHelper.GetStringAttribute(node, "shortNameId", string.Empty);
	}
}
