/*
 * Multi-barrel mounted gun. Each shot moves to the next barrel's fire dummy, aims its ray at a
 * shared point ahead, launches a new AirStrikeBullet and plays that barrel's additive shot clip.
 * Awake finds the pivots and configures the idle, recoil and per-barrel animation states. Update
 * runs a small state machine that blends idle, recoil-up, looping recoil and recoil-down as
 * shooting starts and stops.
 */
using UnityEngine;

public class StationaryGunMaxon : StationaryGun
{            
	[SerializeField]
	public int BarrelsCount 
	{
		get;
		private set;
	}
	
	//fire animation;
	private int _lastShootBarrelIdx;
	private Animation _theAnimation;
	/// <summary>
	/// Per-barrel shot clips, indexed by barrel number.
	/// </summary>
	private AnimationState[] _shots;

	private enum AnimState
	{
		None,

		Idle,

		RecoilUp,

		Recoil,

		RecoilDown
	}

	/// <summary>
	/// Starts as None, which Update turns into Idle on its first frame.
	/// </summary>
	private AnimState _stateAnim;
	private AnimationState _recoil;
	private AnimationState _recoilDown;
	private AnimationState _recoilUp;
	private AnimationState _idle;

	public float RecoilUpSpeed = 1f;
	public float RecoilDownSpeed = 1f;

    protected override void Awake()
    {
        base.Awake();

        _towerTransform = Utils.FindTransform(transform, "Dummy_hor");
        _barrelTransform = Utils.FindTransform(transform, "Dummy_vert");

        if (_towerTransform != null)
        {
            _initialTowerRotation = _towerTransform.localRotation;
        }

        if (_barrelTransform != null)
        {
            _initialBarrelRotation = _barrelTransform.localRotation;
        }

        _theAnimation = GetComponentInChildren<Animation>();
        if (_theAnimation != null)
        {
            _idle = _theAnimation["idle"];
            _idle.weight = 1f;
            // Idle sits on layer 1 and the recoil clips on layer 2, so recoil overrides idle. Each
            // shot clip gets its own layer from 4 upward and plays additively on top.
            _idle.layer = 1;
            _idle.blendMode = AnimationBlendMode.Blend;

            _recoil = _theAnimation["shoot_maxon"];
            _recoil.weight = 1f;
            _recoil.layer = 2;
            _recoil.blendMode = AnimationBlendMode.Blend;

            _recoilUp = _theAnimation["shoot_maxon_up"];
            _recoilUp.weight = 1f;
            _recoilUp.layer = 2;
            // The clip is reversed and made eight times faster: a speed of 1 becomes -8.
            _recoilUp.speed = -_recoilUp.speed * 8;
            _recoilUp.blendMode = AnimationBlendMode.Blend;

            _recoilDown = _theAnimation["shoot_maxon_down"];
            _recoilDown.weight = 1f;
            _recoilDown.layer = 2;
            _recoilDown.blendMode = AnimationBlendMode.Blend;

            _shots = new AnimationState[8];
            _shots[0] = _theAnimation["shoot01"];
            _shots[1] = _theAnimation["shoot05"];
            _shots[2] = _theAnimation["shoot02"];
            _shots[3] = _theAnimation["shoot06"];
            _shots[4] = _theAnimation["shoot03"];
            _shots[5] = _theAnimation["shoot07"];
            _shots[6] = _theAnimation["shoot04"];
            _shots[7] = _theAnimation["shoot08"];
            for (int i = 0; i < _shots.Length; i++)
            {
                if (_shots[i] == null)
                {
                    continue;
                }

                _shots[i].layer = 4 + i;
                _shots[i].weight = 1f;
                _shots[i].blendMode = AnimationBlendMode.Additive;
                // Shot clips start disabled and are only started by PerformSingleShot.
                _shots[i].enabled = false;
            }
        }
    }

    public override void PerformSingleShot(Ray shotRay, float damageMultiplier, string tag, int layerMask)
    {
        if (_weaponProjectile != null)
        {
            // Barrels fire in turn. With BarrelsCount 4 the index goes 1, 2, 3, 0, selecting
            // Dummy_gun2, 3, 4 and then 1. BarrelsCount must be positive, since a modulo by zero
            // throws.
            _lastShootBarrelIdx = (_lastShootBarrelIdx + 1) % BarrelsCount;
            FireDummy = Utils.FindTransform(transform, "Dummy_gun" + (_lastShootBarrelIdx + 1));
            // Points the ray from this barrel at the spot 70 units along the original ray, so all
            // barrels converge there. The ray origin itself is unchanged.
            shotRay.direction = (shotRay.origin + shotRay.direction * 70f - FireDummy.position).normalized;

            base.PerformSingleShot(shotRay, damageMultiplier, tag, layerMask);
                        
            // StopSameLayer restarts only this barrel's clip and leaves clips on other layers
            // running.
            _theAnimation.Play(_shots[_lastShootBarrelIdx].name, PlayMode.StopSameLayer);
        }
    }

    public override void ProjectileFire(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {        
        // A new projectile is instantiated for every shot, and nothing is fired unless the result
        // is an AirStrikeBullet. Unlike the base class, this sets no instakill chance or kill
        // message id.
        AirStrikeBullet projectile = ProjectileFactory.InstantiateProjectile(_weaponProjectile, FireDummy.position, Quaternion.LookRotation(shotRay.direction)) as AirStrikeBullet;

        if (projectile != null)
        {
            WeaponDataProjectileLaunchParameters launchParameters = new WeaponDataProjectileLaunchParameters();
                                    
            launchParameters.FirePosition = FireDummy.position;
            launchParameters.FireTransform = FireDummy;
            launchParameters.StartPosition = shotRay.origin;
            launchParameters.EndPosition = shotRay.origin + shotRay.direction;
            launchParameters.weaponData = WeaponData;
            launchParameters.PowerExplosion = 35000;
            launchParameters.DamageMultiplier = damageMultiplier;
            launchParameters.Tag = tag;
            launchParameters.WeaponType = WeaponType;
            launchParameters.LayerMask = layerMask;                                                            
            launchParameters.Owner = WeaponOwner;
            launchParameters.PlayerVP = CurrentPlayerVP;
            launchParameters.WeaponId = WeaponData.Id;

            projectile.Fire(launchParameters);
        }
    }

    public void Init(TurretData weaponData)
    {
        base.Init(weaponData);

        // Set after the base Init, which resets the limits and rotations.
        BarrelsCount = weaponData.BarrelsCount;
    }        

    public override void OverrideAimingParameters(AimingParameters overridedParams)
    {
        base.OverrideAimingParameters(overridedParams);        

        // Also sets the starting aim, converted to radians; it reaches the transforms on the next
        // MoveGun.
        _rotationHorizontal = Mathf.Deg2Rad * overridedParams.InitHorizontalAngle;        
        _rotationVertical = Mathf.Deg2Rad * overridedParams.InitVerticalUpAngle;
    }

    protected override void Update()
	{
		base.Update();

		//fire animations
		if (_stateAnim == AnimState.Idle || _stateAnim == AnimState.RecoilDown)
		{
			if (IsPlayerShooting)
			{
                _theAnimation.CrossFade(_recoilUp.name, 0.2f);
                
				_stateAnim = AnimState.RecoilUp;
			}
		}

		// Recoil-up hands over to the recoil loop once its clip ends, if shooting continues.
		if (_stateAnim == AnimState.RecoilUp && !_theAnimation.IsPlaying(_recoilUp.name) && IsPlayerShooting)
		{
            _theAnimation.CrossFade(_recoil.name, 0.2f);

            _stateAnim = AnimState.Recoil;
		}

		// Stopping shooting during recoil-up or recoil leads to recoil-down.
		if (_stateAnim == AnimState.RecoilUp || _stateAnim == AnimState.Recoil)
		{
			if (!IsPlayerShooting)
			{
                _theAnimation.CrossFade(_recoilDown.name, 0.2f);

                _stateAnim = AnimState.RecoilDown;
			}
		}

		// The first frame, or a finished recoil-down with no shooting, returns to idle. Every
		// transition crossfades over 0.2 seconds.
		if (_stateAnim == AnimState.None || (_stateAnim == AnimState.RecoilDown && !_theAnimation.IsPlaying(_recoilDown.name) && !IsPlayerShooting))
		{
            _theAnimation.CrossFade(_idle.name, 0.2f);

            _stateAnim = AnimState.Idle;
		}
    }    
}
