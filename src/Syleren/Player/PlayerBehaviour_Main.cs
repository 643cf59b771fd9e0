namespace Syleren.Player
{
	using UnityEngine;

	/// <summary>
	/// What the player states drive: the vantage point held, the looking transform that aims the
	/// camera (yaw and pitch around the vantage point's facing, within the aiming limits), the
	/// camera bindings, running along the level's run path inside its borders, obstacle detection
	/// ahead, and turning the model toward where it moves or aims.
	/// </summary>
	public abstract class PlayerBehaviour_Main : MonoBehaviour
	{
		/// <summary>
		/// The binding last given to the camera, so a state can restore it after a temporary one.
		/// </summary>
		public static CameraBinding _lastCameraBinding;

		public PlayerAnimatedModel _theModel;
		public bool _haveCurrenValue;

		PlayerBehaviour_Parameters _params;
		RootMotionSynchronizer _rootMotion;
		Transform _lookingTransform;
		Quaternion _lookingBase = Quaternion.identity;
		float _yaw;
		float _pitch;
		float _returnSpeed;
		Vector3 _modelLookDirection;
		Vector3 _modelTargetDirection;
		float _modelLag;
		float _dodgeRealTime;
		float _smoothStrafe;
		ObstacleTrigger[] _obstacles;
		Trajectory _runPathTrajectory;
		ITrajectoryMover _runPath;
		protected bool _needChangeWeapon;

		public VantagePoint CurrentVP { get; protected set; }
		public float RunningSpeed { get; set; }
		public bool FriendlyFire { get; set; }
		public bool NeedFreezeEndlessMultiplier { get; set; }
		public float DodgeTapTime { get; private set; }

		public abstract bool ReadyToChanngeCover { get; }

		public PlayerBehaviour_Parameters Params
		{
			get
			{
				if (_params == null)
					_params = GetComponent<PlayerBehaviour_Parameters>();
				return _params;
			}
		}

		protected virtual void Awake()
		{
			_lookingTransform = Utils.FindTransform(transform, "Looking");
			if (_lookingTransform == null)
			{
				_lookingTransform = new GameObject("Looking").transform;
				_lookingTransform.parent = transform;
				_lookingTransform.localPosition = Vector3.up * 1.5f;
			}
			_rootMotion = GetComponent<RootMotionSynchronizer>();
			if (_rootMotion == null)
				_rootMotion = gameObject.AddComponent<RootMotionSynchronizer>();
			_obstacles = FindObjectsOfType(typeof(ObstacleTrigger)) as ObstacleTrigger[];
		}

		// The model is made by the player root after this component wakes.
		protected virtual void OnEnable()
		{
			if (_theModel == null)
				_theModel = GetComponentInChildren<PlayerAnimatedModel>();
		}

		protected virtual void Update()
		{
			if (GameInput.GetButtonDown(GameInput.Buttons.TapAnywhere))
			{
				DodgeTapTime = Mathf.Max(0.001f, Time.realtimeSinceStartup - _dodgeRealTime);
				// The dodge tutorial step waits for a dodge to raise this count.
				GameStatistic.AddValue("tut_need_jump_counter", 1);
			}
			if (_returnSpeed > 0f)
			{
				float step = _returnSpeed * Mathf.Rad2Deg * Time.deltaTime;
				_yaw = Mathf.MoveTowards(_yaw, 0f, step);
				_pitch = Mathf.MoveTowards(_pitch, 0f, step);
				ApplyLooking();
				if (_yaw == 0f && _pitch == 0f)
					_returnSpeed = 0f;
			}
		}

		/// <summary>
		/// Set while a dodge warning shows; a new warning after a pause forgets an earlier tap.
		/// </summary>
		public float DodgeRealTime
		{
			get { return _dodgeRealTime; }
			set
			{
				if (value - _dodgeRealTime > 0.5f)
					DodgeTapTime = 0f;
				_dodgeRealTime = value;
			}
		}

		public Vector3 OffsetRootMotion
		{
			get { return _rootMotion != null ? _rootMotion.Offset : Vector3.zero; }
		}

		public Vector3 DeltaOffsetRootMotion
		{
			get { return _rootMotion != null ? _rootMotion.Delta : Vector3.zero; }
		}

		#region Vantage points

		public void OccupyVantagePoint(VantagePoint vp, bool inCover)
		{
			CurrentVP = vp;
			if (vp == null)
				return;
			if (_theModel != null)
				transform.position = _theModel.GetTargtePosition(vp, inCover);
			SetLookingTransformRotation(vp.transform.rotation);
			GameMessenger.Send(GameMessenger.Messages.PlayerOccupiedVantagePoint, vp);
		}

		/// <summary>
		/// Arriving at a point that faces away from the way there needs a half turn.
		/// </summary>
		public ETypeDirectionEnter CheckEnterType(VantagePoint target)
		{
			Vector3 way = target.transform.position - transform.position;
			return Vector3.Dot(way, target.transform.forward) < 0f
				? ETypeDirectionEnter.ENTER_ROTATION_180
				: ETypeDirectionEnter.ENTER_NONE_ROTATION;
		}

		#endregion

		#region Looking and camera

		public Transform CameraPositionBind
		{
			get
			{
				return _lastCameraBinding != null && _lastCameraBinding.Positioning.bindPositionTransform != null
					? _lastCameraBinding.Positioning.bindPositionTransform : _lookingTransform;
			}
		}

		public Transform CameraTargetBind
		{
			get
			{
				if (_lastCameraBinding != null && _lastCameraBinding.Positioning.bindTargetTransform != null)
					return _lastCameraBinding.Positioning.bindTargetTransform;
				return _lookingTransform;
			}
		}

		public Quaternion GetLookingTransformRotation()
		{
			return _lookingTransform.rotation;
		}

		/// <summary>
		/// Makes rotation the new facing that aiming turns around.
		/// </summary>
		public void SetLookingTransformRotation(Quaternion rotation)
		{
			_lookingBase = Quaternion.Euler(0f, rotation.eulerAngles.y, 0f);
			_yaw = 0f;
			_pitch = 0f;
			_returnSpeed = 0f;
			ApplyLooking();
		}

		/// <summary>
		/// Turns the aim by degrees, within the aiming limits around the facing.
		/// </summary>
		public void ChangeLookingTransformRotation(float deltaYaw, float deltaPitch)
		{
			AimingParameters p = Params.AimingParameters;
			_returnSpeed = 0f;
			_yaw = Mathf.Clamp(_yaw + deltaYaw, -p.CameraHorizontalAngle, p.CameraHorizontalAngle);
			_pitch = Mathf.Clamp(_pitch + deltaPitch, -p.CameraVerticalDownAngle, p.CameraVerticalUpAngle);
			ApplyLooking();
		}

		/// <summary>
		/// Turns the aim back to the facing at speed radians per second.
		/// </summary>
		public void GoToDefaultLookingTransformRotation(float speed)
		{
			_returnSpeed = speed;
		}

		void ApplyLooking()
		{
			_lookingTransform.rotation = _lookingBase * Quaternion.Euler(-_pitch, _yaw, 0f);
		}

		public void BindCamera(CameraBinding binding)
		{
			if (binding == null)
				return;
			BindCamera(binding, binding.Positioning.bordersBounce);
		}

		public void BindCamera(CameraBinding binding, bool bordersBounce)
		{
			if (binding == null)
				return;
			_lastCameraBinding = binding;
			binding.Positioning.bordersBounce = bordersBounce;
			CameraRoot.BindCamera(binding.Positioning);
			CameraRoot.BindCameraFOV(binding.FOV);
		}

		public bool CameraBorderBounce()
		{
			return CameraBorderBounce(true);
		}

		/// <summary>
		/// Whether the camera keeps out of the scenery: the level's camera collision mode, and for
		/// binding-based levels what the binding asks.
		/// </summary>
		public bool CameraBorderBounce(bool wanted)
		{
			LevelBuilderUtility.LevelDescription level = LevelRoot.LoadedLevelDescription;
			return CameraRoot.NeedBounce(level == null ? CameraCollisionModeEnum.BindingBased : level.cameraCollisionMode, wanted);
		}

		public void EnableScope(bool enable)
		{
			Singleton.SoundManager.PlaySound(enable ? SoundManager.SOUND_SCOPE_IN : SoundManager.SOUND_SCOPE_OUT);
			GameMessenger.Send(enable ? GameMessenger.Messages.PlayerEnterScope : GameMessenger.Messages.PlayerLeaveScope);
		}

		/// <summary>
		/// True when the nearest thing under the crosshair is an ally.
		/// </summary>
		public bool IsAimingFriend()
		{
			if (!CameraRoot.Exists)
				return false;
			Ray ray = CameraRoot.ScreenCenterRay;
			RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, ~(1 << Const.PlayerLayer));
			RaycastHit hit;
			return Utils.ClosestRayCastHit(ray.origin, hits, false, out hit) && hit.collider.gameObject.layer == Const.AllyLayer;
		}

		/// <summary>
		/// A weapon change asked from outside is taken once.
		/// </summary>
		public bool CheckNeedChangeWeapon()
		{
			bool need = _needChangeWeapon;
			_needChangeWeapon = false;
			return need;
		}

		#endregion

		#region Running

		// The running states ask for the run path every frame, so its mover is made once per path.
		ITrajectoryMover RunPath
		{
			get
			{
				Trajectory trajectory = LevelRoot.RunDirection;
				if (!ReferenceEquals(trajectory, _runPathTrajectory))
				{
					_runPathTrajectory = trajectory;
					_runPath = trajectory != null ? trajectory.GetTrajectoryMovier() : null;
				}
				return _runPath;
			}
		}

		public Vector3 CalculateForwardMoveDirection()
		{
			ITrajectoryMover path = RunPath;
			Vector3 direction = path != null ? path.Tangent(transform.position) : transform.forward;
			direction.y = 0f;
			return direction.normalized;
		}

		public Vector3 RightMoveDirection(Vector3 forward)
		{
			return Vector3.Cross(Vector3.up, forward).normalized;
		}

		/// <summary>
		/// Speeds up to full running speed going straight; strafing slows to the minimum.
		/// </summary>
		public void UpdateRunningSpeed(float strafing)
		{
			RunningParameters p = Params.RunningParameters;
			float target = strafing != 0f ? p.MinSpeedForward : p.MaxSpeedForward;
			RunningSpeed = Mathf.MoveTowards(RunningSpeed, target, p.Acceleration * Time.deltaTime);
		}

		/// <summary>
		/// Distance along the run path to point, negative when it is behind.
		/// </summary>
		public float RunDistance(Vector3 point)
		{
			ITrajectoryMover path = RunPath;
			return path != null ? path.LengthPointToPoint(transform.position, point) : Vector3.Distance(transform.position, point);
		}

		/// <summary>
		/// Keeps point within the run corridor around the run path; true when it had to be moved.
		/// </summary>
		public bool ClampPointWithinBorders(ref Vector3 point)
		{
			ITrajectoryMover path = RunPath;
			if (path == null)
				return false;
			Vector3 nearest = path.GetNearestPoint(point);
			Vector3 side = point - nearest;
			side.y = 0f;
			float half = Params.RunningParameters.BordersHalfWidth;
			if (side.magnitude <= half)
				return false;
			point = new Vector3(nearest.x, point.y, nearest.z) + side.normalized * half;
			return true;
		}

		/// <summary>
		/// The running camera follows the run direction, leaning a little into a strafe.
		/// </summary>
		public void RunningSmoothCameraPosition(float strafing, Vector3 direction)
		{
			if (direction.sqrMagnitude <= 0f)
				return;
			if (!_haveCurrenValue)
			{
				_smoothStrafe = strafing;
				_haveCurrenValue = true;
			}
			_smoothStrafe = Mathf.Lerp(_smoothStrafe, strafing, Mathf.Clamp01(5f * Time.deltaTime));
			Quaternion target = Quaternion.LookRotation(direction) * Quaternion.Euler(0f, 5f * _smoothStrafe, 0f);
			_lookingBase = Quaternion.Slerp(_lookingBase, target, Mathf.Clamp01(5f * Time.deltaTime));
			_yaw = _pitch = 0f;
			ApplyLooking();
		}

		public ObstacleTrigger DetectObstacleAtDistance(float distance, Vector3 direction)
		{
			return DetectObstacleCollision(transform.position, transform.position + direction.normalized * distance);
		}

		/// <summary>
		/// The first obstacle whose collider bounds, seen from above, hold a point of the segment.
		/// </summary>
		public ObstacleTrigger DetectObstacleCollision(Vector3 from, Vector3 to)
		{
			if (_obstacles == null)
				return null;
			int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(from, to) / 0.25f));
			for (int i = 0; i <= steps; i++)
			{
				Vector3 p = Vector3.Lerp(from, to, (float)i / steps);
				foreach (ObstacleTrigger obstacle in _obstacles)
				{
					if (obstacle == null || !obstacle.gameObject.activeInHierarchy)
						continue;
					Collider c = obstacle.GetComponent<Collider>();
					if (c == null)
						continue;
					Bounds b = c.bounds;
					if (b.Contains(new Vector3(p.x, b.center.y, p.z)))
						return obstacle;
				}
			}
			return null;
		}

		#endregion

		#region Model

		public void UpdateModelLookDirection(Vector3 direction, float lag)
		{
			if (direction.sqrMagnitude <= 0f)
				return;
			_modelTargetDirection = direction.normalized;
			_modelLag = lag;
		}

		/// <summary>
		/// Turns the model toward the wanted direction, taking about lag seconds.
		/// </summary>
		protected void UpdateModelLook()
		{
			if (_theModel == null || _modelTargetDirection == Vector3.zero)
				return;
			if (_modelLookDirection == Vector3.zero || _modelLag <= 0f)
				_modelLookDirection = _modelTargetDirection;
			else
				_modelLookDirection = Vector3.Slerp(_modelLookDirection, _modelTargetDirection, Mathf.Clamp01(Time.deltaTime / _modelLag));
			_theModel.SetLookDirection(_modelLookDirection);
		}

		#endregion
	}
}
