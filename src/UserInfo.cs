/*
 * Fills one leaderboard-style row with rank, score, name and an optional top-percentage line, and
 * colours it by whether the row is the local player's. Awake caches the background, name label and
 * top text, and stores the background's starting material. Init chooses a colour and material,
 * writes each text field, sets the top text and then leaves it on the default layer. Visibility
 * toggles elsewhere in the row work by moving renderers between the GUI layer and the default
 * layer.
 */
using System;
using UnityEngine;

public class UserInfo : MonoBehaviour
{
    public Material UserBackgroundMaterial;

    public UIButton ChangeButton { get; private set; }
    public UIButton ChallengeButton { get; private set; }

    public Color UserTextColor = Color.yellow;
    public Color FriendTextColor = Color.white;

    private SimpleSpriteAutoSized _background;
    private UILabel _userNameLabel;
    private SpriteText _topText;

    private Material _originalBackgroundMaterial;
    private string _userName = string.Empty;

	private void Awake()
	{
        _background = Utils.FindComponent<SimpleSpriteAutoSized>(
            transform,
            "Background"
        );
        // Captured before any Init so that Init can restore it for rows that are not the local
        // player's; a row reused from the local player for a friend would otherwise keep the
        // highlight material.
        _originalBackgroundMaterial = _background.renderer.sharedMaterial;
        _userNameLabel = Utils.FindComponent<UILabel>(
            transform,
            "Name"
        );
        _topText = Utils.FindComponent<SpriteText>(
            transform,
            "TopText"
        );
	}

    private void InitText(
        string componentName,
        string text,
        Color color)
    {
        var spriteText = Utils.FindComponent<SpriteText>(
            transform,
            componentName
        );
        spriteText.Text = text;
        spriteText.Color = color;

        var textScale = spriteText.GetComponent<TextScale>();
        textScale.Scale();
    }

    private void InitUserName(
        string userName,
        Color color)
    {
        if (!_userName.Equals(userName))
        {
            _userName = userName;
            _userNameLabel.text = Utils.DeleteSpecificSymbols(_userName);
        }
        // The colour is applied on every call, even when the cached name matches and the text is
        // left alone.
        _userNameLabel.color = color;
    }

    public void Init(
        int userRank,
        string userName,
        long userScore,
        bool isLocalPlayer,
        float maxRank,
        float needPercentage)
    {
        var color = isLocalPlayer ? UserTextColor : FriendTextColor;

        if (isLocalPlayer && UserBackgroundMaterial != null)
        {
            _background.SetMaterial(UserBackgroundMaterial);
        }
        else
        {
            _background.SetMaterial(_originalBackgroundMaterial);
        }

        InitText(
            "Rank",
            userRank.ToString(),
            color
        );
        InitText(
            "Score",
            Utils.GetMoneyString((int)userScore),
            color
        );
        if (SylerenQualityRenderSettings.UseDynamicFont)
        {
            InitUserName(
                userName,
                color
            );
        }
        else
        {
            InitText(
                "Name",
                userName,
                color
            );
        }

        if (_topText != null)
        {
            // Rank as a fraction of maxRank: rank 5 of 50 gives 0.1, so the TOP text receives 10.
            // A maxRank of zero or less gives 1, which shows as 100, and Clamp01 caps ranks above
            // maxRank at 1.
            var percentage = maxRank > 0 ? (float)userRank / maxRank : 1f;
            percentage = Mathf.Clamp01(percentage);
            _topText.Text = Zenmetor.Localization.Strings.GetStringFormat("TOP", (int)(percentage * 100f));

            Color textColor = Color.white;
            // The comparison is strict, so a fraction equal to needPercentage stays white.
            if (percentage > needPercentage)
            {
                textColor = Color.red;
            }
            _topText.SetColor(textColor);

            var textScale = _topText.GetComponent<TextScale>();
            if (textScale != null)
            {
                textScale.Scale();
            }
        }
        // Init always leaves the top text on the default layer. Callers use ShowTopText(true) to
        // move it to the GUI layer.
        ShowTopText(false);

        // These buttons are looked up only here, so ShowChallengeButton needs a prior Init.
        ChangeButton = Utils.FindComponent<UIButton>(
            transform,
            "ChangeButton"
        );
        ChallengeButton = Utils.FindComponent<UIButton>(
            transform,
            "ChallengeButton"
        );
    }
    public void ShowTopText(bool show)
    {
        if (_topText != null)
        {
            int layer = show ? Const.GUILayer : Const.DefaultLayer;
            Utils.SetLayerToRenderers(_topText.gameObject, layer);
        }
    }

    public void SetWidth(float width)
    {
        var height = _background.height;
        _background.SetSize(width, height);
    }

    public void SetHeight(float height)
    {
        var width = _background.width;
        _background.SetSize(width, height);
    }

    public void ShowChallengeButton(bool show)
    {
        int layer = show ? Const.GUILayer : Const.DefaultLayer;
        Utils.SetLayerToRenderers(ChallengeButton.gameObject, layer);
    }
}
