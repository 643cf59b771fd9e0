/*
 * Represents a place the player can stand: it manages an arrow marker shown when this is the next
 * stage's main vantage point, counters for grenade and tank-shot warnings, cover damage queries
 * and the stationary gun at this spot. Start subscribes to game messages only when a marker prefab
 * is set, and handlers named after those messages show or hide the marker. Neighbouring points are
 * looked up in LevelRoot by id plus or minus one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Serializable camera angle limits shown in the inspector when OverrideAiming is set.
/// </summary>
[Serializable]
public class VantagePointAimingParametersOverride
{
    public float CameraHorizontalLeftAngle = 45.0f;
    public float CameraHorizontalRightAngle = 45.0f;
    public float CameraVerticalUpAngle = 45.0f;
    public float CameraVerticalDownAngle = 25.0f;
}

public class VantagePoint : MonoBehaviour
{
    public StationaryGun PlacedStationaryGun { get; private set; }

    /// <summary>
    /// Null transforms are ignored; the list is created on first use.
    /// </summary>
    public void AddGrenadeMarkerTransform(Transform grenadeTransform)
    {
        if(grenadeTransform == null)
            return;

        if(_grenadeMarkerTransformsList == null)
            _grenadeMarkerTransformsList = new List<Transform>();
        _grenadeMarkerTransformsList.Add(grenadeTransform);
    }

    public bool NeedGrenadeMarker
    {
        get
        {
            if(_grenadeMarkerTransformsList == null)
                return false;
            // Unity's == null is true for destroyed objects, so grenades destroyed since being
            // added are pruned here before counting.
            _grenadeMarkerTransformsList.RemoveAll((Transform gt) => gt == null);
            return _grenadeMarkerTransformsList.Count > 0;
        }
    }

    /// <summary>
    /// Not clamped: each Add needs a matching Remove, or the count drifts and the marker stays on
    /// or never shows.
    /// </summary>
    public void AddTankShotMarker() { _tankShotMarkerCount += 1; }
    public void RemoveTankShotMarker() { _tankShotMarkerCount -= 1; }
    public bool NeedTankShotMarker { get { return (_tankShotMarkerCount > 0 ? true : false); } }

    public void ActivateArrowMarker(bool enable)
    {
        ActivateMarker(enable);
    }

    public enum CoverTypeEnum
    {
        CoverNone,
        CoverSitting,
        CoverStandingLeft,
        CoverStandingRight
    }
    [SerializeField]
    public List<DestructibleCoverDecoration> Covers;
    public CoverTypeEnum CoverType;
    /// <summary>
    /// Index used by LeftVantagePoint and RightVantagePoint to reach neighbours through LevelRoot.
    /// </summary>
    public int id;

    public Transform StationaryGunParent;
    public GameObject VantagePointMarker;
    public bool ArrivableVantagePoint;
    public bool CameraBorderBounce;
    public bool OverrideAiming = false;
    public VantagePointAimingParametersOverride AimingOverrideParams;

    GameObject _marker;
    List<Transform> _grenadeMarkerTransformsList;
    int _tankShotMarkerCount;

    /// <summary>
    /// Enabling creates at most one marker, parented here at zero local offset with the prefab's
    /// rotation; disabling destroys it so the next enable makes a fresh one.
    /// </summary>
    void ActivateMarker(bool enable)
    {
        if (enable)
        {

            if (_marker == null)
            {
                _marker = Instantiate(VantagePointMarker) as GameObject;
                _marker.transform.parent = transform;
                _marker.transform.localPosition = Vector3.zero;
                _marker.transform.localRotation = VantagePointMarker.transform.localRotation;
            }
        }
        else
        {
            Destroy(_marker);
            _marker = null;
        }
    }

    void Start()
    {
        if (VantagePointMarker != null)
        {
            GameMessenger.Subscribe(GameMessenger.Messages.StageComplete, this);
            GameMessenger.Subscribe(GameMessenger.Messages.PlayerOccupiedVantagePoint, this);
            GameMessenger.Subscribe(GameMessenger.Messages.PlayerReachedVantagePoint, this);
            GameMessenger.Subscribe(GameMessenger.Messages.StartCutscenePlayer, this);
            GameMessenger.Subscribe(GameMessenger.Messages.EndCutscenePlayer, this);
            ActivateMarker(false);
        }

        // If a StationaryGun already sits under the parent it is reused. Otherwise the whitebox
        // renderers, inactive ones included, are removed and a gun is built from the player's
        // primary or secondary turret data. That path requires a StationaryGunWhiteBox on the
        // parent.
        if(StationaryGunParent != null)
        {
            StationaryGunWhiteBox gunWhitebox = StationaryGunParent.GetComponent<StationaryGunWhiteBox>();

            PlacedStationaryGun = StationaryGunParent.GetComponentInChildren<StationaryGun>();
            if (PlacedStationaryGun == null)
            {
                Renderer[] existingRenderers = StationaryGunParent.GetComponentsInChildren<Renderer>(true);
                foreach (var renderer in existingRenderers)
                {
                    Destroy(renderer);
                }
                TurretData turretData = gunWhitebox.IsStationaryGunPrimaryTurret ? Singleton.PlayerData.PrimaryTurret : Singleton.PlayerData.SecondaryTurret;
                PlacedStationaryGun = WeaponFactory.Create(turretData) as StationaryGun;
                PlacedStationaryGun.BindTo(StationaryGunParent);
                PlacedStationaryGun.SetCameraBinding(gunWhitebox.BindingCamera);
                if (gunWhitebox.AimingParamsOverride)
                {
                    PlacedStationaryGun.OverrideAimingParameters(gunWhitebox.OverridedAimingParams);
                }
            }
        }
    }

    /// <summary>
    /// Hides only when the player reached this point; OnPlayerOccupiedVantagePoint hides whatever
    /// point was occupied.
    /// </summary>
    void OnPlayerReachedVantagePoint(VantagePoint TargetVantagePoint)
    {
        if (TargetVantagePoint == this)
            ActivateMarker(false);
    }

    void OnPlayerOccupiedVantagePoint(VantagePoint TargetVantagePoint)
    {
        ActivateMarker(false);
    }
    
    void OnStartCutscenePlayer(CutscenePlayer cutscene)
    {
        ActivateMarker(false);
    }
    
    /// <summary>
    /// Shows the marker only if this is the next stage's general vantage point, gameplay exists and
    /// no shooting is pending.
    /// </summary>
    void OnEndCutscenePlayer(CutscenePlayer cutscene)
    {
        if (LevelRoot.NextStageWithVantagePoint != null)
        if (LevelRoot.NextStageWithVantagePoint.GeneralVantagePoint == this)
        if (GameplayRoot.Exists() && !GameplayRoot.NeedToShoot) ActivateMarker(true);
    }

    /// <summary>
    /// Shows only when the next stage owns this object and names it as its general vantage point;
    /// every other case hides.
    /// </summary>
    private void OnStageComplete()
    {
        var nextStage = LevelRoot.NextStageWithVantagePoint;
        if(nextStage != null && nextStage.OwnsObject(gameObject) && nextStage.GeneralVantagePoint == this)
            ActivateMarker(true);
        else
            ActivateMarker(false);
    }

    public bool ContainsCover()
    {
        return (CoverType != CoverTypeEnum.CoverNone);
    }

    /// <summary>
    /// True when any non-null cover's first destruction entry is destroyed; later entries are not
    /// checked, and Covers must not be null.
    /// </summary>
    public bool CoverDamaged()
    {
        if (Covers.Count <= 0) return false;
        foreach (var Cover in Covers)
        {
            if (Cover == null) continue;
            if (Cover.Destructions.Length <= 0) continue;
            if (Cover.Destructions[0].IsDestroyed) return true;
        }
        return false;
    }

    /// <summary>
    /// id 0 is the leftmost point and has no left neighbour.
    /// </summary>
    public VantagePoint LeftVantagePoint
    {
        get
        {
            if (id == 0) return null; else return LevelRoot.GetVantagePointByIdx(id - 1);
        }
    }

    public VantagePoint RightVantagePoint
    {
        get
        {
            return LevelRoot.GetVantagePointByIdx(id + 1);
        }
    }
}
