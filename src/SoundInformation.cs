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
	public bool is3D;
	public float minDistance = 1f;
	public float maxDistance = 500f;

	public void Parse(XmlNode node)
	{
		id = node.Attributes["id"].Value;
		maxCopies = ReadInt(node, "maxCopies", maxCopies);
		uniqueSource = ReadInt(node, "uniqueSource", uniqueSource);
		minDuration = ReadFloat(node, "minDuration", minDuration);
		volume = ReadFloat(node, "volume", volume);
		minDistance = ReadFloat(node, "minDistance", minDistance);
		maxDistance = ReadFloat(node, "maxDistance", maxDistance);
		loop = ReadFloat(node, "loop", 0f) != 0f;
		is3D = ReadFloat(node, "is3D", 0f) != 0f;
	}

	// Absent attributes keep their defaults.
	static float ReadFloat(XmlNode node, string name, float def)
	{
		XmlNode attr = node.Attributes.GetNamedItem(name);
		return attr == null ? def : float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
	}

	static int ReadInt(XmlNode node, string name, int def)
	{
		XmlNode attr = node.Attributes.GetNamedItem(name);
		return attr == null ? def : int.Parse(attr.Value);
	}
}
