/*
 * Loads the seasonal configuration XML into two static lists when an instance is constructed, and
 * answers static queries with the first entry whose timing range contains the current time. Before
 * any construction, or when no entry matches, the getters return null. The prize lookups also
 * consult stored per-event counters and write currentYear onto the shared entry they return, which
 * later lookups may overwrite.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class SeasonalContentManager
{
    private const string SEASONAL_CONTENT_DATA = @"Assets/Configs/XML/seasonal_content.xml";
    
    private static List<SeasonalContentInfo> _contentInfos;
    private static List<OneTimePrizeInfo> _oneTimePrizes = null;

    /// <summary>
    /// Every construction reloads the file and replaces both lists.
    /// </summary>
    public SeasonalContentManager()
    {                        
        SeasonalContentLoad();
    }
    
    public static OneTimePrizeInfo GetOneTimePrize()
    {
        if (_oneTimePrizes == null)
        {
            return null;
        }

        DateTime dateTimeNow = ServerTime.GetCurrentLocalTime();
            
        foreach (OneTimePrizeInfo info in _oneTimePrizes)
        {
            if (info.IsInTimingRange(dateTimeNow))
            {
                // The entry is eligible while the years since anniversary exceed the win count
                // stored under OneTimePrize.<eventId>: ten years on with 9 stored wins gives 10 >
                // 9, so it is returned; with 10 stored, the loop moves to later entries.
                int countPrizesEverWon = StorageHelper.ReadXml(string.Format("OneTimePrize.{0}", info.eventId), 0);
                if ((dateTimeNow.Year - info.anniversary) > countPrizesEverWon)
                {
                    info.currentYear = dateTimeNow.Year;
                    return info;
                }
            }
        }

        return null;
    }

    public static OneTimePrizeInfo GetCurrentSeasonInfo()
    {
        if (_oneTimePrizes == null)
        {
            return null;
        }
                                                           
        // Uses the device clock rather than ServerTime and skips the win-count check.
        DateTime dateTimeNow = DateTime.UtcNow.ToLocalTime();

        foreach (OneTimePrizeInfo info in _oneTimePrizes)
        {
            if (info.IsInTimingRange(dateTimeNow))
            {
                info.currentYear = dateTimeNow.Year;
                return info;
            }
        }

        return null;
    }

    public static OneTimePrizeInfo GetStoreInfoSeason()
    {
        if (_oneTimePrizes == null)
        {
            return null;
        }
                                                
        DateTime dateTimeNow = DateTime.UtcNow.ToLocalTime();

        foreach (OneTimePrizeInfo info in _oneTimePrizes)
        {
            if (info.IsInTimingRange(dateTimeNow))
            {
                // Counted under a separate SeasonStoreInfo key, and the entry is returned only if
                // ShopData reports its weaponId as unlocked; otherwise the loop continues, with
                // currentYear already written.
                int countPrizesEverWon = StorageHelper.ReadXml(string.Format("SeasonStoreInfo.{0}", info.eventId), 0);
                if ((dateTimeNow.Year - info.anniversary) > countPrizesEverWon)
                {
                    info.currentYear = dateTimeNow.Year;
                    InventoryShopItem shopItem = Singleton.ShopData.GetUnlockedItem(info.weaponId);                        
                    if (shopItem != null)
                    {
                        return info;
                    }
                }
            }
        }

        return null;
    }

    public static SeasonalContentInfo GetSeasonalContentInfo()
    {
        if (_contentInfos == null)
        {
            return null;
        }

        DateTime dateTimeNow = ServerTime.GetCurrentLocalTime();
        foreach (SeasonalContentInfo info in _contentInfos)
        {
            if (info.IsInTimingRange(dateTimeNow))
            {
                return info;
            }
        }

        return null;
    }
    
    //--------------------------------------------------------------------------
    #region Private methods

    private static void SeasonalContentLoad()
    {
        // New lists are created before reading, so entries keep file order, and if loading throws
        // after this point the lists stay empty rather than keeping earlier entries.
        _oneTimePrizes = new List<OneTimePrizeInfo>();
        _contentInfos = new List<SeasonalContentInfo>();

        XmlDocument xml = Utils.LoadXMLConfig(SEASONAL_CONTENT_DATA);

        XmlNodeList nodeList = xml.SelectNodes("seasonal_content/onetimeprize");
        foreach (XmlNode node in nodeList)
        {
            OneTimePrizeInfo info = new OneTimePrizeInfo();
            info.Load(node);

            _oneTimePrizes.Add(info);
        }

        nodeList = xml.SelectNodes("seasonal_content/content");
        foreach (XmlNode node in nodeList)
        {
            SeasonalContentInfo info = new SeasonalContentInfo();
            info.Load(node);
            _contentInfos.Add(info);
        }
    }

    #endregion
}
