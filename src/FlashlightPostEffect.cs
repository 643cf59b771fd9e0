/*
 * Plays a short flash from a randomly chosen screen side. Show enables the FLASHLIGHT keyword,
 * picks the position and resets the flash value. Tick advances that value at FlashlightSpeed and
 * calls Hide once it passes FlashlightMaxValue. PatchCompose publishes the position and an amount
 * that oscillates with the value as global shader vectors.
 */
using UnityEngine;

[RequireComponent(typeof(PostProcessProgram))]
[AddComponentMenu("PostProcess/PostEffects/FlashLight")]
public class FlashLightPostEffect : PostEffect
{
    public float FlashlightSpeed = 0;
    public float FlashlightMaxValue = 0;
    public Color FlashlightColor;


    private float _flashlightValue;

    private Vector4 _flashlightPosition;
    private Vector4 _flashlightAmount;

    public override void Show()
    {
        base.Show();
        Shader.EnableKeyword("FLASHLIGHT_ENABLED");
        Shader.DisableKeyword("FLASHLIGHT_DISABLED");
        // An even chance of the first component being 1 or 0; the second component is random in
        // 0.5..1.
        if (Random.value > 0.5)
        {
            _flashlightPosition = new Vector4(1f, Random.value * 0.5f + 0.5f, 0.8f, 1f);
        }
        else
        {
            _flashlightPosition = new Vector4(0f, Random.value * 0.5f + 0.5f, 0.8f, 1f);
        }
        _flashlightValue = 0;
    }

    public override void Hide()
    {
        base.Hide();
        Shader.DisableKeyword("FLASHLIGHT_ENABLED");
        Shader.EnableKeyword("FLASHLIGHT_DISABLED");
    }

    public override void Init()
    {

    }

    public override void Tick()
    {
        // With speed 2 and max 3, the flash hides after about 1.5 s of frame time.
        _flashlightValue += Time.deltaTime * FlashlightSpeed;
        if (_flashlightValue > FlashlightMaxValue)
        {
            Hide();
        }
    }

    public override void PatchCompose(Material composeMaterial)
    {
        Shader.SetGlobalVector("_FlashlightPosition", _flashlightPosition);
        // Color times (cos(v*v)/2+0.5), halved, so the amount ranges from 0 to half the color; at
        // v = 0 it is color/2.
        _flashlightAmount = FlashlightColor * (Mathf.Cos(_flashlightValue * _flashlightValue) / 2 + 0.5f) / 2;
        Shader.SetGlobalVector("_FlashlightAmount", _flashlightAmount);

    }
}
