/*
 * Builds a weapon by instantiating its model and letting the weapon data attach and initialise the
 * behaviour; Kill destroys the weapon object.
 */
using UnityEngine;

public class WeaponFactory
{
    public static BaseWeaponBehaviour Create(BaseWeaponData weaponData)
    {
        GameObject weaponGameObject = Utils.LoadAndInstantiateAssetByPath(weaponData.WeaponModel);
        if (weaponData.Type == WeaponType.AIHUMAN)
        {
            // Only the root object's layer changes; its children keep their own layers.
            weaponGameObject.layer = LayerMask.NameToLayer("NoEnemyCollision");
        }
        return weaponData.InitWeapon(weaponGameObject);
    }

    public static void Kill(BaseWeaponBehaviour weaponBehaviour)
    {
        Object.Destroy(weaponBehaviour.gameObject);
    }
}
