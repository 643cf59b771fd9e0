/*
 * Drives a falling parachute unit that descends straight down, easing from StartSpeed toward
 * MinSpeed, while its parachute root swings with a decaying oscillation. Awake instantiates the
 * model under this object and adds hit volumes: a sphere on the parachute root and, when a
 * total-destroy explosion is set, a box on the lower dummy. OnHit scales damage by vulnerability
 * and, on death, picks an effect by the type of the first collider hit. Update then reports the
 * death once through MarkDestroy, and the fall speeds back up. Dropping below y = 0 removes the
 * object.
 */
using UnityEngine;

public class AIParatroop : AIBehaviour
{
	public	GameObject	Model = null;
	private	GameObject	_model = null;
	
	public  GameObject   DestroyExplosion = null;
	public  Explosion    TotalDestroyExplosion = null;
    public  BonusCrate   bonus = null;

	public	float	Accelaration = 20.0f;
	public	float	MinSpeed = 20.0f;
	public	float	StartSpeed = 40.0f;

    public string   EnemyID = string.Empty;

	/// <summary>
	/// Current fall speed along dirSpeed; reset to StartSpeed in Awake.
	/// </summary>
	private	float	_speed = 20.0f;
	private	Vector3	dirSpeed = Vector3.down;

    public float ExploisionMinDamage = 800.0f, ExploisionMaxDamage = 800.0f;

    public float ExploisionMinRange = 30.0f, ExploisionMaxRange = 30.0f;

	private	Transform	dummy_root = null;
	
	private	Transform	dummy_down = null;
	
	/// <summary>
	/// Flight time plus one second; starting at 1 keeps the 1/t² swing damping at no more than 1
	/// from the first frame.
	/// </summary>
	private	float	timeLife = 1.0f;
	private	float	MaxAngle = 90.0f;
	private	float	MinAngle = 70.0f;
	/// <summary>
	/// Swing amplitude in degrees, rolled once in Awake between MinAngle and MaxAngle.
	/// </summary>
	private	float	_angle = 70.0f;

	private	bool _destroyed = false;
	
	private	Animation	_anim;
	
	private void Awake()
	{
		if (Model != null)
		{
			_model = Instantiate(Model) as GameObject;
			if (_model != null)
			{
				_model.name += " - MODEL";
				_model.transform.parent = transform;
				_model.transform.localPosition = Vector3.zero;
			}
		}
		_anim = _model.GetComponent<Animation>();
		MaxHealth = _health = 100.0f;
		dummy_root = Utils.FindTransformRecursive(transform, "Dummy_parachute_root", true);
		if (dummy_root != null)
		{
			dummy_root.gameObject.layer = Const.EnemyLayer;
			// OnHit later treats a hit on this sphere as a parachute hit.
			SphereCollider sphereCollider = dummy_root.gameObject.AddComponent(typeof(SphereCollider)) as SphereCollider;
			if (sphereCollider != null)
			{
				sphereCollider.enabled = true;
				sphereCollider.radius = 2.0f;
			}
			Rigidbody rb = dummy_root.gameObject.AddComponent<Rigidbody>();
			if (rb != null)
			{
				// Kinematic, so the collider follows the animated dummy and physics does not move
				// it.
				rb.isKinematic = true;
				rb.useGravity = false;
			}
			// Links the child collider back to this unit's root object.
			RootResponder root = dummy_root.gameObject.AddComponent<RootResponder>();
			root.RootObject = gameObject;
		}
		if (TotalDestroyExplosion != null)
		{
			dummy_down = Utils.FindTransformRecursive(transform, "Dummy002", true);
			if (dummy_down != null)
			{
				dummy_down.gameObject.layer = Const.EnemyLayer;
				// OnHit treats a hit on this box as a body hit, which triggers the total-destroy
				// explosion.
				BoxCollider boxCollider = dummy_down.gameObject.AddComponent(typeof(BoxCollider)) as BoxCollider;
				if (boxCollider != null)
				{
					boxCollider.enabled = true;
					boxCollider.extents = new Vector3(1.0f, 2.0f, 1.0f);
				}
				Rigidbody rb = dummy_down.gameObject.AddComponent<Rigidbody>();
				if (rb != null)
				{
					rb.isKinematic = true;
				}
			}
		}
		_speed = StartSpeed;
		_angle = Random.Range(MinAngle, MaxAngle);
		_destroyed = false;
		
		SkinnedMeshRenderer[] skinnedMeshCollider = _model.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer smr in skinnedMeshCollider) {
			// Replaces each skinned mesh's local bounds with a fixed 10 x 10 x 20 box centred 5
			// units back along -z, which visibility culling then uses instead of the animated
			// pose.
			smr.localBounds = new Bounds(new Vector3(0.0f, 0.0f, -5.0f), new Vector3(10.0f, 10.0f, 20.0f));
		}
	}
	
	void Start()
	{
		if (_anim == null)
		{
			return;
		}
		AnimationState open = _anim["parachuteOpen"];
		AnimationState close = _anim["parachuteClose"];
		if (open != null)
		{
			open.speed = 2.0f;
		}
		_anim.cullingType = AnimationCullingType.AlwaysAnimate;
		_anim.enabled = false;
		_anim.enabled = true;
	}
	
	public void OnHit(HitDescriptor hitDescr)
	{
		if (_health <= 0.0f)
		{
			return;
		}
		// A hit type whose vulnerability flag is off gets OtherWeaponDamageMultiply; any other
		// type, including unlisted ones, gets VulnerabilityWeaponDamageMultiply. Explosion damage
		// is never scaled. XRAY is checked against PoisonVulnerability and TESLA against
		// StunVulnerability.
		if ((hitDescr.hitType == WeaponHitType.FLAMETHROWER && !FlameVulnerability) ||
			(hitDescr.hitType == WeaponHitType.FREEZE       && !FreezeVulnerability) ||
			(hitDescr.hitType == WeaponHitType.PSYCHO       && !PsychoVulnerability) ||
			(hitDescr.hitType == WeaponHitType.XRAY         && !PoisonVulnerability) ||
			(hitDescr.hitType == WeaponHitType.ANTI_GRAVITY && !AntiGravityVulnerability) ||
			(hitDescr.hitType == WeaponHitType.TESLA        && !StunVulnerability) ||
			(hitDescr.hitType == WeaponHitType.RAILGUN      && !RailVulnerability) ||
			(hitDescr.hitType == WeaponHitType.ANTI_TANK    && !AntitankVulnerability) ||
			(hitDescr.hitType == WeaponHitType.COMMON       && !StandardVulnerability))
		{
			hitDescr.damage = hitDescr.explosion ? hitDescr.damage : OtherWeaponDamageMultiply * hitDescr.damage;
		}
		else
		{
			hitDescr.damage = hitDescr.explosion ? hitDescr.damage : VulnerabilityWeaponDamageMultiply * hitDescr.damage;
		}

		// Health can go below zero; the check at the top ignores any hit after death.
		_health -= hitDescr.damage;
		
		if (_health <= 0.0f)
		{
			// With no collider to tell which part was hit, the parachute just closes and no effect
			// is spawned.
			if (hitDescr == null || hitDescr.colliders == null || hitDescr.colliders.Length <= 0)
			{
				_anim.Play("parachuteClose");
				return;
			}
			// The exact type of the first collider picks the effect: a sphere means the parachute
			// root was hit, a box means the lower dummy was hit.
			if (hitDescr.colliders[0].GetType() == typeof(SphereCollider))
			{
				if (DestroyExplosion != null)
				{
					GameObject parachuteExpl = Instantiate(DestroyExplosion, dummy_root.position, Quaternion.AngleAxis(-90.0f, Vector3.right)) as GameObject;
					parachuteExpl.transform.parent = dummy_root;
					parachuteExpl.AddComponent<DestroyerParticleSystem>();
				}
				_anim.Play("parachuteClose");
			}
			else if (hitDescr.colliders[0].GetType() == typeof(BoxCollider))
			{
				if (dummy_down != null && TotalDestroyExplosion != null)
				{
					// The blast uses the damage and range values set on this unit, for example by
					// the spawner's bomb crate, and is fired with Player as owner.
					Explosion expl = Instantiate(TotalDestroyExplosion, dummy_down.position, Quaternion.AngleAxis(-90.0f, Vector3.right)) as Explosion;
					if (expl)
					{
						SerializableProjectileLaunchParameters _params = new SerializableProjectileLaunchParameters();
						_params.Damage1 = ExploisionMinDamage;
						_params.Damage2 = ExploisionMaxDamage;
						_params.Range1 = ExploisionMinRange;
						_params.Range2 = ExploisionMaxRange;
						_params.Owner = WeaponOwner.Player;
						expl.transform.position = dummy_down.position;
						expl.Fire(_params);
					}
				}
				_anim.Play("parachuteClose");
			}
		}
	}

	void MarkDestroy()
	{
		// Update can reach this both on death and on falling below ground, so the flag makes
		// AIDied go out once.
		if (!_destroyed)
		{
			_destroyed = true;
			GameMessenger.Send(GameMessenger.Messages.AIDied, this);
			
			// Only killed units with this ID count as kills; one that falls out with health left
			// still sends AIDied but adds no kill.
			if (_health <= 0.0f && EnemyID == "EnemyParatroop") {
				GameStatistic.AddValue ("killed_paratroops", 1);
			}
		}
	}

	void Update()
	{
		if (_health <= 0.0f && !_destroyed)
		{
			MarkDestroy();
		}

		if (dummy_root != null)
		{
			// Passing below ground level ends the unit whether or not it was killed.
			if (dummy_root.position.y < 0.0f)
			{
				MarkDestroy();
				Destroy(gameObject);
				return;
			}
		}
		float dTime = Time.deltaTime;
		if (dTime < 0.0f)
		{
			return;
		}
		UpdateFly(dTime);
	}

	void UpdateFly(float dTime)
	{
		// While alive the unit slows toward MinSpeed: from 40 with Accelaration 20 it reaches 20
		// after one second. After death it speeds up at half that rate toward StartSpeed, taking
		// two seconds from 20 back to 40.
		if (!_destroyed)
		{
			if (_speed > MinSpeed)
			{
				_speed -= Accelaration * dTime;
				if (_speed < MinSpeed)
				{
					_speed = MinSpeed;
				}
			}
		}
		else
		{
			if (_speed < StartSpeed)
			{
				_speed += (Accelaration / 2.0f) * dTime;
				if (_speed > StartSpeed)
				{
					_speed = StartSpeed;
				}
			}
		}

		transform.position += dirSpeed * _speed * dTime;
		
		timeLife += dTime;
		// затухание углов качания, не меньше 0.1 от угла _angle
		float smooth = 1.0f / (timeLife * timeLife);
		if (smooth < 0.1f) { smooth = 0.1f; }
		float curAngle = _angle * Mathf.Sin(timeLife) * smooth;
        // The -90 degree offset about x is the rest orientation, and the swing is added around it.
        if (dummy_root != null) { dummy_root.rotation = Quaternion.AngleAxis(curAngle - 90.0f, Vector3.right); }
	}

    public override Vector3 PointThatEnemyWillAim()
    {
        return transform.position;
    }

    public override void Init(object initializer)
    {
        
    }
}
