using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes bullet tracers from the trail prefabs, found by name; each prefab is loaded once.
/// </summary>
public class BulletTrailFactory
{
	public struct BulletTrailRequest
	{
		public string Name;
		public Vector3 StartPoint;
		public Vector3 MiddlePoint;
		public Vector3 EndPoint;
	}

	private const string TRAILS_PATH = "Assets/Resources/3D/SFX/Trails/";

	private static Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

	/// <summary>
	/// Returns null when the request names no trail or its prefab is missing.
	/// </summary>
	public static BulletTrail Create(BulletTrailRequest request)
	{
		if (string.IsNullOrEmpty(request.Name))
			return null;

		GameObject prefab;
		if (!_prefabs.TryGetValue(request.Name, out prefab))
		{
			prefab = Utils.LoadAssetByPath(TRAILS_PATH + request.Name + ".prefab") as GameObject;
			_prefabs[request.Name] = prefab;
		}
		if (prefab == null)
			return null;

		GameObject trailObject = Object.Instantiate(prefab) as GameObject;
		BulletTrail trail = trailObject.GetComponent<BulletTrail>();
		trail.Init(request);
		return trail;
	}

	public static void Destroy(BulletTrail trail)
	{
		Object.Destroy(trail.gameObject);
	}
}
