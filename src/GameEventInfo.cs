/*
 * Stored progress of one game event: which event it belongs to, whether it has started or ended,
 * whether a leaderboard check is pending, which prize IDs are queued and which are handled, and
 * the CountSpiesSpawnedOfWaves map. Both constructors create empty collections, so a freshly made
 * record needs no null checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameEventInfo
{
	public string NameEvent = string.Empty;
	public bool IsStarted;

	public List<string> NeedGivePrizesList;

	public List<string> GivedPrizesList;

	public bool IsEnded;

	public bool IsCheckLeaderboard;

	public XmlDictionary<int, int> CountSpiesSpawnedOfWaves;

	public GameEventInfo()
	{
		IsStarted = false;
		NeedGivePrizesList = new List<string>();
		GivedPrizesList = new List<string>();
		NameEvent = string.Empty;
		IsEnded = false;
		IsCheckLeaderboard = false;
		CountSpiesSpawnedOfWaves = new XmlDictionary<int, int>();
	}

	public GameEventInfo(string newName)
	{
		IsStarted = false;
		NeedGivePrizesList = new List<string>();
		GivedPrizesList = new List<string>();
		NameEvent = newName;
		IsEnded = false;
		IsCheckLeaderboard = false;
		CountSpiesSpawnedOfWaves = new XmlDictionary<int, int>();
	}
}
