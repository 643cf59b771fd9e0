/*
 * Strips the design-time look from a stationary gun placeholder. Process walks this transform and
 * every descendant depth first, and on each one destroys any Animation, Renderer and MeshFilter
 * through LevelBuilderUtility.DestroySafe. The public fields are not touched by this processing.
 */
using UnityEngine;

public class StationaryGunWhiteBox : DesignDummy
{
	public bool IsStationaryGunPrimaryTurret;
	public CameraBinding BindingCamera;

	public bool AimingParamsOverride;
	public AimingParameters OverridedAimingParams;
	
	public override void Process ()
	{		
		RemoveDesignComponents(transform);
	}

	private void RemoveDesignComponents(Transform tr)
	{
		if(tr == null)
			return;

		RemoveDesignTimeComponents(tr);

		for (int i = 0; i < tr.GetChildCount(); i++)
			RemoveDesignComponents(tr.GetChild(i));
	}

	private void RemoveDesignTimeComponents(Transform tr)
    {
		if (tr == null)
			return;

		Animation an = tr.gameObject.GetComponent<Animation>();
		if(an != null)
		{
			LevelBuilderUtility.DestroySafe(an);
		}

		Renderer renderer = tr.gameObject.GetComponent<Renderer>();
        if (renderer != null)
           LevelBuilderUtility.DestroySafe(renderer);

        MeshFilter meshFilter = tr.gameObject.GetComponent<MeshFilter>();
        if (meshFilter != null)
            LevelBuilderUtility.DestroySafe(meshFilter);
    }
}
