/*
 * Store group button whose label follows the fold state of its combo container, checked every
 * frame in Update. When folded, it shows the group's short name (or its full name) and turns the
 * decoration. When unfolded, it shows the STORE string and resets the decoration. The fold field
 * makes each switch run only once per change.
 */
using UnityEngine;

public class CK2SelectedStoreFrontGroupButton : ComboStoreFrontGroupButton {
    private ComboStoreFrontGroupContainer _comboStoreFrontGroupContainer;

    private Transform _decorationTransform;
    /// <summary>
    /// Starts folded, which matches the label set in Init, so the first frame acts only if the
    /// container is unfolded.
    /// </summary>
    private bool fold = true;

    public override void Init(ShopConfigGroup shopConfigGroup, StoreFrontGroupContainer container) {
        base.Init(shopConfigGroup, container);
        _comboStoreFrontGroupContainer = container as ComboStoreFrontGroupContainer;

        // If the highlight shader is found, every child button renders with it; otherwise the
        // buttons keep their material.
        Shader yellowAnimatedShader = Shader.Find("ckz2/UI-Animated-Per Vertex Hightlight");
        if (yellowAnimatedShader != null) {
            foreach (UIButton button in transform.GetComponentsInChildren<UIButton>()) {
                button.renderer.material.shader = yellowAnimatedShader;
            }
        }

        SpriteText nameLabel = transform.FindChild("NameLabel").GetComponent<SpriteText>();

        ShopGroupData sgd = Singleton.MiscellaneousManager.FindShopGroup(shopConfigGroup.id);
        // The group's short name is used when set; otherwise the config group's name is used.
        if (string.Empty != sgd.ShortNameId) {
            nameLabel.Text = Zenmetor.Localization.Strings.GetString(sgd.ShortNameId);
        } else {
            nameLabel.Text = Zenmetor.Localization.Strings.GetString(shopConfigGroup.nameId);
        }
        _decorationTransform = transform.FindChild("Decor");
    }

    public override void SetOnClickDelegate(OnClickDelegate onClickDelegate) {
        UIButton button = transform.FindChild("Button").GetComponent<UIButton>();

        GUIUtils.HookButton(button, delegate {
            Singleton.SoundManager.PlaySound(SoundManager.SOUND_STORE_CATEGORY_LIST);
            // The category sound plays before the caller's handler runs.
            onClickDelegate(this);
        }, true);
    }

    public override void BringIn() {
        // Should not do nothing :)
    }

    public override void FadeOut() {
        // Should not do nothing :)
    }


    void Update() {
        // Init must have set the container before the first Update.
        if (_comboStoreFrontGroupContainer.IsFolding()) {
            Fold();
        } else {
            Unfold();
        }
    }

    void Fold() {
        if (!fold) {
            SpriteText nameLabel = transform.FindChild("NameLabel").GetComponent<SpriteText>();

            ShopGroupData sgd = Singleton.MiscellaneousManager.FindShopGroup(shopConfigGroup.id);
            if (string.Empty != sgd.ShortNameId) {
                nameLabel.Text = Zenmetor.Localization.Strings.GetString(sgd.ShortNameId);
            } else {
                nameLabel.Text = Zenmetor.Localization.Strings.GetString(shopConfigGroup.nameId);
            }
            TextScale textScale = nameLabel.GetComponent<TextScale>();
            // The text is rescaled after each change because the label text differs between the
            // two states.
            textScale.Scale();

            if (_decorationTransform != null) {
                _decorationTransform.localRotation = new Quaternion(0, 0, 1, 1);
            }
            fold = true;
        }
    }

    private void Unfold() {
        if (fold) {
            SpriteText nameLabel = transform.FindChild("NameLabel").GetComponent<SpriteText>();

            nameLabel.Text = Zenmetor.Localization.Strings.GetString("STORE");

            TextScale textScale = nameLabel.GetComponent<TextScale>();
            textScale.Scale();

            if (_decorationTransform != null) {
                _decorationTransform.localRotation = Quaternion.identity;
            }
            fold = false;
        }
    }
}
