/*
 * Plays the scene's explosion, bullet-hit and annihilate particle effects and the antigravity
 * sphere sound, reached through static methods that route to the single instance stored in
 * _instance. Awake prespawns the annihilate pools and sends Init_EffectRootReady. Start builds one
 * reusable instance per explosion kind and, when additional particle effects are enabled, the far
 * anti-aircraft effects, the ambient ground and water explosions and the per-material hit effects.
 * Pooled objects are moved and replayed in place, while SpawnWaterExplosion, SpawnGroundExplosion
 * and air strikes instantiate fresh copies. Once gameplay has started, Update fires random ground
 * or water explosions inside the camera's field of view and timed flashlight post effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Корень всех эффектов: взрывы, эффекты попаданий, анигилейт эффекты.
/// </summary>
public class EffectsRoot : MonoBehaviour
{
    /// <summary>
    /// The one active instance, set in Awake and cleared in OnDisable. Every static entry point
    /// reaches the instance members through it.
    /// </summary>
    static EffectsRoot _instance = null;
    
    public float MultiKillSlomoMinVelocity = 0.1f;

    public float MultiKillSlomoAcceleration = 0.4f;

	public float MultiKillSlomoMaxVelocity = 2.0f;

	/// <summary>
	/// Selects the branch in PlayExplosion. WaterGrenadeExplosion and WaterRocketExplosion have no
	/// case there and play nothing; water variants are chosen through the inWater flag instead.
	/// </summary>
	public enum ExplosionType
	{
		GrenadeExplosion,
		RocketExplosion,
		WaterGrenadeExplosion,
		WaterRocketExplosion,
		ParaBombExplosion,
		AirStrike,
		MineExplosion
	}
	
	/// <summary>
	/// Runtime copy of ExplosionsEffect, created in Start only when additional particle effects are
	/// enabled.
	/// </summary>
	private FarZenitkiExplosionsEffect _zenitkiEffectInstance;
	
	/// <summary>
	/// Copy of the tracers taken from the scene's LightmapPreset, if it has any.
	/// </summary>
	private ParticleSystem _zenitkiTracersInstance;

	public FarZenitkiExplosionsEffect ExplosionsEffect;
	
	public GameObject RandomGroundExplosionTemplate;
	public GameObject RandomWaterExplosionTemplate;
	
	public GameObject GrenadeExplosionTemplate;
	public GameObject RocketExplosionTemplate;
	public GameObject ParaBombExplosionTemplate;	
	public GameObject AirStrikeExplosion;	
	
	/// <summary>
	/// One reusable instance per explosion kind. Each play moves and restarts the same object, so a
	/// new explosion of a kind relocates the previous one.
	/// </summary>
	private GameObject _groundExplosionParticleGameObject;
	private GameObject _waterExplosionParticleGameObject;
	private GameObject _grenadeExplosionParticleGameObject;
	private GameObject _rocketExplosionParticleGameObject;
	private GameObject _paraBombExplosionParticleGameObject;
	
		
	/// <summary>
	/// Bounds in seconds for the random pause between ambient ground explosions in Update.
	/// </summary>
	public float MinGroundExplosionDelay;
	public float MaxGroundExplosionDelay;
	
	/// <summary>
	/// Bounds for how far from the camera ray origin an ambient explosion is placed.
	/// </summary>
	public float MaxGroundExplosionDistance;
	public float MinGroundExplosionDistance;
	
	public float GroundExplosionLifeTime;

	public float MultiKillSlomoVelocity;

	/// <summary>
	/// Текущее время до взрыва рандомного, наземного эффекта
	/// </summary>
	private float _groundExplosionDelay;

	private float _multiKillSlomoVelocity;

	public float MinFlashlightExplosionDelay;
	public float MaxFlashlightExplosionDelay;

	/// <summary>
	/// Текущее время до следующей вспышки
	/// </summary>
	private float _flashlightExplosionDelay;

	/// <summary>
	/// Текущий игровой объект, представляющий поерхность земли
	/// </summary>
	GameObject _ground;
	
	/// <summary>
	/// Holds the one instance created for a hit material. SpawnHitEffectInternal moves and
	/// reactivates it on every hit.
	/// </summary>
	class HitEffectCache
	{
		public GameObject gameObject;
	}
	
	/// <summary>
	/// Keyed by material name, such as "Blood" or "RailGunHit". It is created in Start only with
	/// additional particle effects and stays null otherwise.
	/// </summary>
	Dictionary<string, HitEffectCache> _hitEffects;

	//--------------------------------------------------------------------------

	private int _antigravitySpheresCount;
	/// <summary>
	/// Shared source for every active antigravity sphere, created on first use.
	/// _antigravitySpheresCount holds the number of starts minus the number of stops.
	/// </summary>
	private AudioSourceWrapper _antigravitySphereSoundSource;
	
	/// <summary>
	/// Inspector entry: a prefab and how many copies of it to prespawn.
	/// </summary>
	[Serializable]
	public class AnigaleteEffectsPrespawn
	{
		public int spawnEffects;
		public GameObject anigaleteEffect;
	}
	[SerializeField]
	public AnigaleteEffectsPrespawn[] _anihilateEffectsPrespawn = null;
	/// <summary>
	/// Pools parallel to _anihilateEffectsPrespawn: row i holds the copies of entry i's prefab and
	/// stays null when that prefab is null.
	/// </summary>
	private GameObject[][] _anihilateEffects = null;
	
	//--------------------------------------------------------------------------

	private void Awake ()
	{
		_instance = this;

		_anihilateEffects = new GameObject[_anihilateEffectsPrespawn.Length][];
		for (int i = 0; i < _anihilateEffectsPrespawn.Length; i++)
		{
			GameObject effect = _anihilateEffectsPrespawn [i].anigaleteEffect;
			if (effect == null)
				continue;
			// Copies are made up front, so spawning later never instantiates; with spawnEffects 3
			// the row holds three copies.
			_anihilateEffects[i] = new GameObject[_anihilateEffectsPrespawn[i].spawnEffects];
			for (int j = 0; j < _anihilateEffects[i].Length; j++)
			{
				_anihilateEffects[i][j] = Instantiate(effect) as GameObject;
				ParticleSystem part = _anihilateEffects[i][j].GetComponent<ParticleSystem>();
				if (part == null)
					continue;
				// The copy waits for an explicit Play from SpawnAnihilateEffect. Copies without a
				// ParticleSystem are skipped here and are also never picked there.
				part.playOnAwake = false;
				part.Stop();
				DestroyerParticleSystem d = _anihilateEffects [i][j].GetComponent<DestroyerParticleSystem>();
				d.enabled = false;
			}
		}
		
		// Sent after the pools are filled, so they are ready before the message goes out.
		GameMessenger.Send(GameMessenger.Messages.Init_EffectRootReady);
	}

	private void Start()
	{
		if (SylerenQualityRenderSettings.UseAdditionalParticleEffects)
		{
			// The anti-aircraft effect, the ambient explosion instances, the delays and the hit
			// cache all depend on this quality flag. Without it, Update's ambient effects and all
			// hit effects stay off.
			_zenitkiEffectInstance = Instantiate(ExplosionsEffect) as FarZenitkiExplosionsEffect;
			//Убираем возможные смещения, если есть
			_zenitkiEffectInstance.transform.position = Vector3.zero;
			_zenitkiEffectInstance.transform.localPosition = Vector3.zero;
			_zenitkiEffectInstance.transform.localRotation = Quaternion.identity;
			
			// Tracers come from the scene's LightmapPreset, so a scene without one, or with no
			// tracers assigned, gets none.
			LightmapPreset preset = FindObjectOfType(typeof(LightmapPreset)) as LightmapPreset;
			if (preset && preset.farZenitkiTracers)
			{
                _zenitkiTracersInstance = Instantiate(preset.farZenitkiTracers) as ParticleSystem;
				//Убираем возможные смещения, если есть
				_zenitkiTracersInstance.transform.position = Vector3.zero;
				_zenitkiTracersInstance.transform.localPosition = Vector3.zero;
				_zenitkiTracersInstance.transform.localRotation = Quaternion.identity;
			}
		
			// Starting at the maximum gives the longest wait before the first ambient explosion
			// and the first flash.
			_groundExplosionDelay = MaxGroundExplosionDelay;
			_flashlightExplosionDelay = MaxFlashlightExplosionDelay;
			
			if (RandomGroundExplosionTemplate != null)
			{
				_groundExplosionParticleGameObject = Instantiate(RandomGroundExplosionTemplate) as GameObject;
				_groundExplosionParticleGameObject.GetComponent<ParticleSystem>().Stop();
				// Each pooled explosion is stopped and kept from playing on awake, so it waits for
				// an explicit Play; it is also moved to the medium_decoration layer.
				_groundExplosionParticleGameObject.layer = LayerMask.NameToLayer("medium_decoration");
				_groundExplosionParticleGameObject.GetComponent<ParticleSystem>().playOnAwake = false;
			}

			if (RandomWaterExplosionTemplate != null)
			{
				_waterExplosionParticleGameObject = Instantiate(RandomWaterExplosionTemplate) as GameObject;
				_waterExplosionParticleGameObject.GetComponent<ParticleSystem>().Stop();
				_waterExplosionParticleGameObject.layer = LayerMask.NameToLayer("medium_decoration");
				_waterExplosionParticleGameObject.GetComponent<ParticleSystem>().playOnAwake = false;
			}
		}
		
		// The grenade, rocket and para-bomb instances are built regardless of the quality flag,
		// and the grenade instance also serves mines. Their particle system is looked up on the
		// object or its children.
		if (GrenadeExplosionTemplate)
		{
			_grenadeExplosionParticleGameObject = Instantiate(GrenadeExplosionTemplate) as GameObject;
			_grenadeExplosionParticleGameObject.GetComponentInChildren<ParticleSystem>().Stop();
			_grenadeExplosionParticleGameObject.layer = LayerMask.NameToLayer("medium_decoration");
			_grenadeExplosionParticleGameObject.GetComponentInChildren<ParticleSystem>().playOnAwake = false;
		}
		
		if (RocketExplosionTemplate != null)
		{
			_rocketExplosionParticleGameObject = Instantiate(RocketExplosionTemplate) as GameObject;
			_rocketExplosionParticleGameObject.GetComponentInChildren<ParticleSystem>().Stop();
			_rocketExplosionParticleGameObject.layer = LayerMask.NameToLayer("medium_decoration");
			_rocketExplosionParticleGameObject.GetComponentInChildren<ParticleSystem>().playOnAwake = false;
		}
		
		if (ParaBombExplosionTemplate != null)
		{
			_paraBombExplosionParticleGameObject = Instantiate(ParaBombExplosionTemplate) as GameObject;
			_paraBombExplosionParticleGameObject.GetComponentInChildren<ParticleSystem>().Stop();
			_paraBombExplosionParticleGameObject.layer = LayerMask.NameToLayer("medium_decoration");
			_paraBombExplosionParticleGameObject.GetComponentInChildren<ParticleSystem>().playOnAwake = false;
		}
		
		// Found by name. If it is missing, Update never fires ambient explosions.
		_ground = GameObject.Find("Ground");

		if (SylerenQualityRenderSettings.UseAdditionalParticleEffects)
		{
			_hitEffects = new Dictionary<string, HitEffectCache>();
		
			// Preloads the common materials. Any other name is loaded on its first hit.
			InitiallyLoadHitEffect("Blood");
			InitiallyLoadHitEffect("Ground");
			InitiallyLoadHitEffect("Metal");
			InitiallyLoadHitEffect("Sand");
			InitiallyLoadHitEffect("Stone");
			InitiallyLoadHitEffect("Wood");
		}
	}

	private void OnDisable()
	{
        if (_zenitkiEffectInstance)
		{
			Destroy(_zenitkiEffectInstance);
			_zenitkiEffectInstance = null;
		}
		
		if (_zenitkiTracersInstance)
		{
			Destroy(_zenitkiTracersInstance);
			_zenitkiTracersInstance = null;
		}
		
		if (_groundExplosionParticleGameObject)
		{
			Destroy(_groundExplosionParticleGameObject);
			_groundExplosionParticleGameObject = null;
		}
		
		if (_grenadeExplosionParticleGameObject)
		{
			Destroy(_grenadeExplosionParticleGameObject);
			_grenadeExplosionParticleGameObject = null;
		}
		
		if (_rocketExplosionParticleGameObject)
		{
			Destroy(_rocketExplosionParticleGameObject);
			_rocketExplosionParticleGameObject = null;
		}
		
		if (_paraBombExplosionParticleGameObject)
		{
			Destroy(_paraBombExplosionParticleGameObject);
			_paraBombExplosionParticleGameObject = null;
		}
		
		_hitEffects = null;
		_instance = null;
	}

	//-------------------------------------------------------------------------
	private void GroundExplosionAtSpecificPosition(Vector3 position, bool waterExplosion)
	{
		// Needs both the ground and the water instances, even for a ground explosion. Both exist
		// only with additional particle effects and an assigned template.
		if (_groundExplosionParticleGameObject == null || _waterExplosionParticleGameObject == null)
			return;
		GameObject part = _groundExplosionParticleGameObject;
		if (waterExplosion)
		{
			part = _waterExplosionParticleGameObject;
			Singleton.SoundManager.PlaySound(SoundManager.SOUND_WATER_EXPLOSION, position);
		}
		else {
			Singleton.SoundManager.PlaySound(SoundManager.SOUND_GROUND_EXPLOSION, position);
		}	
			
		part.transform.position = position;
		// A rotation of -90 degrees about X points the effect's local forward axis straight up.
		part.transform.rotation = Quaternion.AngleAxis(-90,Vector3.right);
		part.GetComponent<ParticleSystem>().Play();
	}
	
	/// <summary>
	/// Shared path for the typed explosions. A null instance, from an unassigned template or an
	/// unbuilt water instance, makes the call do nothing, with no sound and no shake.
	/// </summary>
	private void ExplosionAtSpecificPosition(GameObject explosionParticleGameObject, Vector3 position, string soundName)
	{		
		if (explosionParticleGameObject == null)
		{
			return;
		}
		
		explosionParticleGameObject.transform.position = position;
		explosionParticleGameObject.GetComponentInChildren<ParticleSystem>().Play();
		Singleton.SoundManager.PlaySound(soundName, position);
		
		// Only enabled CameraShake components on the instance or its children start a shake.
		CameraShake[] shakes = explosionParticleGameObject.GetComponentsInChildren<CameraShake>();
	
		foreach (CameraShake s in shakes)
		{
			if (s.enabled)
				s.StartCameraShake();	
		}
	}
	
	
	
	//-------------------------------------------------------------------------
	private void WaterGrenadeExplosionAtSpecificPosition(Vector3 position)
	{
		// Water grenade and water rocket both reuse the ambient water instance, which exists only
		// with additional particle effects. The two differ only in their sound.
		ExplosionAtSpecificPosition(_waterExplosionParticleGameObject, position, SoundManager.SOUND_GRENADE_EXPLOSION);
	}
	
	//-------------------------------------------------------------------------
	private void GrenadeExplosionAtSpecificPosition(Vector3 position)
	{
		ExplosionAtSpecificPosition(_grenadeExplosionParticleGameObject, position, SoundManager.SOUND_GRENADE_EXPLOSION);
	}
	
	//-------------------------------------------------------------------------
	private void WaterRocketExplosionAtSpecificPosition(Vector3 position)
	{
		ExplosionAtSpecificPosition(_waterExplosionParticleGameObject, position, SoundManager.SOUND_ROCKET_EXPLOSION);
	}

	//-------------------------------------------------------------------------
	private void RocketExplosionAtSpecificPosition(Vector3 position)
	{
		ExplosionAtSpecificPosition(_rocketExplosionParticleGameObject, position, SoundManager.SOUND_ROCKET_EXPLOSION);
	}
	
	//-------------------------------------------------------------------------
	private void ParaBombExplosionAtSpecificPosition(Vector3 position)
	{
		ExplosionAtSpecificPosition(_paraBombExplosionParticleGameObject, position, SoundManager.SOUND_ROCKET_EXPLOSION);
	}
	
	//-------------------------------------------------------------------------
	private void MineExplosionAtSpecificPosition(Vector3 position)
	{
		// Mines reuse the grenade instance but play their own sound.
		ExplosionAtSpecificPosition(_grenadeExplosionParticleGameObject, position, SoundManager.SOUND_MINE_EXPLOSION);
	}

	/// <summary>
	/// Обновление рандомных эффектов на земле
	/// </summary>
	void Update()
	{
		if (!GameplayRoot.IsGameplayStarted)
			return;
		if (SylerenQualityRenderSettings.UseAdditionalParticleEffects)
		{
			// Counts down every frame. A rejected spot leaves the delay at or below zero, so a new
			// spot is tried on the next frame.
			_groundExplosionDelay -= Time.deltaTime;
			if (_groundExplosionDelay <= 0 && _ground != null)
			{
				float dist = UnityEngine.Random.Range(MinGroundExplosionDistance, MaxGroundExplosionDistance);
				// angle spans [0, Fov], and subtracting Fov/2 centres it on the view direction.
				// With Fov 60 and angle 45, the explosion is turned 15 degrees about the up axis
				// from where the camera looks.
				float angle = UnityEngine.Random.Range(0.0f, CameraRoot.Fov);
				Quaternion q = Quaternion.LookRotation(CameraRoot.ScreenCenterRay.direction) * Quaternion.AngleAxis(angle - CameraRoot.Fov / 2.0f, Vector3.up);
				Vector3 dir = q * Vector3.forward;
				Vector3 pos = CameraRoot.ScreenCenterRay.origin + dir * dist;
				// Snapped to the ground object's height before the overlap test.
				pos.y = _ground.transform.position.y;
				bool posCorrect = true;
				bool waterCollide = false;
				// A sphere of radius 0.5 is cast downward for 2 units, starting 2 units above the
				// spot. Any hit that is neither Water nor Ground rejects the spot, and a Water hit
				// swaps in the water effect.
				foreach (RaycastHit hit in Physics.SphereCastAll(new Ray(pos + new Vector3(0, 2, 0), new Vector3(0, -1, 0)), 0.5f, 2))
				{
					if (hit.transform.gameObject.GetComponent<Water>())
					{
						waterCollide = true;
					} else if (hit.transform.gameObject.GetComponent<Ground>()) {
					} else {
						posCorrect = false;
					}
				}
				if (posCorrect)
				{
					GroundExplosionAtSpecificPosition(pos, waterCollide);
					// Uniform in [Min, Max]: with Min 5, Max 15 and a value of 0.3, the next
					// explosion comes after 8 seconds.
					_groundExplosionDelay = UnityEngine.Random.value * (MaxGroundExplosionDelay - MinGroundExplosionDelay) + MinGroundExplosionDelay;
				}
			}
		}
		
		if (SylerenQualityRenderSettings.UseAdditionalParticleEffects)
		{
			_flashlightExplosionDelay -= Time.deltaTime;
	
			if (_flashlightExplosionDelay <= 0)
			{
				// Uses the same uniform draw as the ground delay. The flash itself is left to
				// CameraRoot's post effect.
				_flashlightExplosionDelay = UnityEngine.Random.value * (MaxFlashlightExplosionDelay - MinFlashlightExplosionDelay) + MinFlashlightExplosionDelay;
				CameraRoot.EnableCustomSpecialEffect(PostProcessProgram.PostEffectEnum.Flashlight);
			}
		}
	}
	
	/// <summary>
	/// Проверяет расстояние от позиции арандомного взрыва до колайдеров
	/// </summary>
	/// <returns>
/// Если расстояние до колайдеров достаточно, то возвращает true, иначе false
/// </returns>
	/// <param name='explosionPosition'>
/// Позиция, в которой планируется рандомный взрыв
/// </param>
	private bool PositionFreeOfColliders(Vector3 explosionPosition)
	{
		return !Physics.CheckSphere(explosionPosition, 8, 15);
	}

	private void InitiallyLoadHitEffect(string materialName)
	{
		// The prefab path is built from the material name, so "Wood" loads BulletWood.prefab. The
		// copy stays inactive until a hit.
		GameObject prefab = Utils.LoadAssetByPath("Assets/Resources/3D/SFX/Hits/Bullet" + materialName + ".prefab") as GameObject;

		HitEffectCache effectCache = new HitEffectCache();	

		effectCache.gameObject = Instantiate(prefab) as GameObject;
		effectCache.gameObject.SetActive(false);
		
		// Add throws on a duplicate key, so a caller checks ContainsKey first, as
		// SpawnHitEffectInternal does.
		_hitEffects.Add (materialName, effectCache);
	}

    void SpawnHitEffectInternal(string materialName, HitDescriptor hitDescriptor)
    {
		if (!SylerenQualityRenderSettings.UseAdditionalParticleEffects)
			return;
			
		// Freeze hits only show on ICE; any other material gets neither an effect nor a sound.
		if (hitDescriptor.freeze && materialName != "ICE")
		{
			return;
		}

		// Railgun hits, and tank-breaker hits off ice, swap the material to RailGunHit unless it
		// is Blood, HumanRailGunHit or ICE. A railgun hit on Metal therefore shows RailGunHit and,
		// since that matches no sound case below, plays no hit sound.
		if (hitDescriptor.weaponType == WeaponType.RAILGUN || (hitDescriptor.tanksBreaker && materialName != "ICE") )
		{
			if (materialName != "Blood" && materialName != "HumanRailGunHit" && materialName != "ICE")
			{
				materialName = "RailGunHit";
			}
		}
		
		bool effectValid = false;
		// An unknown material is loaded on demand, and the lookup is repeated.
		if (!_hitEffects.ContainsKey(materialName))
		{
			//NOTE: постоянная подгрузка избавит маппера от столкновений с голой текстурой
			InitiallyLoadHitEffect(materialName);
			effectValid = _hitEffects.ContainsKey(materialName);
		} else {
			effectValid = true;
		}
		
		if (effectValid)
		{
			Quaternion rotation = Quaternion.identity;
			// A non-zero normal turns the effect's forward axis along the surface normal.
			if (hitDescriptor.normal != Vector3.zero)
				rotation = Quaternion.FromToRotation(Vector3.forward, hitDescriptor.normal);
			
			HitEffectCache effectCache = _hitEffects[materialName];

			GameObject go = effectCache.gameObject;

			if (go == null)
			{
				Debug.Log(materialName);
			}
			
			go.transform.position = hitDescriptor.position;
			go.transform.rotation = rotation;
			
			go.SetActive(true);
		
			// Each child with a particle system emits a one-off burst: EmitCount from its
			// EmissionCountOverride, or a single particle if it has none.
			foreach (Transform t in go.GetComponentsInChildren(typeof(Transform)))
			{
				if (!t.particleSystem)
				{
					continue;
				}
				EmissionCountOverride emissionOverride =  t.GetComponent<EmissionCountOverride>();
				if (emissionOverride)
				{
					t.particleSystem.Emit(emissionOverride.EmitCount);
				} else {
					t.particleSystem.Emit(1);
				}
			}
			//если нет нормалей - эффект будет плоским
			if (hitDescriptor.normal == Vector3.zero)
			{
				go.transform.LookAt(CameraRoot.UnityCamera.transform);
			}
		}
		
		// Hit sounds play only for these three hit types and only for the five base materials. The
		// lower-case match also accepts names such as "WOOD".
		if (hitDescriptor.hitType == WeaponHitType.ANTI_TANK || hitDescriptor.hitType == WeaponHitType.RAILGUN || hitDescriptor.hitType == WeaponHitType.COMMON)
		{
			switch (materialName.ToLower())
			{
			case "wood":
				Singleton.SoundManager.PlaySound(SoundManager.SOUND_HIT_WOOD, hitDescriptor.position);
				break; 
			case "sand":
				Singleton.SoundManager.PlaySound(SoundManager.SOUND_HIT_SAND, hitDescriptor.position);
				break; 
			case "metal":
				Singleton.SoundManager.PlaySound(SoundManager.SOUND_HIT_METAL, hitDescriptor.position);
				break;
			case "stone":
				Singleton.SoundManager.PlaySound(SoundManager.SOUND_HIT_STONE, hitDescriptor.position);
				break;
			case "ground":
				Singleton.SoundManager.PlaySound(SoundManager.SOUND_HIT_GROUND, hitDescriptor.position);
				break; 
			default:break;
			}
		}
	}
	//--------------------------------------------------------------------------
	public static void StartAntigravitySphereSound (Vector3 position)
	{
		// Requires an active instance, because _instance is null before Awake and after OnDisable.
		_instance.StartAntigravitySphereSoundInternal(position);
	}

	public static void StopAntigravitySphereSound ()
	{
		_instance.StopAntigravitySphereSoundInternal();
	}
	
	private void StartAntigravitySphereSoundInternal (Vector3 position)
	{
		// The first start creates the source. Later starts reuse it and only move it, so the sound
		// sits at the most recently started sphere.
		if (_antigravitySpheresCount == 0 && _antigravitySphereSoundSource == null)
		{
			_antigravitySphereSoundSource = new GameObject("AntiGravitySphereSoundSource", typeof(AudioSourceWrapper)).GetComponent<AudioSourceWrapper>();
			_antigravitySphereSoundSource.Init(null);
		}
		_antigravitySphereSoundSource.transform.position = position;
		Singleton.SoundManager.PlaySound(_antigravitySphereSoundSource, SoundManager.SOUND_ANTI_GRAVITY_FIELD, 0.1f);
		_antigravitySpheresCount++;
	}
	
	private void StopAntigravitySphereSoundInternal ()
	{
		// The shared source stops only once every started sphere has been stopped. With two
		// started, the first stop leaves it playing.
		_antigravitySpheresCount--;
		if (_antigravitySpheresCount == 0)
		{
			_antigravitySphereSoundSource.Stop(0.1f);
		}
	}	
	//--------------------------------------------------------------------------
    public void AirStrikeExplosionAtSpecificPosition(Vector3 position)
	{
		// A new copy is made for each strike rather than reusing a pooled one.
		Instantiate(AirStrikeExplosion, position, Quaternion.identity);
	}
	
	//--------------------------------------------------------------------------
	public static void SpawnHitEffect(string materialName, HitDescriptor hitDescriptor)
	{
		_instance.SpawnHitEffectInternal(materialName, hitDescriptor);
	}

    
	//--------------------------------------------------------------------------
	/// <summary>
	/// Используется для запуска эффекта распространяющейся анигилейт волны, ставим его в переделах 
	/// жестко забитого пула экзепляров для избежания проблемы инициализации материала частицы
	/// </summary>
	/// <param name='index'>
	/// Index of chain effect
	/// </param>
	/// <param name='position'>
	/// Position.
	/// </param>
	/// <param name='rotation'>
	/// Rotation.
	/// </param>
	public static void SpawnAnihilateEffect (int index, Vector3 position, Quaternion rotation)
	{
		// Does nothing without an instance or pools, or for index -1, which
		// GetIndexAnihilateEffect returns for an unknown prefab.
		if (_instance == null || _instance._anihilateEffects == null)
			return;
		
		if (index == -1)
			return;
		
		// Plays the first idle copy. If every copy in the pool is playing, the call spawns
		// nothing, so a pool of 3 shows at most 3 waves at once.
		for (int i = 0; i < _instance._anihilateEffects[index].Length; i++)
		{
			ParticleSystem part = _instance._anihilateEffects[index] [i].GetComponent<ParticleSystem>();
			if (part == null || part.isPlaying)
				continue;
			_instance._anihilateEffects[index] [i].transform.position = position;
			_instance._anihilateEffects[index] [i].transform.rotation = rotation;
			part.Stop();
			part.Play();
			break;
		}
	}
	
		//--------------------------------------------------------------------------
	public static void SpawnWaterExplosion(Vector3 position)
	{
		// Unlike the pooled instance, each call creates a copy. The copy is destroyed after the
		// duration of the particle system that GetComponentInChildren finds.
		GameObject explosion = Instantiate(_instance.RandomWaterExplosionTemplate, position, Quaternion.AngleAxis(-90, Vector3.right)) as GameObject;
		explosion.GetComponent<ParticleSystem>().Play();
		Destroy(explosion, explosion.GetComponentInChildren<ParticleSystem>().duration);
		Singleton.SoundManager.PlaySound(SoundManager.SOUND_WATER_EXPLOSION, position);
	}
	
	//--------------------------------------------------------------------------
	public static void SpawnGroundExplosion(Vector3 position)
	{
		GameObject explosion = Instantiate(_instance.RandomGroundExplosionTemplate, position, Quaternion.AngleAxis(-90, Vector3.right)) as GameObject;
		explosion.GetComponent<ParticleSystem>().Play();
		Destroy(explosion, explosion.GetComponentInChildren<ParticleSystem>().duration);
		Singleton.SoundManager.PlaySound(SoundManager.SOUND_GROUND_EXPLOSION, position);
	}
	//--------------------------------------------------------------------------
	public static void PlayExplosion(ExplosionType explosionType, Vector3 position, bool inWater)
	{
		// ParaBomb and Mine ignore inWater, while WaterGrenadeExplosion and WaterRocketExplosion
		// fall through to default.
		switch (explosionType)
		{
		case ExplosionType.GrenadeExplosion:
			if (inWater)
				_instance.WaterGrenadeExplosionAtSpecificPosition(position);
			else
				_instance.GrenadeExplosionAtSpecificPosition(position);
		break;
		case ExplosionType.RocketExplosion:
			if (inWater)
				_instance.WaterRocketExplosionAtSpecificPosition(position);
			else
				_instance.RocketExplosionAtSpecificPosition(position);
		break;
		case ExplosionType.ParaBombExplosion:
			_instance.ParaBombExplosionAtSpecificPosition(position);
		break;
		case ExplosionType.MineExplosion:
			_instance.MineExplosionAtSpecificPosition(position);
		break;
		case ExplosionType.AirStrike:
            _instance.AirStrikeExplosionAtSpecificPosition(position);
			break;
		default:
		break;
		}
	}

    public static void StartMultiKillSlomo()
	{
	}

	/// <summary>
	/// Возвращает индекс префаба анигилейт эффекта
	/// </summary>
	/// <returns>Index of prefab anigaleteEffect, -1 for null info or not found prefab</returns>
	/// <param name="anihilateEffect">Prefab of the anihilate effect</param>
	public static int GetIndexAnihilateEffect (GameObject anihilateEffect)
	{
		// Searches by reference, and the index matches the pool row, so the result can go straight
		// to SpawnAnihilateEffect. Returns -1 when there is no instance or no match.
		if (_instance == null || _instance._anihilateEffectsPrespawn == null)
			return -1;
		
		for (int i = 0; i < _instance._anihilateEffectsPrespawn.Length; i++)
		{
			if (_instance._anihilateEffectsPrespawn[i].anigaleteEffect == anihilateEffect)
				return i;
		}
		
		return -1;
	}

}
