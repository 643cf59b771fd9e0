using Zenmetor.AssetMapping;

/// <summary>
/// Loads the asset group kept at a path of the asset bundles.
/// </summary>
public class AssetBundleGroupLoader : IAssetGroupLoader
{
	private string _path;

	public AssetBundleGroupLoader(string path)
	{
		_path = path;
	}

	public AssetGroup Load()
	{
		return Zenmetor.AssetBundles.AssetBundles.Load(_path, typeof(AssetGroup)) as AssetGroup;
	}
}
