/*
 * Reads the enemy XML once, at construction, into lists of enemy, tier and squad entries, each
 * built by its nested struct's FromXmlNode, and answers lookups against them.
 * ResolveHumanTypeForTier joins a tier's type-to-id map with the enemy list.
 * GetRandomSquadDataForName picks a squad, and GetSpawnerDictionary then spreads that squad's
 * spawn entries over spawners by the firepoints they reach. Only ParseConfig fills the lists.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System;

public class AIConfiguration 
{
	public struct EnemyData
	{ 
		public string Id;
		public string Prefab;
		public float Max_Axis_Ideas;
		public float Max_Hard_Ideas;
		public float Max_Soft_Ideas;
		
		/// <summary>
		/// Every enemy node needs an id attribute, since reading Value of a missing attribute
		/// throws. Absent idea amounts default to 0, and the prefab path comes from the id, so id
		/// Tank gives Assets/Resources/Prefabs/Enemies/Tank.prefab.
		/// </summary>
		public static EnemyData FromXmlNode (XmlNode node)
	    {
	        EnemyData result = new EnemyData();
	        result.Id                    = node.Attributes["id"].Value;
			result.Max_Axis_Ideas 		 = XmlHelper.GetFloatAttribute(node, "max_axis_ideas", 0);
			result.Max_Hard_Ideas 		 = XmlHelper.GetFloatAttribute(node, "max_hard_ideas", 0);
			result.Max_Soft_Ideas 		 = XmlHelper.GetFloatAttribute(node, "max_soft_ideas", 0);
			
	        result.Prefab                = "Assets/Resources/Prefabs/Enemies/" + result.Id + ".prefab";
	        return result;
	    }
	}
	
	public struct TierData
	{
		public string Name;
		public Dictionary<AIHumanEnemyType,string > TypeToID;
		
		public static TierData FromXmlNode(XmlNode node)
		{
			TierData result;
			result.Name = node.Attributes["name"].Value;
			result.TypeToID = new Dictionary<AIHumanEnemyType,string >();
			
			foreach(XmlNode enemyTypeNode in node.SelectNodes("enemyType"))
			{
				AIHumanEnemyType type = AIHumanEnemyType.BY_SQUAD_SETTING;
				// Matching after ToUpper makes sniper and SNIPER equal, and a type string not
				// listed below keeps BY_SQUAD_SETTING.
				switch(enemyTypeNode.Attributes["type"].Value.ToUpper())
				{
					case("RIFLEMAN"):
					{
						type = AIHumanEnemyType.RIFLEMAN;
						break;
					}
					case("MACHINE_GUNNER"):
					{
						type = AIHumanEnemyType.MACHINE_GUNNER;
						break;
					}
					case("SNIPER"):
					{
						type = AIHumanEnemyType.SNIPER;
						break;
					}
					case("OFFICER"):
					{
						type = AIHumanEnemyType.OFFICER;
						break;
					}
					case("BOSS"):
					{
						type = AIHumanEnemyType.BOSS;
						break;
					}
				}
				// Add throws on a repeated key, so each type may appear only once per tier, and
				// two unlisted types in one tier collide on the same key.
				result.TypeToID.Add(type,enemyTypeNode.Attributes["enemyId"].Value);
			}
			return result;
		}
	}
	
	public struct SquadData
	{
		/// <summary>
		/// A class, so copies of a SquadData share these objects through the array, and editing a
		/// setting on a returned squad edits the stored configuration.
		/// </summary>
		public  class EnemySetting {
			public string EnemyID = string.Empty;
			public float MaxAxisIdeas;
			public float MaxHardIdeas;
			public float MaxSoftIdeas;
			public float HealthMultiply = 1;
			public float DamageMultiply = 1;
			public bool CannotBeRespawned;
			public float ExplosionDamageMultiply = 1;
			public float OtherWeaponDamageMultiply = 1;
			public float VulnerabilityWeaponDamageMultiply = 1;
			
			public int WeaponID = -1;
			public bool FlameVulnerability = true;
			public bool StunVulnerability = true;
			public bool FreezeVulnerability = true;
			public bool PoisonVulnerability = true;
			public bool PsychoVulnerability = true;
			public bool AntiGravityVulnerability = true;
			public bool RailVulnerability = true;
			public bool AntitankVulnerability = true;
			public bool StandardVulnerability = true;
		}
		
		public string Name;
		public EnemySetting[] EnemySettings;
		
		public static SquadData FromXmlNode(XmlNode node)
		{
			SquadData result;
			result.Name = node.Attributes["name"].Value;
			
			XmlNodeList enemyNodes = node.SelectNodes("spawn");
			
			result.EnemySettings = new EnemySetting[enemyNodes.Count];
			int i = 0;
			
		    foreach (XmlNode enemyNode in enemyNodes)
		    {
				result.EnemySettings[i] = new EnemySetting();
				result.EnemySettings[i].EnemyID              = XmlHelper.GetStringAttribute(enemyNode, "enemyId");
				result.EnemySettings[i].CannotBeRespawned    = XmlHelper.GetBoolAttribute(enemyNode, "cannotBeRespawned");
				result.EnemySettings[i].WeaponID             = XmlHelper.GetIntAttribute(enemyNode, "weaponID",-1);
				result.EnemySettings[i].FlameVulnerability   = XmlHelper.GetBoolAttribute(enemyNode, "fireVulnerability");
				result.EnemySettings[i].FreezeVulnerability  = XmlHelper.GetBoolAttribute(enemyNode, "freezeVulnerability");
				result.EnemySettings[i].StunVulnerability    = XmlHelper.GetBoolAttribute(enemyNode, "stunVulnerability");
				result.EnemySettings[i].PsychoVulnerability  = XmlHelper.GetBoolAttribute(enemyNode, "psychoVulnerability");
				result.EnemySettings[i].PoisonVulnerability  = XmlHelper.GetBoolAttribute(enemyNode, "poisonVulnerability");
				result.EnemySettings[i].AntiGravityVulnerability  = XmlHelper.GetBoolAttribute(enemyNode, "antigravityVulnerability");
				result.EnemySettings[i].AntitankVulnerability = XmlHelper.GetBoolAttribute(enemyNode,"antitankVulnerability");
				result.EnemySettings[i].RailVulnerability 	 =XmlHelper.GetBoolAttribute(enemyNode,"railGunVulnerability");
                result.EnemySettings[i].ExplosionDamageMultiply = XmlHelper.GetFloatAttribute(enemyNode, "explosionDamageK",1.0f);
                result.EnemySettings[i].OtherWeaponDamageMultiply = XmlHelper.GetFloatAttribute(enemyNode, "otherWeaponDamageK",1.0f);
                result.EnemySettings[i].VulnerabilityWeaponDamageMultiply = XmlHelper.GetFloatAttribute(enemyNode, "vulnerWeaponDamageK",1.0f);
				
				// When none of the eight flags read from XML is true, the spawn becomes vulnerable
				// to all nine kinds, because StandardVulnerability is never read from XML. So fire
				// true with the rest false keeps Flame alone, while all eight false turns every
				// flag on.
				if(!result.EnemySettings[i].FlameVulnerability && 
					!result.EnemySettings[i].FreezeVulnerability &&
					!result.EnemySettings[i].StunVulnerability &&
					!result.EnemySettings[i].PsychoVulnerability &&
					!result.EnemySettings[i].PoisonVulnerability &&
					!result.EnemySettings[i].AntiGravityVulnerability &&
					!result.EnemySettings[i].AntitankVulnerability &&
					!result.EnemySettings[i].RailVulnerability)
				{
					result.EnemySettings[i].FlameVulnerability = true;
					result.EnemySettings[i].FreezeVulnerability = true;
					result.EnemySettings[i].StunVulnerability = true;
					result.EnemySettings[i].PsychoVulnerability = true;
					result.EnemySettings[i].PoisonVulnerability = true;
					result.EnemySettings[i].AntiGravityVulnerability = true;
					result.EnemySettings[i].AntitankVulnerability = true;
					result.EnemySettings[i].RailVulnerability = true;
					result.EnemySettings[i].StandardVulnerability = true;
				}
					 
				i++;
			}
			return result;
		}
	}
	
	List<EnemyData> _enemyData;
	List<TierData> _tierData;
	List<SquadData> _squadData;
	
	public AIConfiguration()
	{
		ParseConfig();
	}

    /// <summary>
    /// A section missing from the file gives an empty list rather than an error, and tier or squad
    /// enemy ids are not checked against the enemy list.
    /// </summary>
    void ParseConfig ()
	{
		XmlDocument document = Utils.LoadXMLConfig("Assets/Configs/XML/Enemies.xml");
		
		XmlNodeList enemyNodes = document.SelectNodes("enemies_configuration/enemies/enemy");		
		_enemyData = new List<EnemyData>(enemyNodes.Count);
		
	    foreach (XmlNode enemyNode in enemyNodes)
	    {
	        _enemyData.Add(EnemyData.FromXmlNode(enemyNode));
		}
		
		XmlNodeList tierNodes = document.SelectNodes("enemies_configuration/tiers/tier");
		_tierData = new List<TierData>(tierNodes.Count);
		
		foreach(XmlNode tierNode in tierNodes)
		{
			_tierData.Add(TierData.FromXmlNode(tierNode));
		}
		
		XmlNodeList squadNodes = document.SelectNodes("enemies_configuration/squads/squad");
		_squadData = new List<SquadData>(squadNodes.Count);
		
		foreach(XmlNode squadNode in squadNodes)
		{
			_squadData.Add(SquadData.FromXmlNode(squadNode));
		}
	}
	
	public bool ResolveHumanTypeForTier(AIHumanEnemyType type,string tier, out EnemyData result)
	{
		result = new EnemyData();
		
		// An unknown tier makes Find return a default TierData with a null map, which skips the
		// type check and leaves enemyId as string.Empty. A known tier that lacks the type returns
		// false at once.
		TierData tierData = _tierData.Find(td => td.Name.ToLower() == tier.ToLower());
		string enemyId = string.Empty;
		if(tierData.TypeToID != null && !tierData.TypeToID.TryGetValue(type,out enemyId))
		{
			return false;
		}
		
		result = _enemyData.Find(ed => ed.Id == enemyId);
		// On a miss, Find yields a default EnemyData with a null Id, so this id comparison
		// separates hits from misses.
		if(result.Id == enemyId)
			return true;
		return false;
	}
	
	/// <summary>
	/// A tier named exactly default, compared case-sensitively here, lowers the count by one, and
	/// only once even if the name repeats, so tiers default, easy and hard give 2.
	/// </summary>
	public  int AllTierCount()
	{
		int count = _tierData.Count;
		
		List<TierData> defaultTiers = _tierData.FindAll(tier => tier.Name == "default");
		if(defaultTiers.Count >0 && count > 0)
			count--;
		
		return count;
	}
	
	public float GetCountCurrencyIdeasForEnemy(string enemy_id,string currency)
	{
		float result = 0;
		EnemyData data = _enemyData.Find(dat => dat.Id == enemy_id);
		// A miss leaves Id null, which also passes this test and reads zero fields. So an unknown
		// enemy, or a currency other than exactly axis, hard or soft, returns 0.
		if(data.Id != string.Empty)
		{
			switch(currency)
			{
				case("axis"): result = data.Max_Axis_Ideas; break;
				case("hard"): result = data.Max_Hard_Ideas; break;
				case("soft"): result = data.Max_Soft_Ideas; break;	
			}
		}
		return result;
	}
	
	/// <summary>
	/// Names are matched exactly and case-sensitively, and among duplicates one is picked
	/// uniformly, because integer Random.Range excludes its upper bound. With no match, the squad
	/// named default in any casing is used, and if there is none the result is an empty SquadData
	/// with null EnemySettings.
	/// </summary>
	public SquadData GetRandomSquadDataForName(string name)
	{
		if(_squadData != null)
		{
			List<SquadData> squadsByName = _squadData.FindAll(sq => sq.Name == name);
			if(squadsByName.Count > 0)
			{
				int idx = UnityEngine.Random.Range(0,squadsByName.Count);
				return squadsByName[idx];	
			}
			else
			{
				return _squadData.Find(sq =>sq.Name.ToLower() == "default");
			}
		}
		return new SquadData();
	}
	
	/// <summary>
	/// Maps each spawner index to the EnemySettings indexes that spawner should spawn. While fewer
	/// enemies have been placed than there are distinct reachable firepoints, enemies are offered
	/// to spawners round-robin, and a spawner takes one only if it reaches a still unclaimed
	/// firepoint, which it then claims. Later enemies are dealt round-robin with no check.
	/// </summary>
	public Dictionary<int,List<int>> GetSpawnerDictionary(List<AIHumanSpawner> allSquadSpawners, SquadData squadData)
	{
		Dictionary<int,List<int>> result = new Dictionary<int,List<int>>();
		List<AIHumanFirePoint_Base> firepoints = new List<AIHumanFirePoint_Base>();
		foreach(AIHumanSpawner spawner in allSquadSpawners)
		{
			if(spawner.ReachableFirepoints != null)
			{
				foreach(AIHumanFirepointPath firepoint in spawner.ReachableFirepoints)
				{
					if(firepoints.Find(p=>p == firepoint.Firepoint) == null)
					{
						firepoints.Add(firepoint.Firepoint);
					}
				}
			}
		}
		
		// Example: spawner 0 reaches f1 and f2, spawner 1 reaches f2, and there are three enemies.
		// Enemy 0 goes to spawner 0, claiming f1; enemy 1 goes to spawner 1, claiming f2; enemy 2
		// goes to spawner 0 with no check, giving {0: [0, 2], 1: [1]}.
		int currentSpawnerID = 0;
		int maxSpawnerID = firepoints.Count;
		for(int i = 0; i<squadData.EnemySettings.Length; i++)
		{
			bool goodFirepoint = false;
			if(i<maxSpawnerID)
			{
				foreach(AIHumanFirePoint_Base firepoint in firepoints)
				{
					if(allSquadSpawners[currentSpawnerID].ReachableFirepoints != null && allSquadSpawners[currentSpawnerID].ReachableFirepoints.Find(fp => fp.Firepoint == firepoint) != null)
					{
						goodFirepoint = true;
						// The break right after Remove is required, because resuming the
						// enumeration of a modified list throws.
						firepoints.Remove(firepoint);
						break;
					}
				}
			}
			else
			{
				goodFirepoint = true;
			}
			

			if(goodFirepoint)
			{
				List<int> enemyIndexes;
				result.TryGetValue(currentSpawnerID,out enemyIndexes);
				result.Remove(currentSpawnerID);
				if(enemyIndexes == null)
					enemyIndexes = new List<int>();
				enemyIndexes.Add(i);
				result.Add(currentSpawnerID,enemyIndexes);
			}
			else
			{
				// Retries this enemy at the next spawner. Every unclaimed firepoint came from some
				// spawner's list, so a full lap always finds a taker and the loop ends.
				i--;
			}
			currentSpawnerID++;
			if(currentSpawnerID >= allSquadSpawners.Count)
			{
				currentSpawnerID = 0;
			}
		}
		return result;
	}
}
