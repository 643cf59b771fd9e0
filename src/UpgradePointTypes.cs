/*
 * Upgrade point kinds, where only PARAM1 to PARAM4 carry serialized names.
 */
using PMSerializable;

public enum UpgradePointTypes
{
	NULL = 0,
	[Serialize("Param1")]
	PARAM1 = 1,
	[Serialize("Param2")]
	PARAM2 = 2,
	[Serialize("Param3")]
	PARAM3 = 3,
	[Serialize("Param4")]
	PARAM4 = 4,
	UNIQUE = 5,
	BREAKTHROUGH = 6
}
