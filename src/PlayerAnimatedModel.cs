/*
 * Plays and tracks the player character's legacy Animation clips, and offers one-call actions for
 * cover, running, shooting, reloading, weapon swaps, grenades, wall jumps, death and revive. Each
 * action picks a clip name from the quality setting and the cover type and starts it through
 * StartAnimationWrapper. Most actions also store a single completion callback and the clip name in
 * _waitAnimation, and LateUpdate calls that callback once the clip stops or reaches its end. Awake
 * must run first: it finds the bones, adds hit colliders to the spine and head, and sets up the
 * foot step triggers that EnableFootSteps and EnableFootDust use later. Aiming pitch is kept as an
 * angle that LateUpdate adds to the spine bone after each animated pose. A ragdoll death swaps the
 * model for a spawned body and hands the callback to a timer in Update instead.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Bone and collider lookups in Awake search from transform.root, so the component works inside the
/// whole player hierarchy rather than only its own subtree.
/// </summary>
public class PlayerAnimatedModel : MonoBehaviour
{
    /// <summary>
    /// Spawned ragdoll copy. While it is non-null, RagdollDeath ignores further calls until
    /// RagdollRevive destroys it.
    /// </summary>
    private GameObject _ragdollBody;
    /// <summary>
    /// Seconds left before the ragdoll death callback fires. UpdateRagdollDeath counts it down once
    /// per frame.
    /// </summary>
    private float _deathTime;
    /// <summary>
    /// While this is true, Update and LateUpdate skip all normal animation work and run only the
    /// ragdoll timer.
    /// </summary>
    private bool _isRagdollDead;
    /// <summary>
    /// Spine bone that Awake gives the capsule hit collider. It is also the fallback when the
    /// aiming bone is missing.
    /// </summary>
    private Transform _centerBoneTransform;
    private Transform _aimingBoneTransform;
    /// <summary>
    /// Bone that LateUpdate pitches by _verticalRotationAngle on top of the animated pose.
    /// </summary>
    private Transform _spineBoneTransform;
    private Transform _headBoneTransform;

    /// <summary>
    /// EnableFootDust creates these per foot and passes them to the foot step emitters.
    /// </summary>
    private ParticleSystem _leftStepDust;
    private ParticleSystem _rightStepDust;

    private ParticleSystem _leftStepWater;
    private ParticleSystem _rightStepWater;
    
    private Animation _theAnimation;
	
	/// <summary>
	/// Aiming pitch in radians. SetLookDirection, LookAiming and the reset in Update all convert
	/// from degrees before storing it.
	/// </summary>
	private float _verticalRotationAngle;
	/// <summary>
	/// Pitch in degrees, captured when a reset starts. Update blends from this value towards zero.
	/// </summary>
	private float _resetVerticalRotationAngle;
	/// <summary>
	/// Inverse of the reset duration, so that multiplying it by deltaTime advances _resetProgress.
	/// A reset lasting 0.5 s gives 2.
	/// </summary>
	private float _resetAimingAnglesTimeCoef;
	private bool _resetAimingAngles;
	/// <summary>
	/// Blend factor of the pitch reset. It starts at 0 and is clamped to 1.
	/// </summary>
	private float _resetProgress;
	
	private Transform _leftFootTransform;	
	private Transform _rightFootTransform;
		
	/// <summary>
	/// Run clip last started by UpdateRunAnimation. Its normalized time is read so the phase
	/// carries into the next start.
	/// </summary>
	private string _currentRunningAnimationName;
	
	public delegate void AnimationAdditionalEffectDelegate();
	/// <summary>
	/// Optional hook that Update runs every frame while an action is active. LateUpdate clears it
	/// together with the completion callback.
	/// </summary>
	private AnimationAdditionalEffectDelegate _onAdditionalEffectDelegate;
	
	public delegate void AnimationEndedDelegate();
	/// <summary>
	/// Single completion slot shared by every action. Starting a new action replaces a pending
	/// callback without calling it.
	/// </summary>
	private AnimationEndedDelegate _onEndDelegate;
	/// <summary>
	/// Clip whose end LateUpdate waits for. DoAnimationWrapper sets it, and it is cleared only when
	/// a stored callback is fired.
	/// </summary>
	private string _waitAnimation;
	
    public enum EDeathType
    {
        SimpleDeath = 0,
        /// <summary>
        /// StayDeath shares the value 0 with SimpleDeath, so DoDeath handles it through the
        /// SimpleDeath case.
        /// </summary>
        StayDeath = SimpleDeath,
        SitDeath = 1,
        RagdollDeath = 2,
    };
    
    /// <summary>
    /// Chooses the revive clip on high-end players only. DoRevive sends STAY_REVIVE and any
    /// unlisted value to the plain revive.
    /// </summary>
    public enum EReviveType
    {
    	STAY_REVIVE = 0,
    	SIT_REVIVE = 1,
    	LEFT_REVIVE = 2,
    	RIGHT_REVIVE = 3,
    	RUN_REVIVE = 4,
    }

    /// <summary>
    /// Argument of DoSpecialIdle. NONE starts no clip.
    /// </summary>
    public enum ESpecialIdleType
    {
      NONE =0,
      STAY_SPECIAL = 1,
      SIT_SPECIAL = 2,
      LEFT_SPECIAL = 3,
      RIGHT_SPECIAL = 4,
      BAZOOKA_SPECIAL = 5
    }
	
#region Model bones
    /// <summary>
    /// Bone and dummy names of the character rig. They are looked up by name with
    /// Utils.FindTransform.
    /// </summary>
    private String BONE_AIMING_NAME = "Bip001 Spine2";
    private String BONE_COLLIDER_NAME = "Bip001 Spine";
    private String BONE_SPINE_NAME = "Bip001 Spine1";
    private String BONE_HEAD_NAME = "Bip001 Head";
    private String DUMMY_WEAPON_NAME = "Dummy_weap";
    private String DUMMY_GREANADE_LEFT_NAME = "Dummy_grenade_L_hand";
    private String DUMMY_GREANADE_RIGHT_NAME = "Dummy_grenade_R_hand";
    private String DUMMY_HELMET_NAME = "Dummy_helmet";

    /// <summary>
    /// Sideways offsets in world units along a vantage point's right axis, used by
    /// GetTargtePosition for standing covers.
    /// </summary>
    public float OffsetLeftCover = -1.0f;
    public float OffsetRightCover = 1.0f;

    public float SpecialIdleDelayMin = 5.0f;
    public float SpecialIdleDelayMax = 10.0f;

    /// <summary>
    /// Returns the bone that carries the capsule hit collider. It is null until Awake has run.
    /// </summary>
    public Transform GetBodyCollider()
    {
        return _centerBoneTransform;
    }
    
    /// <summary>
    /// Each read searches the model's subtree by name again, so callers that use it often in one
    /// frame can keep the result.
    /// </summary>
    public Transform HelmetDummy
    {
        get
        {
            return Utils.FindTransform(transform, DUMMY_HELMET_NAME);
        }
    }
    
    public Transform WeaponDummy
    {
        get
        {
            return Utils.FindTransform(transform, DUMMY_WEAPON_NAME);
        }
    }

    public Transform GrenadeLeftBindDummy
    {
        get
        {
            return Utils.FindTransform(transform, DUMMY_GREANADE_LEFT_NAME);
        }
    }

    public Transform GrenadeRightBindDummy
    {
        get
        {
            return Utils.FindTransform(transform, DUMMY_GREANADE_RIGHT_NAME);
        }
    }
#endregion

    #region Animations
    /// <summary>
    /// Pools of clip names. The properties below pick one entry with UnityEngine.Random.Range(int,
    /// int), whose upper bound is exclusive, so a two-entry pool yields index 0 or 1.
    /// </summary>
    private String[] run_stop_to_sit_cover_animations = 
            new String[]
            {
                "run_stop_to_cover_front",
                "run_stop_to_cover_front3"
            };

    private String[] run_stop_to_left_cover_animations =
            new String[]
            {
                "run_stop_to_cover_left"
            };

    private String[] run_stop_to_right_cover_animations =
            new String[]
            {
                "run_stop_to_cover_right"
            };

    /// <summary>
    /// On high-end players each read may return either sliding clip. Otherwise it always returns
    /// the first one.
    /// </summary>
    private String SLIDE_TO_SIT
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return run_stop_to_sit_cover_animations[UnityEngine.Random.Range(0, run_stop_to_sit_cover_animations.Length)];
			}
			return run_stop_to_sit_cover_animations[0];
			
        }
    }
    /// <summary>
    /// The pool has a single entry, so the random pick always returns that clip.
    /// </summary>
    private String ARRIVE_TO_LEFT_COVER
    {
        get
        {
            return run_stop_to_left_cover_animations[UnityEngine.Random.Range(0, run_stop_to_left_cover_animations.Length)];
        }
    }
    private String ARRIVE_TO_RIGHT_COVER
    {
        get
        {
            return run_stop_to_right_cover_animations[UnityEngine.Random.Range(0, run_stop_to_right_cover_animations.Length)];
        }
    }
    private String SITTING_IN_COVER
    {
        get
        {
            return "cover_block_stay";
        }
    }
    private String SITTING_RELOAD_WEAPON
    {
        get
        {
            return "cover_block_reload";
        }
    }
    private String STAYING_LEFT_RELOAD_WEAPON
    {
        get
        {
            return "cover_left_reload";
        }
    }
    private String STAYING_RIGHT_RELOAD_WEAPON
    {
        get
        {
            return "cover_right_reload";
        }
    }
    private String STAYING_LEFT_DISTORT_WEAPON
    {
        get
        {
            return "normal_distort";
        }
    }
    private String STAYING_RIGHT_DISTORT_WEAPON
    {
        get
        {
            return "normal_distort";
        }
    }
    private String STAYING_IN_LEFT_COVER
    {
        get
        {
            return "cover_left_stay";
        }
    }
    private String RUN_CROUCH_LEFT_TO_LEFT_COVER
    {
        get
        {
            return "runCrouchLeftToPoseLeft";
        }
    }
    private String RUN_CROUCH_LEFT_TO_SIT_COVER {
        get {
            return "runCrouchLeftToCoverSit";
        }
    }
    private String RUN_CROUCH_RIGHT_TO_SIT_COVER {
        get {
            return "runCrouchRightToCoverSit";
        }
    }
    private String RUN_CROUCH_RIGHT_TO_RIGHT_COVER {
        get {
            return "runCrouchRightToPoseRight";
        }
    }
    private String RUN_CROUCH_TO_RIGHT_COVER {
        get {
            return "runCrouchToCoverRight";
        }
    }
    private String RUN_CROUCH_TO_SIT_COVER {
        get {
            return "runCrouchToCoverSit";
        }
    }
    private String STAYING_IN_RIGHT_COVER
    {
        get
        {
            return "cover_right_stay";
        }
    }
    private String TAKE_SITTING_COVER
    {
        get
        {
            return "stand_to_cover_block";
        }
    }
    private String TAKE_FROM_SITTING_COVER
    {
        get
        {
            return "cover_block_to_stand";
        }
    }
    private String TAKE_STANDING_LEFT_COVER
    {
        get
        {
            return "normal_to_left";
        }
    }
    private String TAKE_FROM_STANDING_LEFT_COVER
    {
        get
        {
            return "left_to_normal";
        }
    }
    private String TAKE_STANDING_RIGHT_COVER
    {
        get
        {
            return "normal_to_right";
        }
    }
    private String TAKE_FROM_STANDING_RIGHT_COVER
    {
        get
        {
            return "right_to_normal";
        }
    }
    private String RELOAD_WEAPON
    {
        get
        {
            return "normal_reload";
        }
    }
    private String DISTORT_WEAPON
    {
        get
        {
            return "normal_distort";
        }
    }
    private String DISTORT_SHOTGUN
    {
        get
        {
            return "normal_recharge_shotgun";
        }
    }
    private String IRONSIGHT_DISTORT_SHOTGUN
    {
        get
        {
            return "ironsight_recharge_shotgun";
        }
    }
    private String START_SWITCH_WEAPON
    {
        get
        {
            return "normal_swap_01";
        }
    }
    private String START_SWITCH_WEAPON_SITTING
    {
        get
        {
            return "cover_block_swap_01";
        }
    }

    private String START_SWITCH_WEAPON_STAYING_LEFT
    {
        get
        {
            return "cover_left_swap_01";
        }
    }

    private String START_SWITCH_WEAPON_STAYING_RIGHT
    {
        get
        {
            return "cover_right_swap_01";
        }
    }

    private String END_SWITCH_WEAPON
    {
        get
        {
            return "normal_swap_02";
        }
    }
    private String END_SWITCH_WEAPON_SITTING
    {
        get
        {
            return "cover_block_swap_02";
        }
    }
    private String END_SWITCH_WEAPON_STAYING_LEFT
    {
        get
        {
            return "cover_left_swap_02";
        }
    }
    private String END_SWITCH_WEAPON_STAYING_RIGHT
    {
        get
        {
            return "cover_right_swap_02";
        }
    }
    /// <summary>
    /// On players that are not high-end the scoped idle falls back to the normal idle, as many
    /// properties below fall back to a shared base clip.
    /// </summary>
    private String IDLE_IN_SCOPE
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "ironsight_stay";
			}
            return "normal_stay";
        }
    }
    private String IDLE
    {
        get
        {
            return "normal_stay";
        }
    }
    /// <summary>
    /// Special idles use the long variants only on high-end players. Otherwise they return the
    /// plain idle clip of the same pose.
    /// </summary>
    private String SPECIAL_IDLE
    {
	get
	{
		       if (SylerenQualityRenderSettings.HiEndPlayer)
		       {
        	       return "normal_stay_long";
		       }
	       	   return "normal_stay";
	}
    }
    private String SPECIAL_IDLE_SIT
    {
	get
	{
		       if (SylerenQualityRenderSettings.HiEndPlayer)
		       {
        	       return "cover_block_stay_long";
		       }
	       	   return "cover_block_stay";
	}
    }
    private String SPECIAL_IDLE_LEFT
    {
	get
	{
		       if (SylerenQualityRenderSettings.HiEndPlayer)
		       {
        	       return "cover_left_stay_long";
		       }
	       	   return "cover_left_stay";
	}
    }

    private String SPECIAL_IDLE_RIGHT
    {
	get
	{
		       if (SylerenQualityRenderSettings.HiEndPlayer)
		       {
        	       return "cover_right_stay_long";
		       }
	       return "cover_right_stay";
	}
    }
    
    private String SPECIAL_IDLE_BAZOOKA
    {
	get
	{
		       if (SylerenQualityRenderSettings.HiEndPlayer)
		       {
        	       return "bazooka_idle_long";
		       }
	       	   return "bazooka_idle";
	}
    }
    
    private String DEATH
    {
        get
        {
            return "normal_death";
        }
    }
    /// <summary>
    /// Players that are not high-end use the standing death clip in sitting cover too.
    /// </summary>
    private String SIT_DEATH
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "cover_block_death";
			}
			return "normal_death";
        }
    }

    private String REVIVE
    {
        get
        {
            return "revive";
        }
    }
    /// <summary>
    /// The revive variants all fall back to the plain revive clip on players that are not high-end.
    /// </summary>
    private String SIT_REVIVE
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "sitRevive";
			}
			return "revive";
        }
    }
    private String LEFT_REVIVE
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "leftRevive";
			}
			return "revive";
        }
    }
    private String RIGHT_REVIVE
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "rightRevive";
			}
			return "revive";
        }
    }
    private String RUN_REVIVE
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "runSlowRevive";
			}
			return "revive";
        }
    }
    private String SHOTGUN_SHOT_IN_SCOPE
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "ironsight_fire_shotgun";
			}
			return "normal_fire_shotgun";
        }
    }
    private String SHOT_IN_SCOPE
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "ironsight_fire";
			}
			return "normal_fire";
        }
    }
    private String SHOT_IN_SCOPE_HARD
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "ironsight_fire_hard";
			}
			return "normal_fire";
        }
    }
    private String SHOT_IN_SCOPE_LOOP
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "ironsight_fire_loop";
			}
			return "normal_fire_loop";
        }
    }
    /// <summary>
    /// Without high-end, the no-recoil loops fall back to the idle pose, so firing shows no extra
    /// body motion.
    /// </summary>
    private String SHOT_NONE_RECOIL_IN_SCOPE_LOOP
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "ironsight_fire_noRecoil";
			}
			return "normal_stay";
        }
    }
    /// <summary>
    /// Rail charging holds the idle pose.
    /// </summary>
    private String CHARGE_RAIL
    {
        get
        {
            return "normal_stay";
        }
    }
    private String SHOTGUN_SHOT
    {
        get
        {
            return "normal_fire_shotgun";
        }
    }
    private String SHOT
    {
        get
        {
            return "normal_fire";
        }
    }
    private String SHOT_HARD
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "normal_fire_hard";
			}
			return "normal_fire";
        }
    }
    private String SHOT_LOOP
    {
        get
        {
            return "normal_fire_loop";
        }
    }
    private String SHOT_NONE_RECOIL_LOOP
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "normal_fire_noRecoil";
			}
			return "normal_stay";
        }
    }
    private String START_RUN
    {
        get
        {
            return "get_out_cover_broken";
        }
    }
    private String RUN_FAST
    {
        get
        {
            return "run_fast";
        }
    }
    private String RUN_SLOW
    {
        get
        {
            return "run_slow";
        }
    }
    private String RUN_CROUCH_LEFT
    {
        get
        {
            return "run_crouch_left";
        }
    }
    private String RUN_CROUCH_RIGHT
    {
        get
        {
            return "run_crouch_right";
        }
    }
    private String RUN_CROUCH
    {
        get
        {
            return "run_crouch";
        }
    }
    private String TRANSITION_SITTING_COVER_TO_RUN_CROUCH
    {
        get
        {
            return "coverSitToRunCrouch";
        }
    }
    private String TRANSITION_SITTING_COVER_TO_RUN_CROUCH_LEFT
    {
        get
        {
            return "coverSitToRunCrouchLeft";
        }
    }
    private String TRANSITION_SITTING_COVER_TO_RUN_CROUCH_RIGHT
    {
        get
        {
            return "coverSitToRunCrouchRight";
        }
    }
    private String TRANSITION_LEFT_COVER_TO_RUN_CROUCH_LEFT
    {
        get
        {
            return "coverLeftToRunCrouchLeft";
        }
    }
    private String TRANSITION_RIGHT_COVER_TO_RUN_CROUCH_RIGHT
    {
        get
        {
            return "coverRightToRunCrouchRight";
        }
    }
    private String TRANSITION_RIGHT_COVER_TO_RUN_CROUCH
    {
        get
        {
            return "coverRightToRunCrouch";
        }
    }
    private String JUMP_OVER_WALL
    {
        get
        {
            return "get_out_cover";
        }
    }
    private String JUMP_OVER_SMALL_WALL
    {
        get
        {
            return "get_out_cover_low";
        }
    }
    private String THROW_GRENADE_START
    {
        get
        {
            return "grenade_throw_rhand_start";
        }
    }
    private String THROW_GRENADE_END
    {
        get
        {
            return "grenade_throw_rhand_end";
        }
    }
    private String THROW_COVER_SIT_GRENADE_START
    {
        get
        {
            return "cover_sit_grenade_throw_start";
        }
    }
    private String THROW_COVER_SIT_GRENADE_END
    {
        get
        {
            return "cover_sit_grenade_throw_end";
        }
    }
    private String THROW_COVER_RIGHT_GRENADE_START
    {
        get
        {
            return "cover_right_grenade_throw_start";
        }
    }
    private String THROW_COVER_RIGHT_GRENADE_END
    {
        get
        {
            return "cover_right_grenade_throw_end";
        }
    }
    private String THROW_COVER_LEFT_GRENADE_START
    {
        get
        {
            return "cover_left_grenade_throw_start";
        }
    }
    private String THROW_COVER_LEFT_GRENADE_END
    {
        get
        {
            return "cover_left_grenade_throw_end";
        }
    }
    private String PREPARE_JUMP_BIG_WALL
    {
        get
        {
            return "prepare_jump_wall";
        }
    }
    private String SUCCESS_JUMP_BIG_WALL
    {
        get
        {
            return "success_jump_wall";
        }
    }
    private String FAIL_JUMP_BIG_WALL
    {
        get
        {
            return "fail_jump_wall";
        }
    }
    /// <summary>
    /// Only high-end players get separate right-hand wall jump clips. Otherwise the left-hand ones
    /// are reused.
    /// </summary>
    private String PREPARE_JUMP_BIG_WALL_RIGHT_HAND
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "prepare_jump_wall_rhand";
			}
			return "prepare_jump_wall";
        }
    }
    private String SUCCESS_JUMP_BIG_WALL_RIGHT_HAND
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "success_jump_wall_rhand";
			}
			return "success_jump_wall";
        }
    }
    private String FAIL_JUMP_BIG_WALL_RIGHT_HAND
    {
        get
        {
            if (SylerenQualityRenderSettings.HiEndPlayer)
			{
				return "fail_jump_wall_rhand";
			}
			return "fail_jump_wall";
        }
    }
    private String PREPARE_JUMP_SMALL_WALL
    {
        get
        {
            return "prepare_jump_wall_low";
        }
    }
    private String SUCCESS_JUMP_SMALL_WALL
    {
        get
        {
            return "success_jump_wall_low";
        }
    }
    private String FAIL_JUMP_SMALL_WALL
    {
        get
        {
            return "fail_jump_wall_low";
        }
    }
    private String BAZOOKA_IDLE
    {
        get
        {
            return "bazooka_idle";
        }
    }
    private String BAZOOKA_SHOOT
    {
        get
        {
            return "bazooka_shoot";
        }
    }
    private String BAZOOKA_UP
    {
        get
        {
            return "bazooka_swap_02";
        }
    }
    private String BAZOOKA_DOWN
    {
        get
        {
            return "bazooka_swap_01";
        }
    }
    private String BAZOOKA_THROW
    {
        get
        {
            return "bazooka_throw";
        }
    }
    private String HELMET_FLY_OFF
    {
        get
        {
            return "helmetOff";
        }
    }
    /// <summary>
    /// Length in seconds of whichever clip SLIDE_TO_SIT returns at the time of the read.
    /// </summary>
    public float RunToVPSitAnimationLength
    {
        get
        {
            return _theAnimation[SLIDE_TO_SIT].length;
        }
    }

    #endregion   
	
#region Lifecycle method

    /// <summary>
    /// init all bones
    /// </summary>
    private void Awake()
    {   
        // Takes the first Animation in the children. The rest of Awake and every action assume it
        // exists.
        _theAnimation = GetComponentInChildren<Animation>();
        _theAnimation.Play(IDLE);
        // The switch-start clips are sped up once here: 2x in the open and in standing covers, 3x
        // when sitting. No method in this class sets these clips' speed again, so the factors
        // persist.
        _theAnimation[START_SWITCH_WEAPON].speed *= 2.0f;
        _theAnimation[START_SWITCH_WEAPON_SITTING].speed *= 3.0f;
        _theAnimation[START_SWITCH_WEAPON_STAYING_LEFT].speed *= 2.0f;
        _theAnimation[START_SWITCH_WEAPON_STAYING_RIGHT].speed *= 2.0f;

        // Bones are searched from the hierarchy root, while the dummy properties search only this
        // object's subtree.
        _centerBoneTransform = Utils.FindTransform(transform.root, BONE_COLLIDER_NAME);
        _aimingBoneTransform = Utils.FindTransform(transform.root, BONE_AIMING_NAME);

        // Falls back to the spine collider bone when the rig has no aiming bone, so
        // GetAimingTargetLocation still returns a body position.
        if (_aimingBoneTransform == null)
            _aimingBoneTransform = _centerBoneTransform;

        _spineBoneTransform = Utils.FindTransform(transform.root, BONE_SPINE_NAME);
        _headBoneTransform = Utils.FindTransform(transform.root, BONE_HEAD_NAME);
        
		// The spine gets a capsule hit collider with a kinematic Rigidbody, which follows the
		// animated bone instead of being moved by physics.
		CapsuleCollider collider = _centerBoneTransform.gameObject.AddComponent<CapsuleCollider>();
		Rigidbody rigidbody = _centerBoneTransform.gameObject.AddComponent<Rigidbody>();
		rigidbody.isKinematic = true;
        collider.radius = 0.25f;
        collider.height = 1.5f;
		// Direction 0 lays the capsule along the bone's local X axis. With centre 0.2, height 1.5
		// and radius 0.25 it spans from -0.55 to 0.95 on that axis.
		collider.direction = 0;
        collider.center = new Vector3(0.2f, 0, 0);
        
        // Each hit collider gets a RootResponder that holds a reference to the hierarchy root
        // object.
        RootResponder script = collider.gameObject.AddComponent<RootResponder>();
        script.RootObject = transform.root.gameObject;
		
		// The head collider sits on a new child of the head bone, with zero local position and
		// rotation, so it follows the bone through parenting.
		GameObject headCollider = new GameObject("HeadCollider");
		headCollider.transform.parent = _headBoneTransform;
		headCollider.transform.localPosition = Vector3.zero;
        headCollider.transform.localRotation = Quaternion.identity;
		
		SphereCollider headColliderComponent = headCollider.AddComponent<SphereCollider>();
        // Sphere of radius 0.15, centred 0.1 back along the head bone's local X axis.
        headColliderComponent.center = new Vector3(-0.1f, 0, 0);
		headColliderComponent.radius = 0.15f;
		
		RootResponder scriptHead = headColliderComponent.gameObject.AddComponent<RootResponder>();
        scriptHead.RootObject = transform.root.gameObject;

        // Removes whatever was placed under the weapon dummy in the model.
        Utils.DestroyChildren(WeaponDummy);
        
        // Walks the whole model subtree and turns on light probe use for every renderer it finds.
        UseProbesApply(transform);
        
        // A blob shadow stands in when dynamic shadows are off. Its height above the model origin
        // is random, between 0.001 and 0.021 units.
        if (!SylerenQualityRenderSettings.UseDynamicShadows)
        {
            var blob_prefab = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/Prefabs/BlobShadow.prefab");
	        blob_prefab.transform.parent = transform;
	        blob_prefab.transform.localPosition = new Vector3(0.0f, Random.value * 0.02f + 0.001f, 0.0f);
	        blob_prefab.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        }

		// The toe bones serve as the step sensors for both feet.
		_leftFootTransform =  Utils.FindTransform(transform, "Bip001 L Toe0");
		_rightFootTransform = Utils.FindTransform(transform, "Bip001 R Toe0");
		
		// Each foot becomes a trigger sphere of radius 0.1 that carries the sound id for its side.
		InitFootstep(_leftFootTransform, 0.1f, SoundManager.SOUND_PLAYER_LEFT_FOOT_STEP);
		InitFootstep(_rightFootTransform, 0.1f, SoundManager.SOUND_PLAYER_RIGHT_FOOT_STEP);
		
		// Step triggers start disabled. EnableFootSteps has to be called to turn them on.
		DisableFootSteps();
		
		
		// AlwaysAnimate keeps the clips and the bone pose updating even when the model is off
		// screen, so the bone colliders and clip progress keep moving.
		_theAnimation.cullingType = AnimationCullingType.AlwaysAnimate;
		_theAnimation.enabled = false;
		_theAnimation.enabled = true;
		
		// No pitch reset is pending at start.
		_resetVerticalRotationAngle = 0.0f;
		_resetAimingAnglesTimeCoef = 1.0f;
		_resetAimingAngles = false;
		_resetProgress = 0.0f;
    }
	
	/// <summary>
	/// Unity sends trigger messages only when one side has a Rigidbody, so each foot gets a
	/// kinematic one that moves with the bone. The trigger sphere and the OnStepCollisionEvent sit
	/// on the same object.
	/// </summary>
	private void InitFootstep(Transform foot, float collisionSphereRadius, string sound_id)
	{
		Rigidbody rigidbody = foot.gameObject.AddComponent<Rigidbody>();
		rigidbody.isKinematic = true;
		SphereCollider collider = foot.gameObject.AddComponent<SphereCollider>();
		collider.radius = collisionSphereRadius;
		collider.isTrigger = true;
		OnStepCollisionEvent stepEmitter = foot.gameObject.AddComponent<OnStepCollisionEvent>();
        stepEmitter.fired_sound_id = sound_id;
	}
	
    /// <summary>
    /// Recursive depth-first walk. Objects without a Renderer are passed over, but their children
    /// are still visited.
    /// </summary>
    private void UseProbesApply(Transform oneOfTransform)
    {
       	Renderer renderer = oneOfTransform.gameObject.GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.useLightProbes = true;
        }
        
        for (int i =0; i < oneOfTransform.childCount; i++)
        {
            UseProbesApply(oneOfTransform.GetChild(i));
        }
    }

	/// <summary>
	/// Needs the feet found in Awake. It only toggles the two trigger spheres and leaves the
	/// emitters and particles in place.
	/// </summary>
	public void EnableFootSteps()
	{
		_leftFootTransform.gameObject.GetComponent<SphereCollider>().enabled = true;
		_rightFootTransform.gameObject.GetComponent<SphereCollider>().enabled = true;
	}

	public void DisableFootSteps()
	{
		_leftFootTransform.gameObject.GetComponent<SphereCollider>().enabled = false;
		_rightFootTransform.gameObject.GetComponent<SphereCollider>().enabled = false;
	}
	
    /// <summary>
    /// Needs the feet found in Awake. Each call instantiates new systems at the feet, parents them
    /// so they travel with the bones, and stops them at once so they do not play on creation.
    /// Instances from an earlier call stay under the feet.
    /// </summary>
    public void EnableFootDust(ParticleSystem dustStep, ParticleSystem waterStep)
    {
        _leftStepDust = UnityEngine.Object.Instantiate(dustStep, _leftFootTransform.position, Quaternion.identity) as ParticleSystem;
		_leftStepDust.transform.parent = _leftFootTransform;
        _leftStepDust.Stop();

        OnStepCollisionEvent stepEmitter = _leftFootTransform.gameObject.GetComponent<OnStepCollisionEvent>();
        // The emitter exists only if InitFootstep ran on this foot. Without it the particle system
        // is still created but is not attached to any emitter.
        if (stepEmitter)
        {
            stepEmitter.dust_particle_system = _leftStepDust;
        }

        _rightStepDust = UnityEngine.Object.Instantiate(dustStep, _rightFootTransform.position, Quaternion.identity) as ParticleSystem;
		_rightStepDust.transform.parent = _rightFootTransform;
        _rightStepDust.Stop();

        stepEmitter = _rightFootTransform.gameObject.GetComponent<OnStepCollisionEvent>();
        if (stepEmitter)
        {
            stepEmitter.dust_particle_system = _rightStepDust;
        }

        // Water splashes are optional. With null, the water fields and the emitters' water systems
        // keep their previous values.
        if (waterStep != null)
        {
            _leftStepWater = UnityEngine.Object.Instantiate(waterStep, _leftFootTransform.position, Quaternion.identity) as ParticleSystem;
            _leftStepWater.transform.parent = _leftFootTransform;
            _leftStepWater.Stop();

            stepEmitter = _leftFootTransform.gameObject.GetComponent<OnStepCollisionEvent>();
            if (stepEmitter)
            {
                stepEmitter.water_particle_system = _leftStepWater;
            }

            _rightStepWater = UnityEngine.Object.Instantiate(waterStep, _rightFootTransform.position, Quaternion.identity) as ParticleSystem;
            _rightStepWater.transform.parent = _rightFootTransform;
            _rightStepWater.Stop();

            stepEmitter = _rightFootTransform.gameObject.GetComponent<OnStepCollisionEvent>();
            if (stepEmitter)
            {
                stepEmitter.water_particle_system = _rightStepWater;
            }
        }
    }

#endregion

// Should be setup of player look direction. General API.
    public void SetLookDirection(Vector3 direction)
    {
	    // Yaw goes to the whole model and pitch goes to the spine. For example, looking down by
	    // 30° gives eulerAngles.x = 30, stored as 0.524 rad. Looking up by 30° gives 330°, stored
	    // as 5.76 rad, which is the same tilt.
	    Quaternion rotation = Quaternion.LookRotation(direction, Vector3.up);
        float horAngle = rotation.eulerAngles.y;
        transform.eulerAngles = new Vector3(0.0f, horAngle, 0.0f);
        _verticalRotationAngle = rotation.eulerAngles.x * Mathf.PI / 180.0f;
    }

	public void LookAiming(float hor_angle, float vert_angle)
    {
        // Both angles arrive in degrees. Only the vertical one is converted, because the model's
        // transform takes degrees directly.
        transform.eulerAngles = new Vector3(0, hor_angle, 0.0f);
        _verticalRotationAngle = vert_angle * Mathf.PI / 180.0f;
    }

	public void ResetAimingAngles(float time)
	{
		// A zero or negative time returns without starting a reset and leaves the pitch as it is.
		if (time <= 0.0f)
			return;
		
		// Converts the stored radians back to degrees, because Update blends with Mathf.LerpAngle.
		_resetVerticalRotationAngle = 180.0f / Mathf.PI * _verticalRotationAngle;
		_resetAimingAnglesTimeCoef = 1.0f / time;
		_resetProgress = 0.0f;
		_resetAimingAngles = true;
	}
	
    /// <summary>
    /// World position of the aiming bone, read at call time, so it reflects the latest evaluated
    /// pose.
    /// </summary>
    public Vector3 GetAimingTargetLocation()
    {
        return _aimingBoneTransform.position;
    }

    public void RotateTo(Vector3 direction, float rotateSpeed)
    {
        Quaternion src = transform.rotation;
        Quaternion trg = Quaternion.LookRotation(direction);

        // The Slerp fraction is deltaTime times speed, so each frame covers a fixed share of the
        // remaining turn. At 60 fps and speed 6 that share is 0.1. Slerp clamps fractions above 1,
        // which snaps straight to the target.
        transform.rotation = Quaternion.Slerp(src, trg, Time.deltaTime * rotateSpeed);
    }

    /// <summary>
    /// Turns to face the direction at once, with no smoothing.
    /// </summary>
    public void RotateTo(Vector3 direction)
    {
        Quaternion trg = Quaternion.LookRotation(direction);

        transform.rotation = trg;
    }

    /// <summary>
    /// Looks for a RootMotionSynchronizer on this object or its parents, switches it to manual
    /// choice and names the clip it should follow. Without a synchronizer nothing happens.
    /// </summary>
    private void ResetRootMotion(string animName)
    {
        RootMotionSynchronizer sync = Utils.GetComponentInParent<RootMotionSynchronizer>(gameObject);
        if (sync != null)
        {
            sync.AutomaticAnimationChoosing = false;
            sync.ManualSelectPlayingAnimation(animName);
        }
    }

    /// <summary>
    /// Asks the synchronizer to recompute. Callers do this right after Animation.Sample so it works
    /// from the new clip's pose.
    /// </summary>
    private void ReEvaluateRootMotion()
    {
        RootMotionSynchronizer sync = Utils.GetComponentInParent<RootMotionSynchronizer>(gameObject);
          
        if (sync != null)
        {
          sync.ReEvaluate();
        }
    }
    
    private void StartAnimationWrapper(string animName, float crossfadeTime, bool stopAllAnimations, bool resetRootMotion)
        {
        // The synchronizer is switched to the new clip before the clip itself starts.
        if (resetRootMotion)
        {
            ResetRootMotion(animName);
        }
	
    	// With nothing playing there is no pose to blend from, so the fade is dropped and the clip
    	// starts at once.
    	if (!_theAnimation.isPlaying)
    	{
    		crossfadeTime = 0.0f;
    	}
		
		if (Mathf.Approximately(crossfadeTime, 0.0f))
		{
        // Stop() halts and rewinds every clip, the target included, so Play with StopAll starts
        // the target from its first frame with nothing else running.
        if (stopAllAnimations)
        {
          _theAnimation.Stop();
          _theAnimation.Play(animName, PlayMode.StopAll);
		}
		else
		{
          // Play's default mode stops only the other clips on the same layer.
          _theAnimation.Play(animName);
		}
		}
		else
		{
		if (stopAllAnimations)
        {
          // CrossFade fades the clip in over crossfadeTime seconds while fading the others out.
          // With StopAll it stops every other clip regardless of layer.
          _theAnimation.CrossFade(animName, crossfadeTime, PlayMode.StopAll);
		}
		else
		{
          _theAnimation.CrossFade(animName, crossfadeTime);
		}
		}
    }

    /// <summary>
    /// Records the clip name so LateUpdate can fire _onEndDelegate when it ends. Calls that go
    /// straight to StartAnimationWrapper, such as idle, run and shot loops, leave the earlier wait
    /// in place.
    /// </summary>
    private void DoAnimationWrapper(string animName, float crossfadeTime, bool stopAllAnimations, bool resetRootMotion)
	{
		_waitAnimation = animName;
		StartAnimationWrapper(animName, crossfadeTime, stopAllAnimations, resetRootMotion);
	}
	
	public void Update()
    {
        // During a ragdoll death only the death timer runs. The per-frame hook and the pitch reset
        // pause.
        if(_isRagdollDead)
        {
            UpdateRagdollDeath();
            return;
        }
	
	    // The hook is set by an action such as DoThrowBazooka and runs every frame until its
	    // callback fires.
	    if(_onAdditionalEffectDelegate != null)
	    {
	    	_onAdditionalEffectDelegate();
	    }
	    
    	if (_resetAimingAngles)
    	{
            // Example: a reset from 30° over 0.5 s adds 2 × deltaTime per frame. After 0.25 s
            // progress is 0.5 and LerpAngle gives 15°, stored as 0.262 rad.
            _resetProgress = Mathf.Clamp(_resetProgress + _resetAimingAnglesTimeCoef * Time.deltaTime, 0.0f, 1.0f);
    		_verticalRotationAngle = Mathf.Deg2Rad * Mathf.LerpAngle(_resetVerticalRotationAngle, 0.0f, _resetProgress);
			
    		// The reset stops once the angle reaches zero. _resetProgress is not cleared here; a
    		// later reset clears it in ResetAimingAngles.
    		if (Mathf.Approximately(_verticalRotationAngle, 0.0f))
    		{
    			_resetAimingAngles = false;
    		}
    	}
    }
	
	/// <summary>
	/// Only the fast run clip is started here. Its playback speed follows the movement speed, so
	/// the steps match ground speed.
	/// </summary>
	public void UpdateRunAnimation(float speed)
	{
		String animName = _currentRunningAnimationName;
		float crossfadeTime = 0.5f;
		float prevNormalizedTime = 0.0f;
		// Reads the phase of the previous run clip so a restart resumes the stride instead of
		// starting from frame zero.
		if (_theAnimation[animName] != null)
		{
			prevNormalizedTime = _theAnimation[animName].normalizedTime;
		}

		// Restarts the clip only when the fast run is not already playing. Otherwise only its
		// speed is updated below.
		if (!_theAnimation.IsPlaying(RUN_FAST))
		{
			_currentRunningAnimationName = RUN_FAST;
            StartAnimationWrapper(RUN_FAST, crossfadeTime, false, true);
			// The normalized time is set after the start, so the fade-in begins from the carried
			// phase.
			_theAnimation[RUN_FAST].normalizedTime = prevNormalizedTime;
		}
		// At 5.6 m/s the clip plays at normal speed. For example, 2.8 m/s gives speed 0.5 and 8.4
		// m/s gives 1.5.
		_theAnimation[RUN_FAST].speed = speed / RUN_FAST_SPEED_M_SEK;
	}

	private float RUN_FAST_SPEED_M_SEK = 5.6f;
	private float RUN_SLOW_SPEED_M_SEK = 3.75f;
	
    /// <summary>
    /// Replaces the animated model with a spawned ragdoll. deleg runs after RagdollDeathTime
    /// seconds through UpdateRagdollDeath, not through LateUpdate.
    /// </summary>
    public void RagdollDeath(AnimationEndedDelegate deleg)
    {        
        // Returns when a ragdoll is already active or no ragdoll prefab is set. deleg is then
        // neither stored nor called.
        if(_ragdollBody != null || PlayerRoot.Instance.RagdollDeadBody == null)
            return;
		
        _ragdollBody = Instantiate(PlayerRoot.Instance.RagdollDeadBody, transform.position, transform.rotation) as GameObject;
        // Copies the current bone pose so the ragdoll starts in the same posture as the animated
        // model.
        Utils.CopyTransformsRecurse(transform, _ragdollBody.transform);
        // The animated model is hidden and its colliders disabled until RagdollRevive turns them
        // back on.
        Utils.SetVisibilityForGameObject(gameObject, false);
        Utils.SetEnableGameObjectColliders(gameObject, false);
        
        
        // Only the first Rigidbody found in the ragdoll gets the push. forward and up are
        // perpendicular unit vectors, so their sum has length √2 and the speed is about 28.3 units
        // per second.
        _ragdollBody.GetComponentInChildren<Rigidbody>().velocity = (transform.forward + Vector3.up) * 20;
		
		var head = Utils.FindTransform(_ragdollBody.transform, BONE_HEAD_NAME);
		// When the helmet dummy holds nothing, every MeshRenderer under the ragdoll's head bone is
		// hidden.
		if (head != null && HelmetDummy.GetChildCount() <= 0)
		{
			var meshRenderers = head.GetComponentsInChildren<MeshRenderer>();
			foreach(MeshRenderer meshRenderer in meshRenderers)
			{
				meshRenderer.enabled = false;
			}
		}
		
		_deathTime=PlayerRoot.Instance.RagdollDeathTime;
        _onEndDelegate = deleg;
        _isRagdollDead = true;
    }
    
    /// <summary>
    /// DoRevive calls this for ragdoll deaths. With no ragdoll present it only shows the model and
    /// re-enables its colliders.
    /// </summary>
    public void RagdollRevive()
    {
        if(_ragdollBody != null)
        {
            Destroy(_ragdollBody);
            _ragdollBody = null;
        }
        Utils.SetVisibilityForGameObject(gameObject, true);
        Utils.SetEnableGameObjectColliders(gameObject, true);

        // Binds the current weapon to the weapon dummy again, but only when a weapon root exists
        // and holds a current weapon.
        if(PlayerWeaponRoot.Exists && PlayerWeaponRoot.CurrentWeaponBehaviour != null)
            PlayerWeaponRoot.CurrentWeaponBehaviour.BindTo(WeaponDummy);
    }
    
    private void UpdateRagdollDeath()
    {
        // The countdown runs only while a callback is stored. Without one the ragdoll state stays
        // on.
        if(_onEndDelegate != null)
        {
            if (_deathTime > 0)
                _deathTime-=Time.deltaTime;
            else
            {
                // State is cleared and the field emptied before the call, so the callback can
                // start a new action and store its own callback without it being wiped.
                _isRagdollDead = false;
                _deathTime = 0;

                AnimationEndedDelegate del = _onEndDelegate;
                _onEndDelegate = null;
                del();
            }
        }
    }

    /// <summary>
    /// Runs after the Animation component has posed the bones this frame, so the completion check
    /// sees this frame's state and the spine pitch lands on top of the new pose.
    /// </summary>
    private void LateUpdate()
    {
        if(_isRagdollDead)
            return;
        
        bool called = false;
        if (_waitAnimation != null)
        {
            // A clip counts as finished when it stopped playing or its normalized time reached 1.
            // A clip replaced by another before its end also counts as finished.
            if (!_theAnimation.IsPlaying(_waitAnimation) || _theAnimation[_waitAnimation].normalizedTime >= 1.0f)
            {
                // With no callback stored, for example after CancelDelegate, _waitAnimation stays
                // set and PlayingReload keeps reporting it.
                if (_onEndDelegate != null)
                {
                    // Everything is cleared before the call, so a callback that starts another
                    // action keeps that action's new callback, clip and hook.
                    AnimationEndedDelegate del = _onEndDelegate;
                    _onEndDelegate = null;
                    _waitAnimation = null;
                    _onAdditionalEffectDelegate = null;
                    del();
	      	      		called = true;
                }
            }
        }
        
	    // The called flag applies the pitch on the frame a callback fired, even if no clip is
	    // playing.
	    if (_theAnimation.isPlaying || called)
	    {
	        // Applied only while a clip plays, because the playing clip sets the bone pose again
	        // each frame and the rotation does not pile up.
	        _spineBoneTransform.RotateAround(transform.right, _verticalRotationAngle);
		}
    }
	
	/// <summary>
	/// Normalized time of whichever grenade start clip is playing, checked in the order below.
	/// Returns 0 when none is playing.
	/// </summary>
	public float GetThrowGrenadeAnimationProgress
	{
        get
        {
		    if (_theAnimation.IsPlaying(THROW_GRENADE_START))
		    {
		        return _theAnimation[THROW_GRENADE_START].normalizedTime;
		    }

            if (_theAnimation.IsPlaying(THROW_COVER_SIT_GRENADE_START))
            {
                return _theAnimation[THROW_COVER_SIT_GRENADE_START].normalizedTime;
            }

           if (_theAnimation.IsPlaying(THROW_COVER_LEFT_GRENADE_START))
           {
                return _theAnimation[THROW_COVER_LEFT_GRENADE_START].normalizedTime;
           }

           if (_theAnimation.IsPlaying(THROW_COVER_RIGHT_GRENADE_START))
           {
                return _theAnimation[THROW_COVER_RIGHT_GRENADE_START].normalizedTime;
           }
		   return 0.0f;
        }
	}
	
	/// <summary>
	/// Normalized time of the sideways crouch run, left checked before right. Returns 0 otherwise.
	/// </summary>
	public float VantagePointAnimationProgress
	{
        get
        {
		    if (_theAnimation.IsPlaying(RUN_CROUCH_LEFT))
		    {
		        return _theAnimation[RUN_CROUCH_LEFT].normalizedTime;
		    }

            if (_theAnimation.IsPlaying(RUN_CROUCH_RIGHT))
            {
                return _theAnimation[RUN_CROUCH_RIGHT].normalizedTime;
            }
		   return 0.0f;
        }
	}
	
	/// <summary>
	/// Normalized time of the clip that leaves cover into a crouch run. Returns 0 when none of the
	/// six is playing.
	/// </summary>
	public float TransitionBeginAnimationProgress
	{
        get
        {
		    if (_theAnimation.IsPlaying(TRANSITION_SITTING_COVER_TO_RUN_CROUCH))
		    {
		        return _theAnimation[TRANSITION_SITTING_COVER_TO_RUN_CROUCH].normalizedTime;
		    }

            if (_theAnimation.IsPlaying(TRANSITION_SITTING_COVER_TO_RUN_CROUCH_LEFT))
            {
                return _theAnimation[TRANSITION_SITTING_COVER_TO_RUN_CROUCH_LEFT].normalizedTime;
            }
			
			if (_theAnimation.IsPlaying(TRANSITION_SITTING_COVER_TO_RUN_CROUCH_RIGHT))
			{
				return _theAnimation[TRANSITION_SITTING_COVER_TO_RUN_CROUCH_RIGHT].normalizedTime;
			}
		
		    if (_theAnimation.IsPlaying(TRANSITION_LEFT_COVER_TO_RUN_CROUCH_LEFT))
		    {
		        return _theAnimation[TRANSITION_LEFT_COVER_TO_RUN_CROUCH_LEFT].normalizedTime;
		    }
		
			if (_theAnimation.IsPlaying(TRANSITION_RIGHT_COVER_TO_RUN_CROUCH_RIGHT))
			{
				return _theAnimation[TRANSITION_RIGHT_COVER_TO_RUN_CROUCH_RIGHT].normalizedTime;
			}
			
			if (_theAnimation.IsPlaying(TRANSITION_RIGHT_COVER_TO_RUN_CROUCH))
			{
				return _theAnimation[TRANSITION_RIGHT_COVER_TO_RUN_CROUCH].normalizedTime;
			}
            return 0.0f;
		}
	}
	
	/// <summary>
	/// Normalized time of the clip that ends a crouch run in cover. Returns 0 when none of the six
	/// is playing.
	/// </summary>
	public float TransitionEndAnimationProgress
	{
        get
        {
		    if (_theAnimation.IsPlaying(RUN_CROUCH_LEFT_TO_LEFT_COVER))
		    {
		        return _theAnimation[RUN_CROUCH_LEFT_TO_LEFT_COVER].normalizedTime;
		    }
			
			if (_theAnimation.IsPlaying(RUN_CROUCH_LEFT_TO_SIT_COVER))
			{
				return _theAnimation[RUN_CROUCH_LEFT_TO_SIT_COVER].normalizedTime;
			}
			
			if (_theAnimation.IsPlaying(RUN_CROUCH_RIGHT_TO_SIT_COVER))
			{
				return _theAnimation[RUN_CROUCH_RIGHT_TO_SIT_COVER].normalizedTime;
			}
		
			if (_theAnimation.IsPlaying(RUN_CROUCH_RIGHT_TO_RIGHT_COVER))
			{
				return _theAnimation[RUN_CROUCH_RIGHT_TO_RIGHT_COVER].normalizedTime;
			}
			
			if (_theAnimation.IsPlaying(RUN_CROUCH_TO_RIGHT_COVER))
			{
				return _theAnimation[RUN_CROUCH_TO_RIGHT_COVER].normalizedTime;
			}
			
			if (_theAnimation.IsPlaying(RUN_CROUCH_TO_SIT_COVER))
			{
				return _theAnimation[RUN_CROUCH_TO_SIT_COVER].normalizedTime;
			}
            return 0.0f;
		}
	}

    /// <summary>
    /// Same six clips and order as TransitionEndAnimationProgress, but returns the length in
    /// seconds.
    /// </summary>
    public float TransitionEndAnimationLength
    {
        get
        {
		    if (_theAnimation.IsPlaying(RUN_CROUCH_LEFT_TO_LEFT_COVER))
		    {
		        return _theAnimation[RUN_CROUCH_LEFT_TO_LEFT_COVER].length;
		    }
		
			if (_theAnimation.IsPlaying(RUN_CROUCH_LEFT_TO_SIT_COVER))
			{
				return _theAnimation[RUN_CROUCH_LEFT_TO_SIT_COVER].length;
			}
			
			if (_theAnimation.IsPlaying(RUN_CROUCH_RIGHT_TO_SIT_COVER))
			{
			return _theAnimation[RUN_CROUCH_RIGHT_TO_SIT_COVER].length;
			}
			
			if (_theAnimation.IsPlaying(RUN_CROUCH_RIGHT_TO_RIGHT_COVER))
			{
				return _theAnimation[RUN_CROUCH_RIGHT_TO_RIGHT_COVER].length;
			}
			
			if (_theAnimation.IsPlaying(RUN_CROUCH_TO_RIGHT_COVER))
			{
				return _theAnimation[RUN_CROUCH_TO_RIGHT_COVER].length;
			}
			
			if (_theAnimation.IsPlaying(RUN_CROUCH_TO_SIT_COVER))
			{
				return _theAnimation[RUN_CROUCH_TO_SIT_COVER].length;
			}
            return 0.0f;
		}
	}
	
	/// <summary>
	/// Length in seconds of the playing sideways crouch run, or 0.
	/// </summary>
	public float VantagePointAnimationLength
	{
        get
        {
		    if (_theAnimation.IsPlaying(RUN_CROUCH_LEFT))
		    {
		        return _theAnimation[RUN_CROUCH_LEFT].length;
		    }

            if (_theAnimation.IsPlaying(RUN_CROUCH_RIGHT))
            {
                return _theAnimation[RUN_CROUCH_RIGHT].length;
            }
		   return 0.0f;
        }
	}
	
	/// <summary>
	/// Same six clips and order as TransitionBeginAnimationProgress, but returns the length in
	/// seconds.
	/// </summary>
	public float TransitionRotationAnimationLength
	{
        get
        {
		    if (_theAnimation.IsPlaying(TRANSITION_SITTING_COVER_TO_RUN_CROUCH))
		    {
		        return _theAnimation[TRANSITION_SITTING_COVER_TO_RUN_CROUCH].length;
		    }
			
		    if (_theAnimation.IsPlaying(TRANSITION_SITTING_COVER_TO_RUN_CROUCH_LEFT))
		    {
		        return _theAnimation[TRANSITION_SITTING_COVER_TO_RUN_CROUCH_LEFT].length;
		    }

			if (_theAnimation.IsPlaying(TRANSITION_SITTING_COVER_TO_RUN_CROUCH_RIGHT))
			{
				return _theAnimation[TRANSITION_SITTING_COVER_TO_RUN_CROUCH_RIGHT].length;
			}
		
			if (_theAnimation.IsPlaying(TRANSITION_LEFT_COVER_TO_RUN_CROUCH_LEFT))
			{
				return _theAnimation[TRANSITION_LEFT_COVER_TO_RUN_CROUCH_LEFT].length;
			}

			if (_theAnimation.IsPlaying(TRANSITION_RIGHT_COVER_TO_RUN_CROUCH_RIGHT))
			{
				return _theAnimation[TRANSITION_RIGHT_COVER_TO_RUN_CROUCH_RIGHT].length;
			}
			
			if (_theAnimation.IsPlaying(TRANSITION_RIGHT_COVER_TO_RUN_CROUCH))
			{
				return _theAnimation[TRANSITION_RIGHT_COVER_TO_RUN_CROUCH].length;
			}
			
            return 0.0f;
		}
	}

    /// <summary>
    /// Crossfades into the crouch run and plays it at 0.75 speed. The speed is set after the start
    /// so it holds from the first frame. No callback is stored.
    /// </summary>
    public void StartRunCrouchLeft()
    {
		StartAnimationWrapper(RUN_CROUCH_LEFT, 0.3f, false, false);
		_theAnimation[RUN_CROUCH_LEFT].speed = 0.75f;
    }

    public void StartRunCrouchRight()
    {
		StartAnimationWrapper(RUN_CROUCH_RIGHT, 0.25f, false, false);
		_theAnimation[RUN_CROUCH_RIGHT].speed = 0.75f;
    }
	
	public void StartRunCrouchForward()
	{
		StartAnimationWrapper(RUN_CROUCH, 0.25f, false, false);
		_theAnimation[RUN_CROUCH].speed = 0.75f;
	}

    /// <summary>
    /// Leaving cover is a hard cut: no fade, all other clips stopped, and root motion switched to
    /// the new clip. onEnd fires when the clip ends.
    /// </summary>
    public void DoTransitionSittingCoverRunCrouch(AnimationEndedDelegate onEnd)
    {
	    _onEndDelegate = onEnd;
	    DoAnimationWrapper(TRANSITION_SITTING_COVER_TO_RUN_CROUCH, 0.0f, true, true);
    }
	
	public void DoTransitionSittingCoverRunCrouchLeft(AnimationEndedDelegate onEnd)
	{
		_onEndDelegate = onEnd;
		DoAnimationWrapper(TRANSITION_SITTING_COVER_TO_RUN_CROUCH_LEFT, 0.0f, true, true);
	}

    public void DoTransitionSittingCoverRunCrouchRight(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(TRANSITION_SITTING_COVER_TO_RUN_CROUCH_RIGHT, 0.0f, true, true);
    }
	
	public void DoTransitionLeftCoverRunCrouchLeft(AnimationEndedDelegate onEnd)
	{
		_onEndDelegate = onEnd;
		DoAnimationWrapper(TRANSITION_LEFT_COVER_TO_RUN_CROUCH_LEFT, 0.0f, true, true);
	}
	
	public void DoTransitionRightCoverRunCrouchRight(AnimationEndedDelegate onEnd)
	{
		_onEndDelegate = onEnd;
		DoAnimationWrapper(TRANSITION_RIGHT_COVER_TO_RUN_CROUCH_RIGHT, 0.0f, true, true);
	}
	
	public void DoTransitionRightCoverRunCrouch(AnimationEndedDelegate onEnd)
	{
		_onEndDelegate = onEnd;
		DoAnimationWrapper(TRANSITION_RIGHT_COVER_TO_RUN_CROUCH, 0.0f, true, true);
	}

    public void DoTakeCoverSitting(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(TAKE_SITTING_COVER, 0.0f, true, true);
    }

    /// <summary>
    /// Entering standing cover keeps other clips running. Sample then forces the new clip's first
    /// pose at once, so ReEvaluateRootMotion works from that pose rather than the previous frame's.
    /// </summary>
    public void DoTakeCoverStandingLeft(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(TAKE_STANDING_LEFT_COVER, 0.0f, false, true);
		//it's clear its bound in code :c
		_theAnimation.Sample();
		ReEvaluateRootMotion();
    }

    public void DoTakeCoverStandingRight(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(TAKE_STANDING_RIGHT_COVER, 0.0f, false, true);
		//it's clear its bound in code :c
		_theAnimation.Sample();
		ReEvaluateRootMotion();
    }
	
	/// <summary>
	/// onEnd is stored before the switch. For NONE no clip starts, so onEnd fires only when
	/// whatever _waitAnimation already holds is seen as finished.
	/// </summary>
	public void DoSpecialIdle(ESpecialIdleType specialIdle, AnimationEndedDelegate onEnd)
	{
	    _onEndDelegate = onEnd;
            switch (specialIdle)
            {
            case ESpecialIdleType.STAY_SPECIAL:
                DoAnimationWrapper(SPECIAL_IDLE, 0.25f, true, true);
                break;
            case ESpecialIdleType.SIT_SPECIAL:
                DoAnimationWrapper(SPECIAL_IDLE_SIT, 0.25f, true, true);
                break;
            case ESpecialIdleType.LEFT_SPECIAL:
                DoAnimationWrapper(SPECIAL_IDLE_LEFT, 0.25f, true, true);
                break;
            case ESpecialIdleType.RIGHT_SPECIAL:
                DoAnimationWrapper(SPECIAL_IDLE_RIGHT, 0.25f, true, true);
                break;
        case ESpecialIdleType.BAZOOKA_SPECIAL:
                DoAnimationWrapper(SPECIAL_IDLE_BAZOOKA, 0.25f, true, true);
                break;
            default:
                break;
            }
	}
	
    /// <summary>
    /// Starts the scoped idle with a short 0.1 s fade. No callback or wait is recorded.
    /// </summary>
    public void StartScopeIdle()
    {
		StartAnimationWrapper(IDLE_IN_SCOPE, 0.1f, false, true);
	}

	/// <summary>
	/// Starts the idle pose for the cover type with no callback. An unlisted cover type starts
	/// nothing but still samples the current state.
	/// </summary>
	public void StartIdle(VantagePoint.CoverTypeEnum coverType)
	{
        switch (coverType)
        {
            case VantagePoint.CoverTypeEnum.CoverNone:
				StartAnimationWrapper(IDLE, 0.25f, false, true);
				break;
			case VantagePoint.CoverTypeEnum.CoverSitting:
				StartAnimationWrapper(SITTING_IN_COVER, 0.25f, false, true);
				break;
			case VantagePoint.CoverTypeEnum.CoverStandingLeft:
				StartAnimationWrapper(STAYING_IN_LEFT_COVER, 0.25f, false, true);
				break;
			case VantagePoint.CoverTypeEnum.CoverStandingRight:
				StartAnimationWrapper(STAYING_IN_RIGHT_COVER, 0.25f, false, true);
				break;
        }
		//it's clear its bound in code :c
		_theAnimation.Sample();
    }
	
	
	/// <summary>
	/// Entering cover from a crouch run uses a short 0.05 s fade, then samples and re-evaluates
	/// root motion so movement continues from the new clip at once.
	/// </summary>
	public void DoTransitionRunCrouchLeftCoverLeft(AnimationEndedDelegate onEnd)
	{
		_onEndDelegate = onEnd;
		DoAnimationWrapper(RUN_CROUCH_LEFT_TO_LEFT_COVER, 0.05f, false, true);
		//it's clear its bound in code :c
		_theAnimation.Sample();
		ReEvaluateRootMotion();
	}
	
	public void DoTransitionRunCrouchLeftCoverSit(AnimationEndedDelegate onEnd)
	{
		_onEndDelegate = onEnd;
		DoAnimationWrapper(RUN_CROUCH_LEFT_TO_SIT_COVER, 0.05f, false, true);
		//it's clear its bound in code :c
		_theAnimation.Sample();
		ReEvaluateRootMotion();
	}
	
	public void DoTransitionRunCrouchRightCoverSit(AnimationEndedDelegate onEnd)
	{
		_onEndDelegate = onEnd;
		DoAnimationWrapper(RUN_CROUCH_RIGHT_TO_SIT_COVER, 0.05f, false, true);
		//it's clear its bound in code :c
		_theAnimation.Sample();
		ReEvaluateRootMotion();
	}
	
	public void DoTransitionRunCrouchRightCoverRight(AnimationEndedDelegate onEnd)
	{
		_onEndDelegate = onEnd;
		DoAnimationWrapper(RUN_CROUCH_RIGHT_TO_RIGHT_COVER, 0.05f, false, true);
		//it's clear its bound in code :c
		_theAnimation.Sample();
		ReEvaluateRootMotion();
	}
	
	public void DoTransitionRunCrouchCoverRight(AnimationEndedDelegate onEnd)
	{
		_onEndDelegate = onEnd;
		DoAnimationWrapper(RUN_CROUCH_TO_RIGHT_COVER, 0.05f, false, true);
		//it's clear its bound in code :c
		_theAnimation.Sample();
		ReEvaluateRootMotion();
	}
	
	public void DoTransitionRunCrouchCoverSit(AnimationEndedDelegate onEnd)
	{
		_onEndDelegate = onEnd;
		DoAnimationWrapper(RUN_CROUCH_TO_SIT_COVER, 0.05f, false, true);
		//it's clear its bound in code :c
		_theAnimation.Sample();
		ReEvaluateRootMotion();
	}

    /// <summary>
    /// Wall vaults fade in over 0.1 s and stop every other clip.
    /// </summary>
    public void DoJumpOverWall(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(JUMP_OVER_WALL, 0.1f, true, true);
    }
    public void DoJumpOverSmallWall(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(JUMP_OVER_SMALL_WALL, 0.1f, true, true);
    }
    /// <summary>
    /// Like the cover exits, the run start is a hard cut with all other clips stopped.
    /// </summary>
    public void DoStartRun(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(START_RUN, 0.0f, true, true);
    }

    public void DoTakeFromCoverSitting(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(TAKE_FROM_SITTING_COVER, 0.0f, true, true);
    }

    public void DoTakeFromCoverStandingLeft(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(TAKE_FROM_STANDING_LEFT_COVER, 0.0f, true, true);
    }

    public void DoTakeFromCoverStandingRight(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(TAKE_FROM_STANDING_RIGHT_COVER, 0.0f, true, true);
    }
    /// <summary>
    /// Plain CrossFade with Unity's default fade time. Unlike the cover-aware overload, it neither
    /// switches root motion nor records a wait.
    /// </summary>
    public void StartIdle()
    {
        _theAnimation.CrossFade(IDLE);
    }

    /// <summary>
    /// Standing covers use the opposite side's clips. For those two cases the root motion
    /// synchronizer is not switched to the new clip.
    /// </summary>
    public void DoStartThrowGrenade(AnimationEndedDelegate onEnd, VantagePoint.CoverTypeEnum coverType)
    {
        _onEndDelegate = onEnd;
        switch (coverType)
        {
            case VantagePoint.CoverTypeEnum.CoverSitting:
                DoAnimationWrapper(THROW_COVER_SIT_GRENADE_START, 0.0f, true, true);
                break;
            case VantagePoint.CoverTypeEnum.CoverStandingLeft:
                DoAnimationWrapper(THROW_COVER_RIGHT_GRENADE_START, 0.0f, true, false); //mirrored
                break;
            case VantagePoint.CoverTypeEnum.CoverStandingRight:
                DoAnimationWrapper(THROW_COVER_LEFT_GRENADE_START, 0.0f, true, false); //mirrored
                break;
            default:
                DoAnimationWrapper(THROW_GRENADE_START, 0.0f, true, true);
                break;
        }
    }

    /// <summary>
    /// Unlike the start, every case here switches root motion to the end clip.
    /// </summary>
    public void DoEndThrowGrenade(AnimationEndedDelegate onEnd, VantagePoint.CoverTypeEnum coverType)
    {
        _onEndDelegate = onEnd;
        switch (coverType)
        {
            case VantagePoint.CoverTypeEnum.CoverSitting:
                DoAnimationWrapper(THROW_COVER_SIT_GRENADE_END, 0.0f, true, true);
                break;
            case VantagePoint.CoverTypeEnum.CoverStandingLeft:
                DoAnimationWrapper(THROW_COVER_RIGHT_GRENADE_END, 0.0f, true, true); //mirrored
                break;
            case VantagePoint.CoverTypeEnum.CoverStandingRight:
                DoAnimationWrapper(THROW_COVER_LEFT_GRENADE_END, 0.0f, true, true); //mirrored
                break;
            default:
                DoAnimationWrapper(THROW_GRENADE_END, 0.0f, true, true);
                break;
        }
    }
    
    /// <summary>
    /// Shotguns ignore the recoil type. NONE recoil returns the idle pose, so a shot without recoil
    /// replays idle as a waited clip. For example, in scope with a non-shotgun and HARD_RECOIL it
    /// returns SHOT_IN_SCOPE_HARD, which is "normal_fire" on players that are not high-end.
    /// </summary>
    private String GetSingleShotAnimationName(bool inScope, WeaponType weaponType, ERecoilAnimationType recoilType)
    {
        if(inScope)
        {
            if(weaponType == WeaponType.SHOTGUN)
                return SHOTGUN_SHOT_IN_SCOPE;
            else
            {
                switch(recoilType)
                {
                case ERecoilAnimationType.HARD_RECOIL:
                    return SHOT_IN_SCOPE_HARD;
                case ERecoilAnimationType.NONE:
                    return IDLE_IN_SCOPE;
                default:
                    return SHOT_IN_SCOPE;
                }
            }
        }
        else
        {
            if(weaponType == WeaponType.SHOTGUN)
                return SHOTGUN_SHOT;
            else
            {
                switch(recoilType)
                {
                case ERecoilAnimationType.HARD_RECOIL:
                    return SHOT_HARD;
                case ERecoilAnimationType.NONE:
                    return IDLE;
                default:
                    return SHOT;
                }
            }
        }
    }

    public void DoSingleShot(bool inScope, WeaponType weaponType, ERecoilAnimationType recoilType, AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        String animName = GetSingleShotAnimationName(inScope, weaponType, recoilType);
        
        // The speed is reset to 1 and the clip stopped, which rewinds it, so a repeated shot
        // restarts from its first frame.
        if(_theAnimation[animName] != null)
        {
            _theAnimation[animName].speed = 1.0f;
            _theAnimation.Stop(animName);
        }
        
        DoAnimationWrapper(animName, 0.0f, true, true);
    }
    
    public void DoSingleShot(bool inScope, WeaponType weaponType, ERecoilAnimationType recoilType, float animTime, AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        String animName = GetSingleShotAnimationName(inScope, weaponType, recoilType);
        
        if(_theAnimation[animName] != null)
        {
            // The speed fits the clip into animTime seconds: a 0.4 s clip with animTime 0.2 plays
            // at speed 2. With animTime near zero, the speed is set to the clip length itself.
            if(Mathf.Approximately(animTime, 0.0f))
                _theAnimation[animName].speed = _theAnimation[animName].length;
            else
                _theAnimation[animName].speed = _theAnimation[animName].length / animTime;
            _theAnimation.Stop(animName);
        }
        
        DoAnimationWrapper(animName, 0.0f, true, true);
    }
    
    public void DoDeath(EDeathType deathType, AnimationEndedDelegate deleg)
    {        
		// Without a ragdoll prefab every request becomes SimpleDeath, so the RagdollDeath case is
		// reached only when a prefab exists.
		if(PlayerRoot.Instance.RagdollDeadBody == null)
			deathType = EDeathType.SimpleDeath;
        switch(deathType)
        {
        case EDeathType.RagdollDeath:
            RagdollDeath(deleg);
            break;
        case EDeathType.SimpleDeath:
            DoSimpleDeath(deleg);
            break;
        case EDeathType.SitDeath:
            DoSitDeath(deleg);
            break;
        }
    }

    public void DoSimpleDeath(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        // Speed and time are restored here because DoLowEndSimpleRevive plays this same clip
        // backwards.
        _theAnimation[DEATH].speed = 1.0f;
        _theAnimation[DEATH].time = 0.0f;
        DoAnimationWrapper(DEATH, 0.0f, true, true);
    }

    public void DoSitDeath(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        // On players that are not high-end SIT_DEATH names the same clip as DEATH, so it needs the
        // same restore.
        _theAnimation[SIT_DEATH].speed = 1.0f;
        _theAnimation[SIT_DEATH].time = 0.0f;
        DoAnimationWrapper(SIT_DEATH, 0.0f, true, true);
    }

    /// <summary>
    /// Ragdoll cleanup runs first, then a revive clip always plays. On players that are not
    /// high-end, typeRevive is ignored.
    /// </summary>
    public void DoRevive(EDeathType deathType, EReviveType typeRevive, AnimationEndedDelegate deleg)
    {
        if(deathType == EDeathType.RagdollDeath)
        {
            RagdollRevive();
        }
        if(!SylerenQualityRenderSettings.HiEndPlayer)
        {
            DoLowEndSimpleRevive(deleg);
        }
        else
        {
            switch(typeRevive)
            {
            case EReviveType.SIT_REVIVE:
                DoSitRevive(deleg);
            	break;
            case EReviveType.LEFT_REVIVE:
                DoLeftRevive(deleg);
            	break;
            case EReviveType.RIGHT_REVIVE:
                DoRightRevive(deleg);
            	break;
            case EReviveType.RUN_REVIVE:
                DoRunRevive(deleg);
            	break;
            default:
                DoSimpleRevive(deleg);
            	break;
            }
        }
    }

    public void DoSimpleRevive(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        _theAnimation[REVIVE].speed = 1.0f;
        _theAnimation[REVIVE].time = 0.0f;
        DoAnimationWrapper(REVIVE, 0.0f, true, true);
    }

    public void DoLowEndSimpleRevive(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        // Revives by playing the death clip in reverse: speed -1, starting one second into the
        // clip.
        _theAnimation[DEATH].speed = -1f;
        _theAnimation[DEATH].time = 1f;
        DoAnimationWrapper(DEATH, 0.0f, true, true);
    }

    public void DoSitRevive(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        _theAnimation[SIT_REVIVE].speed = 1.0f;
        _theAnimation[SIT_REVIVE].time = 0.0f;
        DoAnimationWrapper(SIT_REVIVE, 0.0f, true, true);
    }

    public void DoLeftRevive(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        _theAnimation[LEFT_REVIVE].speed = 1.0f;
        _theAnimation[LEFT_REVIVE].time = 0.0f;
        DoAnimationWrapper(LEFT_REVIVE, 0.0f, true, true);
    }

    public void DoRightRevive(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        _theAnimation[RIGHT_REVIVE].speed = 1.0f;
        _theAnimation[RIGHT_REVIVE].time = 0.0f;
        DoAnimationWrapper(RIGHT_REVIVE, 0.0f, true, true);
    }

    public void DoRunRevive(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        _theAnimation[RUN_REVIVE].speed = 1.0f;
        _theAnimation[RUN_REVIVE].time = 0.0f;
        DoAnimationWrapper(RUN_REVIVE, 0.0f, true, true);
    }

    /// <summary>
    /// The clip follows the cover type. The speed-ups applied in Awake still hold for these clips.
    /// </summary>
    public void DoStartSwitchWeapon(AnimationEndedDelegate onEnd, VantagePoint.CoverTypeEnum coverType)
    {
        String animName = String.Empty;
        if(coverType == VantagePoint.CoverTypeEnum.CoverSitting)
        {
            animName = START_SWITCH_WEAPON_SITTING;
        }
        else if(coverType == VantagePoint.CoverTypeEnum.CoverStandingLeft)
        {
            animName = START_SWITCH_WEAPON_STAYING_LEFT;
        }
        else if(coverType == VantagePoint.CoverTypeEnum.CoverStandingRight)
        {
            animName = START_SWITCH_WEAPON_STAYING_RIGHT;
        }
        else
        {
            animName = START_SWITCH_WEAPON;
        }
        _onEndDelegate = onEnd;
        DoAnimationWrapper(animName, 0.0f, true, true);
    }

    /// <summary>
    /// True while the waited clip is one of the three cover reloads. The open-field reload clip is
    /// not in this list.
    /// </summary>
    public bool PlayingReload
    {
        get {
            return _waitAnimation == SITTING_RELOAD_WEAPON 
                    || _waitAnimation == STAYING_LEFT_RELOAD_WEAPON
                    || _waitAnimation == STAYING_RIGHT_RELOAD_WEAPON;
        }
    }

    /// <summary>
    /// The speed stretches the clip to animationDuration seconds. For example, a 3 s clip with
    /// duration 1.5 plays at speed 2.
    /// </summary>
    public void DoReload(AnimationEndedDelegate onEnd, VantagePoint.CoverTypeEnum coverType, float animationDuration)
    {
	    if(coverType == VantagePoint.CoverTypeEnum.CoverSitting)
        {
            _theAnimation[SITTING_RELOAD_WEAPON].speed = _theAnimation[SITTING_RELOAD_WEAPON].length / animationDuration;
            DoAnimationWrapper(SITTING_RELOAD_WEAPON, 0.0f, true, true);
            _onEndDelegate = onEnd;
        }
        else if(coverType == VantagePoint.CoverTypeEnum.CoverStandingLeft)
        {
            _theAnimation[STAYING_LEFT_RELOAD_WEAPON].speed = _theAnimation[STAYING_LEFT_RELOAD_WEAPON].length / animationDuration;
            DoAnimationWrapper(STAYING_LEFT_RELOAD_WEAPON, 0.0f, true, true);
            _onEndDelegate = onEnd;
        }
        else if(coverType == VantagePoint.CoverTypeEnum.CoverStandingRight)
        {
            _theAnimation[STAYING_RIGHT_RELOAD_WEAPON].speed = _theAnimation[STAYING_RIGHT_RELOAD_WEAPON].length / animationDuration;
            DoAnimationWrapper(STAYING_RIGHT_RELOAD_WEAPON, 0.0f, true, true);
            _onEndDelegate = onEnd;
        }
        else
        {
            _theAnimation[RELOAD_WEAPON].speed = _theAnimation[RELOAD_WEAPON].length / animationDuration;
            _onEndDelegate = onEnd;
            DoAnimationWrapper(RELOAD_WEAPON, 0.0f, true, true);
        }
    }

    /// <summary>
    /// Every branch except the open-field shotgun case uses the same "normal_distort" clip. For
    /// shotguns, the scope flag picks the ironsight or the normal recharge clip.
    /// </summary>
    public void DoDistort(bool inScope, AnimationEndedDelegate onEnd, VantagePoint.CoverTypeEnum coverType, WeaponType weaponType, float animationDuration)
    {
 	    if(coverType == VantagePoint.CoverTypeEnum.CoverSitting)
        {
            _theAnimation[DISTORT_WEAPON].speed = _theAnimation[DISTORT_WEAPON].length / animationDuration;
            DoAnimationWrapper(DISTORT_WEAPON, 0.0f, true, true);
            _onEndDelegate = onEnd;
        }
        else if(coverType == VantagePoint.CoverTypeEnum.CoverStandingLeft)
        {
            _theAnimation[STAYING_LEFT_DISTORT_WEAPON].speed = _theAnimation[STAYING_LEFT_DISTORT_WEAPON].length / animationDuration;
            DoAnimationWrapper(STAYING_LEFT_DISTORT_WEAPON, 0.0f, true, true);
            _onEndDelegate = onEnd;
        }
        else if(coverType == VantagePoint.CoverTypeEnum.CoverStandingRight)
        {
            _theAnimation[STAYING_RIGHT_DISTORT_WEAPON].speed = _theAnimation[STAYING_RIGHT_DISTORT_WEAPON].length / animationDuration;
            DoAnimationWrapper(STAYING_RIGHT_DISTORT_WEAPON, 0.0f, true, true);
            _onEndDelegate = onEnd;
        }
		else
        {
			String animName = weaponType == WeaponType.SHOTGUN ? (inScope ? IRONSIGHT_DISTORT_SHOTGUN : DISTORT_SHOTGUN) : DISTORT_WEAPON;
            _onEndDelegate = onEnd;
            _theAnimation[animName].speed = _theAnimation[animName].length / animationDuration;
            DoAnimationWrapper(animName, 0.0f, true, true);
        }
    }

    /// <summary>
    /// The speed is set to 1 before the start so an earlier fast switch does not carry over.
    /// </summary>
    public void DoEndSwitchWeapon(AnimationEndedDelegate onEnd, VantagePoint.CoverTypeEnum coverType, bool fast)
    {
        String animName = String.Empty;
        if(coverType == VantagePoint.CoverTypeEnum.CoverSitting)
        {
            animName = END_SWITCH_WEAPON_SITTING;
        }
        else if(coverType == VantagePoint.CoverTypeEnum.CoverStandingLeft)
        {
            animName = END_SWITCH_WEAPON_STAYING_LEFT;
        }
        else if(coverType == VantagePoint.CoverTypeEnum.CoverStandingRight)
        {
            animName = END_SWITCH_WEAPON_STAYING_RIGHT;
        }
        else
        {
            animName = END_SWITCH_WEAPON;
        }
        _onEndDelegate = onEnd;
        _theAnimation[animName].speed = 1.0f;
        DoAnimationWrapper(animName, 0.0f, true, true);
        if(fast)
        {
            // The speed is multiplied after the clip starts, so the factor of 4 applies on top of
            // the normal speed set above.
            _theAnimation[animName].speed = 4.0f * _theAnimation[animName].speed;
        }
    }

    /// <summary>
    /// CHARGE_RAIL maps to the idle pose. SIMPLE, HARD_RECOIL and any unlisted value share the fire
    /// loop.
    /// </summary>
    private String GetShotLoopAnimationName(bool inScope, ERecoilAnimationType recoilType)
    {
        if(inScope)
        {
            switch(recoilType)
            {
                case ERecoilAnimationType.CHARGE_RAIL:
                    return CHARGE_RAIL;
                case ERecoilAnimationType.NONE:
                    return SHOT_NONE_RECOIL_IN_SCOPE_LOOP;
                case ERecoilAnimationType.SIMPLE:
                case ERecoilAnimationType.HARD_RECOIL:
                default:
                    return SHOT_IN_SCOPE_LOOP;
            }
        }
        else
        {
            switch(recoilType)
            {
                case ERecoilAnimationType.CHARGE_RAIL:
                    return CHARGE_RAIL;
                case ERecoilAnimationType.NONE:
                    return SHOT_NONE_RECOIL_LOOP;
                case ERecoilAnimationType.SIMPLE:
                case ERecoilAnimationType.HARD_RECOIL:
                default:
                    return SHOT_LOOP;
            }
        }
    }

    /// <summary>
    /// Starts the loop with no fade, no callback and no wait.
    /// </summary>
    public void StartShootLoop(bool inScope, ERecoilAnimationType recoilType)
    {
        String animName = GetShotLoopAnimationName(inScope, recoilType);

        StartAnimationWrapper(animName, 0.0f, false, true);

    }

    /// <summary>
    /// startTime is normalized (0.5 means halfway). The clip starts without a root motion switch
    /// and is positioned first. Only then is the synchronizer told, the pose sampled and root
    /// motion re-evaluated, so both begin at startTime.
    /// </summary>
    public void DoPrepareJumpBigWall(bool leftHand, float startTime, AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        String animName = leftHand ? PREPARE_JUMP_BIG_WALL : PREPARE_JUMP_BIG_WALL_RIGHT_HAND;

        DoAnimationWrapper(animName, 0.0f, false, false);
        _theAnimation[animName].normalizedTime = startTime;
        ResetRootMotion(animName);
		_theAnimation.Sample();
        ReEvaluateRootMotion();
    }
	
    /// <summary>
    /// leftHand does not change the clip here. The same order as for the big wall applies.
    /// </summary>
    public void DoPrepareJumpSmallWall(bool leftHand, float startTime, AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(PREPARE_JUMP_SMALL_WALL, 0.0f, false, false);
        _theAnimation[PREPARE_JUMP_SMALL_WALL].normalizedTime = startTime;
        ResetRootMotion(PREPARE_JUMP_SMALL_WALL);
		_theAnimation.Sample();
        ReEvaluateRootMotion();
    }

    /// <summary>
    /// Picks the hand variant, keeps other clips running, then samples and re-evaluates root motion
    /// from the new clip's first pose.
    /// </summary>
    public void DoSuccessJumpBigWall(bool leftHand, AnimationEndedDelegate onEnd)
    {
        String animName = leftHand ? SUCCESS_JUMP_BIG_WALL : SUCCESS_JUMP_BIG_WALL_RIGHT_HAND;
        _onEndDelegate = onEnd;
        DoAnimationWrapper(animName, 0.0f, false, true);
        _theAnimation.Sample();
        ReEvaluateRootMotion();
    }

    public void DoFailJumpBigWall(bool leftHand, AnimationEndedDelegate onEnd)
    {
        String animName = leftHand ? FAIL_JUMP_BIG_WALL : FAIL_JUMP_BIG_WALL_RIGHT_HAND;
        _onEndDelegate = onEnd;
        DoAnimationWrapper(animName, 0.0f, false, true);
        _theAnimation.Sample();
        ReEvaluateRootMotion();
    }

    /// <summary>
    /// leftHand does not change the clip here.
    /// </summary>
    public void DoSuccessJumpSmallWall(bool leftHand, AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(SUCCESS_JUMP_SMALL_WALL, 0.0f, false, true);
        _theAnimation.Sample();
        ReEvaluateRootMotion();
	}
    /// <summary>
    /// Drops the pending callback. _waitAnimation stays set, so LateUpdate keeps checking the clip
    /// but fires nothing.
    /// </summary>
    public void CancelDelegate()
    {
        _onEndDelegate = null;
    }

    public void DoFailJumpSmallWall(bool leftHand, AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(FAIL_JUMP_SMALL_WALL, 0.0f, false, true);
		_theAnimation.Sample();
        ReEvaluateRootMotion();
    }

    /// <summary>
    /// Unlike the standing-cover arrivals, this does not sample or re-evaluate root motion right
    /// away.
    /// </summary>
    public void DoSlideInSittingCover(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(SLIDE_TO_SIT, 0.0f, false, true);
    }

    public void DoArriveToLeftCover(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(ARRIVE_TO_LEFT_COVER, 0.0f, false, true);
        _theAnimation.Sample();
        ReEvaluateRootMotion();
    }

    public void DoArriveToRightCover(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(ARRIVE_TO_RIGHT_COVER, 0.0f, false, true);
        _theAnimation.Sample();
        ReEvaluateRootMotion();
    }

    /// <summary>
    /// Bazooka swap and shot clips keep other clips running and wait for their own end.
    /// </summary>
    public void DoStartSwitchBazooka(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(BAZOOKA_DOWN, 0.0f, false, true);
    }

    public void DoEndSwitchBazooka(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(BAZOOKA_UP, 0.0f, false, true);
    }

    public void DoShotBazooka(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        DoAnimationWrapper(BAZOOKA_SHOOT, 0.0f, false, true);
    }

    /// <summary>
    /// Runs every frame through the hook during the throw. Once the throw clip's time passes 0.5 s,
    /// every MeshRenderer under each child of the weapon dummy is disabled, and they stay disabled
    /// after the clip ends.
    /// </summary>
    private void HideBazooka()
    {
        var bazookaState = _theAnimation[BAZOOKA_THROW];
        if (bazookaState.time > 0.5f)
        {
            var weaponDummy = WeaponDummy;
            for (int i = 0; i < weaponDummy.GetChildCount(); ++i)
            {
                var weaponRoot = weaponDummy.GetChild(i);
                if (weaponRoot != null)
                {
                    var meshRenderers = weaponRoot.GetComponentsInChildren<MeshRenderer>();

                    foreach (var render in meshRenderers)
                    {
                        render.enabled = false;
                    }
                }
            }
        }
    }
    
    public void DoThrowBazooka(AnimationEndedDelegate onEnd)
    {
    	// The hook is installed before the clip starts. LateUpdate removes it when the throw's
    	// callback fires.
    	_onAdditionalEffectDelegate = HideBazooka;
        _onEndDelegate = onEnd;
        DoAnimationWrapper(BAZOOKA_THROW, 0.0f, false, true);
    }

    public void DoIdleBazooka()
    {
        StartAnimationWrapper(BAZOOKA_IDLE, 0.1f, false, true);
    }
    	
	/// <summary>
	/// Out of cover it returns the vantage point's position. Standing covers shift it along the
	/// point's right axis: a point at the origin facing +Z with OffsetLeftCover -1 gives (-1, 0,
	/// 0). Other cover types keep the point's position.
	/// </summary>
	public Vector3 GetTargtePosition(VantagePoint vp, bool inCover)
    {
    	Vector3 point = vp.transform.position;
    	if(!inCover)
    		return point;
    		
        switch (vp.CoverType)
        {
			case VantagePoint.CoverTypeEnum.CoverStandingLeft:
				point += vp.transform.right * OffsetLeftCover;
				break;
			case VantagePoint.CoverTypeEnum.CoverStandingRight:
				point += vp.transform.right * OffsetRightCover;
				break;
        }
		
    	return point;
    }
    
    /// <summary>
    /// Blend raises the helmet clip to full weight over 0 s, on top of the current clips, without
    /// stopping them. _waitAnimation is not changed, so onEnd fires when the previously waited clip
    /// ends, not this one.
    /// </summary>
    public void DoHelmetFlyOff(AnimationEndedDelegate onEnd)
    {
        _onEndDelegate = onEnd;
        _theAnimation.Blend(HELMET_FLY_OFF, 1, 0);
    }
}
