using System.Globalization;
using System.Xml;

/// <summary>
/// Typed reads of config XML. A missing node or attribute gives the default.
/// </summary>
public static class XmlHelper
{
	public static XmlNode FindTag(XmlNode node, string path)
	{
		return node == null ? null : node.SelectSingleNode(path);
	}

	public static string GetStringAttribute(XmlNode node, string name, string defaultValue = null)
	{
		XmlAttribute attribute = node == null || node.Attributes == null ? null : node.Attributes[name];
		return attribute == null ? defaultValue : attribute.Value;
	}

	public static int GetIntAttribute(XmlNode node, string name, int defaultValue = 0)
	{
		string value = GetStringAttribute(node, name);
		return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Null when the attribute is missing, for values where "not set" differs from any number.
	/// </summary>
	public static int? GetNullableIntAttribute(XmlNode node, string name)
	{
		string value = GetStringAttribute(node, name);
		return value == null ? (int?)null : int.Parse(value, CultureInfo.InvariantCulture);
	}

	public static float GetFloatAttribute(XmlNode node, string name, float defaultValue = 0f)
	{
		string value = GetStringAttribute(node, name);
		return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
	}

	public static bool GetBoolAttribute(XmlNode node, string name, bool defaultValue = false)
	{
		string value = GetStringAttribute(node, name);
		return value == null ? defaultValue : bool.Parse(value);
	}
}
