/*
 * Typed reads over StorageManagerCached. ReadXml returns the stored object cast to T, or the given
 * default when Read returns null, and each other method calls ReadXml for one fixed type. A stored
 * zero or false is returned as is, since only null falls back to the default.
 */
using UnityEngine;

public class StorageHelper  
{
    public static T ReadXml<T>(string fileName, T defaultValue)
    {
		object d = StorageManagerCached.Read<T>(fileName);

        return (d != null) ? (T)d : defaultValue;
    }

    public static bool ReadBool(string fileName, bool defaultValue)
    {
		return ReadXml<bool>(fileName, defaultValue);
    }

    public static int ReadInt(string fileName, int defaultValue = 0)
    {
		return ReadXml<int>(fileName, defaultValue);
    }

    public static long ReadLong(string fileName, long defaultValue)
    {
		return ReadXml<long>(fileName, defaultValue);
    }

    public static float ReadFloat(string fileName, float defaultValue)
    {
		return ReadXml<float>(fileName, defaultValue);
    }

    public static double ReadDouble(string fileName, double defaultValue)
    {
		return ReadXml<double>(fileName, defaultValue);
    }

    public static string ReadString(string fileName, string defaultValue)
    {
		return ReadXml<string>(fileName, defaultValue);
    }
}
