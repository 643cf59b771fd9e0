/*
 * Seven player exit types, numbered zero to six, from idle through stationary.
 */
namespace Syleren.Player
{
	public enum EExitType
	{
		IDLE = 0,
		RUN = 1,
		MOVE_TO_LEFT = 2,
		MOVE_TO_RIGHT = 3,
		COVER = 4,
		THROW_GRENADE = 5,
		STATIONARY = 6
	}
}
