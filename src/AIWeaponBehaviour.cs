/*
 * Fires an AI-held weapon. Init loads the weapon's effects and projectile, tunes the "shoot"
 * animation, and sets the owner to enemy or ally from the nearest AIBehaviour. PerformSingleShot
 * then fires that projectile along a ray and plays whatever effects, sound and animation were set
 * up. BindTo keeps its last non-null parent for Rebind, and SwitchPhysics and Visible let the
 * weapon fall as a physics object or be hidden.
 */
using UnityEngine;
using Assets.Scripts.Model;
using ProjectCommon;

public class AIWeaponBehaviour : ShooterPlayerWeaponBehaviour
{
	
	#region variables - 변수
	public AIHumanWeaponData WeaponData {get; private set;}
	
	/// <summary>
	/// The last non-null transform passed to BindTo; Rebind reattaches to it.
	/// </summary>
	private Transform _bindParent;
	
	/// <summary>
	/// Starts true, so the first assignment of false really disables the components; the setter
	/// does nothing when the value is unchanged.
	/// </summary>
	private bool _visible = true;
    #endregion

    #region Unity functions - 유니티 함수
	protected override void Awake ()
	{
		base.Awake();
	}

    #endregion

    #region functions - 함수
	public void Init(AIHumanWeaponData weaponData)
	{
		WeaponData = weaponData;
		
        // Both dummies end up non-null: the fire dummy falls back to the weapon root, and the
        // effect dummy falls back to the fire dummy.
        FireDummy = Projectiles.Utils.FindTransform(gameObject.transform, WeaponData.FireDummyName) ?? transform;
        ShootingEffectDummy = Projectiles.Utils.FindTransform(gameObject.transform, WeaponData.ShootingEffectDummyName) ?? FireDummy;

        WeaponType = weaponData.Type;
		GameObject muzzleFlashObj = Utils.LoadAndInstantiateAssetByPath(WeaponData.MuzzleFlashModelName);
		if(muzzleFlashObj != null)
		{
			_muzzleFlash = muzzleFlashObj.AddComponent<MuzzleFlash>();
			_muzzleFlash.BindTo(FireDummy);
			_muzzleFlash.transform.localScale = Vector3.one*weaponData.MuzzleFlashScale;
		}
		
		GameObject shootingEffObj = Utils.LoadAndInstantiateAssetByPath(weaponData.ShootingEffectModel);
		if(shootingEffObj != null)
		{
			_shootingEffect = shootingEffObj.GetComponent<WeaponVisualEffect>();
			_shootingEffect.BindTo(ShootingEffectDummy);
		}
		
		// The projectile is loaded but not instantiated, and PerformSingleShot moves and fires
		// this same component on every shot. ProjectileModel has to resolve to a GameObject,
		// because the result is dereferenced on the next line.
		GameObject projectile = Utils.LoadAssetByPath(weaponData.ProjectileModel) as GameObject;
		_weaponProjectile = projectile.GetComponent<Projectile>();
		
		
		if(!string.IsNullOrEmpty(weaponData.FaceFlash))
		{
			GameObject faceFlash = Utils.LoadAssetByPath(weaponData.FaceFlash) as GameObject;
			FaceFlash ff = faceFlash.GetComponent<FaceFlash>();
			// A new FaceFlash is added to this weapon and copies the loaded prefab's settings; the
			// prefab itself is not spawned.
			_faceFlashEffect = gameObject.AddComponent<FaceFlash>();
			_faceFlashEffect.CopyFrom(ff);
		}		
		
		
		
		_animation = GetComponentInChildren<Animation>();
		if(_animation)
		{
			_animation.playAutomatically = false;
			_animation.Stop();
			_shootAnimationName = "shoot";
			AnimationState animState = _animation[_shootAnimationName];
			if(animState != null)
			{
				animState.wrapMode = WrapMode.Once;
				// The speed is the clip length times the shot delay, and any result under 1 is
				// raised to 2. For example, a 0.5 s clip with a 0.1 s delay gives 0.05, which
				// becomes 2.
				animState.speed = animState.length * ShotDelay();
				if(animState.speed < 1)
				{
					animState.speed = 2;
				}
			}
		}
		
		CancelAllEffects();
		
		WeaponOwner = WeaponOwner.EnemyHuman;
		
		// Searches below the weapon first, then above it. If no AIBehaviour is found, the owner
		// stays EnemyHuman and WeaponOwnerTransform keeps its old value.
		AIBehaviour ai = this.GetComponentInChildren<AIBehaviour>();
		if(ai == null)
		{
			ai = Utils.GetComponentInParent<AIBehaviour>(gameObject);
		}
		
		if(ai != null && ai.Ally)
		{
			WeaponOwner = WeaponOwner.Ally;
		}
		
		if(ai != null)
		{
			WeaponOwnerTransform = ai.transform;
			if(_faceFlashEffect != null)
			{
				_faceFlashEffect.SetFlashedObjects(WeaponOwnerTransform);
			}
		}
		
	}
	
	
	/// <summary>
	/// If BindTo has never received a non-null parent, null is passed on.
	/// </summary>
	public override void Rebind ()
	{
		BindTo(_bindParent);
	}
	
	public override void BindTo (Transform tr)
	{
		base.BindTo (tr);
		
		// Passing null does not clear the remembered parent, so a later Rebind still returns to
		// it.
		if(tr != null)
		{
			_bindParent = tr;
		}
		
		// The owner is worked out again on every bind, because a new parent can change which
		// AIBehaviour is found.
		WeaponOwner = WeaponOwner.EnemyHuman;
		
		AIBehaviour ai = this.GetComponentInChildren<AIBehaviour>();
		if(ai == null)
		{
			ai = Utils.GetComponentInParent<AIBehaviour>(gameObject);
		}
		
		if(ai != null && ai.Ally)
		{
			WeaponOwner = WeaponOwner.Ally;
		}
		
		if(ai != null)
		{
			WeaponOwnerTransform = ai.transform;
			if(_faceFlashEffect != null)
			{
				_faceFlashEffect.SetFlashedObjects(WeaponOwnerTransform);
			}
		}		
	}
	
	
	public void SwitchPhysics(bool enable)
	{
		// A weapon with no MeshFilter below it is left alone, whichever way the switch goes.
		MeshFilter mesh = GetComponentInChildren<MeshFilter>();
		if(mesh == null || mesh.gameObject == null)
		{
			return;
		}
		
        if (enable)
        {
			// Enabling detaches the weapon and gives it a non-kinematic rigidbody with gravity. It
			// also makes sure the mesh has an enabled collider, adding a BoxCollider if needed,
			// and pushes the weapon upward once.
			if(rigidbody == null)
				gameObject.AddComponent<Rigidbody>();
            rigidbody.mass = 4;
            rigidbody.useGravity = true;
            rigidbody.isKinematic = false;
            transform.parent = null;

            if(mesh.gameObject.collider == null)
            {
                BoxCollider bc = mesh.gameObject.AddComponent<BoxCollider>();                
            }

            if(mesh.gameObject.collider != null)
                mesh.gameObject.collider.enabled = true;
            rigidbody.AddForce(Vector3.up * 100);

        }
		else
		{
			// Disabling freezes the body and turns off the collider but does not reparent the
			// weapon, so it stays where it dropped until bound again.
			if(rigidbody != null)
				rigidbody.isKinematic = true;
			
			if(mesh.gameObject.collider != null)
				mesh.gameObject.collider.enabled = false;
		}
	}
	
	
	/// <summary>
	/// Write-only: each change switches every renderer, animation and collider under the weapon
	/// together.
	/// </summary>
	public bool Visible
	{
		set
		{
			if(_visible != value)
			{
				_visible = value;
				
				foreach(Renderer renderer in this.GetComponentsInChildren<Renderer>())
				{
					renderer.enabled = value;
				}
				
				foreach(Animation anim in this.GetComponentsInChildren<Animation>())
				{
					anim.enabled = value;
				}
				
				foreach(Collider collider in this.GetComponentsInChildren<Collider>())
				{
					collider.enabled = value;
				}
			}
		}
	}
 
	public override void PerformSingleShot (Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
	{
		
		// Only an InstantaneousBullet is fired; with any other projectile type, the effects, sound
		// and animation below still run.
		InstantaneousBullet bullet = _weaponProjectile as InstantaneousBullet;
		if(bullet != null)
		{
			bullet.transform.position = FireDummy.position;
			bullet.transform.rotation = Quaternion.LookRotation(shotRay.direction);

			AIHumanProjectileLaunchParameters param = new AIHumanProjectileLaunchParameters();
			param.FirePosition = FireDummy.position;
			param.FireTransform = FireDummy;
			param.StartPosition = shotRay.origin;
			// The end point is one unit along the ray, so the aim comes from the ray's direction
			// alone.
			param.EndPosition = shotRay.origin + shotRay.direction;
			param.weaponData = WeaponData;
			param.PowerExplosion = 35000;
			param.DamageMultiplier = damageMultiplier;
			param.Tag = tag;
			param.WeaponType = WeaponType;
			param.LayerMask = layerMask;
			param.Owner = WeaponOwner;
			param.PlayerVP = CurrentPlayerVP;
			param.WeaponId = -1;
			
			bullet.Fire(param);
		}
		
		if(_muzzleFlash != null)
		{
			_muzzleFlash.Play(shotRay.direction);
		}
		
		if(_shootingEffect != null)
		{
			_shootingEffect.Play();
		}
		
		if(_exhaustEffect != null)
		{
			_exhaustEffect.Play();
		}
		
		if(!string.IsNullOrEmpty(WeaponData.ShotSoundPath))
		{
			Singleton.SoundManager.PlaySound(WeaponData.ShotSoundPath, FireDummy.position);	
		}
		
		
		if(_animation != null)
		{
			if(_animation[_shootAnimationName] != null)
			{
                    _animation.Play(_shootAnimationName);
			}
		}
		
		if(WeaponOwnerTransform != null)
		{
			// When WithMiddleFlash is false, the face flash fires on every shot; when it is true,
			// OnAIStartShooting fires it once per burst instead.
			if(_faceFlashEffect != null && _faceFlashEffect.WithMiddleFlash == false)
			{
				_faceFlashEffect.FireStart(WeaponOwnerTransform);	
			}
		}
		
		
	}
	
	public void OnAIStartShooting()
	{
		if(WeaponOwnerTransform != null)
		{
			if(_faceFlashEffect != null && _faceFlashEffect.WithMiddleFlash == true)
			{
				_faceFlashEffect.FireStart(WeaponOwnerTransform);	
			}
		}		
	}
	
	public void StopShootingEffect()
	{
		if(_shootingEffect != null)
		{
			_shootingEffect.Stop();
		}
	}
	
    #endregion


}

//아직까지 AI는 Weapon Parameter가 없다.
//우선은.. 임시로 값을 넣어둔다..
public class AIWeaponParametersTemp : IWeaponParameters
{
	/// <summary>
	/// Gives no fire transform and a fixed trail name, whatever weapon uses it.
	/// </summary>
	public Transform FireDummy
	{
		get {return null;}
	}
	
	public string BulletTrailName
	{
		get { return "BulletTrailAssaultEnemy"; }
	}
}
