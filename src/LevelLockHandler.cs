/*
 * Shows a level-lock badge in one of two sprite variants, with the item's unlock level in its
 * label. Awake caches both sprites and Init picks the variant. Start widens both sprites only if
 * Init has already set the stretch flag.
 */
using UnityEngine;

using Zenmetor.Localization;

public class LevelLockHandler : MonoBehaviour
{	
	private SpriteRoot _full;					// Ref to something from hierarchie
	private SpriteRoot _reduced;					// Ref to something from hierarchie
	
	private bool _shouldStretchFowWide = false;
	
	public LevelLockHandler() {}
	
	private void Awake()
	{
		_full = transform.FindChild("Full").GetComponent<SpriteRoot>();
		_reduced = transform.FindChild("Reduced").GetComponent<SpriteRoot>();
		
	}
	
	private void Start()
	{
		if (_shouldStretchFowWide)
		{
			_full.SetSize(_full.width * GUIUtils.GetAspectModifier(), _full.height);
			_reduced.SetSize(_reduced.width * GUIUtils.GetAspectModifier(), _reduced.height);
		}
	}
	
	public void Init(InventoryShopItem item, bool shouldStretchForWide)
	{
		// The variant follows the parent: if the parent has a child named Reduced, the reduced
		// sprite shows; otherwise the full one does.
		bool isReduced = transform.parent.FindChild("Reduced") != null;
		
		_full.gameObject.SetActive(!isReduced);
		_reduced.gameObject.SetActive(isReduced);
		
		LocalizationComponent lockLabel = Utils.FindComponent<LocalizationComponent>(transform, "Level");
		lockLabel.SetStringFormat(lockLabel.Id, new object[] { item.unlockLevel });
		
		_shouldStretchFowWide = shouldStretchForWide;
	}	
}
