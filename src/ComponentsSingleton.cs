using UnityEngine;
using Zenmetor.Plugins.AAds;
using Zenmetor.Plugins.ASocial;
using Zenmetor.AssetBundles;
using Zenmetor.AssetMapping;

/// <summary>
/// Singleton Object that holds global reference of the objects that controls the session
/// Use this base class for your game to have a single entry point for the application
/// </summary>
public class ComponentsSingleton : MonoBehaviour
{
	/************* USUAL SINGLETON IMPLEMENTATION *************/
	/**********************************************************/
	/**********************************************************/
	public static ComponentsConfig ComponentsConfig
	{
		get
		{
			// Lazily created on first access; later reads return the same instance.
			if (_componentsConfig == null)
			{
				_componentsConfig = new ComponentsConfig();		
			}
			
			return _componentsConfig;
		}
	}
	private static ComponentsConfig _componentsConfig = null;
	
	/// <summary>
	/// Static flag, so the block in ExecuteOnceAfterVideo runs at most once per process, even
	/// across scene loads.
	/// </summary>
	private static bool _didExecuteOnceAfterVideo = false;

	/// <summary>
	/// Create Object once and start the Session
	/// </summary>
	public static void CreateOnceAndStartSession()
	{
		// IF AN INSTANCE OF THIS OBJECT ALREADY EXISTS, DO NOTHING
		// (These means the object already exists and called a session start)
		if (GameObject.FindObjectOfType(typeof(ComponentsSingleton)) != null)
			return;
		
		// CREATE THE OBJECT THAT WILL HANDLE ALL THE PLUGINS
		GameObject NewObj = new GameObject("ComponentsSingleton");
		ComponentsSingleton ObjSingleton = NewObj.AddComponent<ComponentsSingleton>();
		// Keeps the object across scene loads, so OnApplicationPause and OnApplicationQuit still
		// reach it after the first scene unloads.
		DontDestroyOnLoad(NewObj);
		
		ObjSingleton.StartSession();		
	}
	
	public static void ExecuteOnceAfterVideo()
	{
		// Later calls do nothing once the flag is set.
		if (!_didExecuteOnceAfterVideo)
		{
			PlayHavenHelper.Init();
			// Reads ComponentsConfig, which creates the config on first use if nothing has yet.
			ServerTime.Init(true, new ServerTimeDefaultSNTPClient(ComponentsConfig.ServerTimeURL));
			
			_didExecuteOnceAfterVideo = true;
		}
		
	}
	
	//-------------------------------------------------------------------
	// Initializes the core of the client framework (Plugins).
	// For extra plugins, use a derived Sigleton Object and implement similarly. 
	//-------------------------------------------------------------------
	void StartSession()
	{
        //
        // Mono Initialization for Linux/Mac OSX to better understand the runtime exceptions
        //
        Mono.Runtime.InstallSignalHandlers();

		//
		// Native and Java Initialization
		//
		AJavaTools.Init( null );
		
		//
		// APK Verification
		//
		AJavaTools.Util.VerifySignature();
		
		//
		// Flurry and Kontagent
		//
		AStats.Init();
		AStats.MobileAppTracking.Init();

        //
        // Ad Plugins
        //
        AAds.Init(null);

		// PlayHaven gets this GameObject's name, which is "ComponentsSingleton" when
		// CreateOnceAndStartSession built it.
		AAds.PlayHaven.Init( this.gameObject.name ); 
        
		AAds.ChartBoost.Init();
		SponsorPay.Init();
		KInvite.Init();
		Gifting.Init();
        VideoAds.Init();
		SessionMFacade.Init();

		// Both analytics sessions start here and are stopped again by OnApplicationPause and
		// EndSession.
		CFlurry.StartSession(null);
		Kontagent.StartSession(null);

        //
        // Code that need to verify that is on the AApp Singleton
        //
        AJavaTools.Util.LogEventOBB();
        // Both log calls run after all ad and stats plugins have been initialized above.
        AJavaTools.Util.LogEventDataRestored();

        //
        // Google Game Services Initialization
        //
		if (!AJavaTools.Properties.IsBuildFortumo())
	        if (!AJavaTools.Properties.IsBuildAmazon())
	            PlayGameServices.Init(false, true, 7);
		
		//
		// Tapjoy 
		//
		TapjoyManager.Init();
	}
	
	
	/// <summary>
	/// Static, so it can run without an instance; it bails out early if the English bundle is not
	/// loaded.
	/// </summary>
	public static void InitAssetMapping()
	{
        //Init Locale Cache
        Zenmetor.Localization.Strings.Locale = Zenmetor.Localization.Strings.Locale;

        //
		// Push Notifications
		//
        PushNotificationsManager.Init();
		
		//
		// FlurryCache
		//
		FlurryCache.Init();
		
	   	// Set the name and path for the default main bundle
        string MainBundleName = string.Format("Assets/Localization/Replacement/{0}.asset", "en");
        
        // Load the default bundle (which must already be loaded)
        AssetGroup MainBundle = (AssetGroup)Zenmetor.AssetBundles.AssetBundles.Load(MainBundleName, typeof(AssetGroup));
		// Without the English bundle there is nothing to fall back to, so no mapping is set up at
		// all.
		if (MainBundle == null)
			return;
		
		// Set the global assets to override with the correct locale group		
		string Locale = string.Format("Assets/Localization/Replacement/{0}.asset", Zenmetor.Localization.Strings.Locale);
        // A locale with no bundle falls back to English; for example "fr" with no fr.asset loads
        // en.asset.
        if (!AssetBundles.Contains(Locale))
        {
            Locale = MainBundleName;
        }
		
		// Setup our asset mapping
        AssetMapper.Instance.Reset();
        // The mapper is reset before the English group is tagged, so groups from an earlier call
        // do not stay mapped.
        AssetMapper.Instance.TagGroup(MainBundle);

		//Load the language group
		AssetMapper.Instance.AddGroup( new AssetBundleGroupLoader(Locale) );
	}
	
	
	//-------------------------------------------------------------------
	// Called before the client close
	//-------------------------------------------------------------------
	void EndSession()
	{
		// Runs on quit even if ExecuteOnceAfterVideo never initialized PlayHavenHelper.
		PlayHavenHelper.Destroy();
		
		CFlurry.StopSession();
		Kontagent.StopSession();
	}
	
	
	void OnApplicationQuit()
	{
		EndSession();
	}
	
	
	//-------------------------------------------------------------------
	// Called from the operating system when the application changes between
	// running and paused.
	//-------------------------------------------------------------------
	void OnApplicationPause(bool pause)
	{
		// On resume, analytics sessions restart and pending rewards and popups are refreshed; on
		// pause, only the analytics sessions stop.
		if (!pause)
		{
			CFlurry.StartSession(null);
			Kontagent.StartSession(null);
			TapjoyManager.Resume();
            KInvite.QueryRewards();
			PopupManager.Resume();
		}
		else
		{
			CFlurry.StopSession();
			Kontagent.StopSession();
		}
	}
	
	void Start()
	{
		Object[] ScriptObj = GameObject.FindObjectsOfType(typeof(ComponentsSingleton));
	}
	
	
	//-------------------------------------------------------------------
	// Opens the Upgrade URL found in the firmware update
	//-------------------------------------------------------------------
	public static void FollowUpgradeLink()
	{
		Application.OpenURL(ForcedUpdate.GetUpdateURL());
	}
	
}
