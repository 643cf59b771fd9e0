/*
 * Sets the GL viewport to newViewportRect just before its camera renders.
 */
using UnityEngine;

public class CameraResetViewport : MonoBehaviour
{
    public Rect newViewportRect;

	void Start () 
    {
	
	}
	
	void Update () 
    {

	}

    void OnPreRender()
    {
        GL.Viewport(newViewportRect);
    }
}
