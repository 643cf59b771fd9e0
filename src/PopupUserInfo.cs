/*
 * Shows a leaderboard player's card: rank and name, score, photo, and the weapons and armor stored
 * in the score's leaderboard context, plus a friend-challenge button and a close button. Init
 * builds everything at once except the photo, which SocialHelper loads and the static
 * OnUserPictureLoaded callback applies. The photo state lives in static fields so that callback
 * can reach it, so only one card's photo state is held at a time. CloseButtonClick clears those
 * fields, releases the loaded textures and closes the popup. AddOnChallengeClickedDelegate and
 * AddOnCloseDelegate take effect only after Init has assigned the button and the popup.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// User info
/// </summary>
public class PopupUserInfo : MonoBehaviour
{
    private PopupWindow _mainPopup;

    private UIButton _challengeButton;
    private UIButton _closeButton ;

    /// <summary>
    /// On a controller, A presses ChallengeButton and B presses CloseButton.
    /// </summary>
    private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo> 
    {
        new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "ChallengeButton", "ChallengeButton"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.B, ControlledActions.ActionState.Down, "CloseButton", "CloseButton")
    };

    private const string USER_NAME_PREFAB_DYNAMIC_FONT = "Assets/Resources/GUI/Prefabs/Popups/UserName.prefab";
    private const string USER_NAME_PREFAB = "Assets/Resources/GUI/Prefabs/Popups/UserName2.prefab";
    private const string USER_NO_PHOTO_IMAGE = "Assets/Resources/GUI/Textures/NoPhoto.png";

    /// <summary>
    /// Weapon HUD prefab paths get ADDITIONAL_PATH inserted just before this extension.
    /// </summary>
    private const string PREFAB_EXTENSION = ".prefab";
    private const string ADDITIONAL_PATH = "Additional";

    /// <summary>
    /// Static so the static picture callback can reach the sprite and the user it waits for;
    /// _loadedUserID is the id a returned profile must match.
    /// </summary>
    private static SimpleSpriteAutoSized _userImage = null;
    private static IUserProfile _user = null;
    private static string _loadedUserID;
    private static Texture2D _userNoPhotoImage = null;

    /***  Leaderboard context should contains 
      * - user weapons
      * - user armour
      ***/
    public void Init(SocialHelper.ScoreInfo scoreInfo,
                     long maxScore,
                     string leaderboardID,
                     bool challengeToFriend,
                     bool onEvent,
                     UserScope userScope,
                     int playerRank)
    {
        _mainPopup = PopupManager.CreatePopupWindow(string.Empty, string.Empty, false);
        _mainPopup.RemoveCurrency();
        _mainPopup.RemoveOKButton();
        _mainPopup.RemoveCloseButton();
        // The created window is collapsed to zero scale and this object is moved to its position.
        // The card's own objects are what shows, while the window still holds the controller
        // elements and close handling.
        _mainPopup.transform.localScale = Vector3.zero;
        transform.position = _mainPopup.transform.position;

        Transform childOffset = Utils.FindTransform(transform, "NameOffset");
        // The dynamic-font setting picks the name prefab and, further down, whether the name goes
        // into a UILabel or a SpriteText.
        string prefabName = SylerenQualityRenderSettings.UseDynamicFont ? USER_NAME_PREFAB_DYNAMIC_FONT : USER_NAME_PREFAB;
        GameObject nameObject = Utils.LoadAndInstantiateAssetByPath(prefabName);
        nameObject.transform.parent = childOffset;
        nameObject.transform.localPosition = Vector3.zero;

        // Rank, two spaces, then the cleaned user name; rank 3 gives "3  " followed by the name.
        string UserName = playerRank.ToString() + "  " + Utils.DeleteSpecificSymbols((scoreInfo.User.userName));
        SpriteText scoreText = Utils.FindComponent<SpriteText>(transform, "ScoreText", true);
        scoreText.Text = Zenmetor.Localization.Strings.GetString("SCORE") + ":";

        TextScale scale = scoreText.GetComponent<TextScale>();
        if (scale != null)
        {
            scale.Scale();
        }

        if (SylerenQualityRenderSettings.UseDynamicFont)
        {
            UILabel labelName = Utils.FindComponent<UILabel>(childOffset, "Name");
            labelName.text = UserName;
        }
        else
        {
            Utils.InitSpriteText(childOffset, nameObject.name, UserName);
        }
        Utils.InitSpriteText(transform, "Score", Utils.GetMoneyString((int)scoreInfo.Score.value), false);

        _userImage = Utils.FindComponent<SimpleSpriteAutoSized>(transform, "UserImage");
        // Hidden until OnUserPictureLoaded assigns a texture.
        _userImage.renderer.enabled = false;
        _loadedUserID = scoreInfo.User.id;
        SocialHelper.LoadFriendsListWithPhoto(new string[] { _loadedUserID }, 
                                              OnUserPictureLoaded);
        
        LeaderboardContext context = Utils.ParseLeaderboardContext(scoreInfo.Score.context);

        Transform weaponsOffset = Utils.FindTransform(transform, "Weapons");
        bool haveWeapons = context.PlayerWeapons.Count > 0;
        // Each child of Weapons is a slot. Slot i shows the i-th weapon from the context, and
        // slots beyond the weapon count are hidden.
        for (int i = 0; i < weaponsOffset.childCount; i++)
        {
            Transform weaponOffset = weaponsOffset.GetChild(i);
            if (i < context.PlayerWeapons.Count)
            {
                PlayerWeaponData weapon = context.PlayerWeapons[i];

                Transform imageOffset = Utils.FindTransform(weaponOffset, "WeaponImageOffset");
                GameObject weaponPrefab = null;
                string additinalPrefabPath = weapon.HUDPrefab;
                // A HUDPrefab path like "Gun.prefab" becomes "GunAdditional.prefab". A path
                // without the extension loads nothing, though the weapon name is still filled.
                int index = additinalPrefabPath.IndexOf(PREFAB_EXTENSION);
                if (index >= 0)
                {
                    additinalPrefabPath = additinalPrefabPath.Insert(index, ADDITIONAL_PATH);
                    weaponPrefab = Utils.LoadAndInstantiateAssetByPath(additinalPrefabPath);
                }
                if (weaponPrefab != null)
                {
                    weaponPrefab.transform.parent = imageOffset;
                    weaponPrefab.transform.localPosition = Vector3.zero;
                    weaponPrefab.transform.localRotation = Quaternion.identity;
                    // The weapon model is shown at half scale and moved onto the GUI layer.
                    weaponPrefab.transform.localScale = Vector3.one * 0.5f;
                    Utils.SetLayerToRenderers(weaponPrefab, Const.GUILayer);
                }

                Utils.InitSpriteText(weaponOffset, "WeaponName", Zenmetor.Localization.Strings.GetString(weapon.NameId), challengeToFriend);
            }
            else
            {
                weaponOffset.gameObject.SetActive(false);
            }
        }

        Transform armorOffset = Utils.FindTransform(transform, "Armor");
        ArmorData playerArmor = context.PlayerArmor;
        // Armor counts only when the context has armor whose id differs from the default armor in
        // the local player data.
        bool haveArmor = playerArmor != null && playerArmor.Id != Singleton.PlayerData.DefaultArmor.Id;
        if (haveArmor)
        {
            Transform imageOffset = Utils.FindTransform(transform, "ArmorImageOffset");
            GameObject armorPrefab = Utils.LoadAndInstantiateAssetByPath(playerArmor.ReducedPrefab);
            if (armorPrefab != null)
            {
                armorPrefab.transform.parent = imageOffset;
                armorPrefab.transform.localPosition = Vector3.zero;
                armorPrefab.transform.localRotation = Quaternion.identity;
                Utils.SetLayerToRenderers(armorPrefab, Const.GUILayer);

                // The armor name is set only when the armor prefab loaded.
                Utils.InitSpriteText(transform, "ArmorName", Zenmetor.Localization.Strings.GetString(playerArmor.NameId));
            }
        }
        else
        {
            armorOffset.gameObject.SetActive(false);
        }

        Transform cusomTextTransform = Utils.FindTransform(transform, "CustomText", true);
        Transform cusomTextArmor = Utils.FindTransform(transform, "CustomTextArmor", true);
        Transform cusomTextWeapon = Utils.FindTransform(transform, "CustomTextWeapon", true);
        // There are four outcomes. With no weapons and no armor, only the general message shows.
        // Missing armor shows the armor message, and missing weapons shows the weapon message.
        // With both present, every custom text is hidden.
        if (!haveWeapons && !haveArmor)
        {
            Utils.InitSpriteText(transform, "CustomText", Zenmetor.Localization.Strings.GetString("THERE IS NO INFORMATION ABOUT WEAPONS AND ARMOR"));
            weaponsOffset.gameObject.SetActive(false);
            armorOffset.gameObject.SetActive(false);
            cusomTextArmor.gameObject.SetActive(false);
            cusomTextWeapon.gameObject.SetActive(false);
        }
        else
        {
            if (!haveArmor)
            {
                Utils.InitSpriteText(cusomTextArmor, "CustomTextArmor",
                    Zenmetor.Localization.Strings.GetString("THERE IS NO INFORMATION ABOUT ARMOR"));
                armorOffset.gameObject.SetActive(false);
                cusomTextTransform.gameObject.SetActive(false);
                cusomTextWeapon.gameObject.SetActive(false);
            }
            else if (!haveWeapons)
            {
                Utils.InitSpriteText(cusomTextWeapon, "CustomTextWeapon",
                    Zenmetor.Localization.Strings.GetString("THERE IS NO INFORMATION ABOUT WEAPONS"));
                weaponsOffset.gameObject.SetActive(false);
                cusomTextTransform.gameObject.SetActive(false);
                cusomTextArmor.gameObject.SetActive(false);
            }
            else
            {
                cusomTextTransform.gameObject.SetActive(false);
                cusomTextArmor.gameObject.SetActive(false);
                cusomTextWeapon.gameObject.SetActive(false);
            }
        }
        
        // SetActive challengeButton if (current user id == user id which should be shown ||
        // user has no endless challenge for leaderboards data || player already sent this max score)
        _challengeButton = Utils.FindComponent<UIButton>(transform, "ChallengeButton");
        bool isOwnUser = SocialHelper.LocalUser.id == scoreInfo.User.id;
        // Event leaderboards get no challenge helper, which hides the button below.
        EndlessChallengeHelper endlessChallengeHelper = onEvent ? null : Singleton.GetEndlessChallengeHelper(leaderboardID);
        bool sendScoreToPlayerPosible = endlessChallengeHelper == null ? false :
                             endlessChallengeHelper.CanSendScoreChallengeToPlayer(scoreInfo.User.id, maxScore);
        bool userAbleToSendScoreChallenge = userScope == UserScope.FriendsOnly;
        // The button stays visible only for another player, on a friends-only scope, when the
        // helper allows sending this max score to that player.
        if (!isOwnUser && sendScoreToPlayerPosible && userAbleToSendScoreChallenge)
        {
            string[] userIDs = new string[] { scoreInfo.User.id };
            string message = Zenmetor.Localization.Strings.GetStringFormat("Beat my score {0}", maxScore);
            GUIUtils.HookButton(_challengeButton,
                () =>
                {
                    endlessChallengeHelper.SendScoreChallengeToPlayer(userIDs, maxScore, message, null, true);
                    // Hidden after one send, so the same challenge is not sent again from this
                    // card.
                    _challengeButton.gameObject.SetActive(false);
                });
            BaseControlledElement element = ControllerManager.GetControlledElementFromObject(_challengeButton.name, _challengeButton, _mappingInfo);
            if (element != null)
            {
                _mainPopup.ControlledElements.Add(element);
            }
        }
        else
        {
            _challengeButton.gameObject.SetActive(false);
        }

        _closeButton = Utils.FindComponent<UIButton>(transform, "CloseButton");
        GUIUtils.HookButton(_closeButton, CloseButtonClick);
        // add controller
        BaseControlledElement element1 = ControllerManager.GetControlledElementFromObject(_closeButton.name, _closeButton, _mappingInfo);
        if (element1 != null)
        {
            _mainPopup.ControlledElements.Add(element1);
        }
    }

    /// <summary>
    /// Check user has image or not
    /// Because image have size 76x76 and all pixels are black, so we check
    /// all pixels and if there are pixels with color not black then user has
    /// own image
    /// </summary>
    /// <param name="image">User image</param>
    /// <returns>true if user has image or false</returns>
    private static bool IsUserHasImage(Texture2D image)
    {
        // A null image counts as no photo.
        bool userHasImage = false;

        if (image != null)
        {
            // A 76 by 76 texture is treated as no photo only when every pixel is black in red,
            // green and blue; alpha is not compared. A texture of any other size counts as a real
            // photo without scanning.
            if (image.width == 76 && image.height == 76)
            {
                Color[] colors = image.GetPixels();
                if (colors != null)
                {
                    for (int i = 0; i < colors.Length; i++)
                    {
                        if (colors[i].r == Color.black.r &&
                            colors[i].g == Color.black.g &&
                            colors[i].b == Color.black.b)
                        {
                            continue;
                        }
                        else
                        {
                            userHasImage = true;
                            break;
                        }
                    }

                }
            }
            else
            {
                userHasImage = true;
            }                        
        }

        return userHasImage;
    }

    private static void OnUserPictureLoaded(IEnumerable<IUserProfile> users)
    {
        bool succeeded = false;
        // Keeps the profile whose id matches the pending request and destroys the images of the
        // others. After CloseButtonClick sets the pending id to null, no profile matches, so a
        // late reply only frees its images.
        foreach (IUserProfile user in users)
        {
            if (user.id == _loadedUserID)
            {
                _user = user;
                succeeded = true;
            }
            else if (user != null
                     && user.image != null)
            {
                UnityEngine.Object.Destroy(user.image);
            }
        }

        // _userImage is null once the card is closed, so nothing is drawn then.
        if (succeeded && _userImage != null)
        {
            bool userHasImage = false;
            if (_user.image != null)
            {
                userHasImage = IsUserHasImage(_user.image);
            }

            if (userHasImage)
            {
                SetUserImage(_userImage, _user.image);
            }
            else
            {
                // Without a real photo, the no-photo texture is loaded and kept in a static field
                // so that closing can unload it.
                _userNoPhotoImage = Utils.LoadAssetByPath(USER_NO_PHOTO_IMAGE) as Texture2D;
                SetUserImage(_userImage, _userNoPhotoImage);
            }
            _userImage.renderer.enabled = true;
        }
    }

    /// <summary>
    /// Change sprite image - user picture
    /// </summary>
    /// <param name="sprite">Sprite which sharedMaterial mainTexture contain user image</param>
    /// <param name="image">New user picture</param>
    private static void SetUserImage(SimpleSpriteAutoSized sprite, Texture2D image)
    {
        if (sprite != null)
        {
            // The size and pixel rectangle are read before the texture swap and passed back to
            // Setup, so the sprite keeps its geometry with the new texture. Because sharedMaterial
            // is changed, every renderer using that material shows the new texture.
            Material mat = sprite.renderer.sharedMaterial;
            
            float width = sprite.width;
            float height = sprite.height;
            Vector2 dim = sprite.pixelDimensions;
            Vector2 ll = sprite.lowerLeftPixel;

            mat.mainTexture = image;
            sprite.Setup(width, height, ll, dim, mat);
        }
    }

    private void CloseButtonClick()
    {
        // Cleared first, so picture replies arriving later match no profile.
        _loadedUserID = null;

        if (_user != null)
        {
            if (_user.image != null)
            {
                // destroy profile
                UnityEngine.Object.Destroy(_user.image);
            }

            _user = null;

        }

        if (_userImage != null)
        {
            // The sprite's material is pointed at no texture before the reference is dropped,
            // detaching the photo destroyed above.
            SetUserImage(_userImage, null);
            _userImage = null;
        }

        if (_userNoPhotoImage != null)
        {
            // The no-photo texture came from asset loading, so it is unloaded rather than
            // destroyed.
            Resources.UnloadAsset(_userNoPhotoImage);
            _userNoPhotoImage = null;
        }
        
        //Destroy our main popup
        if (_mainPopup != null)
        {
            _mainPopup.Close();
        }
        
        //Destroy our game object
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Adds a handler to the challenge button; it has no effect before Init has found the button.
    /// </summary>
    public void AddOnChallengeClickedDelegate(GUIUtils.ButtonDelegate deleg)
    {
        if (_challengeButton != null)
        {
            GUIUtils.HookButton(_challengeButton, deleg);
        }
    }

    /// <summary>
    /// Forwards the handler to the popup window; it does nothing before Init creates the window.
    /// </summary>
    public void AddOnCloseDelegate(GUIUtils.ButtonDelegate deleg)
    {
        if (_mainPopup != null)
        {
            _mainPopup.AddOnCloseDelegate(deleg);
        }
    }
}
