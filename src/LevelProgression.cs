/*
 * Keeps the list of passed levels with three star flags each. The list is loaded under the
 * "Level.Passed" key when the object is constructed and written back after every AddLevelToList.
 * AddLevelToList never adds a second entry for a scene name already in the list and never clears a
 * flag. PassedLevelsCount and GetStarsCount derive their totals from the same list.
 */
using System.Collections.Generic;

public class LevelProgression 
{
	private const string ROOT_NODE = "passed";
	private const string LEVELS_NODE = "level";
	
	private const string SAVE_FILE_NAME = "fcn_levels";

	public LevelProgression()
	{
		// The empty list is handed to ReadXml as the fallback value.
		_defaultLevels = new List<LevelProgressionInformation>();
		Load();
	}

    public int PassedLevelsCount 
    {
        get 
        {
            // Returns 0 if loading left the list null.
            if (_levels == null)
            {
                return 0;
            }

            return _levels.Count;
        }
    }
	
	private List<LevelProgressionInformation> _levels;
	private List<LevelProgressionInformation> _defaultLevels;

	public void Load()
	{
        // Replaces the in-memory list wholesale with the stored one.
        _levels = StorageHelper.ReadXml("Level.Passed", _defaultLevels);
    }

	private void Save()
	{
		StorageManagerCached.WriteCached("Level.Passed", _levels);
	}
	
	public LevelProgressionInformation RetrieveLevelProgression(string level)
	{
        return _levels.Find(lpi => lpi.SceneName == level);
	}
	
	public void AddLevelToList(string level, bool star1, bool star2, bool star3)
	{
		bool alreadyPresent = false;
		// Merging keeps any flag that is already true; "a ? a : b" acts as a || b. For example,
		// stored (true,false,false) merged with (false,true,false) gives (true,true,false).
		foreach(LevelProgressionInformation currentLevel in _levels)
		{
			if(currentLevel.SceneName == level)
			{
				alreadyPresent = true;
				currentLevel.SceneName = level;
				currentLevel.FstStar = currentLevel.FstStar ? currentLevel.FstStar : star1;
				currentLevel.SndStar = currentLevel.SndStar ? currentLevel.SndStar : star2;
				currentLevel.TrdStar = currentLevel.TrdStar ? currentLevel.TrdStar : star3;
				break;
			}
		}
		if(!alreadyPresent){
			LevelProgressionInformation newLevel = new LevelProgressionInformation();
			newLevel.SceneName = level;
			newLevel.FstStar = star1;
			newLevel.SndStar = star2;
			newLevel.TrdStar = star3;
			_levels.Add(newLevel);
		}
		// Saves on every call, even when the merge changed nothing.
		Save();
	}

    public int GetStarsCount()
    {
        int res = 0;
        // Each level contributes 0 to 3 stars; levels with 3 and 1 stars give 4.
        foreach (LevelProgressionInformation lv in _levels)
        {
            res += lv.StarsCount;
        }
        return res;
    }

    public LevelProgressionInformation GetPassedByName(string name)
    {
        // Same lookup as RetrieveLevelProgression: the first entry with a matching name, or null
        // when there is none.
        return _levels.Find(li => li.SceneName == name);
    }

    public class Logger : LoggerSingleton<Logger>
    { 
        public Logger() 
        {
            SetLoggerName("App.SaveLoadManager");
        }
    }
}
public class LevelProgressionInformation
{
	public string SceneName;
	public bool FstStar;
	public bool SndStar;
	public bool TrdStar;

    public LevelProgressionInformation()
    {

    }

    public int StarsCount 
    {
        get { return (FstStar ? 1 : 0) + (SndStar ? 1 : 0) + (TrdStar ? 1 : 0); }
    }
}
