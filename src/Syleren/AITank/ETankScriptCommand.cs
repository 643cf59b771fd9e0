/*
 * Commands for a scripted tank, each one read and written through its Serialize string.
 */
using PMSerializable;

namespace Syleren.AITank
{
	public enum ETankScriptCommand
	{
		[Serialize("IDLE")]
		IDLE = 0,
		[Serialize("TANK_WARNING")]
		TANK_WARNING = 1,
		[Serialize("IDLE_TUT")]
		IDLE_TUT = 2,
		[Serialize("TELEPORT")]
		TELEPORT = 3,
		[Serialize("START_MOVE")]
		START_MOVE = 4,
		[Serialize("MOVE")]
		MOVE = 5,
		[Serialize("END_MOVE")]
		END_MOVE = 6,
		[Serialize("ROTATION_TO_POINT")]
		ROTATION_TO_POINT = 7,
		[Serialize("ROTATION_TO_TARGET")]
		ROTATION_TO_TARGET = 8,
		[Serialize("GUN_FIRE")]
		GUN_FIRE = 9,
		[Serialize("MACHINE_GUN_FIRE")]
		MACHINE_GUN_FIRE = 10,
		[Serialize("SPAWN_EFFECT")]
		SPAWN_EFFECT = 11,
		/// <summary>
		/// The last three serialized strings differ from their member names, so data files must use
		/// those strings exactly as written.
		/// </summary>
		[Serialize("GOTOCOMMAND")]
		GO_TO_COMMAND = 12,
		[Serialize("GOTOCOMRANDOMMAND")]
		GO_TO_COMMAND_RANDOM = 13,
		[Serialize("GOTOCOMPOINTLESSCOMMAND")]
		GO_TO_COMMAND_POINT_LESS = 14
	}
}
