/*
 * Base class whose Kill destroys the projectile through ProjectileFactory.DestroyProjectile.
 */
using UnityEngine;

public abstract class Projectile : MonoBehaviour
{
  public virtual void Kill()
  {
    ProjectileFactory.DestroyProjectile(this);
  }
}
