/*
 * Drives a breakthrough popup for an upgrade point that runs in two phases. In the UPGRADE state,
 * Init builds the attempt panel: a buy handler for the point's base price, plus increase and
 * decrease buttons. Update turns those buttons into an extra amount that steps up faster the
 * longer a button is held, clamped to the additional price. SetCosts redraws the amount, total,
 * chance bar and centered price row whenever that amount changes. The buy handler's delegate
 * withdraws funds, rolls against a chance interpolated from the extra amount, and opens a second
 * instance in the SUCCESS or FAILED state with this one as its parent. Each instance hides a blank
 * PopupWindow and hands its buttons to it as controller-driven elements.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupAttemptUpgrades : MonoBehaviour {

	/// <summary>
	/// Set from Init; result instances receive the attempt instance here, and their buttons and
	/// on-close delegate close it too.
	/// </summary>
	protected PopupAttemptUpgrades _parentPopup;
	/// <summary>
	/// Blank window created in Init and hidden by zero scale; it supplies the position, the
	/// controller element list and the Close that ClosePopup calls.
	/// </summary>
	protected PopupWindow _mainPopup;
	/// <summary>
	/// Kept so SetCosts can read the undiscounted additional price.
	/// </summary>
	protected UpgradePoint _point;

	protected SpriteText _payText;
	protected TextScale _payTextScale;
	protected PackedSprite _payTextIcon;
	protected Transform _additionalCost;
	protected SpriteText _additionalCostText;
	protected SpriteText _resultText;
	protected SpriteText _oldPriceText;
	protected SpriteText _plusText;
	protected Transform _priceParentTransform;
	protected Transform _oldPriceParentTransform;
	protected Transform _chanceBar;
	
	/// <summary>
	/// Template copy carrying this point's price, sale price and currency; stays null outside the
	/// UPGRADE state or when no buy handler is found.
	/// </summary>
	protected UpgradesShopItem _item = null;
	
	/// <summary>
	/// Extra amount the player adds, kept by Update between 0 and _additionalPrice inclusive.
	/// </summary>
	protected int _currentAdditionalMoney = 0;
	/// <summary>
	/// Extra amount that gives the maximum chance: the sale additional price when that is on sale,
	/// else the regular one; it is the divisor in both chance formulas.
	/// </summary>
	protected int _additionalPrice;
	protected int _oldPrice;
	protected bool _additionalPriceSale = false;
	protected bool _priceSale = false;

	/// <summary>
	/// _priceWidth is the width of the base price block; _realWidth adds the visible extra-cost
	/// text so the whole row can be centered on 0.
	/// </summary>
	protected float _priceWidth = 0;
	protected float _realWidth = 0;

	/// <summary>
	/// Chance bar shader range: the _Percent value shown at zero extra amount and at the full
	/// additional price.
	/// </summary>
	public float MinChancePosition = 0.1f;
	public float MaxChancePosition = 0.9f;
	/// <summary>
	/// Multiplier on how fast held-button steps compound in Update.
	/// </summary>
	public float ChangeSpeed = 1.0f;
	
	/// <summary>
	/// Set while the increase or decrease button is held, cleared on tap or release.
	/// </summary>
	protected bool _increaseChance;
	protected bool _decreaseChance;
	/// <summary>
	/// Time of the last step, shared by both directions, so at most one step happens per 0.09
	/// seconds.
	/// </summary>
	protected float _lastTimePressButton;
	/// <summary>
	/// Last amount pushed to the UI; Update calls SetCosts only when it differs.
	/// </summary>
	private int _visibleAdditionalCost;
	/// <summary>
	/// Accumulated step size while a button is held; reset to 0 on release.
	/// </summary>
	private float _additionalSpeed;

	/// <summary>
	/// Controller bindings: B closes, held Left and Right step the amount, and A triggers the
	/// result button or the attempt button. The names match those Init gives to
	/// StringControlledElement.
	/// </summary>
	private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>()
	{
		new ControllerManager.MappingInfo(ControlledActions.ActionType.B, ControlledActions.ActionState.Down, "CloseButton", "CloseButton"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.Right, ControlledActions.ActionState.Press, "IncreaseButton", "IncreaseButton"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.Left, ControlledActions.ActionState.Press, "DecreaseButton", "DecreaseButton"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "GetItButton", "GetItButton"),
		new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "AttemptButton", "AttemptButton")
	};


	/// <summary>
	/// popupState chooses which of the Attempt and GetItOrTryAgain panels survives, and the other
	/// is destroyed. parentPopup is used only by the result states; screen supplies the item being
	/// upgraded and saves the point on success.
	/// </summary>
	public void Init( AttemptPopupState popupState, UpgradePoint point, PopupAttemptUpgrades parentPopup, UpgradeScreen screen )
	{
		WeaponShopItem weap = Singleton.ShopData.FindWeaponItemByGameId(0);
		_parentPopup = parentPopup;
		_point = point;
		Transform offset = base.transform.FindChild("Offset");
		Transform attempt = offset.FindChild("Attempt");
		Transform attemptResult = offset.FindChild("GetItOrTryAgain");
		//buy/upgrade button texts part
		SpriteText title = offset.FindChild("TitleMain").GetComponent<SpriteText>();
		
		List<StringControlledElement> topElements = new List<StringControlledElement>();
		
		// Created with empty texts and stripped of currency, OK and close buttons; this
		// component's own prefab supplies all visible content.
		_mainPopup = PopupManager.CreatePopupWindow(string.Empty, string.Empty, false);
		_mainPopup.RemoveCurrency();
		_mainPopup.RemoveOKButton();
		_mainPopup.RemoveCloseButton();
		
		// Zero scale hides the window, while this object is moved to its position below.
		_mainPopup.transform.localScale = Vector3.zero;
		
		_additionalPriceSale = point.IsAdditionalPriceOnSale();
		_priceSale = point.IsOnSale();
		
		this.transform.position = _mainPopup.transform.position;
		
		UIButton close = offset.FindChild("Offer/CloseButton").GetComponent<UIButton>();
		// The close button and its controlled element are registered in every state, although the
		// SUCCESS branch destroys the button right after.
		GUIUtils.HookButton(close, new GUIUtils.ButtonDelegate(ClosePopup));
		topElements.Add(new StringControlledElement(close.name, close));
		
		string headerText = string.Empty;
		if(popupState != AttemptPopupState.UPGRADE)
		{
			Transform success = attemptResult.FindChild("Success");
			Transform failed = attemptResult.FindChild("Failed");
			Transform getItOrTryAgainButton = Utils.FindTransform(attemptResult, "GetItButton");
			SpriteText condition = Utils.FindComponent<SpriteText>(attemptResult, "ConditionText");
			condition.Text = string.Empty;
			
			// FAILED path (any state other than UPGRADE and SUCCESS): removes the success subtree
			// and labels the button TRY AGAIN.
			if(popupState != AttemptPopupState.SUCCESS)
			{
				if(success != null)
					GameObject.Destroy(success.gameObject);
				headerText = Zenmetor.Localization.Strings.GetString("BREAKTHROUGH ATTEMPT");
				InitTextInChildes(Zenmetor.Localization.Strings.GetString("TRY AGAIN"), getItOrTryAgainButton);
				condition.Text = string.Format("RGBA(1,0.2,0,1){0}![#]", Zenmetor.Localization.Strings.GetString("FAILURE"));
				// Closing this window by other means also closes the parent attempt popup; the TRY
				// AGAIN handler removes this delegate first so the parent stays open for another
				// attempt.
				_mainPopup.AddOnCloseDelegate(new GUIUtils.ButtonDelegate(_parentPopup.ClosePopup));
			}
			else
			{
				// No close button on success, so the result can only be left through GET IT!,
				// which also closes the parent.
				GameObject.Destroy(close.gameObject);
				if(failed!=null)
					GameObject.Destroy(failed.gameObject);
				
				condition.Text = string.Format("RGBA(0.4,0.65,0.03,1){0}![#]", Zenmetor.Localization.Strings.GetString("SUCCESS")); 
				headerText = Zenmetor.Localization.Strings.GetString("BREAKTHROUGH ATTEMPT");
				InitTextInChildes(Zenmetor.Localization.Strings.GetString("GET IT!"), getItOrTryAgainButton);
				
				SpriteText rewardTxt = Utils.FindComponent<SpriteText>(success, "RewardText");
				if(rewardTxt != null)
				{
					PackedSprite axImage = Utils.FindComponent<PackedSprite>(rewardTxt.transform, "AxImage");
					PackedSprite hcImage = Utils.FindComponent<PackedSprite>(rewardTxt.transform, "HcImage");
					PackedSprite scImage = Utils.FindComponent<PackedSprite>(rewardTxt.transform, "ScImage");
					PackedSprite currentCurrencyImage = null;
					Color currencyTextColor = Color.white; // color for the reward amount text
					// Used only for its currency text colors; when it is missing, the reward
					// amount stays white.
					BuyEquipEquippedHandler buyHandler = attempt.GetComponentInChildren<BuyEquipEquippedHandler>();
					// Keeps the icon of the reward currency and destroys the other two; an unknown
					// currency leaves currentCurrencyImage null and skips the reward text
					// entirely.
					switch(point.RewardCurrency)
					{
						case "soft":
							currentCurrencyImage = scImage;
							if( hcImage != null )
								GameObject.Destroy(hcImage.gameObject);
							if( axImage != null )
								GameObject.Destroy(axImage.gameObject);
							if (buyHandler != null)
								currencyTextColor = buyHandler.SoftCurrencyTextColor;
						break;
						case "hard":
							currentCurrencyImage = hcImage;
							if( scImage != null )
								GameObject.Destroy(scImage.gameObject);
							if( axImage != null )
								GameObject.Destroy(axImage.gameObject);
							if (buyHandler != null)
								currencyTextColor = buyHandler.HardCurrencyTextColor;
						break;
						case "axis":
							currentCurrencyImage = axImage;
							if( scImage != null )
								GameObject.Destroy(scImage.gameObject);
							if( hcImage != null )
								GameObject.Destroy(hcImage.gameObject);
							if (buyHandler != null)
								currencyTextColor = buyHandler.AxisCurrencyTextColor;
						break;
					}
					if(currentCurrencyImage != null)
					{
						// Reward line: a green REWARDS label, a literal {0} where the currency
						// icon goes, then the amount in the currency's color. The {0} survives the
						// first Format because it is appended rather than being part of a format
						// string.
						string rewardText = string.Format("RGBA(0.4,0.65,0.03,1){0}:[#]", Zenmetor.Localization.Strings.GetString("REWARDS"))
														+ " {0}"
														+ string.Format("RGBA({0:0.00},{1:0.00},{2:0.00},{3:0.00}){4}[#]", currencyTextColor.r, currencyTextColor.g, currencyTextColor.b, currencyTextColor.a, point.RewardCount);
						// Bonus HP is shown only from 1 upward, rounded to a whole number by the 0
						// format.
						if(point.BonusHP > 0.99f)
						{
							rewardText += string.Format(" + {0:0}", point.BonusHP);
							rewardText += string.Format(" RGBA({0:0.00},{1:0.00},{2:0.00},{3:0.00}){4}[#]", 0.0f, 1.0f, 0.0f, 1.0f, Zenmetor.Localization.Strings.GetString("HP"));
						}
						
						rewardTxt.Text = " ";//prepare text for setting size
						float oneSpaceWidth = rewardTxt.TotalWidth;
						// Enough spaces to cover the icon: with an icon 30 wide and a space 7
						// wide, numSpaces is 4 and the inclusive loop adds 5 spaces.
						int numSpaces = (int)(currentCurrencyImage.width/oneSpaceWidth);//count spaces
						string spaceText = "";
						for(int i = 0; i <= numSpaces; i++)
							spaceText += " ";
						rewardTxt.Text = rewardText;
						// The placeholder index is taken while {0} is still in the text, from
						// DisplayString, so it is in the same terms as GetInsertionPointPos.
						int findSetSpacesIndex = rewardTxt.DisplayString.IndexOf("{0}");
						rewardTxt.Text = string.Format(rewardText, spaceText );//replace placeholder by spaces
						// Midpoint of the insertion points at the first and last placeholder
						// space; the icon's world position goes there so it sits over the gap.
						Vector3 setPos = (rewardTxt.GetInsertionPointPos(findSetSpacesIndex) + rewardTxt.GetInsertionPointPos(findSetSpacesIndex + numSpaces)) / 2.0f;//get center between first and last space
						currentCurrencyImage.transform.position = setPos; //move to center of spaces
						int numLinesBefore = 0;
						int numLinesAfter = 0;
						int displayLine = 0;
						// Only numLinesBefore at the middle space is used, for the vertical offset
						// below.
						rewardTxt.GetDisplayLineCount(findSetSpacesIndex + (int)(numSpaces/2.0f), out numLinesBefore, out numLinesAfter, out displayLine);
						//displayline seems doesn't work...so manualy calculate display lines
						float lineChangeY = -(0.5f + rewardTxt.lineSpacing * (numLinesBefore - 1)) * rewardTxt.characterSize;
						currentCurrencyImage.transform.localPosition = new Vector3(currentCurrencyImage.transform.localPosition.x, lineChangeY,
																		currentCurrencyImage.transform.localPosition.z);
					}
				}
			}
			
			if(getItOrTryAgainButton!=null)
			{
				UIButton getItOrTryAgain = getItOrTryAgainButton.GetComponent<UIButton>();
				GUIUtils.HookButton(getItOrTryAgain,new GUIUtils.ButtonDelegate(() => 
				{
					// The captured popupState picks the action: retry keeps the parent open,
					// success closes it.
					if(popupState != AttemptPopupState.SUCCESS)
					{
						// A new delegate for the same method on the same target matches the one
						// added earlier, because delegates compare by target and method.
						_mainPopup.RemoveOnCloseDelegate(new GUIUtils.ButtonDelegate(_parentPopup.ClosePopup));
						ClosePopup();
					}
					else
					{
						ClosePopup();
						if(_parentPopup != null)
							_parentPopup.ClosePopup();
					}
				}));
				topElements.Add(new StringControlledElement(getItOrTryAgain.name, getItOrTryAgain));
			}
			
			// Result states never show the attempt panel.
			if(attempt != null)
				GameObject.Destroy(attempt.gameObject);
		}
		else
		{
			// UPGRADE path: the result panel is removed and the extra-amount controls are set up.
			headerText = Zenmetor.Localization.Strings.GetString("SPEND AXIS PLANS TO INCREASE CHANCE OF SUCCESS.");
			if(attemptResult != null)
				GameObject.Destroy(attemptResult.gameObject);
			
			// Sale-adjusted cap for the extra amount; _oldPrice keeps the regular value.
			_additionalPrice = _additionalPriceSale ? point.SaleAdditionalPrice.Value : point.AdditionalPrice.Value;
			_oldPrice = point.AdditionalPrice.Value;
			_currentAdditionalMoney = 0;
			
			_additionalCost = null;
			_additionalCostText = null;
			_oldPriceText = null;
			_resultText = null;
			_plusText = null;
			Color purchaseElementColor = Color.white;
			
			_item = null;
			
			_priceParentTransform = null;
			_oldPriceParentTransform = null;
			
			_priceWidth = 0;
			
			// The price-row references stay null unless this handler exists.
			BuyEquipEquippedHandler buyHandler = attempt.GetComponentInChildren<BuyEquipEquippedHandler>();
			if(buyHandler != null)
			{
				_additionalCost = Utils.FindTransform(buyHandler.transform, "AdditionalCost");
				Transform regular = Utils.FindTransform(_additionalCost, "Regular");
				Transform sale = Utils.FindTransform(_additionalCost, "Sale");
				// The price text comes from the Sale or Regular variant to match the
				// additional-price sale flag; the other variant is hidden on the next line.
				_additionalCostText = Utils.FindComponent<SpriteText>( (_additionalPriceSale ? sale : regular), "Price");
				(point.IsAdditionalPriceOnSale()? regular : sale).gameObject.SetActive(false);				
				UpgradesShopItem upgradesItem = Singleton.ShopData.shopConfig.FindItemById("upgrades") as UpgradesShopItem;
				// The shop's upgrades item serves as a template; its Clone receives this point's
				// price, sale price, currency, count 1 and target item before buyHandler.Init.
				_item = upgradesItem.Clone() as UpgradesShopItem;
				_item.price = point.Price;
				if( _priceSale)
				{
					_item.salePrice = point.SalePrice;
					_item.isOnSale = true;
				}
				_item.currency = point.Currency;
				_item.count = 1;
				_item.UpgradeableItem = screen.UpgradeableShopItem;
				buyHandler.Init(_item, null);
				// Purchase handler: withdraws funds, rolls the chance, grants the reward on
				// success and opens the matching result popup.
				buyHandler.BuyButtonDelegate = new GUIUtils.ButtonDelegate(()=>{
					
					// Base price (the sale price when on sale and set) plus the extra amount; used
					// only for analytics.
					var totalFinalCost = _item.price + (_currentAdditionalMoney > 0 ? _currentAdditionalMoney : 0);
					if(_item.IsOnSale())
					{
						if (_item.salePrice.HasValue)
						{
							totalFinalCost = _item.salePrice.Value + (_currentAdditionalMoney > 0 ? _currentAdditionalMoney : 0);
						}
					}
					
					Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
					// Nothing beyond the click sound happens unless WithDrawFunds returns true for
					// the extra amount.
					if(_item.WithDrawFunds(_currentAdditionalMoney))
					{
						// Linear chance between MinChance and MaxChance: with 0.2 and 0.8, an
						// extra 50 of an additional price of 100 gives 0.2 + 0.6*50/100 = 0.5. The
						// float product is evaluated first, so there is no integer truncation.
						float currentChance = point.MinChance + (point.MaxChance - point.MinChance) * _currentAdditionalMoney / _additionalPrice;
						float rand = UnityEngine.Random.value;
						// Random.value lies in [0,1], so a chance of 1 always succeeds.
						if(rand <= currentChance)
						{
							//success
							screen.SaveUpgradePoint(point.StringPosition);
							// The point is saved before the reward is granted; an unknown
							// RewardCurrency grants nothing.
							if(point.RewardCount > 0)
							{
								switch(point.RewardCurrency)
								{
									case "soft":
										Singleton.PlayerData.AddSoftCurrency(point.RewardCount, "Upgrade Reward", "CREDIT_SC" );
										break;
									case "hard":
										Singleton.PlayerData.AddHardCurrency(point.RewardCount, PlayerData.HCSource.UpgradeBreakThrough, "Upgrade Reward", "CREDIT_IN_GAME_AWARD");
										break;
									case "axis":
										Singleton.PlayerData.AddAxisCurrency(point.RewardCount, PlayerData.APSource.UpgradeBreakThrough);
										break;	
								}
							}
							// Opens the SUCCESS instance with this popup as parent, so GET IT! on
							// it closes both.
							PopupManager.CreateAttemptUpgradesWindow(AttemptPopupState.SUCCESS, point, this, screen);
							Singleton.AchievementsManager.ScientificBreakthrough();									
							
							GameAnalyticsKontagent.SuccessPurchasedUpgradeNodeWithMissionID( screen.UpgradeableShopItem.id, "BREAKTROUGH", totalFinalCost, point.StringPosition );										
							GameAnalyticsKontagent.SuccessPurchasedUpgradeNodeWithPointPosition( screen.UpgradeableShopItem.id, "BREAKTROUGH", totalFinalCost, point.StringPosition );
						}
						else
						{
							//fail
							PopupManager.CreateAttemptUpgradesWindow(AttemptPopupState.FAILED, point, this, screen);
							
							// The FAILED instance leaves this popup and its extra amount
							// untouched, so a retry starts from the same chance.
							GameAnalyticsKontagent.FailPurchasedUpgradeNodeWithMissionID( screen.UpgradeableShopItem.id, totalFinalCost, point.StringPosition );
							GameAnalyticsKontagent.FailPurchasedUpgradeNodeWithPointPosition( screen.UpgradeableShopItem.id, totalFinalCost, point.StringPosition );
						}
					}
				});

				// The buy handler's active elements join the controller list.
				var elements = buyHandler.GetActiveElements();
				if(elements != null && elements.Count > 0)
					topElements.AddRange(elements);

				// Color by item currency: soft, else axis, else hard.
				purchaseElementColor = (_item.CurrencySoft ? buyHandler.SoftCurrencyTextColor : (_item.CurrencyAxis ? buyHandler.AxisCurrencyTextColor : buyHandler.HardCurrencyTextColor) );
				_additionalCostText.SetColor(purchaseElementColor);
				_additionalCostText.Text = string.Empty + _additionalPrice;
				if(_additionalPriceSale)
				{
					_oldPriceText = Utils.FindComponent<SpriteText>(sale, "OldPrice");
					_plusText = Utils.FindComponent<SpriteText>(sale,"Plus");
					_resultText = Utils.FindComponent<SpriteText>(sale,"Result");
					// The sale layout shows the regular additional price as the old price;
					// SetCosts rewrites it once an amount is picked.
					_oldPriceText.Text = string.Empty + point.AdditionalPrice;
					_oldPriceText.SetColor(purchaseElementColor);
					_plusText.SetColor(purchaseElementColor);
					_resultText.SetColor(purchaseElementColor);
				}
				// The extra-cost row stays hidden until SetCosts sees an amount above 0.
				_additionalCost.gameObject.SetActive(false);
				//buyPrice
				_priceParentTransform = Utils.FindTransform(buyHandler.transform, "PriceParent");
				_oldPriceParentTransform = Utils.FindTransform(buyHandler.transform, "OldPriceParent");
				var shekelSign = Utils.FindTransform(_priceParentTransform, "Price")
							.GetComponent<SpriteText>();
				// Base width is the first PackedSprite width, plus either a fixed 18.125 when an
				// old-price row exists or the price text width plus 2.
				_priceWidth =  
				(_priceParentTransform.GetComponentInChildren<PackedSprite>()).width + 
				(_oldPriceParentTransform != null ? 18.125f  : (shekelSign.TotalWidth + 2) );
			}
			
			// With no extra amount the row is just the base price, so it starts at -_priceWidth/2
			// to be centered on 0.
			_realWidth = _priceWidth;
			
			if(_priceParentTransform!=null)
			{
				_priceParentTransform.localPosition
					= new Vector3(-_realWidth/2.0f, _priceParentTransform.localPosition.y, _priceParentTransform.localPosition.z);
			}
			
			if(_oldPriceParentTransform!=null)
			{
				_oldPriceParentTransform.localPosition
					= new Vector3(-_realWidth/2.0f, _oldPriceParentTransform.localPosition.y, _oldPriceParentTransform.localPosition.z);
			}
			
			// The extra-cost block starts where the base price ends: _priceWidth 40 and _realWidth
			// 70 put the price at -35 and the block at 5.
			_additionalCost.transform.localPosition
					= new Vector3(_priceWidth - _realWidth/2.0f, _additionalCost.transform.localPosition.y, _additionalCost.transform.localPosition.z);
			
			
			Transform additionalPay = attempt.FindChild("AdditionalPay");
			if(additionalPay != null)
			{
				UIButton increase = Utils.FindComponent<UIButton>(additionalPay,"IncreaseButton");
				UIButton decrease = Utils.FindComponent<UIButton>(additionalPay,"DecreaseButton");
				
				_payText = Utils.FindComponent<SpriteText>(additionalPay,"PayText");
				PackedSprite axImage = Utils.FindComponent<PackedSprite>(_payText.transform, "AxImage");
				PackedSprite hcImage = Utils.FindComponent<PackedSprite>(_payText.transform, "HcImage");
				PackedSprite scImage = Utils.FindComponent<PackedSprite>(_payText.transform, "ScImage");
				_payTextIcon = null;
				Color payTextColor = Color.white;
				// The same icon selection as for the reward, keyed here by the payment currency.
				switch (point.Currency)
				{
					case "soft":
						_payTextIcon = scImage;
						if( hcImage != null )
							GameObject.Destroy(hcImage.gameObject);
						if( axImage != null )
							GameObject.Destroy(axImage.gameObject);
						if (buyHandler != null)
							payTextColor = buyHandler.SoftCurrencyTextColor;
					break;
					case "hard":
						_payTextIcon = hcImage;
						if( scImage != null )
							GameObject.Destroy(scImage.gameObject);
						if( axImage != null )
							GameObject.Destroy(axImage.gameObject);
						if (buyHandler != null)
							payTextColor = buyHandler.HardCurrencyTextColor;
					break;
					case "axis":
						_payTextIcon = axImage;
						if( scImage != null )
							GameObject.Destroy(scImage.gameObject);
						if( hcImage != null )
							GameObject.Destroy(hcImage.gameObject);
						if (buyHandler != null)
							payTextColor = buyHandler.AxisCurrencyTextColor;
					break;
				}
				_payTextScale = null;
				
				_chanceBar = Utils.FindTransform(additionalPay, "ChanceBar");
				
				
				if(_chanceBar != null)
				{
					//material instantiation to prevent changing of all chancehbars parameters
					_chanceBar.renderer.sharedMaterial = Instantiate(_chanceBar.renderer.sharedMaterial) as Material;
					// The bar starts at the zero-extra position.
					_chanceBar.renderer.sharedMaterial.SetFloat("_Percent",MinChancePosition);
				}
				
				if(_payText)
				{
					_payText.Text = string.Empty + _currentAdditionalMoney;
					_payText.SetColor(purchaseElementColor);
					_payTextScale = _payText.GetComponent<TextScale>();
					// Places the icon and the amount around the center from the start.
					CentrizeTextAndImage(_payText, _payTextIcon);
				}
				
				if(increase != null)
				{
					// PRESS starts continuous stepping in Update; TAP or RELEASE stops it and
					// resets the acceleration.
					increase.AddInputDelegate(new EZInputDelegate( (ref POINTER_INFO ptr) =>
					{
						if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
						{
							_increaseChance = true;
						}
						
						if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
						{
							_increaseChance = false;
							_additionalSpeed = 0;
						}
					}));
					topElements.Add(new StringControlledElement(increase.name, increase));
				}
				
				if(decrease != null)
				{
					decrease.AddInputDelegate(new EZInputDelegate( (ref POINTER_INFO ptr) =>
					{
						if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
						{
							_decreaseChance = true;
						}
						
						if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
						{
							_decreaseChance = false;
							_additionalSpeed = 0;
						}
						
					}));
					topElements.Add(new StringControlledElement(decrease.name, decrease));
				}
			}			
		}
		
		if( title != null )
		{
			var titleScaleText = title.GetComponent<TextScale>();
			PackedSprite sprite = title.GetComponentInChildren<PackedSprite>();
			
			// A localized header containing {0} gets the child sprite inset into the text, the
			// same way as the reward icon; otherwise the sprite is destroyed.
			if(headerText.Contains("{0}"))
			{
				// Scaled with the real header first, so the space width measured next reflects the
				// final text size.
				title.Text = headerText;
				if( titleScaleText != null )
					titleScaleText.Scale();
				
				title.Text = " ";
				float oneSpaceWidth = title.TotalWidth;
				// The +1 with an exclusive loop gives the same count as the reward code: icon 30
				// and space 7 give 5 spaces.
				int numSpaces = (int)(sprite.width/oneSpaceWidth) + 1;
				string spaceText = "";
				for(int i = 0; i < numSpaces; i++)
					spaceText += " ";
				title.Text = headerText;
				int findSetSpacesIndex = title.DisplayString.IndexOf("{0}");
				title.Text = string.Format(headerText, spaceText );//replace placeholder by spaces
				Vector3 setPos = (title.GetInsertionPointPos(findSetSpacesIndex) + title.GetInsertionPointPos(findSetSpacesIndex + numSpaces)) / 2.0f;//get center between first and last space
				sprite.transform.position = setPos; //move to center of spaces
				int numLinesBefore = 0;
				int numLinesAfter = 0;
				int displayLine = 0;
				title.GetDisplayLineCount(findSetSpacesIndex + (int)(numSpaces/2.0f), out numLinesBefore, out numLinesAfter, out displayLine);
				//displayline seems doesn't work...so manualy calculate display lines
				float lineChangeY = -(0.5f + title.lineSpacing * (numLinesBefore - 1)) * title.characterSize;
				sprite.transform.localPosition = new Vector3(sprite.transform.localPosition.x, lineChangeY,sprite.transform.localPosition.z);
				
			}
			else
			{
				title.Text = headerText;
				
				GameObject.Destroy(sprite.gameObject);
				if( titleScaleText != null )
					titleScaleText.Scale();
			}
			
		}
		
		// Pairs the recorded elements with _mappingInfo and hands the result to the hidden window
		// for controller input.
		var bottomElements = ControllerManager.ParseListToControlledElements(topElements, _mappingInfo);
		if (bottomElements != null && bottomElements.Count > 0)
			_mainPopup.ControlledElements.AddRange(bottomElements);
	}
	
	/// <summary>
	/// Places the icon left and the text right of the parent's origin with 1-unit gaps: text 20 and
	/// sprite 10 give sprite x -16 and text x 6.
	/// </summary>
	void CentrizeTextAndImage( SpriteText text, PackedSprite sprite )
	{
		if (sprite != null && text != null)
		{
			sprite.transform.localPosition
						= new Vector3(-((text.TotalWidth + sprite.width) / 2.0f + 1), sprite.transform.localPosition.y, sprite.transform.localPosition.z);
	
			text.transform.localPosition
						= new Vector3(sprite.width / 2.0f + 1, text.transform.localPosition.y, text.transform.localPosition.z);
		}
	}
	
	/// <summary>
	/// Sets every SpriteText under offset, inactive ones included, then rescales every TextScale so
	/// scaling sees the new text; a null offset does nothing.
	/// </summary>
	void InitTextInChildes(string text, Transform offset)
	{
		if( offset != null )
		{
			SpriteText[] texts = offset.GetComponentsInChildren<SpriteText>(true);
			foreach( SpriteText item in texts )
			{
				item.Text = text;	
			}
			
			TextScale[] scales = offset.GetComponentsInChildren<TextScale>(true);
			foreach( TextScale item in scales )
			{
				item.Scale();	
			}
            
		}
	}

	/// <summary>
	/// Steps the extra amount while a button is held and refreshes the UI only when the value
	/// changed.
	/// </summary>
	void Update()
	{
		//not to update each frame when user holds the button pressed
		if(_increaseChance && Time.time - _lastTimePressButton > 0.09f && _currentAdditionalMoney < _additionalPrice)
		{
			// The step size grows with scaled delta time and with itself, with ChangeSpeed
			// controlling the compounding; it grows only on frames past the 0.09-second gate.
			_additionalSpeed += TimeManager.DeltaTimeScaled + _additionalSpeed * TimeManager.DeltaTimeScaled * ChangeSpeed;
			int additionalSpeed = (int)_additionalSpeed;
			// Truncated to int with a floor of 1, so steps stay 1 until _additionalSpeed reaches 1
			// and grow after that.
			additionalSpeed = additionalSpeed > 0 ? additionalSpeed : 1;
			// Clamped to _additionalPrice: at 95 of 100 with a step of 8, the amount becomes 100.
			if(_currentAdditionalMoney + additionalSpeed <= _additionalPrice)
			{
				_currentAdditionalMoney += additionalSpeed;
			}
			else
			{
				_currentAdditionalMoney = _additionalPrice;
			}
			_lastTimePressButton = Time.time;
		}
		
		// Mirror of the increase block, clamped at 0; both directions share the timer and the
		// speed.
		if(_decreaseChance && Time.time - _lastTimePressButton > 0.09f && _currentAdditionalMoney > 0)
		{
			_additionalSpeed += TimeManager.DeltaTimeScaled + _additionalSpeed * TimeManager.DeltaTimeScaled * ChangeSpeed;
			int additionalSpeed = (int)_additionalSpeed;
			additionalSpeed = additionalSpeed > 0 ? additionalSpeed : 1;
			if(_currentAdditionalMoney - additionalSpeed >= 0)
			{
				_currentAdditionalMoney -= additionalSpeed;
			}
			else
			{
				_currentAdditionalMoney = 0;
			}
			_lastTimePressButton = Time.time;
		}
		
		// While neither button is held, Update never calls SetCosts.
		if(_increaseChance || _decreaseChance)
		{
			if(_visibleAdditionalCost != _currentAdditionalMoney)
			{
				_visibleAdditionalCost = _currentAdditionalMoney;
				SetCosts();
			}
		}
	}
	
	/// <summary>
	/// Refreshes the amount text, extra-cost row, row centering and chance bar from
	/// _currentAdditionalMoney.
	/// </summary>
	void SetCosts()
	{
		if( _payText != null )
		{
			_payText.Text = string.Empty + _currentAdditionalMoney;
			if( _payTextScale != null )
				_payTextScale.Scale();
			CentrizeTextAndImage( _payText, _payTextIcon);
		}
		
		if( _additionalCost != null )
		{
			if(_currentAdditionalMoney > 0)
			{
				_additionalCost.gameObject.SetActive(true);
				if(!_additionalPriceSale)
				{
					// The non-sale layout puts everything in one text: an extra 20 on a price of
					// 100 reads " + 20 = 120".
					_additionalCostText.Text = string.Format(" + {0} = {1}", _currentAdditionalMoney, _priceSale ? _item.salePrice+_currentAdditionalMoney : _item.price+_currentAdditionalMoney);
				}
				else
				{
					_additionalCostText.Text = string.Empty + _currentAdditionalMoney;
					_resultText.Text = " = " + (_priceSale ? _item.salePrice+_currentAdditionalMoney : _item.price+_currentAdditionalMoney);
					// The old price shows the extra amount at regular rates with integer division:
					// regular 100, sale cap 80 and extra 40 give 4000/80 = 50.
					_oldPriceText.Text = string.Empty + _point.AdditionalPrice.Value*_currentAdditionalMoney/_additionalPrice;
				}
			}
			else
			{
				_additionalCost.gameObject.SetActive(false);
				
			}
			if(!_additionalPriceSale)
			{
				// The row width grows by the visible extra text, so the price and the extra block
				// stay centered together.
				_realWidth = _priceWidth + (_currentAdditionalMoney > 0 ? _additionalCostText.TotalWidth : 0);
			}
			else
			{
				// Sale layout: the span from the Plus to the Result position plus both text
				// widths.
				_realWidth = _priceWidth + (_currentAdditionalMoney > 0 ? _resultText.transform.position.x 
																			- _plusText.transform.position.x
																			+ _resultText.TotalWidth
																			+ _plusText.TotalWidth : 0);
			}
					
			if(_priceParentTransform!=null)
			{
				_priceParentTransform.localPosition
					= new Vector3(-_realWidth/2.0f, _priceParentTransform.localPosition.y, _priceParentTransform.localPosition.z);
			}
	
			if(_oldPriceParentTransform!=null)
			{
				_oldPriceParentTransform.localPosition
					= new Vector3(-_realWidth/2.0f, _oldPriceParentTransform.localPosition.y, _oldPriceParentTransform.localPosition.z);
			}
			
			_additionalCost.transform.localPosition
					= new Vector3(_priceWidth - _realWidth/2.0f, _additionalCost.transform.localPosition.y, _additionalCost.transform.localPosition.z);
		}
		
		if( _chanceBar != null )
		{
			// The same linear mapping as the chance roll: an extra 25 of 100 with the default
			// positions gives 0.1 + 0.8*25/100 = 0.3.
			_chanceBar.renderer.sharedMaterial.SetFloat("_Percent",MinChancePosition+(MaxChancePosition-MinChancePosition)*_currentAdditionalMoney/_additionalPrice);
		}
		
	}

	/// <summary>
	/// Closes the hidden window and destroys this popup; the close and result buttons and the
	/// FAILED on-close delegate call this.
	/// </summary>
	public void ClosePopup()
	{
		_mainPopup.Close();
		GameObject.Destroy(this.gameObject);
	}
}
