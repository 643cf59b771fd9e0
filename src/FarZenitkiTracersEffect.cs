/*
 * Keeps the tracer effect PlayerDistance units ahead of the player on level ground, turned 180
 * degrees to face back toward the player.
 */
using System;
using UnityEngine;

public class FarZenitkiTracersEffect : MonoBehaviour
{
	public float PlayerDistance = 50;
	
	void Update()
	{
		if (PlayerRoot.RotationTransform == null)
			return;
		
		Vector3 dir = PlayerRoot.RotationTransform.forward;
		// Flattening first stops pitch from moving the effect vertically.
		dir.y = 0;
		dir.Normalize();
		transform.position = PlayerRoot.Position + dir * PlayerDistance;
		Vector3 effectRotationEuler = transform.rotation.eulerAngles;
		effectRotationEuler.y = PlayerRoot.RotationTransform.eulerAngles.y + 180;
		effectRotationEuler.x = 270;
		transform.rotation = Quaternion.Euler(effectRotationEuler);
	}
}
