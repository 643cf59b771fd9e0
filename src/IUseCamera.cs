/*
 * Contract for objects that use a camera, set either by the parameterless overload or by passing
 * one in.
 */
using UnityEngine;

public interface IUseCamera
{
	void SetCamera();
	void SetCamera(Camera c);
	Camera RenderCamera { get; set; }
}
