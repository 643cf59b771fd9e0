/*
 * Draws five weapon stat bars as fractions of per-group maxima and can overlay a green or red
 * difference against a second weapon. Init resolves the weapon's shop group and loads that group's
 * GUI maxima. It then reads bar geometry from the damage bar's background frame, sets every bar
 * and hides the colour overlay. CompareWith needs Init's stored weapon, maxima and geometry; it
 * shows the overlay and re-lays each stat through ManageStatBar.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Zenmetor.Localization;

public class ParametersHandler : MonoBehaviour
{
	private float _barMaxWidth;					// Max bar width from art
	private float _barMinWidth;					// Min bar width from art
	/// <summary>
	/// Fraction of the full width taken by the two end caps, e.g. caps totalling 30 in a 200-wide
	/// frame give 0.15. It is the floor for every bar fraction.
	/// </summary>
	private float _barMinWidthPercentage;				// _barMinWidth/_barMaxWidth
	
	private Transform _colorBars;
	private Vector3 _backgroundBarLocalPos = Vector3.zero;
	
	private PlayerWeaponData _weapon = null;
	
	private ShopConfigGroup _weaponShopGroup = null;
	private WeaponManager.WeaponGUIParameters _weaponGUIParameters = null;
	
    public ParametersHandler() {}

	
	public void Init(PlayerWeaponData weapon)
	{
		_weapon = weapon;
			
		// try get weapon group by weaponID
		// if weaponID is included to more than 1 group, try get group by current UI screen
		// if did not found group by screen get group by only weaponID from list
		
		ShopConfigGroup currentStoreGroup = null;
		// The store front container, if one exists, supplies the group currently on screen, which
		// decides between several groups holding the same weapon.
		CK2StoreFrontItemContainer container = FindObjectOfType(typeof(CK2StoreFrontItemContainer)) as CK2StoreFrontItemContainer;
		
		if (container != null)
		{
			currentStoreGroup = container.CurGroup;
		}

		if (currentStoreGroup != null)
		{
			List<ShopConfigGroup> groups = Singleton.WeaponManager.GetAllShopGroupsByWeaponId(_weapon.Id);
			
			_weaponShopGroup = groups.Find(group => group.id.Equals(currentStoreGroup.id));
		}

		// Falls back to the weapon id alone in three cases: there is no container, there is no
		// group on screen, or the on-screen group does not hold this weapon.
		if (_weaponShopGroup == null)
		{
			_weaponShopGroup = Singleton.WeaponManager.GetShopGroupByWeaponId(weapon.Id);
		}
		
		_weaponGUIParameters = Singleton.WeaponManager.GetWeaponGUIParametersByGroupID(_weaponShopGroup.id);
		

		CompositeFrame barCompositeFrame = transform.Find("Damage/Bar/Gray").GetComponent<CompositeFrame>();
		
		_backgroundBarLocalPos = barCompositeFrame.transform.localPosition;
		_barMaxWidth = barCompositeFrame.width;
		_barMinWidth = barCompositeFrame.left.width + barCompositeFrame.right.width;		
		// With an almost-zero frame width the fraction stays 0, so no floor applies.
		if (!Mathf.Approximately(_barMaxWidth, 0.0f))
		{
			_barMinWidthPercentage = _barMinWidth / _barMaxWidth;
		}

		CompositeProgressBar damageBar = transform.Find("Damage/Bar/Gray").GetComponent<CompositeProgressBar>();
		damageBar.SetValue(GetStatBarWidthPercentage(_weapon.GUIDamage, _weaponGUIParameters.MaxGUIDamage), _barMaxWidth);		
		SetLocalPosition(damageBar);
				
		CompositeProgressBar rangeBar = transform.Find("Range/Bar/Gray").GetComponent<CompositeProgressBar>();
		rangeBar.SetValue(GetStatBarWidthPercentage(_weapon.GUIRange, _weaponGUIParameters.MaxGUIRange), _barMaxWidth);		
		SetLocalPosition(rangeBar);
		
		CompositeProgressBar capacityBar = transform.Find("Capacity/Bar/Gray").GetComponent<CompositeProgressBar>();
		capacityBar.SetValue(GetStatBarWidthPercentage(_weapon.GUIClipSize, _weaponGUIParameters.MaxGUIClipSize), _barMaxWidth);
		SetLocalPosition(capacityBar);
		
		CompositeProgressBar fireRateBar = transform.Find("FireRate/Bar/Gray").GetComponent<CompositeProgressBar>();
		fireRateBar.SetValue(GetStatBarWidthPercentage(_weapon.GUIFireRate, _weaponGUIParameters.MaxGUIFireRate), _barMaxWidth);
		SetLocalPosition(fireRateBar);
		
		CompositeProgressBar accuracyBar = transform.Find("Accuracy/Bar/Gray").GetComponent<CompositeProgressBar>();
		accuracyBar.SetValue(GetStatBarWidthPercentage(_weapon.GUIAccuracy, _weaponGUIParameters.MaxGUIAccuracy), _barMaxWidth);
		SetLocalPosition(accuracyBar);
		
		_colorBars = transform.Find("ColorBars");
		_colorBars.gameObject.SetActive(false);
	}
	
	private float GetStatBarWidth(float stat, float maxStat)
	{
		float barWidth = _barMaxWidth * stat / maxStat;
		if (barWidth < _barMinWidth)
		{
			barWidth = _barMinWidth;
		}
		return barWidth;
	}
	
	private float GetStatBarWidthPercentage(float stat, float maxStat)
	{
		// Normalises the stat and floors it at the cap fraction, e.g. stat 5 of max 50 gives 0.1,
		// which is raised to 0.15 when the caps take 0.15.
		float barWidth = stat / maxStat;
		if (barWidth < _barMinWidthPercentage)
		{
			barWidth = _barMinWidthPercentage;
		}
		return barWidth;
	}	
	
	private void SetLocalPosition(CompositeProgressBar progressBar)
	{
		// Shifts the bar left by half the width it lacks, e.g. a 120-wide bar in a 200-wide frame
		// moves 40 left of the background. This keeps a centre-anchored bar's left edge on the
		// background's left edge.
		float xOffset = (_barMaxWidth - progressBar.width) / 2.0f;
		Vector3 localPos = _backgroundBarLocalPos - Vector3.right * xOffset;
		progressBar.transform.localPosition = localPos;		
	}

	
	public void CompareWith(PlayerWeaponData weapon)
	{
		ShopConfigGroup weaponShopGroup = Singleton.WeaponManager.GetShopGroupByWeaponId(weapon.Id);		
		
		// Both weapons are normalised by this handler's group maxima, so the two fractions share
		// one scale.
		_colorBars.gameObject.SetActive(true);
		ManageStatBar(GetStatBarWidthPercentage(_weapon.GUIDamage, _weaponGUIParameters.MaxGUIDamage),
			GetStatBarWidthPercentage(weapon.GUIDamage, _weaponGUIParameters.MaxGUIDamage),
			_colorBars.FindChild("DamageBar"), transform.FindChild("Damage/Bar/Gray"));

		ManageStatBar(GetStatBarWidthPercentage(_weapon.GUIRange, _weaponGUIParameters.MaxGUIRange),
			GetStatBarWidthPercentage(weapon.GUIRange, _weaponGUIParameters.MaxGUIRange),
			_colorBars.FindChild("RangeBar"), transform.FindChild("Range/Bar/Gray"));
			
		ManageStatBar(GetStatBarWidthPercentage(_weapon.GUIClipSize, _weaponGUIParameters.MaxGUIClipSize),
			GetStatBarWidthPercentage(weapon.GUIClipSize, _weaponGUIParameters.MaxGUIClipSize),
			_colorBars.FindChild("CapacityBar"), transform.FindChild("Capacity/Bar/Gray"));
					
		ManageStatBar(GetStatBarWidthPercentage(_weapon.GUIFireRate, _weaponGUIParameters.MaxGUIFireRate),
			GetStatBarWidthPercentage(weapon.GUIFireRate, _weaponGUIParameters.MaxGUIFireRate),
			_colorBars.FindChild("FireRateBar"), transform.FindChild("FireRate/Bar/Gray"));
		
		ManageStatBar(GetStatBarWidthPercentage(_weapon.GUIAccuracy, _weaponGUIParameters.MaxGUIAccuracy),
			GetStatBarWidthPercentage(weapon.GUIAccuracy, _weaponGUIParameters.MaxGUIAccuracy),
			_colorBars.FindChild("AccuracyBar"), transform.FindChild("Accuracy/Bar/Gray"));				
	}
	
	
	private void ManageStatBar(float width, float compareWith, Transform colorBar, Transform parentBar)
	{
		// Green and Red come from the stat's child under ColorBars; Gray comes from the stat's own
		// bar.
		ManageStatBar(width, compareWith, Utils.FindComponent<CompositeProgressBar>(colorBar, "Green"),
			Utils.FindComponent<CompositeProgressBar>(colorBar, "Red"), Utils.FindComponent<CompositeProgressBar>(parentBar, "Gray"));
	}
	
	private void ManageStatBar(float width, float compareWith, CompositeProgressBar green, CompositeProgressBar red, CompositeProgressBar gray)
	{
		green.gameObject.SetActive(false);
		red.gameObject.SetActive(false);
		if (width > compareWith)
		{
			// When this weapon is stronger, gray shrinks to the other weapon's fraction and green
			// covers the gap from there.
			gray.SetValue(compareWith, _barMaxWidth);
			SetLocalPosition(gray);
			green.gameObject.SetActive(true);
			
			// The gap is floored at the cap fraction and padded by half of it, e.g. 0.8 against
			// 0.5 with caps at 0.1 gives 0.3 + 0.05 = 0.35.
			float offset = _barMinWidthPercentage / 2.0f;
			float barPercentage = width - compareWith;
			
			if (barPercentage < _barMinWidthPercentage)
			{
				barPercentage = _barMinWidthPercentage;
			}
			
			green.SetValue(barPercentage + offset, _barMaxWidth);
			// Puts green's centre half of (gray width + green width − cap width) to the right of
			// gray's centre. With centred anchors, the two bars then overlap by half the cap
			// width.
			float MaxleftPos = gray.transform.localPosition.x + (gray.width + green.width - _barMinWidth) / 2.0f;
			Vector3 greenPos = green.transform.localPosition;
			green.transform.localPosition = new Vector3(MaxleftPos, greenPos.y, greenPos.z);
		}
		else if (compareWith > width)
		{
			// When the other weapon is stronger, gray is left as it is and red covers the gap,
			// sized and placed the same way as green.
			red.gameObject.SetActive(true);
			float offset = _barMinWidthPercentage / 2.0f;
			float barPercentage = compareWith - width;
			
			if (barPercentage < _barMinWidthPercentage)
			{
				barPercentage = _barMinWidthPercentage;
			}
			
			red.SetValue(barPercentage + offset, _barMaxWidth);
			float MaxleftPos = gray.transform.localPosition.x + (gray.width + red.width - _barMinWidth) / 2.0f;
			Vector3 redPos = red.transform.localPosition;
			red.transform.localPosition = new Vector3(MaxleftPos, redPos.y, redPos.z);
		}
	}	
}
