/*
 * Places and shows a thunderbolt effect by writing shader values to its child mesh's material.
 * Each re-init either hides the bolt or picks a random effect state and a random ground point in
 * front of the camera, and every call sets "Height" to the caller's value, or to 0 while hidden.
 */
using UnityEngine;

public class ThunderBolt : MonoBehaviour
{
    public float MinEffectState = 0.0f;
	public float MaxEffectState = 0.2f;
    public float ConeRatio = 1.0f;
    public float MinDistanceFromCamera = 40.0f;
    public float MaxDistanceFromCamera = 40.0f;

    private Material _material = null;
    private bool _showBolt;

    private void Awake()
    {
        // Renderer.material gives this renderer its own material instance, so values written later
        // do not reach other objects.
        _material = GetComponentInChildren<MeshRenderer>().material;
    }

    /// <summary>
    /// Does nothing until Awake has found a material. The reinit flag decides whether the bolt
    /// stays shown until the next reinit.
    /// </summary>
    public void SetThunderBoltHeight(float newHeight, bool reinit, bool withThunderBolt)
    {
        if ( _material != null )
        {
            if ( reinit )
            {
                if (withThunderBolt)
                {
                    SetNewState();
                    _showBolt = true;
                }
                else
                {
                    _showBolt = false;
                }
            }

            if (_showBolt)
            {
                _material.SetFloat("Height", newHeight);
            }
            else
            {
                _material.SetFloat("Height", 0.0f);
            }
        }
    }

    public bool DebugNewState;

    private void SetNewState()
    {
        _material.SetFloat("InstancesTransform", Random.Range(MinEffectState, MaxEffectState));
        float distanceFromCamera = Random.Range(MinDistanceFromCamera, MaxDistanceFromCamera);
        Vector3 pixelLeft = CameraRoot.ScreenPointRay(0, 0).direction;
        Vector3 pixelRight = CameraRoot.ScreenPointRay(CameraRoot.UnityCamera.pixelWidth, 0).direction;
        // For clamped ConeRatio c, the ratio lies in [(1-c)/2, (1+c)/2], centred on 0.5. For
        // example, c = 0.5 gives 0.25 to 0.75, and c = 1 spans the whole width between the two
        // corner rays.
        float distanceRatio = (1.0f - Mathf.Clamp01(ConeRatio)) / 2.0f + Mathf.Clamp01(ConeRatio) * Random.Range(0.0f, 1.0f);
        Vector3 resultDir = pixelLeft + (pixelRight - pixelLeft) * distanceRatio;
        Vector3 targetPosition = CameraRoot.UnityCamera.transform.position + resultDir * distanceFromCamera;
        // Height is flattened to 0, keeping only the ground position.
        transform.position = new Vector3(targetPosition.x, 0.0f, targetPosition.z);
        transform.localRotation = CameraRoot.UnityCamera.transform.localRotation;
    }
}
