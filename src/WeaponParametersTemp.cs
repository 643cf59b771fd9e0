using UnityEngine;

public class WeaponParametersTemp : IWeaponParameters
{
    public Transform FireDummy
    {
        get
        {
            // Every read moves the shared hand dummy by -0.5 in x and +0.2 in z, so the offset
            // builds up with each access.
            Transform tr = Utils.FindTransform(PlayerRoot.Instance.transform, "dummy_assault_right_hand");
            Vector3 pos = tr.localPosition;
            pos.x -= 0.5f;
            pos.z += 0.2f;
            tr.localPosition = pos;

            return tr;
        }
    }

    public string BulletTrailName { get { return "BulletTrailAssault"; } }
}
