using System.Collections.Generic;
using Zenmetor.AssetMapping;

/// <summary>
/// Maps an asset path to its replacement for the current locale. The tagged (main) group names
/// the paths that may be replaced; an added group replaces those of them that it holds.
/// </summary>
public class AssetMapper
{
	public static readonly AssetMapper Instance = new AssetMapper();

	private Dictionary<string, string> _map = new Dictionary<string, string>();

	public void Reset()
	{
		_map.Clear();
	}

	public void TagGroup(AssetGroup group)
	{
		foreach (string path in group.OriginalPaths)
			_map[path] = path;
	}

	public void AddGroup(IAssetGroupLoader loader)
	{
		AssetGroup group = loader.Load();
		if (group == null)
			return;
		for (int i = 0; i < group.OriginalPaths.Length; i++)
		{
			if (_map.ContainsKey(group.OriginalPaths[i]))
				_map[group.OriginalPaths[i]] = group.ReplacementPaths[i];
		}
	}

	public string Map(string path)
	{
		string mapped;
		return _map.TryGetValue(path, out mapped) ? mapped : path;
	}
}
