/*
 * Player poses (normal, cover and scope), visible only inside this assembly because the enum is
 * internal.
 */
using Syleren.Weapon;

namespace Syleren.Player
{
	internal enum EPose
	{
		NORMAL = 0,
		COVER = 1,
		SCOPE = 2
	}
}
