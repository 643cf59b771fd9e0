/*
 * Fighter variant that switches between movement and state handlers held in two delegates. While
 * idle it flies straight and counts down a lifetime. Once navigation allows a fight it loops
 * through four legs: fly to a locked approach waypoint, attack with the weapon on and speed scaled
 * by navigation, fly past to a post-target point, then lock a new approach. Each leg ends when
 * CheckArrivedWayPoint reports arrival, and UpdateMoveByWayPoint rebuilds the rotation every frame
 * from stored yaw, pitch and roll. When shot down it leaves the battle, disables its weapon and
 * adds a nose-down pitch on top of the base fall.
 */
using UnityEngine;

public class AIAirPlaneFighter : AIAirPlaneBase
{

    public float SpeedPitchFallMin = 0.5f;
    public float SpeedPitchFallMax = 0.8f;
    float _accPitchFall = 2.0f;
    float _speedPitchFall = 0;
    float _speedPitchFallMax = 0.5f;

    public float CheckPointDistance = 15;
    public float FallMinDistToTarget = 50;

    public float LengthFlight = 400;

    /// <summary>
    /// Counts down only outside battle; once the attack cycle starts, the lifetime no longer
    /// removes the fighter.
    /// </summary>
    float _timeLife = 20;

    // чуствительность аи.
    public float KoefDotProdactToAngle = 2.0f;

    public float SpeedYaw = 3.0f;
    public float SpeedPitch = 3.0f;

    public float SpeedRoll = 3.0f;
    public float MaxAnglePitch = 1.3f;
    public float MaxAngleRoll = 1.3f;

    bool _inBattle;
    private bool _needFindWayPoint;
    private AttackWay _way;
    private Vector3 _wayPoint;
    private Vector3 _wayPointForward;
    private float _lastDir;
    private SpeedNavigation _speedNavigation;

    // for weapon
    private AIAirPlaneWeapon _weapon;

    public delegate void UpdateMove(float dt);

    private UpdateMove _updateMove;
    private UpdateMove _updateState;

    /// <summary>
    /// Angles in radians that UpdateMoveByWayPoint combines into the rotation. UpdateFall also adds
    /// to _pitchAngle, starting from whatever pitch the plane had at death.
    /// </summary>
    float _yawAngle, _pitchAngle, _rollAngle;
    /// <summary>
    /// _rollZero is the roll the plane is currently easing toward, and _speedRoll is the rate of
    /// that easing.
    /// </summary>
    float _rollZero;
    float _speedRoll;

    protected override void EngineSoundPlay() { Singleton.SoundManager.PlaySound(audioWrapper, SoundManager.SOUND_FIGHTER_PLANE_ENGINE, 1.0f); }

    protected override void HitSoundPlay() { Singleton.SoundManager.PlaySound(SoundManager.SOUND_FIGHTER_PLANE_HIT, transform.position); }

    protected override void Init()
    {
        // Starts idle: straight flight, plus a state handler that waits for permission to fight.
        _updateMove = UpdateIdelFly;
        _updateState = UpdateIdelState;

        // Yaw starts as the signed horizontal angle from world forward, positive to the right.
        _yawAngle = Mathf.Atan2(transform.forward.x, transform.forward.z);

        _inBattle = false;
        _speedNavigation = new SpeedNavigation();
        _speedNavigation.transform = transform;

        _weapon = GetComponentInChildren<AIAirPlaneWeapon>();

        _speedPitchFallMax = UnityEngine.Random.Range(SpeedPitchFallMin, SpeedPitchFallMax);

        if (_speed > 0.0f)
        {
            _timeLife = LengthFlight / _speed;
        }
    }
    protected override void UpdateFall()
    {
        // Only the first falling frame of a fighting plane gets here. It leaves the battle through
        // the navigation and disables the weapon.
        if (_inBattle && (!IsAlive))
        {
            AIAirPlaneNavigation.LeaveBattle(_way, _speedNavigation);
            _inBattle = false;
            _weapon.enabled = false;
        }

        base.UpdateFall();
        Vector3 dirToTarget = _wayPoint - transform.position;
        // The delegate comparison checks whether the attack state was active at death. Unless the
        // plane died within FallMinDistToTarget of its attack point, it pitches down at a rate
        // ramping by _accPitchFall up to a random cap and stops once _pitchAngle passes 1.2. Close
        // to the target it keeps its heading, and heavy smoke is suppressed.
        if (_updateState != UpdateMoveToTargetState || dirToTarget.sqrMagnitude > FallMinDistToTarget * FallMinDistToTarget)
        {
            if (_speedPitchFall < _speedPitchFallMax)
            {
                _speedPitchFall += _accPitchFall * Time.deltaTime;
                if (_speedPitchFall > _speedPitchFallMax)
                {
                    _speedPitchFall = _speedPitchFallMax;
                }
            }

            Vector3 vlok = Vector3.Cross(Vector3.up, transform.forward);
            float angle = _speedPitchFall * Time.deltaTime;
            _pitchAngle += angle;
            if (_pitchAngle < 1.2f)
            {
                transform.RotateAround(vlok, angle);
            }
        }
        else
        {
            ShowHeavySmoke = false;
        }
    }

    protected override void UpdateFly(float dt)
    {
        // The lifetime runs only while not in battle. The move handler runs before the state
        // handler, so a waypoint chosen by a state change steers the plane from the next frame on.
        if (!_inBattle)
        {
            _timeLife -= dt;
            if (_timeLife < 0.0f)
            {
                _needDestroy = true;
            }
        }

        if (_updateMove != null)
            _updateMove(dt);
        if (_updateState != null)
            _updateState(dt);
    }
    /// <summary>
    /// Режим скрыт
    /// </summary>
    private void UpdateIdelState(float dt)
    {
        // Entering battle switches both handlers and runs the first state at once, so an approach
        // waypoint is locked in the same frame.
        if (AIAirPlaneNavigation.CanBeInBattle())
        {
            _updateMove = UpdateMoveByWayPoint;
            _updateState = UpdateMoveFromTargetState;
            _needFindWayPoint = true;
            _updateState(dt);
            AIAirPlaneNavigation.GoInBattle();
            _inBattle = true;
        }
    }

    #region air move

    private void UpdateIdelFly(float dt)
    {
        base.UpdateFly(dt);
    }

    private bool CheckArrivedWayPoint()
    {
        Vector3 dir = _wayPoint - transform.position;
        // Here dt is the signed offset of the waypoint from the plane along _wayPointForward, not
        // a time step.
        float dt = Vector3.Dot(dir, _wayPointForward);

        // Arrival means either coming within CheckPointDistance or crossing the plane through the
        // waypoint perpendicular to _wayPointForward, seen as a sign change from the last frame.
        // With CheckPointDistance 15, an offset of (10, 0, 10) has squared length 200 < 225. A
        // _lastDir of zero never counts as a crossing, which is why each leg resets it.
        if (dir.sqrMagnitude < CheckPointDistance * CheckPointDistance 
            || (dt < 0 && _lastDir > 0) || (dt > 0 && _lastDir < 0))
        {
            return true;
        }
        _lastDir = dt;
        return false;
    }

    private void UpdateMoveToTargetState(float dt)
    {
        // Attack speed is MaxSpeed times the navigation's speed bonus, or MaxSpeed alone when
        // there is no navigation object.
        float koef = 1.0f;
        if (_speedNavigation != null)
        {
            koef = _speedNavigation.speedBonus;
        }
        _speed = koef * MaxSpeed;

        // On the first frame of an attack leg the crossing history is reset and the weapon is
        // switched on.
        if (_needFindWayPoint)
        {
            _lastDir = 0;
            _weapon.enabled = true;

            _needFindWayPoint = false;
        }
        // The waypoint is refreshed every frame from the current target position, so the fighter
        // follows a moving target.
        _wayPoint = AIAirPlaneNavigation.GetTargetPosition(transform.position);
        _wayPointForward = AIAirPlaneNavigation.GetTargetForward();

        // On arrival the post-target state takes over and runs at once, and the weapon is switched
        // off only after that.
        if (CheckArrivedWayPoint())
        {
            _speed = MaxSpeed;
            _needFindWayPoint = true;
            _updateState = UpdateMoveToAfterTargetState;
            _updateState(dt);
            _weapon.enabled = false;
        }
    }

    private void UpdateMoveToAfterTargetState(float dt)
    {
        if (_needFindWayPoint)
        {
            _needFindWayPoint = false;
            _wayPoint = AIAirPlaneNavigation.GetPostTargetPosition();
            // Forward points from the post-target point toward the target, so arrival is judged
            // across a plane facing back toward the target.
            _wayPointForward = AIAirPlaneNavigation.GetTargetPosition() - _wayPoint;
            _lastDir = 0;
        }
        if (CheckArrivedWayPoint())
        {
            _speed = MaxSpeed;
            _needFindWayPoint = true;
            _updateState = UpdateMoveFromTargetState;
            _updateState(dt);
        }
    }

    private void UpdateMoveFromTargetState(float dt)
    {
        if (_needFindWayPoint)
        {
            _needFindWayPoint = false;
            // The speed navigation is withdrawn while the plane repositions and an approach
            // waypoint is locked. If none is returned, the previous waypoint and direction stay.
            AIAirPlaneNavigation.RemoveNavigation(_speedNavigation);
            _way = AIAirPlaneNavigation.LockWayPoint();
            if (_way != null)
            {
                _wayPoint = _way.wayPoint;
                _wayPointForward = AIAirPlaneNavigation.GetTargetPosition() - _wayPoint;
                _lastDir = 0;
            }
        }
        if (CheckArrivedWayPoint())
        {
            // Reaching the approach point returns the navigation, releases the locked waypoint and
            // starts the next attack run.
            AIAirPlaneNavigation.AddNavigation(_speedNavigation);
            AIAirPlaneNavigation.UnLockWayPoint(_way);
            _needFindWayPoint = true;
            _updateState = UpdateMoveToTargetState;
            _updateState(dt);
        }
    }

    private void UpdateMoveByWayPoint(float dt)
    {
        Vector3 targetRel = _wayPoint - transform.position;
        Vector3 targetRelXZ = new Vector3(targetRel.x, 0, targetRel.z);
        Vector3 myForwardXZ = new Vector3(transform.forward.x, 0, transform.forward.z);

        float foundYaw = Mathf.Deg2Rad * Vector3.Angle(myForwardXZ, targetRelXZ);

        // Yaw turns toward the target by at most SpeedYaw * dt. SpeedYaw 3 and dt 0.02 allow 0.06
        // radians, so a target 10 degrees (0.17 radians) off takes about three frames.
        float maxYawStep = SpeedYaw * dt;

        float yawAngle = maxYawStep;
        if (foundYaw < yawAngle) yawAngle = foundYaw;

        Vector3 bk = Vector3.Cross(Vector3.up, myForwardXZ);

        // The target's side is the sign of its dot product with the horizontal right vector
        // Cross(up, forward); a target on the left gives a negative turn.
        float crossDot = Vector3.Dot(bk, targetRelXZ);
        float sign = 1.0f;
        if (crossDot < 0) sign = -1.0f;

        _yawAngle += sign * yawAngle;

        // Находим конечный угол.
        float targetPitch = Mathf.Deg2Rad * (Vector3.Angle(Vector3.up, targetRel) - 90.0f);

        // дельта для pitch
        float deltaPitch = _pitchAngle- targetPitch;
        // Target pitch is the target's angle below the horizon in radians: a level target gives 0
        // and a target above gives a negative value. Lerp by SpeedPitch * dt / |delta| moves at
        // most SpeedPitch * dt per frame. For example, delta 0.3 with SpeedPitch 3 and dt 0.02
        // gives 0.2 and a 0.06 step. A zero delta makes the ratio infinite, which Lerp clamps to
        // reaching the target.
        float koefPitch = System.Math.Abs(SpeedPitch * dt / deltaPitch);
        _pitchAngle = Mathf.Lerp(_pitchAngle, targetPitch, koefPitch);

        // While turning at the full yaw rate, the plane banks against the turn, with roll speed
        // proportional to the bank so far. It also picks a rest roll on the opposite side at 20 to
        // 40 percent of the bank, to swing back through.
        if (yawAngle >= maxYawStep)
        {
            _rollAngle += -sign * yawAngle;
            _speedRoll = SpeedRoll * Mathf.Abs(_rollAngle) / MaxAngleRoll;
            _rollZero = -_rollAngle * UnityEngine.Random.Range(0.2f, 0.4f);
        }
        else
        {
            // Once the rest roll is reached, the next rest point flips to the other side at 50 to
            // 70 percent of its size. This gives a damped rocking that ends when the rest roll
            // shrinks below 0.0001 and is set to zero.
            if (Mathf.Abs(_rollAngle - _rollZero) < 0.0001f)
            {
                if (Mathf.Abs(_rollZero) < 0.0001f)
                {
                    _rollZero = 0;
                }
                else
                {
                    _rollZero = -_rollZero * UnityEngine.Random.Range(0.5f, 0.7f);
                    _speedRoll = SpeedRoll * UnityEngine.Random.Range(0.2f, 0.4f);
                }
            }
            float koef = 1;
            // Lerp by _speedRoll * dt over the remaining gap moves the roll toward the rest roll
            // at _speedRoll per second; equal values leave the factor at 1.
            if (_rollAngle != _rollZero)
            {
                koef =  _speedRoll * dt / Mathf.Abs(_rollAngle - _rollZero);
            }
            _rollAngle = Mathf.Lerp(_rollAngle, _rollZero, koef);
        }

        _rollAngle = Mathf.Clamp(_rollAngle, -MaxAngleRoll, MaxAngleRoll);


        // формирование кватерниона
        transform.rotation = Quaternion.identity;
        // The rotation is rebuilt from identity every frame: yaw about up, then pitch about the
        // new right, then roll about the new forward. The stored angles therefore fully define the
        // orientation.
        transform.RotateAroundLocal(transform.up, _yawAngle);
        transform.RotateAround(transform.right, _pitchAngle);
        transform.RotateAround(transform.forward, _rollAngle);

        transform.position += transform.forward * dt * _speed;
    }
    #endregion
}
