/*
 * Builds one group of waves: a title block with the group's name and best total score, and one
 * button per wave with its own best score, unlock state and new-score badge. Awake caches the
 * title offset and background sprites. Init fills WaveButtons in wave order, and ReInitBadges
 * later walks that list to refresh only the badges. Badges are switched by moving their renderers
 * between the GUI layer and the default layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WaveGroupInfo  : MonoBehaviour
{
    public List<UIButton> WaveButtons { get; private set; }

    private Transform _titleOffset;
    private SimpleSpriteAutoSized _background;
    private SimpleSpriteAutoSized _backgroundUpLine;
    private SimpleSpriteAutoSized _backgroundDownLine;

    public bool IsWaveSelected { get; private set; }

    public Color GroupNameCheckedColor = Color.yellow;
    public Color GroupNameUncheckedColor = Color.white;

	private void Awake()
	{
        WaveButtons = new List<UIButton>();

        _titleOffset = Utils.FindTransform(
            transform,
            "TitleOffset"
        );
        _background = Utils.FindComponent<SimpleSpriteAutoSized>(
            transform,
            "Background",
            true
        );
        _backgroundUpLine = Utils.FindComponent<SimpleSpriteAutoSized>(
            transform,
            "UpLine",
            true
        );
        _backgroundDownLine = Utils.FindComponent<SimpleSpriteAutoSized>(
            transform,
            "DownLine",
            true
        );
	}

    public void Init(
        string groupName,
        int wavesInGroupCount,
        int waveGroupNumber,
        bool eventEnabled)
    {
        long maxScore = (long)Singleton.EndlessManager.GetWaveGroupMaxScore(waveGroupNumber);
        Utils.InitSpriteText(
            _titleOffset,
            "Title",
            groupName
        );
        Utils.InitSpriteText(
            _titleOffset,
            "TotalScore",
            maxScore.ToString()
        );
        // Each Init resets the title and total score to the unchecked colours.
        WaveGroupChecked(false);

        var badge = Utils.FindTransform(
            _titleOffset,
            "NewBadge"
        );
        // The group badge goes to the GUI layer only when the group's best score was updated and
        // the event flag is off.
        int layer = Const.DefaultLayer;
        if (Singleton.EndlessManager.IsWaveGroupMaxScoreUpdated(waveGroupNumber) && !eventEnabled)
        {
            layer = Const.GUILayer;
        }
        Utils.SetLayerToRenderers(badge.gameObject, layer);

        // Cleared first so that repeated Init calls do not keep buttons from earlier calls.
        WaveButtons.Clear();
        for (int i = 0; i < wavesInGroupCount; i++)
        {
            // Buttons are found by child name, from Wave1Button for i = 0 up to Wave{count}Button.
            string buttonName = "Wave" + (i + 1).ToString() + "Button";
            var button = Utils.FindComponent<UIButton>(
                transform,
                buttonName
            );

            // Global wave index, which takes every group to hold wavesInGroupCount waves. Group 2
            // with 5 waves per group and i = 3 gives wave 13, shown as WAVE 14.
            var waveNumber = waveGroupNumber * wavesInGroupCount + i;
            long waveMaxScore = (long)Singleton.EndlessManager.GetWaveMaxScore(waveNumber);
            string headerText = Zenmetor.Localization.Strings.GetStringFormat("WAVE {0}", waveNumber + 1);

            Utils.InitSpriteText(
                button.transform,
                "Name",
                headerText
            );
            Utils.InitSpriteText(
                button.transform,
                "Score",
                waveMaxScore.ToString()
            );

            if (Singleton.EndlessManager.IsWaveUnlocked(waveNumber))
            {
                var lockTransform = Utils.FindTransform(
                    button.transform,
                    "Lock"
                );
                if (lockTransform != null)
                {
                    // Only the lock's renderer is destroyed, and Init never restores it, so a
                    // button that was unlocked once stays without its lock graphic.
                    UnityEngine.Object.Destroy(lockTransform.renderer);
                }
            }

            badge = Utils.FindTransform(
                 button.transform,
                 "NewBadge"
             );
            layer = Const.DefaultLayer;
            // Unlike the group badge, wave badges ignore the event flag.
            if (Singleton.EndlessManager.IsWaveMaxScoreUpdated(waveNumber))
            {
                layer = Const.GUILayer;
            }
            Utils.SetLayerToRenderers(badge.gameObject, layer);

            WaveButtons.Add(button);
        }
    }

    /// <summary>
    /// Applies the same badge rules as Init but tolerates missing badges and leaves titles and
    /// scores alone. The counts passed in must match those given to Init, because the wave index is
    /// rebuilt from them.
    /// </summary>
    public void ReInitBadges(
        int wavesInGroupCount,
        int waveGroupNumber,
        bool eventEnabled)
    {
        var badge = Utils.FindTransform(
            _titleOffset,
            "NewBadge"
        );

        if (badge != null)
        {
            int layer = Const.DefaultLayer;
            if (Singleton.EndlessManager.IsWaveGroupMaxScoreUpdated(waveGroupNumber) && !eventEnabled)
            {
                layer = Const.GUILayer;
            }
            Utils.SetLayerToRenderers(badge.gameObject, layer);
        }

        foreach (var button in WaveButtons)
        {
            badge = Utils.FindTransform(
                button.transform,
                "NewBadge"
            );
            
            if (badge != null)
            {
                // IndexOf gives the button's position in WaveButtons, which equals i from Init
                // because the buttons were added in loop order.
                var waveNumber = waveGroupNumber * wavesInGroupCount + WaveButtons.IndexOf(button);
                int layer = Const.DefaultLayer;
                if (Singleton.EndlessManager.IsWaveMaxScoreUpdated(waveNumber))
                {
                    layer = Const.GUILayer;
                }
                Utils.SetLayerToRenderers(badge.gameObject, layer);
            }
        }
    }

    /// <summary>
    /// isChecked selects the checked or unchecked colour for the title and score.
    /// </summary>
    public void WaveGroupChecked(bool isChecked)
    {
        var color = isChecked ? GroupNameCheckedColor : GroupNameUncheckedColor;

        Utils.InitSpriteTextColor(
            _titleOffset,
            "Title",
            color
        );

        var spriteText = Utils.FindComponent<SpriteText>(
            _titleOffset,
            "TotalScore",
            true
        );
        if (spriteText != null)
        {
            // The total score keeps its current alpha and takes only the RGB of the chosen colour,
            // while the title takes the colour as given.
            color.a = spriteText.Color.a;
        }
        Utils.InitSpriteTextColor(
            _titleOffset,
            "TotalScore",
            color
        );
    }

    public void SetWidth(float width)
    {
        var height = _background.height;
        _background.SetSize(width, height);

        // The up and down lines follow the width but keep their own heights; SetHeight resizes
        // only the background.
        if (_backgroundDownLine != null)
        {
            _backgroundDownLine.SetSize(width, _backgroundDownLine.height);
        }

        if (_backgroundUpLine != null)
        {
            _backgroundUpLine.SetSize(width, _backgroundUpLine.height);
        }
    }

    public void SetHeight(float height)
    {
        var width = _background.width;
        _background.SetSize(width, height);
    }
}
