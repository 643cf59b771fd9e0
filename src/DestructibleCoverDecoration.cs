using UnityEngine;

/// <summary>
/// Cover that breaks in steps. Each destruction step takes damage until its health is gone; then
/// its intact model is swapped for its broken one and the next step starts taking damage.
/// </summary>
public class DestructibleCoverDecoration : Decoration
{
	[System.Serializable]
	public class Destruction
	{
		public float Health = 100f;
		public GameObject IntactModel;
		public GameObject DestroyedModel;

		public bool IsDestroyed
		{
			get { return Health <= 0f; }
		}
	}

	public Destruction[] Destructions = new Destruction[0];

	/// <summary>
	/// Good protection while the first step still stands.
	/// </summary>
	public bool OffersGoodProtection
	{
		get { return Destructions.Length == 0 || !Destructions[0].IsDestroyed; }
	}

	public override void OnHit(HitDescriptor hitDescriptor)
	{
		base.OnHit(hitDescriptor);
		foreach (Destruction d in Destructions)
		{
			if (d.IsDestroyed)
				continue;
			d.Health -= hitDescriptor.damage;
			if (d.IsDestroyed)
			{
				if (d.IntactModel != null)
					d.IntactModel.SetActive(false);
				if (d.DestroyedModel != null)
					d.DestroyedModel.SetActive(true);
			}
			break;
		}
	}
}
