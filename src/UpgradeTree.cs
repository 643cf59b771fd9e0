/*
 * Builds an interactive upgrade tree under this transform from an UpgradeData grid. It spawns a
 * button per point and a line to each non-start point's parent, and records controller mappings
 * between neighbouring points. Clicking a point highlights it, shows its text and, when the point
 * can be bought, spawns a buy button under the given offset. Buying withdraws funds, saves the
 * point through the screen and reselects it. InitTree must run first, because every other method
 * reads the upgrade data, screen and info text it caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;

public class UpgradeTree : MonoBehaviour
{
	/// <summary>
	/// Local extent of the grid; InitTree divides these by the table's cell counts to get the size
	/// of one cell.
	/// </summary>
	public float Height = 10f;
	public float Width = 20f;

	/// <summary>
	/// Path prefix only; each point appends its Type and ".prefab" to pick a per-type prefab.
	/// </summary>
	const string UPGRADE_POINT_PREFAB = "Assets/Resources/GUI/Prefabs/Upgrade/UpgradePoints/UpgradePoint";
	const string UPGRADE_LINE_PREFAB = "Assets/Resources/GUI/Prefabs/Upgrade/UpgradeLine.prefab";
	const string UPGRADE_BUYBUTTON_PREFAB = "Assets/Resources/GUI/Prefabs/Upgrade/UpgradeBuyButton.prefab";

	/// <summary>
	/// Parent of the spawned buy button; EnableBuyButton destroys its first child before spawning a
	/// new one.
	/// </summary>
	private Transform _buyButtonOffset;
	/// <summary>
	/// Plane object whose material currently has POINT_ACTIVE_ENABLED; BlinkEnable switches it back
	/// to disabled before highlighting another.
	/// </summary>
	private GameObject _lastActive;
	private UpgradeData _upgrade;
	private UpgradeScreen _screen;
	/// <summary>
	/// Compared on each click so that repeat clicks on the same point don't rebuild the buy button;
	/// its name equals the point's StringPosition, which EnablePointAfterBuy and
	/// SelectedFirstUpgradePoint rely on.
	/// </summary>
	private UIButton _lastPressedButton;
	private SpriteText _pointInfoText;

	/// <summary>
	/// Line materials created lazily from the first line instance and shared by all lines: white
	/// for purchased points, grey for the rest.
	/// </summary>
	private Material _passedMaterial;
	private Material _passiveMaterial;

	/// <summary>
	/// Elements are keyed by point StringPosition, plus "BuyButton" while a buy button exists; the
	/// elements and _mappingInfo are parsed together into this list.
	/// </summary>
	private List<BaseControlledElement> _controlledElementsOnTree;
	private List<ControllerManager.MappingInfo> _mappingInfo;
	private List<StringControlledElement> _listControlledElement;

	/// <summary>
	/// Templates looked up by CurrentIndex: "Click" supplies the action for each point's own
	/// mapping, and "BuyButton" is copied so action A reaches the buy button.
	/// </summary>
	readonly List<ControllerManager.MappingInfo> _standardMappingInfo = new List<ControllerManager.MappingInfo>() { 
		new ControllerManager.MappingInfo(ControlledActions.ActionType.None, ControlledActions.ActionState.Down, "Click", "Click"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "BuyButton", "BuyButton"),
	};

	/// <summary>
	/// Preconditions: the screen needs an "UpgradeInfo" descendant with a SpriteText, and
	/// UpgradedItems must be non-null for the count check below.
	/// </summary>
	public void InitTree(UpgradeData upgrade, Transform buyButtonOffset, UpgradeScreen screen)
	{
		_mappingInfo = new List<ControllerManager.MappingInfo>();
		_listControlledElement = new List<StringControlledElement>();
		ControllerManager.MappingInfo map = _standardMappingInfo.Find(delegate(ControllerManager.MappingInfo m)
		{
			return m.CurrentIndex == "BuyButton";
		});
		if (map != null)
		{
			_mappingInfo.Add(map);
		}

		_upgrade = upgrade;
		_screen = screen;
		_pointInfoText = Utils.FindTransform(screen.transform, "UpgradeInfo")
								.gameObject
								.GetComponentInChildren<SpriteText>();

		// Prompts for a choice while fewer points are purchased than exist, otherwise clears the
		// text.
		if (_pointInfoText.Text != null)
		{
			if (_upgrade.UpgradePoints.Count > _screen.UpgradedItems.Count)
				_pointInfoText.Text = Strings.GetString("CHOOSE NEXT UPGRADE");
			else
				_pointInfoText.Text = string.Empty;
		}
		// Null target clears any highlight without setting a new one.
		BlinkEnable(false, null);

		_buyButtonOffset = buyButtonOffset;
		// Starts with no buy button; the disabled path also resets the info prompt.
		EnableBuyButton(false);

		// Example: Width 20, TableWidth 4 gives stepX 5; Height 10, TableHeight 5 gives stepY -2,
		// negative so rows go downward.
		float stepX = Width / upgrade.TableWidth;
		float stepY = -Height / upgrade.TableHeight;
		UnityEngine.Object point = null;
		UnityEngine.Object line = null;
		// With a campaign the prefab comes from its cache; otherwise each instance is loaded by
		// path.
		if (MapFlowScript.Campaign != null)
		{
			line = MapFlowScript.Campaign.GetPrefabFromCache(UPGRADE_LINE_PREFAB);
		}

		// Positions of all points that have a button; they form the "upgradeList" list mapping.
		List<string> new_indexes = new List<string>();
		for (int i = 0; i < upgrade.UpgradePoints.Count; i++)
		{
			UpgradePoint upgradePoint = upgrade.UpgradePoints[i];
			if (MapFlowScript.Campaign != null)
				point = MapFlowScript.Campaign.GetPrefabFromCache(UPGRADE_POINT_PREFAB + upgradePoint.Type + ".prefab");

			GameObject pointGO = null;
			if (point != null)
			{
				pointGO = Instantiate(point) as GameObject;
			}
			else
			{
				pointGO = Utils.LoadAndInstantiateAssetByPath(UPGRADE_POINT_PREFAB + upgradePoint.Type + ".prefab");
			}
			Utils.SetLayerToRenderers(pointGO, Const.GUILayer);

			pointGO.transform.parent = transform;
			// Positions are 1-based and centred in their cell, with y counted up from the bottom
			// row. With stepX 5 and Width 20, x 1 gives -7.5 and x 4 gives 7.5. With TableHeight 5
			// and stepY -2, y 5 gives -1 and y 1 gives -9.
			pointGO.transform.localPosition = new Vector3(((upgradePoint.Position.x - 1) * stepX) + (stepX / 2) - (Width / 2),
														 ((upgrade.TableHeight - upgradePoint.Position.y) * stepY) + (stepY / 2), 0);

			UIButton button = pointGO.GetComponentInChildren<UIButton>();
			if (button != null)
			{
				Renderer planeRenderer = Utils.FindTransform(button.transform, "Plane").renderer;
				// The material is cloned so that hole flags and state set on this point don't
				// change other points sharing the prefab material; all holes start closed.
				planeRenderer.sharedMaterial = Instantiate(planeRenderer.sharedMaterial) as Material;
				planeRenderer.sharedMaterial.SetFloat("_UpHole", 0);
				planeRenderer.sharedMaterial.SetFloat("_DownHole", 0);
				planeRenderer.sharedMaterial.SetFloat("_RightHole", 0);
				planeRenderer.sharedMaterial.SetFloat("_LeftHole", 0);
				_screen.SetUpgradeButtonState(planeRenderer, UpgradeScreen.UpgradeButtonStates.NULL);

				// Renamed so points and their lines can be found by position string.
				button.name = upgradePoint.StringPosition;
				UpgradePoint currentPoint = upgradePoint;
				// Read once before any click, so each click restores the original size before
				// TextScale refits the new text.
				float infoTextMaxSize = _pointInfoText.characterSize;
				GUIUtils.HookButton(button, delegate
				{
					BlinkEnable(true, Utils.FindTransform(button.transform, "Plane").gameObject);

					if (_lastPressedButton != button)
					{
						// The buy button is enabled only when the parent is purchased or this is
						// the start point, and this point is not yet purchased; otherwise the
						// existing button is just removed.
						SetBuyButton(
							currentPoint,
							pointGO.transform,
							(_screen.UpgradedItems.Find(delegate(string s) { return s == currentPoint.StringParentPosition; }) != null
								|| currentPoint.StringPosition == upgrade.StringStartPosition)
							&& _screen.UpgradedItems.Find(delegate(string s) { return s == currentPoint.StringPosition; }) == null);

						_lastPressedButton = button;
						// Makes this point the first element and the list start, so controller
						// focus stays on it after the rebuild.
						SelectOnControllerPoint(currentPoint.StringPosition);
					}

					if (_pointInfoText.Text != null)
					{
						string text = Strings.GetString(currentPoint.UpgradeText);
						// The value is formatted in only when a placeholder exists and the value
						// is non-zero; with value 0 the template text is shown as is.
						if (text.Contains("{0}") && currentPoint.UpgradeValue != 0)
							_pointInfoText.Text = string.Format(text, currentPoint.UpgradeValue);
						else
							_pointInfoText.Text = text;

						_pointInfoText.SetCharacterSize(infoTextMaxSize);
						_pointInfoText.GetComponent<TextScale>().Scale();
					}
				});

				// Initial look: PASSED if this position is already purchased, else PASSIVE.
				if (_screen.UpgradedItems != null
					&& _screen.UpgradedItems.Find(delegate(string s) { return s == currentPoint.StringPosition; }) != null)
				{
					_screen.SetUpgradeButtonState(planeRenderer, UpgradeScreen.UpgradeButtonStates.PASSED);
				}
				else
				{
					_screen.SetUpgradeButtonState(planeRenderer, UpgradeScreen.UpgradeButtonStates.PASSIVE);
				}

				// w is the target on-screen height (60% of row height) and h the resulting width.
				// Example: stepY -2, stepX 5, button 100x50 gives w 1.2, h 2.4, below 5, so scale
				// 0.024. If h reaches stepX, the width is capped at 60% of the column and the
				// height is recomputed.
				float w = -stepY * 0.6f;
				float h = ((w * button.width) / button.height);
				if (h >= stepX)
				{
					h = stepX * 0.6f;
					w = (h * button.height) / button.width;
				}

				button.transform.localScale = Vector3.one * (w / button.height);

				// Holes open toward each child and the parent; a missing parent comes back null
				// and SetPointHoles ignores it.
				List<UpgradePoint> childUpgrades = _upgrade.UpgradePoints.FindAll(delegate(UpgradePoint point1) { return point1.StringParentPosition == upgradePoint.StringPosition; });
				foreach (var temp in childUpgrades)
				{
					SetPointHoles(currentPoint, temp, planeRenderer);
				}

				UpgradePoint parentUpgrade = _upgrade.UpgradePoints.Find(delegate(UpgradePoint point1) { return point1.StringPosition == upgradePoint.StringParentPosition; });
				SetPointHoles(currentPoint, parentUpgrade, planeRenderer);

				//standard mapping to this element
				ControllerManager.MappingInfo clickStandardMap = _standardMappingInfo.Find(delegate(ControllerManager.MappingInfo stnd) { return stnd.CurrentIndex == "Click"; });
				// Falls back to A/Down when the Click template is missing; the index and the
				// target are both this point.
				_mappingInfo.Add(new ControllerManager.MappingInfo(clickStandardMap != null ? clickStandardMap.Type : ControlledActions.ActionType.A,
																	clickStandardMap != null ? clickStandardMap.State : ControlledActions.ActionState.Down,
																	currentPoint.StringPosition,
																	currentPoint.StringPosition));
				//mapping to other element
				if (currentPoint.StringPosition != _upgrade.StringStartPosition)
				{
					ControlledActions.ActionType type = ControlledActions.ActionType.None;
					if (currentPoint.Position.x != currentPoint.ParentPosition.x)
					{
						if (currentPoint.Position.x > currentPoint.ParentPosition.x)
							type = ControlledActions.ActionType.Right;
						else
							type = ControlledActions.ActionType.Left;
					}
					else
					{
						if (currentPoint.Position.y > currentPoint.ParentPosition.y)
							type = ControlledActions.ActionType.Up;
						else
							type = ControlledActions.ActionType.Down;
					}

					_mappingInfo.Add(new ControllerManager.MappingInfo(type,
																		ControlledActions.ActionState.Down,
																		currentPoint.StringParentPosition,
																		currentPoint.StringPosition));

					_mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.GetInverseDirectionType(type),
																		ControlledActions.ActionState.Down,
																		currentPoint.StringPosition,
																		currentPoint.StringParentPosition));
				}

				//!tree elements
				StringControlledElement elm = new StringControlledElement(currentPoint.StringPosition, button);
				if (elm != null)
				{
					_listControlledElement.Add(elm);
					//indexes for ListMappingInfo
					new_indexes.Add(elm.Index);
				}
			}

			// Lines are made for every non-start point, even one whose prefab had no button.
			if (!string.Equals(upgradePoint.StringPosition, _upgrade.StringStartPosition))
			{
				GameObject lineGO = null;
				if (line != null)
				{
					lineGO = Instantiate(line) as GameObject;
				}
				else
				{
					lineGO = Utils.LoadAndInstantiateAssetByPath(UPGRADE_LINE_PREFAB);
				}

				if (_passedMaterial == null)
				{
					_passedMaterial = Instantiate(lineGO.renderer.sharedMaterial) as Material;
					_passedMaterial.SetColor("_Color", Color.white);
				}
				if (_passiveMaterial == null)
				{
					_passiveMaterial = Instantiate(lineGO.renderer.sharedMaterial) as Material;
					_passiveMaterial.SetColor("_Color", new Color(0.7f, 0.7f, 0.7f));
				}

				// Lines sit at depth 1, while points sit at 0.
				Vector3 pos = new Vector3(((upgradePoint.Position.x - 1) * stepX) + (stepX / 2) - (Width / 2),
												    (upgrade.TableHeight - upgradePoint.Position.y) * stepY + (stepY / 2), 1);
				Vector3 parentPos = new Vector3(((upgradePoint.ParentPosition.x - 1) * stepX) + (stepX / 2) - (Width / 2),
												    (upgrade.TableHeight - upgradePoint.ParentPosition.y) * stepY + (stepY / 2), 1);


				// The line is centred between point and parent, then stretched along one axis to
				// their distance.
				Vector3 middle = parentPos + (pos - parentPos) / 2;

				lineGO.transform.parent = transform;
				lineGO.transform.localPosition = middle;
				lineGO.name = string.Format("Line({0})", upgradePoint.StringPosition);

				float scaleMult = 1;
				if (_screen.UpgradedItems != null 
					&& _screen.UpgradedItems.Find(delegate(string s) { return s == upgradePoint.StringPosition; }) != null)
				{
					// Purchased links are drawn twice as thick in the white material, matching
					// what EnablePointAfterBuy does after a purchase.
					scaleMult = 2;
					lineGO.renderer.sharedMaterial = _passedMaterial;
				}
				else
				{
					lineGO.renderer.sharedMaterial = _passiveMaterial;
				}

				// A same-column link is turned 90 degrees and scaled by the vertical gap; e.g.
				// child y 2 and parent y 1 with stepY -2 differ by 2 units.
				if (Mathf.Abs(upgradePoint.Position.x - upgradePoint.ParentPosition.x) < 0.1f)//just round float fields
				{
					lineGO.transform.RotateAround(Vector3.forward, (float)(Math.PI / 2));
					lineGO.transform.localScale = new Vector3(pos.y - parentPos.y,
													lineGO.transform.localScale.y * scaleMult,
													lineGO.transform.localScale.z);
				}
				else
				{
					lineGO.transform.localScale = new Vector3(pos.x - parentPos.x,
													lineGO.transform.localScale.y * scaleMult,
													lineGO.transform.localScale.z);
				}
			}
		}

		// The list mapping opens on the first point that can still be bought.
		if (new_indexes.Count > 0)
		{
			_mappingInfo.Add(
				new ControllerManager.ListMappingInfo(
					"upgradeList", new_indexes, true, FindFirstNotUpgradedPoint()));
		}

		// With no buttons, _controlledElementsOnTree keeps its previous value.
		if (_listControlledElement != null && _listControlledElement.Count > 0)
		{
			_controlledElementsOnTree = ControllerManager.ParseListToControlledElements(_listControlledElement, _mappingInfo);
		}

		// Label text depends on whether the upgradeable item is armor.
		Transform start = Utils.FindTransform(transform, "StartUpgrade");
		if (start != null)
		{
			SpriteText text = Utils.FindComponent<SpriteText>(start, "Text");
			if (text != null)
			{
				if (_screen.UpgradeableShopItem is ArmorShopItem)
					text.Text = Strings.GetString("ARMOR RESEARCH");
				else
					text.Text = Strings.GetString("WEAPON RESEARCH");
				TextScale script = text.GetComponent<TextScale>();
				if (script != null)
				{
					script.Scale();
				}
			}
		}

		// Called last, after the controlled elements are built.
		_screen.InitControlledButtons();
	}

	/// <summary>
	/// Returns the start position when nothing is purchased. Otherwise it returns the purchasable
	/// point with the smallest column, meaning its parent is bought and it is not, and ties keep
	/// the earlier list entry. If none qualifies it still returns the start; minRow begins past the
	/// widest column so any point can win.
	/// </summary>
	string FindFirstNotUpgradedPoint()
	{
		string curPos = _upgrade.StringStartPosition;
		if (_screen.UpgradedItems != null && _screen.UpgradedItems.Count > 0)
		{
			float minRow = _upgrade.TableWidth + 1;

			for(int i = 0; i < _upgrade.UpgradePoints.Count; i ++)
			{
				UpgradePoint point = _upgrade.UpgradePoints[i];
				if (_screen.UpgradedItems.Find(delegate(string s) { return s == point.StringPosition; }) == null &&
					_screen.UpgradedItems.Find(delegate(string s) { return s == point.StringParentPosition; }) != null &&
					minRow > point.Position.x)
				{
					minRow = point.Position.x;
					curPos = point.StringPosition;
				}
			}
		}

		return curPos;
	}

	/// <summary>
	/// Moves the element to the front, points the list mapping's StartElement at it, then reparses.
	/// Parsing must come before InitControlledButtons and ForcedRemapping so they see the new
	/// order.
	/// </summary>
	private void SelectOnControllerPoint(string point)
	{
		if (_listControlledElement != null && _listControlledElement.Count > 0)
		{
			StringControlledElement sce = _listControlledElement.Find(delegate(StringControlledElement elm) { return elm.Index == point; });
			if (sce != null)
			{
				_listControlledElement.Remove(sce);
				_listControlledElement.InsertRange(0, new List<StringControlledElement>() { sce });
			}

			ControllerManager.ListMappingInfo listInfo = _mappingInfo.Find(delegate(ControllerManager.MappingInfo elm) { return elm.CurrentIndex == "upgradeList"; })
														as ControllerManager.ListMappingInfo;
			if (listInfo != null)
			{
				// Removing and re-adding moves the list mapping to the end of _mappingInfo.
				_mappingInfo.Remove(listInfo);
				listInfo.StartElement = point;

				_mappingInfo.Add(listInfo);
			}

			_controlledElementsOnTree = ControllerManager.ParseListToControlledElements(_listControlledElement, _mappingInfo);
			_screen.InitControlledButtons();
			Singleton.ControllerManager.ForcedRemapping();
		}
	}

	/// <summary>
	/// Only opens holes and never closes them; a neighbour offset on both axes opens two.
	/// </summary>
	private void SetPointHoles(UpgradePoint current, UpgradePoint near, Renderer render)
	{
		if (current != null && near != null && render != null)
		{
			if (near.Position.y > current.Position.y)
			{
				render.sharedMaterial.SetFloat("_UpHole", 1);
			}
			if (near.Position.y < current.Position.y)
			{
				render.sharedMaterial.SetFloat("_DownHole", 1);
			}
			if (near.Position.x > current.Position.x)
			{
				render.sharedMaterial.SetFloat("_RightHole", 1);
			}
			if (near.Position.x < current.Position.x)
			{
				render.sharedMaterial.SetFloat("_LeftHole", 1);
			}
		}
	}

	/// <summary>
	/// Materials were cloned per point in InitTree, so keyword swaps affect only that point's
	/// plane.
	/// </summary>
	private void BlinkEnable(bool enable, GameObject gameObject)
	{
		if (_lastActive != null)
		{
			List<string> keywords = new List<string>(_lastActive.renderer.sharedMaterial.shaderKeywords);
			keywords.Add("POINT_ACTIVE_DISABLED");
			keywords.Remove("POINT_ACTIVE_ENABLED");
			_lastActive.renderer.sharedMaterial.shaderKeywords = keywords.ToArray();
		}

		_lastActive = gameObject;

		if (gameObject != null)
		{
			List<string> keywords = new List<string>(gameObject.renderer.sharedMaterial.shaderKeywords);
			keywords.Add("POINT_ACTIVE_ENABLED");
			keywords.Remove("POINT_ACTIVE_DISABLED");

			gameObject.renderer.sharedMaterial.shaderKeywords = keywords.ToArray();
		}
	}

	/// <summary>
	/// Rebuilds the buy button for a point and prices it from that point; with enable false the old
	/// button is only removed.
	/// </summary>
	private void SetBuyButton(UpgradePoint point, Transform pos, bool enable)
	{

		BuyEquipEquippedHandler buyButton = EnableBuyButton(enable);
		if (buyButton != null)
		{
			UpgradesShopItem baseConfigItem = Singleton.ShopData.shopConfig.FindItemById("upgrades") as UpgradesShopItem;
			// A clone, so per-point prices don't change the shared config item.
			UpgradesShopItem buyItem = baseConfigItem.Clone() as UpgradesShopItem;
			buyItem.price = point.Price;
			// A normal sale copies both price and flag; an additional-price sale sets only the
			// flag.
			if (point.IsOnSale())
			{
				buyItem.salePrice = point.SalePrice;
				buyItem.isOnSale = point.OnSale;
			}

			if (point.IsAdditionalPriceOnSale())
			{
				buyItem.isOnSale = point.OnSale;
			}
			buyItem.currency = point.Currency;
			buyItem.count = 1;
			buyItem.UpgradeableItem = _screen.UpgradeableShopItem;
			buyButton.Init(buyItem);
			buyButton.BuyButtonDelegate = delegate()
			{
				Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
				// Ordinary points are paid for directly, while breakthrough points open an attempt
				// popup instead.
				if (point.Type != UpgradePointTypes.BREAKTHROUGH)
				{
					if (buyItem.WithDrawFunds())
					{
						_screen.SaveUpgradePoint(point.StringPosition);
						_screen.UpgradeableShopItem.Upgrade();

						string huStr = string.Empty;
						switch(point.Type)
						{
							case UpgradePointTypes.PARAM1:
								huStr = "GROUP1";
								break;
							case UpgradePointTypes.PARAM2:
								huStr = "GROUP2";
								break;
							case UpgradePointTypes.PARAM3:
								huStr = "GROUP3";
								break;
							case UpgradePointTypes.PARAM4:
								huStr = "GROUP4";
								break;
							case UpgradePointTypes.UNIQUE:
								huStr = "GROUP4";
								break;
						}

						// The reported price is the sale price when on sale, e.g. price 100 with
						// salePrice 80 reports 80.
						int priceToPay = buyItem.price;
						if (buyItem.IsOnSale() && buyItem.salePrice != null)
							priceToPay = (int)buyItem.salePrice;

						GameAnalyticsKontagent.SuccessPurchasedUpgradeNodeWithMissionID(_screen.UpgradeableShopItem.id, huStr, priceToPay, point.StringPosition);
						GameAnalyticsKontagent.SuccessPurchasedUpgradeNodeWithPointPosition(_screen.UpgradeableShopItem.id, huStr, priceToPay, point.StringPosition);
					}

					if (_screen.UpgradeableShopItem is ArmorShopItem)
						Singleton.AchievementsManager.ArmorUpgrade(false);
					else
						Singleton.AchievementsManager.BureauWeaponUpgrade(false);
				}
				else
				{
					PopupManager.CreateAttemptUpgradesWindow(AttemptPopupState.START, point, null, _screen);
				}

				// Reselecting rebuilds the controller list after the purchase or popup.
				SelectOnControllerPoint(point.StringPosition);
			};

			// Breakthrough buttons lose their price visuals and show a sale badge only when a sale
			// applies.
			if (point.Type == UpgradePointTypes.BREAKTHROUGH)
			{
				Transform bg = Utils.FindTransform(buyButton.transform, "BackgroundPrice");
				Transform price = Utils.FindTransform(buyButton.transform, "PriceParent");
				Transform oldprice = Utils.FindTransform(buyButton.transform, "OldPriceParent");
				if (bg != null)
					Destroy(bg.gameObject);

				if (price != null)
				{
					Destroy(price.gameObject);
				}
				if (oldprice != null)
					Destroy(oldprice.gameObject);
				
				if (point.IsOnSale() || point.IsAdditionalPriceOnSale())
				{
					List<ShopConfigItem> itemList = new List<ShopConfigItem>();
					GameObject obj = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/SaleBadgeButtonNormal.prefab");
					Utils.SetLayerToRenderers(obj, Const.GUILayer);
					SaleBadgeButtonHandler saleBadge = obj.GetComponentInChildren<SaleBadgeButtonHandler>();
					if (saleBadge != null)
					{
						itemList.Add(_screen.UpgradeableShopItem);
						saleBadge.Init(itemList);
					}

					obj.transform.parent = Utils.FindTransform(buyButton.transform, "BadgeOffset");
					obj.transform.localPosition = Vector3.zero;
					obj.transform.localScale = Vector3.one * 0.5f;
				}
			}
			else
			{
				LocalizationComponent[] localizations = buyButton.GetComponentsInChildren<LocalizationComponent>(true);
				foreach (LocalizationComponent localization in localizations)
				{
					localization.SetString("BUY");
				}
			}

			// Registered as "BuyButton" to match the mapping copied in InitTree; EnableBuyButton
			// removes it on every call.
			if (_listControlledElement != null)
			{
				_listControlledElement.Add(new StringControlledElement("BuyButton", buyButton.BuyButton));
			}
		}
	}

	public List<BaseControlledElement> ControlledElementsOnTree
	{
		get { return _controlledElementsOnTree; }
	}

	/// <summary>
	/// Finishes a purchase visually: the last pressed point becomes PASSED, its line thickens and
	/// turns white, and the buy button and highlight are removed.
	/// </summary>
	public void EnablePointAfterBuy()
	{
		if (_lastPressedButton != null)
		{
			_screen.SetUpgradeButtonState(Utils.FindTransform(_lastPressedButton.transform, "Plane").renderer, UpgradeScreen.UpgradeButtonStates.PASSED);
		}

		for (int i = 0; i < this.transform.childCount; i++)
		{
			Transform child = this.transform.GetChild(i);
			if (string.Equals(child.name, string.Format("Line({0})", _lastPressedButton.name)))
			{
				child.transform.localScale = new Vector3(child.transform.localScale.x,
													child.transform.localScale.y * 2,
													child.transform.localScale.z);
				if (_passedMaterial != null)
				{
					child.renderer.sharedMaterial = _passedMaterial;
				}
			}
		}
		EnableBuyButton(false);
		BlinkEnable(true, null);
	}

	/// <summary>
	/// Returns the buy button offset only while the start point is the selected one, else null.
	/// </summary>
	public Transform SelectedFirstUpgradePoint()
	{
		if (_lastPressedButton == null)
			return null;

		if (!string.Equals(_lastPressedButton.name, _upgrade.StringStartPosition))
		{
			return null;
		}

		return _buyButtonOffset;
	}

	/// <summary>
	/// Each call destroys the current button and drops its controlled element. It returns the new
	/// handler when enabled, and null when disabled or without an offset.
	/// </summary>
	BuyEquipEquippedHandler EnableBuyButton(bool enable)
	{
		BuyEquipEquippedHandler buyButton = null;
		if (_buyButtonOffset != null)
		{
			if (_buyButtonOffset.childCount > 0)
			{
				Destroy(_buyButtonOffset.GetChild(0).gameObject);
			}

			if (_listControlledElement != null)
			{
				_listControlledElement.RemoveAll(delegate(StringControlledElement elm) { return elm.Index == "BuyButton"; });
			}

			if (enable)
			{
				GameObject buyButtonObj = null;
				if (MapFlowScript.Campaign != null)
				{
					buyButtonObj = Instantiate(MapFlowScript.Campaign.GetPrefabFromCache(UPGRADE_BUYBUTTON_PREFAB)) as GameObject;
				}
				else
				{
					buyButtonObj = Utils.LoadAndInstantiateAssetByPath(UPGRADE_BUYBUTTON_PREFAB);
				}
				buyButtonObj.transform.parent = _buyButtonOffset;
				buyButtonObj.transform.localPosition = Vector3.zero;

				buyButton = buyButtonObj.GetComponent<BuyEquipEquippedHandler>();
			}
			else
			{
				if (_pointInfoText.Text != null)
				{
					if (_upgrade.UpgradePoints.Count > _screen.UpgradedItems.Count)
						_pointInfoText.Text = Strings.GetString("CHOOSE NEXT UPGRADE");
					else
						_pointInfoText.Text = string.Empty;
				}
			}
		}
		return buyButton;
	}

	/// <summary>
	/// The start point's button carries the start position as its name, so it is found by that
	/// name.
	/// </summary>
	public Transform GetFistPointPosition()
	{
		return Utils.FindTransform(this.transform, _upgrade.StringStartPosition);
	}
}
