/*
 * Spawns the assigned prefab as a child on Awake and lets callers set the text of its
 * ShopPlateName SpriteText.
 */
using UnityEngine;

public class ShopItemPlateBack : MonoBehaviour
{
	public GameObject prefab;

	private GameObject _instance;

	private void Awake()
	{
		_instance = GUIUtils.SpawnChildPrefab(transform, prefab);
	}

	public void SetTitle(string title)
	{
		// This relies on _instance, so it must not be called before Awake has run.
		var shopPlateName = Utils.FindTransform(_instance.transform, "ShopPlateName");
		var spriteText = shopPlateName.GetComponent<SpriteText>();
		spriteText.Text = title;
	}
}
