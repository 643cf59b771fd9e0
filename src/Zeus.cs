/*
 * Blends the scene between a main and a second weather look using the blend value from
 * WeatherSettings, clamped to 0..1. Awake removes the object when rain is off, creates two ramp
 * textures and hands each to Invalidate on a copy of one colour correction. Start builds a result
 * sky material and finds the skybox and lightmap preset. It allocates render textures only for
 * cloud textures that differ between the two sky materials. Each unpaused frame, Update ticks the
 * weather. When the blend has changed, it re-blends colour correction, sky textures and
 * properties, wetness and shadow colour. Static getters read the single instance and return
 * defaults when there is none.
 */
using UnityEngine;

public class Zeus : MonoBehaviour
{
	public PostProcessSettings MainColorCorrection;
	public Material           MainSkyCloudMaterial;
	public PostProcessSettings SecondColorCorrection;
	public Material SecondSkyCloudMaterial;
	public float MainShadow   = 1.0f;
	public float SecondShadow = 2.0f;

	public float Wet1Coef = 0.0f;
	public float Wet2Coef = 0.5f;
	public Color PuddleColor = Color.white;
	
	/// <summary>
	/// Lerp of Wet1Coef to Wet2Coef by _wetBlendTime, written only in Update after a sky blend, so
	/// it stays 0 until then.
	/// </summary>
	private float _wetAmount;
	public static float StaticWetAmount
	{
		get
		{
			return (_instance == null) ? 0.0f : _instance._wetAmount;
		}
	}
	
	
	public WeatherSystem WeatherSettings;
	
	public bool DebugAlwaysMainSettings;
	public bool DebugAlwaysSecondSettings;
	public bool DebugAlwaysMaxThunder;
	
	
	public static bool StaticDebugAlwaysMainSettings 
	{
		get
		{
			return (_instance == null) ? false : _instance.DebugAlwaysMainSettings;
		}
	}
	
	public static bool StaticDebugAlwaysSecondSettings
	{
		get
		{
			return (_instance == null) ? false : _instance.DebugAlwaysSecondSettings;
		}
	}
	
	public static bool StaticDebugAlwaysMaxThunder
	{
		get
		{
			return (_instance == null) ? false : _instance.DebugAlwaysMaxThunder;
		}
	}
	
	/// <summary>
	/// _text1 to _text5 hold the blended _BumpMap, _MainTex, _SecondTex, _CloudDistortion and
	/// _Mask. Each stays null when both sky materials share that texture.
	/// </summary>
	private ProceduralSkybox _skybox = null;
	private LightmapPreset   _lightmapPreset = null;
	private Material         _blMat = null;
	private RenderTexture    _text1 = null;
	private RenderTexture    _text2 = null;
	private RenderTexture    _text3 = null;
	private RenderTexture    _text4 = null;
	private RenderTexture    _text5 = null;
	private Material  _resultSky = null;
	
	private PostProcessSettings _levelColor;
	
	private Texture2D           _rampColorTexture1 = null;
	private Texture2D           _rampColorTexture2 = null;
	/// <summary>
	/// Set once the ramp textures have been handed to ColorCorrectionManager, which Update only
	/// does after the manager exists.
	/// </summary>
	private bool				_colorCorrectionTexturesSend = false;
	
	private void Awake()
	{
		// On quality settings without rain the object removes itself before _instance is set, so
		// the static debug getters return false when it is null.
		if( !SylerenQualityRenderSettings.UseRain )
		{
			Destroy( gameObject );
			return;
		}

		_instance = this;
		_colorCorrectionTexturesSend = false;
		// 256x32 with no mipmaps, linear colour space, point filtering and clamping, so each ramp
		// texel is read without being mixed with its neighbours.
		_rampColorTexture1 = new Texture2D(256,32, TextureFormat.ARGB32, false, true);
		_rampColorTexture1.anisoLevel = 0;
		_rampColorTexture1.filterMode = FilterMode.Point;
		_rampColorTexture1.wrapMode = TextureWrapMode.Clamp;
		_rampColorTexture2 = new Texture2D(256,32, TextureFormat.ARGB32, false, true);
		_rampColorTexture2.anisoLevel = 0;
		_rampColorTexture2.filterMode = FilterMode.Point;
		_rampColorTexture2.wrapMode = TextureWrapMode.Clamp;
		
		// Copies are instantiated so the assigned colour correction assets are not the objects
		// given the ramp textures.
		PostProcessSettings levelColor = (PostProcessSettings)Object.Instantiate(MainColorCorrection);
		levelColor.Invalidate(_rampColorTexture1);
		
		levelColor = (PostProcessSettings)Object.Instantiate(SecondColorCorrection);
		levelColor.Invalidate(_rampColorTexture2);
		
		
		_wetBlendTime = 0.0f;
		// With _wetBlendTime at 0, the reflection amount starts at exactly Wet1Coef.
		Shader.SetGlobalFloat("_ReflectionAmount", Mathf.Lerp(Wet1Coef, Wet2Coef, _wetBlendTime));
	}
	
	private void Start()
	{
		// Uses the main material's shader. Its property values come later from Material.Lerp in
		// Update.
		_resultSky = new Material(MainSkyCloudMaterial.shader);
		_levelColor = new PostProcessSettings();
		_skybox = FindObjectOfType(typeof(ProceduralSkybox)) as ProceduralSkybox;
		
		// The skybox shows a copy of the main material until the first changed blend swaps in
		// _resultSky.
		_skybox.SetSkyBoxMaterial(Object.Instantiate(MainSkyCloudMaterial) as Material);
		
		_lightmapPreset = FindObjectOfType(typeof(LightmapPreset)) as LightmapPreset;
		
		if( WeatherSettings != null )
		{
			WeatherSettings.Init();
		}
		
		if (WeatherSettings != null && WeatherSettings.UseDynamicWeather)
		{
			_blMat = new Material(Shader.Find("Syleren/blend_texture"));
			
			// Update repeats the same texture comparison before blitting. The matching render
			// texture therefore exists whenever it is used, as long as the materials' textures are
			// not swapped after Start.
			if (MainSkyCloudMaterial.GetTexture("_BumpMap") != SecondSkyCloudMaterial.GetTexture("_BumpMap"))
			{
				_text1 = CreateRenderTexture(MainSkyCloudMaterial, "_BumpMap");
				_text1.wrapMode = TextureWrapMode.Repeat;
			}
			if (MainSkyCloudMaterial.GetTexture("_MainTex") != SecondSkyCloudMaterial.GetTexture("_MainTex"))
			{
				_text2 = CreateRenderTexture(MainSkyCloudMaterial, "_MainTex");
				_text2.wrapMode = TextureWrapMode.Repeat;
			}
			if (MainSkyCloudMaterial.GetTexture("_SecondTex") != SecondSkyCloudMaterial.GetTexture("_SecondTex"))
			{
				_text3 = CreateRenderTexture(MainSkyCloudMaterial, "_SecondTex");
				_text3.wrapMode = TextureWrapMode.Repeat;
			}
			if (MainSkyCloudMaterial.GetTexture("_CloudDistortion") != SecondSkyCloudMaterial.GetTexture("_CloudDistortion"))
			{
				_text4 = CreateRenderTexture(MainSkyCloudMaterial, "_CloudDistortion");
				_text4.wrapMode = TextureWrapMode.Repeat;
			}
			if (MainSkyCloudMaterial.GetTexture("_Mask") != SecondSkyCloudMaterial.GetTexture("_Mask"))
			{
				_text5 = CreateRenderTexture(MainSkyCloudMaterial, "_Mask");
				_text5.wrapMode = TextureWrapMode.Repeat;
			}
			
			// The result starts with the main material's textures. Update replaces only the slots
			// whose textures differ.
			_resultSky.SetTexture("_MainTex", MainSkyCloudMaterial.GetTexture("_MainTex"));
			_resultSky.SetTexture("_BumpMap", MainSkyCloudMaterial.GetTexture("_BumpMap"));
			_resultSky.SetTexture("_SecondTex", MainSkyCloudMaterial.GetTexture("_SecondTex"));
			_resultSky.SetTexture("_CloudDistortion", MainSkyCloudMaterial.GetTexture("_CloudDistortion"));
			_resultSky.SetTexture("_Mask", MainSkyCloudMaterial.GetTexture("_Mask"));
		}
		
		// -1 can never match a blend clamped to 0..1, so the first active Update always applies
		// the settings.
		_prevBlendTime = -1;
	}
	
	private void OnDestroy()
	{
		// Each render texture's GPU memory is released before the object is destroyed. Nulling the
		// field keeps it from being reused.
		if (_text1)
		{
			_text1.Release();
			DestroyImmediate(_text1);
			_text1 = null;
		}
		if (_text2)
		{
			_text2.Release();
			DestroyImmediate(_text2);
			_text2 = null;
		}
		if (_text3)
		{
			_text3.Release();
			DestroyImmediate(_text3);
			_text3 = null;
		}
		if (_text4)
		{
			_text4.Release();
			DestroyImmediate(_text4);
			_text4 = null;
		}
		if (_text5)
		{
			_text5.Release();
			DestroyImmediate(_text5);
			_text5 = null;
		}
		
		if (_rampColorTexture1)
		{
			_rampColorTexture1 = null;
		}
		
		if (_rampColorTexture2)
		{
			_rampColorTexture2 = null;
		}
	}
	
	/// <summary>
	/// Highest blend reached so far. It only grows, so if the blend rises to 0.8 and falls to 0.3,
	/// wetness stays at 0.8.
	/// </summary>
	private float _wetBlendTime;
	private float _prevBlendTime;
	
	private static Zeus _instance = null;
	
	private void Update()
	{
		if (WeatherSettings != null && WeatherSettings.UseDynamicWeather && !TimeManager.IsPaused())
		{
			// Returning here skips the weather tick and leaves _prevBlendTime as it was, so the
			// settings are applied once the manager and both corrections are present.
			if( !ColorCorrectionManager.Exists || MainColorCorrection == null || 
			    SecondColorCorrection == null )
			{
				return;
			}
            
			if(!_colorCorrectionTexturesSend)
			{
				ColorCorrectionManager.SetDefaultColorCorrectionTexture(_rampColorTexture1);
				ColorCorrectionManager.SetSecondColorCorrectionTexture(_rampColorTexture2);
				_colorCorrectionTexturesSend = true;
			}
			
			WeatherSettings.Tick();
			float blt = WeatherSettings.Blend;
			
			// Debug overrides replace the weather blend, and the main flag wins when both are set.
			if (DebugAlwaysMainSettings)
			{
				blt = 0;
			}
			else if (DebugAlwaysSecondSettings)
			{
				blt = 1;
			}
			
			// For example, a weather blend of 1.3 becomes 1 and -0.2 becomes 0.
			float bt1 = Mathf.Clamp01(blt);
			
			// The heavy blending is skipped when the blend has not changed within float tolerance.
			if (!Mathf.Approximately(bt1, _prevBlendTime))
			{
				PostProcessSettings.Blend2ColorCorrections(
					MainColorCorrection	, SecondColorCorrection, bt1, ref _levelColor);
				
				// RainAmount is interpolated on its own. With main 0, second 1 and bt1 0.25, it
				// becomes 0.25.
				_levelColor.RainAmount = Mathf.Lerp(
										MainColorCorrection.RainAmount,
										SecondColorCorrection.RainAmount,
										bt1);
				
				
				ColorCorrectionManager.ApplyBlendColorCorrection(_levelColor);
				
				if (MainSkyCloudMaterial != null && SecondSkyCloudMaterial != null)
				{
					if (MainSkyCloudMaterial.GetTexture("_BumpMap") != SecondSkyCloudMaterial.GetTexture("_BumpMap"))
					{
						_blMat.SetTexture("T1", MainSkyCloudMaterial.GetTexture("_BumpMap"));
						_blMat.SetTexture("T2", SecondSkyCloudMaterial.GetTexture("_BumpMap"));
						_blMat.SetFloat("blt1", bt1);
						
						// The old contents are discarded before the full overwrite. The blit with
						// no source draws pass 0 of _blMat, mixing T1 and T2 by blt1 into the
						// smaller render texture.
						_text1.DiscardContents();
						
						Graphics.Blit(null, _text1, _blMat, 0);
						_resultSky.SetTexture("_BumpMap", _text1);
					}
					
					if (MainSkyCloudMaterial.GetTexture("_MainTex") != SecondSkyCloudMaterial.GetTexture("_MainTex"))
					{
						_blMat.SetTexture("T1", MainSkyCloudMaterial.GetTexture("_MainTex"));
						_blMat.SetTexture("T2", SecondSkyCloudMaterial.GetTexture("_MainTex"));
						_blMat.SetFloat("blt1", bt1);
						_text2.DiscardContents();
						
						Graphics.Blit(null, _text2, _blMat, 0);
						_resultSky.SetTexture("_MainTex", _text2);
					}
					
					if (MainSkyCloudMaterial.GetTexture("_SecondTex") != SecondSkyCloudMaterial.GetTexture("_SecondTex"))
					{
						_blMat.SetTexture("T1", MainSkyCloudMaterial.GetTexture("_SecondTex"));
						_blMat.SetTexture("T2", SecondSkyCloudMaterial.GetTexture("_SecondTex"));
						_blMat.SetFloat("blt1", bt1);
						_text3.DiscardContents();
						
						Graphics.Blit(null, _text3, _blMat, 0);
						_resultSky.SetTexture("_SecondTex", _text3);
					}
					
					if (MainSkyCloudMaterial.GetTexture("_CloudDistortion") != SecondSkyCloudMaterial.GetTexture("_CloudDistortion"))
					{
						_blMat.SetTexture("T1", MainSkyCloudMaterial.GetTexture("_CloudDistortion"));
						_blMat.SetTexture("T2", SecondSkyCloudMaterial.GetTexture("_CloudDistortion"));
						_blMat.SetFloat("blt1", bt1);
						_text4.DiscardContents();
						
						Graphics.Blit(null, _text4, _blMat, 0);
						_resultSky.SetTexture("_CloudDistortion", _text4);
					}
					
					if (MainSkyCloudMaterial.GetTexture("_Mask") != SecondSkyCloudMaterial.GetTexture("_Mask"))
					{
						_blMat.SetTexture("T1", MainSkyCloudMaterial.GetTexture("_Mask"));
						_blMat.SetTexture("T2", SecondSkyCloudMaterial.GetTexture("_Mask"));
						_blMat.SetFloat("blt1", bt1);
						_text5.DiscardContents();
						
						Graphics.Blit(null, _text5, _blMat, 0);
						_resultSky.SetTexture("_Mask", _text5);
					}
					
					// Interpolates the two materials' properties by bt1. The scale and offset of
					// each texture slot are blended just below.
					_resultSky.Lerp(MainSkyCloudMaterial, SecondSkyCloudMaterial, bt1);
					
					BlendTextureScaleOffset(_resultSky, MainSkyCloudMaterial, SecondSkyCloudMaterial, "_BumpMap", bt1);
					BlendTextureScaleOffset(_resultSky, MainSkyCloudMaterial, SecondSkyCloudMaterial, "_MainTex", bt1);
					BlendTextureScaleOffset(_resultSky, MainSkyCloudMaterial, SecondSkyCloudMaterial, "_SecondTex", bt1);
					BlendTextureScaleOffset(_resultSky, MainSkyCloudMaterial, SecondSkyCloudMaterial, "_CloudDistortion", bt1);
					BlendTextureScaleOffset(_resultSky, MainSkyCloudMaterial, SecondSkyCloudMaterial, "_Mask", bt1);
					
					// The speeds are then set from the main material alone, so they do not change
					// with the blend.
					_resultSky.SetFloat("_DistortionSpeed", MainSkyCloudMaterial.GetFloat("_DistortionSpeed"));
					_resultSky.SetFloat("_MaskSpeed", MainSkyCloudMaterial.GetFloat("_MaskSpeed"));
					
					_resultSky.SetFloat("_CloudsSpeed", MainSkyCloudMaterial.GetFloat("_CloudsSpeed"));
					
					_skybox.SetSkyBoxMaterial(_resultSky);
					
					
					// This ratchet is what keeps _wetBlendTime from ever decreasing.
					if (bt1 > _wetBlendTime)
					{
						_wetBlendTime = bt1;
					}
					
					_wetAmount = Mathf.Lerp(Wet1Coef, Wet2Coef, _wetBlendTime);
					
					// Each channel, alpha included, is white minus PuddleColor, scaled by wetness.
					// A PuddleColor of 0.5 grey at wetness 0.5 gives 0.25 in RGB and 0 in alpha,
					// and the default white gives all zeros.
					Shader.SetGlobalColor("_PuddleColor", (Color.white - PuddleColor) * _wetBlendTime);
				}
				
				if (_lightmapPreset != null)
				{
					// With the defaults MainShadow 1 and SecondShadow 2, the ambient colour is
					// scaled by 0.5 at bt1 0, 0.75 at 0.5 and 1 at 1.
					Shader.SetGlobalColor("_ShadowmapColors", _lightmapPreset.ambientColor * Mathf.Lerp(MainShadow, SecondShadow, bt1) / 2f);
				}
			}
			
			// Stored every active frame, so the next frame compares against this one.
			_prevBlendTime = bt1;
		}
	}
	
	private RenderTexture CreateRenderTexture(Material src, string texName)
	{
		// Each axis is capped at 256 with no depth buffer. A 1024x512 source gets a 256x256
		// target, while 128x64 keeps its size.
		uint width = (uint)src.GetTexture(texName).width;
		uint height = (uint)src.GetTexture(texName).height;
		return new RenderTexture((int)Mathf.Min(width, 256), (int)Mathf.Min(height, 256), 0, RenderTextureFormat.ARGB32);
	}
	
	private void BlendTextureScaleOffset(Material dst, Material src1, Material src2, string texName, float blt)
	{
		// Tiling and offset of the named slot move linearly. At blt 0.5, a scale of (1,1) blending
		// to (3,1) gives (2,1).
		dst.SetTextureScale(texName, Vector2.Lerp(src1.GetTextureScale(texName), src2.GetTextureScale(texName), blt));
		dst.SetTextureOffset(texName, Vector2.Lerp(src1.GetTextureOffset(texName), src2.GetTextureOffset(texName), blt));
	}
	
	void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			// On resume, the reset forces the next Update to apply the settings again even if the
			// blend is unchanged.
			_prevBlendTime = -1;
		}
	}
}
