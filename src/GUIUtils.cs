using UnityEngine;

/// <summary>
/// GUI helpers: button hooks, screen switches, prefab spawning, screen proportions and the checks
/// for the popups that the map shows on its own.
/// </summary>
public static class GUIUtils
{
	public delegate void ButtonDelegate();

	public delegate void Backwarder(GameObject screen);

	public delegate Backwarder BackwarderGenerator();

	public delegate void OnEquipStateChangedDelegate();

	public delegate void OnDurabilityItemEquipChangedDelegate(int id);

	// The GUI is laid out for a 3:2 screen.
	private const float BASE_ASPECT = 1.5f;

	/// <summary>
	/// Calls buttonDelegate when the button is tapped; replacing (the default) drops what the
	/// button called before, otherwise it is called after that.
	/// </summary>
	public static void HookButton(UIButton button, ButtonDelegate buttonDelegate, bool replace = true)
	{
		EZValueChangedDelegate onTap = delegate(IUIObject obj)
		{
			buttonDelegate();
		};
		if (replace)
			button.SetValueChangedDelegate(onTap);
		else
			button.AddValueChangedDelegate(onTap);
	}

	public static void UnHookButton(UIButton button)
	{
		button.SetValueChangedDelegate(null);
	}

	/// <summary>
	/// A tap on the button switches from the TFrom screen to the TTo screen (given, or a new one from
	/// the store's view of that type's name, since the map destroys it on leaving): its Back leads
	/// back to the TFrom screen, restored by the backwarder made at the tap, and adjust prepares it.
	/// </summary>
	public static void HookScreenSwitchButton<TFrom, TTo>(UIButton button, GameObject toScreen, Backwarder adjust, BackwarderGenerator backwarderGenerator)
		where TFrom : Component
		where TTo : Component
	{
		HookButton(button, delegate
		{
			GameObject to = toScreen != null ? toScreen : Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/" + typeof(TTo).Name + ".prefab");
			Back back = to.GetComponent<Back>();
			if (back != null)
			{
				back.FromScreen = ((TFrom)Object.FindObjectOfType(typeof(TFrom))).gameObject;
				back.ToScreenType = typeof(TFrom);
				back.Backwarder = backwarderGenerator();
			}
			adjust(to);
		});
	}

	public static GameObject SpawnPrefab(Transform parent, string prefabPath)
	{
		return Attach(parent, Utils.LoadAndInstantiateAssetByPath(prefabPath));
	}

	public static GameObject SpawnChildPrefab(Transform parent, GameObject prefab)
	{
		return Attach(parent, (GameObject)Object.Instantiate(prefab));
	}

	private static GameObject Attach(Transform parent, GameObject go)
	{
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		return go;
	}

	public static float GetAspect()
	{
		return (float)Screen.width / Screen.height;
	}

	public static float GetAspectModifier()
	{
		return GetAspect() / BASE_ASPECT;
	}

	public static float GetEZHeight()
	{
		return Singleton.UI.UICamera.orthographicSize * 2f;
	}

	public static float GetEZWidth()
	{
		return GetEZHeight() * GetAspect();
	}

	/// <summary>
	/// Each level-up screen shown catches OldLevel up by one.
	/// </summary>
	public static bool ShouldShowLevelUpScreen()
	{
		return Singleton.PlayerData.OldLevel < Singleton.PlayerData.Level;
	}

	/// <summary>
	/// The bureau is still locked though the mission that unlocks it has been won.
	/// </summary>
	public static bool ShouldShowUnlockBureauWindow()
	{
		return !Singleton.ShopData.IsBureauGroupUnlocked()
			&& Singleton.LevelProgression.GetPassedByName("mission" + Singleton.PlayerData.UnlockBureauMissionWin) != null;
	}

	/// <summary>
	/// A top secret mission was won for the first time and its prize is not given yet.
	/// </summary>
	public static bool ShouldShowPrizeForTestBureauWindow()
	{
		return StorageHelper.ReadBool("ShouldGivePrize", false);
	}
}
