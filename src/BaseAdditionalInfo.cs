using System.Xml;

/// <summary>
/// The special effect an armor's bonus may put on a hit: its kind, how long before it may proc
/// again and the ids of the messages shown when it procs or kills (-1 for none). Each kind reads its own values on top.
/// </summary>
public class BaseAdditionalInfo
{
	public ArmorSpecialType SpecialType;

	public float TimeOut;

	public int KilledMessageId = -1;

	public int ProcMessageId = -1;

	public virtual void Init(XmlNode node)
	{
		SpecialType = (ArmorSpecialType)System.Enum.Parse(typeof(ArmorSpecialType), XmlHelper.GetStringAttribute(node, "specialType", "NONE"), true);
		TimeOut = XmlHelper.GetFloatAttribute(node, "timeOut");
		KilledMessageId = XmlHelper.GetIntAttribute(node, "killedMessageId", -1);
		ProcMessageId = XmlHelper.GetIntAttribute(node, "procMessageId", -1);
	}
}
