/*
 * Adds a back button to this object when it wakes. When tapped, it plays a cancel sound and asks
 * the scene's map flow to go to its Back view.
 */
using System;

using UnityEngine;

public class Back : MonoBehaviour
{
	public GUIUtils.Backwarder Backwarder = 
        (screenToAdjust) => {};

	public GameObject FromScreen;
	public Type ToScreenType;
	public GameObject ButtonBackPrefab;

	private MapFlowScript _flow;

	private void Awake()
	{
		GameObject container = Instantiate(ButtonBackPrefab) as GameObject;
		container.transform.parent = transform;
		container.transform.localPosition = new Vector3(0, 0, -100);

		UIButton backButton = Utils.FindComponent<UIButton>(transform, "BackButton");

		GUIUtils.HookButton(backButton, OnBackTapped);

		// Screen placements, including any in the new button and on inactive objects, are tied to
		// the UI camera.
		EZScreenPlacement[] placements = GetComponentsInChildren<EZScreenPlacement>(true);

		foreach(EZScreenPlacement p in placements)
		{
			p.renderCamera = Singleton.UI.UICamera;
		}

		// Looked up once here, and OnBackTapped relies on it.
		_flow = FindObjectOfType(typeof(MapFlowScript)) as MapFlowScript;
	}

	public void OnBackTapped()
	{
		Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);
		StartCoroutine(_flow.GoToView(MapFlowScript.TypeView.Back, 0));
	}
}
