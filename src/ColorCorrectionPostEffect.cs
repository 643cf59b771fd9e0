/*
 * Switches the colour-correction keyword pair each Tick to follow
 * ColorCorrectionManager.UseColorizing, and publishes _Saturation while it is on. PatchCompose
 * gives shaders the manager's ramp as _ColorCorrectionTex, preferring the blended render texture
 * when there is one. Init starts with the disabled keyword set.
 */
using UnityEngine;

[RequireComponent(typeof(PostProcessProgram))]
[AddComponentMenu("PostProcess/PostEffects/ColorCorrection")]
public class ColorCorrectionPostEffect : PostEffect
{
    public enum ColorCorrectionBlendDirection
    {
        Forward,
        Backward,
        Nothing,
    }

    public ColorCorrectionPostEffect()
    {
    }

    public bool UseBloom
    {
        get { return ColorCorrectionManager.UseBloom; }
    }

    public bool UseSunShaft
    {
        get { return ColorCorrectionManager.UseSunShaft; }
    }

    public override void Show()
    {
        // Tick calls Show every frame, so the keywords are switched only when going from hidden to
        // shown.
        if (!IsVisible)
        {
            Shader.EnableKeyword("COLOR_CORRECTION_ENABLED");
            Shader.DisableKeyword("COLOR_CORRECTION_DISABLED");
        }
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
        if (IsVisible)
        {
            Shader.DisableKeyword("COLOR_CORRECTION_ENABLED");
            Shader.EnableKeyword("COLOR_CORRECTION_DISABLED");
        }
    }

    public override void Init()
    {
        Shader.DisableKeyword("COLOR_CORRECTION_ENABLED");
        Shader.EnableKeyword("COLOR_CORRECTION_DISABLED");
    }

    public override void Tick()
    {
        if (ColorCorrectionManager.UseColorizing)
        {
            Show();
            // UseColorizing is only true when settings exist, so PostProcessSettings is not null
            // here.
            Shader.SetGlobalVector("_Saturation", ColorCorrectionManager.PostProcessSettings.Saturation);
        }
        else
        {
            Hide();
        }
    }

    public override void PatchCompose(Material composeMaterial)
    {
        if (IsVisible)
        {
            // RampRenderTexture is non-null only while extra textures are blended in.
            if (ColorCorrectionManager.RampRenderTexture != null)
                Shader.SetGlobalTexture("_ColorCorrectionTex", ColorCorrectionManager.RampRenderTexture);
            else
                Shader.SetGlobalTexture("_ColorCorrectionTex", ColorCorrectionManager.RampTexture);
        }
    }
}
