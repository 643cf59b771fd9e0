/*
 * Renders the objects on the DistortionObjectsMask layers into the destination color buffer
 * through a hidden, disabled camera that follows the main camera. Init creates that camera once.
 * On pass 0, DoPass re-parents it, copies the main camera's settings and renders it by hand,
 * reusing the source depth buffer. Destroy frees it. Each PatchCompose sets the compose distortion
 * scale and clears the shared DistortionObject.DistortionParticleAlive flag.
 */
using UnityEngine;

[RequireComponent(typeof(PostProcessProgram))]
[AddComponentMenu("PostProcess/PostEffects/DistortionEffect")]
public class DistortionPostEffect : PostEffect
{
    /// <summary>
    /// Layers the hidden camera draws; the default 0 culls every layer.
    /// </summary>
    public LayerMask DistortionObjectsMask = 0;

    /// <summary>
    /// Assigned only in Init, so DoPass and OverrideViewport depend on Init having run first.
    /// </summary>
    private Camera _distortionObjectsCamera;

    public override void Init()
    {
        base.Init();
        _distortionObjectsCamera = DuplicateCamera("DistortionCamera", null);
    }

	public override void Show()
	{
		base.Show();
	}

    public override void Hide()
    {
        base.Hide();
    }

    public void DoPass(IRenderTextureWrapperInterface source, IRenderTextureWrapperInterface destination, int passIdx)
    {
        PostProcessSettings postProcessSettings = ColorCorrectionManager.PostProcessSettings;
        if (postProcessSettings == null)
            return;

        // Only pass 0 draws; every other pass index returns without rendering.
        if (passIdx == 0)
        {
            _distortionObjectsCamera.transform.parent = camera.transform;
            // CopyFrom overwrites clear flags, targets and culling mask, so those three are set
            // again after it on every pass.
            _distortionObjectsCamera.CopyFrom(camera);
            // With no clear, the distortion objects draw over what destination already holds,
            // depth-tested against the source depth buffer.
            _distortionObjectsCamera.clearFlags = CameraClearFlags.Nothing;
            _distortionObjectsCamera.SetTargetBuffers(destination.ColorBuffer(), source.DepthBuffer());
            _distortionObjectsCamera.cullingMask = (int)DistortionObjectsMask;
            // The camera must be rendered by hand because DuplicateCamera disabled it.
            _distortionObjectsCamera.Render();
        }
    }

    /// <summary>
    /// Builds a hidden, unsaved camera parented to this camera, with a transparent black
    /// background, a depth-only clear and a CameraResetViewport. A null render texture skips the
    /// target assignment.
    /// </summary>
    private Camera DuplicateCamera(string CameraName, RenderTexture CameraRenderTexture)
    {
        GameObject newCameraObject = new GameObject(CameraName, new System.Type[] { typeof(Camera) });
        newCameraObject.hideFlags = HideFlags.NotEditable | HideFlags.DontSave | HideFlags.HideInHierarchy;
        newCameraObject.camera.enabled = false;
        if (CameraRenderTexture)
        {
            newCameraObject.camera.SetTargetBuffers(CameraRenderTexture.colorBuffer, CameraRenderTexture.depthBuffer);
        }
        newCameraObject.transform.parent = camera.transform;
        newCameraObject.camera.CopyFrom(camera);
        newCameraObject.camera.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        newCameraObject.camera.clearFlags = CameraClearFlags.Depth;
        CameraResetViewport cameraResetViewport = newCameraObject.AddComponent<CameraResetViewport>();
        return newCameraObject.camera;
    }
	
	public override void Tick ()
	{
		
	}

    public void OverrideViewport(Rect customViewport)
    {
        // Relies on the CameraResetViewport component that DuplicateCamera attached.
        _distortionObjectsCamera.GetComponent<CameraResetViewport>().newViewportRect = customViewport;
    }

    public override void PatchCompose(Material composeMaterial)
    {
        // Reset on every compose, so the flag is only true if something sets it again before the
        // next compose.
        DistortionObject.DistortionParticleAlive = false;
        composeMaterial.SetVector("_DistortionScale", new Vector4(0.05f, 0.05f, 1f, 1f));
    }

    public override void Destroy()
    {
        if (_distortionObjectsCamera != null)
        {
            GameObject.DestroyImmediate(_distortionObjectsCamera);
            _distortionObjectsCamera = null;
        }
    }
}
