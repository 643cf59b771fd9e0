using System;

/// <summary>
/// A camera set-up: where the camera sits and looks (Positioning) and its field of view.
/// </summary>
[Serializable]
public class CameraBinding
{
	public CameraRoot.CameraParameters Positioning = new CameraRoot.CameraParameters();
	public CameraRoot.CameraFovParameters FOV = new CameraRoot.CameraFovParameters();
}
