// Stands in for the leaderboard score context: the player's weapons and armor that travel with a
// reported score (Utils.ParseLeaderboardContext fills it).
using System.Collections.Generic;

public class LeaderboardContext
{
    public List<PlayerWeaponData> PlayerWeapons = new List<PlayerWeaponData>();
    public ArmorData PlayerArmor;
}
