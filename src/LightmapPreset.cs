/*
 * Drives scene lighting from a directional Light by pushing fog, light direction and colour,
 * counter-light, ambient and particle-lighting values into global shader properties. Start turns
 * off built-in fog and pushes these values once, and Update pushes them again whenever the fog
 * colour, fog end distance or particle multiplier changes. In play mode, Awake spawns the skybox.
 * Update also sends the level colour correction and a rain or snow material, once, on the first
 * frame a colour correction manager exists. A separate path finds materials on two specific
 * shaders and bakes a normal map for each into a RenderTexture, switching their keywords to use
 * it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode, RequireComponent(typeof(Light))]
[System.Serializable]
public class LightmapPreset : MonoBehaviour {
	
	public enum Quality { Low, High }
	
	//Light values
	public Color ambientColor;
	public float resolution;
	public int bounces;
	public bool textureCompression;
	public Quality quality;
	public float aoAmount;
	public float aoMaxDistance;
	public float aoContrast;
	public Color skyLightColor;
	public float skyLightIntensity;
	public float bounceBoost;
	public float bounceIntensity;
	
	//Lightmapping settings values
	public int finalGatherRays;
	public float contrastThreshold;
	public float interpolation;
	public int interpolationPoints;
	public float lodSurfaceDistance;

    //Lens Flare values
    public float flareStrength;
	public float decorationGroundMaskSize = 0.3f;
	
	//Fog
	public bool fog;
	public Color fogColor;
	public float fogEndDistance;
	public FogMode fogMode;
	public float fogStartDistance;

    //HaloStrength
    public float haloStrength;	

	public Color particlesLightingMultiplicator = Color.white;
	
	public int maskBlur = 2;
	
	//Lists
	private List<Material>   normalMapedMaterialsCollection = new List<Material>();
	private List<RenderTexture> normalMapesCollection = new List<RenderTexture>();
	
	public Material groundMaterial;
	public Material trenchesMaterial;
	public GameObject proceduralSkybox;
	public Material proceduralSkyboxMaterial;
	public GameObject groundTerrain;
	public GameObject nearLandscapeBillboard;
	public GameObject farLandscapeBillboard;
	public float landscapeBillboardsHeightOffset;
	public float groundMaxHeightOffset = 4;
	public PostProcessSettings levelColorCorrection = null;

    public ParticleSystem farZenitkiTracers = null;

    public bool PlayerCastSeparateShadow = false;
	
	private Color    _savedFogColor;
	private float _savedFogDistance;
	private Color    _savedParticlesLighting;
   	
	void Awake()
	{
		// Because of ExecuteInEditMode, Awake also runs in the editor; this check keeps the skybox
		// from being instantiated outside play mode.
		if ( Application.isPlaying )
		{
			CreateSkybox();
		}
	}
	
    void CreateSkybox()
    {
		// Tornado stays null unless a DynamicZeus prefab is assigned and rain is enabled, so the
		// cloud material is only preferred in that case.
		Zeus Tornado = null;
        if (DynamicZeus != null && SylerenQualityRenderSettings.UseRain)
		{
            GameObject DynZeus = (GameObject)Instantiate(DynamicZeus);
			Tornado = DynZeus.GetComponent<Zeus>();

		}

        //Create procedural skybox    
        if (proceduralSkybox)
		{            
			GameObject skybox = (GameObject)Instantiate( proceduralSkybox );
			
			MeshRenderer renderer = skybox.GetComponent<MeshRenderer>();

			if ( renderer )
			{
                // The skybox gets the spawned Zeus cloud material when there is one, and
                // proceduralSkyboxMaterial otherwise.
                if (Tornado != null && Tornado.MainSkyCloudMaterial != null)
				{
                    renderer.sharedMaterial = Tornado.MainSkyCloudMaterial;
				}
				else
				{
					renderer.sharedMaterial = proceduralSkyboxMaterial;
				}
			}

            // ProceduralSkybox is added only after the material is assigned.
            skybox.AddComponent<ProceduralSkybox>();
        }
    }
	
	public Material RainMaterial;
	public Material SnowMaterial;
    public GameObject DynamicZeus;
	
	void Start()
	{
        //Take control over fog.
        RenderSettings.fog = false;
        // Fog is then drawn only through the _Fog* globals set by UpdateFogValues.
        UpdateFogValues();

		// Clearing the flag lets Update send the colour correction exactly once after Start,
		// retrying every frame until the manager exists.
		_colorCorrectionSend = false;
		
		// Exactly one keyword of this pair is enabled globally, so shaders always see one defined
		// variant.
		if(PlayerCastSeparateShadow)
		{
			Shader.EnableKeyword("PLAYER_CAST_SEPARATE_SHADOW");
			Shader.DisableKeyword("PLAYER_DONT_CAST_SEPARATE_SHADOW");
		}
		else
		{
			Shader.DisableKeyword("PLAYER_CAST_SEPARATE_SHADOW");
			Shader.EnableKeyword("PLAYER_DONT_CAST_SEPARATE_SHADOW");
		}
	}
	
	void UpdateFogValues()
	{
		// The alpha channel of fogColor is used as density and the RGB as colour, e.g. (0.5, 0.6,
		// 0.7, 0.2) gives _FogDensity 0.2 and _FogColor (0.5, 0.6, 0.7).
		Shader.SetGlobalFloat( "_FogDensity", fogColor.a );
		Shader.SetGlobalVector( "_FogColor", new Vector3( fogColor.r, fogColor.g, fogColor.b ) );
		Shader.SetGlobalFloat( "_FogDistance", fogEndDistance );
			
		Shader.SetGlobalVector( "_LightDirection", -transform.forward );
		// Light colour is scaled by 2 × intensity, e.g. white at intensity 0.75 gives (1.5, 1.5,
		// 1.5, 1.5).
		Shader.SetGlobalVector( "_LightColor", GetComponent<Light>().color * 2.0f * GetComponent<Light>().intensity );
			
		// The counter-light is first reset to zero and black, so it stays off if no child light
		// qualifies.
		Shader.SetGlobalVector( "_ConterLightDirection", Vector3.zero );
		Shader.SetGlobalVector( "_ConterLightColor", Color.black );
			
		// Only direct children are checked, and when several qualify, the last one in child order
		// wins.
		for ( int i = 0; i < transform.GetChildCount(); ++i )
		{
				Light light = transform.GetChild( i ).GetComponent<Light>();
				if ( light && light.type == LightType.Directional && light.enabled && light.intensity>0.0f )
				{
					Shader.SetGlobalVector( "_ConterLightDirection", -light.transform.forward );
					Shader.SetGlobalVector( "_ConterLightColor", light.color * 2.0f * light.intensity );
				}
		}
		
		Shader.SetGlobalVector( "_AmbientColor", ambientColor );

        Shader.SetGlobalColor("_ParticlesLightingMultiplicator", particlesLightingMultiplicator);
             
        // These snapshots feed the change check in Update. Fog start distance, fog mode, ambient
        // colour and light changes are not tracked, so runtime edits to them are not pushed until
        // one of these three values changes.
        _savedFogColor = fogColor;
		_savedFogDistance = fogEndDistance;
        _savedParticlesLighting = particlesLightingMultiplicator;
		
		Shader.SetGlobalVector( "_LightingMultiplying", new Vector4(1.0f,1.0f,1.0f,2.0f) );
	}
	
	void Update() 
	{
		if ( _savedFogColor != fogColor || _savedFogDistance != fogEndDistance || _savedParticlesLighting != particlesLightingMultiplicator)
		{		
			UpdateFogValues();
		}



        // The correction is applied once. Snow takes priority when the season info reports snow;
        // otherwise the rain material is sent only if it is assigned.
        if (levelColorCorrection != null)
        {
            if (ColorCorrectionManager.Exists)
            {
                if (_colorCorrectionSend == false)
                {
                    _colorCorrectionSend = true;
                    ColorCorrectionManager.ApplyDefaultColorCorrection(levelColorCorrection);

                    var currentSesonInfo = Singleton.GetSeasonalContentInfo();

                    if (currentSesonInfo != null && currentSesonInfo.snow)
                        ColorCorrectionManager.ApplyRainMaterial(SnowMaterial);
                    else if (RainMaterial != null)
                        ColorCorrectionManager.ApplyRainMaterial(RainMaterial);

                }
            }
        }
	}
	
	RenderTexture BakeMaterialNormalMap( Material generator, Material m )
	{
		// Materials with a strength below 0.01, e.g. 0.005, return null and keep their keywords
		// and textures untouched.
		float normalMapStrength = m.GetFloat("_NM_Strength");
		if(normalMapStrength < 0.01f)
		{
			return null;
		}
		
		// The main texture must be a Texture2D. The result copies its size and wrap mode, has no
		// depth buffer and uses mipmaps.
		Texture2D tex = m.mainTexture as Texture2D;

    	RenderTexture result = new RenderTexture( tex.width, tex.height, 0, RenderTextureFormat.ARGB32 );
    	result.useMipMap = true;
		result.wrapMode = tex.wrapMode;

	    // The generator shader reads _Strength while Blit draws the main texture through it into
	    // the result.
	    generator.SetFloat( "_Strength", m.GetFloat("_NM_Strength") );
	    Graphics.Blit ( tex, result, generator );

	    m.SetTexture( "_NormalMap", result );

	    // List.Remove does nothing when the OFF keyword is absent, so the ON keyword is added
	    // either way.
	    List<string> list = new List<string>( m.shaderKeywords );
	    list.Remove( "NORMAL_MAP_GENERATED_OFF" );
	    list.Add( "NORMAL_MAP_GENERATED_ON" );

	    m.shaderKeywords = list.ToArray();
		
		return result;
	}

	void OnDestroy()
	{
	}
	
	/// <summary>
	/// Collects distinct shared materials that use the two Syleren/Unlit_LM shaders, then bakes
	/// one normal map for each. Null results are kept in normalMapesCollection.
	/// </summary>
	void EnableNormalMaps()
	{
        // Only each renderer's sharedMaterial is checked, and Contains keeps each material once
        // even when many renderers share it.
        MeshRenderer[] renders = FindSceneObjectsOfType(typeof(MeshRenderer)) as MeshRenderer[];
        foreach (MeshRenderer render in renders)
        {
            Material mat = render.sharedMaterial;

            if (mat == null || normalMapedMaterialsCollection.Contains(mat))
                continue;

            if ((mat.shader.name.CompareTo("Syleren/Unlit_LM") != 0) && mat.shader.name.CompareTo("Syleren/Unlit_LM_Background") != 0)      
                continue;

            normalMapedMaterialsCollection.Add(mat);
        }

        // One generator material is reused for every bake. Results, including nulls, are appended
        // in the same order as the materials, so the two lists line up by index.
        Material generatorMaterial = new Material(Shader.Find("Syleren/NormalMapGenerator"));
       
        for (int i = 0; i < normalMapedMaterialsCollection.Count; i++)
        {
            normalMapesCollection.Add(BakeMaterialNormalMap(generatorMaterial, normalMapedMaterialsCollection[i]));
        }

		generatorMaterial = null;
    }

	public bool UseAmbientShadowColor = true;
	
	private bool _colorCorrectionSend;
}
