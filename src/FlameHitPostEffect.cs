/*
 * Fades a flame-hit color grade and a scrolling distortion in and out. The first Show bakes this
 * effect's own red, green and blue curves into a 256x32 texture through the shared
 * PostProcessSettings, then hands it to ColorCorrectionManager and starts fading in. Tick moves a
 * 0..1 blend value at FlameInSpeed or FlameOutSpeed, pushes it as the blend time and calls Hide
 * once a fade-out reaches 0. DisableEffect only switches the fade to outward. PatchCompose scales
 * the distortion by the last applied blend, so color and distortion fade together.
 */
using UnityEngine;


[RequireComponent(typeof(PostProcessProgram))]
[AddComponentMenu("PostProcess/PostEffects/FlameHit")]
public class FlameHitPostEffect : PostEffect
{
    /// <summary>
    /// Material asset whose _MainTex supplies the distortion texture.
    /// </summary>
    private const string DISTORTION_TEXTURE = "Assets/Resources/3D/SFX/Materials/FlameHitEffect.mat";

    /// <summary>
    /// Blend units per scaled second; with FlameInSpeed 2, a fade from 0 to 1 takes 0.5 s.
    /// </summary>
    public float FlameInSpeed = 0;
    public float FlameOutSpeed = 0;

    public AnimationCurve RedCurve;
    public AnimationCurve GreenCurve;
    public AnimationCurve BlueCurve;

    /// <summary>
    /// Current blend amount, which Tick keeps within 0..1.
    /// </summary>
    private float _flameinValue;
    /// <summary>
    /// True from Show until Hide; Tick does nothing while it is false.
    /// </summary>
    private bool _flame;
    /// <summary>
    /// True while fading in, false while fading out.
    /// </summary>
    private bool _flameIn;
    /// <summary>
    /// Blend value applied on the last Tick, read by PatchCompose.
    /// </summary>
    private float _lerpTime;

    private Texture2D _flamed;
    private Material _distortionMaterial;

    public float DistortionStrength;
    public float DistortionSpeed;
    public float Strength1;
    public float Strength2;

    public override void Show()
    {
        base.Show();

        ColorCorrectionManager.UseAdditionalColorCorrection = true;

        if (_flamed == null)
        {
            // Created only once, so the curve fields are baked on the first Show; later edits to
            // them are not re-baked.
            _flamed = new Texture2D(256, 32, TextureFormat.ARGB32, false);

            //Кривые записываются в тексутуру при первом использовании постобработки. У эффектов могут быть свои кривые.
            //Чтобы не мешать кривым постобработки - пишем в текстуру, затем возвращаем обратно.

            AnimationCurve redCurve = ColorCorrectionManager.PostProcessSettings.RedChannelCurve;
            AnimationCurve greenCurve = ColorCorrectionManager.PostProcessSettings.GreenChannelCurve;
            AnimationCurve blueCurve = ColorCorrectionManager.PostProcessSettings.BlueChannelCurve;

            ColorCorrectionManager.PostProcessSettings.RedChannelCurve = RedCurve;
            ColorCorrectionManager.PostProcessSettings.GreenChannelCurve = GreenCurve;
            ColorCorrectionManager.PostProcessSettings.BlueChannelCurve = BlueCurve;

            ColorCorrectionManager.PostProcessSettings.Invalidate(_flamed);

            ColorCorrectionManager.PostProcessSettings.RedChannelCurve = redCurve;
            ColorCorrectionManager.PostProcessSettings.GreenChannelCurve = greenCurve;
            ColorCorrectionManager.PostProcessSettings.BlueChannelCurve = blueCurve;

            // Loaded together with the texture, so it is also loaded once; the instantiated copy
            // is what OnDestroy destroys.
            _distortionMaterial = Instantiate(Utils.LoadAssetByPath(DISTORTION_TEXTURE)) as Material;
        }


        // Restarts from 0 only when inactive; a Show during a fade-out resumes fading in from the
        // current value, e.g. 0.4.
        if (!_flame)
        {
            _flameinValue = 0;
        }
        _flame = true;
        _flameIn = true;

        ColorCorrectionManager.SetEffectColorCorrectionTexture(_flamed);

        if (_distortionMaterial != null)
        {
            Shader.SetGlobalTexture("_DistortionTexture", _distortionMaterial.GetTexture("_MainTex"));
        }
        // The global distortion scale starts at zero; PatchCompose sets the compose material's own
        // scale each frame.
        Shader.SetGlobalVector("_DistortionScale", Vector4.zero);

    }

    public override void Hide()
    {
        base.Hide();

        ColorCorrectionManager.UseAdditionalColorCorrection = false;
        // Turns off the extra correction and clears the shared blend texture and effect texture,
        // so any later effect has to set them again.
        ColorCorrectionManager.ClearBlendRenderTexture();
        ColorCorrectionManager.SetEffectColorCorrectionTexture(null);

        _flame = false;
    }
    public override void Tick()
    {
        if (_flame)
        {
            // Applies the value from before this frame's step. For example, at 0.1 with out-speed
            // 1 and dt 0.2, 0.1 is applied, the value drops to 0 and Hide runs before 0 is ever
            // applied.
            BlendCurves(_flameinValue);
            if (_flameIn)
            {
                _flameinValue += FlameInSpeed * TimeManager.DeltaTimeScaled;
                if (_flameinValue > 1)
                {
                    _flameinValue = 1;
                }
            }
            else
            {
                _flameinValue -= FlameOutSpeed * TimeManager.DeltaTimeScaled;
                if (_flameinValue < 0)
                {
                    _flameinValue = 0;
                    Hide();
                }
            }
        }
    }

    private void BlendCurves(float lerpTime)
    {
        if (_flamed != null)
        {
            // Clamped here even though Tick already keeps the value in 0..1.
            ColorCorrectionManager.SetEffectBlendTime(Mathf.Clamp01(lerpTime));
            ColorCorrectionManager.ApplyBlendColorCorrection(ColorCorrectionManager.PostProcessSettings);
        }

        _lerpTime = lerpTime;
    }

    public bool InFlame()
    {
        return _flame;
    }

    public void DisableEffect()
    {
        _flameIn = false;
    }

    public override void PatchCompose(Material composeMaterial)
    {
        // Wraps the scroll into [0,1): with DistortionSpeed 0.3 at Time.time 5, the offset 1.5
        // floors to 1, leaving 0.5.
        float origDistortionOffset = DistortionSpeed * Time.time;
        float origDistortionOffsetFloored = Mathf.Floor(origDistortionOffset);

        float distortionOffset = origDistortionOffset - origDistortionOffsetFloored;

        if (_distortionMaterial != null)
        {
            composeMaterial.SetTexture("_DistortionTexture", _distortionMaterial.GetTexture("_MainTex"));
        }
        // At _lerpTime 0.5 and strength 2, the scale is (0.05,0.05,0,1).
        composeMaterial.SetVector("_DistortionScale", new Vector4(0.05f, 0.05f, 0f, 1f) * DistortionStrength * Mathf.Clamp01(_lerpTime));
        // Strength1 and Strength2 fill the tiling slots; the wrapped scroll goes into the last
        // component.
        composeMaterial.SetVector("_DistortionTexture_ST", new Vector4(Strength1, Strength2, 0f, distortionOffset));
    }

    private void OnDestroy()
    {
        Destroy(_distortionMaterial);
        _distortionMaterial = null;
    }
}
