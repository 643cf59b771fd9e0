/// <summary>
/// A group container that folds onto the selected group, showing only its button, and unfolds
/// into the list of every group; a tap on a group folds onto it, a tap while folded unfolds.
/// </summary>
public class ComboStoreFrontGroupContainer : StoreFrontGroupContainer
{
	private bool _folding = true;

	public bool IsFolding()
	{
		return _folding;
	}

	protected override void OnButtonClicked(ComboStoreFrontGroupButton button)
	{
		if (_folding)
		{
			Unfold();
		}
		else
		{
			Fold(button.shopConfigGroup);
		}
	}

	public void Fold(ShopConfigGroup group)
	{
		_folding = true;
		SelectGroup(group);
	}

	public void Unfold()
	{
		_folding = false;
		foreach (ComboStoreFrontGroupButton button in _buttons)
		{
			button.BringIn();
		}
	}

	/// <summary>
	/// While folded only the selected group's button stays.
	/// </summary>
	public override void SelectGroup(ShopConfigGroup group)
	{
		base.SelectGroup(group);
		if (!_folding)
		{
			return;
		}
		foreach (ComboStoreFrontGroupButton button in _buttons)
		{
			if (button.shopConfigGroup == group)
			{
				button.BringIn();
			}
			else
			{
				button.FadeOut();
			}
		}
	}
}
