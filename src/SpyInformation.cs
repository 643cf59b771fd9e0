/*
 * Holds the current spy sighting: mission ids, max-chance flag, reward count and super-spy slot
 * index.
 */
using System.Collections.Generic;

public class SpyInformation
{
    public List<int> ListAllMissionsKontagentIds;
    public bool MaxChance;
    public int RewardCount;
    public int IdOfMisssionWithSuperSpy = -1;
}
