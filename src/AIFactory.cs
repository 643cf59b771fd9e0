/*
 * Creates enemies from prefabs named by a request's EnemyID and keeps some of them for reuse:
 * _pool holds the tracked instances and _freeList the tracked ones not in play. Spawn takes a
 * matching free instance or creates one, then reapplies the request's multipliers and flags, while
 * Destroy frees tracked instances and destroys the rest. The static methods go through the
 * instance set in Awake, so a factory must be awake before any call.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Implements factory approach and in-built pool of enemies.
/// Do not create enemies by calling AI object instances, call instead AIFactory.Spawn function
/// and AIFactory.Destroy to kill
/// </summary>
public class AIFactory : MonoBehaviour
{
	private List<AIBehaviour> _pool;
	private List<AIBehaviour> _freeList;
	
	private static AIFactory _instance;
	
	private static int _spawnedNotFromPool;
	
	/// <summary>
	/// logic storage, in case only singular AIFactory will instantiate on scene
	/// </summary>
	private void Awake()
	{
		_instance = this;
	}
	
	private void OnDestroy()
	{
		_instance = null;
	}
	
	/// <summary>
	/// Preheats pool to have at least count of enemies described by request in pool
	/// </summary>
	/// <param name="request">
	/// A <see cref="AISpawnRequest"/>
	/// </param>
	/// <param name="count">
	/// A <see cref="System.Int32"/>
	/// </param>
	public static void PrefetchRequest(AISpawnRequest request, int count)
	{
		_instance.PrefetchRequestImpl(request,count);
	}
	
	public void PrefetchRequestImpl(AISpawnRequest request, int count)
	{
		if(_pool == null)
		{
			_pool = new List<AIBehaviour>();
		}
		
		if(_freeList == null)
		{
			_freeList = new List<AIBehaviour>();
		}
		
		// Instances are counted by substring, so those of longer ids containing this one count
		// too. Only the shortfall is created, and each new instance goes onto both lists as free.
		List<AIBehaviour> instantiatedRequest = _pool.FindAll(beh=>beh.name.Contains(request.EnemyID));
		int instancesToCreate = count-instantiatedRequest.Count;
		if(instancesToCreate > 0)
		{
			for(int i = 0; i<instancesToCreate; i++)
			{
				AIBehaviour beh = CreateInstance(request);
				_pool.Add(beh);
				_freeList.Add(beh);
			}
		}
	}
	
	public static string DebugString()
	{
		string result = "AIFactory: ";
		return result;
	}

    /// <summary>
    /// Spawns instance of enemy corresponding to request
    /// </summary>
    /// <param name="_request">A <see cref="AISpawnRequest"/></param>
    /// <returns>A <see cref="AIBehaviour"/></returns>
    public static AIBehaviour Spawn(AISpawnRequest request)
    {
        AIBehaviour enemy;
        if (_instance._freeList != null)
        {
            // Requiring (Clone) right after the id rejects longer ids that merely contain it: for
            // id Soldier, Soldier(Clone)12 matches while SoldierElite(Clone)34 does not.
            AIBehaviour pooled = _instance._freeList.Find(beh => beh.name.Contains(request.EnemyID) && beh.name.IndexOf("(Clone)") == request.EnemyID.Length);

            if (pooled)
            {
                _instance._freeList.Remove(pooled);
                enemy = pooled;
            }
            else
            {
                enemy = _instance.CreateInstance(request);
                AIHumanBehaviour_Wrapper wrapper = enemy as AIHumanBehaviour_Wrapper;
                // Only new wrappers join _pool, and not _freeList, so a later Destroy frees them
                // for reuse, while other new instances are destroyed then.
                if (wrapper != null)
                {
                    _spawnedNotFromPool++;
                    _instance._pool.Add(enemy);
                }
            }
        }
        else
        {
            // Before any prefetch the lists are null, so nothing is tracked and Destroy will
            // destroy this instance.
            enemy = _instance.CreateInstance(request);
        }

        // Each field is reassigned on every spawn, so a reused instance keeps nothing from its
        // last request, and values of 0 or below fall back to 1.
        enemy.HealthMultiply = request.HealthMultiply > 0.0f ? request.HealthMultiply : 1.0f;
		enemy.DamageMultiply = request.DamageMultiply > 0.0f ? request.DamageMultiply : 1.0f;
        enemy.ExplosionDamageMultiply = request.ExplosionDamageMultiply > 0.0f ? request.ExplosionDamageMultiply : 1.0f;
        enemy.OtherWeaponDamageMultiply = request.OtherWeaponDamageMultiply > 0.0f ? request.OtherWeaponDamageMultiply : 1.0f;
        enemy.VulnerabilityWeaponDamageMultiply = request.VulnerabilityWeaponDamageMultiply > 0.0f ? request.VulnerabilityWeaponDamageMultiply : 1.0f;
		
		enemy.FreezeVulnerability = request.FreezeVulnerability;
		enemy.FlameVulnerability = request.FlameVulnerability;
		enemy.AntiGravityVulnerability = request.AnigravityVulnerability;
		enemy.PoisonVulnerability = request.PoisonVulnerability;
		enemy.PsychoVulnerability = request.PsychoVulnerability;
		enemy.StunVulnerability = request.StunVulnerability;
		enemy.AntitankVulnerability = request.AntitankVulnerability;
		enemy.RailVulnerability = request.RailVulnerability;
		enemy.StandardVulnerability = request.StandardVulnerability;
		
		// All nine flags true, or any ally, gives a non-boss vulnerable to everything. Any other
		// mix gives a boss that keeps its listed flags except StandardVulnerability, so only
		// Freeze true leaves a boss with Freeze alone.
		if((request.FreezeVulnerability && request.FlameVulnerability && request.AnigravityVulnerability && 
			request.PoisonVulnerability && request.PsychoVulnerability && request.StunVulnerability &&
			request.AntitankVulnerability && request.RailVulnerability && request.StandardVulnerability) || 
			 enemy.Ally)
		{
			enemy.IsBoss = false;
			
			enemy.FreezeVulnerability = true;
			enemy.FlameVulnerability = true;
			enemy.AntiGravityVulnerability = true;
			enemy.PoisonVulnerability = true;
			enemy.PsychoVulnerability = true;
			enemy.StunVulnerability = true;
			enemy.AntitankVulnerability = true;
			enemy.RailVulnerability = true;
			enemy.StandardVulnerability = true;
		}
		else
		{
			enemy.IsBoss = true;
			
			enemy.StandardVulnerability = false;
		}
		
		AIHumanBehaviour_Wrapper wrapperBeh = enemy as AIHumanBehaviour_Wrapper;
		// Weapon ids of 0 or below leave the weapon group unchanged.
		if(wrapperBeh!=null && request.WeaponID >0)
		{
			wrapperBeh.SetWeaponGroup(request.WeaponID);
		}
		
		GameMessenger.Send(GameMessenger.Messages.AISpawned,enemy);

        return enemy;
    }
	
	private AIBehaviour CreateInstance(AISpawnRequest request)
	{
		GameObject instance = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/Enemies/" + request.EnemyID + ".prefab");
		
		AIBehaviour enemy = instance.GetComponent<AIBehaviour>();
		if(enemy == null)
		{
			return null;
		}
		
		// Init runs only here, at creation, and not when an instance is reused. The hash suffix is
		// the tail that Spawn's name check expects after (Clone).
		enemy.Init(request.Initializer);
		
		enemy.name = enemy.name + enemy.GetHashCode();
		
		return enemy;
	}
	
	public static void Destroy(AIBehaviour beh)
	{
		_instance.DestroyImpl(beh);
	}
	
	public void DestroyImpl(AIBehaviour beh)
	{
		if(_pool != null && _pool.Contains(beh))
		{
			// Keeps a double Destroy from listing one instance twice as free; the object itself is
			// not deactivated here.
			if(!_freeList.Contains(beh))
			{
				_freeList.Add(beh);
			}
		}
		else
		{
			// Resolves to UnityEngine.Object.Destroy, because a GameObject argument does not fit
			// the static Destroy(AIBehaviour).
			Destroy(beh.gameObject);
		}
	}

}
