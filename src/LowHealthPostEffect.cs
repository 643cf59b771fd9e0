/*
 * Desaturates the screen while health is low. Show enables the LOW_HEALTH keyword and restarts a
 * 0..1 desaturation value. Tick raises it at LowHealthDesaturationSpeed and holds it at 1; after
 * DisableEffect it lowers it and calls Hide at 0. PatchCompose publishes saturation interpolated
 * from the base value, plus opacities tied to the same value, as globals.
 */
using UnityEngine;

[RequireComponent (typeof(PostProcessProgram))]
[AddComponentMenu("PostProcess/PostEffects/LowHealth")]
public class LowHealthPostEffect : PostEffect
{
    public Material LowHealthMaterial;

    public Vector4 LowHealthSaturation;
    public float LowHealthDesaturationSpeed = 0;
    public float LowHealthOpacity = 1;

    /// <summary>
    /// Saturation at full health; Init fills it from the settings only when colorizing is on.
    /// </summary>
    private Vector4 _baseSaturation;
    private float _lowHealthDesaturationValue;
    private bool _lowHealth;

    public Vector4 BaseSaturation
    {
        set { _baseSaturation = value; }
    }

    public override void Show()
    {
        base.Show();
        Shader.EnableKeyword("LOW_HEALTH_ENABLED");
        Shader.DisableKeyword("LOW_HEALTH_DISABLED");
        _lowHealth = true;
        // Every Show restarts the fade from full saturation, even mid-effect.
        _lowHealthDesaturationValue = 0f;
    }

    public override void Hide()
    {
        base.Hide();
        Shader.DisableKeyword("LOW_HEALTH_ENABLED");
        Shader.EnableKeyword("LOW_HEALTH_DISABLED");
    }

    public override void Init()
    {
        if (ColorCorrectionManager.UseColorizing)
        {
            BaseSaturation = ColorCorrectionManager.PostProcessSettings.Saturation;
        }
    }

    public override void Tick()
    {
        if (_lowHealth == true)
        {
            // With speed 0.5, full desaturation is reached after 2 s.
            _lowHealthDesaturationValue += LowHealthDesaturationSpeed * Time.deltaTime;
            if (_lowHealthDesaturationValue > 1)
            {
                _lowHealthDesaturationValue = 1;
            }
        }
        else
        {
            _lowHealthDesaturationValue -= LowHealthDesaturationSpeed * Time.deltaTime;
            if (_lowHealthDesaturationValue < 0)
            {
                _lowHealthDesaturationValue = 0;
                // Reached only after DisableEffect, because the fade-in branch never goes below 0.
                Hide();
            }
        }
    }

    public void DisableEffect()
    {
        _lowHealth = false;
    }

    public override void PatchCompose(Material composeMaterial)
    {
        // At 0.5, the saturation is halfway between the base and LowHealthSaturation.
        Shader.SetGlobalVector("_Saturation", Vector4.Lerp(_baseSaturation, LowHealthSaturation, _lowHealthDesaturationValue));
        Shader.SetGlobalFloat("_Opacity", _lowHealthDesaturationValue);
        Shader.SetGlobalFloat("_LowHealthOpacity", LowHealthOpacity * _lowHealthDesaturationValue);

    }
}
