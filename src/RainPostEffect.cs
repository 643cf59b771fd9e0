/*
 * Draws a rain plane mesh just in front of the camera. Init creates a child transform and an
 * inactive copy of RainMesh, then hides. Show enables the RAIN keyword and copies
 * ColorCorrectionManager.RainMaterial. On pass 0, DoPass scrolls that material, places the plane
 * PlaneDistance ahead (adjusted for field of view) and draws the mesh immediately into the
 * overridden viewport. Hide drops the material, so DoPass depends on a Show having run first.
 */
using UnityEngine;

[RequireComponent(typeof(PostProcessProgram))]
[AddComponentMenu("PostProcess/PostEffects/RainEffect")]
public class RainPostEffect : PostEffect
{
    public GameObject RainMesh;
    public LayerMask RainObjectsMask;
    public float PlaneDistance;

    /// <summary>
    /// Inactive copy used only to hold the mesh and material; DrawMeshNow draws it directly.
    /// </summary>
    private GameObject _rainMesh;

    /// <summary>
    /// Set only through OverrideViewport and applied with GL.Viewport before drawing.
    /// </summary>
    private Rect _customViewport;

    private Material _rainMaterial;
    private Transform _rainTransform;

    public override void Show()
    {
        base.Show();
        Shader.EnableKeyword("RAIN_ENABLED");
        Shader.DisableKeyword("RAIN_DISABLED");
        _rainMaterial = new Material(ColorCorrectionManager.RainMaterial);
    }

    public override void Hide()
    {
        base.Hide();
        Shader.DisableKeyword("RAIN_ENABLED");
        Shader.EnableKeyword("RAIN_DISABLED");
        _rainMaterial = null;
    }

    public override void Init()
    {
        base.Init();
        // Hiding first puts the keywords in the disabled state.
        Hide();
        GameObject RainTransformGameObject = new GameObject("RainTransform");
        _rainTransform = RainTransformGameObject.transform;
        _rainTransform.parent = transform;

        // Deactivated right away, so the copy is never drawn by a camera on its own.
        _rainMesh = Instantiate(RainMesh, Vector3.zero, Quaternion.identity) as GameObject;
        _rainMesh.SetActive(false);
    }

    public override void Destroy()
    {
        if (_rainTransform != null)
        {
            // Only the helper transform is destroyed here; the rain mesh copy is left in place.
            Destroy(_rainTransform.gameObject);
        }
        base.Destroy();
    }

    public void DoPass(IRenderTextureWrapperInterface source, IRenderTextureWrapperInterface destination, int passIdx)
    {
        if (passIdx == 0)
        {
            InvalidateSpeed();
            // Distance is divided by fov/45: with fov 60 and PlaneDistance 3, the plane sits 2.25
            // units ahead, and a narrower fov pushes it farther out.
            _rainTransform.localPosition = Vector3.zero + PlaneDistance * Vector3.forward / (camera.fov / 45.0f);
            // Pitched 90 degrees and turned to this object's yaw, with no roll.
            _rainTransform.eulerAngles = new Vector3(90, transform.eulerAngles.y, 0);
            _rainMesh.renderer.sharedMaterial = _rainMaterial;
            _rainMesh.layer = LayerMask.NameToLayer("RainPlane");

            // Uses world position and rotation but local scale.
            Matrix4x4 _rainMeshTransform = Matrix4x4.TRS(_rainTransform.position, _rainTransform.rotation, _rainTransform.localScale);
            _rainMaterial.SetPass(0);

            // The same model-view matrix goes to the shader as MV_CUSTOM and to DrawMeshNow.
            Matrix4x4 MVMatrix = camera.worldToCameraMatrix * _rainMeshTransform;
            _rainMaterial.SetMatrix("MV_CUSTOM", MVMatrix);

            GL.Viewport(_customViewport);

            Graphics.DrawMeshNow(_rainMesh.GetComponent<MeshFilter>().sharedMesh, MVMatrix);
        }
    }

    public void OverrideViewport(Rect customViewport)
    {
        _customViewport = customViewport;
    }

    private void InvalidateSpeed()
    {
        float Distortion1Speed = _rainMaterial.GetFloat("_Distortion1Speed");
        float Distortion2Speed = _rainMaterial.GetFloat("_Distortion2Speed");
        float MaskSpeed = _rainMaterial.GetFloat("_MaskSpeed");

        Vector2 Displacement = _rainMaterial.GetTextureScale("_Displacement");
        Vector2 Displacement2 = _rainMaterial.GetTextureScale("_Displacement2");

        // Offsets wrap into [0,1): at Time.time 30 and speed 1, 30/20 gives 1.5, leaving 0.5.
        Vector2 DistortionOffset = new Vector2(0, Time.time / 20f * Distortion1Speed - Mathf.Floor(Time.time / 20f * Distortion1Speed));

        Vector2 DistortionOffset2 = new Vector2(0, Time.time / 20f * Distortion2Speed - Mathf.Floor(Time.time / 20f * Distortion2Speed));

        // The mask scrolls without the /20, so it moves 20 times faster than a distortion layer at
        // the same speed.
        Vector2 MaskOffset = new Vector2(0, Time.time * MaskSpeed - Mathf.Floor(Time.time * MaskSpeed));

        _rainMaterial.SetVector("_DistortionOffset", new Vector4(DistortionOffset.x, DistortionOffset.y, DistortionOffset2.x, DistortionOffset2.y));
        _rainMaterial.SetVector("_MaskOffset", new Vector4(MaskOffset.x, MaskOffset.y, 0, 0));

        Vector4 RainAmount = new Vector4(_rainMaterial.GetFloat("_DistortionStrength"), _rainMaterial.GetFloat("_DistortionStrength2"), _rainMaterial.GetFloat("_DiffuseStrength"), _rainMaterial.GetFloat("_DiffuseStrength2"));
        // All four strengths scale with the global rain amount; an amount of 0 zeroes every one.
        RainAmount *= ColorCorrectionManager.RainAmount;
        _rainMaterial.SetVector("StrengthPacked", RainAmount);

    }

    public override void PatchCompose(Material composeMaterial)
    {
        // Sets the compose distortion scale and a fixed 0.5 tiling with no scroll.
        composeMaterial.SetVector("_DistortionScale", new Vector4(0.05f, 0.05f, 1f, 1f));
        composeMaterial.SetVector("_DistortionTexture_ST", new Vector4(0.5f, 0.5f, 0f, 0f));
    }
}
