/*
 * Static helpers that clone projectile prefabs with Object.Instantiate and destroy a projectile's
 * whole GameObject; Projectile.Kill routes through DestroyProjectile.
 */
using UnityEngine;

public class ProjectileFactory
{
  public static Projectile InstantiateProjectile(Projectile projectile, Vector3 pos, Quaternion rot)
  {
    return Object.Instantiate(projectile, pos, rot) as Projectile;
  }

  public static Projectile InstantiateProjectile(Projectile projectile)
  {
    return Object.Instantiate(projectile) as Projectile;
  }

  public static void DestroyProjectile(Projectile projectile)
  {
    Object.Destroy(projectile.gameObject);
  }
}
