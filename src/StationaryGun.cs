/*
 * Mounted gun aimed by touch. MoveGun accumulates horizontal and vertical rotation, clamps each to
 * its angle limits and applies it to a tower and a barrel transform, relative to their starting
 * rotations. Subclasses find those transforms and starting rotations in Awake. The limits come
 * from TurretData in Init or from AimingParameters. Rotations are held in radians, while limits
 * are whole degrees.
 */
using UnityEngine;

public class StationaryGun : ShooterPlayerWeaponBehaviour
{
    [SerializeField]
    public CameraBinding BindingCamera
    {
        get;
        private set;
    }

    [SerializeField]
    public float SensivityHorizontal
    {
        get;
        protected set;
    }

    [SerializeField]
    public float SensivityVertical
    {
        get;
        protected set;
    }

    [SerializeField]
    public int LeftAngle
    {
        get;
        protected set;
    }

    [SerializeField]
    public int RightAngle
    {
        get;
        protected set;
    }

    [SerializeField]
    public int MinVerticalAngle
    {
        get;
        protected set;
    }

    [SerializeField]
    public int MaxVerticalAngle
    {
        get;
        protected set;
    }

    /// <summary>
    /// Accumulated rotation in radians about each pivot's local forward axis.
    /// </summary>
    protected float _rotationHorizontal;
    protected float _rotationVertical;
    private readonly float MULTIPLIER = 0.005f;
    protected Quaternion _initialTowerRotation = Quaternion.identity;
    protected Quaternion _initialBarrelRotation = Quaternion.identity;

    protected Transform _towerTransform;
    protected Transform _barrelTransform;

    protected override void Start()
    {
        base.Start();
    }

    public virtual void OverrideAimingParameters(AimingParameters overridedParams)
    {
        // The horizontal limit is symmetric and rounded to whole degrees; for example, 45.6 gives
        // -46 and 46.
        LeftAngle = Mathf.RoundToInt(-overridedParams.CameraHorizontalAngle);
        RightAngle = Mathf.RoundToInt(overridedParams.CameraHorizontalAngle);
        MinVerticalAngle = Mathf.RoundToInt(-overridedParams.CameraVerticalDownAngle);
        MaxVerticalAngle = Mathf.RoundToInt(overridedParams.CameraVerticalUpAngle);
    }

    public virtual void MoveGun(Vector3 touchDelta)
    {                
        // The gain is Sensitivity/100 plus 0.001. Sensitivity 50 gives 0.501 per unit of touch,
        // and Sensitivity 0 still leaves 0.001.
        _rotationHorizontal += touchDelta.x * (Singleton.PlayerData.Sensitivity / 100f + 0.001f);
                      
        // Limits are compared in degrees; for example, a LeftAngle of -30 stops the tower at about
        // -0.524 radians.
        if (_rotationHorizontal * Mathf.Rad2Deg < LeftAngle)
        {
            _rotationHorizontal = LeftAngle * Mathf.Deg2Rad;
        }
        else if (_rotationHorizontal * Mathf.Rad2Deg > RightAngle)
        {
            _rotationHorizontal = RightAngle * Mathf.Deg2Rad;
        }                              
        
        if (_towerTransform != null)
        {            
            // Resetting to the starting rotation before Rotate makes the turn absolute rather than
            // adding to the previous frame's.
            _towerTransform.localRotation = _initialTowerRotation;
            _towerTransform.Rotate(Vector3.forward, _rotationHorizontal * Mathf.Rad2Deg);
        }

        _rotationVertical += touchDelta.y * (Singleton.PlayerData.Sensitivity / 100f + 0.001f);
        if (_rotationVertical * Mathf.Rad2Deg < MinVerticalAngle)
        {
            _rotationVertical = MinVerticalAngle * Mathf.Deg2Rad;
        }
        else if (_rotationVertical * Mathf.Rad2Deg > MaxVerticalAngle)
        {
            _rotationVertical = MaxVerticalAngle * Mathf.Deg2Rad;
        }

        if (_barrelTransform != null)
        {
            _barrelTransform.localRotation = _initialBarrelRotation;
            _barrelTransform.Rotate(Vector3.forward, _rotationVertical * Mathf.Rad2Deg);
        }
    }

    public void Init(TurretData weaponData)
    {
        base.Init(weaponData);

        LeftAngle = weaponData.LeftAngle;
        RightAngle = weaponData.RightAngle;
        MinVerticalAngle = weaponData.MinVerticalAngle;
        MaxVerticalAngle = weaponData.MaxVerticalAngle;
        SensivityHorizontal = weaponData.SensivityHorizontal;
        SensivityVertical = weaponData.SensivityVertical;

        // Rotations restart at zero; the transforms themselves are not touched until the next
        // MoveGun.
        _rotationVertical = 0f;
        _rotationHorizontal = 0f;
    }

    public void SetCameraBinding(CameraBinding cameraBinding)
    {
        BindingCamera = cameraBinding;
        // Both camera binding transforms become children of the barrel so the camera moves with
        // it. If no barrel was found, they are moved to the scene root.
        BindingCamera.Positioning.bindPositionTransform.parent = _barrelTransform;
        BindingCamera.Positioning.bindTargetTransform.parent = _barrelTransform;
    }
}
