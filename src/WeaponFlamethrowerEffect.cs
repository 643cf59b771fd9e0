/*
 * Shooting effect that follows its bound parent and turns toward a point 15 units along the
 * camera's screen-center ray and 0.1 above it. Play aims once when a camera root exists, and
 * Update re-aims every frame without that check.
 */
using UnityEngine;

public class WeaponFlamethrowerEffect: WeaponShootingEffect
{
    public override void Play()
    {
        base.Play();
        if(CameraRoot.Exists)
        {
            // Locked point
            Vector3 lockedPoint = CameraRoot.ScreenCenterRay.origin + CameraRoot.ScreenCenterRay.direction * 15.0f + Vector3.up * 0.1f;
            Vector3 dir = lockedPoint - transform.position;
            // Multiplying by the matrix converts the Vector3 with w = 0, so only rotation and
            // scale apply and the offset becomes a local direction.
            dir =  transform.worldToLocalMatrix * dir;
            Quaternion newRot = Quaternion.LookRotation(dir);
            transform.localRotation *= newRot;
        }
    }
    
    void Update()
    {
        if(_parent != null)
        {
            transform.position = _parent.position;
            transform.rotation = _parent.rotation;
        }
        
        // Locked point
        Vector3 lockedPoint = CameraRoot.ScreenCenterRay.origin + CameraRoot.ScreenCenterRay.direction * 15.0f + Vector3.up * 0.1f;
        Vector3 dir = lockedPoint - transform.position;
        dir =  transform.worldToLocalMatrix * dir;
        Quaternion newRot = Quaternion.LookRotation(dir);
        transform.localRotation *= newRot;
    }
}
