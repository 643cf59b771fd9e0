using UnityEngine;

/// <summary>
/// A worn helmet made from armor data. It soaks up damage until its health is gone, then it is
/// broken; a broken helmet can be unbound and thrown off with physics.
/// </summary>
public class ArmorBehaviour : MonoBehaviour
{
	public ArmorData Data;

	Transform _bindPoint;
	bool _visible = true;

	public bool IsBroken
	{
		get { return Data == null || Data.Health <= 0f; }
	}

	/// <summary>
	/// Shows or hides the helmet's renderers, as when its wearer is hidden.
	/// </summary>
	public bool Visible
	{
		get { return _visible; }
		set
		{
			_visible = value;
			foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
				r.enabled = value;
		}
	}

	public bool IsDefaultArmor
	{
		get { return Data != null && Data == Singleton.PlayerData.DefaultArmor; }
	}

	/// <summary>
	/// Takes the hit's damage and returns what is left of the armor's health; a negative value is
	/// the damage the armor could not absorb.
	/// </summary>
	public float DoDamage(HitDescriptor hitDescriptor)
	{
		Data.Health -= hitDescriptor.damage;
		float left = Data.Health;
		if (Data.Health < 0f)
			Data.Health = 0f;
		return left;
	}

	/// <summary>
	/// Attaches the helmet to the dummy, or detaches it into the world with null.
	/// </summary>
	public void BindTo(Transform dummy)
	{
		_bindPoint = dummy;
		transform.parent = dummy;
		if (dummy != null)
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			EnablePhysics(false);
		}
	}

	public bool Binded()
	{
		return _bindPoint != null && transform.parent == _bindPoint;
	}

	/// <summary>
	/// Puts the helmet back on the dummy it was last bound to.
	/// </summary>
	public void Rebind()
	{
		if (_bindPoint != null)
			BindTo(_bindPoint);
	}

	public void EnablePhysics(bool enable)
	{
		Rigidbody body = GetComponent<Rigidbody>();
		if (body == null)
		{
			if (!enable)
				return;
			body = gameObject.AddComponent<Rigidbody>();
		}
		body.isKinematic = !enable;
		Collider c = GetComponent<Collider>();
		if (c != null)
			c.enabled = enable;
	}

	/// <summary>
	/// Throws the unbound helmet along direction and up; it is removed after a while.
	/// </summary>
	public void DoHelmetFlyOff(Vector3 direction)
	{
		EnablePhysics(true);
		Rigidbody body = GetComponent<Rigidbody>();
		body.AddForce((direction.normalized + Vector3.up) * 3f, ForceMode.Impulse);
		Destroy(gameObject, 5f);
	}
}
