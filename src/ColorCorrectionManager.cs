/*
 * Keeps one scene-wide instance that owns the active post-process settings and a 256x32 ramp
 * texture, and exposes them through static accessors that mostly return false, 0 or null when no
 * instance exists. ApplyDefaultColorCorrection makes a working copy of a settings asset and passes
 * the ramp to its Invalidate. ApplyBlendColorCorrection also mixes the ramp with up to two extra
 * textures into a render texture. Enter/LeaveColorCorrectionTrigger start a timed blend between
 * the default and a trigger settings asset, which Update advances each frame into the working
 * copy. Awake must run first, since the texture setters, ClearBlendRenderTexture and
 * PostProcessSettings use the instance without checking it.
 */
using UnityEngine;

public class ColorCorrectionManager : MonoBehaviour
{
    /// <summary>
    /// When set, Update reapplies the default each frame, copying the asset afresh every time.
    /// </summary>
    public bool ReInvalidateDefaultEachFrame = false;

    /// <summary>
    /// Ramp handed to the working settings' Invalidate; point filtered, clamped, no mipmaps, linear
    /// colour space.
    /// </summary>
    private Texture2D _rampColorTexture;
    /// <summary>
    /// Created only by the blend path, and only when at least one extra texture has a positive
    /// weight.
    /// </summary>
    private RenderTexture _rampRenderColorTexture;
    private Texture2D _secondColorCorrectionTexture;
    private Texture2D _effectColorCorrectionTexture;
    /// <summary>
    /// Weights for the second and effect textures, set by SetMainBlendTime and SetEffectBlendTime
    /// and reset to 0 by the default path.
    /// </summary>
    private float _blendMain;
    private float _blendEffect;

    private Material _rainMaterial;
    private Material _blMat;

    /// <summary>
    /// Working copy, never the asset; trigger blends write into it.
    /// </summary>
    private PostProcessSettings _postProcessSettings;
    private bool _useAdditionalColorCorrection;
    /// <summary>
    /// Asset most recently applied; it is the weight-0 end of every trigger blend.
    /// </summary>
    private PostProcessSettings _defaultCorrection;
    private PostProcessSettings _triggerCorrection;
    /// <summary>
    /// Seconds elapsed in the current trigger blend, and its total length.
    /// </summary>
    private float _colorCorrectionBlendTime;
    private float _colorCorrectionMaxBlendTime;
    private ColorCorrectionBlendDirection _colorBlendDirection;

    private static ColorCorrectionManager _instance = null;
    public static bool Exists
    {
        // Uses Unity's object-to-bool conversion, so a destroyed instance counts as absent too.
        get { return _instance;}
    }

    void Awake()
    {
        _instance = this;
        // Used only by the blend path; its pass index depends on how many extra textures
        // contribute.
        _blMat = new Material(Shader.Find("Syleren/blend_texture"));
        _rampColorTexture = new Texture2D(256, 32, TextureFormat.ARGB32, false, true);
        _rampColorTexture.anisoLevel = 0;
        _rampColorTexture.filterMode = FilterMode.Point;
        _rampColorTexture.wrapMode = TextureWrapMode.Clamp;
    }

    void OnDestroy()
    {
        ClearBlendRenderTexture();
        _rampColorTexture = null;
        _blMat = null;
        _instance = null;
    }

    public static Vector3 SunShaftVector
    {
        get
        {
            Vector3 sunShaftVector = new Vector3(0.5f, 0.5f, 0);
            {
                // Viewport coordinates of the sun-shaft source: (0,0) is bottom-left, (1,1) is
                // top-right, and z is the distance from the camera.
                sunShaftVector = CameraRoot.UnityCamera.WorldToViewportPoint(PostProcessSettings.SunShaftSorcePosition);
            }
            return sunShaftVector;
        }
    }

    public static Material RainMaterial
    {
        get
        { 
            if (!Exists)
                return null;
            return _instance._rainMaterial;
        }
    }

    public static bool UseColorizing
    {
        get
        {
            if (!Exists)
                return false;
            // True when settings exist and either they opt out of the default curve or the
            // additional correction flag is on.
            return _instance._postProcessSettings != null
                && (!_instance._postProcessSettings.UseDefaultCurve ||
                    _instance._useAdditionalColorCorrection);
        }
    }

    public static bool UseAdditionalColorCorrection
    {
        get
        {
            if (!Exists)
                return false;
            return _instance._postProcessSettings != null && _instance._useAdditionalColorCorrection;
        }
        set
        {
            // Ignores the value while no settings are applied, so setting it before
            // ApplyDefaultColorCorrection has no lasting effect.
            if (Exists && _instance._postProcessSettings != null)
                _instance._useAdditionalColorCorrection = value;
        }
    }

    public static bool UseRain
    {
        get
        {
            if (!Exists)
                return false;
            // Rain needs a positive amount and a material supplied through ApplyRainMaterial.
            return _instance._postProcessSettings != null &&
                _instance._postProcessSettings.RainAmount > 0.0f &&
                _instance._rainMaterial != null;
        }
    }

    public static float RainAmount
    {
        get
        {
            if (!Exists)
                return 0.0f;
            return _instance._postProcessSettings != null ? _instance._postProcessSettings.RainAmount : 0.0f;
        }
    }

    public static Texture2D RampTexture
    {
        get
        {
            if (!Exists)
                return null;
            return _instance._rampColorTexture;
        }
    }

    public static RenderTexture RampRenderTexture
    {
        get
        {
            if (!Exists)
                return null;
            return _instance._rampRenderColorTexture;
        }
    }

    public static bool UseBloom
    {
        get
        {
            if (!Exists)
                return false;
            return _instance._postProcessSettings != null && _instance._postProcessSettings.UseBloom;
        }
    }

    public static bool UseSunShaft
    {
        get
        {
            if (!Exists)
                return false;
            return _instance._postProcessSettings != null && _instance._postProcessSettings.UseSunShafts;
        }
    }

    public static PostProcessSettings PostProcessSettings
    {
        // Needs an instance, since _instance is read directly; returns null until settings are
        // applied.
        get { return _instance._postProcessSettings; }
    }

    private void EnterColorCorrectionTriggerInternal(PostProcessSettings colorCorrection, float fadeinTime)
    {
        // Resetting the elapsed time makes a new enter restart its blend from weight 0, even if an
        // earlier blend was still running.
        _colorCorrectionBlendTime = 0.0f;
        _triggerCorrection = colorCorrection;
        _colorBlendDirection = ColorCorrectionBlendDirection.Forward;
        _colorCorrectionMaxBlendTime = fadeinTime;
    }

    public static void EnterColorCorrectionTrigger(PostProcessSettings colorCorrection, float fadeinTime)
    {
        if (Exists)
            _instance.EnterColorCorrectionTriggerInternal(colorCorrection, fadeinTime);
    }

    private void LeaveColorCorrectionTriggerInternal(PostProcessSettings colorCorrection, float fadeoutTime)
    {
        _colorCorrectionBlendTime = 0.0f;
        _triggerCorrection = colorCorrection;
        // Uses the same counter as the enter path, but Update turns it into 1 - t/duration, so the
        // weight falls from 1 to 0.
        _colorBlendDirection = ColorCorrectionBlendDirection.Backward;
        _colorCorrectionMaxBlendTime = fadeoutTime;
    }

    public static void LeaveColorCorrectionTrigger(PostProcessSettings colorCorrection, float fadeoutTime)
    {
        if (Exists)
            _instance.LeaveColorCorrectionTriggerInternal(colorCorrection, fadeoutTime);
    }

    public void Update()
    {
        // After a blend finishes, the direction becomes Nothing and the last blended settings stay
        // in place.
        if (_triggerCorrection != null && _colorBlendDirection != ColorCorrectionBlendDirection.Nothing)
        {
            if (_colorCorrectionMaxBlendTime > 0.0f)
            {
                if (_colorBlendDirection == ColorCorrectionBlendDirection.Backward)
                {
                    _colorCorrectionBlendTime += Time.deltaTime;
                    // For example, a 2 s fade-out after 0.5 s gives weight 1 - 0.5/2 = 0.75 toward
                    // the trigger settings.
                    PostProcessSettings.Blend2ColorCorrections(_defaultCorrection, _triggerCorrection, 1.0f - _colorCorrectionBlendTime / _colorCorrectionMaxBlendTime, ref _postProcessSettings);
                }
                else if (_colorBlendDirection == ColorCorrectionBlendDirection.Forward)
                {
                    _colorCorrectionBlendTime += Time.deltaTime;
                    PostProcessSettings.Blend2ColorCorrections(_defaultCorrection, _triggerCorrection, _colorCorrectionBlendTime / _colorCorrectionMaxBlendTime, ref _postProcessSettings);
                }
            }
            else
            {
                // A zero or negative duration jumps straight to the end weight, and setting the
                // time to 1 lets the check below end the blend in the same frame.
                PostProcessSettings.Blend2ColorCorrections(_defaultCorrection, _triggerCorrection, _colorBlendDirection == ColorCorrectionBlendDirection.Backward ? 0.0f : 1.0f, ref _postProcessSettings);
                _colorCorrectionBlendTime = 1.0f;
            }
            if (_colorCorrectionBlendTime >= _colorCorrectionMaxBlendTime)
                _colorBlendDirection = ColorCorrectionBlendDirection.Nothing;
            // The ramp is handed to Invalidate on every frame of a blend, so it follows the
            // blended settings.
            _postProcessSettings.Invalidate(_rampColorTexture);
        }

        // Runs after the blend step, so when both happen in one frame the frame ends with a fresh
        // copy of the plain default.
        if (ReInvalidateDefaultEachFrame && _defaultCorrection)
            ApplyDefaultColorCorrection(_defaultCorrection);
    }

    public static void ApplyDefaultColorCorrection(PostProcessSettings colorCorrection)
    {
        if (Exists)
            _instance.ApplyDefaultColorCorrectionInternal(colorCorrection);
    }

    public static void ApplyRainMaterial(Material rainMaterial)
    {
        if (Exists)
            _instance.ApplyRainMaterialInternal(rainMaterial);
    }

    void ApplyRainMaterialInternal(Material rainMaterial)
    {
        _rainMaterial = rainMaterial;
    }

    void ApplyDefaultColorCorrectionInternal(PostProcessSettings colorCorrection)
    {
        if (Exists)
        {
            _defaultCorrection = colorCorrection;
            // Also zeroes both weights, so a later blend apply ignores the extra textures until
            // SetMainBlendTime or SetEffectBlendTime is called again.
            _postProcessSettings = Instantiate(_defaultCorrection) as PostProcessSettings;
            _blendMain = 0.0f;
            _blendEffect = 0.0f;
            _postProcessSettings.Invalidate(_rampColorTexture);
        }
    }

    public static void ApplyBlendColorCorrection(PostProcessSettings colorCorrection)
    {
        if (Exists)
            _instance.ApplyBlendColorCorrectionInternal(colorCorrection);
    }

    void ApplyBlendColorCorrectionInternal(PostProcessSettings colorCorrection)
    {
        if (Exists)
        {
            _defaultCorrection = colorCorrection;
            // Like the default path, this works on a copy, so the Update blends never write into
            // the asset itself.
            _postProcessSettings = Instantiate(_defaultCorrection) as PostProcessSettings;
            // T1 is always the base ramp.
            _blMat.SetTexture("T1", _rampColorTexture);
            // Ends as the number of contributing extra textures minus one (-1 for none, 0 for one,
            // 1 for two), and is used as the blend pass. The first contributor always fills
            // T2/blt1, so with main weight 0 and effect weight 0.4 the effect texture goes into T2
            // with blt1 = 0.4, and pass 0 runs.
            int passCount = -1;
            if (_secondColorCorrectionTexture != null && _blendMain > 0.0f)
            {
                _blMat.SetTexture("T2", _secondColorCorrectionTexture);
                _blMat.SetFloat("blt1", _blendMain);
                passCount++;
            }
            if (_effectColorCorrectionTexture != null && _blendEffect > 0.0f)
            {
                _blMat.SetTexture(passCount < 0 ? "T2" : "T3", _effectColorCorrectionTexture);
                _blMat.SetFloat(passCount < 0 ? "blt1" : "blt2", _blendEffect);
                passCount++;
            }
            if (passCount >= 0)
            {
                if (_rampRenderColorTexture == null)
                {
                    _rampRenderColorTexture = new RenderTexture(256, 32, 0, RenderTextureFormat.ARGB32);
                    _rampRenderColorTexture.anisoLevel = 0;
                    _rampRenderColorTexture.filterMode = FilterMode.Point;
                    _rampRenderColorTexture.wrapMode = TextureWrapMode.Clamp;
                    _rampRenderColorTexture.hideFlags = HideFlags.HideAndDontSave;
                    _rampRenderColorTexture.name = "RampRenderTexture";
                }
                // The blit below overwrites the whole target, so its old contents need not be
                // kept.
                _rampRenderColorTexture.DiscardContents();
                // A null source makes the blend material draw over the whole target, reading the
                // textures set above.
                Graphics.Blit(null, _rampRenderColorTexture, _blMat, passCount);
            }
            else
            {
                // With no contributors, the render texture is removed, so RampRenderTexture
                // becomes null and ColorCorrectionPostEffect falls back to the plain ramp.
                ClearBlendRenderTexture();
            }
        }
    }

    public static void ClearBlendRenderTexture()
    {
        // Unbinds the texture first if it is the active render target, then releases and destroys
        // it.
        if (_instance._rampRenderColorTexture != null && _instance._rampRenderColorTexture.IsCreated())
        {
            if (RenderTexture.active == _instance._rampRenderColorTexture)
                RenderTexture.active = null;
            _instance._rampRenderColorTexture.Release();
            DestroyImmediate(_instance._rampRenderColorTexture);
        }
        _instance._rampRenderColorTexture = null;
    }

    public static void SetDefaultColorCorrectionTexture(Texture2D texture)
    {
        // A null texture keeps the current ramp.
        if (texture != null)
            _instance._rampColorTexture = texture;
    }

    public static void SetSecondColorCorrectionTexture(Texture2D texture)
    {
        _instance._secondColorCorrectionTexture = texture;
    }

    public static void SetEffectColorCorrectionTexture(Texture2D texture)
    {
        _instance._effectColorCorrectionTexture = texture;
    }

    public static void SetMainBlendTime(float blendTime)
    {
        _instance._blendMain = blendTime;
    }

    public static void SetEffectBlendTime(float blendTime)
    {
        _instance._blendEffect = blendTime;
    }

    /// <summary>
    /// Nothing means no trigger blend is running.
    /// </summary>
    public enum ColorCorrectionBlendDirection
    {
        Forward,
        Backward,
        Nothing,
    }
}
