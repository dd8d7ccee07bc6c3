/*
 * Persists game progress as an XML file named saves under the application's data path. Save turns
 * a Data tree into text held in the static data field and writes it out. Load reads the file back
 * into data and deserializes it, giving null for a missing or empty file. Data nests the location,
 * per-level interactive and goal state, and the player's inventory item ids.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using UnityEngine;

public class RecordSaves
{
	/// <summary>
	/// XmlSerializer needs public parameterless constructors, which these nested classes get by
	/// default; it does not need the Serializable attribute.
	/// </summary>
	public class Data
	{
		public class Location
		{
			public int sceneId = 0;
			public int checkpointIndex = 0;
		}
		
		public class Level
		{
			public class Interactives
			{
				public class Items
				{
					public class Pickuped
					{
						/// <summary>
						/// A null array is left out of the written XML, so it stays null when that
						/// file is loaded.
						/// </summary>
						public bool [] ids;
					}
				
					public Pickuped [] pickuped;
				}
			
				public class Movables
				{
					public class Object
					{
						/// <summary>
						/// Vector3 is written through its public x, y and z fields.
						/// </summary>
						public Vector3 position;
						public Vector3 angle;
					}
				
					public Object [] objects;
				}
			
				public Items items = null;
				public Movables movables = null;
			}
			
			public class Goals
			{
				public bool [] on;
			}
			
			public Interactives interactives = null;
			public Goals goals = null;
		}
		
		public class Player
		{
			public class Inventory
			{
				public int [] itemNotesId;
				public int [] itemToolsId;
				public int [] itemCollectiblesId;
			}
			
			public Inventory inventory = null;
		}
		
		public Location location = null;
		public Level level = null;
		public Player player = null;
	}

	public static bool debugOn = true;
	private static string fileName = "saves";
	private static string data;
	
	private static string GetFileLocation ()
	{
		// The path is rebuilt on every call from the data path and fileName.
		return Application.dataPath + "/" + fileName;
	}
	
	private static string UTF8ByteArrayToString (byte [] characters)
	{
		UTF8Encoding encoding = new UTF8Encoding ();
		string constructedString = encoding.GetString (characters);
		return (constructedString);
	}
	
	private static byte [] StringToUTF8ByteArray (string pXmlString)
	{
		UTF8Encoding encoding = new UTF8Encoding ();
		byte [] byteArray = encoding.GetBytes (pXmlString);
		return byteArray;
	}
	
	private static string SerializeObject (object pObject)
	{
		string XmlizedString = null;
		MemoryStream memoryStream = new MemoryStream ();
		XmlSerializer xs = new XmlSerializer (typeof (Data));
		XmlTextWriter xmlTextWriter = new XmlTextWriter (memoryStream, Encoding.UTF8);
		xs.Serialize (xmlTextWriter, pObject);
		// The bytes the writer left in the MemoryStream are decoded back into a string as UTF-8.
		memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
		XmlizedString = UTF8ByteArrayToString (memoryStream.ToArray ());
		return XmlizedString;
	}
    
	private static object DeserializeObject (string pXmlizedString)
	{
		XmlSerializer xs = new XmlSerializer (typeof (Data));
		MemoryStream memoryStream = new MemoryStream (StringToUTF8ByteArray (pXmlizedString));
		XmlTextWriter xmlTextWriter = new XmlTextWriter (memoryStream, Encoding.UTF8);
		XmlTextReader xmlTextReader = new XmlTextReader (memoryStream);
		// Clearing the resolver stops the reader from resolving external references such as DTDs.
		xmlTextReader.XmlResolver = null;
		return xs.Deserialize (xmlTextReader);
	}

	private static void CreateXML ()
	{
		FileInfo file = new FileInfo (GetFileLocation ());
		StreamWriter writer;
		// Either branch leaves a fresh, empty file for the Write below to fill.
		if (!file.Exists)
			writer = file.CreateText ();
		else
		{
			file.Delete ();
			writer = file.CreateText ();
		}
		
		writer.Write (data);
		writer.Close ();
	}
	
	private static bool LoadXML ()
	{
		string filePath = GetFileLocation ();
		FileInfo file = new FileInfo (filePath);
		if (!file.Exists)
			return false;
		StreamReader r = File.OpenText (filePath);
		string info = r.ReadToEnd ();
		r.Close ();
		data = info;
		return true;
	}

	public static Data Load ()
	{
		if (!LoadXML ())
			return null;
		// data is not null here because LoadXML has just assigned it; an empty string means the
		// file was empty.
		if (data.ToString () != string.Empty)
			return (Data)DeserializeObject (data);
		return null;
	}
	
	public static void Save (Data newData)
	{
		// The text is produced before the file is opened, and CreateXML writes whatever data
		// holds.
		data = SerializeObject (newData);
		CreateXML ();
	}
}
