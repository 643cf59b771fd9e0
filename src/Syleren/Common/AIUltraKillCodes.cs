namespace Syleren.Common
{
	/// <summary>
	/// Status bits added to a kill's combo mask; they match UltraKillInfo.EnemyState, whose
	/// DEFAULT bit (1) is the combo's starting value.
	/// </summary>
	public enum AIUltraKillCodes
	{
		KILL_FROM_PSYCHO		= 1 << 1,
		KILL_FROM_FREEZE		= 1 << 2,
		KILL_FROM_FLY			= 1 << 3,
		KILL_FROM_FLAMETHROWER	= 1 << 4,
		KILL_FROM_POISON		= 1 << 5,
		KILL_FROM_STUN			= 1 << 6,
		KILL_FROM_SHOCKED		= 1 << 7,
		KILL_FROM_SURRENDERER	= 1 << 8
	}
}
