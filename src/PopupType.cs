/// <summary>
/// Popup variants, with the default at zero and the airplane popup at one.
/// </summary>
public enum PopupType
{
	PopupDefault = 0,
	PopupAirPlane = 1
}
