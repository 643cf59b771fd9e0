/*
 * Drives the visible parts of an AI tank. Awake caches animation states, the turret, barrel and
 * machine-gun transforms and the track materials, and adds colliders; Start then adds a
 * RootResponder to every collider and sets the object layers. A rotation request (DoTowerIdle,
 * DoTowerLookAtTarget, DoMachinegunLookAtTarget) stores start and target rotations, a state, a
 * duration and a callback. LateUpdate then interpolates toward the target and calls the callback
 * once on arrival. Track speeds from SetTrackSpeed drive UV scrolling, wheel animation and armor
 * sway every LateUpdate. StartFreeze runs a shader ice fade, and LateUpdate does nothing while the
 * model is frozen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AITankModel : AIModel
{
	#region Editor Variables
	
	/// <summary>
	/// Degrees per second passed to CalculateWorkTime: a 90° turret turn at 15 takes 6 s; the idle
	/// speed is used only by DoTowerIdle.
	/// </summary>
	public float SpeedRotationYaw = 15.0f;
	public float SpeedRotationIdleYaw = 25.0f;
	/// <summary>
	/// Divides the fixed 5° machine-gun swing, so with 20 each swing lasts 0.25 s.
	/// </summary>
	public float MachinegunRotaionSpeed = 20.0f;
	/// <summary>
	/// Degree limit checked by MachinegunLackTarget.
	/// </summary>
	public int MaxMachinegunRotationAngle = 45;
    public string turretName = "rotation_turret";
    public string barrelName = "rotation_barrel";
    public string MachinegunHorTransformName = "machinegunl_control_hor";
    public string MachinegunVertTransformName = "machinegunl_control_vert";
	/// <summary>
	/// Scales UV scroll per second per unit of track speed; the wheel and armor factors scale
	/// animation speeds the same way.
	/// </summary>
	float KoefSpeedScroll = 0.6f;
	/// <summary>
	/// Persist between frames so the UV scroll accumulates; MoveTrack keeps them wrapped into [0,
	/// 1).
	/// </summary>
	Vector2 _offsetLeft = Vector2.zero;
	Vector2 _offsetRight = Vector2.zero;
	float KoefWheelSpeedScroll = 0.35f;
	float KoefArmorSpeed = 0.1f;
    public string TrackLeftName = "truck_left";
    public string TrackRightName = "truck_right";
	/// <summary>
	/// Substring matched against material names in CreateTrack.
	/// </summary>
	public string MaterialTrackName = "track";
	 
    /// <summary>
    /// Chooses which UV axis MoveTrack scrolls and whether positive track speed scrolls it up or
    /// down.
    /// </summary>
    public enum ETrackOffsetOrientation
    {
        ORIENTATION_X_UP = 0,
        ORIENTATION_X_DOWN = 1,
        ORIENTATION_Y_UP = 2,
        ORIENTATION_Y_DOWN = 3
    }

    public ETrackOffsetOrientation TrackOffsetOrientation = ETrackOffsetOrientation.ORIENTATION_X_UP;

	/// <summary>
	/// Clip names read in Awake; the eight directional ones fill _angleShots clockwise from
	/// forward, one per 45° sector used by DoShotGun.
	/// </summary>
	public string ShootBarrel = "shootBarrel";
	public string ShootForward = "shootForwardArmor";
	public string ShootForwardRight = "shootForwardRightArmor";
	public string ShootRight = "shootRightArmor";
	public string ShootBackRight = "shootBackRightArmor";
	public string ShootBack = "shootBackArmor";
	public string ShootBackLeft = "shootBackLeftArmor";
	public string ShootLeft = "shootLeftArmor";
	public string ShootForwardLeft = "shootForwardLeftArmor";

	/// <summary>
	/// Target rotations are built around these axes; ForwardTurret is the local turret-forward used
	/// to measure the current yaw.
	/// </summary>
	public Vector3 BarrelHorRotAxis = Vector3.up;
	public Vector3 BarrelVerRotAxis = Vector3.back;
	public Vector3 ForwardTurret = Vector3.forward;

	#endregion

	#region Animation

	/// <summary>
	/// Shared by the rotation requests and LateUpdate: each request resets _currentTime and sets
	/// _workTime, and LateUpdate advances and reads both.
	/// </summary>
	private AIAnimationEndedDelegate _onEndDelegate;
    private float _currentTime = 0;
    private float _workTime = 0;

	/// <summary>
	/// Clips are put on separate layers (left wheels 1, right wheels 2, armor 4, shots 8, start and
	/// stop 16) and disabled until used; a missing clip stays null and its later use is skipped.
	/// </summary>
	protected override void Awake()
    {
        base.Awake();

		_theAnimation = GetComponentInChildren<Animation>();
		_wheelsAnimRight = _theAnimation["driveForwardWheelsRight"];
		if( _wheelsAnimRight != null )
		{
			_wheelsAnimRight.layer = 2;
			_wheelsAnimRight.weight = 1.0f;
			_wheelsAnimRight.enabled = false;
		}
		_wheelsAnimLeft = _theAnimation["driveForwardWheelsLeft"];
		if( _wheelsAnimLeft != null )
		{
			_wheelsAnimLeft.layer = 1;
			_wheelsAnimLeft.weight = 1.0f;
			_wheelsAnimLeft.enabled = false;
		}
		_driveArmor = _theAnimation["driveArmor"];
		if( _driveArmor != null )
		{
			_driveArmor.layer = 4;
			_driveArmor.weight = 1.0f;
			_driveArmor.enabled = false;
		}

		// Получаем состояния анимации стрельбы в разных направлениях
		_shootBarrel = null;
		_shootBarrel = _theAnimation[ShootBarrel];
		// Slot order matters: DoShotGun indexes this array by yaw sector.
		_angleShots = new AnimationState[8];
		_angleShots[0] = _theAnimation[ShootForward];
		_angleShots[1] = _theAnimation[ShootForwardRight];
		_angleShots[2] = _theAnimation[ShootRight];
		_angleShots[3] = _theAnimation[ShootBackRight];
		_angleShots[4] = _theAnimation[ShootBack];
		_angleShots[5] = _theAnimation[ShootBackLeft];
		_angleShots[6] = _theAnimation[ShootLeft];
		_angleShots[7] = _theAnimation[ShootForwardLeft];
		foreach( AnimationState a in _angleShots )
		{
			if( a == null )
				continue;

			a.layer = 8;
			a.weight = 1.0f;
			a.blendMode = AnimationBlendMode.Additive;
			a.enabled = false;
		}
		_startMove = _theAnimation["startDriveArmor"];
		if( _startMove != null )
		{
			_startMove.layer = 16;
			_startMove.weight = 1.0f;
			_startMove.blendMode = AnimationBlendMode.Additive;
			_startMove.enabled = false;
		}
		_endMove = _theAnimation["stopDriveArmor"];
		if( _endMove != null )
		{
			_endMove.layer = 16;
			_endMove.weight = 1.0f;
			_endMove.blendMode = AnimationBlendMode.Additive;
			_endMove.enabled = false;
		}

        // Looked up by name under the tank; _tower and _barrel are null-checked in LateUpdate and
        // DoTowerIdle.
        _tower = Utils.FindTransform(transform, turretName);
        _barrel = Utils.FindTransform(transform, barrelName);
        _machinegunHor = Utils.FindTransform(transform, MachinegunHorTransformName);
		_machinegunVer = Utils.FindTransform(transform, MachinegunVertTransformName);

        _state = TankModelState.TankModelIdle;
		_onEndDelegate = null;

		// Runs in Awake so the colliders exist before Start adds RootResponder to every collider.
		ConstructPhysics();
		CreateColliders(transform);
    }

	public List<string> ColliderNames;

	/// <summary>
	/// For each name found under the tank, adds a kinematic Rigidbody without gravity and a convex
	/// MeshCollider. Names that are not found are skipped.
	/// </summary>
	public void CreateColliders(Transform trans)
	{
		if( trans == null )
			return;
		
		foreach (string name in ColliderNames)
		{
			Transform res = Utils.FindTransform(trans, name);
			if (res != null)
			{
				Rigidbody r = res.gameObject.AddComponent<Rigidbody>();
				if (r != null){
					r.useGravity = false;
					r.isKinematic = true;
				}

                MeshCollider m = res.gameObject.AddComponent<MeshCollider>();
				if (m != null) 
				{
					m.convex = true;
					// Parts named with "collider" lose their MeshRenderer, so they take part in
					// collision but are not drawn.
					if(name.Contains("collider"))
					{
						MeshRenderer mr = res.GetComponent<MeshRenderer>();
						Destroy(mr);
					}
				}


			}
		}
	}

	protected virtual void Start()
	{
		// Includes inactive children, so disabled parts also get a RootResponder pointing at this
		// root object.
		var colliders = GetComponentsInChildren<Collider>(true);

		RootResponder resp = null;

		foreach (var col in colliders) 
		{
			resp = col.gameObject.AddComponent<RootResponder>();
			resp.RootObject = this.gameObject;
		}

		// выставляем всем детям слои в зависимости от того эта машина свой или чужой
		var parentBehaviour = GetComponent<AIBehaviour>();
		if (parentBehaviour != null)
		{
			// выставляем всем дочерним объектам такой же слой чтобы корректно отрабатывали коллайдеры
			ApplyLayer(parentBehaviour.Ally? Const.AllyLayer : Const.EnemyTankLayer);
		}
	}

    protected virtual void LateUpdate()
    {
		// Paused time or an active freeze leaves the rotations and track animation untouched for
		// this frame.
		if( Time.deltaTime <= 0.0f )
			return;
		
		if( _freezed )
			return;
		
        _currentTime += Time.deltaTime;

        float t = 0f;
        bool end = false;
		// Progress t = _currentTime / _workTime, clamped to 1: with a 2 s work time, 0.5 s in
		// gives t = 0.25. A zero work time (start equals target) ends on the first frame with t at
		// 0.
		if (_workTime > 0)
		{
			t = _currentTime / _workTime;
	        if (t >= 1f)
	        {
	            t = 1f;
	            end = true;
	        }
		} 
		else
		{
			end = true;
		}
		
		if (_state == TankModelState.TankModelRotateTowerToTarget)
        {
            if (_tower != null)
            {
                _tower.localRotation = Quaternion.Lerp(_startTowerRotation, _targetTowerRotation, t);
            }
			if (_barrel)
            {
                _barrel.localRotation = Quaternion.Lerp(_startBarrelRotation, _targetBarrelRotation, t);
            }
            if (end)
            {
                // State returns to idle before the callback runs, so the callback can start the
                // next rotation without it being overwritten.
                _state = TankModelState.TankModelIdle;
                _onEndDelegate();
            }
        }
		else if (_state == TankModelState.TankModelRotatingMachinegunToTarget)
		{
            _machinegunHor.localRotation = Quaternion.Lerp(_startMachinegunHorRotation, _targetMachinegunHorRotation, t);
            _machinegunVer.localRotation = Quaternion.Lerp(_startMachinegunVerRotation, _targetMachinegunVerRotation, t);
			
			if (end)
            {
                _state = TankModelState.TankModelIdle;
                _onEndDelegate();
            }

		}

		// Анимация
		MoveTrack(_wheelsAnimRight, _speedRightTrack, ref _offsetRight, _trackRightMaterial);
		MoveTrack(_wheelsAnimLeft, _speedLeftTrack, ref _offsetLeft, _trackLeftMaterial);
		// Колышущаяся броня во время езды
		if( _driveArmor != null )
		{
			if( !Mathf.Approximately(_speedLeftTrack, 0.0f) ||
				!Mathf.Approximately(_speedRightTrack, 0.0f) )
			{
				_driveArmor.enabled = true;
				// Sway speed is KoefArmorSpeed times the mean absolute track speed: 0.1 × (4 + 2)
				// / 2 = 0.3.
				_driveArmor.speed = KoefArmorSpeed*(Mathf.Abs(_speedLeftTrack)+Mathf.Abs(_speedRightTrack))/2.0f;
			}
			else
			{
				// Сбрасывается в ноль в конце анимации, чтобы не заплясала.
				_driveArmor.time = 0;
				_driveArmor.enabled = false;
			}
		}
    }

	/// <summary>
	/// A non-zero speed scrolls one UV axis by deltaTime × 0.6 × speed: 0.02 s at speed 5 gives
	/// 0.06 per frame. Mathf.Repeat then wraps the value, so 0.95 + 0.1 becomes 0.05. The wheel
	/// clip plays at 0.35 × speed, and a negative speed gives a negative clip speed. Zero speed
	/// disables the clip and leaves the UV offset where it stopped.
	/// </summary>
	void MoveTrack(AnimationState animState, float speedTrack, ref Vector2 offset, Material trackMaterial)
	{
		// Анимация
		if( speedTrack != 0.0f )
		{
			if( trackMaterial != null )
			{
				// Scroll UV текстуры гусеницы
				if (TrackOffsetOrientation == ETrackOffsetOrientation.ORIENTATION_X_UP ||
					TrackOffsetOrientation == ETrackOffsetOrientation.ORIENTATION_X_DOWN)
				{
                
				    offset.x += Time.deltaTime * KoefSpeedScroll * speedTrack * (TrackOffsetOrientation == ETrackOffsetOrientation.ORIENTATION_X_UP ? 1.0f : -1.0f);
				    offset.x = Mathf.Repeat (offset.x, 1.0f);
				}

			    if (TrackOffsetOrientation == ETrackOffsetOrientation.ORIENTATION_Y_UP ||
				    TrackOffsetOrientation == ETrackOffsetOrientation.ORIENTATION_Y_DOWN)
			    {
				    offset.y += Time.deltaTime * KoefSpeedScroll * speedTrack * (TrackOffsetOrientation == ETrackOffsetOrientation.ORIENTATION_Y_UP ? 1.0f : -1.0f);
				    offset.y = Mathf.Repeat (offset.y, 1.0f);
			    }

			    // The offset is passed by ref, so the stored _offsetLeft or _offsetRight keeps the
			    // new value for the next frame.
			    trackMaterial.mainTextureOffset = offset;
			}
			if( animState != null )
			{
				animState.enabled = true;
				animState.speed = KoefWheelSpeedScroll*speedTrack;
			}
		}
		else if( animState != null )
		{
			animState.enabled = false;
		}
	}
	#endregion
    #region Collider

    /// <summary>
    /// Left empty; this model's colliders are added by CreateColliders from Awake.
    /// </summary>
    protected override void ConstructCollider()
    {
    }

    public Transform BarrelTransform
    {
        get { return _barrel; }
    }

    public Vector3 BarrelDirection
    {
        // The barrel's red (right) axis is treated as its firing direction, while the machine gun
        // below uses its forward axis.
        get { return _barrel.right; }
    }

	public Transform MachinegunTransform
	{
		get { return _machinegunVer; }
	}

	public Vector3 MachinegunDirection
	{
		get { return _machinegunVer.forward; }
	}
	
	public Vector3 MachinegunDirectionRight
	{
		// Transform.right is already in world space, so it is returned as it is.
		get { return _machinegunVer.right; }
	}

    #endregion

    #region Control Methods
	
	public enum TankModelState
    {
        TankModelIdle,
        TankModelRotatingMachinegunToTarget,
        TankModelRotateTowerToTarget,
		TankModelRotatingTowerToFixTarget
    }

    /// <summary>
    /// Targets the identity local rotation for both turret and barrel. Duration is the larger angle
    /// divided by the idle speed: turret at 50° and barrel at 10° give max(50/25, 10/25) = 2 s.
    /// </summary>
    public void DoTowerIdle(AIAnimationEndedDelegate onEndDelegate)
    {
        _onEndDelegate = onEndDelegate;
        _state = TankModelState.TankModelRotateTowerToTarget;
        _targetTowerRotation = Quaternion.identity;
        _targetBarrelRotation = Quaternion.identity;
        if (_tower != null)
        {
            _startTowerRotation = _tower.localRotation;
        }
        if (_barrel != null)
        {
            _startBarrelRotation = _barrel.localRotation;
        }
        _currentTime = 0;
        CalculateWorkTime(SpeedRotationIdleYaw);
    }

	/// <summary>
	/// Поворотить башню без анимации по горизонтали на заданный угол.
	/// </summary>
	public void AddTowerYawAngle(float angle)
	{
		// Applied at once and not recorded as a start rotation, so a turret rotation running in
		// LateUpdate overwrites it on the next frame.
		_tower.transform.RotateAroundLocal(Vector3.up,angle);
	}

	/// <summary>
	/// Рассчитаем вермя работы анимации в зависимости от скорости.
	/// </summary>
	/// <param name="speed">Скорость градусов в секунду.</param>
	void CalculateWorkTime(float speed)
	{
		float time1 = Quaternion.Angle(_startTowerRotation, _targetTowerRotation);
		time1 /= speed;
		float time2 = Quaternion.Angle(_startBarrelRotation, _targetBarrelRotation);
		time2 /= speed;
		// The larger time is used because turret and barrel share one t, so both arrive together:
		// 30° and 6° at 15 °/s give 2 s.
		_workTime = time1 > time2 ? time1 : time2;
	}

	/// <summary>
	/// Calculates axis of rotation by known aim point. 
	/// Rotates machine's tower and caliber.
	/// </summary>
	public void DoTowerLookAtTarget(Vector3 target, AIAnimationEndedDelegate onEndDelegate)
	{
		_onEndDelegate = onEndDelegate;
		_state = TankModelState.TankModelRotateTowerToTarget;
		_rotationAimTarget = target;

		// Multiplying by the matrix converts the Vector3 to a Vector4 with w = 0, so only rotation
		// and scale apply. The angle is measured from the hull's forward, so the result is an
		// absolute local yaw rather than an increment.
		Vector3 currentTowerDirection = transform.localToWorldMatrix*ForwardTurret;
		Vector3 towerTargetDirection = _rotationAimTarget - _barrel.position;
		currentTowerDirection.y = 0;
		towerTargetDirection.y = 0;
		float towerAngle = Vector3.Angle(currentTowerDirection, towerTargetDirection);
		
		// Vector3.Angle is unsigned, so the cross product's y gives the side. With hull forward
		// +Z, a target at +X gives y = 1 (+90°), and a target at −X gives −90°.
		if( Vector3.Cross(currentTowerDirection, towerTargetDirection).y < 0 )
		{
			towerAngle = -towerAngle;
		}
		_targetTowerRotation = Quaternion.AngleAxis(towerAngle, BarrelHorRotAxis);
		_startTowerRotation = _tower.localRotation;
		
		// The pitch is the angle between the aim vector and its horizontal projection, an unsigned
		// elevation of 0 to 90°: a target 10 up and 10 away gives 45°.
		currentTowerDirection = _rotationAimTarget - _barrel.position;
		towerTargetDirection = currentTowerDirection;
		currentTowerDirection.y = 0;
		towerAngle = Vector3.Angle(currentTowerDirection, towerTargetDirection);
		_targetBarrelRotation = Quaternion.AngleAxis(towerAngle, BarrelVerRotAxis);
		_startBarrelRotation = _barrel.localRotation;

		_currentTime = 0;
		CalculateWorkTime(SpeedRotationYaw);
	}
	
	/// <summary>
	/// Calculates axis of rotation by known aim point. 
	/// Rotates machine's gun.
	/// </summary>
	public void DoMachinegunLookAtTarget(Vector3 target, AIAnimationEndedDelegate onEndDelegate)
	{
		_onEndDelegate = onEndDelegate;
		_state = TankModelState.TankModelRotatingMachinegunToTarget;
		_rotationAimTarget = target;

		Vector3 horDir = _machinegunHor.forward;
		horDir.y = 0;
		Vector3 targetDir = _rotationAimTarget - _machinegunHor.position;
		targetDir.y = 0;
		
		// The horizontal target is a fixed ±5° about up, not toward the aim point. Its sign is
		// opposite to the sign of the current quaternion's y component, so each call swings to the
		// other side.
		float machinegunAngle = _machinegunHor.localRotation.y < 0 ? 5f : -5f;

		_targetMachinegunHorRotation = Quaternion.AngleAxis(
			machinegunAngle, 
			Vector3.up);
		_startMachinegunHorRotation = _machinegunHor.localRotation;


		horDir = _rotationAimTarget - _machinegunHor.position;
		// Vertical angle is 1.5 times the elevation and is negative for targets below: a 30°
		// elevation gives 45°.
		float angleVert = 1.5f * Vector3.Angle(horDir, targetDir) * (Vector3.Dot(horDir, Vector3.up) < 0 ? -1 : 1);
		 
		_targetMachinegunVerRotation = Quaternion.AngleAxis(
			angleVert, 
			Vector3.forward);
		_startMachinegunVerRotation = _machinegunVer.localRotation;
		
		_currentTime = 0;
		_workTime = Mathf.Abs(machinegunAngle) / MachinegunRotaionSpeed;
	}
	
	/// <summary>
	/// Ends any rotation where it currently is, without calling the stored callback.
	/// </summary>
	public void StopAll()
	{
		_state = TankModelState.TankModelIdle;
	}

	/// <summary>
	/// If both renderers exist, the skinned one's materials win. Renderer.materials returns
	/// per-renderer instances, so scrolling affects only this tank. If no name matches, the ref
	/// stays unchanged and MoveTrack skips UV scrolling.
	/// </summary>
	private void CreateTrack(string transformName, ref Material material)
	{
		Transform wheel = Utils.FindTransform(transform, transformName);
		
		if (wheel != null)
		{
			Material[] materials = null;
			MeshRenderer meshRenderer = wheel.GetComponent<MeshRenderer>();
			if (meshRenderer != null)
			{
				materials = meshRenderer.materials;
			}
			SkinnedMeshRenderer skinRenderer = wheel.GetComponent<SkinnedMeshRenderer>();
			if (skinRenderer != null)
			{
				materials = skinRenderer.materials;
			}
			if (materials != null)
			{
				foreach (Material mat in materials)
				{
					if (mat.name.Contains(MaterialTrackName))
					{
						material = mat;
						break;
					}
				}
			}
		}
	}

	#endregion
	#region Variables

	Transform _tower;
	Transform _barrel;
	Transform _machinegunHor;
	Transform _machinegunVer;

	Vector3 _rotationAimTarget;
	/// <summary>
	/// Start and target pairs are filled by the Do* methods and interpolated in LateUpdate with the
	/// same t.
	/// </summary>
	Quaternion _startTowerRotation;
	Quaternion _startBarrelRotation;
	Quaternion _startMachinegunHorRotation;
	Quaternion _startMachinegunVerRotation;

	Quaternion _targetTowerRotation;
	Quaternion _targetBarrelRotation;
	Quaternion _targetMachinegunHorRotation;
	Quaternion _targetMachinegunVerRotation;

	Material _trackLeftMaterial = null;
	Material _trackRightMaterial = null;
	/// <summary>
	/// Set by SetTrackSpeed; the sign gives the scroll and playback direction, and zero stops the
	/// track.
	/// </summary>
	float _speedLeftTrack = 0;
	float _speedRightTrack = 0;

	TankModelState _state;
	
	#endregion

	#region Mecanim

	Animation _theAnimation;

	AnimationState _wheelsAnimLeft;
	AnimationState _wheelsAnimRight;
	AnimationState _driveArmor;
	AnimationState _shootBarrel;
	AnimationState[] _angleShots;
	AnimationState _startMove;
	AnimationState _endMove;
	
	#endregion  

	#region Test

	/// <summary>
	/// Only looks up the two track materials; no physics objects are created here.
	/// </summary>
	private void ConstructPhysics()
	{
		CreateTrack(TrackLeftName, ref _trackLeftMaterial);
		CreateTrack(TrackRightName, ref _trackRightMaterial);

	}

	#region Freeze
	/// <summary>
	/// Set by the freeze coroutine and cleared by EndFreeze; while set, LateUpdate returns early.
	/// </summary>
	bool _freezed = false;

	/// <summary>
	/// Switches every renderer material that has _IceAmount to the ICE_ENABLED keyword, then ramps
	/// the amount up at 3 per second and writes its square: after 0.2 s, 0.6 is written as 0.36. It
	/// then polls every 0.1 s until EndFreeze, ramps back down and restores ICE_DISABLED. An
	/// EndFreeze during the ramp-up skips the wait, so the ramp-down follows at once.
	/// </summary>
	IEnumerator ShowFreezeReaction()
	{
		_freezed = true;

		List<Material> objectsThatShowFreeze = new List <Material>();

		foreach(var rend in GetComponentsInChildren<Renderer>())
		{
			if(rend.material != null && rend.material.HasProperty("_IceAmount"))
			{
				objectsThatShowFreeze.Add(rend.material);

				var materialKeywords = new List<string>(rend.material.shaderKeywords);

				materialKeywords.Add("ICE_ENABLED");
				materialKeywords.Remove("ICE_DISABLED");
				rend.material.shaderKeywords = materialKeywords.ToArray();

			}
		}

		float freezeAmount = 0;

		float FREEZE_SPEED = 3.0f;

		while(freezeAmount < 1.0f)
		{
			freezeAmount += Time.deltaTime * FREEZE_SPEED;

			foreach(var mat in objectsThatShowFreeze)
			{
				if (mat != null) mat.SetFloat("_IceAmount", freezeAmount * freezeAmount);
			}	

			yield return new WaitForEndOfFrame();
		}

		while(_freezed)
		{
			yield return new WaitForSeconds(0.1f);
		}


		while(freezeAmount > 0)
		{
			freezeAmount -= Time.deltaTime * FREEZE_SPEED;
			foreach(var mat in objectsThatShowFreeze)
			{
                if (mat != null) mat.SetFloat("_IceAmount", freezeAmount * freezeAmount);
			}	
			
			yield return new WaitForEndOfFrame();
		}
		
		foreach(var mat in objectsThatShowFreeze)
		{
            if (mat != null)
            {
                var materialKeywords = new List<string>(mat.shaderKeywords);

                materialKeywords.Remove("ICE_ENABLED");
                materialKeywords.Add("ICE_DISABLED");
                mat.shaderKeywords = materialKeywords.ToArray();
            }
		}

		objectsThatShowFreeze = null;
		_freezed = false;
	}

	public void StartFreeze()
	{
		StartCoroutine(ShowFreezeReaction());
		// Zeroes the track speeds, so after thawing the tracks stay still until SetTrackSpeed is
		// called again.
		SetTrackSpeed(0, 0);
	}

	/// <summary>
	/// Остановка основного корутина.
	/// </summary>
	public void EndFreeze()
	{
		_freezed = false;
	}

	#endregion
	/// <summary>
	/// Read on each LateUpdate by MoveTrack and the armor sway.
	/// </summary>
	public void SetTrackSpeed(float speedLeftTrack, float speedRightTrack)
	{
		_speedLeftTrack = speedLeftTrack;
		_speedRightTrack = speedRightTrack;
	}

	public void DoShotGun()
	{
		if( _angleShots == null ) return;

		// Adding 22.5 centres each 45° sector on its direction: yaw 100 gives 122.5 and index 2
		// (right), and yaw 350 wraps to 12.6 and index 0. Repeat at 359.9 keeps the index at most
		// 7.
		float angle = Mathf.Repeat(_tower.localRotation.eulerAngles.y + 22.5f,359.9f);
		int i = (int)(angle/45.0f);
		if( i >= 0 && i < _angleShots.Length && _angleShots[i] != null )
		{
			// The directional clip cross-fades in over 0.2 s, and the barrel recoil clip blends on
			// top of it.
			_theAnimation.CrossFade( _angleShots[i].name, 0.2f );
		}
		if( _shootBarrel != null )
		{
			_theAnimation.Blend( _shootBarrel.name );
		}
	}

	public void DoStartMove()
	{
		if( _startMove == null ) return;
		
		// Plays the additive start clip and does nothing when the clip is missing.
		_theAnimation.Play( _startMove.name );
	}
	
	public void DoEndMove()
	{
		if( _endMove == null ) return;
		
		_theAnimation.Play( _endMove.name );
	}
	
	public void DoIdle()
	{
		// Stops every clip on the Animation component at once.
		_theAnimation.Stop();
	}

	/// <summary>
	/// Returns true when the flattened direction to the target is more than
	/// MaxMachinegunRotationAngle from the machine gun's right axis: with the default of 45, a
	/// target 60° off gives true.
	/// </summary>
	public bool MachinegunLackTarget(Vector3 target)
	{
		Vector3 targetDirection = target;
		Vector3 horDir = targetDirection - _machinegunHor.position;
		horDir.y = 0;
		float angle = Vector3.Angle(_machinegunHor.right, horDir);
		return angle > MaxMachinegunRotationAngle;
	}
    #endregion
}
