/*
 * Fades a freeze-hit color grade and a distortion texture in and out. The first Show bakes this
 * effect's red, green and blue curves into a 256x32 texture through the shared PostProcessSettings
 * and instantiates the distortion material. Every Show installs the texture and starts fading in.
 * Tick moves a 0..1 blend value at FreezeInSpeed or FreezeOutSpeed, passes it to
 * ColorCorrectionManager and calls Hide when a fade-out reaches 0. PatchCompose scales the
 * distortion by the last applied blend.
 */
using UnityEngine;


[RequireComponent(typeof(PostProcessProgram))]
[AddComponentMenu("PostProcess/PostEffects/FreezeHit")]
public class FreezeHitPostEffect : PostEffect
{
    /// <summary>
    /// Material asset whose _MainTex is used as the distortion texture.
    /// </summary>
    private const string DISTORTION_TEXTURE = "Assets/Resources/3D/SFX/Materials/FreezeHitEffect.mat";

    /// <summary>
    /// Blend units per scaled second for the fade-in and the fade-out.
    /// </summary>
    public float FreezeInSpeed = 0;
    public float FreezeOutSpeed = 0;

    public AnimationCurve RedCurve;
    public AnimationCurve GreenCurve;
    public AnimationCurve BlueCurve;

    /// <summary>
    /// Goes into the third component of the distortion scale, not into the first two.
    /// </summary>
    public float DistortionStrength;

    /// <summary>
    /// Current blend amount, which Tick keeps within 0..1.
    /// </summary>
    private float _freezeinValue;
    private bool _freeze;
    /// <summary>
    /// True while fading in, false after DisableEffect.
    /// </summary>
    private bool _freezeIn;
    /// <summary>
    /// Last blend value applied, read by PatchCompose.
    /// </summary>
    private float _lerpTime;

    private Texture2D _freezed;
    private Material _distortionMaterial;


    public override void Show()
    {
        base.Show();

        ColorCorrectionManager.UseAdditionalColorCorrection = true;

        if (_freezed == null)
        {
            // Created once, so the curves are baked only on the first Show.
            _freezed = new Texture2D(256, 32, TextureFormat.ARGB32, false);

            //Кривые записываются в тексутуру при первом использовании постобработки. У эффектов могут быть свои кривые.
            //Чтобы не мешать кривым постобработки - пишем в текстуру, затем возвращаем обратно.

            AnimationCurve redCurve = ColorCorrectionManager.PostProcessSettings.RedChannelCurve;
            AnimationCurve greenCurve = ColorCorrectionManager.PostProcessSettings.GreenChannelCurve;
            AnimationCurve blueCurve = ColorCorrectionManager.PostProcessSettings.BlueChannelCurve;

            ColorCorrectionManager.PostProcessSettings.RedChannelCurve = RedCurve;
            ColorCorrectionManager.PostProcessSettings.GreenChannelCurve = GreenCurve;
            ColorCorrectionManager.PostProcessSettings.BlueChannelCurve = BlueCurve;

            ColorCorrectionManager.PostProcessSettings.Invalidate(_freezed);

            ColorCorrectionManager.PostProcessSettings.RedChannelCurve = redCurve;
            ColorCorrectionManager.PostProcessSettings.GreenChannelCurve = greenCurve;
            ColorCorrectionManager.PostProcessSettings.BlueChannelCurve = blueCurve;

            // Instantiated alongside the texture so OnDestroy destroys a copy, not the asset.
            _distortionMaterial = Instantiate(Utils.LoadAssetByPath(DISTORTION_TEXTURE)) as Material;
        }

        ColorCorrectionManager.SetEffectColorCorrectionTexture(_freezed);

        // Restarts from 0 only when inactive; calling Show mid-fade-out reverses the fade from the
        // current value.
        if (!_freeze)
        {
            _freezeinValue = 0;
        }
        _freeze = true;
        _freezeIn = true;
    }

    public override void Hide()
    {
        base.Hide();

        ColorCorrectionManager.UseAdditionalColorCorrection = false;
        ColorCorrectionManager.ClearBlendRenderTexture();
        ColorCorrectionManager.SetEffectColorCorrectionTexture(null);

        // Tick stops blending once this is false.
        _freeze = false;
    }
    public override void Tick()
    {
        if (_freeze)
        {
            // Applies the value from before this step, so Hide runs before a value of 0 is
            // applied.
            BlendCurves(_freezeinValue);
            if (_freezeIn)
            {
                _freezeinValue += FreezeInSpeed * TimeManager.DeltaTimeScaled;
                if (_freezeinValue > 1)
                {
                    _freezeinValue = 1;
                }
            }
            else
            {
                _freezeinValue -= FreezeOutSpeed * TimeManager.DeltaTimeScaled;
                if (_freezeinValue < 0)
                {
                    _freezeinValue = 0;
                    Hide();
                }
            }
        }
    }

    private void BlendCurves(float lerpTime)
    {
        if (_freezed != null)
        {
            // Tick's clamping keeps the blend time within 0..1.
            ColorCorrectionManager.SetEffectBlendTime(lerpTime);
            ColorCorrectionManager.ApplyBlendColorCorrection(ColorCorrectionManager.PostProcessSettings);
        }

        _lerpTime = lerpTime;
    }

    public bool InFreeze()
    {
        return _freeze;
    }

    public void DisableEffect()
    {
        _freezeIn = false;
    }

    public override void PatchCompose(Material composeMaterial)
    {
        // The whole vector scales with the blend: at _lerpTime 0.5 and strength 2, it is
        // (0.025,0.025,1,0.5).
        composeMaterial.SetVector("_DistortionScale", new Vector4(0.05f, 0.05f, DistortionStrength, 1f) * _lerpTime);

        if (_distortionMaterial != null)
        {
            composeMaterial.SetTexture("_DistortionTexture", _distortionMaterial.GetTexture("_MainTex"));
        }
    }

    private void OnDestroy()
    {
        Destroy(_distortionMaterial);
        _distortionMaterial = null;
    }
}
