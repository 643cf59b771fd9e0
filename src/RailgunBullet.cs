/*
 * Resolves a railgun shot instantly in Fire. A thin capsule along the shot collects every
 * collider, and damage scaled by charge time (or an insta-kill) goes to all of them. An optional
 * area blast hits everything around the closest hit, and a trail effect is spawned toward the
 * crosshair. The bullet is then destroyed in the same call, so nothing persists between frames.
 */
using UnityEngine;

public class RailgunBullet : BulletBase
{
  public GameObject RailTrail;
  public GameObject InstaKillRailTrail;
  public GameObject AOEExplosion;

  public void Fire(RailgunProjectileLaunchParameters launchParameters)
  {
    if (launchParameters == null)
    {
      this.Kill();
    }
    else
    {
      this._timeLife = this.TimeLife;
      Vector3 zero = Vector3.zero;
      int layerMask = launchParameters.LayerMask;
      int ownerMask;
      if (launchParameters.Owner == WeaponOwner.Player || launchParameters.Owner == WeaponOwner.Ally)
      {
        ownerMask = ~(1 << Const.PlayerLayer) & ~(1 << Const.AllyLayer);
      }
      else
      {
        int enemyLayer = Const.EnemyLayer;
        ownerMask = ~(1 << enemyLayer);
      }
      // A capsule of radius 0.1 spanning start to end is swept onward along the shot with the
      // default distance and layers, so every collider on the line is collected and the shot
      // passes through them all.
      RaycastHit[] raycastHitArray = Physics.CapsuleCastAll(launchParameters.StartPosition, launchParameters.EndPosition, 0.1f, launchParameters.EndPosition - launchParameters.StartPosition);
      bool instaKill = false;
      // The insta-kill chance is scaled by the event manager: 0.05 with an increase of 2 gives a
      // 10% roll.
      if ((double) Random.value < (double) launchParameters.weaponData.InstaKillChance * (double) Singleton.GameEventsManager.GetInstaKillIncrease(launchParameters.WeaponType))
        instaKill = true;
      System.Collections.Generic.List<Collider> collidersList = new System.Collections.Generic.List<Collider>();
      foreach (RaycastHit raycastHit in raycastHitArray)
        collidersList.Add(raycastHit.collider);
      if (collidersList.Count > 0)
      {
        // Charge share: a MinChargeTime of 0.5, a MaxChargeTime of 2 and a ChargeTime of 1.25 give
        // 0.5, so a MinDamage of 10 and a MaxDamage of 50 yield 30. Charges outside the span clamp
        // to 0 or 1.
        float chargeShare = Mathf.Clamp01((launchParameters.ChargeTime - launchParameters.weaponData.MinChargeTime) / (launchParameters.weaponData.MaxChargeTime - launchParameters.weaponData.MinChargeTime));
        float damage = Mathf.Lerp(launchParameters.weaponData.MinDamage, launchParameters.weaponData.MaxDamage, chargeShare);
        // An insta-kill replaces the charged damage with a flat 100000 before the multiplier.
        if (instaKill)
          damage = 100000f;
        // Zero or negative damage sends no hit at all.
        if (damage > 0.0)
        {
          HitDescriptor hitDescriptor = new HitDescriptor();
          hitDescriptor.colliders = collidersList.ToArray();
          hitDescriptor.damage = damage * launchParameters.DamageMultiplier;
          hitDescriptor.damageForTank = launchParameters.weaponData.DamageForTank * launchParameters.DamageMultiplier;
          hitDescriptor.headShotKoef = launchParameters.weaponData.HeadShotCoef;
          hitDescriptor.powerExplosion = 60000f;
          hitDescriptor.sourcePosition = this.transform.position;
          hitDescriptor.projectileOwner = launchParameters.Owner;
          hitDescriptor.weaponType = launchParameters.WeaponType;
          hitDescriptor.hitType = WeaponHitType.RAILGUN;
          hitDescriptor.tag = launchParameters.Tag;
          hitDescriptor.tanksBreaker = true;
          hitDescriptor.weaponId = launchParameters.weaponData.Id;
          hitDescriptor.killedMessageId = launchParameters.weaponData.KilledMessageId;
          // Full charge allows a tolerance of 0.001 s below MaxChargeTime.
          if (launchParameters.ChargeTime >= launchParameters.weaponData.MaxChargeTime - 0.00100000004749745)
            hitDescriptor.fullCharge = true;
          if (Random.value < launchParameters.weaponData.KnockbackChance)
            hitDescriptor.knockback = true;
          Utils.RailGunDeliverOnHitMessage(launchParameters.GetDamageMultiplier(), launchParameters.GetFireRate(), hitDescriptor.colliders, hitDescriptor);
        }
      }
      // The area blast needs at least one hit and a positive AOEDamage; it centres on the hit
      // closest to the start position.
      if (raycastHitArray.Length > 0 && launchParameters.weaponData.AOEDamage > 0.0)
      {
        RaycastHit hitInfo1;
        hitInfo1 = new RaycastHit();
        Utils.ClosestRayCastHit(launchParameters.StartPosition, raycastHitArray, false, out hitInfo1);
        Object.Instantiate(this.AOEExplosion, hitInfo1.point, Quaternion.identity);
        Collider[] colliderArray = Physics.OverlapSphere(hitInfo1.point, launchParameters.weaponData.AOERadius);
        HitDescriptor hitDescriptor = new HitDescriptor();
        hitDescriptor.colliders = colliderArray;
        hitDescriptor.damage = launchParameters.weaponData.AOEDamage * launchParameters.DamageMultiplier;
        hitDescriptor.damageForTank = 0.0f;
        hitDescriptor.headShotKoef = launchParameters.weaponData.HeadShotCoef;
        hitDescriptor.position = hitInfo1.point;
        hitDescriptor.normal = hitInfo1.point;
        hitDescriptor.powerExplosion = 60000f;
        hitDescriptor.sourcePosition = this.transform.position;
        hitDescriptor.projectileOwner = launchParameters.Owner;
        hitDescriptor.weaponType = launchParameters.WeaponType;
        hitDescriptor.hitType = WeaponHitType.RAILGUN;
        hitDescriptor.tag = launchParameters.Tag;
        // Area hits always knock back, while direct hits do so only by KnockbackChance.
        hitDescriptor.knockback = true;
        hitDescriptor.weaponId = launchParameters.weaponData.Id;
        Utils.RailGunDeliverOnHitMessage(launchParameters.GetDamageMultiplier(), launchParameters.GetFireRate(), hitDescriptor.colliders, hitDescriptor);
        Singleton.SoundManager.PlaySound(SoundManager.SOUND_RAILGUN_AOE, hitInfo1.point);
      }
      if (this.RailTrail != null)
      {
        // The trail aims from the start position at a point 20 units along the camera's
        // screen-centre ray, but it is spawned at FirePosition.
        Vector3 normalized = (CameraRoot.ScreenCenterRay.origin + CameraRoot.ScreenCenterRay.direction * 20f - launchParameters.StartPosition).normalized;
        GameObject gameObject;
        if (instaKill)
        {
          gameObject = UnityEngine.Object.Instantiate(this.InstaKillRailTrail, launchParameters.FirePosition, Quaternion.LookRotation(normalized)) as GameObject;
        }
        else
        {
          gameObject = UnityEngine.Object.Instantiate(this.RailTrail, launchParameters.FirePosition, Quaternion.LookRotation(normalized)) as GameObject;
        }
        if (gameObject)
        {
          // Every child particle system is played, then DestroyerParticleSystem is attached to the
          // trail.
          using (System.Collections.Generic.List<ParticleSystem>.Enumerator enumerator = new System.Collections.Generic.List<ParticleSystem>(gameObject.GetComponentsInChildren<ParticleSystem>()).GetEnumerator())
          {
            while (enumerator.MoveNext())
              enumerator.Current.Play();
          }
          gameObject.AddComponent<DestroyerParticleSystem>();
        }
      }
      // The bullet is destroyed in the same call that fired it.
      this.Kill();
    }
  }
}
