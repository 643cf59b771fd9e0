/*
 * Runs a bloom post effect whose settings come from ColorCorrectionManager. Tick shows or hides it
 * whenever UseBloom changes. Show and Hide switch the global BLOOM_ENABLED/BLOOM_DISABLED keyword
 * pair and create or destroy a private copy of the blur material. DoPass runs one blit chosen by
 * index: pass 0 applies brightness, and passes 1 and 2 blur horizontally and then vertically by
 * BloomBlurSpread. The blur passes rely on Show having run, because only Show creates the blur
 * material.
 */
using UnityEngine;

[RequireComponent(typeof(PostProcessProgram))]
[AddComponentMenu("PostProcess/PostEffects/BloomEffect")]
public class BloomPostEffect : PostEffect
{
    public Material BrightnessMaterial;
    /// <summary>
    /// Copy made by Instantiate in Show, so the SetVector calls below change only this copy and not
    /// the loaded asset; Hide destroys it and sets it back to null.
    /// </summary>
    private Material BloomBlurMaterial;

    private string BloomBlurMaterialPath = "Assets/Resources/3D/Effects/PostProcess/BloomBlur.mat";

    public override void Show()
    {
        base.Show();
        Shader.EnableKeyword("BLOOM_ENABLED");
        Shader.DisableKeyword("BLOOM_DISABLED");
        // The null check stops repeated Show calls from making extra copies.
        if (BloomBlurMaterial == null)
            BloomBlurMaterial = Instantiate(Utils.LoadAssetByPath(BloomBlurMaterialPath)) as Material;
    }

    public override void Hide()
    {
        base.Hide();
        Shader.DisableKeyword("BLOOM_ENABLED");
        Shader.EnableKeyword("BLOOM_DISABLED");
        Destroy(BloomBlurMaterial);
        BloomBlurMaterial = null;
    }

    private void HorizontalBloomBlur(IRenderTextureWrapperInterface source, IRenderTextureWrapperInterface destination, PostProcessSettings colorCorrection)
    {
        float blurSpread = colorCorrection.BloomBlurSpread;
        // The spread goes only in x, and pass 0 of the blur material is used; the vertical blur
        // puts it in y and uses pass 1.
        BloomBlurMaterial.SetVector("offsets", new Vector4(blurSpread, 0.0f, 0.0f, 0.0f));
        RenderTextureManager.Blit(source, destination, BloomBlurMaterial, 0);
    }

    private void VerticalBloomBlur(IRenderTextureWrapperInterface source, IRenderTextureWrapperInterface destination, PostProcessSettings colorCorrection)
    {
        float blurSpread = colorCorrection.BloomBlurSpread;

        BloomBlurMaterial.SetVector("offsets", new Vector4(0.0f, blurSpread, 0.0f, 0.0f));
        RenderTextureManager.Blit(source, destination, BloomBlurMaterial, 1);
    }

    private void Brightness(IRenderTextureWrapperInterface source, IRenderTextureWrapperInterface destination, PostProcessSettings colorCorrection)
    {
        // Packs the xyz of Saturation with BloomSaturation as w into one vector.
        BrightnessMaterial.SetVector("_BloomSaturation", new Vector4(colorCorrection.Saturation.x, colorCorrection.Saturation.y, colorCorrection.Saturation.z,
            colorCorrection.BloomSaturation));
        BrightnessMaterial.SetFloat("_BloomBlackThreshold", colorCorrection.BloomBlackThreshold);
        BrightnessMaterial.SetFloat("_BloomScale", colorCorrection.BloomIntensity);
        RenderTextureManager.Blit(source, destination, BrightnessMaterial, 0);    
    }

    public void DoPass(IRenderTextureWrapperInterface source, IRenderTextureWrapperInterface destination, int passIdx)
    {
        var colorCorrection = ColorCorrectionManager.PostProcessSettings;
        // Until settings are applied, DoPass returns without writing to destination.
        if (colorCorrection == null)
            return;
        // Any index other than 0, 1 or 2 does nothing.
        if (passIdx == 0)
            Brightness(source, destination, colorCorrection);
        else if (passIdx == 1)
            HorizontalBloomBlur(source, destination, colorCorrection);
        else if (passIdx == 2)
            VerticalBloomBlur(source, destination, colorCorrection);
    }

    public override void Tick()
    {
        // Comparing against IsVisible makes Show and Hide run only when UseBloom changes, not
        // every frame.
        if (ColorCorrectionManager.UseBloom && !IsVisible)
            Show();
        if (!ColorCorrectionManager.UseBloom && IsVisible)
            Hide();
    }

    public override void PatchCompose(Material composeMaterial)
    {
        // Do nothing.
    }
}
