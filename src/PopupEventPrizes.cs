/*
 * Shows an event's prize list, its rules text and a countdown, and closes itself when the event
 * ends. Init sets the title from the event map and reads the leader conditions from the
 * first-place prizes. It then builds one plate per prize in the Point slots, with gold, silver and
 * bronze colours and labels. After marking the event as started, it calls InitRightSide, which
 * fills a scroll list with rule rows from those leader values and the current event's modifiers.
 * Update reads the current event each frame to redraw the timer and to close the popup once no
 * time is left.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupEventPrizes : MonoBehaviour 
{
    /// <summary>
    /// Background tints for prize plates 0, 1 and 2; plates from index 3 on keep GoldPrize.
    /// </summary>
    public Color GoldPrize = Color.white;
    public Color SilverPrize = Color.white;
    public Color BronzePrize = Color.white;

    /// <summary>
    /// Tints for the name background and the Bottom sprite of plates 0, 1 and 2; later plates keep
    /// GoldPrize here, carried over from the first switch.
    /// </summary>
    public Color GoldNamePrize = Color.white;
    public Color SilverNamePrize = Color.white;
    public Color BronzeNamePrize = Color.white;

    /// <summary>
    /// Set in InitRightSide to the localized prefix plus a trailing space, and prepended to the
    /// timer every frame.
    /// </summary>
    private string _localizatedTimerText = string.Empty;

    private SpriteText _timerText = null;
    private UIScrollList _textList = null;
    private PopupWindow _mainPopup = null;
    /// <summary>
    /// Filled from the first-place prizes in Init; InitRightSide uses them only to choose the first
    /// rule row.
    /// </summary>
    private float _leaderPercent = 0;
    private float _leaderWave = 0;

    private void Start()
    {
        EZScreenPlacement[] au = this.GetComponentsInChildren<EZScreenPlacement>(true);
        foreach (EZScreenPlacement cur in au)
        {
            cur.RenderCamera = Singleton.UI.UICamera;
        }
    }

    public void Init( GameEvent curEvent )
    {
        _mainPopup = PopupManager.CreateOKPopupWindow("", this.gameObject);

        _mainPopup.RemoveOKButton();
        _mainPopup.RemoveCurrency();

        Transform offsetTr = this.transform.FindChild("Offset/Points");

        List<ShopConfigItem> items = new List<ShopConfigItem>();
        if (curEvent != null && curEvent.GameEventPrizes != null)
        {
            string mainTextString = string.Empty;
            // A map with no case leaves the title localization component unchanged.
            if (curEvent.GameEventMap == "mapEndless")
            {
                mainTextString = "PAINYARD EVENT";
            }
            else if (curEvent.GameEventMap == "EventVillage1")
            {
                mainTextString = "VILLAGE ASSAULT EVENT";
            }

            if (mainTextString != string.Empty)
            {
                LocalizationComponent mainTextLocalizationComponent = Utils.FindComponent<LocalizationComponent>(transform, "TitleMainText");
                if (mainTextLocalizationComponent != null)
                {
                    mainTextLocalizationComponent.SetString(mainTextString);
                }
            }


            foreach (GameEvent.GameEventPrize curPrize in curEvent.GameEventPrizes)
            {
                // Only first-place prizes set the leader values; if several do, the last positive
                // value read wins.
                if(curPrize.PrizePosition != 1)
                    continue; 

                if (curPrize.ConditionCompleteLeader > 0)
                {
                    _leaderPercent = curPrize.ConditionCompleteLeader;
                }

                if (curPrize.ConditionCompleteWave > 0)
                {
                    _leaderWave = curPrize.ConditionCompleteWave;
                }
            }

        }


        // Skipped when curEvent or its prize list is null.
        for (int i = 0; curEvent != null && curEvent.GameEventPrizes != null && i < curEvent.GameEventPrizes.Count; ++i)
        {
            // Prize i goes to slot Point i, and a prize with no matching slot gets no plate.
            Transform pointTr = offsetTr.FindChild("Point" + i);
            if (pointTr != null)
            {
                string path = string.Empty;
                // The first prize gets the main plate prefab; every other prize uses the default
                // plate.
                if (i == 0)
                {
                    path = "Assets/Resources/GUI/Prefabs/Store/ItemPlates/EventMainPrizePlate.prefab";
                }
                else
                {
                    path = "Assets/Resources/GUI/Prefabs/Store/ItemPlates/EventDefaultPrizePlate.prefab";
                }
                GameObject prizePlate = Utils.LoadAndInstantiateAssetByPath(path);
                prizePlate.transform.parent = pointTr;
                prizePlate.transform.localPosition = Vector3.zero;

                Color forSetColor = GoldPrize;

                switch (i)
                {
                    case 0:
                        forSetColor = GoldPrize;
                        break;
                    case 1:
                        forSetColor = SilverPrize;
                        break;
                    case 2:
                        forSetColor = BronzePrize;
                        break;
                }


                Transform bgTr = Utils.FindTransform(prizePlate.transform, "Background");

                if (bgTr != null)
                {
                    foreach (SimpleSpriteAutoSized decor in bgTr.GetComponentsInChildren<SimpleSpriteAutoSized>())
                    {
                        decor.renderer.material.SetColor("_Color", forSetColor);
                    }
                }


                switch (i)
                {
                    case 0:
                        forSetColor = GoldNamePrize;
                        break;
                    case 1:
                        forSetColor = SilverNamePrize;
                        break;
                    case 2:
                        forSetColor = BronzeNamePrize;
                        break;
                }

                Transform nameBackgroundTr = Utils.FindTransform(prizePlate.transform, "BackgroundName");

                if (nameBackgroundTr != null)
                {
                    foreach (SimpleSpriteAutoSized decor in nameBackgroundTr.GetComponentsInChildren<SimpleSpriteAutoSized>())
                    {
                        decor.renderer.material.SetColor("_Color", forSetColor);
                    }

                    if (bgTr != null)
                    {
                        // Bottom is among the Background sprites tinted above, so it ends up with
                        // the name colour; this happens only when BackgroundName exists.
                        SimpleSpriteAutoSized bottomBg = Utils.FindComponent<SimpleSpriteAutoSized>(bgTr, "Bottom");

                        if (bottomBg != null)
                        {
                            bottomBg.renderer.material.SetColor("_Color", forSetColor);
                        }
                    }
                }



                // Returns null when the prize item id has no shop config, and the plate Init below
                // still receives that value.
                ShopConfigItem prizeItem = this.GetShopConfigItemForPrize(curEvent.GameEventPrizes[i]);

                InventoryStoreFrontItemPlate invItem = prizePlate.GetComponent<InventoryStoreFrontItemPlate>();
                if (invItem != null)
                {
                    invItem.Init(prizeItem, false, false);


                    Transform shopPlateNameTr = Utils.FindTransform(pointTr, "ShopPlateName");
                    if (shopPlateNameTr != null)
                    {
                        SpriteText nameText = shopPlateNameTr.GetComponent<SpriteText>();
                        if (nameText != null)
                        {
                            switch (i)
                            {
                                case 0:
                                    // Gold keeps the name the plate set during Init and puts the
                                    // label in front; silver and bronze replace the name; later
                                    // plates keep the plate's own name.
                                    nameText.Text = Zenmetor.Localization.Strings.GetString("GOLD PRIZE") + ": " + nameText.Text;
                                    break;
                                case 1:
                                    nameText.Text = Zenmetor.Localization.Strings.GetString("SILVER PRIZE");
                                    break;
                                case 2:
                                    nameText.Text =  Zenmetor.Localization.Strings.GetString("BRONZE PRIZE");
                                    break;
                            }

                            TextScale tScale = nameText.GetComponent<TextScale>();
                            if (tScale != null)
                            {
                                tScale.Scale();
                            }
                        }
                    }

                    Transform grandTextTr = Utils.FindTransform(pointTr, "GrandText");
                    ArmorShopItem itemArmor = prizeItem as ArmorShopItem;
                    // The grand text is set only for armor prizes with a non-empty prize text id
                    // and a non-empty localized string, and only when both the text and its shadow
                    // exist.
                    if (grandTextTr != null && itemArmor != null && itemArmor.Armor != null && itemArmor.Armor.PrizeTextId != string.Empty)
                    {
                        string txt = Zenmetor.Localization.Strings.GetString(itemArmor.Armor.PrizeTextId);
                        if (txt != string.Empty)
                        {
                            SpriteText grandText = grandTextTr.GetComponent<SpriteText>();
                            SpriteText grandTextShadow = Utils.FindComponent<SpriteText>(grandTextTr.gameObject, "GrandTextShadow");
                            
                            if (grandText != null && grandTextShadow != null)
                            {
                                grandText.Text = txt;
                                grandTextShadow.Text = txt;

                                TextScale tScale = grandText.GetComponent<TextScale>();
                                if (tScale != null)
                                {
                                    tScale.Scale();
                                }

                                TextScale tScale1 = grandTextShadow.GetComponent<TextScale>();
                                if (tScale1 != null)
                                {
                                    tScale1.Scale();
                                }
                            }
                        }
                    }

                    invItem.transform.localScale = Vector3.one;
                }
            }
        }


        GameEventInfo curEventInfo = EndlessEventHelper.GetCurrentEventInfo();
        if (curEventInfo != null)
        {
            // Saved only on the first change, so reopening the popup for the same event writes
            // nothing.
            if (!curEventInfo.IsStarted)
            {
                curEventInfo.IsStarted = true;
                EndlessEventHelper.SaveEventInfo(curEventInfo);
            }
        }
        this.InitRightSide();
    }

    private ShopConfigItem GetShopConfigItemForPrize(GameEvent.GameEventPrize prize)
    {
        // Currency items take the prize count as their amount and consumables take it cast to int;
        // a score condition wins over a wave condition for the requirement text.
        ShopConfigItem tmpConfig = Singleton.ShopData.shopConfig.FindItemById(prize.ItemID);
        if (tmpConfig != null)
        {
            if (tmpConfig is CurrencyShopItem)
            {
                (tmpConfig as CurrencyShopItem).amount = prize.PrizeCount;

                // The score is cast to int, then money-formatted and followed by a space and the
                // localized POINTS word.
                if (prize.ConditionCompleteScores > 0)
                {
                    (tmpConfig as CurrencyShopItem).needScoreText = string.Format("{0} ", Utils.GetMoneyString((int)prize.ConditionCompleteScores)) + Zenmetor.Localization.Strings.GetString("POINTS");
                }
                else if (prize.ConditionCompleteWave > 0)
                {
                    (tmpConfig as CurrencyShopItem).needScoreText = Zenmetor.Localization.Strings.GetStringFormat("BEAT WAVE", prize.ConditionCompleteWave);
                }
            }
            else if (tmpConfig is ConsumableShopItem)
            {
                (tmpConfig as ConsumableShopItem).count = (int)prize.PrizeCount;
            }

            // Checked apart from the currency branch, with the same order: score first, then wave.
            if (tmpConfig is InventoryShopItem)
            {
                if (prize.ConditionCompleteScores > 0)
                {
                    (tmpConfig as InventoryShopItem).needScoreText = string.Format("{0} ", Utils.GetMoneyString((int)prize.ConditionCompleteScores)) + Zenmetor.Localization.Strings.GetString("POINTS");
                }
                else if (prize.ConditionCompleteWave > 0)
                {
                    (tmpConfig as InventoryShopItem).needScoreText = Zenmetor.Localization.Strings.GetStringFormat("BEAT WAVE", prize.ConditionCompleteWave);
                }
            }
        }
        return tmpConfig;
    }

    private void InitRightSide()
    {
        Transform rightOffsetTr = Utils.FindTransform(transform, "RightOffset");

        if (rightOffsetTr != null)
        {
            _timerText = Utils.FindComponent<SpriteText>(rightOffsetTr.transform, "TimerText");
            _textList = Utils.FindComponent<UIScrollList>(rightOffsetTr.transform, "TextList");


            _localizatedTimerText = Zenmetor.Localization.Strings.GetString("ENDS IN:");
            // The space is added only when the localized prefix is non-empty, so an empty prefix
            // adds nothing before the time.
            if (_localizatedTimerText != string.Empty)
            {
                _localizatedTimerText += " ";
            }

            Object prefabRowText = Utils.LoadAssetByPath("Assets/Resources/GUI/Prefabs/Popups/Parts/EventTextInfo.prefab");


            List<string> textRows = new List<string>();

            // A leader percent wins over a leader wave; the percent is scaled by 100, so 0.1 is
            // passed as 10.
            if (_leaderPercent > 0)
            {
                textRows.Add(Zenmetor.Localization.Strings.GetStringFormat("GET THE SCORES LISTED BELOW TO WIN THE PRIZES.", _leaderPercent * 100));
            }
            else if (_leaderWave > 0)
            {
                textRows.Add(Zenmetor.Localization.Strings.GetStringFormat("Beat Wave {0} for the Gold Prize", _leaderWave));
            }

			GameEvent curEvent = Singleton.GameEventsManager.GetCurrentGameEvent();
			if(curEvent != null)
			{
				textRows.AddRange(curEvent.GameEventModifier.GetScoringBonusInfos());

				string enemyTypeMessage = Zenmetor.Localization.Strings.GetString("This event features special Type enemies.");
				if(enemyTypeMessage != string.Empty)
				{
					// A head size above 1 adds the big head row, below 1 the small head row, and
					// exactly 1 adds neither; the zombie row is checked on its own.
					float headSize = curEvent.GameEventModifier.GetEnemiesHeadSize();
					if(headSize > 1f)
					{
						textRows.Add(string.Format(enemyTypeMessage, Zenmetor.Localization.Strings.GetString("Big Head")));
					}
					else if(headSize < 1f)
					{
						textRows.Add(string.Format(enemyTypeMessage, Zenmetor.Localization.Strings.GetString("Small Head")));
					}

					if(curEvent.GameEventModifier.GetZombieMode())
					{
						textRows.Add(string.Format(enemyTypeMessage, Zenmetor.Localization.Strings.GetString("Zombie")));
					}
				}

				SpyInfo spyInfo = curEvent.GameEventModifier.GetFirstSpyInfo();
				if(spyInfo != null)
				{
					// Example: a probability of 0.15 gives (int)1.5 + 1 = 2 and adds the row,
					// while 0.05 gives 0 + 1 = 1 and adds nothing.
					int spyChance = (int)(spyInfo.AppearProbOnWave * 10f) + 1;
					if(spyChance > 1)
					{
						textRows.Add(Zenmetor.Localization.Strings.GetStringFormat("Super Spies have a 2x chance to appear and drop Axis Plans!", spyChance));
					}
				}
			}

			// Always the last row, whether or not an event is current.
			textRows.Add(Zenmetor.Localization.Strings.GetString("PLAYER MUST BE ONLINE TO PARTICIPATE."));

			foreach(string row in textRows)
			{
				GameObject rowObject = Instantiate(prefabRowText) as GameObject;
				SpriteText rowText = rowObject.GetComponent<SpriteText>();
				rowText.Text = row;
				UIListItemContainer container = rowObject.AddComponent<UIListItemContainer>();
				container.ScanChildren();
				// Each row is wrapped in its own list item container, and the list camera is
				// updated after every add.
				this._textList.AddItem(container);
				this._textList.UpdateCamera();
			}

			// The slider is shown only when the rows overflow the visible list area.
			if(this._textList.UnviewableArea > 0 && this._textList.slider != null)
			{
				this._textList.slider.Hide(false);
			}
        }
    }

    private void Update()
    {
        // Null unless InitRightSide found RightOffset and TimerText, and in that case Update
        // neither redraws nor closes anything.
        if (_timerText != null)
        {
            GameEvent curEvent = Singleton.GameEventsManager.GetCurrentGameEvent();

            if (curEvent != null)
            {
                if (curEvent.TimeLeft.TotalSeconds > 0)
                {
                    // Days are folded into hours: 2 days 3 h 4 min 5 s shows as 51:04:05, wrapped
                    // in the RGBA(1,0,0,1) colour markup.
                    int hours = 24 * curEvent.TimeLeft.Days + curEvent.TimeLeft.Hours;
                    _timerText.Text = _localizatedTimerText + string.Format( "RGBA(1,0,0,1){0:00}:{1:00}:{2:00}[#]", hours, curEvent.TimeLeft.Minutes, curEvent.TimeLeft.Seconds );
                }
                else
                {
					// A current event with no time left, or no current event at all, closes the
					// popup.
					if(_mainPopup != null)
						_mainPopup.Close();
                }
            }
            else if(_mainPopup != null)
            {
                _mainPopup.Close();
            }
        }
    }
}
