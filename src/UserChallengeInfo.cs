/*
 * Fills one challenge row with a player name and score and resizes its background. Awake caches
 * the background sprite, decline button and name label from named children. Init then sends the
 * name either to that label or to a sprite text, depending on the dynamic-font setting, and always
 * writes the score to a sprite text and rescales it.
 */
using System;
using UnityEngine;

public class UserChallengeInfo : MonoBehaviour
{
    public UIButton DeclineButton { get; private set; }

    private SimpleSpriteAutoSized _background;
    private UILabel _userNameLabel;

    /// <summary>
    /// Last name written to the label. InitUserName skips the symbol stripping and the label write
    /// when the name is unchanged, so an empty name on the first call leaves the label as it was.
    /// </summary>
    private string _userName = string.Empty;

	private void Awake()
	{
        _background = Utils.FindComponent<SimpleSpriteAutoSized>(
            transform,
            "Background"
        );
        DeclineButton = Utils.FindComponent<UIButton>(
            transform,
            "DeclineButton"
        );
        _userNameLabel = Utils.FindComponent<UILabel>(
            transform,
            "Name"
        );
	}

    private void InitText(
        string componentName,
        string text)
    {
        var spriteText = Utils.FindComponent<SpriteText>(
            transform,
            componentName
        );
        spriteText.Text = text;

        var textScale = spriteText.GetComponent<TextScale>();
        textScale.Scale();
    }

    private void InitUserName(
        string userName)
    {
        if (!_userName.Equals(userName))
        {
            _userName = userName;
            _userNameLabel.text = Utils.DeleteSpecificSymbols(_userName);
        }
    }

    public void Init(
        string challengeInfo,
        string userName,
        long challengeScore)
    {
        if (SylerenQualityRenderSettings.UseDynamicFont)
        {
            InitUserName(userName);
        }
        else
        {
            InitText(
                "Name",
                userName
            );
        }
        InitText(
            "Score",
            challengeScore.ToString()
        );
    }

    public void SetWidth(
        float width)
    {
        var height = _background.height;
        _background.SetSize(width, height);
    }

    public void SetHeight(
        float height)
    {
        var width = _background.width;
        _background.SetSize(width, height);
    }
}
