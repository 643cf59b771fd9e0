/*
 * Shows a one-row star summary: the player's current star total out of the maximum, and optionally
 * the next star reward with its threshold. Init is the entry point and relies on Awake having
 * already added the StarsRewardData component. Init reads the stored LastStarsReward value, picks
 * the next reward from that component and fills the labels. It then either moves every part onto
 * PlayerLayer (when fewer than two levels are passed) or lines the parts up left to right and
 * recenters the row. Child lookups and the star maximum are cached in fields on the first Init, so
 * later calls only refresh the text and the layout.
 */
using UnityEngine;

public class GlobalRewardPanel : MonoBehaviour 
{
    /// <summary>
    /// Gap inserted between the current-total group and the next-reward group in the row layout.
    /// </summary>
    public float Spacing = 3;
    /// <summary>
    /// Gap added after each star or icon, before the label that follows it.
    /// </summary>
    public float SpacingIcon = 1;
    UIButton _star1;
    UIButton _star2;
    PackedSprite _icon;

    SpriteText _label1;
    SpriteText _label2;
    SpriteText _label3;
    SpriteText _label4;
    Transform _center;

    /// <summary>
    /// Zero means not computed yet. If no level has a TreePosition, it stays 0 and is recounted on
    /// every Init.
    /// </summary>
    int _maxAllStars = 0;
    StarsRewardData _starsRewardData;

    void Awake()
    {
        if (_starsRewardData == null) { 
            _starsRewardData = gameObject.AddComponent<StarsRewardData>();
        }
    }

    public void Init(int stars)
    {
        // Defaults to 0 when nothing is stored. Find returns the first entry in list order whose
        // Stars exceeds this value, or null when none does.
        int count = StorageHelper.ReadXml("LastStarsReward", 0);
        var data = _starsRewardData.ListOfStarRewards.Find(inf => inf.Stars > count);
        // Each child is looked up only while its field is still null, so repeated Init calls reuse
        // the cached components.
        if (_center == null) {
            _center = Utils.FindTransform(transform, "Center");
        }
        if (_icon == null) { 
            _icon = Utils.FindTransform(_center, "Icon").GetComponent<PackedSprite>();
        }
        if (_star1 == null) { 
            _star1 = Utils.FindTransform(_center, "Star1").GetComponent<UIButton>();
        }
        if (_star2 == null) { 
            _star2 = Utils.FindTransform(_center, "Star2").GetComponent<UIButton>();
        }
        if (_label1 == null) { 
            _label1 = Utils.FindTransform(_center, "Label1").GetComponent<SpriteText>();
        }
        if (_label2 == null) { 
            _label2 = Utils.FindTransform(_center, "Label2").GetComponent<SpriteText>();
        }
        if (_label3 == null) { 
            _label3 = Utils.FindTransform(_center, "Label3").GetComponent<SpriteText>();
        }
        if (_label4 == null) { 
            _label4 = Utils.FindTransform(_center, "Label4").GetComponent<SpriteText>();
        }

        if (_maxAllStars == 0) {
            // Every level with a TreePosition counts for three stars; for example, 20 such levels
            // give 60.
            _maxAllStars = MapFlowScript.LevelDescriptions.FindAll(lev => lev.levelInfo.TreePosition != null).Count * 3;
        }

        // For example, 12 stars out of 60 reads "12/60".
        _label1.Text = string.Format("{0}/{1}", stars, _maxAllStars);
        if (data == null) {
            // With no reward left and every star earned, the next-reward parts are hidden. Later
            // code still passes them to SetLayerToRenderers, so the fields must stay valid for
            // that path.
            if (stars == _maxAllStars) {
                _label2.gameObject.SetActive(false);
                _star2.gameObject.SetActive(false);
                _label3.gameObject.SetActive(false);
                _icon.gameObject.SetActive(false);
            }
        } else {
            // The texts are set before the layout branch, so the TotalWidth values read below
            // measure the new strings.
            _label2.Text = string.Format("{0} ", Zenmetor.Localization.Strings.GetString("NEXT_STARS_REWARD"));
            _label4.Text = string.Format("{0}", data.Stars);
            // A currency reward shows its amount before the localized word, for example 50 gives
            // "50 " plus that word. Other rewards show the word alone, and the icon is kept out of
            // the row below.
            if (IsCurrencyItem(data.Reward)) {
                _label3.Text = string.Format("{0} {1} ", data.RewardNumber, Zenmetor.Localization.Strings.GetString("GET"));
            } else {
                _label3.Text = string.Format("{0} ", Zenmetor.Localization.Strings.GetString("GET"));
            }
        }

        // With fewer than two passed levels, no layout is done, every part goes to PlayerLayer and
        // _center keeps its previous position.
        if (Singleton.LevelProgression.PassedLevelsCount < 2) {
            Utils.SetLayerToRenderers(_label1.gameObject, Const.PlayerLayer);
            Utils.SetLayerToRenderers(_star1.gameObject, Const.PlayerLayer);
            Utils.SetLayerToRenderers(_label2.gameObject, Const.PlayerLayer);
            Utils.SetLayerToRenderers(_star2.gameObject, Const.PlayerLayer);
            Utils.SetLayerToRenderers(_label3.gameObject, Const.PlayerLayer);
            Utils.SetLayerToRenderers(_label4.gameObject, Const.PlayerLayer);
            Utils.SetLayerToRenderers(_icon.gameObject, Const.PlayerLayer);
        } else {
            // pos is the running right edge of the row. Each part adds half its width, is placed
            // at that centre, then adds the other half. For example, with star1 width 2,
            // SpacingIcon 1 and label1 width 4, star1 sits at 1 and label1 at 5, and pos ends at
            // 7.
            float pos = 0;
            pos += _star1.width / 2f;
            _star1.transform.localPosition = Vector3.right * pos;
            pos += _star1.width / 2f + SpacingIcon;
            pos += _label1.TotalWidth / 2f;
            _label1.transform.localPosition = Vector3.right * pos;
            pos += _label1.TotalWidth / 2f;

            Utils.SetLayerToRenderers(_label1.gameObject, Const.GUILayer);
            Utils.SetLayerToRenderers(_star1.gameObject, Const.GUILayer);

            // The next-reward group is laid out only when a reward remains and not every star is
            // earned. Otherwise its parts go to PlayerLayer and the row ends after label1.
            if (data != null && stars != _maxAllStars) {
                pos += Spacing;
                pos += _label2.TotalWidth / 2f;
                _label2.transform.localPosition = Vector3.right * pos;
                pos += _label2.TotalWidth / 2f;

                if (IsCurrencyItem(data.Reward)) {
                    // The icon takes up space in the row only for currency rewards.
                    pos += _icon.width / 2f;
                    _icon.transform.localPosition = Vector3.right * pos;
                    pos += _icon.width / 2f + SpacingIcon;
                    Utils.SetLayerToRenderers(_icon.gameObject, Const.GUILayer);
                } else {
                    Utils.SetLayerToRenderers(_icon.gameObject, Const.PlayerLayer);
                }

                pos += _label3.TotalWidth / 2f;
                _label3.transform.localPosition = Vector3.right * pos;
                pos += _label3.TotalWidth / 2f;
                pos += _star2.width / 2f;
                _star2.transform.localPosition = Vector3.right * pos;
                pos += _star2.width / 2f + SpacingIcon;
                pos += _label4.TotalWidth / 2f;
                _label4.transform.localPosition = Vector3.right * pos;
                pos += _label4.TotalWidth / 2f;

                Utils.SetLayerToRenderers(_label3.gameObject, Const.GUILayer);
                Utils.SetLayerToRenderers(_label2.gameObject, Const.GUILayer);
                Utils.SetLayerToRenderers(_star2.gameObject, Const.GUILayer);
                Utils.SetLayerToRenderers(_label4.gameObject, Const.GUILayer);
            } else {
                Utils.SetLayerToRenderers(_icon.gameObject, Const.PlayerLayer);
                Utils.SetLayerToRenderers(_label3.gameObject, Const.PlayerLayer);
                Utils.SetLayerToRenderers(_label2.gameObject, Const.PlayerLayer);
                Utils.SetLayerToRenderers(_star2.gameObject, Const.PlayerLayer);
                Utils.SetLayerToRenderers(_label4.gameObject, Const.PlayerLayer);
            }

            // Moving the centre left by half the total width centres the row on the panel's
            // origin; for example, pos 7 gives x -3.5, with y and z unchanged.
            _center.localPosition = new Vector3(-pos / 2f, _center.localPosition.y, _center.localPosition.z);
        }
    }

    /// <summary>
    /// The first item across all groups whose id matches decides the result. Groups with null
    /// itemRefs and null items are skipped, and the method returns false when nothing matches.
    /// </summary>
    bool IsCurrencyItem(string id)
    {
        foreach (ShopConfigGroup sh in Singleton.ShopData.shopConfig.groups) {
            if (sh.itemRefs != null) {
                foreach (ShopConfigGroup.Reference r in sh.itemRefs) {
                    var t = r.item;
                    if (t != null && t.id == id) { 
                        return t is CurrencyShopItem;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Destroys the two button components and clears the cached references.
    /// </summary>
    void OnDestroy()
    {
        Destroy(_star1);
        Destroy(_star2);
        _star1 = null;
        _star2 = null;
        _icon = null;
        _label1 = null;
        _label2 = null;
        _label3 = null;
    }
}
