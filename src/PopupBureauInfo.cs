/*
 * Fills the three sections of a black-backed bureau info popup with localized text and places each
 * section's icon inside its sentence. Each text's {0} placeholder is replaced by enough spaces to
 * span the icon, and the icon is moved to the middle of that gap.
 */
using Zenmetor.Localization;
using UnityEngine;

public class PopupBureauInfo : MonoBehaviour
{
    #region Methods

    public void Init()
    {
        var _mainPopup = PopupManager.CreateOKPopupWindow(string.Empty, gameObject, null);
        _mainPopup.DoBlackColorForBacground();
        _mainPopup.RemoveOKButton();
        _mainPopup.RemoveCurrency();

        Transform _offset = transform.FindChild("Offset");

        for (int i = 0; i < 3; i++)
        {
            Transform _part = _offset.FindChild("Section" + (i + 1));

            SpriteText _subText = Utils.FindComponent<SpriteText>(_part, "SubText");
            if (_subText != null)
            {
                PackedSprite _icon = _subText.transform.GetComponentInChildren<PackedSprite>();

                _subText.Text = " ";
                float _single_space_width = _subText.TotalWidth;

                // Number of spaces that covers the icon: an icon width of 3.5 over a space width
                // of 1 gives (int)3.5 + 1 = 4.
                int _space_count = (int)(_icon.width / _single_space_width) + 1;

                string _spaces = string.Empty;
                for (int _space_index = 0; _space_index < _space_count; _space_index++)
                {
                    _spaces += " ";
                }

                string _temp = string.Empty;
                switch (i)
                {
                    case 0: _temp = Strings.GetString("BUREAU_INFO_1"); break;
                    case 1: _temp = Strings.GetString("BUREAU_INFO_2"); break;
                    case 2: _temp = Strings.GetString("BUREAU_INFO_3"); break;
                }

                // The unformatted template is displayed first, so the placeholder's character
                // index can be read from DisplayString before the placeholder is replaced.
                _subText.Text = _temp;

                int _index_of_device_icon_pos = _subText.DisplayString.IndexOf("{0}");

                _subText.Text = string.Format(_temp, _spaces);
                _subText.GetComponent<TextScale>().Scale();

                Vector3 _center_point = (_subText.GetInsertionPointPos(_index_of_device_icon_pos)
                                         + _subText.GetInsertionPointPos(_index_of_device_icon_pos + _space_count)) / 2;

                // Raises the icon from the gap's midpoint by half the text's BaseHeight.
                float _y = (2 * _center_point.y + _subText.BaseHeight) / 2;

                _icon.transform.position = new Vector3(_center_point.x, _y, _center_point.z);
            }
        }
    }

    #endregion
}
