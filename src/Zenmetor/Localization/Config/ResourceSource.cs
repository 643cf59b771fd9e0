/*
 * Resource origins, where AssetBundle (2) and AssetBundles (4) are separate values.
 */
namespace Zenmetor.Localization.Config
{
	public enum ResourceSource
	{
		None = 0,
		Resources = 1,
		AssetBundle = 2,
		StreamingAssets = 3,
		AssetBundles = 4
	}
}
