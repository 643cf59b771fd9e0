using UnityEngine;

/// <summary>
/// A plate of the store front that shows one store item.
/// </summary>
public abstract class StoreFrontItem : MonoBehaviour
{
	public abstract void Init(ShopConfigItem item);
}
