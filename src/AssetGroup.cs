using UnityEngine;

/// <summary>
/// A group of assets for one locale: the asset paths that the group replaces, each with the
/// path of its replacement.
/// </summary>
public class AssetGroup : Object
{
	public string[] OriginalPaths = new string[0];
	public string[] ReplacementPaths = new string[0];
}
