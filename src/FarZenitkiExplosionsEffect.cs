using UnityEngine;


public class FarZenitkiExplosionsEffect : MonoBehaviour
{
	void Update()
	{
		if (!GameplayRoot.IsGameplayStarted)
			return;
		//Эффект следует точно за позицией и поворотом игрока
		transform.position = PlayerRoot.Position;
		transform.rotation = PlayerRoot.RotationTransform.rotation;
	}
}
