/*
 * Blurs the screen after a hit. Show starts the blur amount rising at HitBlurFadeinSpeed. Tick
 * reverses it once it passes HitBlurMaxAmount, lets it fall at HitBlurFadeoutSpeed and calls Hide
 * when it drops below 0, writing the square root of the amount and a red-border ratio to
 * SeparableBlurMaterial each call. DoPass runs horizontal, vertical and diagonal blits for passes
 * 0, 1 and 2.
 */
using UnityEngine;

[RequireComponent(typeof(PostProcessProgram))]
[AddComponentMenu("PostProcess/PostEffects/HitBlur")]
public class HitBlurPostEffect : PostEffect
{
    /// <summary>
    /// Shared by Tick and DoPass; must be assigned before either runs.
    /// </summary>
    public Material SeparableBlurMaterial;

    public float HitBlurMaxAmount = 0;
    public float HitBlurSpread = 0;
    public float HitBlurFadeinSpeed = 0;
    public float HitBlurFadeoutSpeed = 0;
    public float HitBlurFadeDirection;

    private float _blurAmount;
    /// <summary>
    /// 1 while fading in, -1 while fading out, 0 after the blur has run out.
    /// </summary>
    private float _blurFadeDirection;

    public override void Show()
    {
        base.Show();
        _blurFadeDirection = 1; // fadein		
        // A Show during a fade keeps the current amount; only a spent blur restarts at 0.01.
        if (_blurAmount <= 0)
        {
            _blurAmount = 0.01f;
        }

        Shader.EnableKeyword("HIT_BLUR_ENABLED");
        Shader.DisableKeyword("HIT_BLUR_DISABLED");
    }

    public override void Hide()
    {
        base.Hide();
        Shader.DisableKeyword("HIT_BLUR_ENABLED");
        Shader.EnableKeyword("HIT_BLUR_DISABLED");
    }

    public override void Tick()
    {
        // Direction 0 also takes the subtracting branch.
        if (_blurFadeDirection == 1)
        {
            _blurAmount += HitBlurFadeinSpeed * Time.deltaTime;
        }
        else
        {
            _blurAmount -= HitBlurFadeoutSpeed * Time.deltaTime;
        }

        // The amount can pass the maximum by up to one frame's step before the direction flips.
        if (_blurAmount > HitBlurMaxAmount)
            _blurFadeDirection = -1;
        if (_blurAmount < 0.0f)
        {
            _blurAmount = 0;
            _blurFadeDirection = 0;
            Hide();
        }
        SeparableBlurMaterial.SetFloat("_BlurSqrt", Mathf.Sqrt(_blurAmount));
        // 1 at the maximum, falling toward 0 as the blur fades.
        SeparableBlurMaterial.SetFloat("_RedBorderAmount", _blurAmount / HitBlurMaxAmount);
    }

    public void DoPass(IRenderTextureWrapperInterface source, IRenderTextureWrapperInterface destination, int passIdx)
    {
        PostProcessSettings postProcessSettings = ColorCorrectionManager.PostProcessSettings;
        if (postProcessSettings == null)
            return;

        // Passes 0 and 1 blur along x and then y with shader pass 0; pass 2 offsets along both
        // axes with shader pass 1.
        if (passIdx == 0)
        {
            SeparableBlurMaterial.SetVector("offsets", new Vector4(HitBlurSpread, 0.0f, 0.0f, 0.0f));
            RenderTextureManager.Blit(source, destination, SeparableBlurMaterial, 0);
        }
        else if (passIdx == 1)
        {
            SeparableBlurMaterial.SetVector("offsets", new Vector4(0.0f, HitBlurSpread, 0.0f, 0.0f));
            RenderTextureManager.Blit(source, destination, SeparableBlurMaterial, 0);
        }
        else if (passIdx == 2)
        {
            SeparableBlurMaterial.SetVector("offsets", new Vector4(HitBlurSpread, HitBlurSpread, 0.0f, 0.0f));
            RenderTextureManager.Blit(source, destination, SeparableBlurMaterial, 1);
        }
    }

    public override void PatchCompose(Material composeMaterial)
    {

    }
}
