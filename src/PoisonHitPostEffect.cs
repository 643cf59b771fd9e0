/*
 * Fades a poison-hit color grade and a scrolling distortion in and out. The first Show bakes this
 * effect's own red, green and blue curves into a 256x32 texture through the shared
 * PostProcessSettings and instantiates the distortion material. Every Show installs the texture,
 * zeroes the global distortion scale and starts fading in. Tick moves a 0..1 value at
 * PoisonInSpeed or PoisonOutSpeed, applies it as the blend time and calls Hide once a fade-out
 * reaches 0. PatchCompose scales and scrolls the distortion by the last applied value.
 */
using UnityEngine;

[RequireComponent(typeof(PostProcessProgram))]
[AddComponentMenu("PostProcess/PostEffects/PoisonHit")]
public class PoisonHitPostEffect : PostEffect
{
    /// <summary>
    /// Material asset whose _MainTex supplies the distortion texture.
    /// </summary>
    private const string DISTORTION_TEXTURE = "Assets/Resources/3D/SFX/Materials/PoisonHitEffect.mat";

    /// <summary>
    /// Blend units per scaled second; PoisonOutSpeed 0.5 empties a full blend in 2 s.
    /// </summary>
    public float PoisonInSpeed = 0;
    public float PoisonOutSpeed = 0;

    public AnimationCurve RedCurve;
    public AnimationCurve GreenCurve;
    public AnimationCurve BlueCurve;

    public float DistortionStrength;
    public float DistortionSpeed;
    public float Strength1;
    public float Strength2;

    /// <summary>
    /// Current blend amount, which Tick keeps within 0..1.
    /// </summary>
    private float _poisonValue;
    private bool _poison;
    /// <summary>
    /// True while fading in; DisableEffect clears it to start the fade-out.
    /// </summary>
    private bool _poisonIn;
    private bool _finishRotation;
    /// <summary>
    /// Last value applied by BlendCurves; PatchCompose reads it.
    /// </summary>
    private float _lerpTime;

    private Texture2D _poisoned;
    private Material _distortionMaterial;

    public override void Show()
    {
        base.Show();

        ColorCorrectionManager.UseAdditionalColorCorrection = true;

        if (_poisoned == null)
        {
            // Created once, so the curves are baked only on the first Show and later curve edits
            // are not re-baked.
            _poisoned = new Texture2D(256, 32, TextureFormat.ARGB32, false);

            //Кривые записываются в тексутуру при первом использовании постобработки. У эффектов могут быть свои кривые.
            //Чтобы не мешать кривым постобработки - пишем в текстуру, затем возвращаем обратно.

            AnimationCurve redCurve = ColorCorrectionManager.PostProcessSettings.RedChannelCurve;
            AnimationCurve greenCurve = ColorCorrectionManager.PostProcessSettings.GreenChannelCurve;
            AnimationCurve blueCurve = ColorCorrectionManager.PostProcessSettings.BlueChannelCurve;

            ColorCorrectionManager.PostProcessSettings.RedChannelCurve = RedCurve;
            ColorCorrectionManager.PostProcessSettings.GreenChannelCurve = GreenCurve;
            ColorCorrectionManager.PostProcessSettings.BlueChannelCurve = BlueCurve;

            ColorCorrectionManager.PostProcessSettings.Invalidate(_poisoned);

            ColorCorrectionManager.PostProcessSettings.RedChannelCurve = redCurve;
            ColorCorrectionManager.PostProcessSettings.GreenChannelCurve = greenCurve;
            ColorCorrectionManager.PostProcessSettings.BlueChannelCurve = blueCurve;

            _distortionMaterial = Instantiate(Utils.LoadAssetByPath(DISTORTION_TEXTURE)) as Material;
        }



        // Resets only when inactive, so a repeated hit during a fade-out resumes fading in from
        // the current value.
        if (!_poison)
        {
            _poisonValue = 0;
            _finishRotation = false;
        }
        _poison = true;
        _poisonIn = true;

        ColorCorrectionManager.SetEffectColorCorrectionTexture(_poisoned);

        if (_distortionMaterial != null)
        {
            Shader.SetGlobalTexture("_DistortionTexture", _distortionMaterial.GetTexture("_MainTex"));
        }
        // Global scale starts at zero; PatchCompose writes the compose material's scale each
        // frame.
        Shader.SetGlobalVector("_DistortionScale", Vector4.zero);
    }

    public override void Hide()
    {
        base.Hide();

        ColorCorrectionManager.UseAdditionalColorCorrection = false;
        // Clears the shared correction state; a later effect must install its own texture again.
        ColorCorrectionManager.ClearBlendRenderTexture();
        ColorCorrectionManager.SetEffectColorCorrectionTexture(null);

        _poison = false;
    }

    public override void Tick()
    {
        if (_poison)
        {
            // Applies the value from before this frame's step, so the final 0 is never applied
            // before Hide.
            BlendCurves(_poisonValue);
            if (_poisonIn)
            {
                _poisonValue += PoisonInSpeed * TimeManager.DeltaTimeScaled;
                if (_poisonValue > 1)
                {
                    _poisonValue = 1;
                }
            }
            else
            {
                _poisonValue -= PoisonOutSpeed * TimeManager.DeltaTimeScaled;
                if (_poisonValue < 0)
                {
                    _poisonValue = 0;
                    Hide();
                }
            }
        }
    }



    private void BlendCurves(float lerpTime)
    {
        if (_poisoned != null)
        {
            // Clamped to 0..1 before it reaches the manager.
            ColorCorrectionManager.SetEffectBlendTime(Mathf.Clamp01(lerpTime));
            ColorCorrectionManager.ApplyBlendColorCorrection(ColorCorrectionManager.PostProcessSettings);
        }

        _lerpTime = lerpTime;
    }

    public void DisableEffect()
    {
        _poisonIn = false;
    }

    public bool InPoison()
    {
        return _poison;
    }

    public override void PatchCompose(Material composeMaterial)
    {
        if (_distortionMaterial != null)
        {
            composeMaterial.SetTexture("_DistortionTexture", _distortionMaterial.GetTexture("_MainTex"));
        }

        // At _lerpTime 0.5 and strength 2, the scale is (0.05,0.05,0,1).
        composeMaterial.SetVector("_DistortionScale", new Vector4(0.05f, 0.05f, 0f, 1f) * DistortionStrength * Mathf.Clamp01(_lerpTime));
        // Repeat wraps the scroll into [0,1): speed 0.3 at Time.time 5 gives 0.5.
        composeMaterial.SetVector("_DistortionTexture_ST", new Vector4(Strength1, Strength2, 0f, Mathf.Repeat(DistortionSpeed * Time.time, 1)));
    }

    private void OnDestroy()
    {
        Destroy(_distortionMaterial);
        _distortionMaterial = null;
    }
}
