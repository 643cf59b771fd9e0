using System.Xml;
using UnityEngine;

/// <summary>
/// A mine on the run path. When the player comes within its radius it blows up once, dealing its
/// damage as an explosion. Radius and damage come from the landmine_descr.xml entry that the
/// level's description names.
/// </summary>
public class LandmineBehaviour : MonoBehaviour
{
	public const string LANDMINE_DESCR_PATH = "Assets/Configs/XML/landmine_descr.xml";

	public float Radius = 1.5f;
	public float Damage = 50f;

	bool _exploded;

	void Start()
	{
		LevelBuilderUtility.LevelDescription level = LevelRoot.LoadedLevelDescription;
		if (level == null || string.IsNullOrEmpty(level.landmineID))
			return;
		XmlDocument doc = Utils.LoadXMLConfig(LANDMINE_DESCR_PATH);
		foreach (XmlNode node in doc.SelectNodes("landmines/landmine"))
		{
			if (XmlHelper.GetStringAttribute(node, "id") != level.landmineID)
				continue;
			Radius = XmlHelper.GetFloatAttribute(node, "radius", Radius);
			Damage = XmlHelper.GetFloatAttribute(node, "damage", Damage);
		}
	}

	void Update()
	{
		if (_exploded || PlayerRoot.Instance == null)
			return;
		if ((PlayerRoot.Position - transform.position).sqrMagnitude > Radius * Radius)
			return;
		_exploded = true;
		HitDescriptor hit = new HitDescriptor();
		hit.damage = Damage;
		hit.explosion = true;
		hit.projectileOwner = WeaponOwner.LandMine;
		hit.sourcePosition = transform.position;
		EffectsRoot.SpawnGroundExplosion(transform.position);
		PlayerRoot.Instance.gameObject.SendMessage("OnHit", hit, SendMessageOptions.DontRequireReceiver);
		GameStatistic.AddValue("mine_explosion", 1);
		Destroy(gameObject);
	}
}
