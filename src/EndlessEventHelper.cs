/*
 * Static helpers for the timed game event: they fetch the current event, keep its progress record
 * under the storage key "Event.Info" and decide which prizes are due. A record is created
 * unstarted. Once started, score and wave checks add prizes to NeedGivePrizesList until it ends,
 * and rank prizes are settled after it ends through a percent lookup whose callback reloads the
 * record. A prize ID in either NeedGivePrizesList or GivedPrizesList counts as handled, and these
 * checks never add it again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class EndlessEventHelper
{
	/// <summary>
	/// SwitchCurrentGameEvent runs before the read, so the returned event reflects any switch made
	/// by that call.
	/// </summary>
	public static GameEvent GetCurrentEvent()
	{
        Singleton.GameEventsManager.SwitchCurrentGameEvent();
        return Singleton.GameEventsManager.GetCurrentGameEvent();	
	}

    /// <summary>
    /// Passes a fresh unnamed, unstarted record as the default value for the stored read.
    /// </summary>
    public static GameEventInfo GetCurrentEventInfo()
    {
        return StorageHelper.ReadXml<GameEventInfo>("Event.Info", new GameEventInfo());
    }

    public static void SaveEventInfo(GameEventInfo newInfo)
    {
        StorageManagerCached.WriteCached("Event.Info", newInfo);
    }

    /// <summary>
    /// Decides whether the start popup is due for currentEvent. If the stored name differs, a new
    /// record for this event is saved and the session score is reset. A new record is never
    /// started, so the result is then true: a started record for an earlier event gives true once
    /// the names differ. Null arguments give false.
    /// </summary>
    public static bool CheckNeedShowStartPopup(GameEvent currentEvent, GameEventInfo eventInfo)
    {
        if (currentEvent == null)
        {
            return false;
        }

        if (eventInfo == null)
        {
            return false;
        }

        if (eventInfo.NameEvent != currentEvent.GameEventName)
        {
            // Only the local variable is replaced; the caller's object still holds the old name,
            // while storage gets the new record.
            eventInfo = new GameEventInfo(currentEvent.GameEventName);
            EndlessEventHelper.SaveEventInfo(eventInfo);

            //To start new event new score from 0
            Singleton.PlayerData.SurvivalScoreForEventSession = 0; 
        }

        return !eventInfo.IsStarted;      
    }

    /// <summary>
    /// Reports whether a started event is over. IsEnded latches: once CheckEventActivity says the
    /// event is inactive, the flag is saved, and later calls return true without asking again. A
    /// null or unstarted record, or a server time of DateTime.MinValue, gives false.
    /// </summary>
    public static bool CheckEndedEvent(GameEventInfo eventInfo)
    {
        if (ServerTime.GetCurrentUTCTime() == DateTime.MinValue || eventInfo == null)
            return false;

        if (!eventInfo.IsStarted)
            return false;

        if (eventInfo.IsEnded)
            return true;

        if (!Singleton.GameEventsManager.CheckEventActivity(eventInfo))
        {
            eventInfo.IsEnded = true;
            EndlessEventHelper.SaveEventInfo(eventInfo);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Starts the rank-prize check for an ended event. It needs a network, an authenticated player
    /// and at least one rank prize (ConditionCompleteLeader above 0) that is in neither list.
    /// IsCheckLeaderboard is saved as true before the lookup, and CompleteGetEventPercent sets it
    /// back to false.
    /// </summary>
    public static void GetEndEventPrizes(GameEventInfo eventInfo)
    {
        if (!Utils.IsNetworkReachable())
            return;

        if (!SocialHelper.IsPlayerAuthenticated())
            return;

        if (eventInfo == null)
            return;

        if (!eventInfo.IsStarted)
            return;

        if (!eventInfo.IsEnded)
            return;

        GameEvent currentEvent = Singleton.GameEventsManager.GetGameEventForName(eventInfo.NameEvent);
        if (currentEvent == null)
            return;

        bool prizesLeaderNeedCheck = false;

        //Если для этих призов еще не отметились, что проверили и есть еще призы с процентами за лидерство
        foreach (GameEvent.GameEventPrize prize in currentEvent.GameEventPrizes)
        {
            if (prize.ConditionCompleteLeader > 0 &&
                eventInfo.GivedPrizesList.Find(prz => prz == prize.PrizeID) == null 
                && eventInfo.NeedGivePrizesList.Find(prz => prz == prize.PrizeID) == null)
            {
                prizesLeaderNeedCheck = true;
            }           
        }

        if (!prizesLeaderNeedCheck)
            return;

        eventInfo.IsCheckLeaderboard = true;
        EndlessEventHelper.SaveEventInfo(eventInfo);

        SocialHelper.CheckPercentOnLeaderboard(Singleton.GameEventsManager.GetEventLeaderboardID(eventInfo.NameEvent), CompleteGetEventPercent);        
    }

    /// <summary>
    /// Settles rank prizes from the player's leaderboard percent. It reads the record from storage
    /// again and repeats the started, ended and event checks. A prize whose ConditionCompleteLeader
    /// is at least the percent, with the percent above 0, goes to NeedGivePrizesList. Any other
    /// goes to GivedPrizesList, which marks it handled without an award. For
    /// ConditionCompleteLeader 10, a percent of 4 awards the prize, while 25 or 0 does not.
    /// </summary>
    static private void CompleteGetEventPercent(float percent)
    {
        GameEventInfo eventInfo = EndlessEventHelper.GetCurrentEventInfo();
        if (eventInfo == null)
            return;

        if (!eventInfo.IsStarted)
            return;

        if (!eventInfo.IsEnded)
            return;

        GameEvent currentEvent = Singleton.GameEventsManager.GetGameEventForName(eventInfo.NameEvent);
        if (currentEvent == null)
            return;

        foreach (GameEvent.GameEventPrize prize in currentEvent.GameEventPrizes)
        {
            if (prize.ConditionCompleteLeader > 0 &&
                eventInfo.GivedPrizesList.Find(prz => prz == prize.PrizeID) == null
                && eventInfo.NeedGivePrizesList.Find(prz => prz == prize.PrizeID) == null)
            {
                if (prize.ConditionCompleteLeader >= percent && percent > 0)
                {
                    eventInfo.NeedGivePrizesList.Add(prize.PrizeID);
                }
                else
                {
                    eventInfo.GivedPrizesList.Add(prize.PrizeID);
                }
            }
        }

        eventInfo.IsCheckLeaderboard = false;
        EndlessEventHelper.SaveEventInfo(eventInfo);
    }

    /// <summary>
    /// Reports the run score to the event leaderboard and queues every score prize that checkScore
    /// reaches. Only prizes with no wave and no rank condition qualify, and each needs
    /// ConditionCompleteScores at or below checkScore. With prizes at 1000 and 2000 and a score of
    /// 2500, both are queued and the one later in GameEventPrizes is returned. Returns null when
    /// nothing new was queued.
    /// </summary>
    public static GameEvent.GameEventPrize CheckScoreForGivePrize(GameEvent gameEvent, int checkScore)
    {
        if (gameEvent == null)
        {
            return null;
        }

        GameEventInfo eventInfo = EndlessEventHelper.GetCurrentEventInfo();
        if (eventInfo == null)
        {
            return null;
        }

        if (!eventInfo.IsStarted)
        {
            return null;
        }

        if (eventInfo.IsEnded)
        {
            return null;
        }

        if (!SocialHelper.IsPlayerAuthenticated())
        {
            return null;
        }

        bool checkSave = false;
        GameEvent.GameEventPrize standartPrize = null;

        //Отправляем результат на лидерборд
        if (Utils.IsNetworkReachable() && SocialHelper.IsPlayerAuthenticated())
        {
            // The score is reported only with a network, and only then can
            // SurvivalScoreForEventSession rise to it; the prize checks below run either way.
            SocialHelper.ReportLeaderboard(Singleton.GameEventsManager.GetEventLeaderboardID(eventInfo.NameEvent), checkScore, Utils.CreatePlayerLeaderboardContext());

            //Если текущий результат больше, чем был за сессию, то пересохраняем его заново
            if (checkScore > Singleton.PlayerData.SurvivalScoreForEventSession)
                Singleton.PlayerData.SurvivalScoreForEventSession = checkScore;
        }
        
        //Проверяем призы по счету
        if (gameEvent != null && gameEvent.GameEventPrizes != null)
        {
            //Только призы с условиями по очкам должны быть проверяться
            foreach (GameEvent.GameEventPrize prize in gameEvent.GameEventPrizes)
            {
                if (prize.ConditionCompleteWave <= 0 &&
                    prize.ConditionCompleteLeader <= 0 &&
                    prize.ConditionCompleteScores <= checkScore &&
                    eventInfo.GivedPrizesList.Find(prz => prz == prize.PrizeID) == null
                    && eventInfo.NeedGivePrizesList.Find(prz => prz == prize.PrizeID) == null)
                {
                    eventInfo.NeedGivePrizesList.Add(prize.PrizeID);
                    checkSave = true;
                    standartPrize = prize;
                }
            }
        }

        if (checkSave)
        {
            EndlessEventHelper.SaveEventInfo(eventInfo);
        }

        return standartPrize;
    }

    /// <summary>
    /// Queues prizes tied to exactly this wave number and returns the last one queued, or null.
    /// Rank prizes are excluded, but score conditions are not checked, so a prize matches on
    /// ConditionCompleteWave alone. For completedWaveNumber 5, only prizes with
    /// ConditionCompleteWave 5 qualify.
    /// </summary>
    public static GameEvent.GameEventPrize CheckWaveForGivePrize(GameEvent gameEvent, int completedWaveNumber)
    {
        if (gameEvent == null)
        {
            return null;
        }

        GameEventInfo eventInfo = EndlessEventHelper.GetCurrentEventInfo();
        if (eventInfo == null)
        {
            return null;
        }
        
        if (!eventInfo.IsStarted)
        {
            return null;
        }

        if (eventInfo.IsEnded)
        {
            return null;
        }

        if (!SocialHelper.IsPlayerAuthenticated())
        {
            return null;
        }

        bool checkSave = false;
        GameEvent.GameEventPrize standartPrize = null;

        if (gameEvent != null && gameEvent.GameEventPrizes != null)
        {
            //Только призы по волнам
            foreach (GameEvent.GameEventPrize prize in gameEvent.GameEventPrizes)
            {
                if (prize.ConditionCompleteLeader <= 0 &&
                    prize.ConditionCompleteWave == completedWaveNumber &&
                    eventInfo.GivedPrizesList.Find(prz => prz == prize.PrizeID) == null
                    && eventInfo.NeedGivePrizesList.Find(prz => prz == prize.PrizeID) == null)
                {
                    eventInfo.NeedGivePrizesList.Add(prize.PrizeID);
                    checkSave = true;
                    standartPrize = prize;
                }
            }
        }

        if (checkSave)
        {
            EndlessEventHelper.SaveEventInfo(eventInfo);
        }

        return standartPrize;
    }

    /// <summary>
    /// Returns the most recently queued prize that is not in GivedPrizesList and still exists in
    /// the event's prize list, or null.
    /// </summary>
    public static GameEvent.GameEventPrize FindStandardPrizeForCurrentEvent(GameEventInfo eventInfo)
    {
        if (eventInfo == null)
            return null;

        GameEvent cgEvent = Singleton.GameEventsManager.GetGameEventForName(eventInfo.NameEvent);

        GameEvent.GameEventPrize prizeForGive = null;

        if (cgEvent != null && cgEvent.GameEventPrizes != null)
        {
            //Ищем не обходимо выдать
            List<string> prizesForGive = new List<string>(eventInfo.NeedGivePrizesList);

            //Reverse, чтобы начать с последнего, а не с первого приза
            prizesForGive.Reverse();

            // The loop walks a reversed copy, so the stored list keeps its order. For
            // NeedGivePrizesList [A, B] and GivedPrizesList [B], the copy is [B, A]; B is skipped
            // and A is returned.
            foreach (string eventPrize in prizesForGive)
            {
                if (eventInfo.GivedPrizesList.Find(prz => prz == eventPrize) == null)
                {
                    //Нашли приз, который надо выдать
                    //Вовзращаем его за взрыв по умолчанию
                    prizeForGive = cgEvent.GameEventPrizes.Find(prz => prz.PrizeID == eventPrize);
                    if (prizeForGive != null)
                        return prizeForGive;
                }                
            }
        }

        return null;
    }
}
