using UnityEngine;

public class MobileAppTrackingManager : MonoBehaviour
{
	#region Public methods
	
	public static void Init()
	{
		MobileAppTrackingManager[] _mobileAppTrackingManager = FindObjectsOfType(typeof(MobileAppTrackingManager)) as MobileAppTrackingManager[];

		if (_mobileAppTrackingManager != null)
		{
			if (_mobileAppTrackingManager.Length > 0)
			{
				return;
			}
		}

		GameObject _mobileAppTrackingObject = new GameObject(MOBILE_APP_TRACKING_OBJECT_NAME);
		_mobileAppTrackingObject.AddComponent<MobileAppTrackingManager>();
		DontDestroyOnLoad(_mobileAppTrackingObject);

#if UNITY_IPHONE
		Zenmetor.MobileAppTracking.MobileAppTracking.Init("YOUR_ADVERTISER_ID", "YOUR_CONVERSION_KEY");	//IOS ID
#else
		Zenmetor.MobileAppTracking.MobileAppTracking.Init("YOUR_ADVERTISER_ID", "YOUR_CONVERSION_KEY");	//Android ID
#endif
	}

	private void Awake()
	{
		_lastSavedTime = StorageHelper.ReadFloat("Player.TotalPlayedTime", 0.0f);

		_isEven15Sended = StorageHelper.ReadBool("MobileAppTracking.Event15Sended", false);
		_isEven30Sended = StorageHelper.ReadBool("MobileAppTracking.Event30Sended", false);
		_isEven60Sended = StorageHelper.ReadBool("MobileAppTracking.Event60Sended", false);

		if (_isEven15Sended && _isEven30Sended && _isEven60Sended)
		{
			enabled = false;
		}
	}

	public static void TutorialComplete()
	{
		AStats.MobileAppTracking.TrackAction("tutorial_complete");
	}

	public static void IAPPurchased(string itemName, float itemPrice, string currencyCode)
	{
	}

	private void Update()
	{
		if (_lastSavedTime + Time.time >= TIME_15_MINUTES && _isEven15Sended == false)
		{
			_isEven15Sended = true;
            StorageManagerCached.WriteCached("MobileAppTracking.Event15Sended", _isEven15Sended);
            StorageManagerCached.Flush();

            Zenmetor.MobileAppTracking.MobileAppTracking.TrackAction("event_15");
        }

		if (_lastSavedTime + Time.time >= TIME_30_MINUTES && _isEven30Sended == false)
		{
			_isEven30Sended = true;
            StorageManagerCached.WriteCached("MobileAppTracking.Event30Sended", _isEven30Sended);
            StorageManagerCached.Flush();

            Zenmetor.MobileAppTracking.MobileAppTracking.TrackAction("event_30");
		}

		if (_lastSavedTime + Time.time >= TIME_60_MINUTES && _isEven60Sended == false)
		{
			_isEven60Sended = true;
            StorageManagerCached.WriteCached("MobileAppTracking.Event60Sended", _isEven60Sended);
            StorageManagerCached.Flush();

            Zenmetor.MobileAppTracking.MobileAppTracking.TrackAction("event_60");
			GameAnalyticsKontagent.Event60Minutes();

		}
	}

	private void OnApplicationQuit()
	{
        StorageManagerCached.WriteCached("Player.TotalPlayedTime", _lastSavedTime + Time.time);
        StorageManagerCached.Flush();
    }

	#endregion


	#region Private consts

	private const string MOBILE_APP_TRACKING_OBJECT_NAME = "MobileAppTrackingManager";

	private const float TIME_15_MINUTES = 900.0f;
	private const float TIME_30_MINUTES = 1800.0f;
	private const float TIME_60_MINUTES = 3600.0f;

	#endregion


	#region Private fileds

	private bool _isEven15Sended;
	private bool _isEven30Sended;
	private bool _isEven60Sended;
	private float _lastSavedTime;

	#endregion
	
		
}
