/*
 * Reload button that also shows an ammo label, a reload label and a 3D weapon model as its icon.
 * Create looks up the child parts before base setup runs. SetText updates both labels and rescales
 * the reload text. SetIconWeapon replaces the model under the icon, and SetEnable shows or hides
 * the icon together with the button.
 */
using UnityEngine;

public class HUD_ReloadButton : HUD_SimpleButton
{
	SpriteText _ammoLabel;
	SpriteText _reloadLabel;
	TextScale _reloadTextScale;
	GameObject _weaponPrefab;
	Transform _weaponIconTransform;
	
	protected override void Create()
	{
		_ammoLabel = Utils.FindComponent<SpriteText>(gameObject, "ammoLabel");
		_reloadLabel = Utils.FindComponent<SpriteText>(gameObject, "reloadLabel");
		_weaponIconTransform = Utils.FindTransform(transform, "weaponIcon");
		
		if (_reloadLabel != null)
			_reloadTextScale = _reloadLabel.GetComponent<TextScale>();
		
		base.Create();
	}
	
	public void SetText(string text, string reloadText)
	{
		if (_ammoLabel != null)
			_ammoLabel.Text = text;
		if (_reloadLabel != null)
		{
			_reloadLabel.Text = reloadText;
			if (_reloadTextScale != null)
				_reloadTextScale.Scale();
		}
	}

	public void SetIconWeapon(GameObject weapon)
	{
		if (weapon == false || _weaponIconTransform == false)
			return;
		
		// The previous copy is destroyed so only one model sits under the icon.
		if (_weaponPrefab)
			Destroy(_weaponPrefab);

		_weaponPrefab = Instantiate(weapon) as GameObject;
		if (_weaponPrefab != null)
		{
			_weaponPrefab.transform.parent = _weaponIconTransform;
			_weaponPrefab.transform.localPosition = Vector3.zero;

			// The layer is applied after parenting, so every renderer in the copy ends up on the
			// HUD layer.
			Utils.SetLayerToRenderers(_weaponPrefab, Const.HUDLayer);
		}
	}

	protected override void SetEnable(bool enable)
	{
		base.SetEnable(enable);
		if (_weaponIconTransform != null)
		{
			// The icon object follows the button's enable state.
			_weaponIconTransform.gameObject.SetActive(enable);
		}
	}
}
