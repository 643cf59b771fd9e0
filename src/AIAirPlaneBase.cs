/*
 * Drives an enemy aircraft from spawn to removal. Start sets health and speed, runs the subclass
 * Init hook and starts the engine sound, and after that Update picks one path per frame. While
 * alive the plane flies straight through the overridable UpdateFly. Once health is at or below
 * zero it falls, spins and smokes through UpdateDestroyed and UpdateFall until a timer or low
 * altitude sets off the final explosion. OnHit lowers health and spawns light smoke, and the
 * _needDestroy flag, set here or by subclasses, removes the object on the next Update after
 * MarkDestroy has reported the death once.
 */
using System;
using UnityEngine;

public class AIAirPlaneBase : AIBehaviour
{
    public GameObject Explosion;
    public GameObject DestroyExplosion;
    public GameObject SmokeLightDamage;
    public GameObject SmokeHeavyDamage;
	
    public float MaxSpeed = 30.0f;
    /// <summary>
    /// Current forward speed in units per second. Start resets it to MaxSpeed, the fall logic adds
    /// DestroyAccelaration to it every frame, and the fighter scales it during attacks.
    /// </summary>
    protected float _speed = 30.0f;

    public float ExplosionUpOffset = 2.0f;
    public float ExplosionToCameraOffset = 3.0f;

    /// <summary>
    /// Seconds the wreck keeps falling before it explodes. UpdateDestroyed counts this public field
    /// down in place, so the configured value is used up.
    /// </summary>
    public float DelayDestroy = 4.0f;

    public float DestroySpeedRollMin = 0.5f;
    public float DestroySpeedRollMax = 2.0f;
    public float DestroyAccelaration = 1.0f;

    protected AudioSourceWrapper audioWrapper;

    /// <summary>
    /// _destroySpeedRoll ramps up from zero toward _destroySpeedRollMax, the spin rate that Init
    /// picks at random between DestroySpeedRollMin and DestroySpeedRollMax.
    /// </summary>
    float _destroySpeedRoll;
    float _destroySpeedRollMax = 0.5f;

    /// <summary>
    /// Ramp rate of the spin: at 100, a frame of 0.016 s adds 1.6, so a maximum of up to 2 is
    /// reached by the second frame. _destroySpeedYaw is the constant heading drift while falling.
    /// </summary>
    float _destroyAccRoll = 100.0f;
    float _destroySpeedYaw = 0.3f;

    GameObject _lightSmoke;
    GameObject _heavySmoke;
    AIAirPlaneModel _theModel;

    /// <summary>
    /// Guards MarkDestroy so the death message and kill statistics go out once, even though Update
    /// calls it every frame while the plane falls.
    /// </summary>
    bool _changeStatistic;

    private IWeaponParameters _currentWeaponParameters;
    
    #region Methods

    protected virtual void EngineSoundPlay(){}
    
    protected virtual void HitSoundPlay(){}

    /// <summary>
    /// Reads the major-unit flag only from an AirPlaneInitializer; any other initializer leaves
    /// _majorUnit unchanged. Either way it randomizes the fall spin and re-arms the statistics
    /// guard.
    /// </summary>
    public override void Init(object initializer)
    {
        AirPlaneInitializer init = initializer as AirPlaneInitializer;

        if (init != null)
        {
            _majorUnit = init.NeedCheckCondition();
        }

        _destroySpeedRollMax = UnityEngine.Random.Range(DestroySpeedRollMin, DestroySpeedRollMax);
        _changeStatistic = false;
    }
    
    /// <summary>
    /// Lazily creates a default parameter object on first read and returns that same instance
    /// afterwards.
    /// </summary>
    private IWeaponParameters CurrentWeaponParameters
    {
        get
        {
            if (_currentWeaponParameters == null)
            {
                _currentWeaponParameters = new AIWeaponParametersTemp();
            }
            return _currentWeaponParameters;
        }
    }

    /// <summary>
    /// Hook for subclasses, called from Start after health and speed are set, so overrides can
    /// derive values from _speed.
    /// </summary>
    protected virtual void Init()
    {
    }

    private void Start()
    {
        // The model component must sit on the same GameObject, because the smoke anchors, barrels
        // and the destroyed-model swap all go through it.
        _theModel = gameObject.GetComponent<AIAirPlaneModel>();
        _health = MaxHealth * HealthMultiply;
        _speed = MaxSpeed;
        Init();

        // The engine sound source lives on its own new GameObject, initialized with this plane's
        // transform, and is created before EngineSoundPlay uses it.
        audioWrapper = new GameObject("AirPlaneEngine", typeof(AudioSourceWrapper)).GetComponent<AudioSourceWrapper>();
        audioWrapper.Init(transform);

        EngineSoundPlay();
    }

    #endregion Methods
	
	
    public void OnHit(HitDescriptor hitDescr)
    {
        _health -= hitDescr.damage;
        
        // Light smoke appears on the first hit that leaves health below full. For example,
        // MaxHealth 100, multiplier 1 and damage 5 give 0.95 < 1. _hasLightSmoke keeps it to one
        // instance, and it is parented to the model's anchor so it moves with the plane.
        if (SmokeLightDamage != null && !_hasLightSmoke && (_health / (MaxHealth * HealthMultiply) < 1.0f))
        {
            _hasLightSmoke = true;

            Transform lightSmoke = _theModel.LightSmoke;
            if (lightSmoke != null)
            {
                _lightSmoke = Instantiate(SmokeLightDamage, lightSmoke.position, lightSmoke.rotation) as GameObject;
                _lightSmoke.AddComponent<DestroyerParticleSystem>();
                if (_lightSmoke != null)
                {
                    _lightSmoke.transform.parent = lightSmoke;
                }
            }
        }

        HitSoundPlay();
		
		// Sent after every hit, whatever health remains.
		GameMessenger.Send(GameMessenger.Messages.ResetDelayClearTarget, this);
    }


    #region  Destroy

    bool _hasLightSmoke;
    bool _hasHeavySmoke;
    bool _dead;
    protected bool _needDestroy;

    /// <summary>
    /// Inverted setter. Assigning false marks heavy smoke as already present, which keeps
    /// SpawnSmoke from creating it; assigning true clears the flag, so SpawnSmoke may create one.
    /// </summary>
    protected bool ShowHeavySmoke { set { _hasHeavySmoke = !value; } }

    /// <summary>
    /// Called every frame from the second frame of falling onward. The _hasHeavySmoke flag limits
    /// it to one smoke object, tinted a random dark grey between 0.05 and 0.5 per channel.
    /// </summary>
    private void SpawnSmoke()
    {
        if (SmokeHeavyDamage != null && !_hasHeavySmoke)
        {
            _hasHeavySmoke = true;

            Transform heavySmoke = _theModel.HeavySmoke;
            if (heavySmoke != null)
            {
                _heavySmoke = Instantiate(SmokeHeavyDamage, heavySmoke.position, heavySmoke.rotation) as GameObject;
                if (_heavySmoke != null)
                {
                    _heavySmoke.transform.parent = heavySmoke;
                    _heavySmoke.AddComponent<DestroyerParticleSystem>();

                    ParticleSystem part = _heavySmoke.GetComponent<ParticleSystem>();

                    if (part != null)
                    {
                        float currentColor = UnityEngine.Random.Range(0.05f, 0.5f);
                        part.startColor = new Color(currentColor, currentColor, currentColor);
                    }
                }
            }
        }
    }

    private void MarkDestroy()
    {
        if (!_changeStatistic)
        {
			_changeStatistic = true;

			GameMessenger.Send(GameMessenger.Messages.AIDied, this);

			// Only planes whose health ran out count as kills. Planes removed through
			// _needDestroy, such as when their flight time runs out, send AIDied but add no
			// statistics.
			if (_health <= 0.0f)
			{
				Singleton.AchievementsManager.PlaneTakeDown();

				GameStatistic.AddValue("killed_airplanes", 1);
				
				// The type tests add bombers and fighters to their own counters on top of the
				// shared killed_airplanes count.
				if (this as AIAirPlaneBomber != null)
					GameStatistic.AddValue("killed_bombers", 1);
				else if (this as AIAirPlaneFighter != null)
					GameStatistic.AddValue("killed_fighters", 1);
			}

        }
    }
    #endregion
    /// <summary>
    /// Order matters: a pending removal wins over everything, and a dead plane falls instead of
    /// flying. Flight is skipped when deltaTime is zero, for example while time is paused.
    /// </summary>
    private void Update()
    {
        if (_needDestroy)
        {
            MarkDestroy();
            Destroy(gameObject);
            return;
        }
        if (_health <= 0.0f)
        {
            MarkDestroy();
            UpdateDestroyed();
            return;
        }

        if (Time.deltaTime <= 0.0f) return;
        UpdateFly(Time.deltaTime);
    }
    /// <summary>
    /// Base flight is a straight line along the current forward direction.
    /// </summary>
    protected virtual void UpdateFly(float dt)
    {
        transform.position += transform.forward * dt * _speed;
    }
    /// <summary>
    /// Each frame spins the falling plane around its own forward axis and turns its heading around
    /// world up in the opposite sense, while speeding up by DestroyAccelaration. _dirRoll, taken
    /// from the sign of the roll at death, picks the spin direction.
    /// </summary>
    protected virtual void UpdateFall()
    {
        float yawAngleBonus = 0.0f;
        float rollAngleBonus = 0.0f;
        if (_destroySpeedRoll < _destroySpeedRollMax)
        {
            _destroySpeedRoll += _destroyAccRoll * Time.deltaTime;
            if (_destroySpeedRoll > _destroySpeedRollMax)
            {
                _destroySpeedRoll = _destroySpeedRollMax;
            }
        }
        if (_dirRoll)
        {
            rollAngleBonus = _destroySpeedRoll * Time.deltaTime;
            yawAngleBonus = -_destroySpeedYaw * Time.deltaTime;
        }
        else
        {
            rollAngleBonus = -_destroySpeedRoll * Time.deltaTime;
            yawAngleBonus = _destroySpeedYaw * Time.deltaTime;
        }
        _speed += DestroyAccelaration * Time.deltaTime;

        transform.RotateAround(Vector3.up, yawAngleBonus);
        transform.RotateAround(transform.forward, rollAngleBonus);
        transform.position += transform.forward * _speed * Time.deltaTime;
    }
    /// <summary>
    /// Runs every frame while health is at or below zero. The first call swaps in the destroyed
    /// model, plays the attached explosion and records the roll direction, and later calls spawn
    /// heavy smoke. Once DelayDestroy runs out or the plane drops below height 1, the heavy smoke
    /// is detached and stopped so it fades out in place. The final explosion is then spawned with
    /// its forward axis turned to world up, and _needDestroy makes the next Update remove the
    /// object.
    /// </summary>
    private void UpdateDestroyed()
    {
        DelayDestroy -= Time.deltaTime;
        if (DelayDestroy < 0.0f || transform.position.y < 1.0f)
        {
            _needDestroy = true;
            if (_heavySmoke != null)
            {
                _heavySmoke.transform.parent = transform.parent;

                ParticleSystem part = _heavySmoke.GetComponent<ParticleSystem>();

                if (part != null)
                {
                    part.Stop();
                }
            }
            GameObject expl = Instantiate(DestroyExplosion, transform.position,
                    Quaternion.AngleAxis(-90, Vector3.right)) as GameObject;
 
            if (expl != null)
            {
                expl.AddComponent<DestroyerParticleSystem>();
            }
        }

        if (_dead)
        {
            SpawnSmoke();
        }
        if (!_dead)
        {
            _dead = true;

            if (_theModel != null)
            {
                _theModel.ChangeModelToDestroyModel();
            }

            if (Explosion != null)
            {
                GameObject completeExpl = Instantiate(Explosion, transform.position, transform.rotation) as GameObject;

                completeExpl.transform.parent = transform;
                completeExpl.AddComponent<DestroyerParticleSystem>();
            }
            // eulerAngles.z lies in 0..360. Shifting by 180, wrapping and shifting back maps it to
            // -180..180, so 350 becomes -10 and 30 stays 30.
            float roll = transform.eulerAngles.z;
            roll = Mathf.Repeat(roll + 180.0f, 360.0f) - 180.0f;
            _dirRoll = roll > 0;
        }
        UpdateFall();
    }
    private bool _dirRoll;

    #region AICamera
    public override Vector3 PointThatEnemyWillAim()
    {
        return transform.position;
    }
    #endregion

    #region E4C

    /// <summary>
    /// Falls back to zero barrels when no model was found.
    /// </summary>
    public virtual int GetShooterPositionCount()
    {
        if (_theModel == null)
            return 0;
        return _theModel.ShotBarrelCount;
    }

    /// <returns>
    /// Return root position if model is null or wrong index.
    /// </returns>
    public virtual Vector3 GetShooterPosition(int index)
    {
        if (_theModel == null || index < 0 || index >= _theModel.ShotBarrelCount)
        {
            return transform.position;
        }
        return _theModel.ShotBarrel(index).position;
    }

    /// <summary>
    /// Uses the same fallbacks as GetShooterPosition, returning the plane's own transform.
    /// </summary>
    public virtual Transform GetShooterTransform(int index)
    {
        if (_theModel == null || index < 0 || index >= _theModel.ShotBarrelCount)
        {
            return transform;
        }
        return _theModel.ShotBarrel(index);
    }
    #endregion

    /// <summary>
    /// Projects the plane into screen space with the game camera, converts that screen point into
    /// the UI camera's world space and lifts it by healthBarUp, so the bar floats above the plane
    /// on the UI layer.
    /// </summary>
    public override Vector3 GetPositionHealthBar(float healthBarUp)
    {
        Vector3 sceenPosition = CameraRoot.UnityCamera.WorldToScreenPoint(transform.position);
        return Singleton.UI.UICamera.ScreenToWorldPoint(sceenPosition) + Vector3.up * healthBarUp;
    }
}
