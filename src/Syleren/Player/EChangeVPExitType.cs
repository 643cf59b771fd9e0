/*
 * Two exit poses, either plain idle or bazooka idle.
 */
using PMSerializable;

namespace Syleren.Player
{
	public enum EChangeVPExitType
	{
		IDLE = 0,
		BAZOOKA_IDLE = 1
	}
}
