/*
 * Drives a humanoid character's legacy Animation component for AI code. Each action method picks a
 * clip name from an overridable property, cross-fades or plays it, and usually stores it in
 * _waitAnimation together with a callback in _onEndDelegate. LateUpdate invokes that callback once
 * the clip stops playing, so callers chain actions by passing delegates rather than polling. The
 * same component builds the body and head hit colliders, swaps limbs for physics pieces on
 * explosive hits and restores them, and shows freeze, poison, psycho and burning effects through
 * animation speed, ice objects and shader keywords. It also tilts the spine toward an aim point.
 * Awake must run before any action method, and ConstructCollider must run before LateUpdate has to
 * scale the head.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Random = System.Random;

/// <summary>
/// Clip names are protected virtual properties so a subclass can swap them. Array-valued properties
/// build a new array on every read, and several getters pick at random or advance shared state, so
/// two reads of one property can differ.
/// </summary>
public class AIAnimatedModel_Human : AIModel
{
    /// <summary>
    /// Static, so it is shared by every instance: the two stand-burn clips alternate across all
    /// humans, not per character.
    /// </summary>
    private static int _lastStandBurn;
    private readonly string[] standBurn_animations = new[] {"standBurn1", "standBurn2"};
    /// <summary>
    /// Random pools read by StuntIdle, FlyAnimation, DeathAnimation and BurningAnimation.
    /// </summary>
    private readonly string[] stunt_animations = new[] { "standStunt1", "standStunt2", "standStunt3" };
    private readonly string[] fly_animations = new[] { "fly1", "fly2", "fly3" };
    private readonly string[] death_animations = new[] { "death", "death1" };
    private readonly string[] runFire = new[] { "runFire", "runFire1"};

    protected virtual string[] RunAnimation
    {
        get { return new string[] { "run", "run1" }; }
    }
    protected virtual string ShockIdle
    {
        get { return "standShock"; }
    }
    protected virtual string StandBurn
    {
        get
        {
            // Toggles 0 → 1 → 0. Starting from 0, the first read returns standBurn2, the next
            // standBurn1, and so on. The getter changes state, so read it once per use.
            _lastStandBurn = (_lastStandBurn + 1) % 2;
            return standBurn_animations[_lastStandBurn];
        }
    }
    protected virtual string StuntIdle
    {
        // The int overload of UnityEngine.Random.Range excludes the upper bound, so the index runs
        // from 0 to Length-1 and never goes past the array.
        get { return stunt_animations[UnityEngine.Random.Range(0, stunt_animations.Length)]; }
    }
    protected virtual string FlyAnimation
    {
        get { return fly_animations[UnityEngine.Random.Range(0, fly_animations.Length)]; }
    }
    protected virtual string FallAnimation
    {
        get { return "fallGround"; }
    }
    protected virtual string FallStandupStandAnimation
    {
        get { return "layToStand"; }
    }
    protected virtual string FallStandupSitPoseAnimation
    {
        get { return "layToCoverSit"; }
    }
    protected virtual string DeathAnimation
    {
        get { return death_animations[UnityEngine.Random.Range(0, death_animations.Length)]; }
    }
    protected virtual string XRayDeathAnimation
    {
        get { return "standDeathXray"; }
    }
    protected virtual string CoverSitDeathAnimation
    {
        get { return "coverSitDeath"; }
    }
    protected virtual string SitShootDeathAnimation
    {
        get { return "sitShootDeath"; }
    }
    protected virtual string ReloadAnimation
    {
        get { return "reload"; }
    }
    protected virtual string StandIdle
    {
        get { return "idle"; }
    }
    protected virtual string StandShootloop
    {
        get { return "shootLoop"; }
    }
    protected virtual string StandShootSingle
    {
        get { return "shoot"; }
    }
    protected virtual string[] StandToCoverSit
    {
        get
        {
            return new string[]
                {
                    "standToCoverSit",
                    "standToCoverSit2",
                };
        }
    }
    protected virtual string[] CoverSitIdle
    {
        get
        {
            return new string[]
                {
                    "coverSitIdle",
                    "coverSitIdle1",
                    "coverSitIdle2",
                    "coverSitIdle3",
                };
        }
    }
    protected virtual string[] CoverSitToStand
    {
        get
        {
            return new string[]
                {
                    "coverSitToStand",
                    "coverSitToStand2",
                };
        }
    }
    protected virtual string[] Crouch
    {
        get
        {
            return new string[]
                {
                    "runCrouch",
"runCrouch1"  
                };
        }
    }
    protected virtual string StrafeLeft
    {
        get
        {
            return "runStrafeLeft";
        }
    }
    protected virtual string StrafeRight
    {
        get
        {
            return "runStrafeRight";
        }
    }
    protected virtual string[] CoverSitToLeftSit
    {
        get
        {
            return new string[]
            {
                "coverSitToLeftSit",
                "coverSitToLeftSit2",
            };
        }
    }
    protected virtual string[] LeftSitToCoverSit
    {
        get
        {
            return new string[]
            {
                "leftSitToCoverSit",
                "leftSitToCoverSit2",
            };
        }
    }
    protected virtual string LeftSitIdle
    {
        get
        {
            return "leftSitIdle";
        }
    }
    protected virtual string LeftSitShootloop
    {
        get
        {
            return "leftSitShootLoop";
        }
    }
    protected virtual string LeftSitShootSingle
    {
        get
        {
            return "leftSitShoot";
        }
    }
    protected virtual string[] CoverSitToRightSit
    {
        get
        {
            return new string[]
            {
                "coverSitToRightSit",
                "coverSitToRightSit2",
            };
        }
    }
    protected virtual string[] RightSitToCoverSit
    {
        get
        {
            return new string[]
            {
                "rightSitToCoverSit",
                "rightSitToCoverSit2",
            };
        }
    }
    protected virtual string RightSitIdle
    {
        get
        {
            return "rightSitIdle";
        }
    }
    protected virtual string RightSitShootloop
    {
        get
        {
            return "rightSitShootLoop";
        }
    }
    protected virtual string RightSitShootSingle
    {
        get
        {
            return "rightSitShoot";
        }
    }
    protected virtual string[] CoverSitToShootSit
    {
        get
        {
            return new string[]
            {
                "sitToDip",
                "sitToDip2"
            };
        }
    }
    protected virtual string[] ShootSitToCoverSit
    {
        get
        {
            return new string[]
            {
                "dipToSit",
                "dipToSit2"
            };
        }
    }
    protected virtual string ShootSitIdle
    {
        get
        {
            return "dipIdle";
        }
    }
    protected virtual string ShootSitShootloop
    {
        get
        {
            return "dipShootLoop";
        }
    }
    protected virtual string ShootSitShootSingle
    {
        get
        {
            return "dipShoot";
        }
    }
    protected virtual string WalkIdle
    {
        get
        {
            return "walkRifleUp";
        }
    }
    protected virtual string WalkIdleLeft
    {
        get
        {
            return "walkRifleUpLeft";
        }
    }
    protected virtual string WalkIdleRight
    {
        get
        {
            return "walkRifleUpRight";
        }
    }
    protected virtual string WalkShootloop
    {
        get
        {
            return "walkShootLoop";
        }
    }
    protected virtual string WalkShootSingle
    {
        get
        {
            return "walkShoot";
        }
    }
    protected virtual string GrenadeThrowLongStart
    {
        get
        {
            return "standGrenadeThrow_start";
        }
    }
    protected virtual string GrenadeThrowLongEnd
    {
        get
        {
            return "standGrenadeThrow_end";
        }
    }
    protected virtual string GrenadeThrowCloseStart
    {
        get
        {
            return "standGrenadeThrowClose_start";
        }
    }
    protected virtual string GrenadeThrowCloseEnd
    {
        get
        {
            return "standGrenadeThrowClose_end";
        }
    }
    protected virtual string GrenadeThrowCloseStartThemself
    {
        get
        {
            return "standGrenadeThrowFail_start";
        }
    }
    protected virtual string GrenadeThrowCloseEndThemself
    {
        get
        {
            return "standGrenadeThrowFail_end";
        }
    }
    protected virtual string OfficerSpawning
    {
        get
        {
            return "officerSpawn";
        }
    }
    protected virtual string OfficerSpawningLeft
    {
        get
        {
            return "officerSpawnLeft";
        }
    }
    protected virtual string OfficerSpawningRight
    {
        get
        {
            return "officerSpawnRight";
        }
    }
    protected virtual string StationaryGunShootloop
    {
        get
        {
            return "machinegunShootLoop";
        }
    }
    protected virtual string CoverSitToStationaryGunShootSit
    {
        get
        {
            return "coverSitToMachinegun";
        }
    }
    protected virtual string SurrendererStandAnimation
    {
        get
        {
            return "surrender";
        }
    }
    protected virtual string SurrendererIdleAnimation
    {
        get
        {
            return "surrenderIdle";
        }
    }
    protected virtual string SurrendererLieDownAnimation
    {
        get
        {
            return "lieDown";
        }
    }
    protected virtual string StandImpact
    {
        get
        {
            return "standImpact";
        }
    }
    protected virtual string RightImpact
    {
        get
        {
            return "rightSitImpact";
        }
    }
    protected virtual string LeftImpact
    {
        get
        {
            return "leftSitImpact";
        }
    }
    protected virtual string DipImpact
    {
        get
        {
            return "dipImpact";
        }
    }
    protected virtual string CoverSitImpact
    {
        get
        {
            return "coverSitImpact";
        }
    }
    protected virtual string MachineGunImpactAnimation
    {
        get
        {
            return "machinegunImpact";
        }
    }
    protected virtual string PsychoIdleAnimation1
    {
        get
        {
            return "psyhoIdle";
        }
    }
    protected virtual string PsychoIdleAnimation2
    {
        get
        {
            return "PsyhoIdle2";
        }
    }
    protected virtual string PsychoStartAnimation
    {
        get
        {
            return "standToPsyho";
        }
    }
    protected virtual string BurningAnimation
    {
        get { return runFire[UnityEngine.Random.Range(0, runFire.Length)]; }
    }
    
    #region Hit animations

    /// <summary>
    /// Suffixes for hit clip names. GetRandomAnimNameFromRange3 reorders this array in place, and
    /// one array serves every hit kind of this instance.
    /// </summary>
    private readonly int[] indexes = new [] {1,2,3};
    /// <summary>
    /// Returns baseName plus a suffix 1–3 and never repeats the suffix from the previous call of
    /// any hit kind. Range(0, Length - 1) only picks index 0 or 1, never the last slot, and the
    /// picked suffix is then swapped into that last slot. Example: {1,2,3}, pick index 0 →
    /// "standHit1", array becomes {3,2,1}, so the next call chooses between 3 and 2.
    /// </summary>
    private string GetRandomAnimNameFromRange3(string baseName)
    {
        var index = UnityEngine.Random.Range(0, indexes.Length - 1);
        var animationName = baseName + indexes[index].ToString();
        var value = indexes[index];
        indexes[index] = indexes[indexes.Length - 1];
        indexes[indexes.Length - 1] = value;
        return animationName;
    }
            
    /// <summary>
    /// Each hit property advances the shared suffix order, so reading one has a side effect on all
    /// the others.
    /// </summary>
    protected virtual string StandHit
    {
        get { return GetRandomAnimNameFromRange3("standHit"); }
    }
    protected virtual string CoverSitHit
    {
        get { return GetRandomAnimNameFromRange3("coverSitHit"); }
    }
    protected virtual string DipHit
    {
        get { return GetRandomAnimNameFromRange3("dipHit"); }
    }
    protected virtual string LeftSitHit
    {
        get { return GetRandomAnimNameFromRange3("leftSitHit"); }
    }
    protected virtual string RightSitHit
    {
        get { return GetRandomAnimNameFromRange3("rightSitHit"); }
    }
    protected virtual string MachinegunHit
    {
        get { return GetRandomAnimNameFromRange3("machinegunHit"); }
    }

    #endregion

    /// <summary>
    /// Spine2 is looked up twice: as _spine in Awake for the LookAt tilt, and as _aimingBone in
    /// ConstructCollider for GetAimingBoneLocation.
    /// </summary>
    private static string AimingBoneName = "Bip01 Spine2";
    /// <summary>
    /// Bone names are matched against transform names at runtime, so they must equal the rig's
    /// names exactly.
    /// </summary>
    public string BodyBoneName = "Bip01 Spine1";
    public string HeadBoneName = "Bip01 Head";
    public string ColliderBodyName = "Bip01 Spine1 Collider";
    public string ColliderHeadName = "Bip01 Head Collider";
    public string GrenadeBindBoneName = "Bip01 R Hand";
    /// <summary>
    /// In DetachSomePieces, calf and forearm are the "half" limb and thigh and upper arm the "full"
    /// limb.
    /// </summary>
    private string _rightHalfLegName = "Bip01 R Calf";
    private string _rightFullLegName = "Bip01 R Thigh";
    private string _leftHalfLegName = "Bip01 L Calf";
    private string _leftFullLegName = "Bip01 L Thigh";
    private string _rightHalfArmName = "Bip01 R Forearm";
    private string _rightFullArmName = "Bip01 R UpperArm";
    private string _leftHalfArmName = "Bip01 L Forearm";
    private string _leftFullArmName = "Bip01 L UpperArm";
    /// <summary>
    /// Read by ConstructCollider. The head sphere uses radius and offset; the body capsule uses
    /// radius, offset and BodyColliderLength as its height.
    /// </summary>
    public float HeadColliderRadius = 0.15f;
    public UnityEngine.Vector3 HeadColliderOffset;

    public float BodyColliderRadius = 0.3f;
    public UnityEngine.Vector3 BodyColliderOffset;
    public float BodyColliderLength = 1.35f;
    /// <summary>
    /// _targetAnimationsSpeed is the speed callers request; _realAnimationsSpeed is what Update
    /// last pushed to every AnimationState, so that loop runs only when the two differ.
    /// </summary>
    private float _targetAnimationsSpeed = 1.0f;
    private float _realAnimationsSpeed = 1.0f;
    private UnityEngine.Animation _theAnimation;
    private UnityEngine.Transform _aimingBone;

    private UnityEngine.GameObject _bodyColliderBone;
    
    private UnityEngine.GameObject _headColliderBone;
    private UnityEngine.Transform _headBone;
    /// <summary>
    /// Scale that LateUpdate forces on hidden limb bones each frame.
    /// </summary>
    private UnityEngine.Vector3 _detachedPartLocalScale = UnityEngine.Vector3.one * 0.01f;

    /// <summary>
    /// _detachedParts holds the hidden rig bones and _detachedPartsInstances holds the spawned
    /// pieces that replace them; Assembly empties both lists.
    /// </summary>
    private List<UnityEngine.Transform> _detachedParts = new List<UnityEngine.Transform>();
    private List<UnityEngine.Transform> _detachedPartsInstances = new List<UnityEngine.Transform>();

    /// <summary>
    /// Pending completion callback and the clip it waits on. LateUpdate fires the callback once
    /// that clip is no longer playing.
    /// </summary>
    private AIModel.AIAnimationEndedDelegate _onEndDelegate;
    private string _waitAnimation;

    /// <summary>
    /// Filled once in Awake and used by the Visible setter.
    /// </summary>
    private UnityEngine.Renderer[] _renderersCache;
    private UnityEngine.Animation[] _animationsCache;
    private UnityEngine.Collider[] _collidersCache;

    /// <summary>
    /// Ice shells made inactive in Awake; FreezeAnimations shows one of them, and
    /// UnfreezeAnimations hides all three.
    /// </summary>
    private UnityEngine.GameObject _iceBig;
    private UnityEngine.GameObject _iceSmall;
    private UnityEngine.GameObject _iceAir;
    public bool NeedDetachHead;

    public AIAnimatedModel_Human()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        // Only the first Animation found is driven by the action methods, while the cache below
        // collects all of them for Visible.
        _theAnimation = GetComponentInChildren<UnityEngine.Animation>();
        _renderersCache = GetComponentsInChildren<UnityEngine.Renderer>();
        _animationsCache = GetComponentsInChildren<UnityEngine.Animation>();
        _collidersCache = GetComponentsInChildren<UnityEngine.Collider>();
        _onEndDelegate = null;
        _waitAnimation = string.Empty;
        // Without dynamic shadows, a flat blob shadow prefab is parented under the character. It
        // is lifted by Random.value*0.02+0.001, a height between 0.001 and 0.021 that varies per
        // instance.
        if (!SylerenQualityRenderSettings.UseDynamicShadows)
        {
            var shadow = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/Prefabs/BlobShadow.prefab");
            shadow.transform.parent = transform;
            shadow.transform.localPosition = new UnityEngine.Vector3(0, UnityEngine.Random.value * 0.02f + 0.001f, 0);
            shadow.transform.localScale = new UnityEngine.Vector3(0.1f, 0.1f, 0.1f);
        }
        var skinnedRederers = GetComponentsInChildren<UnityEngine.SkinnedMeshRenderer>();
        foreach (var renderer in skinnedRederers)
        {
            // Bone-weight quality for skinned meshes comes from the global render settings.
            renderer.quality = SylerenQualityRenderSettings.AIBoneWeightQuality;
        }
        // Aim state is reset before _spine is looked up; LateUpdate does no tilting while _spine
        // is null.
        _spine = null;
        _aimAngleUp = 0;
        _curAimAngleUp = 0;
        _applyAimAngleUp = false;
        _spine = Utils.FindTransformRecursive(transform, AimingBoneName);
            
            
        // The three ice prefabs are instantiated once here, so freezing later only activates,
        // positions and scales an existing object.
        _iceBig = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/Prefabs/ice.prefab");
        _iceBig.transform.parent = transform;
        _iceBig.gameObject.SetActive(false);

        _iceSmall = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/Prefabs/ice_small.prefab");
        _iceSmall.transform.parent = transform;
        _iceSmall.gameObject.SetActive(false);

        _iceAir = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/Prefabs/ice_air.prefab");
        _iceAir.transform.parent = transform;
        _iceAir.gameObject.SetActive(false);
        NeedDetachHead = false;
    }
    /// <summary>
    /// Returns true with chance eventProbability. The float Range includes both 0 and 1, and
    /// requiring randomValue &gt; 0 means a probability of 0 never succeeds. Example: 0.5 succeeds
    /// for values in (0, 0.5].
    /// </summary>
    private bool IsEventOccur(float eventProbability)
    {
        var randomValue = UnityEngine.Random.Range(0.0f, 1.0f);
        return randomValue <= eventProbability && randomValue > 0.0f;
    }

    /// <summary>
    /// Static count of humans broken apart, shared by all instances. DetachSomePieces raises it and
    /// Assembly lowers it, never below 0.
    /// </summary>
    private static int _destructibleModelCount;
    public static int DestructibleModelCount
    {
        get
        {
            return _destructibleModelCount;
        }

    }
    /// <summary>
    /// Undoes DetachSomePieces. It shows the hidden bones again, destroys the spawned pieces and
    /// clears both lists.
    /// </summary>
    public void Assembly()
    {
        for (int i = 0; i < _detachedParts.Count; i++)
        {
            _detachedParts[i].gameObject.SetActive(true);
        }
        for (int i = 0; i < _detachedPartsInstances.Count; i++)
        {
            UnityEngine.Object.Destroy(_detachedPartsInstances[i].gameObject);
        }
        _detachedPartsInstances.Clear();
        _detachedParts.Clear();
        // The count drops only if this model was marked broken, and the flag is cleared, so
        // calling Assembly again does not decrement a second time.
        if (_isModelDestruct)
        {
            _destructibleModelCount--;
            if (_destructibleModelCount < 0)
                _destructibleModelCount = 0;
        }
        _isModelDestruct = false;
    }
    private bool _isModelDestruct ;
    /// <summary>
    /// Chooses limbs to lose through independent chance checks. For each chosen limb it spawns a
    /// prefab piece at the bone's pose, breaks it with the hit data and hides the real bone.
    /// </summary>
    public override void DetachSomePieces(HitDescriptor hitDescriptor)
    {
        var head = Utils.FindTransform(transform, HeadBoneName);
        var rightHalfLeg = Utils.FindTransform(transform, _rightHalfLegName);
        var rightFullLeg = Utils.FindTransform(transform, _rightFullLegName);
        var leftHalfLeg = Utils.FindTransform(transform, _leftHalfLegName);
        var leftFullLeg = Utils.FindTransform(transform, _leftFullLegName);
        var rightHalfArm = Utils.FindTransform(transform, _rightHalfArmName);
        var rightFullArm = Utils.FindTransform(transform, _rightFullArmName);
        var leftHalfArm = Utils.FindTransform(transform, _leftHalfArmName);
        var leftFullArm = Utils.FindTransform(transform, _leftFullArmName);
        // Maps each prefab to the bone it replaces. Full and half of one limb are exclusive
        // through else-if, and each limb loads its own prefab path, so each limb adds at most one
        // entry.
        var map = new System.Collections.Generic.Dictionary<UnityEngine.GameObject, UnityEngine.Transform>();
        // Each limb part defaults to a 0.5 chance. The head starts at 0, which IsEventOccur never
        // passes.
        float headProbability = 0.0f, rightHalfLegProbability = 0.5f, rightFullLegProbability = 0.5f,
              leftHalfLegProbability = 0.5f, leftFullLegProbability = 0.5f, rightHalfArmProbability = 0.5f,
              rightFullArmProbability = 0.5f, leftHalfArmProbability = 0.5f, leftFullArmProbability = 0.5f;
        
        if (hitDescriptor.weaponType == WeaponType.QUADZOOKA || hitDescriptor.weaponType == WeaponType.ROCKET_LAUNCHER)
        {
            // Rockets: two coin flips each zero out one part of a leg. A true first flip blocks
            // the left thigh, so only the left calf can go, and a false one blocks the calf, so
            // only the thigh can go. The second flip does the same for the right leg.
            var rightDestroyProbability = IsEventOccur(0.5f);
            var leftDestroyProbability = IsEventOccur(0.5f);
            if (rightDestroyProbability)
            {
                leftFullLegProbability = 0.0f;
            }
            else 
            {
                leftHalfLegProbability = 0.0f;
            }
            if (leftDestroyProbability)
            {
                rightFullLegProbability = 0.0f;
            }
            else 
            {
                rightHalfLegProbability = 0.0f;
            }
        }
        else if (hitDescriptor.weaponType == WeaponType.GRENADE)
        {
            // Grenades keep the half-limb chances at 0.5 but lower the full-leg chances to 0.1.
            rightFullLegProbability = 0.1f;
            leftFullLegProbability = 0.1f;
        }
        // All checks are rolled up front; where both parts of a limb pass, the full part wins.
        var probabilityLeftFullLeg = IsEventOccur(leftFullLegProbability);
        var probabilityLeftHalfLeg = IsEventOccur(leftHalfLegProbability);
        var probabilityRightFullLeg = IsEventOccur(rightFullLegProbability);
        var probabilityRightHalfLeg = IsEventOccur(rightHalfLegProbability);
        var probabilityLeftFullArm = IsEventOccur(leftFullArmProbability);
        var probabilityLeftHalfArm = IsEventOccur(leftHalfArmProbability);
        var probabilityRightFullArm = IsEventOccur(rightFullArmProbability);
        var probabilityRightHalfArm = IsEventOccur(rightHalfArmProbability);
        var probabilityHead = IsEventOccur(headProbability);

        if (probabilityLeftFullLeg)
        {
            var prefabLeg = Utils.LoadAssetByPath("Assets/Resources/Enemies/EnemyDestructibleParts/EnemyLeftLeg.prefab") as UnityEngine.GameObject;
            _detachedParts.Add(leftFullLeg);
            map.Add(prefabLeg, leftFullLeg);
        }
        else if (probabilityLeftHalfLeg)
        {
            var prefabLeg = Utils.LoadAssetByPath("Assets/Resources/Enemies/EnemyDestructibleParts/EnemyLeftLeg.prefab") as UnityEngine.GameObject;
            _detachedParts.Add(leftHalfLeg);
            map.Add(prefabLeg, leftHalfLeg);
        }

        if (probabilityRightFullLeg)
        {
            var prefabLeg = Utils.LoadAssetByPath("Assets/Resources/Enemies/EnemyDestructibleParts/EnemyRightLeg.prefab") as UnityEngine.GameObject;
            _detachedParts.Add(rightFullLeg);
            map.Add(prefabLeg, rightFullLeg);
        }
        else if (probabilityRightHalfLeg)
        {
            var prefabLeg = Utils.LoadAssetByPath("Assets/Resources/Enemies/EnemyDestructibleParts/EnemyRightLeg.prefab") as UnityEngine.GameObject;
            _detachedParts.Add(rightHalfLeg);
            map.Add(prefabLeg, rightHalfLeg);
        }

        if (probabilityLeftFullArm)
        {
            var prefabArm = Utils.LoadAssetByPath("Assets/Resources/Enemies/EnemyDestructibleParts/EnemyLeftArm.prefab") as UnityEngine.GameObject;
            _detachedParts.Add(leftFullArm);
            map.Add(prefabArm, leftFullArm);
        }
        else if (probabilityLeftHalfArm)
        {
            var prefabArm = Utils.LoadAssetByPath("Assets/Resources/Enemies/EnemyDestructibleParts/EnemyLeftArm.prefab") as UnityEngine.GameObject;
            _detachedParts.Add(leftHalfArm);
            map.Add(prefabArm, leftHalfArm);
        }

        if (probabilityRightFullArm)
        {
            var prefabArm = Utils.LoadAssetByPath("Assets/Resources/Enemies/EnemyDestructibleParts/EnemyRightArm.prefab") as UnityEngine.GameObject;
            _detachedParts.Add(rightFullArm);
            map.Add(prefabArm, rightFullArm);
        }
        else if (probabilityRightHalfArm)
        {
            var prefabArm = Utils.LoadAssetByPath("Assets/Resources/Enemies/EnemyDestructibleParts/EnemyRightArm.prefab") as UnityEngine.GameObject;
            _detachedParts.Add(rightHalfArm);
            map.Add(prefabArm, rightHalfArm);
        }

        if (probabilityHead)
        {
            var prefabHead = Utils.LoadAssetByPath("Assets/Resources/Enemies/EnemyDestructibleParts/EnemyHead.prefab") as UnityEngine.GameObject;
            _detachedParts.Add(head);
            map.Add(prefabHead, head);
        }
        
        // Each piece is spawned at the bone's world position and rotation. The prefab must carry
        // AIEnemyDestructibleModel, because Break is called on it without a null check.
        foreach (var node in map)
        {
            var collisionBody = UnityEngine.Object.Instantiate(node.Key) as UnityEngine.GameObject;
            collisionBody.transform.position = node.Value.position;
            collisionBody.transform.rotation = node.Value.rotation;
            var script = collisionBody.GetComponent<AIEnemyDestructibleModel>();
            script.Break(hitDescriptor);
            // The real limb disappears because its bone object is deactivated; Assembly
            // reactivates it.
            node.Value.gameObject.SetActive(false);
            _detachedPartsInstances.Add(collisionBody.transform);
        }
        // The count rises on every call, even when no limb passed its check.
        _destructibleModelCount++;
        _isModelDestruct = true;
    }

    /// <summary>
    /// Visible toggles renderers, Animation components and colliders from the Awake caches. Setting
    /// the value it already has does nothing, and LateUpdate skips its work while the model is
    /// hidden.
    /// </summary>
    private bool _visible = true;

    public bool Visible
    {
        get
        {
            return _visible;
        }
        set
        {
            if (_visible != value)
            {
                _visible = value;
                
                // Cached entries are null-checked, since a component destroyed after Awake
                // compares equal to null in Unity.
                if (_renderersCache != null)
                {
                    foreach (var r in _renderersCache)
                    {
                        if (r != null)
                        {
                            r.enabled = value;
                        }
                    }
                }

                if (_animationsCache != null)
                {
                    foreach (var a in _animationsCache)
                    {
                        if (a != null)
                        {
                            a.enabled = value;
                        }
                    }
                }

                if (_collidersCache != null)
                {
                    foreach (var c in _collidersCache)
                    {
                        if (c != null)
                        {
                            c.enabled = value;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The Show*Reaction calls raise _outlineAmount by 3 per second of frame time, and the
    /// coroutine lowers it by 2 per second. _outlineCoroutine keeps a single coroutine running at a
    /// time.
    /// </summary>
    private float _outlineAmount;
    private float _outlineSpeedUp = 3;
    private float _outlineSlowdown = 2;
    private UnityEngine.Color _outlineColor = UnityEngine.Color.red;
    private bool _outlineCoroutine;

    /// <summary>
    /// Switches every renderer's material to the outline shader variant, fades the amount to 0 one
    /// physics step at a time, and then switches the variant off again. Keywords are swapped by
    /// rebuilding shaderKeywords, adding the ENABLED keyword and removing the DISABLED one.
    /// </summary>
    private System.Collections.IEnumerator OutlineCoroutine()
    {
        _outlineCoroutine = true;
        var objectsThatShowOutline =
            new System.Collections.Generic.List<UnityEngine.Material>();
        foreach (var rend in GetComponentsInChildren<UnityEngine.Renderer>())
        {
            if (rend.material != null)
            {
                objectsThatShowOutline.Add(rend.material);
                var materialKeywords = new System.Collections.Generic.List<string>(rend.material.shaderKeywords);
                materialKeywords.Add("OUTLINE_ENABLED");
                materialKeywords.Remove("OUTLINE_DISABLED");
                rend.material.shaderKeywords = materialKeywords.ToArray();
            }
        }
        // The loop ends once no Show*Reaction call tops the amount up. A reaction called every
        // frame gives a net rise of about 1 per second.
        while (_outlineAmount > 0.0f)
        {
            _outlineAmount = UnityEngine.Mathf.Clamp01(_outlineAmount - _outlineSlowdown*UnityEngine.Time.deltaTime);
            foreach (var material in objectsThatShowOutline)
            {
                // The shader receives the amount squared and doubled: 1 → 2, 0.5 → 0.5, 0.25 →
                // 0.125, so the glow fades faster than the linear amount.
                material.SetFloat("_OutlineAmount", _outlineAmount*_outlineAmount*2);
                material.SetColor("_OutlineColor", _outlineColor);
            }
            yield return new UnityEngine.WaitForFixedUpdate();
        }
        // These are the materials captured when the coroutine started; the null check skips any
        // destroyed since.
        foreach (var mat in objectsThatShowOutline)
        {
            if (mat != null)
            {
                var materialKeywords = new System.Collections.Generic.List<string>(mat.shaderKeywords);
                materialKeywords.Remove("OUTLINE_ENABLED");
                materialKeywords.Add("OUTLINE_DISABLED");
                mat.shaderKeywords = materialKeywords.ToArray();
            }
        }
        _outlineCoroutine = false;
        objectsThatShowOutline = null;
    }
    private bool _isToastedEnabled;

    /// <summary>
    /// Each call adds one frame's worth to the shared amount and sets the color. Poison is green,
    /// psycho red and freeze blue, but all three share one amount and one coroutine, so the last
    /// caller's color wins.
    /// </summary>
    public void ShowPoisonReaction()
    {
        _outlineAmount = UnityEngine.Mathf.Clamp01(_outlineAmount + _outlineSpeedUp * UnityEngine.Time.deltaTime);
        _outlineColor = new UnityEngine.Color(0.3f, 1.0f, 0.2f);
        if (!_outlineCoroutine)
        {
            StartCoroutine(OutlineCoroutine());
        }
    }
    public void ShowPsychoReaction()
    {
        _outlineAmount = UnityEngine.Mathf.Clamp01(_outlineAmount + _outlineSpeedUp * UnityEngine.Time.deltaTime);
        _outlineColor = new UnityEngine.Color(1.0f, 0.3f, 0.2f);
        if (!_outlineCoroutine)
        {
            StartCoroutine(OutlineCoroutine());
        }
    }
    public void ShowFreezeReaction()
    {
        _outlineAmount = UnityEngine.Mathf.Clamp01(_outlineAmount + _outlineSpeedUp * UnityEngine.Time.deltaTime);
        _outlineColor = new UnityEngine.Color(0.5f, 0.5f, 1.0f);
        if (!_outlineCoroutine)
        {
            StartCoroutine(OutlineCoroutine());
        }
    }
    /// <summary>
    /// Turns the toasted shader variant on during the first call only, guarded by
    /// _isToastedEnabled, but writes _ToastedValue on every call.
    /// </summary>
    public void ShowBurningReaction(float toastedValue)
    {
        var rendArr = GetComponentsInChildren<UnityEngine.Renderer>();
        foreach (var rend in rendArr)
        {
            if (rend.material != null)
            {
                if (!_isToastedEnabled)
                {
                    var materialKeywords = new System.Collections.Generic.List<string>(rend.material.shaderKeywords);
                    materialKeywords.Add("TOASTED_ENABLED");
                    materialKeywords.Remove("TOASTED_DISABLED");
                    rend.material.shaderKeywords = materialKeywords.ToArray();
                }
                rend.material.SetFloat("_ToastedValue", toastedValue);
            }
        }
        _isToastedEnabled = true;
    }

    /// <summary>
    /// Only acts if toasting was turned on, so repeated calls cost nothing. _ToastedValue itself is
    /// left as it was.
    /// </summary>
    public void HideBurningReaction()
    {
        if (_isToastedEnabled)
        {
            _isToastedEnabled = false;
            var rendArr = GetComponentsInChildren<UnityEngine.Renderer>();
            foreach (var rend in rendArr)
            {
                if (rend.material != null)
                {
                    var materialKeywords = new System.Collections.Generic.List<string>(rend.material.shaderKeywords);
                    materialKeywords.Add("TOASTED_DISABLED");
                    materialKeywords.Remove("TOASTED_ENABLED");
                    rend.material.shaderKeywords = materialKeywords.ToArray();
                }
            }
        }
    }
    /// <summary>
    /// Pushes a changed target speed to every AnimationState once. FreezeAnimations and
    /// UnfreezeAnimations set state speeds directly without touching these fields, so their speeds
    /// hold until the target changes.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (_targetAnimationsSpeed != _realAnimationsSpeed)
        {
            foreach (UnityEngine.AnimationState state in _theAnimation)
            {
                state.speed = _targetAnimationsSpeed;
            }
            _realAnimationsSpeed = _targetAnimationsSpeed;
        }
    }
    /// <summary>
    /// _aimAngleUp is the desired spine tilt in degrees, and _curAimAngleUp is the tilt LateUpdate
    /// eases toward it. _applyAimAngleUp decides whether LookAt may set a nonzero target.
    /// </summary>
    private float _aimAngleUp;
    private float _curAimAngleUp;
    private bool _applyAimAngleUp;

    /// <summary>
    /// Unless StartApplyAimAngle was called, the target resets to 0, so the next LateUpdate calls
    /// ease the spine back upright.
    /// </summary>
    private void SetAimAngle(float angle)
    {
        _aimAngleUp = 0;
        if (_applyAimAngleUp)
        {
            _aimAngleUp = angle;
        }
    }

    public void StartApplyAimAngle()
    {
        _applyAimAngleUp = true;
    }

    public void EndApplyAimAngle()
    {
        _applyAimAngleUp = false;
    }

    /// <summary>
    /// Uses _spine from Awake, so it needs a rig that has the aiming bone.
    /// </summary>
    public UnityEngine.Vector3 AimingBonePosition
    {
        get { return _spine.transform.position; }
    }

    public float TargetAnimationsSpeed
    {
        get { return _targetAnimationsSpeed; }
        set { _targetAnimationsSpeed = value; }
    }

    /// <summary>
    /// Converts a freeze amount into a playback speed, applied in the next Update: 0.25 → 0.75, and
    /// 1 → 0, which stops the clips.
    /// </summary>
    public void Freeze(float freezeAmount)
    {
        _targetAnimationsSpeed = 1.0f - freezeAmount;
    }

    /// <summary>
    /// Restores the hidden limb bones to unit scale at each physics step. LateUpdate shrinks them
    /// to 0.01 again after animation, so the shrink holds only for rendering.
    /// </summary>
    private void FixedUpdate()
    {
        for (int i = 0; i < _detachedParts.Count; i++)
        {
            _detachedParts[i].localScale = UnityEngine.Vector3.one;
        }
    }

    private void LateUpdate()
    {
        // A hidden model skips head scaling, limb shrinking, end-of-clip callbacks and aiming, so
        // no callback fires while Visible is false.
        if (!_visible) return;

        // Head scale follows a global game setting. _headBone comes from ConstructCollider, which
        // must have run whenever the size differs from 1.
        float targetHeadSize = Singleton.GameEventsManager.GetEnemiesHeadSize();
        if (!UnityEngine.Mathf.Approximately(targetHeadSize, 1.0f))
        {
            _headBone.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f) * targetHeadSize;
        }

        for (int i = 0; i < _detachedParts.Count; i++)
        {
            _detachedParts[i].localScale = _detachedPartLocalScale;
        }
        // A callback may start a new action that assigns a new delegate. Comparing against the
        // saved reference keeps that new delegate; only a callback that left the delegate
        // unchanged clears it and the awaited clip.
        if (!_theAnimation.IsPlaying(_waitAnimation) && _onEndDelegate != null)
        {
            var oldDelegate = _onEndDelegate;
            _onEndDelegate.Invoke();
            if (oldDelegate == _onEndDelegate)
            {
                _onEndDelegate = null;
                _waitAnimation = string.Empty;
            }
        }
        // There is nothing to do when aiming is off and the tilt has already eased back to 0.
        if (!_applyAimAngleUp && UnityEngine.Mathf.Approximately(0, _curAimAngleUp))
        {
            return;
        }
        // Without the spine bone or a playing clip, the bone is not rotated at all.
        if (_spine == null || !_theAnimation.isPlaying)
        {
            return;
        }
        // The tilt moves at 70 degrees per second. Example: going from 0 toward 20 with deltaTime
        // 0.1, it reaches 7, then 14, and the next 21 is clamped to 20.
        const float k_AimingSpeed = 70;
        if (!UnityEngine.Mathf.Approximately(_curAimAngleUp, _aimAngleUp))
        {
            float signAngle = UnityEngine.Mathf.Sign(_aimAngleUp - _curAimAngleUp);
            _curAimAngleUp += signAngle * k_AimingSpeed * UnityEngine.Time.deltaTime;
            // Stops at the target when a step overshoots it, in either direction.
            if (signAngle < 0 && _curAimAngleUp < _aimAngleUp || (signAngle > 0 && _curAimAngleUp > _aimAngleUp))
            {
                _curAimAngleUp = _aimAngleUp;
            }
        }
        // 0.017453292 converts degrees to radians for this RotateAround overload. The rotation is
        // applied after the animation has posed the bone this frame, so it sits on top of the clip
        // and does not accumulate.
        _spine.RotateAround(transform.right, 0.017453292f * _curAimAngleUp);
    }

    public UnityEngine.Transform GrenadeBindDummy
    {
        // The bone is looked up by name on every read.
        get { return Utils.FindTransform(transform, GrenadeBindBoneName); }
    }

    private void OnDrawGizmos()
    {
        // Editor gizmos: a red line along Spine1's up axis, and yellow lines joining every bone
        // under SKELETON to its parent.
        UnityEngine.Transform spine = Utils.FindTransform(gameObject.transform, "Bip01 Spine1");
        if (spine == null) return;
        UnityEngine.Gizmos.color = UnityEngine.Color.red;
        UnityEngine.Gizmos.DrawLine(spine.position, spine.position + spine.up);
        UnityEngine.Transform skeleton_tr = Utils.FindTransform(transform,"SKELETON");
        UnityEngine.Gizmos.color = UnityEngine.Color.yellow;
        GizmoBones(skeleton_tr);
    }

    /// <summary>
    /// Walks the hierarchy depth-first, drawing one line from each transform that has a parent to
    /// that parent.
    /// </summary>
    private void GizmoBones(UnityEngine.Transform tr)
    {
        if (tr.parent != null)
        {
            UnityEngine.Gizmos.DrawLine(tr.position, tr.parent.position);
        }
        foreach (UnityEngine.Transform child in tr)
        {
            GizmoBones(child);                          //recursive call
        }
    }

    protected override void ConstructCollider()
    {
        // Both collider objects are parented to their bone at zero local offset and identity
        // rotation, so they follow the animated bones.
        _bodyColliderBone = new UnityEngine.GameObject(ColliderBodyName);
        _bodyColliderBone.transform.parent = Utils.FindTransform(gameObject.transform, BodyBoneName);
        _bodyColliderBone.transform.localPosition = UnityEngine.Vector3.zero;
        _bodyColliderBone.transform.localRotation = UnityEngine.Quaternion.identity;

        _headColliderBone = new UnityEngine.GameObject(ColliderHeadName);
        _headColliderBone.transform.parent = Utils.FindTransform(gameObject.transform, HeadBoneName);
        _headColliderBone.transform.localPosition = UnityEngine.Vector3.zero;
        _headColliderBone.transform.localRotation = UnityEngine.Quaternion.identity;

        // _headBone is set here, not in Awake; LateUpdate's head scaling relies on it.
        _headBone = Utils.FindTransformRecursive(transform, "Bip01 Head");

        var bodyRigidBody = _bodyColliderBone.AddComponent<UnityEngine.Rigidbody>();
        if (bodyRigidBody != null)
        {
            // Kinematic bodies move with the bone instead of being simulated, while still taking
            // part in collisions and raycasts.
            bodyRigidBody.isKinematic = true;
        }

        UnityEngine.CapsuleCollider bodyCollider = _bodyColliderBone.AddComponent<UnityEngine.CapsuleCollider>();
        AIBehaviour behaviour = GetComponent<AIBehaviour>();
        // The layer comes from AIBehaviour.Ally; without that component the collider keeps the new
        // GameObject's default layer.
        if (behaviour != null)
            bodyCollider.gameObject.layer = behaviour.Ally
                                                ? Const.AllyLayer
                                                : Const.EnemyLayer;
        bodyCollider.radius = BodyColliderRadius;
        bodyCollider.height = BodyColliderLength;
        // Direction 0 aligns the capsule with the bone's local X axis.
        bodyCollider.direction = 0;
        bodyCollider.center = BodyColliderOffset;
        // RootResponder points back to this character, so a hit on the collider child can be
        // traced to its owner.
        RootResponder bodyRootResp = _bodyColliderBone.AddComponent<RootResponder>();
        bodyRootResp.RootObject = gameObject;

        var headRigidBody = _headColliderBone.AddComponent<UnityEngine.Rigidbody>();
        if (headRigidBody != null)
        {
            headRigidBody.isKinematic = true;
        }
        UnityEngine.SphereCollider headCollider = _headColliderBone.AddComponent<UnityEngine.SphereCollider>();
        if (behaviour != null)
            headCollider.gameObject.layer = behaviour.Ally
                                                ? Const.AllyLayer
                                                : Const.EnemyLayer;

        headCollider.radius = HeadColliderRadius;
        headCollider.center = HeadColliderOffset;
        RootResponder headRootResp = _headColliderBone.AddComponent<RootResponder>();
        headRootResp.RootObject = gameObject;

        _aimingBone = Utils.FindTransform(gameObject.transform, AimingBoneName);
    }

    protected override void SwitchCollider(bool enable)
    {
        // Enables or disables both hit colliders. The rigidbodies stay kinematic either way, so
        // the colliders keep tracking the bones.
        UnityEngine.Transform bodyCollBone = _bodyColliderBone.transform;
        bodyCollBone.collider.enabled = enable;
        bodyCollBone.rigidbody.isKinematic = true;

        UnityEngine.Transform headCollBone = _headColliderBone.transform;
        headCollBone.collider.enabled = enable;
        headCollBone.rigidbody.isKinematic = true;
    }
    
    public override void SwitchRagdoll(bool enabled)
    {
        // On enable, animation stops and any pending callback is dropped, so LateUpdate cannot
        // fire it on a ragdolled body. Disabling only calls the base method.
        base.SwitchRagdoll(enabled);
        if (!enabled)
        {
            return;
        }
        _theAnimation.Stop();
        _waitAnimation = string.Empty;
        _onEndDelegate = null;
    }

    private UnityEngine.GameObject _snapShot;

    public void CreateSnapshot()
    {
        // Bakes the current skinned pose into a separate object. It is unparented so it stays in
        // place while the character moves, and placed on the Default layer.
        _snapShot = FreezeSkinned.GenerateFrozenSkin(GetComponentInChildren<UnityEngine.SkinnedMeshRenderer>());
        _snapShot.transform.parent = null;
        _snapShot.layer = UnityEngine.LayerMask.NameToLayer("Default");
    }
    public void DestroySnapshot()
    {
        if (_snapShot != null)
        {
            // The baked mesh is destroyed as well as the object.
            Destroy(_snapShot.GetComponent<UnityEngine.MeshFilter>().sharedMesh);
            Destroy(_snapShot);
        }
    }
    public void MoveSnapshot(UnityEngine.Vector3 dir)
    {
        if (_snapShot != null)
        {
            _snapShot.transform.position += dir;
        }
    }

    public void StartFly()
    {
        _waitAnimation = FlyAnimation;
        _theAnimation.CrossFade(_waitAnimation, 0.5f);
        // Speed is Random.value mapped to 0.75–1.25, so a value of 0.8 gives 1.15. The fly clip
        // becomes the awaited clip, but no callback is set here.
        _theAnimation[_waitAnimation].speed = (UnityEngine.Random.value - 0.5f) * 0.5f + 1.0f;
    }
    public void StartFall()
    {
        _waitAnimation = FallAnimation;
        _theAnimation.CrossFade(FallAnimation, 0.5f);
    }
    public void StartCoverSitIdle()
    {
        // Plays a random cover-sit idle, and when it stops the callback cross-fades to the first
        // variant. That callback leaves _onEndDelegate unchanged, so LateUpdate clears it after
        // one run, and the first variant then plays with nothing awaited.
        _onEndDelegate = () =>
        {
            _waitAnimation = CoverSitIdle[0];
            _theAnimation.CrossFade(_waitAnimation);
        };
        string[] coversits = CoverSitIdle;
        int index = UnityEngine.Random.Range(0, coversits.Length);
        _theAnimation.CrossFade(coversits[index]);
        _waitAnimation = coversits[index];
    }

    private UnityEngine.Transform _spine;

    public void LookAt(UnityEngine.Vector3 point, float latency)
    {
        // The spine tilt target is the angle between straight up and the direction to a point 0.15
        // above the spine, minus 90. Level gives 0, 30° above gives -30, and 30° below gives +30.
        if (_spine != null)
        {
            UnityEngine.Vector3 toPoint = point - (_spine.position + UnityEngine.Vector3.up*0.15f);
            float angle = UnityEngine.Mathf.Abs(UnityEngine.Vector3.Angle(
                UnityEngine.Vector3.up, toPoint.normalized)) - 90;
            SetAimAngle(angle);
        }
        // The target is flattened to the character's height, so the body only turns about the
        // vertical axis.
        point.y = transform.position.y;
        // A latency near 0 gives a huge rate, and because Vector3.Lerp clamps t to 1, the body
        // then faces the target at once.
        float latencyScale = UnityEngine.Mathf.Approximately(latency, 0)
                                 ? 10000
                                 : 1/latency;
        // Lerps from one unit ahead toward the target. Latency 0.5 with deltaTime 0.02 gives t =
        // 0.04, so the facing moves 4% of the way each frame.
        point = UnityEngine.Vector3.Lerp(transform.position + transform.forward, point,
                                               latencyScale*UnityEngine.Time.deltaTime);
        transform.LookAt(point, UnityEngine.Vector3.up);
    }

    public void StartRun()
    {
        int animationIndex = UnityEngine.Random.Range(0, RunAnimation.Length);
        // Run, crouch and strafe cross-fade over 0.3 s and stop clips on the same layer, but they
        // set no awaited clip or callback.
        _theAnimation.CrossFade(RunAnimation[animationIndex], 0.3f, UnityEngine.PlayMode.StopSameLayer);
    }

    public void StartRunAwayFromFire()
    {
        // Picks one of the two run-on-fire clips at random.
        _theAnimation.CrossFade(BurningAnimation);
    }

    public void StartCrouch()
    {
        int animationIndex = UnityEngine.Random.Range(0, Crouch.Length);
        _theAnimation.CrossFade(Crouch[animationIndex], 0.3f, UnityEngine.PlayMode.StopSameLayer);
    }

    public void StartStrafeLeft()
    {
        _theAnimation.CrossFade(StrafeLeft, 0.3f, UnityEngine.PlayMode.StopSameLayer);
    }

    public void StartStrafeRight()
    {
        _theAnimation.CrossFade(StrafeRight, 0.3f, UnityEngine.PlayMode.StopSameLayer);
    }

    public void StartShootingLooped(AIHuman_ShootPoseType pose)
    {
        // Looped fire blends in over a full second. A pose without a case leaves the current clip
        // playing.
        switch (pose)
        {
            case AIHuman_ShootPoseType.PoseStanding:
                _theAnimation.CrossFade(StandShootloop, 1.0f);
                break;
            case AIHuman_ShootPoseType.PoseSitLeft:
                _theAnimation.CrossFade(LeftSitShootloop, 1.0f);
                break;
            case AIHuman_ShootPoseType.PoseSitRight:
                _theAnimation.CrossFade(RightSitShootloop, 1.0f);
                break;
            case AIHuman_ShootPoseType.PoseSit:
                _theAnimation.CrossFade(ShootSitShootloop, 1.0f);
                break;
            case AIHuman_ShootPoseType.PoseWalk:
                _theAnimation.CrossFade(WalkShootloop, 1.0f);
                break;
            case AIHuman_ShootPoseType.PoseStationaryGun:
                _theAnimation.CrossFade(StationaryGunShootloop, 1.0f);
                break;

        }
    }

    public void DoFlyFall(AIAnimationEndedDelegate onEnd)
    {
        _waitAnimation = FallAnimation;
        // Play switches instantly, unlike the cross-fades used elsewhere.
        _theAnimation.Play(_waitAnimation);
        _onEndDelegate = onEnd;
    }

    public void DoFlyFallStandup(AIAnimationEndedDelegate onEnd)
    {
        // Plays the clip from FallStandupSitPoseAnimation, which by default ends in the cover-sit
        // pose.
        _waitAnimation = FallStandupSitPoseAnimation;
        _theAnimation.Play(_waitAnimation);
        _onEndDelegate = onEnd;
    }
    public void DoSingleShot(AIHuman_ShootPoseType pose, AIAnimationEndedDelegate onEnd)
    {
        string animName = null;
                
        // Stationary gun, and any other pose without a case, leaves animName null, so onEnd runs
        // at once instead of waiting for a clip.
        switch (pose)
        {
            case AIHuman_ShootPoseType.PoseStanding:
                animName = StandShootSingle;
                    break;
            case AIHuman_ShootPoseType.PoseSitLeft:
                animName = LeftSitShootSingle;
                    break;
                    
            case AIHuman_ShootPoseType.PoseSitRight:
                animName = RightSitShootSingle;
                    break;
            case AIHuman_ShootPoseType.PoseSit:
                animName = ShootSitShootSingle;
                    break;
            case AIHuman_ShootPoseType.PoseWalk:
                animName = WalkShootSingle;
                break;
        }
        if (animName != null)
        {
            _waitAnimation = animName;
            _theAnimation.CrossFade(animName, 0.5f);
            _onEndDelegate = onEnd;
        }
        else
        {
            onEnd();
        }
    }
    public void DoPsychoStart(ref float time)
    {
        // Reports the start clip's length through time so the caller can wait on it; no callback
        // is installed.
        var animName = PsychoStartAnimation;
        if (animName != null)
        {
            _theAnimation.CrossFade(animName, 0.5f);
            time = _theAnimation[animName].length;
        }        
    }
    public void DoPsycho(AIAnimationEndedDelegate onEnd)
    {
        // Int Range(0, 2) gives 0 or 1, an even pick between the two psycho idles.
        var index = UnityEngine.Random.Range(0, 2);

        var animName = PsychoIdleAnimation1;

        if (index == 1)
        {
            animName = PsychoIdleAnimation2;
        }
        if (animName != null)
        {
            _waitAnimation = animName;
            _theAnimation.CrossFade(animName, 0.5f);
            _onEndDelegate = onEnd;            
        }
        else
        {
            onEnd();
        }        
    }

    public void ResetAnimationDelegate()
    {
        // Cancels the pending callback, so nothing fires when the current clip ends.
        _waitAnimation = null;
        _onEndDelegate = null;
    }

    public void DoStunt(AIAnimationEndedDelegate endDelegate)
    {
        _onEndDelegate = endDelegate;
        // The random stunt clip is chosen once and stored, so the same name is both played and
        // awaited.
        _waitAnimation = StuntIdle;
        _theAnimation.CrossFade(_waitAnimation, 0.5f);
    }
    public void DoBurningStay(AIAnimationEndedDelegate endDelegate)
    {
        _onEndDelegate = endDelegate;
        // Reads StandBurn once, which advances the alternation shared by all humans.
        _waitAnimation = StandBurn;
        _theAnimation.CrossFade(_waitAnimation, 0.3f);
    }

    public void StartShock(AIHuman_ShootPoseType pose)
    {
        // Standing snaps to the shock clip with Play, while the other listed poses blend into it.
        // Stationary gun has no case and keeps its clip.
        switch(pose)
        {
            case AIHuman_ShootPoseType.PoseStanding:
                _theAnimation.Play(ShockIdle);
                break;
            case AIHuman_ShootPoseType.PoseSitLeft:
                _theAnimation.CrossFade(ShockIdle);
                break;
            case AIHuman_ShootPoseType.PoseSitRight:
                _theAnimation.CrossFade(ShockIdle);
                break;
            case AIHuman_ShootPoseType.PoseSit:
                _theAnimation.CrossFade(ShockIdle);
                break;
            case AIHuman_ShootPoseType.PoseWalk:
                _theAnimation.CrossFade(ShockIdle);
                break;
        }
    }
    public void StartIdle(AIHuman_ShootPoseType pose, float angle = 0.0f)
    {
        switch (pose)
        {
            case AIHuman_ShootPoseType.PoseStanding:
                _theAnimation.CrossFade(StandIdle);
                break;
            case AIHuman_ShootPoseType.PoseSitLeft:
                _theAnimation.CrossFade(LeftSitIdle);
                break;
            case AIHuman_ShootPoseType.PoseSitRight:
                _theAnimation.CrossFade(RightSitIdle);
                break;
            case AIHuman_ShootPoseType.PoseSit:
                _theAnimation.CrossFade(ShootSitIdle);
                break;
            case AIHuman_ShootPoseType.PoseWalk:
                // An angle within ±10 keeps the straight walk clip; above 10 picks the left
                // variant and below -10 the right. Example: 15 → walkRifleUpLeft.
                if (UnityEngine.Mathf.Abs(angle) < 10f)
                {
                    _theAnimation.CrossFade(WalkIdle); 
                }
                else if (angle > 0f)
                {
                    _theAnimation.CrossFade(WalkIdleLeft);
                }
                else
                {
                    _theAnimation.CrossFade(WalkIdleRight);
                }
                break;
        }
    }

    public void FreezeAnimations(bool crouching)
    {
        // Stops clips by zeroing each state's speed directly, leaving the target and real speed
        // fields alone so Update does not undo it.
        foreach (UnityEngine.AnimationState state in _theAnimation)
        {
            state.speed = 0;
        }

        UnityEngine.GameObject iceObj = _iceBig;

        AIHumanBehaviour_Wrapper humanWr = GetComponent<AIHumanBehaviour_Wrapper>();
        // Air ice is used when the wrapper reports flying, small ice when crouching, and big ice
        // otherwise. Only ground ice gets a random rotation about the vertical axis.
        if (humanWr != null && humanWr.Flying)
        {
            iceObj = _iceAir;
        }
        else
        {
            if (crouching)
            {
                iceObj = _iceSmall;
            }
            iceObj.transform.localRotation = UnityEngine.Quaternion.AngleAxis(UnityEngine.Random.value * 360, UnityEngine.Vector3.up);
        }
        iceObj.gameObject.SetActive(true);
        iceObj.transform.localPosition = UnityEngine.Vector3.zero;
        // The ice starts at zero scale and becomes visible only as DoScaleIce grows it.
        iceObj.transform.localScale = UnityEngine.Vector3.zero;
    }

    public void UnfreezeAnimations()
    {
        // Resets every clip to speed 1 regardless of TargetAnimationsSpeed, so a slowdown in force
        // before the freeze is not restored.
        foreach (UnityEngine.AnimationState st in _theAnimation)
        {
            st.speed = 1.0f;
        }
        _iceBig.gameObject.SetActive(false);
        _iceSmall.gameObject.SetActive(false);
        _iceAir.gameObject.SetActive(false);
    }

    public void DoScaleIce(float timeScale)
    {
        // Scales all three ice objects from 0 to 2 as timeScale goes from 0 to 1, so 0.5 gives
        // scale 1; only the active one is visible. Lerp clamps timeScale values outside 0..1.
        _iceBig.transform.localScale = UnityEngine.Vector3.Lerp(UnityEngine.Vector3.zero, UnityEngine.Vector3.one * 2, timeScale);
        _iceSmall.transform.localScale = UnityEngine.Vector3.Lerp(UnityEngine.Vector3.zero, UnityEngine.Vector3.one * 2, timeScale);
        _iceAir.transform.localScale = UnityEngine.Vector3.Lerp(UnityEngine.Vector3.zero, UnityEngine.Vector3.one * 2, timeScale);
    }

    public void DoXrayDeath(AIHuman_DeathPoseType deathPose, AIAnimationEndedDelegate onEnd)
    {
        _waitAnimation = XRayDeathAnimation;
        // StopAll halts every layer, including an upper-body reload.
        _theAnimation.Play(_waitAnimation, UnityEngine.PlayMode.StopAll);
        _onEndDelegate = onEnd;        
    }
    
    public void DoDeath(AIHuman_DeathPoseType deathPose, AIAnimationEndedDelegate onEnd)
    {
        // A pose without a case leaves the previously awaited clip in place but still installs
        // onEnd, which then fires when that older clip stops.
        switch(deathPose)
        {
            case AIHuman_DeathPoseType.PoseSitShoot:
                _waitAnimation = SitShootDeathAnimation;
                _theAnimation.Play(_waitAnimation, UnityEngine.PlayMode.StopAll);
                break;
            case AIHuman_DeathPoseType.PoseStanding:
                _waitAnimation = DeathAnimation;
                _theAnimation.Play(_waitAnimation, UnityEngine.PlayMode.StopAll);
                break;
            case AIHuman_DeathPoseType.PoseCoverSit:
                _waitAnimation = CoverSitDeathAnimation;
                _theAnimation.Play(_waitAnimation, UnityEngine.PlayMode.StopAll);
                break;
        }

        _onEndDelegate = onEnd;
    }

    public void DoSurrenderStand(AIAnimationEndedDelegate onEnd)
    {
        // The speed is set before playing: a random 1–1.5 times the current real speed. With a
        // real speed of 0.75 it falls between 0.75 and 1.125, so an already slowed character stays
        // slowed.
        _theAnimation[SurrendererStandAnimation].speed = UnityEngine.Random.Range(1f, 1.5f) * _realAnimationsSpeed;
        _theAnimation.Play(SurrendererStandAnimation, UnityEngine.PlayMode.StopAll);
        _waitAnimation = SurrendererStandAnimation;
        _onEndDelegate = onEnd;
    }

    public void SurrenderIdle()
    {
        // Makes the idle the awaited clip without touching the callback, so any pending callback
        // now waits on the idle.
        _theAnimation.CrossFade(SurrendererIdleAnimation);
        _waitAnimation = SurrendererIdleAnimation;
    }

    public void DoSurrenderLieDown(AIAnimationEndedDelegate onEnd)
    {
        _theAnimation[SurrendererLieDownAnimation].speed = UnityEngine.Random.Range(1f, 1.5f) * _realAnimationsSpeed;
        _theAnimation.CrossFade(SurrendererLieDownAnimation);
        _waitAnimation = SurrendererLieDownAnimation;
        _onEndDelegate = onEnd;
    }

    public void DoReload(AIAnimationEndedDelegate onEnd = null)
    {
        // The reload is put on layer 1 and limited to Spine1 and its children, so it plays on the
        // upper body while lower-layer clips keep running. StopSameLayer stops only other layer-1
        // clips.
        _theAnimation[ReloadAnimation].layer = 1;
        _theAnimation[ReloadAnimation].AddMixingTransform(Utils.FindTransform(gameObject.transform, "Bip01 Spine1"), true);
        _theAnimation.Play(ReloadAnimation, UnityEngine.PlayMode.StopSameLayer);
        _waitAnimation = ReloadAnimation;
        _onEndDelegate = onEnd;
    }

    public void DoGrenadeThrowStart(bool partOfMovementHuman, bool partOfMovementAllyHuman, AIAnimationEndedDelegate notifyDelegate)
    {
        // The ally flag selects the long throw and otherwise the close throw. partOfMovementHuman
        // overrides both with the fail variant; DoGrenadeThrowEnd uses the same rule for the end
        // clips.
        string grenAnim = partOfMovementAllyHuman ? GrenadeThrowLongStart : GrenadeThrowCloseStart; 
        if (partOfMovementHuman) 
            grenAnim = GrenadeThrowCloseStartThemself;
        _theAnimation.CrossFade(grenAnim);
        _waitAnimation = grenAnim;
        _onEndDelegate = notifyDelegate;
    }

    public void DoGrenadeThrowEnd(bool partOfMovementHuman, bool partOfMovementAllyHuman, AIAnimationEndedDelegate notifyDelegate)
    {
        string grenAnim = partOfMovementAllyHuman ? GrenadeThrowLongEnd : GrenadeThrowCloseEnd; 
        if (partOfMovementHuman) 
            grenAnim = GrenadeThrowCloseEndThemself;
        _theAnimation.CrossFade(grenAnim);
        _waitAnimation = grenAnim;
        _onEndDelegate = notifyDelegate;
    }

    public void DoOfficerSpawning(AIAnimationEndedDelegate onEnd, AIHuman_ShootPoseType pose)
    {
        string anim = string.Empty;
        // Poses other than the two side sits fall back to the standing spawn clip.
        switch(pose)
        {
            case AIHuman_ShootPoseType.PoseStanding:
                anim = OfficerSpawning;
                break;

            case AIHuman_ShootPoseType.PoseSitLeft:
                anim = OfficerSpawningLeft;
                break;
                    
            case AIHuman_ShootPoseType.PoseSitRight:
                anim = OfficerSpawningRight;
                break;

            default :
                 anim = OfficerSpawning;
                break;
        }
        _theAnimation.CrossFade(anim);
        _waitAnimation = anim;
        _onEndDelegate = onEnd;
    }

    public void DoShootingPoseToCoverSit(AIHuman_ShootPoseType pose, AIAnimationEndedDelegate onEnd, out float transitionTime)
    {
        string destAnim = string.Empty;
        // Every case shares a random index of 0 or 1, so each array used here needs at least two
        // clips. Walk and stationary gun leave destAnim empty, and then transitionTime is 0 and
        // onEnd runs immediately.
        int index = UnityEngine.Random.Range(0, 2);
        switch (pose)
        {
            case AIHuman_ShootPoseType.PoseStanding:
                destAnim = StandToCoverSit[index];
                break;

            case AIHuman_ShootPoseType.PoseSitLeft:
                destAnim = LeftSitToCoverSit[index];
                break;
                    
            case AIHuman_ShootPoseType.PoseSitRight:
                destAnim = RightSitToCoverSit[index];
                break;

            case AIHuman_ShootPoseType.PoseSit:
                destAnim = ShootSitToCoverSit[index];
                break;
        }
        if (string.IsNullOrEmpty(destAnim))
        {
            transitionTime = 0.0f;
            onEnd();
            return;
        }
        _theAnimation.CrossFade(destAnim);
        _waitAnimation = destAnim;
        // AnimationState.length is the clip's length in seconds at normal speed, returned to the
        // caller for scheduling.
        transitionTime = _theAnimation[_waitAnimation].length;
        _onEndDelegate = onEnd;
    }

    public void DoCoverSitToShootingPose(AIHuman_ShootPoseType pose, AIAnimationEndedDelegate onEnd, out float transitionTime)
    {
        string destAnim = string.Empty;
        int index = 0;
        // Each case draws its index over its own array's length; stationary gun has a single clip.
        switch (pose)
        {
            case AIHuman_ShootPoseType.PoseStanding:
                index = UnityEngine.Random.Range(0, CoverSitToStand.Length);
                destAnim = CoverSitToStand[index];
                break;

            case AIHuman_ShootPoseType.PoseSitLeft:
                index = UnityEngine.Random.Range(0, CoverSitToLeftSit.Length);
                destAnim = CoverSitToLeftSit[index];
                break;
                    
            case AIHuman_ShootPoseType.PoseSitRight:
                index = UnityEngine.Random.Range(0, CoverSitToRightSit.Length);
                destAnim = CoverSitToRightSit[index];
                break;

            case AIHuman_ShootPoseType.PoseSit:
                index = UnityEngine.Random.Range(0, CoverSitToShootSit.Length);
                destAnim = CoverSitToShootSit[index];
                break;

            case AIHuman_ShootPoseType.PoseStationaryGun:
                destAnim = CoverSitToStationaryGunShootSit;
                break;
        }
        _theAnimation.CrossFade(destAnim);
        _waitAnimation = destAnim;
        transitionTime = _theAnimation[_waitAnimation].length;
        _onEndDelegate = onEnd;
    }

    public UnityEngine.Transform BodyTransform()
    {
        return _bodyColliderBone.transform;
    }

    public override UnityEngine.Vector3 GetAimingBoneLocation()
    {
        // _aimingBone is set in ConstructCollider, so this needs that method to have run.
        return _aimingBone.position;
    }

    public void StartImpact(AIAnimationEndedDelegate onEnd, AIHuman_ImpactPoseType pose, bool hardDamage, out bool impact)
    {
        // PoseNone reports impact false and changes nothing. Otherwise hardDamage chooses the
        // heavier impact clip over a randomized hit clip, blended in over 0.05 s.
        if (pose != AIHuman_ImpactPoseType.PoseNone)
        {
            impact = true;

            if (!hardDamage)
            {
                switch(pose)
                {
                    case AIHuman_ImpactPoseType.PoseStanding:
                        _waitAnimation = StandHit;
                        break;

                    case AIHuman_ImpactPoseType.PoseSitLeft:
                        _waitAnimation = LeftSitHit;
                        break;

                    case AIHuman_ImpactPoseType.PoseSitRight:
                        _waitAnimation = RightSitHit;
                        break;

                    case AIHuman_ImpactPoseType.PoseSit:
                        _waitAnimation = DipHit;
                        break;

                    case AIHuman_ImpactPoseType.PoseCover:
                        _waitAnimation = CoverSitHit;
                        break;

                    case AIHuman_ImpactPoseType.PoseStationaryGun:
                        _waitAnimation = MachinegunHit;
                        break;
                }
            }
            else
            {
                switch(pose)
                {
                    case AIHuman_ImpactPoseType.PoseStanding:
                        _waitAnimation = StandImpact;
                        break;

                    case AIHuman_ImpactPoseType.PoseSitLeft:
                        _waitAnimation = LeftImpact;
                        break;

                    case AIHuman_ImpactPoseType.PoseSitRight:
                        _waitAnimation = RightImpact;
                        break;

                    case AIHuman_ImpactPoseType.PoseSit:
                        _waitAnimation = DipImpact;
                        break;

                    case AIHuman_ImpactPoseType.PoseCover:
                        _waitAnimation = CoverSitImpact;
                        break;

                    case AIHuman_ImpactPoseType.PoseStationaryGun:
                        _waitAnimation = MachineGunImpactAnimation;
                        break;
                }
            }
            _theAnimation.CrossFade(_waitAnimation, 0.05f);
            // Wraps rather than replaces the pending callback. When the hit clip stops, the new
            // onEnd runs first and then the interrupted action's callback, so that action still
            // completes; either one may be null.
            AIAnimationEndedDelegate old = _onEndDelegate;
            _onEndDelegate = () =>
            {
                if (onEnd != null)
                {
                    onEnd();
                }
                if (old != null)
                {
                    old();
                }
            };
        }
        else
        {
            impact = false;
        }
    }

    public bool IsBodyCollider(UnityEngine.GameObject obj)
    {
        // Only the body collider object matches; the head collider does not.
        return _bodyColliderBone == obj;
    }
}
