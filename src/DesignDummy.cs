using UnityEngine;

/// <summary>
/// Base of the markers that designers place in a level. Before play the level calls Process, which
/// by default removes the marker's own editor mesh.
/// </summary>
public class DesignDummy : MonoBehaviour
{
	public virtual void Process()
	{
		LevelBuilderUtility.DestroySafe(GetComponent<Renderer>());
		LevelBuilderUtility.DestroySafe(GetComponent<MeshFilter>());
	}
}
