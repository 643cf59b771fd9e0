/*
 * Builds the settings popup: Awake finds the music and sound sliders and the notifications button,
 * stacks them vertically, then clones a slider prefab for each AddSliders entry and binds that
 * entry's handlers by method name. Start fills the sound and music sliders from SoundManager and
 * hooks drag handlers that write the values straight back. It also wires the notifications toggle
 * and turns every collected element, matched by GameObject name against _mappingInfo, into
 * controller navigation on the popup. Start reads _mainPopup, which only Init assigns, so Init
 * must run before Start; pressing OK flushes StorageManagerCached.
 */
using UnityEngine;
using Zenmetor.Localization;

public class PopupSettingsMenu : MonoBehaviour
{
	/// <summary>
	/// Loaded and instantiated once per AddSliders entry in Awake.
	/// </summary>
	private const string SLIDER_PREFAB = "Assets/Resources/GUI/Prefabs/Popups/Parts/Slider.prefab";
    /// <summary>
    /// Vertical gap between rows; each row sits this many units below the previous one.
    /// </summary>
    private const float DISTANCE_BETWEEN_ELEMENTS = 20f;
	/// <summary>
	/// Each entry becomes one cloned slider named Slider{i} by its array index, so this order must
	/// match the "Slider0"/"Slider1" names in _mappingInfo. Arguments are label, start-function
	/// name, then input-delegate name.
	/// </summary>
	private AddingSlider[] AddSliders = 
	{
        // first slider is sensitivity
        new AddingSlider(Strings.GetString("SENSITIVITY"), "StartSlider1", "OnSliderDragged1"),
        // second slider is scope sensitivity
        new AddingSlider(Strings.GetString("SCOPE SENSITIVITY"), "StartSlider2", "OnSliderDragged2"), 
	};
    /// <summary>
    /// Signature a start function must have to be bound by name in Awake; StartSlider1 and
    /// StartSlider2 match it.
    /// </summary>
    public delegate void SliderStartFunctionDelegate(UISlider slider);
    public class AddingSlider
    {
        public string TextBeforeSlider = string.Empty;
        public string NameOfDelegate = string.Empty;
        public string NameOfStartFunction = string.Empty;

        /// <summary>
        /// The parameter order (text, start, deleg) differs from the field order above, so swapping
        /// the two method names here binds each method to the wrong delegate type.
        /// </summary>
        public AddingSlider(string text, string start, string deleg)
        {
            TextBeforeSlider = text;
            NameOfDelegate = deleg;
            NameOfStartFunction = start;
        }
    }
    
	private PopupWindow _mainPopup;
    private UISlider _sound;
    private UISlider _music;
    private UIButton _gameNotifications;

    /// <summary>
    /// Filled in both Awake (extra sliders) and Start (sound, music, notifications); each element's
    /// name is its lookup key against _mappingInfo.
    /// </summary>
    private System.Collections.Generic.List<StringControlledElement> _listControlledElements = new System.Collections.Generic.List<StringControlledElement>();
    /// <summary>
    /// X on the notifications button triggers it; Left and Right held map to "-" and "+" entries
    /// for each slider; Down walks MusicSlider, SoundSlider, Slider0, Slider1 and Up walks back.
    /// The notifications button is outside the Up/Down chain.
    /// </summary>
    private readonly System.Collections.Generic.List<ControllerManager.MappingInfo> _mappingInfo = new System.Collections.Generic.List<ControllerManager.MappingInfo>()
    {
        new ControllerManager.MappingInfo(ControlledActions.ActionType.X, ControlledActions.ActionState.Down, "NotificationsButton", "NotificationsButton"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Left, ControlledActions.ActionState.Press, "-SoundSlider", "-SoundSlider"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Right, ControlledActions.ActionState.Press, "+SoundSlider", "+SoundSlider"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Left, ControlledActions.ActionState.Press, "-MusicSlider", "-MusicSlider"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Right, ControlledActions.ActionState.Press, "+MusicSlider", "+MusicSlider"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Left, ControlledActions.ActionState.Press, "-Slider0", "-Slider0"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Right, ControlledActions.ActionState.Press, "+Slider0", "+Slider0"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Left, ControlledActions.ActionState.Press, "-Slider1", "-Slider1"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Right, ControlledActions.ActionState.Press, "+Slider1", "+Slider1"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Down, ControlledActions.ActionState.Down, "MusicSlider", "SoundSlider"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Down, ControlledActions.ActionState.Down, "SoundSlider", "Slider0"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Down, ControlledActions.ActionState.Down, "Slider0", "Slider1"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Up, ControlledActions.ActionState.Down, "Slider1", "Slider0"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Up, ControlledActions.ActionState.Down, "Slider0", "SoundSlider"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Up, ControlledActions.ActionState.Down, "SoundSlider", "MusicSlider"),
        new ControllerManager.ListMappingInfo("slidersList", new System.Collections.Generic.List<string>()
        {
            "MusicSlider",
            "SoundSlider",            
            "Slider0",
            "Slider1",
        })
    };   

	private void Awake()
	{
        // All three lookups run on this object's own hierarchy.
        _sound = Utils.FindComponent<UISlider>(transform, "SoundSlider");
        _music = Utils.FindComponent<UISlider>(transform, "MusicSlider");
        _gameNotifications = Utils.FindComponent<UIButton>(transform, "NotificationsButton");

        // Parent of the cloned sliders, re-centred once every row is placed.
        Transform SettingsElements = Utils.FindTransform(transform, "SettingsElements");

        // Running y position; rows land at 0 (music), -20 (sound), -40 (notifications), then -60
        // and -80 for the two extra sliders.
        float height = 0f;

        // Moves the slider's parent so its row moves as one; x and z are kept and only y changes.
        _music.transform.parent.localPosition = new Vector3(_music.transform.parent.localPosition.x, height, _music.transform.parent.localPosition.z);
        height -= DISTANCE_BETWEEN_ELEMENTS;

        _sound.transform.parent.localPosition = new Vector3(_sound.transform.parent.localPosition.x, height, _sound.transform.parent.localPosition.z);
        height -= DISTANCE_BETWEEN_ELEMENTS;

        _gameNotifications.transform.parent.localPosition = new Vector3(_gameNotifications.transform.parent.localPosition.x, height, _gameNotifications.transform.parent.localPosition.z);

        if (AddSliders != null && AddSliders.Length > 0)
        {
            for (int i = 0; i < AddSliders.Length; i++)
            {
                height -= DISTANCE_BETWEEN_ELEMENTS;
                // The prefab is loaded again on each pass of the loop.
                GameObject addSlider = Instantiate(Utils.LoadAssetByPath(SLIDER_PREFAB)) as GameObject;
                // The name becomes the element key, so it must match the Slider{i} entries in
                // _mappingInfo.
                addSlider.name = string.Format("Slider{0}", i);
                addSlider.transform.parent = SettingsElements;

                SpriteText addText = addSlider.GetComponent<SpriteText>();
                addText.Text = AddSliders[i].TextBeforeSlider;

                TextScale addTextScale = addSlider.GetComponent<TextScale>();
                // Re-scales the label after its text has changed.
                addTextScale.Scale();

                UISlider addWorkingSlider = addSlider.GetComponentInChildren<UISlider>();                              
                // The inner slider takes the outer object's name because the inner slider is the
                // one registered below, and the mapping looks it up by that name.
                addWorkingSlider.name = addSlider.name;
                // Start runs here before any start function assigns Value, the same order Start
                // uses for the sound and music sliders.
                addWorkingSlider.Start();

                if (AddSliders[i].NameOfDelegate != string.Empty)
                {                    
                    // Binds the named instance method on this component as the slider's input
                    // handler; a name that matches no method with the EZInputDelegate signature
                    // makes CreateDelegate throw.
                    addWorkingSlider.SetInputDelegate(System.Delegate.CreateDelegate(typeof(EZInputDelegate), this, AddSliders[i].NameOfDelegate) as EZInputDelegate);                    
                }

                if (AddSliders[i].NameOfStartFunction != string.Empty)
                {
                    // The start function runs right away on the new slider to load its saved
                    // value.
                    SliderStartFunctionDelegate del = System.Delegate.CreateDelegate(typeof(SliderStartFunctionDelegate), this, AddSliders[i].NameOfStartFunction) as SliderStartFunctionDelegate;
                    del(addWorkingSlider);
                }

                // Uses x and z from the sound row's parent so the extra sliders line up with the
                // built-in rows.
                addSlider.transform.localPosition = new Vector3(_sound.transform.parent.localPosition.x, height, _sound.transform.parent.localPosition.z);

                _listControlledElements.Add(new StringControlledElement(addWorkingSlider.name, addWorkingSlider));
            }
        }

        // Shifts the stack up by half its height plus 8: with two extra sliders height ends at
        // -80, so -80/2 - 8 = -48 and Vector3.down * -48 raises it by 48 units.
        SettingsElements.localPosition = Vector3.down * (height / 2f - 8f);        
	}

    private void StartSlider1(UISlider slider)
    {
        // Fills the slider from the saved sensitivity when it is created.
        slider.Value = Singleton.PlayerData.Sensitivity;
    }

    /// <summary>
    /// Acts only on drag events; the slider is read from the parent of the pointer's target object.
    /// </summary>
    private void OnSliderDragged1(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
        {
            UISlider slider = ptr.targetObj.transform.parent.GetComponent<UISlider>();

            // With one extra slider it drives both sensitivities; with two (the current table) it
            // sets only Sensitivity, because Slider1 handles scope; any other count writes
            // nothing.
            switch (AddSliders.Length)
            {
                case 1:
                    Singleton.PlayerData.Sensitivity = slider.Value;
                    Singleton.PlayerData.ScopeSensitivity = slider.Value;
                    break;
                case 2:
                    Singleton.PlayerData.Sensitivity = slider.Value;
                    break;
            }
        }
    }

    private void StartSlider2(UISlider slider)
    {
        slider.Value = Singleton.PlayerData.ScopeSensitivity;
    }

    /// <summary>
    /// Drag handler for the second extra slider; it writes only ScopeSensitivity.
    /// </summary>
    private void OnSliderDragged2(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
        {
            UISlider slider = ptr.targetObj.transform.parent.GetComponent<UISlider>();

            Singleton.PlayerData.ScopeSensitivity = slider.Value;
        }
    }

	private void Start()
	{
        // Both sliders are started before their Value is assigned below.
        _sound.Start();
        _music.Start();

        _sound.Value = SoundManager.SoundVolume;
        _music.Value = SoundManager.MusicVolume;

		_sound.SetInputDelegate(new EZInputDelegate(OnSoundSliderDragged));
		_music.SetInputDelegate(new EZInputDelegate(OnMusicSliderDragged));

		// Registered under their GameObject names, which _mappingInfo refers to as "SoundSlider"
		// and "MusicSlider".
		_listControlledElements.Add(new StringControlledElement(_sound.name, _sound));
		_listControlledElements.Add(new StringControlledElement(_music.name, _music));

        if (_gameNotifications != null)
        {
            GUIUtils.HookButton(_gameNotifications, ToggleNotifications);
            // Syncs the ON/OFF visuals with the stored setting before the button is used.
            SetNotifications(PushNotificationsManager.NotificationsEnable);

            _listControlledElements.Add(new StringControlledElement(_gameNotifications.name, _gameNotifications));
        }

        // Turns named elements into controller elements by matching them against _mappingInfo; the
        // popup's list changes only when at least one element results.
        System.Collections.Generic.List<BaseControlledElement> listControl = ControllerManager.ParseListToControlledElements(_listControlledElements, _mappingInfo);
        if (listControl.Count > 0)
        {            
            _mainPopup.MappingActiveElements.AddRange(listControl);
        }        
	}

    private void OnDestroy()
    {
        // Releases the handler that Start hooked onto the notifications button.
        GUIUtils.UnHookButton(_gameNotifications);
    }

	public void Init()
	{
		// Makes an OK popup that hosts this object and calls OKButtonPressed on confirm; the popup
		// also receives the mapped elements in Start.
		_mainPopup = PopupManager.CreateOKPopupWindow(Strings.GetString("SETTINGS"), gameObject, OKButtonPressed , false);
		_mainPopup.RemoveCloseButton();
		_mainPopup.RemoveCurrency();
	}
	
	private void OnSoundSliderDragged(ref POINTER_INFO ptr)
	{
		if (POINTER_INFO.INPUT_EVENT.DRAG == ptr.evt)
		{
			SoundManager.SoundVolume = _sound.Value;
		}
	}
	
	private void OnMusicSliderDragged(ref POINTER_INFO ptr)
	{
		if (POINTER_INFO.INPUT_EVENT.DRAG == ptr.evt)
		{
			SoundManager.MusicVolume = _music.Value;
		}		
	}
	
	private void OKButtonPressed()
	{
		// Volume and sensitivity changes are written as they happen; OK only flushes cached
		// storage.
		StorageManagerCached.Flush();
	}

    private void ToggleNotifications()
    {
        // Flips the stored value, then updates both the setting and the button through
        // SetNotifications.
        SetNotifications(!PushNotificationsManager.NotificationsEnable);
    }
	
    private void SetNotifications(bool notificationsEnabled)
    {
        PushNotificationsManager.NotificationsEnable = notificationsEnabled;
        SetNotificationsButton(notificationsEnabled);
    }
	
	private void SetNotificationsButton(bool notificationsEnabled)
	{
		// Exactly one of the ON and OFF children is active, matching the flag.
		_gameNotifications.transform.FindChild("ON").gameObject.SetActive(notificationsEnabled);
		_gameNotifications.transform.FindChild("OFF").gameObject.SetActive(!notificationsEnabled);
	}
}
