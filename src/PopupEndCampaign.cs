/*
 * Shows the end-of-campaign popup and sets the medal texture for the finished campaign. It also
 * grants the campaign's completion reward and records the campaign as ended. Init handles the
 * window, medal and title setup in that order. It then calls InitRewardItem, which builds a
 * currency item from the campaign info and adds the reward to the player. Last, it saves the
 * updated list of ended campaign names.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupEndCampaign : MonoBehaviour 
{
    private MapView.EndCampaignInfo _info = null;
    private ShopConfigItem _unlockedItem = null;
    private const string Medal1 = "Assets/Resources/GUI/MedalsImages/Medal1.png";
    private const string Medal2 = "Assets/Resources/GUI/MedalsImages/Medal2.png";
    private const string Medal3 = "Assets/Resources/GUI/MedalsImages/Medal3.png";
    private const string Medal4 = "Assets/Resources/GUI/MedalsImages/Medal4.png";
    private const string Medal5 = "Assets/Resources/GUI/MedalsImages/Medal5.png";

    /// <summary>
    /// A controller A press drives the object named ContinueButton; Init adds the element built
    /// from this mapping to the popup's controlled elements.
    /// </summary>
    readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>
 {
  new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "ContinueButton", "ContinueButton")
 };

    public void Init(MapView.EndCampaignInfo info)
    {
        _info = info;

        PopupWindow mainPopup = null;
        mainPopup = PopupManager.CreatePopupWindow(string.Empty, this.gameObject);

        Transform offsetTr = this.transform.FindChild("Offset");

        Transform titleMainTr = offsetTr.FindChild("TitleMain");
        Transform medalsTr = offsetTr.FindChild("Medals");

        foreach (SimpleSpriteAutoSized decor in medalsTr.GetComponentsInChildren<SimpleSpriteAutoSized>())
        {
            if (decor != null && decor.renderer != null && decor.renderer.material != null && decor.renderer.material.HasProperty("_MainTex"))
            {
                string path = string.Empty;

                // A campaign name with no case leaves the path empty, so that sprite keeps its
                // current texture; every medal sprite under Medals gets the same texture.
                switch (_info.CampaignName)
                {
                    case "UTAH":
                        path = Medal1;
                        break;
                    case "CAMP SWORD":
                        path = Medal2;
                        break;
                    case "CAMP GOLD":
                        path = Medal3;
                        break;
                    case "CAMP JUNO":
                        path = Medal4;
                        break;
                    case "OMAHA":
                        path = Medal5;
                        break;
                }

                if (path != string.Empty)
                {
                    decor.renderer.material.SetTexture("_MainTex", Utils.LoadAssetByPath(path) as Texture);
                }
            }
        }


        UIButton btn = Utils.FindComponent<UIButton>(this.transform, "ContinueButton");
        // Continue is the only exit left on screen, since the OK and close buttons are removed
        // below.
        GUIUtils.HookButton(btn, () => mainPopup.Close());

        BaseControlledElement el = ControllerManager.GetControlledElementFromObject(btn.name, btn, _mappingInfo);
        if (el != null)
        {
            mainPopup.ControlledElements.Add(el);
        }

        mainPopup.RemoveOKButton();
        mainPopup.RemoveCurrency();
        mainPopup.RemoveCloseButton();

        SpriteText CampaignName = Utils.FindComponent<SpriteText>(titleMainTr, "CampaignName");
        // The campaign name serves both as the localization key here and as the key of the medal
        // switch; it is upper-cased after lookup.
        CampaignName.Text = Zenmetor.Localization.Strings.GetString(_info.CampaignName).ToUpper();
        (CampaignName.GetComponent<TextScale>()).Scale();

        InitRewardItem();

		// The name is appended even if the list already holds it, and Flush writes the cached list
		// out right away.
		List<string> tmpList = StorageHelper.ReadXml<List<string>>("EndedCampaigns", new List<string>());
		tmpList.Add(_info.CampaignName);
		StorageManagerCached.WriteCached("EndedCampaigns", tmpList);
		StorageManagerCached.Flush();
    }

    private void InitRewardItem()
    {
        _unlockedItem = new CurrencyShopItem();

        // A currency of "hard" picks one pack id and any other value picks the other; amount and
        // currency come straight from the campaign info.
        if (_info.CurrencyReward == "hard")
        {
            _unlockedItem.id = "dailybonus_glucredits_pack_5";
        }
        else
        {
            _unlockedItem.id = "dailybonus_cash_pack_5";
        }
        (_unlockedItem as CurrencyShopItem).amount = _info.CompleteReward;
        (_unlockedItem as CurrencyShopItem).currency = _info.CurrencyReward;

        if (_unlockedItem != null && _unlockedItem is CurrencyShopItem)
        {
            CurrencyShopItem cur = _unlockedItem as CurrencyShopItem;
            int amount = _info.CompleteReward;

            // Only "soft" grants soft currency; every other value, "hard" included, is granted as
            // hard currency with the end-campaign source.
            if (cur.currency == "soft")
            {
                Singleton.PlayerData.AddSoftCurrency(amount, "Campaign End", "CREDIT_SC");
            }
            else
            {
                Singleton.PlayerData.AddHardCurrency(amount, PlayerData.HCSource.EndCampaign, "Campaign End", "CREDIT_IN_GAME_AWARD");
            }
        }
    }
}
