public enum MisteryBoxPopupState
{
	PRELOTERY = 0,
	LOTERY = 1,
	GETPRIZE = 2
}
