using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LitJson;
using ASocialPlayGameServices = Zenmetor.Plugins.ASocial.PlayGameServices;
using ASocialAmazon = Zenmetor.Plugins.ASocial.Amazon;

public sealed class StorageManagerCached {

    public const string SAVE_FILENAME = "save";
    public const string SAVE_BACKUP1_FILENAME = "save_backup1";
    public const string SAVE_BACKUP2_FILENAME = "save_backup2";
    
		private const string SAVE_VERSION_PROPERTY = "save_file_version";
		private const string SAVE_VERSION_VALUE = "0.1.1";
    
    // XML files stored as strings
		static private XmlDictionary<string, string> _serializedData;
    
    // XML deserialized to object
		static private XmlDictionary<string, object> _cachedData;

    static StorageManagerCached() {
        Reset();
    }

		public static bool Dirty { get; private set;}

    /// <summary>
    /// All data written to cached files is stored in the _cachedData dictionary,
    /// until Flush() is called.
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="data">XML object data</param>
    public static void WriteCachedNoDirty(string fileName, object data) {
			// This stores the data without marking the store as needing a flush.
			_cachedData[fileName] = data;
		}

    public static void WriteCached(string fileName, object data) {
			WriteCachedNoDirty(fileName, data);
			Dirty = true;
		}

    /// <summary>
    /// Read a cached file, returns the object if found.
    /// First tries to find the cached XML object, then searches the
    /// XML string container and deserializes an object with type T.
    /// </summary>
    public static object Read<T>(string fileName) {
        object obj;    // search the cached raw xml data first
        // A cached object is returned as stored, without checking it against T.
        if( _cachedData.TryGetValue(fileName, out obj) ) {
            return obj;
        }    
        string xmlString;
        if( _serializedData.TryGetValue(fileName, out xmlString) ) {
            return DeserializeObjectFromXmlString<T>(xmlString);
        }

        return null;
    }        

    /// <summary>
    /// Call Flush to save all the cached file writes.
    /// Serializes the XML objects to XML strings and saves them to the 
    /// _serializedData collection.
    /// All cached objects are dumped before serialization, for performance.
    /// </summary>
    public static void Flush() {
        // Every cached object is turned into its XML string before the cache is cleared. After
        // this, Read rebuilds objects from those strings.
        foreach( KeyValuePair<string, object> kvp in _cachedData ) {
            _serializedData[kvp.Key] = SerializeObjectToXmlString(kvp.Value);
        }

        _cachedData.Clear();
        Dirty = false;

        SaveAll();
    }

    /// <summary>
    /// Call Reset to discard old loaded data and load in the new data.
    /// </summary>
    public static void Reset() {
        // Fresh dictionaries are created before loading, because Load replaces the string data and
        // clears the cache.
        _serializedData = new XmlDictionary<string, string>();
        _cachedData = new XmlDictionary<string, object>();
        LoadAll();
    }
        
    /// <summary>
    /// Attempts to load the specified file.
    /// Parses the XmlDictionary and clears data on error.
    /// Checks if the file is the correct version, and clears
    /// the loaded data if the save file version doesn't match.
    /// </summary>    
    private static bool Load(string fileName) {
        try {
           // If the file does not parse to this dictionary type, the cast gives null and the next
           // line throws, which is reported as a failed load.
           XmlDictionary<string,string> loadedData = StorageManager.ReadXmlFromLocation(Path.Combine(AJavaTools.GameInfo.GetFilesPath(),fileName), typeof(XmlDictionary<string,string>)) as XmlDictionary<string,string>;
           
            string fileVersion = loadedData[SAVE_VERSION_PROPERTY];
            _serializedData = loadedData;
            // A version mismatch empties the data but still reports success, so LoadAll does not
            // fall back to the backups and the game starts empty.
            if( ! fileVersion.Equals(SAVE_VERSION_VALUE) ) {
                _serializedData.Clear();
								_cachedData.Clear();
            }
        } 
        catch( Exception e ) {
			GameAnalyticsKontagent.SaveLoadFail(fileName,e);
            return false;
        }
        return true;
    }
        
    /// <summary>
    /// Loads the three files in the following order:
    /// 1. save
    /// 2. backup1
    /// 3. backup2
    /// If there are any errors, the next file is tried.
    /// The more recently written backup is tried first.
    /// </summary>
    private static bool LoadAll() {
        bool success = false;

        if( !Load(SAVE_FILENAME) ) {
            // A negative delta means backup1 was written before backup2, so the newer backup2 is
            // tried first. If both backups fail, the data held before loading is kept as it
            // stands.
            if( GetDeltaTimeBetweenFiles(SAVE_BACKUP1_FILENAME, SAVE_BACKUP2_FILENAME).TotalSeconds < 0) {
		            success = Load(SAVE_BACKUP2_FILENAME) || Load(SAVE_BACKUP1_FILENAME);    // Loads (2,1) if failed
            }
            else {
                success = Load(SAVE_BACKUP1_FILENAME) || Load(SAVE_BACKUP2_FILENAME);    // Loads (1,2) if failed
            }
        }

        return true;
    }

    /// <summary>
    /// Saves the file to the specificied path.
    /// Checks if backups are valid.
    /// Puts a duplicate of the file into backup1 or backup2
    /// If the last write time of 1 is earlier than 2, and 2 is older than 40s,
    ///    puts the file into backup1.
    /// Otherwise, if 1 is older than 40s,
    ///    puts the file into backup2.
    /// </summary>
    private static void SaveAll() {
        // The version is stamped on every save so that Load accepts this file next time. A file
        // without the matching value is emptied on load.
        _serializedData[SAVE_VERSION_PROPERTY] = SAVE_VERSION_VALUE;
        string appSaveFileName = Path.Combine(AJavaTools.GameInfo.GetFilesPath(), SAVE_FILENAME);
        StorageManager.WriteXmlToLocation(appSaveFileName, appSaveFileName, _serializedData);
        if( ASocialPlayGameServices.IsSignedIn ){
			// The cloud copy is read back from the main file, so it must be written above first.
			ASocialPlayGameServices.SaveToCloud(Singleton.PlayerData.Level + "|" + Singleton.LevelProgression.GetStarsCount(), getByteArray());
        }
		
		if(AJavaTools.Properties.IsBuildAmazon()){
			ASocialAmazon.Sync(Singleton.PlayerData.Level + "|" + Singleton.LevelProgression.GetStarsCount(), getByteArray());
		}
		
        // Missing backups report a very old write time, so they count as the oldest and are filled
        // first.
        double age1 = GetAgeFile(SAVE_BACKUP1_FILENAME).TotalSeconds;
        double age2 = GetAgeFile(SAVE_BACKUP2_FILENAME).TotalSeconds;
        double delta = age1 - age2;
            
        // A positive delta means backup1 is older and should be overwritten. Otherwise backup2 is
        // overwritten.
        bool setBackup1 = (0 < delta);
        const double deltaTime = 40.0;
        // The newer backup must be over 40 s old before the other one is replaced. For example,
        // with age1 = 100 and age2 = 30, no backup is written, so rapid saves cannot overwrite
        // both backups with the same recent state.
        if( setBackup1 && deltaTime < age2 ) {
            StorageManager.WriteXmlToLocation(Path.Combine(AJavaTools.GameInfo.GetFilesPath(), SAVE_BACKUP1_FILENAME), Path.Combine(AJavaTools.GameInfo.GetFilesPath(), SAVE_BACKUP1_FILENAME), _serializedData);
        }
        else if ( !setBackup1 && deltaTime < age1 ) {
            StorageManager.WriteXmlToLocation(Path.Combine(AJavaTools.GameInfo.GetFilesPath(), SAVE_BACKUP2_FILENAME), Path.Combine(AJavaTools.GameInfo.GetFilesPath(), SAVE_BACKUP2_FILENAME), _serializedData);
        }
    }

    public static TimeSpan GetAgeFile(string pathName) {
        // The prefix is added only when missing, so full paths are not doubled.
        if( !pathName.Contains( StorageManager.PersistentDataPath ) )
            pathName = Path.Combine(StorageManager.PersistentDataPath,pathName);
        DateTime lastWriteDate = File.GetLastWriteTimeUtc(pathName);
        TimeSpan span = DateTime.UtcNow - lastWriteDate;
        return span;
    }        

    public static TimeSpan GetDeltaTimeBetweenFiles(string firstPathName, string secondPathName) {
        if( !firstPathName.Contains( StorageManager.PersistentDataPath ) )
            firstPathName = Path.Combine(StorageManager.PersistentDataPath,firstPathName);
        if( !secondPathName.Contains( StorageManager.PersistentDataPath ) )
            secondPathName = Path.Combine(StorageManager.PersistentDataPath,secondPathName);
        DateTime firstFileLastWriteTime  = File.GetLastWriteTimeUtc(firstPathName);
        DateTime secondFileLastWriteTime = File.GetLastWriteTimeUtc(secondPathName);
        // A positive result means the first file was written later.
        TimeSpan deltaTimeSpan = firstFileLastWriteTime - secondFileLastWriteTime;
        return deltaTimeSpan;
    }

    /// <summary>
    /// Helper function to serialize XmlDictionary objects to XML strings
    /// </summary>
    private static string SerializeObjectToXmlString(System.Object data) {
        MemoryStream memoryStream = new MemoryStream();
        XmlSerializer serializer = new XmlSerializer(data.GetType());
        serializer.Serialize(XmlWriter.Create(memoryStream), data);
        return Encoding.UTF8.GetString(memoryStream.ToArray());
    }

    /// <summary>
    /// Helper function for deserializing an XML string to a data type T
    /// </summary>
    private static System.Object DeserializeObjectFromXmlString<T>(string xmlString) {    
        MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xmlString));
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        return serializer.Deserialize(XmlReader.Create(memoryStream));
    }

	public static byte[] getByteArray(){
		return StorageManager.ReadFromLocation(Path.Combine(AJavaTools.GameInfo.GetFilesPath(), SAVE_FILENAME));
	}

	public static string GetHexStringFrom(byte[] ba){
	   // The output is hyphenated hex pairs, for example {0x0A, 0xFF} gives "0A-FF".
	   return System.BitConverter.ToString(ba);
	}
}
