/*
 * Pins a marker above a tracked character's head and shows one icon for that character's
 * vulnerability. Create gives the marker its own material copy and links each child icon to a
 * vulnerability type by the child's name. SetTransform picks the head transform, places the marker
 * and chooses the icon; a null behaviour hides the marker. After SetTransform has run with a
 * character, Update re-projects the head position every frame.
 */
using Syleren.AIHuman;
using UnityEngine;
using System;
using System.Collections.Generic;

public class HUD_BossMarker : HUD_Element
{
	/// <summary>
	/// Icons are matched to these values by child name in Create, not by enum order.
	/// </summary>
	public enum TypeVulnerability
	{
		Flame,
		Poison,
		Gravity,
		Ice,
		Tesla,
		Psycho,
		Rail,
        Tank,
	}

	public class IconInfo
	{
		public TypeVulnerability TypeIcon;
		public PackedSprite Icon;
	}

	protected PackedSprite _point;
	protected Transform _bossPosition;
	protected List<IconInfo> _stateIcons;
	protected float _time;
	protected int _count;

	protected override void Create()
	{
		base.Create();
		_point = transform.GetChild(0).GetComponent<PackedSprite>();
		_point.gameObject.SetActive(false);
        // Giving this renderer its own copy of the material means the colour change below does not
        // touch other renderers that share the original.
        _point.renderer.sharedMaterial = (Material)UnityEngine.Object.Instantiate(_point.renderer.sharedMaterial);
		_point.renderer.sharedMaterial.SetColor("_Color", Color.white);

		_stateIcons = new List<IconInfo>();

		for (int i = 0; i < _point.transform.childCount; ++i)
		{
			IconInfo iI = new IconInfo();
			iI.Icon = _point.transform.GetChild(i).GetComponent<PackedSprite>();
			if (iI.Icon != null)
			{
				// A child whose name matches no case keeps the default TypeIcon, Flame.
				switch (iI.Icon.name)
				{
					case "flame":
						iI.TypeIcon = TypeVulnerability.Flame;
						break;
					case "freeze":
						iI.TypeIcon = TypeVulnerability.Ice;
						break;
					case "gravy":
						iI.TypeIcon = TypeVulnerability.Gravity;
						break;

					case "poison":
						iI.TypeIcon = TypeVulnerability.Poison;
						break;
					case "psycho":
						iI.TypeIcon = TypeVulnerability.Psycho;
						break;
					case "tesla":
						iI.TypeIcon = TypeVulnerability.Tesla;
						break;
                    case "tank":
                        iI.TypeIcon = TypeVulnerability.Tank;
                        break;
                    case "rail":
                        iI.TypeIcon = TypeVulnerability.Rail;
                        break;
				}
				_stateIcons.Add(iI);
			}
		}

	}
	protected override void Init()
	{
		base.Init();
	}
	public void SetTransform(AIHumanBehaviour beh)
	{
		if (beh != null)
		{
			_point.gameObject.SetActive(true);
            _bossPosition = Utils.FindTransform(beh.transform, beh.Model.ColliderHeadName);
			// The point 0.5 units above the head collider is projected by the game camera into
			// screen pixels, then into UI-camera world space at the fixed UI depth.
			Vector3 pos = CameraRoot.UnityCamera.WorldToScreenPoint(new Vector3(_bossPosition.position.x, _bossPosition.position.y+0.5f , _bossPosition.position.z));
			Vector3 newPos = Singleton.UI.UICamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, (Constants.GUIDepth.UI + 2) * Constants.GUIDepth.ResMult));
			// The marker is raised by half the sprite's height, so its lower edge sits on the
			// projected point.
			_point.transform.position = newPos + Vector3.up * _point.height / 2f;

			if (_stateIcons != null && _stateIcons.Count > 0)
			{
				// All icons are hidden first; the else-if chain then shows at most one, taking the
				// first flag set in this order: gravity, flame, freeze, poison, psycho, stun,
				// antitank, rail.
				foreach (var item in _stateIcons)
				{
					item.Icon.gameObject.SetActive(false);
				}
				if (beh.AntiGravityVulnerability)
				{
					IconInfo ic = _stateIcons.Find((icn) => { return icn.TypeIcon == TypeVulnerability.Gravity; });
					if (ic != null)
					{
						ic.Icon.gameObject.SetActive(true);
					}
				}
				else if (beh.FlameVulnerability)
				{
					IconInfo ic = _stateIcons.Find((icn) => { return icn.TypeIcon == TypeVulnerability.Flame; });
					if (ic != null)
					{
						ic.Icon.gameObject.SetActive(true);
					}
				}
				else if (beh.FreezeVulnerability)
				{
					IconInfo ic = _stateIcons.Find((icn) => { return icn.TypeIcon == TypeVulnerability.Ice; });
					if (ic != null)
					{
						ic.Icon.gameObject.SetActive(true);
					}
				}
				else if (beh.PoisonVulnerability)
				{
					IconInfo ic = _stateIcons.Find((icn) => { return icn.TypeIcon == TypeVulnerability.Poison; });
					if (ic != null)
					{
						ic.Icon.gameObject.SetActive(true);
					}
				}
				else if (beh.PsychoVulnerability)
				{
					IconInfo ic = _stateIcons.Find((icn) => { return icn.TypeIcon == TypeVulnerability.Psycho; });
					if (ic != null)
					{
						ic.Icon.gameObject.SetActive(true);
					}
				}
				else if (beh.StunVulnerability)
				{
					IconInfo ic = _stateIcons.Find((icn) => { return icn.TypeIcon == TypeVulnerability.Tesla; });
					if (ic != null)
					{
						ic.Icon.gameObject.SetActive(true);
					}
				}
                else if (beh.AntitankVulnerability)
                {
                    IconInfo ic = _stateIcons.Find((icn) => { return icn.TypeIcon == TypeVulnerability.Tank; });
                    if (ic != null)
                    {
                        ic.Icon.gameObject.SetActive(true);
                    }
                }
                else if (beh.RailVulnerability)
                {
                    IconInfo ic = _stateIcons.Find((icn) => { return icn.TypeIcon == TypeVulnerability.Rail; });
                    if (ic != null)
                    {
                        ic.Icon.gameObject.SetActive(true);
                    }
                }
			  
			}
		}
		_point.gameObject.SetActive(beh != null);
	}

	/// <summary>
	/// This repeats the projection from SetTransform so the marker follows the head as either
	/// camera moves.
	/// </summary>
	private void Update()
	{
		if (_point != null && _bossPosition != null)
		{
			 Vector3 pos  = CameraRoot.UnityCamera.WorldToScreenPoint(new Vector3(_bossPosition.position.x, _bossPosition.position.y + 0.5f, _bossPosition.position.z));
			 Vector3 newPos = Singleton.UI.UICamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, (Constants.GUIDepth.UI + 2) * Constants.GUIDepth.ResMult));

			_point.transform.position = newPos + Vector3.up * _point.height / 2f;
		}
	}

    public override EHUDElementState Visibility
    {
    	set
    	{
    		// Active and Disabled both keep the marker enabled; only Hidden disables it.
    		if (!CheckNewVisibleState(value))
    			return;
    		switch (value)
    		{
    			case EHUDElementState.Active:
    				SetEnable(true);
    				break;
    			case EHUDElementState.Disabled:
    				SetEnable(true);
    				break;
    			case EHUDElementState.Hidden:
    				SetEnable(false);
    				break;
    		}
    		SaveVisibleState(value);
    	}
    }
}
