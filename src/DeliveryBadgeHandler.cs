/*
 * Shows a delivery countdown badge for an inventory shop item and removes it when the delivery is
 * due. Init loads the stored start flag and start time. The first time the network is reachable,
 * the current server time becomes the start, and both values are cached under keys built from the
 * item id. Each frame, Update repeats that start check, takes start plus delivery time minus now
 * as the remaining time, shows it or a no-network message, and rescales the text. A finished
 * countdown or a pending delivery ends the badge.
 */
using System;
using UnityEngine;

public class DeliveryBadgeHandler : MonoBehaviour
{
    private InventoryShopItem _item;
    private SpriteText _timerText;
    private TextScale _timerTextScale;

    private bool _isDeliveryShopItemStart;
    private DateTime _startDateTime = DateTime.MinValue;
    private DateTime _endDateTime   = DateTime.MinValue;
    private TimeSpan _timeDelivery  = TimeSpan.Zero;
    /// <summary>
    /// Starts at MaxValue so the zero check in Update cannot remove the badge before a countdown
    /// has been computed.
    /// </summary>
    private TimeSpan _remainingTimeDelivery = TimeSpan.MaxValue;

    private string _noNetworkLocalized     = String.Empty;
    private string _deliveryTimeLocalized  = String.Empty;
    private string _remainingTimeDeliveryStr = String.Empty;

    public void Init(ShopConfigItem item)
    {
        // Any item that is not an InventoryShopItem makes the cast give null, and the badge is
        // destroyed at once.
        _item = item as InventoryShopItem;
        if(_item != null)
        {
            _timerText      = Utils.FindComponent<SpriteText>(transform, "TimerText", true);
            _timerTextScale = _timerText.GetComponent<TextScale>();

            _noNetworkLocalized = Zenmetor.Localization.Strings.GetString("NO NETWORK CONNECTION");
            _deliveryTimeLocalized = Zenmetor.Localization.Strings.GetString("DELIVERY") + ": {0}";

            _isDeliveryShopItemStart = StorageHelper.ReadBool("DeliveryShopItem." + _item.id + "Start", false);
            _startDateTime = StorageHelper.ReadXml<DateTime>("DeliveryShopItem." + _item.id + "ServerTime", DateTime.MinValue);
            _timeDelivery = _item.timeDelivery;

            // Offline, the stored start is kept but no new start is recorded, the end time stays
            // unset and the remaining time stays at MaxValue.
            if(!Utils.IsNetworkReachable())
            {
                return;
            }

            // Only the first online call starts the clock; later calls reuse the start already
            // held, so the countdown does not restart.
            if(!_isDeliveryShopItemStart)
            {
                _isDeliveryShopItemStart = true;
                _startDateTime = ServerTime.GetCurrentUTCTime();

                StorageManagerCached.WriteCachedNoDirty("DeliveryShopItem." + _item.id + "Start", _isDeliveryShopItemStart);
                StorageManagerCached.WriteCachedNoDirty("DeliveryShopItem." + _item.id + "ServerTime", _startDateTime);
            }

            _endDateTime = _startDateTime.Add(_timeDelivery);
            DateTime nowTime = ServerTime.GetCurrentUTCTime();
            int nowTimeCompare = DateTime.Compare(nowTime, _endDateTime);

            // For example, start 10:00 plus 2 h gives an end of 12:00, and at 11:30 the remaining
            // time is 30 min. Past the end, the value is left unchanged here and Update clamps it
            // to zero.
            if(nowTimeCompare <= 0)
            {
                _remainingTimeDelivery = _endDateTime.Subtract(nowTime);
            }
        }
        else
        {
            DestroyBadge();
        }
    }

    private void DestroyBadge()
    {
        if(gameObject != null)
        {
            DestroyObject(gameObject);
        }
    }

    private void Update()
    {
        if(Utils.IsNetworkReachable())
        {
            // This uses the same start rule as Init, so a badge created offline starts its
            // countdown on the first frame the network is back.
            if(!_isDeliveryShopItemStart)
            {
                _isDeliveryShopItemStart = true;
                _startDateTime = ServerTime.GetCurrentUTCTime();

                StorageManagerCached.WriteCachedNoDirty("DeliveryShopItem." + _item.id + "Start", _isDeliveryShopItemStart);
                StorageManagerCached.WriteCachedNoDirty("DeliveryShopItem." + _item.id + "ServerTime", _startDateTime);
            }

            _endDateTime = _startDateTime.Add(_timeDelivery);

            DateTime nowTime = ServerTime.GetCurrentUTCTime();
            int nowTimeCompare = DateTime.Compare(nowTime, _endDateTime);

            if(nowTimeCompare <= 0)
            {
                _remainingTimeDelivery = _endDateTime.Subtract(nowTime);
            }
            else
            {
                _remainingTimeDelivery = TimeSpan.Zero;
            }

            // Total hours are shown, so a remaining time of one day or more keeps the days. For
            // example, 1 day 2 h 3 m 4 s displays as 26:03:04.
            _remainingTimeDeliveryStr = String.Format("{0:00}:{1:00}:{2:00}", (int)_remainingTimeDelivery.TotalHours,
                                                                              _remainingTimeDelivery.Minutes,
                                                                              _remainingTimeDelivery.Seconds);
            _timerText.Text = String.Format(_deliveryTimeLocalized, _remainingTimeDeliveryStr);
        }
        else
        {
            // Offline, the countdown is neither recomputed nor shown, so the last remaining value
            // still drives the removal check below.
            _timerText.Text = _noNetworkLocalized;
        }

        _timerTextScale.Scale();

        // A pending delivery also removes this badge, but only a countdown reaching zero while
        // none is pending adds one more to the count.
        if(_remainingTimeDelivery.TotalSeconds == 0 || Singleton.PlayerData.DeliveryAmount > 0)
        {
            if(Singleton.PlayerData.DeliveryAmount <= 0)
            {
                Singleton.PlayerData.DeliveryAmount++;
            }
            DestroyBadge();
        }
    }
}
