/*
 * Lets a trigger collider announce that a collider entered or left it, by sending
 * ColorCorrectionTriggerEnter or ColorCorrectionTriggerLeave up the collider's hierarchy with the
 * collider and this trigger, so a receiver can read SelectedColorCorrection and the fade times
 * from it. Nothing is sent while SelectedColorCorrection is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ColorCorrectionOnSelectedLightmapPreset
{
    public string lightmapPresetName;
    public PostProcessSettings colorCorrection;
}

[AddComponentMenu("PostProcess/ColorCorrectionTrigger")]
public class ColorCorrectionTrigger : MonoBehaviour
{
    public PostProcessSettings SelectedColorCorrection;
    public List<ColorCorrectionOnSelectedLightmapPreset> levelsColorCorrectionMap;
    public float fadeInTime = 1.0f;
    public float fadeOutTime = 1.0f;

    void OnTriggerEnter(Collider other)
    {
        if (SelectedColorCorrection == null)
            return;

        var eventInfo = new ColorCorrectionTriggerInfo();
        eventInfo.collider = other;
        eventInfo.trigger = this;
        // SendMessageUpwards calls the method on the collider's object and each of its parents;
        // DontRequireReceiver lets it pass when none handles it.
        other.SendMessageUpwards("ColorCorrectionTriggerEnter", eventInfo, SendMessageOptions.DontRequireReceiver);
    }

    void OnTriggerExit(Collider other)
    {
        if (SelectedColorCorrection == null)
            return;
        var eventInfo = new ColorCorrectionTriggerInfo();
        eventInfo.collider = other;
        eventInfo.trigger = this;
        other.SendMessageUpwards("ColorCorrectionTriggerLeave", eventInfo, SendMessageOptions.DontRequireReceiver);
    }
}
