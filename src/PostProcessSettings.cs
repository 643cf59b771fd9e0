/*
 * Holds colour-correction, bloom, sun-shaft and rain values as a ScriptableObject asset, and turns
 * its colour fields into a lookup texture. Invalidate bakes the three channel curves together with
 * contrast, brightness and gamma into each column of a given texture and uploads it.
 * Blend2ColorCorrections writes a mix of two settings into a third: it lerps numeric values, ORs
 * the switches and resamples the curves at fixed points, so the result can then be baked with
 * Invalidate.
 */
using UnityEngine;

public class PostProcessSettings : ScriptableObject
{
    /// <summary>
    /// Number of keys used when resampling blended curves; keys sit at i/20 for i = 0..19, so the
    /// last key is at 0.95 and none is placed at 1.
    /// </summary>
    private const int BlendKeysCount = 20;
    public float Contrast = 1f;
    public float gamma = 1.2f;
    public float BloomIntensity = 1f;
    public float BloomBlurSpread = 1.5f;
    public float BloomSaturation = 1f;
    public float SunShaftMaxRadius = 1f;
    public float SunShaftBlurRadius = 0.03f;
    public float SunShaftIntensity = 1f;
    public AnimationCurve RedChannelCurve;
    public AnimationCurve GreenChannelCurve;
    public AnimationCurve BlueChannelCurve;
    public Color SunShaftColor = Color.white;
    public float Brightness;
    public float BloomBlackThreshold;
    public float SunShaftRaysTreshold;
    public Vector3 SunShaftSorcePosition = Vector3.zero;
    /// <summary>
    /// Defaults are the Rec. 601 luma weights for red, green and blue, with a zero fourth
    /// component.
    /// </summary>
    public Vector4 Saturation = new Vector4(0.299f, 0.587f, 0.114f, 0 );
    public bool UseDefaultCurve;
    public bool UseBloom = true;
    public bool UseSunShafts = false;
    public float RainAmount = 0;

    public enum ContusionTypes
    {
        Default,
        Psycho,
        Tesla
    }

	/// <summary>
	/// Bakes one colour per column. Column x maps to the input i = x/(width-1), so a 256-wide
	/// texture runs from 0 to 1 in steps of 1/255, and a one-pixel-wide texture uses i = 0. Every
	/// row of a column gets the same colour.
	/// </summary>
	public void Invalidate(Texture2D curveTexture)
	{
        for (int x = 0; x < curveTexture.width; x++)
        {
            float i = curveTexture.width > 1 ? x / (float)(curveTexture.width - 1) : 0f;
            float c0 = i;
            float c1 = i;
            float c2 = i;

            // Curves are used only when all three are set; otherwise each channel starts as the
            // identity value i.
            if ((RedChannelCurve != null && GreenChannelCurve != null && BlueChannelCurve != null))
            {
                c0 = Mathf.Clamp01(RedChannelCurve.Evaluate(i));
                c1 = Mathf.Clamp01(GreenChannelCurve.Evaluate(i));
                c2 = Mathf.Clamp01(BlueChannelCurve.Evaluate(i));
            }

            // The default-curve switch discards the curve results and also skips contrast and
            // brightness, but gamma below is still applied.
            if (UseDefaultCurve)
            {
                c0 = i;
                c1 = i;
                c2 = i;
            }
            else
            {
                // Contrast pivots around 0.5. With Contrast 2 and Brightness 0, input 0.75 becomes
                // 1.5 - 0.5 = 1.0 and 0.5 stays 0.5. Brightness then shifts the value, and the
                // result is clamped to 0..1.
                c0 = Mathf.Clamp01(((c0 * Contrast) - ((Contrast - 1.0f) / 2.0f)) + Brightness);
                c1 = Mathf.Clamp01(((c1 * Contrast) - ((Contrast - 1.0f) / 2.0f)) + Brightness);
                c2 = Mathf.Clamp01(((c2 * Contrast) - ((Contrast - 1.0f) / 2.0f)) + Brightness);
            }

            // Gamma acts as a power, so with the default 1.2 mid-grey 0.5 becomes about 0.435,
            // darkening mid tones, while 0 and 1 are unchanged.
            c0 = Mathf.Pow(c0,gamma);
            c1 = Mathf.Pow(c1,gamma);
            c2 = Mathf.Pow(c2,gamma);

            var color = new Color(c0, c1, c2, 1.0f); 

            for (int j = 0; j < curveTexture.height; j++)
                curveTexture.SetPixel(x, j, color);
        }
        // Apply uploads the SetPixel changes to the GPU; until it is called, rendering still sees
        // the old contents.
        curveTexture.Apply();
	}

    /// <summary>
    /// A lerpTime of 0 gives color1's values and 1 gives color2's, and values outside that range
    /// are clamped. The result is written field by field, so it must already exist, and both inputs
    /// need all three curves set because each is evaluated.
    /// </summary>
    public static void Blend2ColorCorrections(
        PostProcessSettings color1,
        PostProcessSettings color2,
        float lerpTime,
		ref PostProcessSettings colorCorrectionResult)
    {
        lerpTime = Mathf.Clamp01(lerpTime);

        colorCorrectionResult.BloomBlackThreshold = Mathf.Lerp(color1.BloomBlackThreshold, color2.BloomBlackThreshold, lerpTime);
        colorCorrectionResult.BloomBlurSpread = Mathf.Lerp(color1.BloomBlurSpread, color2.BloomBlurSpread, lerpTime);
        colorCorrectionResult.BloomIntensity = Mathf.Lerp(color1.BloomIntensity, color2.BloomIntensity, lerpTime);
        colorCorrectionResult.BloomSaturation = Mathf.Lerp(color1.BloomSaturation, color2.BloomSaturation, lerpTime);

        colorCorrectionResult.Brightness = Mathf.Lerp(color1.Brightness, color2.Brightness, lerpTime);
        colorCorrectionResult.gamma = Mathf.Lerp(color1.gamma, color2.gamma,lerpTime);
        colorCorrectionResult.Contrast = Mathf.Lerp(color1.Contrast, color2.Contrast, lerpTime);

        colorCorrectionResult.SunShaftBlurRadius = Mathf.Lerp(color1.SunShaftBlurRadius, color2.SunShaftBlurRadius, lerpTime);
        colorCorrectionResult.SunShaftColor = Color.Lerp(color1.SunShaftColor, color2.SunShaftColor, lerpTime);
        colorCorrectionResult.SunShaftIntensity = Mathf.Lerp(color1.SunShaftIntensity, color2.SunShaftIntensity, lerpTime);
        colorCorrectionResult.SunShaftMaxRadius = Mathf.Lerp(color1.SunShaftMaxRadius, color2.SunShaftMaxRadius, lerpTime);
        colorCorrectionResult.SunShaftRaysTreshold = Mathf.Lerp(color1.SunShaftRaysTreshold, color2.SunShaftRaysTreshold, lerpTime);
        colorCorrectionResult.SunShaftSorcePosition = Vector3.Lerp(color1.SunShaftSorcePosition, color2.SunShaftSorcePosition, lerpTime);

        colorCorrectionResult.Saturation = Vector4.Lerp(color1.Saturation, color2.Saturation, lerpTime);
        // Switches cannot be lerped, so a feature is on in the result whenever either input has it
        // on, at any lerpTime.
        colorCorrectionResult.UseBloom = color1.UseBloom || color2.UseBloom;
        colorCorrectionResult.UseDefaultCurve = color1.UseDefaultCurve || color2.UseDefaultCurve;
        colorCorrectionResult.UseSunShafts = color1.UseSunShafts || color2.UseSunShafts;

        colorCorrectionResult.RainAmount = Mathf.Lerp(color1.RainAmount, color2.RainAmount, lerpTime);

        // New curves replace the result's, so whatever curve objects it held before are left
        // untouched.
        colorCorrectionResult.RedChannelCurve = new AnimationCurve();
        colorCorrectionResult.GreenChannelCurve = new AnimationCurve();
        colorCorrectionResult.BlueChannelCurve = new AnimationCurve();

        for (int i = 0; i < BlendKeysCount; i++)
        {
            // With 20 keys, i = 10 gives time 0.5. Each input curve is sampled and clamped to 0..1
            // before mixing, so every key of the result lies in that range.
            float time = 1.0f * i / BlendKeysCount;

            float c1 = Mathf.Clamp01(color1.RedChannelCurve.Evaluate(time));
            float c2 = Mathf.Clamp01(color2.RedChannelCurve.Evaluate(time));
            float c3 = Mathf.Lerp(c1,c2, lerpTime);
            colorCorrectionResult.RedChannelCurve.AddKey(new Keyframe(time, c3));

            c1 = Mathf.Clamp01(color1.GreenChannelCurve.Evaluate(time));
            c2 = Mathf.Clamp01(color2.GreenChannelCurve.Evaluate(time));
            c3 = Mathf.Lerp(c1, c2, lerpTime);
            colorCorrectionResult.GreenChannelCurve.AddKey(new Keyframe(time, c3));

            c1 = Mathf.Clamp01(color1.BlueChannelCurve.Evaluate(time));
            c2 = Mathf.Clamp01(color2.BlueChannelCurve.Evaluate(time));
            c3 = Mathf.Lerp(c1, c2, lerpTime);
            colorCorrectionResult.BlueChannelCurve.AddKey(new Keyframe(time, c3));
        }
    }
}
