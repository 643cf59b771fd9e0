/*
 * Shows a row or column of currency amounts, each made of an optional icon, an optional label and
 * a value text instantiated from prefabs. SetValues pairs values with the currency array by index
 * and creates the visuals of entries that should show. It destroys the visuals of entries that
 * should not, and steps an x or y cursor from slot to slot. SetPosition arranges one entry's parts
 * inside its slot by alignment. With centredAll, a last pass packs every part into one centered
 * line instead.
 */
using UnityEngine;

public class MulticurrencyWidget : MonoBehaviour
{
    /// <summary>
    /// The prefabs describe what to create. The hidden fields hold the live instances, which are
    /// null while the entry is hidden.
    /// </summary>
    [System.Serializable]
    public class Currency
    {
        public AutoSpriteBase iconPrefab;
        public SpriteText textValuePrefab;
        public SpriteText textLabelPrefab;

        [HideInInspector]
        public AutoSpriteBase sprite;
        [HideInInspector]
        public SpriteText textValue;
        [HideInInspector]
        public SpriteText textLabel;

        /// <summary>
        /// Composite format for the value; "{0}" turns 1500 into "1500".
        /// </summary>
        public string format = "{0}";
    }

    public Currency[] currency;
    public float itemWidth = 0;
    public float itemHeight = 0;
    public float innerSpacing = 0;
    public float itemSpacing = 0;
    public bool centredAll = false;

    /// <summary>
    /// Used only in the centredAll pass, after a label and between entries; icon to value uses a
    /// fixed 2.
    /// </summary>
    public float spacingBetweenCentredItems = 8;

    public enum ALIGNMENT
    {
        LEFT, RIGHT, WIDE, CENTER
    }
    public ALIGNMENT alignment = ALIGNMENT.WIDE;

    public enum ORIENTATION
    {
        HORIZONTAL, VERTICAL
    }
    public ORIENTATION orientation = ORIENTATION.HORIZONTAL;

    public enum DISPLAY
    {
        NONZERO_ONLY,
        ALWAYS
    }
    public DISPLAY display = DISPLAY.NONZERO_ONLY;

    public enum ANCHOR
    {
        LEFT_TOP,
        CENTER
    }
    public ANCHOR anchor = ANCHOR.LEFT_TOP;

    public float textScale = 1;
    public float iconScale = 1;

    public void SetValues(params float[] currencyValues)
    {
        float x = 0;
        float y = 0;

        if (anchor == ANCHOR.CENTER)
        {
            int visibleCount = 0;
            for (int i = 0; i < currency.Length; i++)
            {
                // Missing trailing values count as zero, so with NONZERO_ONLY their entries hide.
                float val = (i < currencyValues.Length) ? currencyValues[i] : 0;
                if (display == DISPLAY.ALWAYS || val != 0)
                    visibleCount++;
            }

            // Starts the cursor half the visible span before the origin. Three visible items 40
            // wide with spacing 10 start at x = -50, giving slots -50, 0 and 50. Vertical stacks
            // start above the origin and move down.
            if (visibleCount > 1)
            {
                if (orientation == ORIENTATION.HORIZONTAL)
                    x -= (visibleCount - 1) * (itemWidth + itemSpacing) / 2f;
                else
                    y += (visibleCount - 1) * (itemHeight + itemSpacing) / 2f;
            }
        }

        float totalTextWidth = 0;

        for (int i = 0; i < currency.Length; i++)
        {
            Currency cur = currency[i];
            float val = (i < currencyValues.Length) ? currencyValues[i] : 0;

            UpdateCurrency(cur, val, ref x, ref y);

            if (cur.textLabel != null)
            {
                // The label text is refreshed before its width is read, so the sum uses the
                // current localized string.
                LocalizationComponent loclComponent = cur.textLabel.GetComponent<LocalizationComponent>();
                if (loclComponent != null)
                    loclComponent.UpdateText();

                if (cur.textLabel.TotalWidth > 0)
                    totalTextWidth += cur.textLabel.TotalWidth + spacingBetweenCentredItems;
            }
            if (cur.sprite != null)
                totalTextWidth += cur.sprite.width + 2;
            if (cur.textValue != null)
                totalTextWidth += cur.textValue.TotalWidth;

            if (i != currency.Length - 1)
                totalTextWidth += spacingBetweenCentredItems;
        }

        // Moves every existing part onto one line at y = 0, centered on the origin, replacing the
        // positions from SetPosition. A label of 30, icon of 10, value of 20 and spacing of 8
        // total 70, with centers at -20, 8 and 25.
        if (centredAll && totalTextWidth > 0)
        {
            float currentX = 0;
            for (int i = 0; i < currency.Length; i++)
            {
                Currency cur = currency[i];
                if (cur.textLabel != null && cur.textLabel.TotalWidth > 0)
                {
                    currentX += cur.textLabel.TotalWidth / 2f;
                    cur.textLabel.transform.localPosition = Vector3.right * (currentX - totalTextWidth / 2f);
                    currentX += cur.textLabel.TotalWidth / 2f + spacingBetweenCentredItems;
                }
                if (cur.sprite != null)
                {
                    currentX += cur.sprite.width / 2f;
                    cur.sprite.transform.localPosition = Vector3.right * (currentX - totalTextWidth / 2f);
                    currentX += cur.sprite.width / 2f + 2;
                }
                if (cur.textValue != null)
                {
                    currentX += cur.textValue.TotalWidth / 2f;
                    cur.textValue.transform.localPosition = Vector3.right * (currentX - totalTextWidth / 2f);
                    currentX += cur.textValue.TotalWidth / 2f;
                }

                if (i != currency.Length - 1)
                    currentX += spacingBetweenCentredItems;
            }

        }


    }

    void UpdateCurrency(Currency cur, float val, ref float x, ref float y)
    {
        // Only a shown entry advances the cursor, so hidden entries leave no gap.
        if (display == DISPLAY.ALWAYS || val != 0)
        {
            // Created once, scaled by iconScale or textScale and put on this object's layer; later
            // calls reuse them.
            if (cur.sprite == null && cur.iconPrefab != null)
            {
                cur.sprite = (Instantiate(cur.iconPrefab.gameObject) as GameObject).GetComponent<AutoSpriteBase>();
                cur.sprite.SetSize(cur.iconPrefab.width * iconScale, cur.iconPrefab.height * iconScale);
                cur.sprite.gameObject.layer = gameObject.layer;
            }

            if (cur.textLabel == null && (cur.textLabelPrefab != null))
            {
                cur.textLabel = (Instantiate(cur.textLabelPrefab.gameObject) as GameObject).GetComponent<SpriteText>();
                cur.textLabel.SetCharacterSize(cur.textLabelPrefab.characterSize * textScale);
                cur.textLabel.gameObject.layer = gameObject.layer;
            }

            if (cur.textValue == null && cur.textValuePrefab != null)
            {
                cur.textValue = (Instantiate(cur.textValuePrefab.gameObject) as GameObject).GetComponent<SpriteText>();
                cur.textValue.SetCharacterSize(cur.textValuePrefab.characterSize * textScale);
                cur.textValue.gameObject.layer = gameObject.layer;
            }

            // Only an entry with a value text is positioned, since SetPosition measures and moves
            // that text.
            if (cur.textValue != null)
            {
                cur.textValue.Text = string.Format(cur.format, val);
                TextScale ts = cur.textValue.GetComponent<TextScale>();
                if (ts != null)
                    ts.Scale();

                SetPosition(cur.sprite, cur.textLabel, cur.textValue, x, y);
            }

            if (orientation == ORIENTATION.HORIZONTAL)
                x += itemWidth + itemSpacing;
            else
                y -= itemHeight + itemSpacing;
        }
        else
        {
            // The fields are cleared too, so showing the entry again instantiates fresh copies.
            if (cur.sprite != null)
            {
                DestroyImmediate(cur.sprite.gameObject);
                cur.sprite = null;
            }

            if (cur.textValue != null)
            {
                DestroyImmediate(cur.textValue.gameObject);
                cur.textValue = null;
            }

            if (cur.textLabel != null)
            {
                DestroyImmediate(cur.textLabel.gameObject);
                cur.textLabel = null;
            }
        }
    }

    /// <summary>
    /// x and y are the slot center. Each part is parented to this object before its local position
    /// is set, and textValue must not be null.
    /// </summary>
    void SetPosition(AutoSpriteBase sprite, SpriteText textLabel, SpriteText textValue, float x, float y)
    {
        if (sprite != null)
            sprite.gameObject.transform.parent = transform;

        if (textLabel != null)
            textLabel.gameObject.transform.parent = transform;

        textValue.gameObject.transform.parent = transform;

        float spriteX = x;
        float labelX = x;
        float valueX = x;

        float w1 = (sprite == null) ? 0 : sprite.width;
        float w2 = (textLabel == null) ? 0 : textLabel.TotalWidth;
        float w3 = textValue.TotalWidth;

        // Icon and label end innerSpacing/2 left of x, and the value starts innerSpacing/2 right
        // of it.
        if (alignment == ALIGNMENT.CENTER)
        {
            spriteX += -w1 / 2 - w2 - innerSpacing / 2;
            valueX += w3 / 2 + innerSpacing / 2;
        }
        else
        {
            // LEFT and WIDE put the icon's left edge on the slot's left edge. RIGHT packs icon,
            // label, innerSpacing and value against the right edge.
            if (alignment == ALIGNMENT.LEFT || alignment == ALIGNMENT.WIDE)
                spriteX += -itemWidth / 2 + w1 / 2;
            else // alignment == ALIGNMENT.RIGHT
                spriteX += itemWidth / 2 - w3 - innerSpacing - w1 / 2 - w2;

            // LEFT puts the value innerSpacing after the label, and the other alignments put its
            // right edge on the slot's right edge. For LEFT, slot 100 at x 0 with icon 10, label
            // 20, value 30 and spacing 4 gives centers at -45, -30 and -1.
            if (alignment == ALIGNMENT.LEFT)
                valueX += innerSpacing - itemWidth / 2 + w1 + w2 + w3 / 2;
            else
                valueX += itemWidth / 2 - w3 / 2;
        }

        // The label sits directly right of the icon, or starts at the icon position when there is
        // no icon.
        labelX = spriteX + w1 / 2 + w2 / 2;

        if (sprite != null)
            sprite.transform.localPosition = new Vector3(spriteX, y, 0);

        if (textLabel != null)
            textLabel.transform.localPosition = new Vector3(labelX, y, 0);

        textValue.transform.localPosition = new Vector3(valueX, y, 0);
    }
}
