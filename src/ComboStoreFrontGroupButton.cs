using UnityEngine;

/// <summary>
/// The button of one store group in the group container; it hides while the container is folded
/// onto another group.
/// </summary>
public class ComboStoreFrontGroupButton : MonoBehaviour
{
	public ShopConfigGroup shopConfigGroup;

	public virtual void Init(ShopConfigGroup shopConfigGroup, StoreFrontGroupContainer container)
	{
		this.shopConfigGroup = shopConfigGroup;
		name = shopConfigGroup.id;
	}

	public virtual void SetOnClickDelegate(OnClickDelegate onClickDelegate)
	{
		GUIUtils.HookButton(GetComponentInChildren<UIButton>(), delegate
		{
			onClickDelegate(this);
		}, true);
	}

	public virtual void BringIn()
	{
		gameObject.SetActive(true);
	}

	public virtual void FadeOut()
	{
		gameObject.SetActive(false);
	}
}
