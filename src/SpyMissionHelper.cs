/*
 * Runs a daily spy feature on the map. Config values are read lazily from an XML file into static
 * fields. NewSpyMission uses saved state and the current local hour to decide whether to pick a
 * fresh set of spy missions, and the hour helpers turn the configured windows into countdowns.
 * Saved state lives under Spy.CountToday, Spy.HoursLastStopSpy and Spy.Info, and the static _spy
 * copy is written back through StorageManagerCached after each change. SetCheckedMission and
 * CalculateSpyReward act on the current _spy, so NewSpyMission or SpyInfo must have loaded it
 * first; CalculateSpyReward reads the MaxChance flag that SetCheckedMission can set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

using Zenmetor.Localization;

public class SpyMissionHelper
{
	/// <summary>
	/// One weighted reward entry from a find/try node: chance is its weight relative to the sum of
	/// all entries, and axisPlans is the amount awarded.
	/// </summary>
	public class SpyPrize
	{
		public float chance = 0;
		public int axisPlans = 0;
	}
	
	/// <summary>
	/// A dated window from freeInformants/timing. Both ends stay at DateTime.MinValue when the
	/// attribute is absent, and such a window never contains the current time.
	/// </summary>
	public class FreeInformantsDates
	{
		public DateTime Start = DateTime.MinValue;
		public DateTime End = DateTime.MinValue;
	}
	
	const string SPY_CONFIG = "Assets/Configs/XML/spyMissionsConfig.xml";
	
	/// <summary>
	/// The four hour-of-day fields hold -1 until ParseSpyXML fills them; the matching properties
	/// further down treat any negative value as not loaded and reparse the config.
	/// </summary>
	static float _timestartCheck = -1;
	static float _timeLoseCheck = -1;
	static float _pushtimestartCheck = -1;
	static float _pushtimeLoseCheck = -1;
	/// <summary>
	/// Defaults used until the config supplies periodBetweenSpiesInHours and countOfMaps.
	/// </summary>
	static float _periofBetweenSpawns = 24;
	static int _countOfMaps = 5;
	
	/// <summary>
	/// Cached storage values: NewSpyMission and LastSpyMissionToday reload _countWavesToday before
	/// use, while only NewSpyMission reloads _hoursLastStopSpy.
	/// </summary>
	static int _countWavesToday = 0;
	static float _hoursLastStopSpy = 0;
	static SpyInformation _spy;
	static bool _showTimer = true;
	static List<SpyPrize> _prizes;
	static List<FreeInformantsDates> _freeInformants;
	/// <summary>
	/// Stays 0 unless spies/countOfSpiesWaves is set; the wave checks compare the stored daily
	/// count against it.
	/// </summary>
	static int _countOfWaves = 0;
		
	static bool _showEndNotification = false;

	/// <summary>
	/// Returns true when the current spy has missions to play, first creating a new set when none
	/// is saved or when the day's timing allows another wave. Every early return happens before
	/// storage is read, so a blocked call leaves the static state untouched.
	/// </summary>
	public static bool NewSpyMission()
	{
		if(GameStatistic.GetValueInt("ShowBureau") > 0)
		{
			return false;
		}
		
		if(!Singleton.ShopData.IsBureauGroupUnlocked())
		{
			return false;
		}
		
		if(DailyBonusHelper.GetPendingDailyBonusReward() != null) // if we have form of free gift, delete before open spy_window
		{
			return false;
		}
		
		if(MapFlowScript.FirstView != MapFlowScript.TypeView.Map || MapView.CheckPopupUpdate)
		{
			return false;
		}
		
		bool needCreate = false;
		
		_countWavesToday = StorageHelper.ReadXml<int>("Spy.CountToday", 0);
		_hoursLastStopSpy = StorageHelper.ReadXml<float>("Spy.HoursLastStopSpy", 0);
		_spy = StorageHelper.ReadXml<SpyInformation>("Spy.Info", null);
		if(_spy == null
			|| _spy.RewardCount < 0)//old type of saved data
		{
			_spy = new SpyInformation();
			needCreate = true;
		}
		// Saved data may lack the list; an empty one keeps the Count checks below from failing on
		// null.
		if(_spy.ListAllMissionsKontagentIds == null)
		{
			_spy.ListAllMissionsKontagentIds = new List<int>();			
		}
		
		// Loads the config, and with it _countOfWaves, before the wave check below reads that
		// value.
		if(_prizes == null)
		{
			ParseSpyXML();			
		}
		
		// This branch runs only when waves remain, nothing is already being created, and both
		// configured hours were loaded (a missing attribute leaves them at -1). Once the end hour
		// is reached, the day's spy is closed. Otherwise a new set is made only if the old list is
		// empty, more than _periofBetweenSpawns hours have passed since the last stop, and the
		// start hour is reached. Example: start 9, end 23, period 4, last stop 10, now 15 gives 15
		// - 10 = 5 > 4 and 15 >= 9, so needCreate.
		if(_countWavesToday < _countOfWaves && !needCreate
			&& _timeStartCheck >= 0 && _timeLose >= 0)
		{
			float timeOfDay = GetHoursOfCurrentDay();
			if(timeOfDay - _timeLose >= 0)
			{
				// The count is written before SetCheckedMission, which then saves the cleared or
				// kept spy.
				StorageManagerCached.WriteCached("Spy.CountToday", 32);
				//end go newday
				SetCheckedMission(false, true);
			}
			else 
			{
				if(_spy.ListAllMissionsKontagentIds.Count == 0
					&& timeOfDay - _hoursLastStopSpy > _periofBetweenSpawns 
					&& timeOfDay - _timeStartCheck >= 0)
				{
					//if player don't clear spy - generate new miss and wait new day
					needCreate = true;					
				}
			}
		}
		
		bool result = false;
		
		if(needCreate)
		{						
			_spy = new SpyInformation();
			_spy.ListAllMissionsKontagentIds = new List<int>();		
			
			List<LevelProgressionInformation> maps = StorageHelper.ReadXml<List<LevelProgressionInformation>>("Level.Passed", new List<LevelProgressionInformation>());

			List<LevelBuilderUtility.LevelDescription> availableMaps = new List<LevelBuilderUtility.LevelDescription>();
			// Keeps each passed level whose description is a KillEnemies map without anti-air mode
			// or required bazookas or grenades, and whose kontagentMissionID lies in 1..254. Find
			// takes the first matching description for each passed scene.
			foreach(LevelProgressionInformation levelInformation in maps)
			{
				LevelBuilderUtility.LevelDescription level = MapFlowScript.LevelDescriptions.Find(lev=>
								lev.levelName == levelInformation.SceneName 
					 && lev.gamePlayDescription.type == GamePlayType.KillEnemies
					 && !lev.gamePlayDescription.ackackMode
					 && lev.levelInfo.MinBazookas == 0
					 && lev.levelInfo.MinGrenades == 0
					 && lev.kontagentMissionID > 0
					 && lev.kontagentMissionID < 255
					                                                      );
				if(level != null)
					availableMaps.Add(level);
			}

			// Tops the pool up with reference levels numbered 100 to 199 when there are too few
			// passed levels. TrimStart strips any leading m, i, s, o or n, so mission123 parses to
			// 123, and 123 / 100f truncates to 1; mission205 gives 2 and is skipped. Contains
			// compares by reference, so a description already in the pool is not added twice.
			if(availableMaps.Count < _countOfMaps)
			{
				List<LevelBuilderUtility.LevelDescription> refMaps = new List<LevelBuilderUtility.LevelDescription>();
				foreach(LevelBuilderUtility.LevelDescription lev in MapFlowScript.LevelDescriptions)
				{
					if(lev.isReference && lev.gamePlayDescription.type == GamePlayType.KillEnemies
					 	&& (int)(int.Parse(lev.levelName.TrimStart("mission".ToCharArray()))/100f) == 1
					 	&& !lev.gamePlayDescription.ackackMode
					 	&& lev.levelInfo.MinBazookas == 0
					 	&& lev.levelInfo.MinGrenades == 0
						)
						refMaps.Add(lev);
				}
				foreach(LevelBuilderUtility.LevelDescription lev in refMaps)
				{
					if(availableMaps.Contains(lev) == false)
						availableMaps.Add(lev);
				}
			}

			// Draws _countOfMaps distinct indices without replacement. countOfMiss holds the
			// unused indices and each pick removes one; Random.Range with int arguments excludes
			// the upper bound. With 7 maps and _countOfMaps 5, two indices are left over.
			List<int> IdsAvaible = new List<int>();
			List<int> countOfMiss = new List<int>();

			for(int i=0; i<availableMaps.Count; i++)
				countOfMiss.Add(i);

			for(int i=0; i<_countOfMaps; i++)
			{
				int idx = countOfMiss[UnityEngine.Random.Range(0, countOfMiss.Count)];
				IdsAvaible.Add(idx);
				countOfMiss.Remove(idx);
			}
			
			foreach(int Id in IdsAvaible)
			{
				_spy.ListAllMissionsKontagentIds.Add(availableMaps[Id].kontagentMissionID);
			}
			
			// Resets reward state before the sighting window opens and the spy is cached.
			_spy.MaxChance = false;
			_spy.RewardCount = 0;
							
			PopupManager.CreateSpySightingWindow();
			StorageManagerCached.WriteCached("Spy.Info", _spy);
		}

		// Also true for a spy loaded from storage with missions left, in which case no window
		// opens.
		result = _spy.ListAllMissionsKontagentIds.Count > 0;
		
		return result;
	}
	
	/// <summary>
	/// Hours until today's end hour, or 0 once that hour has passed or when it lies outside the
	/// push window. Since timeeNow + time equals _timeLose, the push checks test the end hour
	/// itself: end 22 and now 20 give 2, but a push window of 10 to 21 turns that into 0.
	/// </summary>
	public static float GetHoursBeforeEndThisSpyDay()
	{
		if(!Singleton.ShopData.IsBureauGroupUnlocked())
		{
			return 0;
		}
		
		float timeeNow = GetHoursOfCurrentDay();
		float time = _timeLose - timeeNow;
		if(time <= 0 || timeeNow+time < _pushTimeStartCheck || timeeNow+time > _pushTimeLose)
			time = 0;
		return time;
	}
	
	/// <summary>
	/// The same rule applied to the start hour: start 9 and now 7 give 2 when 9 lies inside the
	/// push window.
	/// </summary>
	public static float GetHoursBeforeStartThisSpyDay()
	{
		if(!Singleton.ShopData.IsBureauGroupUnlocked())
		{
			return 0;
		}

		float timeeNow = GetHoursOfCurrentDay();
		float time = _timeStartCheck - timeeNow;
		if(time <= 0 || timeeNow+time < _pushTimeStartCheck || timeeNow+time > _pushTimeLose)
			time = 0;
		return time;
	}
	
	/// <summary>
	/// Hours until the next wave may spawn today, computed as the period minus the hours since the
	/// last stop. The result is 0 when no waves remain, when the wait has already elapsed, when the
	/// spawn would fall at or after the end hour, or when it falls outside the push window.
	/// Example: period 4, last stop 10, now 12 gives 2, a spawn at 14; with end 13 the remaining 1
	/// hour is not more than 2, so 0.
	/// </summary>
	public static float GetHoursBeforeStartAnotherSpyInThisDay()
	{
		if(!Singleton.ShopData.IsBureauGroupUnlocked() || _countWavesToday >= _countOfWaves)
		{
			return 0;
		}

		float timeeNow = GetHoursOfCurrentDay();
		float time = _periofBetweenSpawns - (timeeNow - _hoursLastStopSpy);
		if(time <= 0 || time >= _timeLose - timeeNow || timeeNow+time < _pushTimeStartCheck || timeeNow+time > _pushTimeLose)
			time = 0;
		return time;
	}
	
	/// <summary>
	/// Hours from now until the push start hour, day days ahead, zeroed unless that count lies
	/// between the push start and end hours shifted by day - 1 days. Example: push window 10 to 20,
	/// day 1, now 15 gives 10 - 15 + 24 = 19, which is inside 10..20, so 19; at now 5 the result is
	/// 29, which exceeds 20 and becomes 0.
	/// </summary>
	public static float GetHoursBeforeStartAnotherSpyInDay(int day)
	{
		if(!Singleton.ShopData.IsBureauGroupUnlocked())
		{
			return 0;
		}

		float timeeNow = GetHoursOfCurrentDay();
		float time = _pushTimeStartCheck - timeeNow + day*24;
		if(time <= 0 || time < _pushTimeStartCheck + (day-1) * 24 || time > _pushTimeLose + (day-1) * 24)
			time = 0;
		return time;
	}
	
	/// <summary>
	/// Current local time of day as fractional hours, so 14:30:00 gives 14.5. Returns 0 while the
	/// bureau group is locked, and the countdowns above use this value as now.
	/// </summary>
	public static float GetHoursOfCurrentDay()
	{
		if(!Singleton.ShopData.IsBureauGroupUnlocked())
		{
			return 0;
		}
		
		float nowHoursNoZero = DateTime.UtcNow.ToLocalTime().Hour + DateTime.UtcNow.ToLocalTime().Minute / 60f + DateTime.UtcNow.ToLocalTime().Second / 3600f + DateTime.UtcNow.ToLocalTime().Millisecond / 3600000f;
		return nowHoursNoZero;
	}
	
	/// <summary>
	/// Hours left until the end hour as a TimeSpan; the value is negative after that hour and is
	/// not clamped.
	/// </summary>
	public static TimeSpan GetTimeLeft()
	{
		TimeSpan ts = TimeSpan.FromHours(_timeLose - GetHoursOfCurrentDay());
		return ts;
	}
	
	/// <summary>
	/// Sets RewardCount and saves the spy. A spy with MaxChance set, as SetCheckedMission marks it,
	/// gets the largest prize. Otherwise one prize is drawn by weight, and drawing the largest also
	/// sets MaxChance so that later calls repeat it.
	/// </summary>
	public static void CalculateSpyReward()
	{
		int maxReward = FindMaxReward();
		if(_spy.MaxChance)
		{
			_spy.RewardCount = maxReward;	
		}
		else
		{
			// Random.value lies in 0..1 inclusive, and the walk stops at the first prize whose
			// cumulative share reaches it; with thresholds 0.25, 0.5 and 1.0, a value of 0.3 picks
			// the second prize.
			float random = UnityEngine.Random.value;
			float maxChance = 0;
			// The total weight sums every prize entry. Chances 1, 1 and 2 give cumulative
			// thresholds of 0.25, 0.5 and 1.0.
			for(int i=0; i<SpyPrizes.Count; i++)
			{
				maxChance += SpyPrizes[i].chance;
			}
			
			float currChance = 0;
			foreach(var prize in SpyPrizes)
			{
				currChance += prize.chance;
				if(random <= currChance/maxChance)
				{
					_spy.RewardCount = prize.axisPlans;
					break;
				}
			}
			if(_spy.RewardCount == maxReward)
			{
				_spy.MaxChance = true;
			}
		}
		StorageManagerCached.WriteCached("Spy.Info", _spy);
	}
	
	/// <summary>
	/// Largest axisPlans among the prizes, or 0 when the list is empty or holds no positive amount.
	/// </summary>
	public static int FindMaxReward()
	{
		int maxReward = 0;
        foreach(var prize in SpyPrizes)
        {
			if(prize.axisPlans > maxReward)
			{
				maxReward = prize.axisPlans;
			}
        }
		return maxReward;
	}
	
	/// <summary>
	/// With end set, the spy is cleared when the player is inside a mission or no PopupSpySightings
	/// is in the scene, and kept while that window is open outside a mission. With informant set
	/// instead, the mission with the lowest mid-stage Hivemind level below 10 is marked as holding
	/// the super spy, and MaxChance is set. The result is saved whatever flags are given, including
	/// neither.
	/// </summary>
	public static void SetCheckedMission(bool informant, bool end)
	{
		if(end)
		{
			//fail
			bool drop = false;
			
			if(Utils.IsInMission)
			{
				drop = true;
			}
			else
			{
				PopupSpySightings pw = UnityEngine.Object.FindObjectOfType(typeof(PopupSpySightings)) as PopupSpySightings;
				if (pw == null)
				{
					drop = true;
				}
			}

			if(drop)
			{
				_spy = new SpyInformation();
				_spy.ListAllMissionsKontagentIds = new List<int>();		
			}
		}
		else if(informant)
		{
			int minLevel = 10;
			int kontMissIdHM = 0;
			for (int i=0; i<_spy.ListAllMissionsKontagentIds.Count; i++)
			{
				int id = _spy.ListAllMissionsKontagentIds[i];
				LevelBuilderUtility.LevelDescription mission = MapFlowScript.LevelDescriptions.Find(lev=>
								lev.kontagentMissionID == id
					                                                      );
				// Reads the Hivemind name of the middle stage at index Count / 2, so 5 stages give
				// index 2. Trimming l, e and v turns level3 into 3, and the strict < keeps the
				// first mission on ties.
				int hm = Int32.Parse(mission.stages[mission.stages.Count / 2].Hivemind.TrimStart("level".ToCharArray()));
				if(hm < minLevel)
				{
					minLevel = hm;
					kontMissIdHM = id;
				}
			}
			// If no level is below 10, kontMissIdHM stays 0 and an index is picked at random
			// within 0.._countOfMaps-1.
			if(kontMissIdHM > 0) //get preferences level
			{
				_spy.IdOfMisssionWithSuperSpy = _spy.ListAllMissionsKontagentIds.IndexOf(kontMissIdHM);
			}
			else //else random
			{
				_spy.IdOfMisssionWithSuperSpy = UnityEngine.Random.Range(0, _countOfMaps);
			}
			
			// Makes the next CalculateSpyReward give the largest prize.
			_spy.MaxChance = true;
		}
		
		StorageManagerCached.WriteCached("Spy.Info", _spy);
	}
	
	/// <summary>
	/// Rereads the daily count, then returns true if no waves remain or if another period from now
	/// would pass the end hour: now 20, period 4 and end 23 give 24 &gt; 23, so true.
	/// </summary>
	public static bool LastSpyMissionToday()
	{
		_countWavesToday = StorageHelper.ReadXml<int>("Spy.CountToday", 0);
		return _countWavesToday >= _countOfWaves || GetHoursOfCurrentDay()+_periofBetweenSpawns > _timeLose;
	}
	
	/// <summary>
	/// Loads the saved spy on first use; it stays null if nothing is stored.
	/// </summary>
	public static SpyInformation SpyInfo
	{
		get
		{
			if(_spy == null)
			{
				_spy = StorageHelper.ReadXml<SpyInformation>("Spy.Info", null);
			}
			return _spy;
		}
	}
	
	/// <summary>
	/// Lazy accessors for the parsed hours. If the attribute is missing, the field stays -1 and
	/// each access reparses the whole file, which also replaces the prize and informant lists.
	/// </summary>
	static float _timeStartCheck
	{
		get
		{
			if(_timestartCheck < 0)
			{
				ParseSpyXML();
			}
			return _timestartCheck;
		}
	}
	
	static float _timeLose
	{
		get
		{
			if(_timeLoseCheck < 0)
			{
				ParseSpyXML();
			}
			return _timeLoseCheck;
		}
	}
	
	static float _pushTimeStartCheck
	{
		get
		{
			if(_pushtimestartCheck < 0)
			{
				ParseSpyXML();
			}
			return _pushtimestartCheck;
		}
	}
	
	static float _pushTimeLose
	{
		get
		{
			if(_pushtimeLoseCheck < 0)
			{
				ParseSpyXML();
			}
			return _pushtimeLoseCheck;
		}
	}
	
	/// <summary>
	/// Parses on first access; the list is replaced by a new one on any later parse.
	/// </summary>
	public static List<SpyPrize> SpyPrizes
	{
		get
		{
			if(_prizes == null)
			{
				ParseSpyXML();
			}
			return _prizes;
		}
	}

	public static List<FreeInformantsDates> FreeInformants
	{
		get
		{
			if(_freeInformants == null)
			{
				ParseSpyXML();
			}
			return _freeInformants;
		}
	}

	/// <summary>
	/// Returns the first configured window that contains the current local time, ends excluded,
	/// whose Player.UseInformant flag, keyed by both dates, has not been set; returns null when
	/// none qualifies.
	/// </summary>
	public static FreeInformantsDates GetFreeInformant()
	{
		var actualInformants = FreeInformants.FindAll(freeInf=>freeInf.Start < DateTime.UtcNow.ToLocalTime()
		                                                           && DateTime.UtcNow.ToLocalTime() < freeInf.End);

		foreach(var actualInf in actualInformants)
		{
			if(StorageHelper.ReadBool(string.Format("Player.UseInformant.{0}.{1}", actualInf.Start, actualInf.End), false) == false)
				return actualInf;
		}

		return null;
	}

	/// <summary>
	/// These config flags default to showing the timer and hiding the end notification; unlike the
	/// lists, reading them does not trigger a parse.
	/// </summary>
	public static bool NeedShowTimer
	{
		get
		{
			return _showTimer;
		}
	}

	public static bool NeedShowEndNotification
    {
		get
		{
			return _showEndNotification;
		}
	}

	/// <summary>
	/// Reads the whole config. Every attribute is optional, and a missing one leaves the field's
	/// current value. Clock times such as 18:30 become hours of the day, 18.5; seconds are included
	/// but milliseconds are not. The Parse calls throw on malformed values.
	/// </summary>
	static void ParseSpyXML()
	{
		List<SpyPrize> prizesList = new List<SpyPrize>();
		
		XmlDocument xmlFile = Utils.LoadXMLConfig(SPY_CONFIG);
		XmlNode timingNode = xmlFile.SelectSingleNode("spyMission/timing");
		if(timingNode != null)
		{
			if(timingNode.Attributes["startTime"] != null)
			{
				DateTime tempDate = DateTime.Parse(timingNode.Attributes["startTime"].Value);
				_timestartCheck = tempDate.Hour + (tempDate.Minute / 60f) + (tempDate.Second / 3600f);
			}
			if(timingNode.Attributes["endTime"] != null)
			{
				DateTime tempDate = DateTime.Parse(timingNode.Attributes["endTime"].Value);
				_timeLoseCheck = tempDate.Hour + (tempDate.Minute / 60f) + (tempDate.Second / 3600f);
			}
		}
		XmlNode pushTimingNode = xmlFile.SelectSingleNode("spyMission/pushtiming");
		if(pushTimingNode != null)
		{
			if(pushTimingNode.Attributes["startTime"] != null)
			{
				DateTime tempDate = DateTime.Parse(pushTimingNode.Attributes["startTime"].Value);
				_pushtimestartCheck = tempDate.Hour + (tempDate.Minute / 60f) + (tempDate.Second / 3600f);
			}
			if(pushTimingNode.Attributes["endTime"] != null)
			{
				DateTime tempDate = DateTime.Parse(pushTimingNode.Attributes["endTime"].Value);
				_pushtimeLoseCheck = tempDate.Hour + (tempDate.Minute / 60f) + (tempDate.Second / 3600f);
			}
		}
		XmlNode spiesNode = xmlFile.SelectSingleNode("spyMission/spies");
		if(spiesNode != null)
		{
			if(spiesNode.Attributes["countOfSpiesWaves"] != null)
			{
				_countOfWaves = Int32.Parse(spiesNode.Attributes["countOfSpiesWaves"].Value);
			}
			if(spiesNode.Attributes["periodBetweenSpiesInHours"] != null)
			{
				_periofBetweenSpawns = Single.Parse(spiesNode.Attributes["periodBetweenSpiesInHours"].Value);
			}
		}
		XmlNode currentNode = xmlFile.SelectSingleNode("spyMission/settings");
		if(currentNode != null)
		{
			if(currentNode.Attributes["countOfMaps"] != null)
			{
				_countOfMaps = Int32.Parse(currentNode.Attributes["countOfMaps"].Value);
			}
			if(currentNode.Attributes["showTimer"] != null)
			{
				_showTimer = Boolean.Parse(currentNode.Attributes["showTimer"].Value);
			}
			if(currentNode.Attributes["endTimeNotification"] != null)
			{
				_showEndNotification = Boolean.Parse(currentNode.Attributes["endTimeNotification"].Value);
			}
		}
		// Each try node becomes one prize; a missing chance gives weight 0 and a missing axisPlans
		// gives 0 plans.
		XmlNodeList list = xmlFile.SelectNodes("spyMission/find/try");
		foreach (XmlNode node in list)
		{
			SpyPrize prize = new SpyPrize();
			if(node.Attributes["chance"] != null)
			{
				prize.chance = Single.Parse(node.Attributes["chance"].Value);
			}
			if(node.Attributes["axisPlans"] != null)
			{
				prize.axisPlans = Int32.Parse(node.Attributes["axisPlans"].Value);
			}
			prizesList.Add(prize);
		}

		// Free informant windows keep full dates rather than hours, because GetFreeInformant
		// compares them with the current date and time.
		_freeInformants = new List<FreeInformantsDates>();
		XmlNodeList freeInformants = xmlFile.SelectNodes("spyMission/freeInformants/timing");
		foreach (XmlNode currt in freeInformants)
		{
			var freeInf = new FreeInformantsDates();
			if(currt.Attributes["startTime"] != null)
			{
				freeInf.Start = DateTime.Parse(currt.Attributes["startTime"].Value);
			}
			if(currt.Attributes["endTime"] != null)
			{
				freeInf.End = DateTime.Parse(currt.Attributes["endTime"].Value);
			}
			_freeInformants.Add(freeInf);
		}
		// Assigned last: if a parse throws earlier, _prizes stays null and the next SpyPrizes
		// access parses again.
		_prizes = prizesList;
	}
}
