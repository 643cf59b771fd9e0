/*
 * Drives fake gunfire: bullet trails fired from points along two trajectories toward PlayerRoot's
 * aiming target. Static OnEnable and OnDisable switch it on and off through the instance recorded
 * in Awake, and supply the target and the left and right movers. Each Update counts down a state
 * timer. While the timer runs, a firing state computes a muzzle point on its mover and fires at a
 * random rate; when it expires, the state machine picks the next state and adds a random duration.
 * Shots within one burst walk across the target along a random offset line.
 */
using System;
using UnityEngine;

public class FakeShooterRoot : MonoBehaviour
{
    /// <summary>
    /// Idle picks a side at random. A firing side then moves to Idle or to the other side with
    /// equal odds, so the same side never fires twice in a row.
    /// </summary>
    private enum EStates {
        Init, // не определено
        Idle, // ожидания
        FireLeft, // пуск очередей слева
        FireRight, // пуск очередей справа
    }

    /// <summary>
    /// Shots per second within a burst, drawn anew before each shot.
    /// </summary>
    public float SpeedBurstMin = 3;
    public float SpeedBurstMax = 5;
    /// <summary>
    /// Seconds added to the state timer whenever a firing state ends.
    /// </summary>
    public float TimeBurstMin = 2f;
    public float TimeBurstMax = 4f;
    /// <summary>
    /// Seconds added to the state timer when Idle ends.
    /// </summary>
    public float TimeIdleMin = 2f;
    public float TimeIdleMax = 4f;
    /// <summary>
    /// Length of the per-shot step that moves the burst offset back toward, and past, the aim
    /// point.
    /// </summary>
    public float ShiftShotOfBurstMin = 0.2f;
    public float ShiftShotOfBurstMax = 0.5f;
    /// <summary>
    /// A burst's starting offset is a random point in the unit circle, scaled by RadiusShiftTarget
    /// plus a random extra of up to RadiusDeltaTarget.
    /// </summary>
    public float RadiusShiftTarget = 1f;
    public float RadiusDeltaTarget = 2f;
    /// <summary>
    /// Muzzle offsets from the trajectory point, transformed by the tangent-based matrix in Update.
    /// </summary>
    public Vector3 OffsetLeft = new Vector3(0, 1, 0);
    public Vector3 OffsetRight = new Vector3(0, 1, 0);
    /// <summary>
    /// Distance moved along the mover, starting from its point nearest the target.
    /// </summary>
    public float DistanceFromPlayer = 30f;

    private EStates _currentState;
    /// <summary>
    /// Fire starts a new burst whenever this differs from _currentState.
    /// </summary>
    private EStates _oldState;
    private float _timeDelayState;
    /// <summary>
    /// Countdown to the next shot, carried over between frames.
    /// </summary>
    private float _timeShot;
    private Vector2 _lastBurstShift = Vector3.zero;
    private Vector2 _directionBurstShift;
    /// <summary>
    /// The last FakeShooterRoot to run Awake; the static switches act only on it.
    /// </summary>
    private static FakeShooterRoot _instance;
    private bool _enable;
    private ITrajectoryMover _leftMover;
    private ITrajectoryMover _rightMover;
    private Transform _target;
    private IWeaponParameters _currentWeaponParameters;

    /// <summary>
    /// Created lazily on first access; only its BulletTrailName is read.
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

    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Starting in Idle with a zero timer makes the first enabled Update choose a firing side at
    /// once.
    /// </summary>
    private void Start()
    {
        _oldState = EStates.Init;
        _currentState = EStates.Idle;
        _timeDelayState = 0f;
        _timeShot = 0f;
    }

    /// <summary>
    /// Does nothing before an instance has run Awake. The target must be set before firing, because
    /// the muzzle point is found from each mover's point nearest to it.
    /// </summary>
    public static void OnEnable(Transform target, ITrajectoryMover leftMover, ITrajectoryMover rightMover)
    {
        if (_instance == null)
            return;

        _instance._enable = true;
        _instance._target = target;
        _instance._leftMover = leftMover;
        _instance._rightMover = rightMover;
    }

    public static void OnDisable()
    {
        if (_instance == null)
            return;

        _instance._enable = false;
    }

    /// <summary>
    /// Finds the mover's point nearest the target and moves distance along it, returning the point
    /// and its tangent. A null mover returns zero for both, and Update treats a zero point as no
    /// shot.
    /// </summary>
    public Vector3 GetPointOfMovierAtDistance(ITrajectoryMover movier, float distance, out Vector3 tangent)
    {
        if (movier == null)
        {
            tangent = Vector3.zero;
            return Vector3.zero;
        }
        Vector3 startPoint = movier.GetNearestPoint(_target.position);
        return movier.MoveTo(startPoint, distance, out tangent);
    }

    void Update()
    {
        if (!_enable)
            return;

        _timeDelayState -= Time.deltaTime;

        // While the timer runs, only a firing state produces a muzzle point. Idle leaves it at
        // zero, and a zero point skips Fire.
        if (_timeDelayState > 0)
        {

            Vector3 startPoint = Vector3.zero;
            Vector3 tangent = Vector3.zero;
            switch (_currentState)
            {
                case EStates.FireLeft:
                    startPoint = GetPointOfMovierAtDistance(_leftMover, DistanceFromPlayer, out tangent);
                    // With rows tangent, up and their cross product, MultiplyVector returns the
                    // offset's dot product with each row. For the default offset (0, 1, 0) and a
                    // level tangent this gives (0, 1, 0), one unit above the trajectory point.
                    Matrix4x4 worldTransform = new Matrix4x4();
                    worldTransform.SetRow(0, tangent);
                    worldTransform.SetRow(1, Vector3.up);
                    worldTransform.SetRow(2, Vector3.Cross(tangent, Vector3.up));
                    startPoint += worldTransform.MultiplyVector(OffsetLeft);

                    break;
                case EStates.FireRight:
                    startPoint = GetPointOfMovierAtDistance(_rightMover, DistanceFromPlayer, out tangent);

                    worldTransform = new Matrix4x4();
                    worldTransform.SetRow(0, tangent);
                    worldTransform.SetRow(1, Vector3.up);
                    worldTransform.SetRow(2, Vector3.Cross(tangent, Vector3.up));
                    startPoint += worldTransform.MultiplyVector(OffsetRight);

                    break;
            }
            if (startPoint != Vector3.zero)
                Fire(startPoint);
            return;
        }

        // The timer has expired, so the duration for the newly chosen state is added. Adding
        // instead of assigning keeps the overshoot: a timer at -0.02 plus 3 becomes 2.98. The
        // range used belongs to the state being left, so a firing side chosen from Idle runs for
        // TimeIdleMin to TimeIdleMax seconds.
        switch (_currentState)
        {
            case EStates.Idle:
                _timeDelayState += UnityEngine.Random.Range(TimeIdleMin, TimeIdleMax);
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    _currentState = EStates.FireLeft;
                }
                else
                {
                    _currentState = EStates.FireRight;
                }
                break;

            case EStates.FireLeft:
                _timeDelayState += UnityEngine.Random.Range(TimeBurstMin, TimeBurstMax);
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    _currentState = EStates.Idle;
                }
                else
                {
                    _currentState = EStates.FireRight;
                }
                break;

            case EStates.FireRight:
                _timeDelayState += UnityEngine.Random.Range(TimeBurstMin, TimeBurstMax);
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    _currentState = EStates.Idle;
                }
                else
                {
                    _currentState = EStates.FireLeft;
                }
                break;

            // Any other state, such as Init, only zeroes the timer and keeps the state.
            default:
                _timeDelayState = 0;
                break;
        }

        // Resetting to Init after every state change makes the next Fire call start a new burst
        // with a fresh offset.
        _oldState = EStates.Init;
    }

    public virtual void Process()
    {
    }

    /// <summary>
    /// Fires at most one trail per frame. The shot timer gains 1/rate after each shot, so a drawn
    /// rate of 4 spaces the next shot 0.25 seconds later. A non-positive rate skips the shot
    /// without advancing the timer.
    /// </summary>
    private void Fire(Vector3 startPoint)
    {
        _timeShot -= Time.deltaTime;

        if (_timeShot > 0)
        {
            return;
        }

        float rateOfShotPerSecond = UnityEngine.Random.Range(SpeedBurstMin, SpeedBurstMax);
        if (rateOfShotPerSecond <= 0)
        {
            return;
        }
        _timeShot += (1f / rateOfShotPerSecond);

        Vector3 targetPoint = PlayerRoot.AimingTargetLocation;
        Vector3 direndpos = startPoint - targetPoint;
        direndpos.Normalize();

        // Horizontal axis across the line of fire; the burst offset's x is applied along it and
        // its y along world up.
        Vector3 dirPer = Vector3.Cross(direndpos, Vector3.up);

        if (_oldState != _currentState)
        {
            // начало очереди
            _oldState = _currentState;
            // A new burst picks a random starting offset and a step of random length pointing back
            // toward the centre. For an offset of (1.5, 0) and a step length of 0.3, shots land at
            // x 1.5, 1.2, 0.9 and on past the centre.
            _lastBurstShift = UnityEngine.Random.insideUnitCircle * (RadiusShiftTarget + UnityEngine.Random.Range(0, RadiusDeltaTarget));
            _directionBurstShift = _lastBurstShift;
            _directionBurstShift.Normalize();
            _directionBurstShift *= -UnityEngine.Random.Range(ShiftShotOfBurstMin, ShiftShotOfBurstMax);
        }
        else
        {
            // продолжение очереди
            _lastBurstShift += _directionBurstShift;
        }

        targetPoint = targetPoint + dirPer * _lastBurstShift.x + Vector3.up * _lastBurstShift.y;

        // The request is a struct local, so C# requires every field to be set before it is passed;
        // MiddlePoint repeats StartPoint.
        BulletTrailFactory.BulletTrailRequest bulletTrailRequest;
        bulletTrailRequest.StartPoint = startPoint;
        bulletTrailRequest.MiddlePoint = startPoint;
        bulletTrailRequest.EndPoint = targetPoint;
        bulletTrailRequest.Name = CurrentWeaponParameters.BulletTrailName;

        BulletTrailFactory.Create(bulletTrailRequest);

    }
}
