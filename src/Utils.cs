using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Shared helpers: finding children and components by name or path, loading assets and XML
/// configs by their Assets/ path, delivering hits, ragdoll and renderer switches, texts, and
/// the player's loadout packed into a leaderboard score context.
/// A "recursive" find looks through all descendants by name when the path is not found directly.
/// </summary>
public static class Utils
{
	// Leaderboard context: five weapon ids, then the armor id, 10 bits each (an id plus one, 0 for
	// none), then the flag bit.
	private const int CONTEXT_ID_BITS = 10;
	private const ulong CONTEXT_ID_MASK = (1UL << CONTEXT_ID_BITS) - 1;
	private const int CONTEXT_WEAPON_SLOTS = 5;

	public static bool IsInMission
	{
		get { return GameplayRoot.Exists(); }
	}

	#region Finding

	public static Transform FindTransform(this Transform parent, string path, bool includeInactive = false)
	{
		// A dummy that the data names no name of is not there.
		if (string.IsNullOrEmpty(path))
			return null;
		Transform found = parent.Find(path);
		return found != null ? found : FindTransformRecursive(parent, path, includeInactive);
	}

	/// <summary>
	/// The first descendant of that name, breadth first; inactive ones only when includeInactive.
	/// </summary>
	public static Transform FindTransformRecursive(Transform root, string name, bool includeInactive = false)
	{
		Queue<Transform> queue = new Queue<Transform>();
		queue.Enqueue(root);
		while (queue.Count > 0)
		{
			Transform current = queue.Dequeue();
			for (int i = 0; i < current.childCount; i++)
			{
				Transform child = current.GetChild(i);
				if (!includeInactive && !child.gameObject.activeSelf)
					continue;
				if (child.name == name)
					return child;
				queue.Enqueue(child);
			}
		}
		return null;
	}

	public static GameObject FindObject(GameObject parent, string path, bool includeInactive = false)
	{
		Transform found = FindTransform(parent.transform, path, includeInactive);
		return found == null ? null : found.gameObject;
	}

	public static T FindComponent<T>(this Transform parent, string path, bool includeInactive = false) where T : Component
	{
		Transform found = FindTransform(parent, path, includeInactive);
		return found == null ? null : found.GetComponent<T>();
	}

	public static T FindComponent<T>(GameObject parent, string path, bool recursive = false) where T : Component
	{
		return FindComponent<T>(parent.transform, path, recursive);
	}

	public static T GetComponentInParent<T>(GameObject go) where T : Component
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T component = t.GetComponent<T>();
			if (component != null)
				return component;
		}
		return null;
	}

	public static AIHumanBehaviour_Wrapper GetTargetBehaviour(Collider collider)
	{
		return GetComponentInParent<AIHumanBehaviour_Wrapper>(collider.gameObject);
	}

	#endregion

	#region Assets

	/// <summary>
	/// The asset at an Assets/ path, or its replacement for the current locale.
	/// </summary>
	public static Object LoadAssetByPath(string path)
	{
		// Data that names no asset loads none.
		if (string.IsNullOrEmpty(path))
			return null;
		return Resources.LoadAssetAtPath(AssetMapper.Instance.Map(path), typeof(Object));
	}

	public static GameObject LoadAndInstantiateAssetByPath(string path)
	{
		Object asset = LoadAssetByPath(path);
		return asset == null ? null : (GameObject)Object.Instantiate(asset);
	}

	public static XmlDocument LoadXMLConfig(string path)
	{
		TextAsset asset = (TextAsset)Resources.LoadAssetAtPath(path, typeof(TextAsset));
		XmlDocument document = new XmlDocument();
		document.LoadXml(asset.text);
		return document;
	}

	public static bool IsNetworkReachable()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	#endregion

	#region Hits and geometry

	/// <summary>
	/// Sends OnHit up from the colliders, once to each object hit; the descriptor names the first
	/// of its colliders that was hit.
	/// </summary>
	public static void DeliverOnHitMessage(Collider[] colliders, HitDescriptor hitDescr)
	{
		HashSet<Transform> hit = new HashSet<Transform>();
		foreach (Collider collider in colliders)
		{
			if (collider == null || !hit.Add(collider.transform.root))
				continue;
			hitDescr.colliders = new Collider[] { collider };
			collider.SendMessageUpwards("OnHit", hitDescr, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// The railgun slug goes through everything on its way: the objects are hit in order of their
	/// distance from the shot's source. The damage multiplier and fire rate are already in the
	/// descriptor's damage.
	/// </summary>
	public static void RailGunDeliverOnHitMessage(float damageMultiplier, float fireRate, Collider[] colliders, HitDescriptor hitDescr)
	{
		Collider[] ordered = (Collider[])colliders.Clone();
		Array.Sort(ordered, (a, b) => Vector3.Distance(a.transform.position, hitDescr.sourcePosition).CompareTo(Vector3.Distance(b.transform.position, hitDescr.sourcePosition)));
		DeliverOnHitMessage(ordered, hitDescr);
	}

	/// <summary>
	/// The hit nearest to origin, past minDistance; trigger colliders count only when includeTriggers.
	/// </summary>
	public static bool ClosestRayCastHit(Vector3 origin, RaycastHit[] hits, bool includeTriggers, out RaycastHit closest, float minDistance = 0f)
	{
		closest = new RaycastHit();
		float best = float.MaxValue;
		bool found = false;
		foreach (RaycastHit hit in hits)
		{
			float distance = Vector3.Distance(origin, hit.point);
			if (distance < minDistance || distance >= best || (!includeTriggers && hit.collider.isTrigger))
				continue;
			best = distance;
			closest = hit;
			found = true;
		}
		return found;
	}

	/// <summary>
	/// The distance from position to the nearest obstacle trigger within range of the obstacle,
	/// or to the obstacle itself when it has none.
	/// </summary>
	public static float ClosestPointToBounds(Vector3 position, Vector3 obstaclePosition, float range, out ObstacleTrigger closestTrigger)
	{
		closestTrigger = null;
		float best = Vector3.Distance(position, obstaclePosition);
		bool foundTrigger = false;
		foreach (Collider collider in Physics.OverlapSphere(obstaclePosition, range))
		{
			ObstacleTrigger trigger = collider.GetComponent<ObstacleTrigger>();
			if (trigger == null)
				continue;
			float distance = Vector3.Distance(position, collider.bounds.ClosestPoint(position));
			if (!foundTrigger || distance < best)
			{
				best = distance;
				closestTrigger = trigger;
				foundTrigger = true;
			}
		}
		return best;
	}

	/// <summary>
	/// Whether a box of width by height, moved from start to end, meets anything on the layers:
	/// tested along its centre line and its four edges.
	/// </summary>
	public static bool CubeCast(Vector3 start, Vector3 end, float width, float height, int layerMask, bool drawGizmos)
	{
		Vector3 direction = end - start;
		Vector3 right = Vector3.Cross(Vector3.up, direction).normalized * (width * 0.5f);
		Vector3 up = Vector3.up * (height * 0.5f);
		Vector3[] offsets = { Vector3.zero, right + up, right - up, -right + up, -right - up };
		bool hit = false;
		foreach (Vector3 offset in offsets)
		{
			bool lineHit = Physics.Linecast(start + offset, end + offset, layerMask);
			if (drawGizmos)
				Debug.DrawLine(start + offset, end + offset, lineHit ? Color.red : Color.green);
			hit |= lineHit;
		}
		return hit;
	}

	public static float CurveLength(Vector3[] points)
	{
		float length = 0f;
		for (int i = 1; i < points.Length; i++)
			length += Vector3.Distance(points[i - 1], points[i]);
		return length;
	}

	public static Quaternion QuaternionNormalize(Quaternion q)
	{
		float magnitude = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
		return new Quaternion(q.x / magnitude, q.y / magnitude, q.z / magnitude, q.w / magnitude);
	}

	#endregion

	#region Models

	/// <summary>
	/// Poses target like source: local position and rotation of each child of the same name.
	/// </summary>
	public static void CopyTransformsRecurse(Transform source, Transform target)
	{
		target.localPosition = source.localPosition;
		target.localRotation = source.localRotation;
		for (int i = 0; i < target.childCount; i++)
		{
			Transform child = target.GetChild(i);
			Transform sourceChild = source.Find(child.name);
			if (sourceChild != null)
				CopyTransformsRecurse(sourceChild, child);
		}
	}

	public static void DestroyChildren(Transform parent)
	{
		for (int i = parent.childCount - 1; i >= 0; i--)
			Object.Destroy(parent.GetChild(i).gameObject);
	}

	/// <summary>
	/// Turns the ragdoll's physics on or off: its bodies stop being kinematic and its colliders
	/// work. Objects carrying one of the ignored components are left alone.
	/// </summary>
	public static void RagdollEnable(Transform root, bool enable, Type[] ignoredTypes)
	{
		foreach (Rigidbody body in root.GetComponentsInChildren<Rigidbody>())
		{
			if (HasAny(body.gameObject, ignoredTypes))
				continue;
			body.isKinematic = !enable;
			Collider collider = body.GetComponent<Collider>();
			if (collider != null)
				collider.enabled = enable;
		}
	}

	private static bool HasAny(GameObject go, Type[] types)
	{
		foreach (Type type in types)
		{
			if (go.GetComponent(type) != null)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Binds the model's skinned meshes to the skeleton's bones of the same names.
	/// </summary>
	public static void ReplaceBonesByRootBones(GameObject model, GameObject skeleton)
	{
		foreach (SkinnedMeshRenderer renderer in model.GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			Transform[] bones = renderer.bones;
			for (int i = 0; i < bones.Length; i++)
			{
				Transform bone = FindTransformRecursive(skeleton.transform, bones[i].name, true);
				if (bone != null)
					bones[i] = bone;
			}
			renderer.bones = bones;
		}
	}

	public static void SetEnableGameObjectAnimations(GameObject go, bool enable)
	{
		foreach (Animation animation in go.GetComponentsInChildren<Animation>())
			animation.enabled = enable;
	}

	public static void SetEnableGameObjectColliders(GameObject go, bool enable)
	{
		foreach (Collider collider in go.GetComponentsInChildren<Collider>())
			collider.enabled = enable;
	}

	public static void SetLayerToRenderers(GameObject go, int layer)
	{
		foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
			renderer.gameObject.layer = layer;
	}

	public static void SetVisibilityForGameObject(this GameObject go, bool visible)
	{
		foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
			renderer.enabled = visible;
	}

	#endregion

	#region Texts

	/// <summary>
	/// Sets the text of the SpriteText at the path, and with scale fits it by its TextScale.
	/// </summary>
	public static void InitSpriteText(Transform parent, string path, string text, bool scale = false)
	{
		SpriteText spriteText = FindComponent<SpriteText>(parent, path);
		spriteText.Text = text;
		TextScale textScale = spriteText.GetComponent<TextScale>();
		if (scale && textScale != null)
			textScale.Scale();
	}

	public static void InitSpriteTextColor(Transform parent, string path, Color color)
	{
		FindComponent<SpriteText>(parent, path).SetColor(color);
	}

	/// <summary>
	/// An amount with thousands separators: 1234567 gives "1,234,567".
	/// </summary>
	public static string GetMoneyString(int amount)
	{
		return amount.ToString("#,0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Drops what the game's fonts cannot show: anything but printable ASCII.
	/// </summary>
	public static string DeleteSpecificSymbols(string text)
	{
		return Regex.Replace(text, "[^\u0020-\u007E]", string.Empty);
	}

	#endregion

	#region Leaderboard context

	public static ulong CreatePlayerLeaderboardContext(bool flag = false)
	{
		PlayerData player = Singleton.PlayerData;
		List<int> weaponIds = new List<int>();
		for (int slot = 0; slot < CONTEXT_WEAPON_SLOTS; slot++)
		{
			PlayerWeaponData weapon = player.GetWeapon(slot);
			weaponIds.Add(weapon == null ? -1 : weapon.Id);
		}
		ArmorData armor = player.CurrentArmor;
		return PackContext(weaponIds, armor == null ? -1 : armor.Id, flag);
	}

	/// <summary>
	/// A made-up loadout, for scores that came without one.
	/// </summary>
	public static ulong CreateRandomLeaderboardContext()
	{
		List<int> weaponIds = new List<int>();
		for (int slot = 0; slot < 2; slot++)
			weaponIds.Add(Random.Range(0, 32));
		return PackContext(weaponIds, Random.Range(0, 32), false);
	}

	public static LeaderboardContext ParseLeaderboardContext(ulong context)
	{
		LeaderboardContext result = new LeaderboardContext();
		for (int slot = 0; slot < CONTEXT_WEAPON_SLOTS; slot++)
		{
			int id = (int)((context >> (slot * CONTEXT_ID_BITS)) & CONTEXT_ID_MASK) - 1;
			PlayerWeaponData weapon = id < 0 ? null : Singleton.WeaponManager.GetWeaponById(id);
			if (weapon != null)
				result.PlayerWeapons.Add(weapon);
		}
		int armorId = (int)((context >> (CONTEXT_WEAPON_SLOTS * CONTEXT_ID_BITS)) & CONTEXT_ID_MASK) - 1;
		result.PlayerArmor = armorId < 0 ? null : Singleton.ArmorManager.GetPlayerArmorById(armorId);
		return result;
	}

	private static ulong PackContext(List<int> weaponIds, int armorId, bool flag)
	{
		ulong context = 0;
		for (int slot = 0; slot < weaponIds.Count; slot++)
			context |= ((ulong)(weaponIds[slot] + 1) & CONTEXT_ID_MASK) << (slot * CONTEXT_ID_BITS);
		context |= ((ulong)(armorId + 1) & CONTEXT_ID_MASK) << (CONTEXT_WEAPON_SLOTS * CONTEXT_ID_BITS);
		if (flag)
			context |= 1UL << ((CONTEXT_WEAPON_SLOTS + 1) * CONTEXT_ID_BITS);
		return context;
	}

	#endregion
}
