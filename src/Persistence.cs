using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using UnityEngine;

/// <summary>
/// The player's stats, kept as one XML file under the application data folder, replaced whole on
/// every change, the way RecordConfig keeps the config. While testing, a stat is only logged and
/// neither the stats nor the file change.
/// </summary>
[System.Serializable]
public class Persistence
{
	public class Stat
	{
		/// <summary>
		/// Amount 0 counts every stage, amount n+1 counts stage n. Stage holds the last stage cleared
		/// and EasterEgg is 1 once found.
		/// </summary>
		public enum Id
		{
			NotesAmount0,
			NotesAmount1,
			NotesAmount2,
			NotesAmount3,
			NotesAmount4,
			NotesAmount5,
			NotesPagesAmount0,
			NotesPagesAmount1,
			NotesPagesAmount2,
			NotesPagesAmount3,
			NotesPagesAmount4,
			CollectiblesAmount0,
			CollectiblesAmount1,
			CollectiblesAmount2,
			CollectiblesAmount3,
			CollectiblesAmount4,
			CollectiblesAmount5,
			Stage,
			EasterEgg
		}

		public Id id;
		public int value;
	}

	public class Data
	{
		public Stat[] stats = null;
	}

	public bool testing;

	private static string fileName = "persistence";

	/// <summary>
	/// Read from the file on the first SetStat.
	/// </summary>
	private List<Stat> stats;

	public void SetStat(Stat.Id id, int value)
	{
		if (this.testing)
		{
			Debug.Log("Stat " + id + ": " + value);
			return;
		}

		if (this.stats == null)
		{
			this.stats = Load();
		}

		Stat stat = null;
		foreach (Stat statKept in this.stats)
		{
			if (statKept.id == id)
			{
				stat = statKept;
				break;
			}
		}

		if (stat == null)
		{
			stat = new Stat();
			stat.id = id;
			this.stats.Add(stat);
		}

		stat.value = value;

		Data data = new Data();
		data.stats = this.stats.ToArray();
		Save(data);
	}

	private static string GetFileLocation()
	{
		return Application.dataPath + "/" + fileName;
	}

	/// <summary>
	/// No stats when the file is missing or empty; a malformed file throws from the serializer.
	/// </summary>
	private static List<Stat> Load()
	{
		List<Stat> stats = new List<Stat>();
		FileInfo file = new FileInfo(GetFileLocation());

		if (!file.Exists)
		{
			return stats;
		}

		StreamReader reader = File.OpenText(GetFileLocation());
		string text = reader.ReadToEnd();
		reader.Close();

		if (text == string.Empty)
		{
			return stats;
		}

		XmlSerializer serializer = new XmlSerializer(typeof(Data));
		XmlTextReader xmlTextReader = new XmlTextReader(new MemoryStream(Encoding.UTF8.GetBytes(text)));
		// Null resolver keeps the reader from fetching external entities named in the file.
		xmlTextReader.XmlResolver = null;
		Data data = (Data)serializer.Deserialize(xmlTextReader);

		if (data.stats != null)
		{
			stats.AddRange(data.stats);
		}

		return stats;
	}

	/// <summary>
	/// An existing file is deleted and written again.
	/// </summary>
	private static void Save(Data data)
	{
		MemoryStream memoryStream = new MemoryStream();
		XmlSerializer serializer = new XmlSerializer(typeof(Data));
		XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
		serializer.Serialize(xmlTextWriter, data);
		xmlTextWriter.Flush();
		string text = Encoding.UTF8.GetString(memoryStream.ToArray());

		FileInfo file = new FileInfo(GetFileLocation());

		if (file.Exists)
		{
			file.Delete();
		}

		StreamWriter writer = file.CreateText();
		writer.Write(text);
		writer.Close();
	}
}
