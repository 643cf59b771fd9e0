/*
 * Applies a timed electric stun that deals damage per second to one AI human. Fire starts the
 * effect and the stun sound only when the stun is not already active, and refreshes time and
 * damage on every call. Tick sends OnHit each frame. When time runs out, it stops the particles
 * from looping and destroys the effect once none is alive.
 */
using UnityEngine;

public class TeslaAffector : BaseAffector
{
	private float _currentTeslaTime;
	private float _damagePerSecond;
	
	private GameObject _teslaEffectObject;
	
	private Transform _parentTransform;
	
	private HitDescriptor _hitDescriptor = new HitDescriptor();
	
	public TeslaAffector (Syleren.AIHuman.AIHumanBehaviour aiHumanBehaviour) : base(aiHumanBehaviour)
	{
		_parentTransform = HumanBehaviour.Model.BodyTransform();
	}
	
	public void Fire(float time, float damage)
	{	
		if (!IsAffectorPlay())
		{
			StartAffector();
			
			InstantiateTeslaEffect();
		}
		
		// Runs on every Fire, so a renewed stun restarts particles that Stop left stopped or
		// non-looping.
		PlayTeslaEffect();
		
		// A new hit replaces the remaining time and damage rather than adding to them.
		_currentTeslaTime = time;
		_damagePerSecond = damage;
		_hitDescriptor.hitType = WeaponHitType.TESLA_STUN;
	}
	
	private void InstantiateTeslaEffect()
	{
		if (_teslaEffectObject != null)
		{
			Object.Destroy(_teslaEffectObject);
			_teslaEffectObject = null;
		}
			
		_teslaEffectObject = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/3D/SFX/Hits/BulletTeslaShok.prefab");
		_teslaEffectObject.transform.parent = _parentTransform;
		_teslaEffectObject.transform.localPosition = Vector3.zero;
		_teslaEffectObject.transform.localRotation = Quaternion.identity;
		// The stun sound plays from an audio wrapper added to the new effect, so it plays once per
		// started stun, not once per Fire.
		AudioSourceWrapper audioWrapper = _teslaEffectObject.AddComponent<AudioSourceWrapper>();
		audioWrapper.Init(null);
		Singleton.SoundManager.PlaySound(audioWrapper, SoundManager.SOUND_ENEMY_STUN);
	}
	
	private void PlayTeslaEffect()
	{
		if (_teslaEffectObject != null)
		{
			foreach (var ps in _teslaEffectObject.GetComponentsInChildren<ParticleSystem>())
			{
				if (ps.isStopped || !ps.loop)
				{
					ps.loop = true;
					ps.Play();
				}
			}
		}
	}
	
	private void StopTeslaEffect()
	{
		if (_teslaEffectObject != null)
		{
			foreach (var ps in _teslaEffectObject.GetComponentsInChildren<ParticleSystem>())
			{
				ps.loop = false;
				ps.Stop();
			}
		}
	}
	
	public void Stop()
	{
		StopAffector();
		StopTeslaEffect();
	}
	
	public override void Tick ()
	{		
		if (Time.deltaTime <= 0)
			return;
		
		if (IsAffectorPlay())
		{
			HUD_Controller.ShowEnemyHealthBar(HumanBehaviour);
			if (_currentTeslaTime > 0)
			{
				_currentTeslaTime -= Time.deltaTime;
				if (_hitDescriptor != null)
				{
					// Per-second damage is scaled by frame time: 30 at deltaTime 0.02 gives 0.6.
					_hitDescriptor.damage = _damagePerSecond * Time.deltaTime;
					HumanBehaviour.SendMessageUpwards("OnHit", _hitDescriptor, SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				Stop();	
			}
		}
		else
		{
			if (_teslaEffectObject != null)
			{
				bool showed = false;
				ParticleSystem[] particleSystems = _teslaEffectObject.GetComponentsInChildren<ParticleSystem>();
				foreach (var particleSystem in particleSystems)
				{
					if (particleSystem.IsAlive())
					{
						showed = true;
					}
				}
				
				// The effect is destroyed only after every particle system has died out, so the
				// shock visibly fades.
				if (!showed)
				{
					Object.Destroy(_teslaEffectObject);
					_teslaEffectObject = null;
				}
			}
		}
	}
}
