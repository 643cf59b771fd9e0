using UnityEngine;

/// <summary>
/// Bakes a skinned model's current pose into a plain mesh object, used as the frozen body.
/// </summary>
public class FreezeSkinned
{
	/// <summary>
	/// The copy stands where the skinned renderer is, with its materials; the caller owns both the
	/// object and its new mesh.
	/// </summary>
	public static GameObject GenerateFrozenSkin(SkinnedMeshRenderer skin)
	{
		Mesh mesh = new Mesh();
		skin.BakeMesh(mesh);

		GameObject frozen = new GameObject(skin.name + "_Frozen");
		frozen.transform.parent = skin.transform;
		frozen.transform.localPosition = Vector3.zero;
		frozen.transform.localRotation = Quaternion.identity;
		frozen.AddComponent<MeshFilter>().sharedMesh = mesh;
		frozen.AddComponent<MeshRenderer>().sharedMaterials = skin.sharedMaterials;
		return frozen;
	}
}
