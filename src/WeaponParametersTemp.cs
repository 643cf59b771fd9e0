using UnityEngine;

public class WeaponParametersTemp : IWeaponParameters
{
    private static Transform offsetAppliedDummy;

    public Transform FireDummy
    {
        get
        {
            // The shared hand dummy is moved by -0.5 in x and +0.2 in z once per dummy instance.
            Transform tr = Utils.FindTransform(PlayerRoot.Instance.transform, "dummy_assault_right_hand");
            if (tr != offsetAppliedDummy)
            {
                Vector3 pos = tr.localPosition;
                pos.x -= 0.5f;
                pos.z += 0.2f;
                tr.localPosition = pos;
                offsetAppliedDummy = tr;
            }

            return tr;
        }
    }

    public string BulletTrailName { get { return "BulletTrailAssault"; } }
}
