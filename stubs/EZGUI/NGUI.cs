// Stand-in for NGUI: UILabel, the label that dynamic-font texts use, holding its text and colour.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
}

// Stand-in for NGUI's meta attributes: the display label, localized-name key and classifier
// exclusion that the weapon enums put on their values.
namespace NGUI.Meta
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class LabelAttribute : System.Attribute
	{
		public readonly string label;
		public LabelAttribute(string label) { this.label = label; }
	}

	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class LocalizedNameAttribute : System.Attribute
	{
		public readonly string key;
		public LocalizedNameAttribute(string key) { this.key = key; }
	}

	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class ClassifierIgnoreAttribute : System.Attribute
	{
	}
}
