/*
 * Finds the combo store-front container on Awake and hooks the button. Pressing an enabled shadow,
 * while the container is not already folding, folds the currently selected group.
 */
using UnityEngine;

public class StoreFrontShadow : MonoBehaviour
{
	private ComboStoreFrontGroupContainer _container;

	private void Awake()
	{
		_container = FindObjectOfType(typeof(ComboStoreFrontGroupContainer)) as ComboStoreFrontGroupContainer;
		if (_container != null)
		{
			var button = GetComponent<UIButton>();
			if (button != null)
			{
				button.AddInputDelegate(OnPress);
			}
		}
	}

	private void OnPress(ref POINTER_INFO ptr)
	{
		// Press events are ignored while the target control is disabled or a fold is in progress.
		if (((AutoSpriteControlBase)ptr.targetObj).enabled && ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS && !_container.IsFolding())
		{
			_container.Fold(_container.GetSelectedGroup());
		}
	}
}
