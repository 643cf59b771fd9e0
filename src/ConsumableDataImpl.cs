/*
 * Reads a consumable kind's id and name id from its XML node. Both stay empty until Init runs, or
 * when their attribute is absent.
 */
using System.Xml;

public class ConsumableDataImpl : ConsumableData
{
	private string _id = string.Empty;
	private string _nameId = string.Empty;

	public override string Id
	{
		get { return _id; }
	}

	public override string NameId
	{
		get { return _nameId; }
	}

	public override void Init(XmlNode node)
	{
		_id = XmlHelper.GetStringAttribute(node, "id", string.Empty);
		_nameId = XmlHelper.GetStringAttribute(node, "nameId", string.Empty);
	}
}
