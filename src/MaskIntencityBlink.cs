/*
 * Each frame, pulses the renderer material's _LightIntensity between MinIntencity and MinIntencity
 * plus MaxIntencity (0.5 to 5.5 with the defaults), at a rate set by BlinkSpeed.
 */
using UnityEngine;

public class MaskIntencityBlink : MonoBehaviour {
    private Material _material;
    public float BlinkSpeed = 1.0f;
    public float MinIntencity = 0.5f;
    public float MaxIntencity = 5;

    void Awake()
    {
        _material = renderer.material;
    }
    void Update()
    {
        if (_material == null)
            return;
        _material.SetFloat("_LightIntensity", MinIntencity + MaxIntencity * Mathf.Abs(Mathf.Sin(Time.time * BlinkSpeed)));
    }
}
