using UnityEngine;

/// <summary>
/// The render-quality settings of the device the game runs on. Singleton sets them up once at
/// start from the screen that the device reports; the effects, models, sounds and screens then
/// read them to choose between their full and their cheaper forms.
/// Low: small screens; no post effects, blob shadows, one bone per vertex, low-end sounds, bitmap
/// fonts and the reduced menu textures. Medium: simplified post effects, rain and extra particles.
/// High: screens of full HD and above; every effect on.
/// </summary>
public static class SylerenQualityRenderSettings
{
	public enum EPostEffectsSet
	{
		Off,
		Simplified,
		Full
	}

	private enum EQualityCategory
	{
		Low,
		Medium,
		High
	}

	// Below this shorter side (in pixels) the device counts as low end.
	private const int LOW_END_MAX_SHORT_SIDE = 480;
	// From this pixel count (1920 x 1080) the device counts as high end.
	private const int HIGH_END_MIN_PIXELS = 1920 * 1080;

	public static bool HiEndPlayer { get; private set; }
	public static bool UseDynamicShadows { get; private set; }
	public static SkinQuality AIBoneWeightQuality { get; private set; }
	public static EPostEffectsSet PostEffectsSet { get; private set; }
	public static bool Use32BitBuffer { get; private set; }
	public static bool UseDistortions { get; private set; }
	public static bool UseSunShafts { get; private set; }
	public static bool UseRain { get; private set; }
	public static bool UseRainWithSpray { get; private set; }
	public static bool WetGround { get; private set; }
	public static bool ProceduralSkybox { get; private set; }
	public static bool UseAdditionalParticleEffects { get; private set; }
	public static bool UseDeadBodiesSnapshot { get; private set; }
	public static bool SoundsFullVarity { get; private set; }
	public static bool UseDynamicFont { get; private set; }
	public static bool ReplaceHugeMenuTextures { get; private set; }
	public static bool UpsellEnabled { get; private set; }
	public static bool AllowedStartCutscenes { get; private set; }

	public static void SetupQualityCategoryForCurrentDevice()
	{
		EQualityCategory category = GetCategoryForCurrentDevice();
		ApplyCategory(category);
		Debug.Log("Quality category " + category + " for " + SystemInfo.deviceModel + " (" + Screen.width + "x" + Screen.height + ")");
	}

	private static EQualityCategory GetCategoryForCurrentDevice()
	{
		int shortSide = Mathf.Min(Screen.width, Screen.height);
		int pixels = Screen.width * Screen.height;

		if (shortSide < LOW_END_MAX_SHORT_SIDE)
		{
			return EQualityCategory.Low;
		}
		if (pixels >= HIGH_END_MIN_PIXELS)
		{
			return EQualityCategory.High;
		}
		return EQualityCategory.Medium;
	}

	private static void ApplyCategory(EQualityCategory category)
	{
		bool medium = category >= EQualityCategory.Medium;
		bool high = category == EQualityCategory.High;

		// The player's full animation set and real shadows only on high-end devices; otherwise
		// the models get a blob shadow.
		HiEndPlayer = high;
		UseDynamicShadows = high;

		if (high)
		{
			AIBoneWeightQuality = SkinQuality.Bone4;
			PostEffectsSet = EPostEffectsSet.Full;
		}
		else if (medium)
		{
			AIBoneWeightQuality = SkinQuality.Bone2;
			PostEffectsSet = EPostEffectsSet.Simplified;
		}
		else
		{
			AIBoneWeightQuality = SkinQuality.Bone1;
			PostEffectsSet = EPostEffectsSet.Off;
		}

		// Screen-space effects need the post effects; the full set renders into a 32-bit buffer.
		Use32BitBuffer = high;
		UseDistortions = high;
		UseSunShafts = high;

		UseRain = medium;
		UseRainWithSpray = high;
		WetGround = high;
		ProceduralSkybox = high;
		UseAdditionalParticleEffects = medium;

		// Below high end a dead soldier is frozen into a static mesh instead of staying skinned.
		UseDeadBodiesSnapshot = !high;

		SoundsFullVarity = medium;
		UseDynamicFont = medium;
		ReplaceHugeMenuTextures = !medium;
		UpsellEnabled = medium;
		AllowedStartCutscenes = medium;
	}
}
