/*
 * Covers a locked weapon with a message giving how many more breakthrough nodes are needed, and
 * destroys itself once enough are passed. Awake caches the Full and Reduced sprites. Init shows
 * one of them depending on whether the parent has a "Reduced" child, writes the count, subscribes
 * to player breakthrough changes and stores the stretch flag. Start applies that flag, so it only
 * takes effect if Init runs before Start. OnDestroy unsubscribes from player data.
 */
using Zenmetor.Localization;
using UnityEngine;

public class BreakthroughLockHandle : MonoBehaviour
{
	private SpriteRoot _full;

	private SpriteRoot _reduced;

	private bool _shouldStretchFowWide;

	private InventoryShopItem _item;

	private void Awake()
	{
		_full = base.transform.FindChild("Full").GetComponent<SpriteRoot>();
		_reduced = base.transform.FindChild("Reduced").GetComponent<SpriteRoot>();
	}

	private void Start()
	{
		if (_shouldStretchFowWide)
		{
			// Only widths scale; with a modifier of 1.2 a width of 100 becomes 120 while height
			// stays.
			_full.SetSize(_full.width * GUIUtils.GetAspectModifier(), _full.height);
			_reduced.SetSize(_reduced.width * GUIUtils.GetAspectModifier(), _reduced.height);
		}
	}

	public void Init(InventoryShopItem item, bool shouldStretchForWide)
	{
		_item = item;
		bool useReduced = base.transform.parent.FindChild("Reduced") != null;
		_full.gameObject.SetActive(!useReduced);
		_reduced.gameObject.SetActive(useReduced);
		SpriteText spriteText = Utils.FindComponent<SpriteText>(base.transform, "Text");
		if (spriteText != null)
		{
			// For example, unlockBreakthrough 5 with 2 passed shows 3.
			spriteText.Text = Strings.GetStringFormat("COMPLETE MORE BREAKTHROUGH NODES TO UNLOCK THIS WEAPON", _item.unlockBreakthrough - Singleton.PlayerData.PassedBreakthrough);
			TextScale textScale = spriteText.GetComponent<TextScale>();
			if (textScale != null)
			{
				textScale.Scale();
			}
		}
		Singleton.PlayerData.AddBreakthroughChangedDelegate(BreakthroughChanges);
		_shouldStretchFowWide = shouldStretchForWide;
	}

	private void BreakthroughChanges(int count)
	{
		if (_item != null)
		{
			// Reaching the unlock count removes the lock; the return skips rewriting text on an
			// object already queued for destruction.
			if (count >= _item.unlockBreakthrough)
			{
				Object.Destroy(base.gameObject);
				return;
			}
			SpriteText spriteText = Utils.FindComponent<SpriteText>(base.transform, "Text");
			if (spriteText != null)
			{
				// Uses the count passed in rather than reading player data again.
				spriteText.Text = Strings.GetStringFormat("COMPLETE MORE BREAKTHROUGH NODES TO UNLOCK THIS WEAPON", _item.unlockBreakthrough - count);
				TextScale textScale = spriteText.GetComponent<TextScale>();
				if (textScale != null)
				{
					textScale.Scale();
				}
			}
		}
	}

	private void OnDestroy()
	{
		Singleton.PlayerData.RemoveBreakthroughChangedDelegate(BreakthroughChanges);
	}
}
