/// <summary>
/// Positions a cutscene camera at this actor. UpdateParameters snaps a child Camera to the actor's
/// origin and applies CameraFov. The CutsceneBindCamera command handler binds the main camera to
/// this transform and blends the FOV to CameraFov on both phone and tablet over the given time.
/// </summary>
public class CutsceneCameraActor : UnityEngine.MonoBehaviour
{
    public float CameraFov = 50.0f;

    public void UpdateParameters()
    {
        UnityEngine.Camera childCamera = transform.GetComponentInChildren<UnityEngine.Camera>();
        if (childCamera)
        {
            childCamera.transform.localPosition = UnityEngine.Vector3.zero;
            childCamera.transform.localRotation = UnityEngine.Quaternion.identity;
            childCamera.fov = CameraFov;
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void CutsceneBindCamera(string interpTime)
    {
        CameraRoot.CameraParameters commandParameters = new CameraRoot.CameraParameters();
        commandParameters.bindPositionTransform = transform;
        commandParameters.bindTargetTransform = null;
        // The interpolation time comes from the command parameter, read in invariant culture, for
        // example "1.5"; a non-numeric string makes float.Parse throw.
        commandParameters.timeInterpolate = float.Parse(interpTime, System.Globalization.CultureInfo.InvariantCulture);
        commandParameters.bordersBounce = false;
        commandParameters.bordersBounceForced = CameraCollisionModeEnum.Never;

        CameraRoot.BindCamera(commandParameters);

        CameraRoot.BindCameraFOV(new CameraRoot.CameraFovParameters { phoneFOV = CameraFov, tabletFOV = CameraFov, timeInterpolate = float.Parse(interpTime, System.Globalization.CultureInfo.InvariantCulture) });
    }
}
