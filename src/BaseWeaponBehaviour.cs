/*
 * Base for all weapon behaviours. It holds the fire and effect dummies, the owner and its
 * transform, the weapon type and the shared effect slots. Its lifecycle hooks do nothing here, and
 * the PerformSingleShot overloads funnel into one virtual method for subclasses to override.
 */
using UnityEngine;
using ProjectCommon;
using OWP;

public class BaseWeaponBehaviour : MonoBehaviour {
	
	#region transform properties - 트랜스폼 속성

    public Transform FireDummy { get; protected set; }
    public Transform ShootingEffectDummy { get; protected set; }
	public Transform ExhaustDummy { get; protected set; }
	public Transform ExhaustEffectDummy { get; protected set; }

	#endregion
	
	#region variables - 변수
	public WeaponOwner WeaponOwner;
    public Transform WeaponOwnerTransform;
	
	public WeaponType WeaponType {get; protected set;}
	
	
	protected MuzzleFlash _muzzleFlash;
	protected WeaponVisualEffect _shootingEffect;
	protected WeaponVisualEffect _exhaustEffect;
	

	#endregion
		
	#region Unity functions - 유니티 함수

	protected virtual void Awake()
	{
	}
	
	protected virtual void Start()
	{
		
	}

    public virtual void Init(BaseWeaponData weaponData)
    {

    }
	
	protected virtual void Update()
	{
		
	}
	
	protected virtual void ClearObjects()
	{
	}

    #endregion

    #region functions - 함수
	
	public void PerformSingleShot(Ray shotRay, float damageMultiplier, string tag = "")
	{
		// The default layer mask is int.MaxValue, which sets every bit except the sign bit, so
		// layers 0 to 30 are hit and layer 31 is not.
		PerformSingleShot(shotRay, damageMultiplier, tag, int.MaxValue);
	}
	
	public virtual void PerformSingleShot(Ray shotRay, float damageMultiplier, string tag, int layerMask)
	{
        PerformSingleShot(shotRay, damageMultiplier, tag, layerMask, null);
	}

    /// <summary>
    /// Receives all the shorter overloads, which pass a null vantage point; it does nothing unless
    /// a subclass overrides it.
    /// </summary>
    public virtual void PerformSingleShot(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {
    }

 
    #endregion


}
