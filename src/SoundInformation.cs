using System.Xml;

/// <summary>
/// One SoundInfo entry of Sounds.xml: its id, how many copies may play at once, how long a copy
/// plays before another may replace it, the fixed slot it is pinned to (-1 for none), and its
/// volume, looping and 3D range.
/// </summary>
public class SoundInformation
{
	public string id;
	public int maxCopies;
	public float minDuration;
	public int uniqueSource = -1;
	public float volume = 1f;
	public bool loop;
	public float minDistance = 1f;
	public float maxDistance = 500f;

	public void Parse(XmlNode node)
	{
		id = node.Attributes["id"].Value;
		// Absent attributes keep their defaults.
		maxCopies = XmlHelper.GetIntAttribute(node, "maxCopies", maxCopies);
		uniqueSource = XmlHelper.GetIntAttribute(node, "uniqueSource", uniqueSource);
		minDuration = XmlHelper.GetFloatAttribute(node, "minDuration", minDuration);
		volume = XmlHelper.GetFloatAttribute(node, "volume", volume);
		minDistance = XmlHelper.GetFloatAttribute(node, "minDistance", minDistance);
		maxDistance = XmlHelper.GetFloatAttribute(node, "maxDistance", maxDistance);
		loop = XmlHelper.GetFloatAttribute(node, "loop") != 0f;
	}
}
