/*
 * Redirects a camera to render into an off-screen texture and, after each render, passes that
 * texture to a post-process component on the same object. When post effects are off in the quality
 * settings, it removes itself and the post-process components instead. The texture is created on
 * Start or on re-enable and freed on disable, and the _started flag keeps OnEnable from creating
 * it before Start has run.
 */
using UnityEngine;

[AddComponentMenu("PostProcess/RenderHook")]
[RequireComponent(typeof(Camera))]
public class RenderHook : MonoBehaviour
{
    RenderTexture _screenTexture = null;
    bool _started = false;
    private static readonly string TEXTURE_NAME = "_SceneTexture";
    
    private void Terminate()
    {
        // Destroy postprocess script
        PostEffect[] effects = gameObject.GetComponents<PostEffect>();
        foreach(PostEffect effect in effects)
            Destroy(effect);

        PostProcessProgram postEffect = gameObject.GetComponent<PostProcessProgram>();
        if(postEffect)
            Destroy(postEffect);

        // Destroy self
        Destroy(this);
    }
	
    void Awake()
    {
        // Removes the hook and its effects at once when the component starts disabled or post
        // effects are switched off.
        if (enabled == false || SylerenQualityRenderSettings.PostEffectsSet == SylerenQualityRenderSettings.EPostEffectsSet.Off)
            Terminate();
    }

	// Use this for initialization
	void Start () 
    {
        _started = true;
        if(enabled)
		    Init();
	}

    void OnEnable()
    {
        if (_started && _screenTexture == null)
            Init();
    }

    void Init()
    {
        if (SylerenQualityRenderSettings.PostEffectsSet == SylerenQualityRenderSettings.EPostEffectsSet.Off)
        {
            Terminate();
            return;
        }

        // 16-bit colour is the default, and the 32-bit setting switches to ARGB32. The texture
        // matches the current screen size, with a 16-bit depth buffer and point filtering.
        RenderTextureFormat rtFormat = RenderTextureFormat.RGB565;
        if (SylerenQualityRenderSettings.Use32BitBuffer)
            rtFormat = RenderTextureFormat.ARGB32;

        CreateRenderTexture(out _screenTexture, Screen.width, Screen.height, rtFormat, 16, FilterMode.Point);
        // From here the camera draws into this texture's colour and depth buffers instead of its
        // default target.
        camera.SetTargetBuffers(_screenTexture.colorBuffer, _screenTexture.depthBuffer);
        
    }

    void CreateRenderTexture(out RenderTexture renderTexture, int Width, int Height, RenderTextureFormat format, int DepthBits, FilterMode filterMode)
    {
        renderTexture = new RenderTexture(Width, Height, DepthBits, format);
        renderTexture.Create();
        renderTexture.name = TEXTURE_NAME;
        renderTexture.hideFlags = HideFlags.HideAndDontSave;
        renderTexture.filterMode = filterMode;
    }

    void OnPostRender()
    {
        if (_screenTexture)
        {
            // Needs a PostProcessProgram on the same object whenever the texture exists.
            PostProcessProgram postProcessProgram = gameObject.GetComponent<PostProcessProgram>();
            postProcessProgram.Execute(_screenTexture);
        }
    }

    void OnDisable()
    {
        DestroyResources();
    }

    void DestroyResources()
    {
        // The camera's target is cleared before the texture is freed, so the camera is not left
        // pointing at a destroyed texture.
        camera.targetTexture = null;
        if (_screenTexture != null)
        {
            if (_screenTexture.IsCreated())
                _screenTexture.Release();
            DestroyImmediate(_screenTexture);
            _screenTexture = null;
        }
    }
}
