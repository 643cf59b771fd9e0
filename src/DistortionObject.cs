/*
 * Sorts the renderers under this object by shader. Those whose shader's string form contains
 * "distortion" in any case go to the distortion layer and get this component; the rest go to
 * Default and lose it. Each copy with a live, playing ParticleSystem sets the static
 * DistortionParticleAlive flag, which this class only ever sets to true.
 */
using UnityEngine;

public class DistortionObject : MonoBehaviour
{
    public static bool DistortionParticleAlive = false;
    
    void Start()
    {
        // The list includes this object's own renderer and inactive children.
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);
        foreach (Renderer m in renderers)
        {
            if (m.sharedMaterial && m.sharedMaterial.shader.ToString().ToLower().Contains("distortion"))
            {
                m.gameObject.layer = LayerMask.NameToLayer("distortion");
                if (m.gameObject.GetComponent<DistortionObject>() == null)
                {
                    // Each added copy runs its own Start, scanning its own children again.
                    m.gameObject.AddComponent<DistortionObject>();
                }
            }
            else
            {
                m.gameObject.layer = LayerMask.NameToLayer("Default");
                DistortionObject dobj = m.gameObject.GetComponent<DistortionObject>();
                // This can remove this very component when the object's own renderer does not
                // match.
                if (dobj) Destroy(dobj);
            }
        }
    }
    
    void Update () 
    {
        ParticleSystem ps = gameObject.GetComponent<ParticleSystem>();

        if (ps != null && ps.IsAlive() && ps.isPlaying)
        {
            DistortionParticleAlive = true;
        }
    }

}
