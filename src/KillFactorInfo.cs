/*
 * A serializable pair of a string id and a float factor.
 */
using PMSerializable;

public struct KillFactorInfo
{
	[Serialize]
	public string id;
	[Serialize]
	public float factor;
}
