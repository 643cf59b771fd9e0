/*
 * Runs a camera's post-processing chain each frame and composes its result onto the screen. Start
 * calls Init, which switches every effect keyword to its disabled state, fetches the sibling
 * PostEffect components and allocates the low-resolution render cells. Update ticks each effect
 * and clears the record of the exclusive "played" effect once that effect is hidden. Execute,
 * called with the rendered scene, runs bloom, sun shaft and hit blur through three ping-pong
 * passes, optionally renders rain or distortion into a separate texture, lets each visible effect
 * patch the compose material, and blits the result. EnableCustomSpecialEffect decides which one
 * exclusive effect may play.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("PostProcess/PostProcessProgram")]
public class PostProcessProgram : MonoBehaviour
{
    /// <summary>
    /// Effects that EnableCustomSpecialEffect can request. At most one is recorded as played at a
    /// time, and Default means none is.
    /// </summary>
    public enum PostEffectEnum
    {
        Default,
        Contusion,
        HitBlur,
        Sepia,
        Flashlight,
        LowHealth,
        FreezeHit,
        PsychoHit,
        FlameHit,
        PoisonHit,
        TeslaHit
    }

    private const string COMPOSE_SHADER_NAME = "Syleren/Postprocess/Composing";

    /// <summary>
    /// Read only in Init, and only when Init has to create the ColorCorrectionManager itself.
    /// </summary>
    public bool DebugColorCorrection;

    /// <summary>
    /// When true, UseDistortions returns true whenever the quality setting allows distortions, even
    /// with no distortion particle, rain or hit effect active.
    /// </summary>
    public bool DebugDistortions;

    private ContusionPostEffect _contustion;

    private HitBlurPostEffect _hitBlur;

    private LowHealthPostEffect _lowHealth;

    private FlashLightPostEffect _flashLight;

    private SunShaftPostEffect _sunShaft;

    private BloomPostEffect _bloom;

    private ColorCorrectionPostEffect _colorizeEffect;

    private RainPostEffect _rainEffect;

    private DistortionPostEffect _distortionEffect;

    private FreezeHitPostEffect _freezeHitEffect;

    private FlameHitPostEffect _flameHitEffect;

    private PoisonHitPostEffect _poisonHitEffect;

    private Material _composeMaterial;

    /// <summary>
    /// Type of the effect currently holding the exclusive slot. Update resets it to Default once
    /// _playedComposeEffect stops being visible.
    /// </summary>
    private PostEffectEnum _playedComposeEffectType;

    /// <summary>
    /// Component behind _playedComposeEffectType. PsychoHit, TeslaHit and Contusion all point at
    /// the same contusion component.
    /// </summary>
    private PostEffect _playedComposeEffect;

    /// <summary>
    /// Two cells allocated in Init. Index 0 is shared by bloom and sun shaft, and index 1 holds hit
    /// blur. Pass 0 writes here and pass 2 writes the final result back here.
    /// </summary>
    private UberCellRenderTextureWrapper[] _renderUberCells1;

    /// <summary>
    /// Intermediate target for pass 1. Each cell is half the size of the matching cell in
    /// _renderUberCells1.
    /// </summary>
    private UberCellRenderTextureWrapper[] _renderUberCells2;

    private SingleRenderTextureWrapper _distortionTexWrapper;

    private RenderTexture _distortionTex;

    /// <summary>
    /// Tracks which distortion keyword was last enabled, so Execute switches the global keywords
    /// only when the state changes.
    /// </summary>
    private bool _distortionsVisible;

    public void ClearLowHealthEffect()
    {
        _lowHealth.DisableEffect();
    }

    /// <summary>
    /// Hides the freeze, contusion, flame and poison effects. The contusion component also serves
    /// the psycho and tesla hits, so those are hidden too.
    /// </summary>
    public void ClearHitEffects()
    {
        _freezeHitEffect.DisableEffect();
        _contustion.DisableEffect();
        _flameHitEffect.DisableEffect();
        _poisonHitEffect.DisableEffect();
    }

    /// <summary>
    /// Gatekeeper for the exclusive effect slot. An active LowHealth blocks every request, and a
    /// Flashlight request is refused while Contusion plays. Default, HitBlur and Flashlight
    /// requests are refused whenever anything else is playing, while hit-type requests and
    /// LowHealth replace whatever plays. A request for Default passes the checks but matches no
    /// branch, so it changes nothing.
    /// </summary>
    public void EnableCustomSpecialEffect(PostEffectEnum specialEffect)
    {
        if (_playedComposeEffectType == PostEffectEnum.LowHealth)
        {
            return;
        }
        // A repeated Contusion request is refused while the contusion component is visible with a
        // non-Default type, such as a psycho or tesla variant.
        if (_playedComposeEffectType == PostEffectEnum.Contusion && specialEffect == PostEffectEnum.Contusion)
        {
            if (_contustion.IsVisible && _contustion.Type != PostProcessSettings.ContusionTypes.Default)
            {
                return;
            }
        }
        else if (_playedComposeEffectType == PostEffectEnum.Contusion && specialEffect == PostEffectEnum.Flashlight)
        {
            return;
        }
        // Only Default, HitBlur and Flashlight fail every inequality here. Once the earlier checks
        // have run, the last clause is always true, so these three return whenever the slot is
        // taken.
        if (specialEffect != PostEffectEnum.LowHealth && specialEffect != PostEffectEnum.Contusion && specialEffect != PostEffectEnum.FreezeHit && specialEffect != PostEffectEnum.PsychoHit && specialEffect != PostEffectEnum.FlameHit && specialEffect != PostEffectEnum.PoisonHit && specialEffect != PostEffectEnum.TeslaHit && _playedComposeEffectType != PostEffectEnum.Default && (_playedComposeEffectType != PostEffectEnum.HitBlur || specialEffect != PostEffectEnum.Contusion))
        {
            return;
        }
        if (specialEffect == PostEffectEnum.Contusion)
        {
            // Contusion needs post effects not set to Off. The visibility test reduces to "not
            // visible, or visible with the Default type", so a visible psycho or tesla variant is
            // never overwritten by plain contusion.
            if (SylerenQualityRenderSettings.PostEffectsSet != SylerenQualityRenderSettings.EPostEffectsSet.Off && (!_contustion.IsVisible || (_contustion.IsVisible && _contustion.Type == PostProcessSettings.ContusionTypes.Default)))
            {
                _playedComposeEffectType = specialEffect;
                _playedComposeEffect = _contustion;
                // The type must be reset before Show, because PsychoHit and TeslaHit leave their
                // own type on the shared component.
                _contustion.Type = PostProcessSettings.ContusionTypes.Default;
                _contustion.Show();
            }
        }
        else if (specialEffect == PostEffectEnum.Flashlight)
        {
            // The flashlight component is optional, since Init only initialises it when it exists,
            // so it is null-checked here.
            if ((bool)_flashLight && SylerenQualityRenderSettings.PostEffectsSet != SylerenQualityRenderSettings.EPostEffectsSet.Off)
            {
                _playedComposeEffectType = specialEffect;
                _playedComposeEffect = _flashLight;
                _flashLight.Show();
            }
        }
        else if (specialEffect == PostEffectEnum.HitBlur)
        {
            // HitBlur is refused only under Simplified, matching UseHitBlur, which skips its
            // passes in that set.
            if (SylerenQualityRenderSettings.PostEffectsSet != SylerenQualityRenderSettings.EPostEffectsSet.Simplified)
            {
                _playedComposeEffectType = specialEffect;
                _playedComposeEffect = _hitBlur;
                _hitBlur.Show();
            }
        }
        else if (specialEffect == PostEffectEnum.LowHealth)
        {
            _playedComposeEffectType = specialEffect;
            _playedComposeEffect = _lowHealth;
            _lowHealth.Show();
        }
        else if (specialEffect == PostEffectEnum.FreezeHit)
        {
            _playedComposeEffectType = specialEffect;
            _playedComposeEffect = _freezeHitEffect;
            _freezeHitEffect.Show();
        }
        else if (specialEffect == PostEffectEnum.PsychoHit)
        {
            // PsychoHit and TeslaHit reuse the contusion component with a different Type and skip
            // the quality and visibility checks that plain Contusion has.
            _playedComposeEffectType = specialEffect;
            _playedComposeEffect = _contustion;
            _contustion.Type = PostProcessSettings.ContusionTypes.Psycho;
            _contustion.Show();
        }
        else if (specialEffect == PostEffectEnum.FlameHit)
        {
            _playedComposeEffectType = specialEffect;
            _playedComposeEffect = _flameHitEffect;
            _flameHitEffect.Show();
        }
        else if (specialEffect == PostEffectEnum.PoisonHit)
        {
            _playedComposeEffectType = specialEffect;
            _playedComposeEffect = _poisonHitEffect;
            _poisonHitEffect.Show();
        }
        else if (specialEffect == PostEffectEnum.TeslaHit)
        {
            _playedComposeEffectType = specialEffect;
            _playedComposeEffect = _contustion;
            _contustion.Type = PostProcessSettings.ContusionTypes.Tesla;
            _contustion.Show();
        }
    }

    /// <summary>
    /// Ticks every PostEffect on this GameObject, including ones Execute never renders, so each can
    /// update its own visibility.
    /// </summary>
    public void Update()
    {
        PostEffect[] components = GetComponents<PostEffect>();
        foreach (PostEffect postEffect in components)
        {
            postEffect.Tick();
        }
        // Frees the exclusive slot once the played effect has hidden itself, so the next request
        // is judged against Default.
        if ((bool)_playedComposeEffect && !_playedComposeEffect.IsVisible)
        {
            _playedComposeEffect = null;
            _playedComposeEffectType = PostEffectEnum.Default;
        }
    }

    private void OnDestroy()
    {
        DestroyResources();
    }

    private void Start()
    {
        Init();
    }

    /// <summary>
    /// Each effect component except the flashlight must be present on this GameObject, because its
    /// Init is called without a null check.
    /// </summary>
    private void Init()
    {
        // Creates the shared ColorCorrectionManager only if none exists yet, and passes the debug
        // flag to it.
        if (!ColorCorrectionManager.Exists)
        {
            ColorCorrectionManager colorCorrectionManager = base.gameObject.AddComponent<ColorCorrectionManager>();
            colorCorrectionManager.ReInvalidateDefaultEachFrame = DebugColorCorrection;
        }
        // Every keyword pair starts in its disabled state, so an effect's shaders stay off until
        // its Show enables them.
        Shader.DisableKeyword("BLOOM_ENABLED");
        Shader.EnableKeyword("BLOOM_DISABLED");
        Shader.DisableKeyword("SUN_SHAFT_ENABLED");
        Shader.EnableKeyword("SUN_SHAFT_DISABLED");
        Shader.DisableKeyword("COLOR_CORRECTION_ENABLED");
        Shader.EnableKeyword("COLOR_CORRECTION_DISABLED");
        Shader.DisableKeyword("CONTUSION_ENABLED");
        Shader.EnableKeyword("CONTUSION_DISABLED");
        Shader.DisableKeyword("FLASHLIGHT_ENABLED");
        Shader.EnableKeyword("FLASHLIGHT_DISABLED");
        Shader.DisableKeyword("HIT_BLUR_ENABLED");
        Shader.EnableKeyword("HIT_BLUR_DISABLED");
        Shader.DisableKeyword("LOW_HEALTH_ENABLED");
        Shader.EnableKeyword("LOW_HEALTH_DISABLED");
        Shader.DisableKeyword("DISTORTION_ENABLED");
        Shader.EnableKeyword("DISTORTION_DISABLED");
        // Global distortion scale used by any shader that reads _DistortionScale. It is set once
        // here and never changed in this code.
        Shader.SetGlobalVector("_DistortionScale", new Vector4(0.05f, 0.05f, 1f, 1f));
        _composeMaterial = new Material(Shader.Find("Syleren/Postprocess/Composing"));
        _contustion = base.gameObject.GetComponent<ContusionPostEffect>();
        _contustion.Init();
        _hitBlur = base.gameObject.GetComponent<HitBlurPostEffect>();
        _hitBlur.Init();
        _lowHealth = base.gameObject.GetComponent<LowHealthPostEffect>();
        _lowHealth.Init();
        _freezeHitEffect = base.gameObject.GetComponent<FreezeHitPostEffect>();
        _freezeHitEffect.Init();
        _flameHitEffect = base.gameObject.GetComponent<FlameHitPostEffect>();
        _flameHitEffect.Init();
        _poisonHitEffect = base.gameObject.GetComponent<PoisonHitPostEffect>();
        _poisonHitEffect.Init();
        _flashLight = base.gameObject.GetComponent<FlashLightPostEffect>();
        if ((bool)_flashLight)
        {
            _flashLight.Init();
        }
        _bloom = base.gameObject.GetComponent<BloomPostEffect>();
        _bloom.Init();
        _sunShaft = base.gameObject.GetComponent<SunShaftPostEffect>();
        _sunShaft.Init();
        _colorizeEffect = base.gameObject.GetComponent<ColorCorrectionPostEffect>();
        _colorizeEffect.Init();
        // Distortion and rain objects are only fetched when the quality setting allows
        // distortions. Both start hidden, and Execute shows them on demand.
        if (SylerenQualityRenderSettings.UseDistortions)
        {
            _distortionEffect = base.gameObject.GetComponent<DistortionPostEffect>();
            _distortionEffect.Init();
            _rainEffect = base.gameObject.GetComponent<RainPostEffect>();
            _rainEffect.Init();
            _distortionEffect.Hide();
            _rainEffect.Hide();
            // Full-screen ARGB32 target with a 16-bit depth buffer that receives distortion or
            // rain output. HideAndDontSave keeps it out of the hierarchy and out of saved scenes.
            _distortionTex = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
            _distortionTex.Create();
            _distortionTex.name = "DistortionTexture";
            _distortionTex.hideFlags = HideFlags.HideAndDontSave;
            _distortionTexWrapper = new SingleRenderTextureWrapper(_distortionTex);
        }
        // For example, on a 1920x1080 screen Simplified gives cells of 480x270 and 240x135, while
        // other sets give 960x540 and 480x270.
        if (SylerenQualityRenderSettings.PostEffectsSet == SylerenQualityRenderSettings.EPostEffectsSet.Simplified)
        {
            _renderUberCells1 = RenderTextureManager.AllocateUberTexture(2, Screen.width / 4, Screen.height / 4);
            _renderUberCells2 = RenderTextureManager.AllocateUberTexture(2, Screen.width / 8, Screen.height / 8);
        }
        else
        {
            _renderUberCells1 = RenderTextureManager.AllocateUberTexture(2, Screen.width / 2, Screen.height / 2);
            _renderUberCells2 = RenderTextureManager.AllocateUberTexture(2, Screen.width / 4, Screen.height / 4);
        }
    }

    /// <summary>
    /// Bloom runs only when the color-correction component exists and its settings ask for bloom.
    /// Bloom's own visibility is checked inside its DoPass.
    /// </summary>
    private bool UseBloom()
    {
        return _bloom != null && _colorizeEffect != null && _colorizeEffect.UseBloom;
    }

    private bool UseHitBlur()
    {
        return _hitBlur != null && SylerenQualityRenderSettings.PostEffectsSet != SylerenQualityRenderSettings.EPostEffectsSet.Simplified && _playedComposeEffectType == PostEffectEnum.HitBlur;
    }

    private bool SunShaftsAllowed()
    {
        // Sun shafts need the color-correction flag, the component and the quality setting. The
        // shaft component also skips its passes while hidden.
        return _colorizeEffect != null && _colorizeEffect.UseSunShaft && (bool)_sunShaft && SylerenQualityRenderSettings.UseSunShafts;
    }

    /// <summary>
    /// Distortions need the quality setting and then at least one reason: a live distortion
    /// particle, the debug flag, active rain or an active hit effect.
    /// </summary>
    private bool UseDistortions()
    {
        return SylerenQualityRenderSettings.UseDistortions && (DistortionObject.DistortionParticleAlive || DebugDistortions || UseRain() || InUseHitEffect());
    }

    private bool InUseHitEffect()
    {
        return (bool)_freezeHitEffect && _freezeHitEffect.InFreeze() || (bool)_poisonHitEffect && _poisonHitEffect.InPoison() || ((bool)_flameHitEffect && _flameHitEffect.InFlame());
    }

    private bool UseRain()
    {
        return (bool)_rainEffect && SylerenQualityRenderSettings.UseRain && ColorCorrectionManager.UseRain;
    }

    /// <summary>
    /// Renders one frame of post-processing from sceneTexture. Each effect runs pass 0 from the
    /// scene into _renderUberCells1, pass 1 into _renderUberCells2 and pass 2 back into
    /// _renderUberCells1. All effects finish one pass before any starts the next, and bloom runs
    /// before sun shaft at every step because both write cell 0.
    /// </summary>
    public void Execute(RenderTexture sceneTexture)
    {
        // Does nothing until Init has created the compose material.
        if (!_composeMaterial)
        {
            return;
        }
        // Rain is shown only while both distortions and rain are in use, and is hidden otherwise.
        if (UseDistortions() && UseRain())
        {
            if ((bool)_rainEffect && !_rainEffect.IsVisible)
            {
                _rainEffect.Show();
            }
        }
        else if ((bool)_rainEffect && _rainEffect.IsVisible)
        {
            _rainEffect.Hide();
        }
        // Wraps the scene texture so the effects can read it through the same interface as the
        // render cells.
        SingleRenderTextureWrapper singleRenderTextureWrapper = new SingleRenderTextureWrapper(sceneTexture);
        if (UseBloom())
        {
            _bloom.DoPass(singleRenderTextureWrapper, _renderUberCells1[0], 0);
        }
        if (SunShaftsAllowed())
        {
            _sunShaft.DoPass(singleRenderTextureWrapper, _renderUberCells1[0], 0);
        }
        if (UseHitBlur())
        {
            _hitBlur.DoPass(singleRenderTextureWrapper, _renderUberCells1[1], 0);
        }
        if (UseDistortions())
        {
            SetupDistortionRenderTarget();
            if (UseRain())
            {
                if (_distortionEffect.IsVisible)
                {
                    _distortionEffect.Hide();
                }
                // Rain draws only into the lower-left quarter of the distortion texture. For
                // example, a 1920x1080 texture gives a viewport of 960x540.
                _rainEffect.OverrideViewport(new Rect(0f, 0f, _distortionTex.width / 2, (float)_distortionTex.height / 2f));
                _rainEffect.DoPass(singleRenderTextureWrapper, _distortionTexWrapper, 0);
            }
            else
            {
                // Without rain, the distortion effect is shown and fills the whole distortion
                // texture instead.
                if (!_distortionEffect.IsVisible)
                {
                    _distortionEffect.Show();
                }
                _distortionEffect.OverrideViewport(new Rect(0f, 0f, _distortionTex.width, _distortionTex.height));
                _distortionEffect.DoPass(singleRenderTextureWrapper, _distortionTexWrapper, 0);
            }
        }
        else if ((bool)_distortionEffect && _distortionEffect.IsVisible)
        {
            _distortionEffect.Hide();
        }
        // Pass 1 reads the pass-0 results and writes into the second, smaller set of cells.
        if (UseBloom())
        {
            _bloom.DoPass(_renderUberCells1[0], _renderUberCells2[0], 1);
        }
        if (SunShaftsAllowed())
        {
            _sunShaft.DoPass(_renderUberCells1[0], _renderUberCells2[0], 1);
        }
        if (UseHitBlur())
        {
            _hitBlur.DoPass(_renderUberCells1[1], _renderUberCells2[1], 1);
        }
        // Pass 2 writes back into _renderUberCells1, which is then bound for composing.
        if (UseBloom())
        {
            _bloom.DoPass(_renderUberCells2[0], _renderUberCells1[0], 2);
        }
        if (SunShaftsAllowed())
        {
            _sunShaft.DoPass(_renderUberCells2[0], _renderUberCells1[0], 2);
        }
        if (UseHitBlur())
        {
            _hitBlur.DoPass(_renderUberCells2[1], _renderUberCells1[1], 2);
        }
        // Cell 0 holds the combined bloom and sun shaft result, and cell 1 holds the hit blur.
        RenderTextureManager.BindSource("_CombineTexture", _renderUberCells1[0]);
        RenderTextureManager.BindSource("_BlurTex", _renderUberCells1[1]);
        if (UseDistortions())
        {
            // While a freeze, poison or flame hit is active, the distortion texture is not bound
            // to the compose material.
            if (!InUseHitEffect())
            {
                RenderTextureManager.BindSource(_composeMaterial, "_DistortionTexture", _distortionTexWrapper);
            }
            // The keyword pair is flipped only on the frame the state changes, using
            // _distortionsVisible as the last state.
            if (!_distortionsVisible)
            {
                Shader.EnableKeyword("DISTORTION_ENABLED");
                Shader.DisableKeyword("DISTORTION_DISABLED");
            }
            _distortionsVisible = true;
        }
        else
        {
            if (_distortionsVisible)
            {
                Shader.EnableKeyword("DISTORTION_DISABLED");
                Shader.DisableKeyword("DISTORTION_ENABLED");
            }
            _distortionsVisible = false;
        }
        // Each visible effect sets its own compose parameters before the final blit.
        PostEffect[] components = GetComponents<PostEffect>();
        foreach (PostEffect postEffect in components)
        {
            if (postEffect.IsVisible)
            {
                postEffect.PatchCompose(_composeMaterial);
            }
        }
        // Blitting to null writes the composed image to the screen. Clearing the active render
        // texture afterwards leaves no cell bound as the current target.
        Graphics.Blit(sceneTexture, null, _composeMaterial);
        RenderTexture.active = null;
    }

    /// <summary>
    /// Makes the distortion texture the current target and clears only its color, keeping depth, to
    /// (0.5, 0.5, 0, 0) before rain or distortion draws into it.
    /// </summary>
    private void SetupDistortionRenderTarget()
    {
        _distortionTexWrapper.SetAsDestination();
        GL.Clear(false, true, new Color(0.5f, 0.5f, 0f, 0f));
    }

    /// <summary>
    /// Called from OnDestroy. Destroys every PostEffect, returns all render cells to
    /// RenderTextureManager, and releases and destroys the distortion texture.
    /// </summary>
    private void DestroyResources()
    {
        _composeMaterial = null;
        PostEffect[] components = GetComponents<PostEffect>();
        foreach (PostEffect postEffect in components)
        {
            postEffect.Destroy();
        }
        if (_renderUberCells1 != null)
        {
            for (int i = 0; i < _renderUberCells1.Length; i++)
            {
                RenderTextureManager.ReleaseUberCell(_renderUberCells1[i]);
            }
        }
        if (_renderUberCells2 != null)
        {
            for (int j = 0; j < _renderUberCells2.Length; j++)
            {
                RenderTextureManager.ReleaseUberCell(_renderUberCells2[j]);
            }
        }
        // The distortion texture exists only if Init ran with distortions allowed.
        if ((bool)_distortionTex)
        {
            _distortionTexWrapper = null;
            _distortionTex.Release();
            UnityEngine.Object.DestroyImmediate(_distortionTex);
            _distortionTex = null;
        }
    }
}
