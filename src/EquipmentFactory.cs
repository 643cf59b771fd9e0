using UnityEngine;

/// <summary>
/// Makes the worn equipment from its data.
/// </summary>
public static class EquipmentFactory
{
	/// <summary>
	/// Instantiates the armor's full prefab (an empty object when it has none) and puts an
	/// ArmorBehaviour with the data on it.
	/// </summary>
	public static ArmorBehaviour InstallArmor(ArmorData data)
	{
		GameObject go = string.IsNullOrEmpty(data.FullPrefab)
			? new GameObject("Armor")
			: Utils.LoadAndInstantiateAssetByPath(data.FullPrefab);
		ArmorBehaviour armor = go.GetComponent<ArmorBehaviour>();
		if (armor == null)
			armor = go.AddComponent<ArmorBehaviour>();
		armor.Data = data;
		return armor;
	}
}
