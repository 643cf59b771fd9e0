/*
 * Drives a post effect in one of three modes picked by Type. Show sets the keywords, draws a
 * random rate and two offsets from that mode's ranges, and starts the effect. Tick then advances
 * the mode's timer and calls Hide when the timer runs out. PatchCompose turns the current timer
 * into the global vectors _contusionValue, _contusionOffset and _RedColor. Default counts a
 * lifetime down from ContusionInitialValue. Psycho and Tesla raise a value until DisableEffect,
 * then lower it and hide at zero.
 */
using UnityEngine;

[AddComponentMenu("PostProcess/PostEffects/ContusionEffect")]
[RequireComponent(typeof(PostProcessProgram))]
public class ContusionPostEffect : PostEffect 
{
    public float ContusionOffsetUpMin = 0.1f;
    public float ContusionOffsetUpMax = 0.3f;
    public float ContusionOffsetLeftMin = 0.1f;
    public float ContusionOffsetLeftMax = 0.2f;
    public Color RedAmount;
    public float ContusionFadeoutSpeed;
    public float ContusionRateMin = 50.0f;
    public float ContusionRateMax = 60.0f;
    public float ContusionInitialValue;

    /// <summary>
    /// Default mode only: remaining time, counted down to 0.
    /// </summary>
    private float _contusionLifeTime;
    /// <summary>
    /// Drawn once per Show and held for the whole run.
    /// </summary>
    private float _contusionRate;
    private float _contusionOffsetUp;
    private float _contusionOffsetLeft;

    public PostProcessSettings.ContusionTypes Type;
    public float PsychoInSpeed;
    public float PsychoOutSpeed;
    public float PsychoContusionInitialValue;
    public float PsychoContusionOffsetUpMin = 0.1f;
    public float PsychoContusionOffsetUpMax = 0.3f;
    public float PsychoContusionOffsetLeftMin = 0.1f;
    public float PsychoContusionOffsetLeftMax = 0.2f;
    public float PsychoContusionRateMin = 50.0f;
    public float PsychoContusionRateMax = 60.0f;
    public Color PsychoColor;

    public float StunInSpeed;
    public float StunOutSpeed;
    public float StunContusionInitialValue;
    public float StunContusionOffsetUpMin = 0.1f;
    public float StunContusionOffsetUpMax = 0.3f;
    public float StunContusionOffsetLeftMin = 0.1f;
    public float StunContusionOffsetLeftMax = 0.2f;
    public float StunContusionRateMin = 50.0f;
    public float StunContusionRateMax = 60.0f;
    public Color StunColor;

    /// <summary>
    /// _inContusion gates Tick. _contusionIn marks the rising phase of Psycho and Tesla and is
    /// cleared by DisableEffect. _contusionValue is those modes' phase.
    /// </summary>
    private bool _inContusion;
    private bool _contusionIn;
    private float _contusionValue;

    public override void Show()
    {
        base.Show();

        Shader.EnableKeyword("CONTUSION_ENABLED");
        Shader.DisableKeyword("CONTUSION_DISABLED");

        _contusionLifeTime = ContusionInitialValue;
        _contusionValue = 0;
        _contusionIn = true;

        // A Type matching no case keeps the previous run's rate and offsets.
        switch (Type)
        {
            case PostProcessSettings.ContusionTypes.Default:
                _contusionRate = Random.Range(ContusionRateMin, ContusionRateMax);
                _contusionOffsetUp = Random.Range(ContusionOffsetUpMin, ContusionOffsetUpMax);
                _contusionOffsetLeft = Random.Range(ContusionOffsetLeftMin, ContusionOffsetLeftMax);
                break;
            case PostProcessSettings.ContusionTypes.Psycho:
                _contusionRate = Random.Range(PsychoContusionRateMin, PsychoContusionRateMax);
                _contusionOffsetUp = Random.Range(PsychoContusionOffsetUpMin, PsychoContusionOffsetUpMax);
                _contusionOffsetLeft = Random.Range(PsychoContusionOffsetLeftMin, PsychoContusionOffsetLeftMax);
                break;
            case PostProcessSettings.ContusionTypes.Tesla:
                _contusionRate = Random.Range(StunContusionRateMin, StunContusionRateMax);
                _contusionOffsetUp = Random.Range(StunContusionOffsetUpMin, StunContusionOffsetUpMax);
                _contusionOffsetLeft = Random.Range(StunContusionOffsetLeftMin, StunContusionOffsetLeftMax);
                break;
        }
        
        _inContusion = true;
    }

    public override void Hide()
    {
        base.Hide();
        Shader.DisableKeyword("CONTUSION_ENABLED");
        Shader.EnableKeyword("CONTUSION_DISABLED");

        _inContusion = false;
    }

    public override void Tick()
    {
        if (_inContusion)
            switch (Type)
            {
                case PostProcessSettings.ContusionTypes.Default:
                    // For example, initial value 1, speed 2 and delta 0.1 give 0.8 after one tick,
                    // and Hide after five ticks.
                    _contusionLifeTime -= TimeManager.DeltaTimeScaled * ContusionFadeoutSpeed;
                    if (_contusionLifeTime <= 0)
                        Hide();
                    break;
                default:
                    // While rising, the value grows with no cap until DisableEffect; every type
                    // except Tesla uses the Psycho speeds.
                    if (_contusionIn)
                        _contusionValue += (Type != PostProcessSettings.ContusionTypes.Tesla ? PsychoInSpeed : StunInSpeed) * TimeManager.DeltaTimeScaled;
                    else
                    {
                        _contusionValue -= (Type != PostProcessSettings.ContusionTypes.Tesla ? PsychoOutSpeed : StunOutSpeed) * TimeManager.DeltaTimeScaled;
                        // Clamped to 0 before Hide, so the last value PatchCompose sees is 0.
                        if (_contusionValue < 0)
                        {
                            _contusionValue = 0;
                            Hide();
                        }
                    }
                    break;
            }
    }

    public void DisableEffect()
    {
        _contusionIn = false;
        if (Type == PostProcessSettings.ContusionTypes.Psycho)
        {
            // Folds the value into [0, π) and lifts anything below π/2 up to π/2, so the fall
            // starts between π/2 and π. For example, 7.0 becomes 7.0 - 2π ≈ 0.717 and is then
            // raised to ≈ 1.571.
            _contusionValue = _contusionValue % Mathf.PI;
            if (_contusionValue < Mathf.PI / 2)
            {
                _contusionValue = Mathf.PI / 2;
            }
        }
        if (Type == PostProcessSettings.ContusionTypes.Tesla)
        {
            // Puts the value in [initial, 2·initial). For example, with initial 2, a value of 5.3
            // becomes 1.3 + 2 = 3.3.
            _contusionValue = _contusionValue % StunContusionInitialValue + StunContusionInitialValue;
        }
    }

    public override void PatchCompose(Material composeMaterial)
    {
        if (Type == PostProcessSettings.ContusionTypes.Default)
        {
            // x and y are the lifetime times 2 and 4; z is the fraction of lifetime left, from 1
            // at the start down to 0.
            Shader.SetGlobalVector("_contusionValue", new Vector3(_contusionLifeTime * 2, _contusionLifeTime * 4, _contusionLifeTime / ContusionInitialValue));
            float colorOffsetIn = _contusionLifeTime;
            float colorOffsetInInv = ContusionInitialValue;

            Vector2 contusionOffset = new Vector2(Mathf.Cos(_contusionRate * colorOffsetIn) * _contusionOffsetUp, Mathf.Sin(_contusionRate * colorOffsetIn) * _contusionOffsetLeft);
            // Cos and sin trace an ellipse with radii up and left, scaled by the square of the
            // remaining fraction; with half the lifetime left, the amplitude is 0.25.
            contusionOffset *= colorOffsetIn * colorOffsetIn / (colorOffsetInInv * colorOffsetInInv);
            Shader.SetGlobalVector("_contusionOffset", contusionOffset);
            Shader.SetGlobalVector("_RedColor", RedAmount);
        }
        else if (Type == PostProcessSettings.ContusionTypes.Psycho)
        {
            // While rising, π/2 - (value mod π) swings through (-π/2, π/2] and repeats every π of
            // value; after DisableEffect the raw value is used and falls to 0.
            float colorOffsetIn = _contusionIn ? Mathf.PI / 2 - _contusionValue % Mathf.PI : _contusionValue;
            Shader.SetGlobalVector("_contusionValue", new Vector3(colorOffsetIn * 2, colorOffsetIn * 4, colorOffsetIn / PsychoContusionInitialValue));
            float colorOffsetInInv = PsychoContusionInitialValue;

            Vector2 contusionOffset = new Vector2(Mathf.Cos(_contusionRate * colorOffsetIn) * _contusionOffsetUp, Mathf.Sin(_contusionRate * colorOffsetIn) * _contusionOffsetLeft);
            contusionOffset *= colorOffsetIn * colorOffsetIn / (colorOffsetInInv * colorOffsetInInv);
            Shader.SetGlobalVector("_contusionOffset", contusionOffset);
            Shader.SetGlobalVector("_RedColor", PsychoColor);
        }
        else if (Type == PostProcessSettings.ContusionTypes.Tesla)
        {
            // |sin(value)|·initial stays in [0, initial], so z stays in [0, 1].
            float colorOffsetIn = Mathf.Abs(Mathf.Sin(_contusionValue)) * StunContusionInitialValue;
            Shader.SetGlobalVector("_contusionValue", new Vector3(colorOffsetIn * 2, colorOffsetIn * 4, colorOffsetIn / StunContusionInitialValue));
            float colorOffsetInInv = StunContusionInitialValue;

            // Both axes use sin, so the offset moves back and forth along one line, scaled by up
            // and left.
            Vector2 contusionOffset = new Vector2(Mathf.Sin(_contusionRate * colorOffsetIn) * _contusionOffsetUp, Mathf.Sin(_contusionRate * colorOffsetIn) * _contusionOffsetLeft);
            contusionOffset *= colorOffsetIn * colorOffsetIn / (colorOffsetInInv * colorOffsetInInv);
            Shader.SetGlobalVector("_contusionOffset", contusionOffset);
            Shader.SetGlobalVector("_RedColor", StunColor);
        }
    }
}
