using UnityEngine;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// Assets looked up by their Assets/ path.
	/// </summary>
	public static class AssetBundles
	{
		public static Object Load(string path, System.Type type)
		{
			return Resources.LoadAssetAtPath(path, type);
		}

		public static bool Contains(string path)
		{
			return Resources.LoadAssetAtPath(path, typeof(Object)) != null;
		}
	}
}
