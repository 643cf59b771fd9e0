/*
 * Shows the endless-mode prize preview: up to four prize plates, filled from a plan pack config
 * and from the item rewards of the endless sub-waves. On the first opening, a play button is wired
 * to load the endless map. A stored flag is then cleared, so later openings remove the button. The
 * plan pack amount is zeroed while the plates are built and restored afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupEndlessPremissionPrizes : MonoBehaviour
{
    readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>
 {
  new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "PlayButton", "PlayButton")
 };

    private void Start()
    {
        // Points every screen-placement component, inactive ones included, at the UI camera.
        EZScreenPlacement[] au = this.GetComponentsInChildren<EZScreenPlacement>(true);
        foreach (EZScreenPlacement cur in au)
        {
            cur.RenderCamera = Singleton.UI.UICamera;
        }
    }

    public void Init()
    {
        PopupWindow popupWindow = PopupManager.CreateOKPopupWindow(string.Empty, this.gameObject, null);
        popupWindow.RemoveOKButton();
        popupWindow.RemoveCurrency();

        Transform playButtonTr = Utils.FindTransform(transform, "PlayButton");
        if (playButtonTr != null)
        {
            // Defaults to true when nothing is stored, so the play button is kept and hooked only
            // on the first opening.
            if (StorageHelper.ReadBool("FirstOpenEndlessPremissionScreen", true))
            {
                UIButton playBtn = playButtonTr.GetComponent<UIButton>();
                GUIUtils.HookButton(playBtn, this.PlayButtonClick);

                BaseControlledElement el = ControllerManager.GetControlledElementFromObject(playBtn.name, playBtn, _mappingInfo);
                if (el != null)
                {
                    popupWindow.ControlledElements.Add(el);
                }

                StorageManagerCached.WriteCached("FirstOpenEndlessPremissionScreen", false);
            }
            else
            {
                Destroy(playButtonTr.gameObject);
            }
        }


        Transform prizesTr = this.transform.FindChild("Offset/Points");


        List<ShopConfigItem> items = new List<ShopConfigItem>();

        ShopConfigItem planConfig = Singleton.ShopData.shopConfig.FindItemById("dailybonus_axisplan_pack_1");
        // The amount is kept here and written back at the end of Init, so the zero shown on the
        // plate does not stay on the config.
        double planAmount = 0;
        if (planConfig != null)
        {
            planAmount = (planConfig as CurrencyShopItem).amount;
            (planConfig as CurrencyShopItem).amount = 0;
            items.Add(planConfig);
        }

        for (int i = 0; i < Singleton.EndlessManager.SubWaveInfos.Count; ++i)
        {
            EndlessManager.SubWaveInfo info = Singleton.EndlessManager.SubWaveInfos[i];
            // Sub-waves with a null or empty reward id, or with an id that has no shop config, add
            // nothing.
            if (info.itemRewardId != null && info.itemRewardId != string.Empty)
            {
                ShopConfigItem config = Singleton.ShopData.shopConfig.FindItemById(info.itemRewardId);
                if (config != null)
                {
                    items.Add(config);
                }
            }
        }

        // Plates fill from the end of the list: with the plan pack plus two rewards, Point0 shows
        // the second reward, Point1 the first, Point2 the plan, and Point3 stays empty; with six
        // items, Point0 to Point3 show items 5 to 2, so the plan at index 0 is not shown.
        int itemsIndex = items.Count - 1;

        for (int i = 0; i < 4; ++i)
        {
            if (itemsIndex >= 0)
            {
                Transform pointTr = prizesTr.FindChild("Point" + i);

                GameObject prizePlate = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/EndlessPrizePlate.prefab");
                prizePlate.transform.parent = pointTr;
                prizePlate.transform.localPosition = Vector3.zero;

                InventoryStoreFrontItemPlate invItem = prizePlate.GetComponent<InventoryStoreFrontItemPlate>();
                if (invItem != null)
                {
                    invItem.Init(items[itemsIndex], false, false);


                    Transform nameTr = Utils.FindTransform(pointTr, "ShopPlateName");
                    if (nameTr != null)
                    {
                        SpriteText sprText = nameTr.GetComponent<SpriteText>();
                        if (sprText != null)
                        {
                            sprText.SetColor(new Color(0.27f, 0.5f, 1f, 1f));
                        }
                    }

                    invItem.transform.localScale = Vector3.one;
                }
            }

            // Decrements even when no plate is built, so each slot stays paired with its item
            // position.
            itemsIndex--;
        }

        if (planConfig != null)
        {
            (planConfig as CurrencyShopItem).amount = planAmount;
        }
    }

    private void PlayButtonClick()
    {
        // Finds the level description named mapEndless and hands it to the mission loader with the
        // brief loading screen and factoid hints.
        LevelBuilderUtility.LevelDescription levDesc = MapFlowScript.LevelDescriptions.Find(lev => lev.levelName == "mapEndless");

        Loading.LoadMission(levDesc, "LoadingScreenBrief", true, HintMessageType.Factoid);
    }
}
