/// <summary>
/// Popup states, with Off at -1 outside the zero-based sequence of the other three.
/// </summary>
public enum MisteryBoxPopupState
{
	Off = -1,
	PRELOTERY = 0,
	LOTERY = 1,
	GETPRIZE = 2
}
