/*
 * Gives AI tanks a machine gun that keeps firing while switched on. FireMachineGun turns firing on
 * and derives the shot interval from FireRate. Update then adds up frame time and fires at most
 * one shot per frame along FireDummy's right axis each time the interval passes, until
 * StopFireMachineGun turns it off. Each shot creates no new object after the first. One projectile
 * copy is created lazily, moved to the muzzle and fired as an InstantaneousBullet with this
 * weapon's settings, then the base shot logic runs. The layer mask follows the owner's side, as in
 * the other AI tank weapons.
 */
using UnityEngine;

/// <summary>
/// Поведение автоматического оружия виражских танках. От стандартного поведения отличается тем, что может вести непрерывный огонь,
/// пока вызывается соответствующий метод
/// </summary>
public class MachineGunTankWeaponBehaviour : SerializableWeaponBehaviour 
{           
	/// <summary>
	/// True between FireMachineGun and StopFireMachineGun; Update fires only while it is set.
	/// </summary>
	private bool _fire; 
	private float _currentTime = 0.0f; 
	private float _shotDelay = 0.0f; 	

	public string MachineGunTankShotSound;

    /// <summary>
    /// A single projectile instance made on the first shot and reused for every later shot.
    /// </summary>
    private Projectile _weaponProjectile;    

	public MachineGunTankWeaponBehaviour()
	{
		
	}

	protected override void Awake ()
	{
		base.Awake ();
		_fire = false;
	}

	protected override void Update ()
	{
		base.Update ();
		if (!_fire)
			return;
		
		// Time builds up only while firing is on, so the interval counts from FireMachineGun.
		_currentTime += Time.deltaTime;
		
		if (_currentTime < _shotDelay)
			return;
		
		// Subtracting the interval instead of zeroing keeps the leftover time. With a 0.1 s
		// interval and 0.13 s built up, a shot fires and 0.03 s carries to the next one. Still,
		// only one shot fires per frame, even if several intervals have passed.
		_currentTime -= _shotDelay;
		
		// Without a FireDummy the interval is still used up, but no shot is fired.
		if (FireDummy != null)
		{
			int layerMask = 65535;

			AIBehaviour ownerAi = this.GetComponent<AIBehaviour>();
			if (ownerAi != null)
			{
				if (ownerAi.Ally)
					layerMask = ~(1 << Const.PlayerLayer) & ~(1 << Const.AllyLayer);
				else
					layerMask = ~(1 << Const.EnemyLayer);
			}
			
			// Shots go straight along the muzzle's local X axis, not toward a chosen target.
			this.PerformSingleShot(new Ray(FireDummy.position, FireDummy.right), 1.0f, null, layerMask);

			if (!string.IsNullOrEmpty(MachineGunTankShotSound))
			{
				Singleton.SoundManager.PlaySound(MachineGunTankShotSound, FireDummy.position);
			}
		}
	}

	public override void PerformSingleShot(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
	{
        // Instantiated once; if WeaponProjectile is null it stays null, and no bullet is fired.
        if (_weaponProjectile == null && WeaponProjectile != null)
        {
            _weaponProjectile = Instantiate(WeaponProjectile) as Projectile;
        }

		// When the projectile is not an InstantaneousBullet, nothing is fired, but the base call
		// at the end still runs.
		InstantaneousBullet ib = _weaponProjectile as InstantaneousBullet;
		if (ib != null)
		{
            ib.transform.position = this.FireDummy.position;
		    ib.transform.rotation = Quaternion.LookRotation(shotRay.direction);
            SerializableProjectileLaunchParameters parameters = new SerializableProjectileLaunchParameters();
            parameters.FireTransform = FireDummy;
			parameters.FirePosition = this.FireDummy.position;
			parameters.StartPosition = shotRay.origin;
            parameters.EndPosition = shotRay.origin + shotRay.direction;
            parameters.Damage1 = this.Damage1;
            parameters.Damage2 = this.Damage2;
            parameters.DamageForTank = this.DamageForTank;
            parameters.Range1 = this.Range1;
            parameters.Range2 = this.Range2;
			parameters.DamageMultiplier = damageMultiplier;
            parameters.HeadShotCoef = HeadShotCoef;
            parameters.Tag = tag;
            parameters.WeaponType = this.WeaponType;
            parameters.LayerMask = layerMask;
            parameters.Owner = this.WeaponOwner;
            parameters.PowerExplosion = PowerExplosion;
            parameters.PlayerVP = CurrentPlayerVP;
            parameters.DamageType = this.DamageType;

            if(damageMultiplier > 1.0f)
            {
                parameters.Overpowered = true;
            }            

			ib.Fire(parameters);
		}
		
		base.PerformSingleShot(shotRay, damageMultiplier, tag, layerMask, CurrentPlayerVP);
	}	

	public void FireMachineGun()
	{
		_fire = true;
		// Resetting the timer makes the first shot come one full interval after firing starts.
		_currentTime = 0.0f;
		// Treats FireRate as shots per minute and turns it into seconds. A FireRate of 600 gives
		// 60 / 600 = 0.1 s between shots.
		_shotDelay = 60 / FireRate;
	}

	public void StopFireMachineGun()
	{
		_fire = false;
		_currentTime = 0.0f;
	}
}
