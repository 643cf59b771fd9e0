using UnityEngine;

namespace Projectiles
{
	/// <summary>
	/// Lookups of the projectile weapons.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// Depth-first search of parent and all its children for a transform named name; null if
		/// there is none.
		/// </summary>
		public static Transform FindTransform(Transform parent, string name)
		{
			if (parent.name == name)
				return parent;
			foreach (Transform child in parent)
			{
				Transform found = FindTransform(child, name);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
