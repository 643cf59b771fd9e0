using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace LitJson
{
	/// <summary>
	/// File storage of the save data. A relative path is taken under PersistentDataPath. A write
	/// goes to the first path, then is copied to the second when that is another file.
	/// </summary>
	public static class StorageManager
	{
		public static string PersistentDataPath
		{
			get { return Application.persistentDataPath; }
		}

		public static byte[] ReadFromLocation(string path)
		{
			return File.ReadAllBytes(FullPath(path));
		}

		public static void WriteToLocation(string path, string finalPath, byte[] data)
		{
			string fullPath = FullPath(path);
			Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
			File.WriteAllBytes(fullPath, data);
			if (FullPath(finalPath) != fullPath)
				File.Copy(fullPath, FullPath(finalPath), true);
		}

		public static object ReadXmlFromLocation(string path, System.Type type)
		{
			using (Stream stream = File.OpenRead(FullPath(path)))
				return new XmlSerializer(type).Deserialize(stream);
		}

		public static void WriteXmlToLocation(string path, string finalPath, object data)
		{
			MemoryStream stream = new MemoryStream();
			new XmlSerializer(data.GetType()).Serialize(stream, data);
			WriteToLocation(path, finalPath, stream.ToArray());
		}

		private static string FullPath(string path)
		{
			return Path.Combine(PersistentDataPath, path);
		}
	}
}
