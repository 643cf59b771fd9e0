/*
 * Animates a procedural sky material and, when shaders run at LOD 200 or above, pre-renders a
 * 512x512 helper texture from it that is published to all shaders. Start removes the whole object
 * when the quality setting turns the effect off or no MeshRenderer is present. Each frame
 * UpdateParams packs the material's speed and intensity floats into vectors: a shared time-driven
 * vector for cloud motion plus two combiner vectors on the material. SetSkyBoxMaterial copies
 * another material's properties into the current one and repacks them at once.
 */
using UnityEngine;

public class ProceduralSkybox : MonoBehaviour
{
	public bool		DebugParams;
	
	Material			_skyboxMaterial;
	RenderTexture		_renderTexture;
	Material			_skyboxHelperMaterial;
	
	
	void Start() {
		if (!SylerenQualityRenderSettings.ProceduralSkybox) {
			Destroy(gameObject);
			return;
		}
		
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		if (renderer == null) {
			Destroy(gameObject);
			return;
		}
		
		// renderer.material returns this renderer's own material instance, so the per-frame
		// SetVector calls leave the shared asset unchanged.
		_skyboxMaterial = renderer.material;
		
		if (Shader.globalMaximumLOD >= 200) {
			_renderTexture = new RenderTexture(512, 512, 0, RenderTextureFormat.ARGB32);
			_renderTexture.Create();
			_renderTexture.name = "ProceduralSkyboxHelperTexture";
			_renderTexture.hideFlags = HideFlags.HideAndDontSave;
			_renderTexture.filterMode = FilterMode.Bilinear;
			Shader.SetGlobalTexture("_SkyboxHelpTexture", _renderTexture);
		
			_skyboxHelperMaterial = new Material(Shader.Find("Syleren/SkyboxHelper"));
			
			// The helper is rendered only here; later changes through SetSkyBoxMaterial do not
			// redraw it.
			RenderSkyboxHelper();
		}
		
		gameObject.layer = LayerMask.NameToLayer("ProceduralSkybox");
		Shader.DisableKeyword("SKY_WATER");
		Shader.EnableKeyword("SKY_DEFAULT");
	}
	
	void Update() {
		UpdateParams();
	}
	
	void UpdateParams() {
		if (_skyboxMaterial != null) {
			float distortionSpeed = _skyboxMaterial.GetFloat("_DistortionSpeed");
			float maskSpeed = _skyboxMaterial.GetFloat("_MaskSpeed");
			float cloudsSpeed = _skyboxMaterial.GetFloat("_CloudsSpeed");
			
			Vector4 cloudsSpeedNormalized = new Vector4();
			// x and w are fractional parts that wrap within 0..1. For example, speed 1 at time 50
			// gives 2.5, so x is 0.5 and w, offset by 0.5, is 0. y and z are the sine and cosine
			// of an angle growing with maskSpeed.
			cloudsSpeedNormalized.x = distortionSpeed * Time.time / 20.0f - Mathf.Floor(distortionSpeed * Time.time / 20.0f);
			cloudsSpeedNormalized.y = Mathf.Sin(-Time.time / 20.0f * maskSpeed);
			cloudsSpeedNormalized.z = Mathf.Cos(-Time.time / 20.0f * maskSpeed);
			cloudsSpeedNormalized.w = Time.time / 20.0f * cloudsSpeed + 0.5f - Mathf.Floor(Time.time / 20.0f * cloudsSpeed + 0.5f);
			
			Shader.SetGlobalVector("_CloudsSpeedNormalized", cloudsSpeedNormalized);
			
			_skyboxMaterial.SetVector("_LightIntensityCombiner", new Vector4(_skyboxMaterial.GetFloat("_PrimaryLightIntensity"), _skyboxMaterial.GetFloat("_SecondaryLightIntensity"), _skyboxMaterial.GetFloat("_SecondCloudLightIntensity"), _skyboxMaterial.GetFloat("_SunIntensity")));
			_skyboxMaterial.SetVector("_DistortionCombiner", new Vector4(_skyboxMaterial.GetFloat("_DistortionSpeed"), _skyboxMaterial.GetFloat("_DistortionStrength"), _skyboxMaterial.GetFloat("_DistortionMaskStrength"), _skyboxMaterial.GetFloat("_DistortionMask2ndLayerStrength")));
		}
	}
	
	void OnDestroy() {
		// The texture is hidden and not saved, so it is released and destroyed explicitly here.
		if (_renderTexture) {
			_renderTexture.Release();
			DestroyImmediate(_renderTexture);
			_renderTexture = null;
		}
	}
	
	void RenderSkyboxHelper() {
		_skyboxHelperMaterial.CopyPropertiesFromMaterial(_skyboxMaterial);
		Graphics.Blit(null, _renderTexture, _skyboxHelperMaterial);
	}
    
	public void SetSkyBoxMaterial(Material skyBoxMaterial) {
		// Fetches the material on demand, so the method also works before Start has run.
		if(_skyboxMaterial == null)
		{
			MeshRenderer renderer = GetComponent<MeshRenderer>();
			_skyboxMaterial	= renderer.material;
		}
		
		_skyboxMaterial.CopyPropertiesFromMaterial(skyBoxMaterial);
		UpdateParams();
	}
}
