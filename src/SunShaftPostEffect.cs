/*
 * Produces sun shafts for the post-processing chain in three passes driven by
 * PostProcessProgram.Execute. Pass 0 writes a sky-difference mask, drawn either with a procedural
 * skybox mesh or with a classic skybox clear. Passes 1 and 2 radially blur that mask around the
 * sun position, the second with a larger radius. Tick shows or hides the effect from
 * ColorCorrectionManager.UseSunShaft, which toggles the global keywords, and PatchCompose sets the
 * global sun color used in composing.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(PostProcessProgram))]
[AddComponentMenu("PostProcess/PostEffects/SunShaft")]
public class SunShaftPostEffect : PostEffect
{
    /// <summary>
    /// Holds the sun position, threshold and horizon values for pass 0. Its properties are also
    /// copied into the procedural difference material.
    /// </summary>
    public Material SkyBoxDifferenceMaterial;

    public Material RadialBlurMaterial;

    private Material _proceduralSkyboxDiff;

    private ProceduralSkybox _proceduralSkybox;

    public override void Show()
    {
        // The keyword flip and skybox search happen only on a hidden-to-visible transition, so
        // ticking every frame does not repeat the search.
        if (!base.IsVisible)
        {
            Shader.EnableKeyword("SUN_SHAFT_ENABLED");
            Shader.DisableKeyword("SUN_SHAFT_DISABLED");
            // Picks the first procedural skybox whose renderer's shared material uses a shader
            // with "Syleren/SkyClouds" in its name. If none matches, _proceduralSkybox keeps its
            // previous value.
            object[] array = UnityEngine.Object.FindSceneObjectsOfType(typeof(ProceduralSkybox));
            for (int i = 0; i < array.Length; i++)
            {
                ProceduralSkybox proceduralSkybox = (ProceduralSkybox)array[i];
                MeshRenderer component = proceduralSkybox.GetComponent<MeshRenderer>();
                if ((bool)component && (bool)component.sharedMaterial && component.sharedMaterial.shader.name.Contains("Syleren/SkyClouds"))
                {
                    _proceduralSkybox = proceduralSkybox;
                    break;
                }
            }
        }
        base.Show();
    }

    public override void Hide()
    {
        if (base.IsVisible)
        {
            Shader.DisableKeyword("SUN_SHAFT_ENABLED");
            Shader.EnableKeyword("SUN_SHAFT_DISABLED");
        }
        base.Hide();
    }

    private bool UseProceduralSkyboxDifference()
    {
        return CameraRoot.ProceduralSkybox;
    }

    /// <summary>
    /// Lazily creates the difference material and copies SkyBoxDifferenceMaterial into it on every
    /// call, so the values DoPass just set carry over. It then overrides the two sky colors from
    /// the skybox's own material and draws the skybox mesh with its world matrix. With no matching
    /// skybox, nothing is drawn.
    /// </summary>
    private void ProceduralSkyboxDifference(IRenderTextureWrapperInterface source, IRenderTextureWrapperInterface destination, int passIdx, Camera camera)
    {
        if (!_proceduralSkyboxDiff)
        {
            _proceduralSkyboxDiff = new Material(Shader.Find("Syleren/Postprocess/ProceduralSkyboxDifference"));
        }
        _proceduralSkyboxDiff.CopyPropertiesFromMaterial(SkyBoxDifferenceMaterial);
        if ((bool)_proceduralSkybox)
        {
            Material sharedMaterial = _proceduralSkybox.GetComponent<MeshRenderer>().sharedMaterial;
            _proceduralSkyboxDiff.SetVector("_SkyColor1", sharedMaterial.GetVector("_SkyColor1"));
            _proceduralSkyboxDiff.SetVector("_SkyColor2", sharedMaterial.GetVector("_SkyColor2"));
            Mesh sharedMesh = _proceduralSkybox.GetComponent<MeshFilter>().sharedMesh;
            RenderTextureManager.DrawMeshNow(source, destination, sharedMesh, _proceduralSkyboxDiff, 0, _proceduralSkybox.transform.localToWorldMatrix);
        }
    }

    private void ClassicSkyboxDifference(IRenderTextureWrapperInterface source, IRenderTextureWrapperInterface destination, int passIdx, Camera camera)
    {
        RenderTextureManager.PackedClearWithSkybox(source, destination, SkyBoxDifferenceMaterial, camera);
    }

    /// <summary>
    /// Projects a point 1000 units ahead of the camera, dropped to height 0, into viewport space
    /// and returns its y coordinate. For example, a level camera above the ground yields a value
    /// slightly below 0.5.
    /// </summary>
    private float HorizonLevel()
    {
        Vector3 vector = base.camera.transform.position + base.camera.transform.forward * 1000f;
        vector.y = 0f;
        return base.camera.WorldToViewportPoint(vector).y;
    }

    /// <summary>
    /// First blur step. For a SunShaftBlurRadius of 2, radius is 2 * 768 / 8 = 192 and uvRadius is
    /// about 0.25, so _BlurRadius4 becomes (0.25, 0.75, 0, 0).
    /// </summary>
    private void RadialBlurStep1(IRenderTextureWrapperInterface source, IRenderTextureWrapperInterface destination, PostProcessSettings colorCorrection)
    {
        Vector3 sunShaftVector = ColorCorrectionManager.SunShaftVector;
        float radius = colorCorrection.SunShaftBlurRadius * 768f / 8f;
        float uvRadius = radius * 0.0013020834f;
        RadialBlurMaterial.SetVector("_BlurRadius4", new Vector4(uvRadius, uvRadius * 3f, 0f, 0f));
        RadialBlurMaterial.SetVector("_SunPosition", new Vector4(sunShaftVector.x, sunShaftVector.y, sunShaftVector.z, colorCorrection.SunShaftMaxRadius));
        RenderTextureManager.Blit(source, destination, RadialBlurMaterial, 1);
    }

    /// <summary>
    /// Second blur step with the same radius but a larger UV scale. For a SunShaftBlurRadius of 2,
    /// uvRadius is 192 * 6 / 768 = 1.5, six times the first step. Both steps use material pass 1.
    /// </summary>
    private void RadialBlurStep2(IRenderTextureWrapperInterface source, IRenderTextureWrapperInterface destination, PostProcessSettings colorCorrection)
    {
        Vector3 sunShaftVector = ColorCorrectionManager.SunShaftVector;
        float radius = colorCorrection.SunShaftBlurRadius * 768f / 8f;
        float uvRadius = radius * 6f / 768f;
        RadialBlurMaterial.SetVector("_BlurRadius4", new Vector4(uvRadius, uvRadius * 3f, 0f, 0f));
        RadialBlurMaterial.SetVector("_SunPosition", new Vector4(sunShaftVector.x, sunShaftVector.y, sunShaftVector.z, colorCorrection.SunShaftMaxRadius));
        RenderTextureManager.Blit(source, destination, RadialBlurMaterial, 1);
    }

    /// <summary>
    /// Does nothing while hidden, and passIdx values other than 0, 1 and 2 are ignored. Pass 0 must
    /// run first, because it writes the mask that passes 1 and 2 blur.
    /// </summary>
    public void DoPass(IRenderTextureWrapperInterface source, IRenderTextureWrapperInterface destination, int passIdx)
    {
        if (!base.IsVisible)
        {
            return;
        }
        PostProcessSettings postProcessSettings = ColorCorrectionManager.PostProcessSettings;
        if (passIdx == 0)
        {
            Vector3 sunShaftVector = ColorCorrectionManager.SunShaftVector;
            SkyBoxDifferenceMaterial.SetVector("_SunPosition", new Vector4(sunShaftVector.x, sunShaftVector.y, sunShaftVector.z, postProcessSettings.SunShaftMaxRadius));
            SkyBoxDifferenceMaterial.SetFloat("_RaysThreshold", postProcessSettings.SunShaftRaysTreshold);
            SkyBoxDifferenceMaterial.SetFloat("_HorizonLevel", HorizonLevel());
            if (UseProceduralSkyboxDifference())
            {
                ProceduralSkyboxDifference(source, destination, passIdx, base.camera);
            }
            else
            {
                ClassicSkyboxDifference(source, destination, passIdx, base.camera);
            }
        }
        else if (passIdx == 1)
        {
            RadialBlurStep1(source, destination, postProcessSettings);
        }
        else if (passIdx == 2)
        {
            RadialBlurStep2(source, destination, postProcessSettings);
        }
    }

    public override void Tick()
    {
        if (ColorCorrectionManager.UseSunShaft)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    public override void PatchCompose(Material composeMaterial)
    {
        if (!base.IsVisible)
        {
            return;
        }
        PostProcessSettings postProcessSettings = ColorCorrectionManager.PostProcessSettings;
        // The sun color is applied only when the sun shaft vector's z is zero or positive.
        // Otherwise it is set to black so no shafts are added.
        if (ColorCorrectionManager.SunShaftVector.z >= 0f)
        {
            Shader.SetGlobalColor("_SunColor", postProcessSettings.SunShaftColor * postProcessSettings.SunShaftIntensity);
        }
        else
        {
            Shader.SetGlobalColor("_SunColor", Vector4.zero);
        }
    }
}
