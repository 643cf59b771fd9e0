using System.Collections;
using UnityEngine;

/// <summary>
/// Loads a scene behind a loading screen that lives across the load. Pre-loading ends when the
/// screen is up and the old scene is about to go; post-loading ends when the new scene is ready
/// and the screen is gone. A mission scene is ready once its gameplay calls
/// IAmLoadedLevelAndIAmReady; any other scene once it has loaded.
/// </summary>
public class Loading : MonoBehaviour
{
	public delegate void LoadingEndDelegate();

	private const string SCREEN_PATH = "Assets/Resources/GUI/Prefabs/Loading/{0}.prefab";

	private static Loading _instance = null;

	private string _sceneName;
	private bool _waitForLevelReady;
	private bool _levelReady;
	private GameObject _screen;
	private LoadingEndDelegate _preLoadingEnd;
	private LoadingEndDelegate _postLoadingEnd;

	public static bool Exist
	{
		get { return _instance != null; }
	}

	public static Loading LoadScene(string sceneName, bool showHint)
	{
		return LoadScene(sceneName, null, showHint, HintMessageType.None);
	}

	public static Loading LoadScene(string sceneName, string loadingScreenName, bool showHint, HintMessageType hintType)
	{
		return Create(sceneName, loadingScreenName, showHint, hintType, false);
	}

	public static Loading LoadMission(LevelBuilderUtility.LevelDescription levelDescription, string loadingScreenName, bool showHint, HintMessageType hintType)
	{
		LevelRoot.LoadedLevelDescription = levelDescription;
		GameStatistic.ClearMissionCounts();
		GameStatistic.SetValue("mission_name", levelDescription.levelName);
		StorageManagerCached.WriteCached("Player.LastPlayedMissionID", levelDescription.levelName);
		GameStatistic.SetValue("kontagent_mission_id", levelDescription.kontagentMissionID);
		StorageManagerCached.WriteCached("Player.LastPlayedKontagentMissionID", levelDescription.kontagentMissionID);
		return Create(levelDescription.levelName, loadingScreenName, showHint, hintType, true);
	}

	public static void IAmLoadedLevelAndIAmReady()
	{
		if (_instance != null)
			_instance._levelReady = true;
	}

	public void SetPreLoadingEndDelegate(LoadingEndDelegate preLoadingEnd)
	{
		_preLoadingEnd = preLoadingEnd;
	}

	public void SetPostLoadingEndDelegate(LoadingEndDelegate postLoadingEnd)
	{
		_postLoadingEnd = postLoadingEnd;
	}

	private static Loading Create(string sceneName, string loadingScreenName, bool showHint, HintMessageType hintType, bool waitForLevelReady)
	{
		GameObject go = new GameObject("Loading");
		DontDestroyOnLoad(go);
		Loading loading = go.AddComponent<Loading>();
		loading._sceneName = sceneName;
		loading._waitForLevelReady = waitForLevelReady;
		if (loadingScreenName != null)
		{
			loading._screen = Utils.LoadAndInstantiateAssetByPath(string.Format(SCREEN_PATH, loadingScreenName));
			if (loading._screen != null)
			{
				DontDestroyOnLoad(loading._screen);
				// The hint line names its kind of hint; the table holds the text.
				if (showHint && hintType != HintMessageType.None)
					Utils.InitSpriteText(loading._screen.transform, "Hint", Zenmetor.Localization.Strings.GetString("HINT_" + hintType.ToString().ToUpper()));
			}
		}
		_instance = loading;
		loading.StartCoroutine(loading.LoadRoutine());
		return loading;
	}

	private IEnumerator LoadRoutine()
	{
		// One frame for the screen to show.
		yield return null;
		if (_preLoadingEnd != null)
			_preLoadingEnd();

		Application.LoadLevel(_sceneName);
		yield return null;
		while (_waitForLevelReady && !_levelReady)
			yield return null;

		_instance = null;
		if (_screen != null)
			Destroy(_screen);
		Destroy(gameObject);
		if (_postLoadingEnd != null)
			_postLoadingEnd();
	}
}
