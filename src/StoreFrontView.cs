using UnityEngine;

/// <summary>
/// The store screen's front: the groups of the store config in its group container.
/// </summary>
public class StoreFrontView : MonoBehaviour
{
	public ShopConfig shopConfig;

	public StoreFrontGroupContainer groupContainer;

	public void Init(ShopConfig config)
	{
		shopConfig = config;
		groupContainer = GetComponentInChildren<StoreFrontGroupContainer>();
		groupContainer.Init(config.groups);
	}
}
