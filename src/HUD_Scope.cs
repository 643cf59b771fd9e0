/*
 * Scope overlay that tags itself as SCOPE before base setup. Its visibility shows it for both
 * Active and Disabled, hides it only for Hidden, and saves each accepted state.
 */
using UnityEngine;

public class HUD_Scope : HUD_SimpleView
{
	protected override void Create()
	{
		_type = EHUDElementType.SCOPE;
		base.Create();
	}

	public override EHUDElementState Visibility
	{
		set
		{
			if (CheckNewVisibleState(value) == false)
				return;
			
			switch (value)
			{
			case EHUDElementState.Active:
			{
	     		SetEnable(true);
				break;
			}
			case EHUDElementState.Disabled:
			{
	     		SetEnable(true);
				break;
			}
			case EHUDElementState.Hidden:
			{
	     		SetEnable(false);
				break;
			}
			}
			SaveVisibleState(value);
		}
	}
}
