/*
 * Fades emissive renderers by horizontal distance from the centre of Bound. Renderers are
 * registered or unregistered per object hierarchy, and only those whose material has an _Emisivity
 * property are kept. Each frame Update recomputes that property for every kept renderer.
 */
using System.Collections.Generic;
using UnityEngine;
public class DistanceVisibityContainer : MonoBehaviour
{
    public float MinEmisivity;
    public float MaxEmisivity = 0.3f;
    public Bounds Bound = new Bounds();
    private List<Renderer> _renders = new List<Renderer>(); 

    /// <summary>
    /// Includes inactive children; adding the same object twice registers its renderers twice.
    /// </summary>
    public void AddObjectMaterialsToList(Transform obj)
    {
        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>(true);

        foreach (var renderer in renderers)
        {
            if (renderer != null && renderer.material != null && renderer.material.HasProperty("_Emisivity"))
            {   
                _renders.Add(renderer);
            }
        }
    }

    /// <summary>
    /// Removes one registration per matching renderer.
    /// </summary>
    public void RemoveObjectMaterialsFromList(Transform obj)
    {
        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>(true);

        foreach (var renderer in renderers)
        {
            if (renderer != null && renderer.material != null && renderer.material.HasProperty("_Emisivity"))
            {
                _renders.Remove(renderer);
            }
        }
    }

    private void Update()
    {
        if (_renders != null && _renders.Count > 0)
        {
            foreach (var renderer in _renders)
            {
                if (renderer != null && renderer.material != null && renderer.material.HasProperty("_Emisivity"))
                {
                    // Falls off linearly with x distance: with extents.x = 10, an offset of 5
                    // gives 0.5, the centre gives 1 and the edge gives 0.
                    float emisivity = 1 - Mathf.Abs((renderer.transform.position - Bound.center).x/Bound.extents.x);

                    renderer.material.SetFloat("_Emisivity", emisivity);
                }
            }
        }
    }
}
