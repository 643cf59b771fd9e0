/*
 * Applies timed poison damage to one AI human, using the duration and damage carried on an
 * incoming hit. Fire takes that descriptor, clears its one-off fields and starts a looping effect.
 * While the poison is active, each Tick re-sends the descriptor upward as OnHit with this frame's
 * damage and, if set, a health transfer message.
 */
using UnityEngine;

public class PoisonAffector : BaseAffector
{
	private float _currentPoisonTime;
	private float _damagePerSecond;
	private GameObject _poisonEffect;
	private Transform _parentTransform;
	
	private HitDescriptor _hitDescriptor = new HitDescriptor();
	
	public PoisonAffector(Syleren.AIHuman.AIHumanBehaviour aiHumanBehaviour) : base(aiHumanBehaviour)
	{
		_parentTransform = HumanBehaviour.Model.BodyTransform();
	}
	
	public void Fire(HitDescriptor hitDescriptor)
	{
		// xrayDuration and xrayDamage become the poison time and damage per second; xrayDuration
		// is read here before it is cleared below.
		_currentPoisonTime = hitDescriptor.xrayDuration;
		StartAffector();
		_damagePerSecond = hitDescriptor.xrayDamage;
		
		_hitDescriptor = hitDescriptor;
		_hitDescriptor.damageForTank = 0;
		_hitDescriptor.colliders = null;
		_hitDescriptor.headShotKoef = 0;
		_hitDescriptor.xray = false;
		_hitDescriptor.xrayDuration = 0;
		_hitDescriptor.hitType = WeaponHitType.POISON_CLOUD;
		
		InstantiatePoisonEffect();
		PlayPoisonEffect();
	}
	
	private void InstantiatePoisonEffect()
	{
		// A previous effect is destroyed first, so only one hangs on the body.
		if (_poisonEffect != null)
		{
			Object.Destroy (_poisonEffect);
			_poisonEffect = null;
		}
		
		_poisonEffect = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/3D/SFX/Hits/BulletX_RayOnEnemy.prefab");
		if (_poisonEffect != null)
		{
			_poisonEffect.transform.parent = _parentTransform;
			_poisonEffect.transform.localPosition = Vector3.zero;
			_poisonEffect.transform.localRotation = Quaternion.identity;
		}
	}
	
	public override void Tick ()
	{
		if (Time.deltaTime <= 0)
			return;
		
		if (IsAffectorPlay())
		{
			HUD_Controller.ShowEnemyHealthBar(HumanBehaviour);
			if (_currentPoisonTime > 0)
			{
				_currentPoisonTime -= Time.deltaTime;
				_hitDescriptor.damage = _damagePerSecond * Time.deltaTime;
				
				// The hit position follows the aiming bone on every tick.
				_hitDescriptor.position = HumanBehaviour.Model.AimingBonePosition;
				if (_hitDescriptor.healthTransfer > 0f)
				{
					// Sends a percentage of this frame's damage: damage 2 with healthTransfer 25
					// sends 0.5.
					GameMessenger.Send(GameMessenger.Messages.AIHealthTransfer, _hitDescriptor.damage * (_hitDescriptor.healthTransfer / 100));
				}
				
				HumanBehaviour.SendMessageUpwards("OnHit", _hitDescriptor, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				// When time runs out the particles stop looping, but the effect object is kept
				// until a later Fire replaces it.
				StopAffector();
				StopPoisonEffect();
			}
		}
	}
	
	private void PlayPoisonEffect()
	{
		if (_poisonEffect != null)
		{
			foreach (var ps in _poisonEffect.GetComponentsInChildren<ParticleSystem>())
			{
				ps.loop = true;
				ps.Play();
			}
		}
	}
	
	private void StopPoisonEffect()
	{
		if (_poisonEffect != null)
		{
			foreach (var ps in _poisonEffect.GetComponentsInChildren<ParticleSystem>())
			{
				ps.loop = false;
				ps.Stop();
			}
		}
	}
	
	public void StopPoisonning()
	{
		StopAffector();
		StopPoisonEffect();
	}
}
