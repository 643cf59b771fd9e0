/*
 * Settings for a touch screen keyboard, where each flag is hidden from the inspector and excluded
 * from serialization.
 */
using UnityEngine;

public struct KEYBOARD_INFO
{
	[HideInInspector]
	[System.NonSerialized]
	public TouchScreenKeyboardType type;
	[HideInInspector]
	[System.NonSerialized]
	public bool autoCorrect;
	[HideInInspector]
	[System.NonSerialized]
	public bool multiline;
	[HideInInspector]
	[System.NonSerialized]
	public bool secure;
	[HideInInspector]
	[System.NonSerialized]
	public bool alert;
	[HideInInspector]
	[System.NonSerialized]
	public bool hideInput;
	/// <summary>
	/// The only field without the hide and non-serialized attributes.
	/// </summary>
	public int insert;
}
