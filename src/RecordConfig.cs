/*
 * Persists player configuration as an XML file named config under the application's data path.
 * Save serializes a Data tree with XmlSerializer into the static data string, then rewrites the
 * file from it. Load reads the whole file into that same string and deserializes it, returning
 * null when the file is missing or empty.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using UnityEngine;

public class RecordConfig
{
	/// <summary>
	/// Controls, GeneralVideo and GeneralAudio start null, so a fresh Data serializes without those
	/// elements until a caller creates them.
	/// </summary>
	public class Data
	{
		[System.Serializable]
		public class Controls
		{
			public bool mouseInverted = false;
			public float mouseSpeed = 1;
			public KeyCode moveForward = KeyCode.W;
			public KeyCode moveBackward = KeyCode.S;
			public KeyCode moveLeftSideStep = KeyCode.A;
			public KeyCode moveRightSideStep = KeyCode.D;
			public KeyCode deceleration = KeyCode.LeftShift;
			public KeyCode crouch = KeyCode.LeftControl;
			public KeyCode jump = KeyCode.Space;
			public KeyCode interactAndPushObjetcs = KeyCode.Mouse0;
			public KeyCode pullObjects = KeyCode.Mouse1;
			public KeyCode openInventory = KeyCode.Tab;
		}
		
		[System.Serializable]
		public class GeneralVideo
		{
			public float brightness = 0;
			public float additionalLight = 0;
		}
		
		[System.Serializable]
		public class GeneralAudio
		{
			public float volume = 1;
		}
		
		public Controls controls = null;
		public GeneralVideo generalVideo = null;
		public GeneralAudio generalAudio = null;
		/// <summary>
		/// Zero here is whichever Language member has the value zero.
		/// </summary>
		public Language language = 0;
	}

	public static bool debugOn = true;
	private static string fileName = "config";
	private static string data;
	
	private static string GetFileLocation ()
	{
		// A slash separator is joined onto the data path, which every platform reads, so the path
		// is built the same everywhere.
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
		// The serializer is typed to Data, so passing any other object type makes Serialize throw.
		XmlSerializer xs = new XmlSerializer (typeof (Data));
		XmlTextWriter xmlTextWriter = new XmlTextWriter (memoryStream, Encoding.UTF8);
		xs.Serialize (xmlTextWriter, pObject);
		// The writer's base stream is the same MemoryStream, so its bytes are what Serialize
		// wrote.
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
		// A null resolver keeps the reader from fetching external DTDs or entities that the file
		// references.
		xmlTextReader.XmlResolver = null;
		return xs.Deserialize (xmlTextReader);
	}

	private static void CreateXML ()
	{
		FileInfo file = new FileInfo (GetFileLocation ());
		StreamWriter writer;
		// An existing file is deleted first, so the new text replaces it completely.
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
		// An empty file yields null instead of a deserializer error; malformed XML still reaches
		// Deserialize, which throws.
		if (data.ToString () != string.Empty)
			return (Data)DeserializeObject (data);
		return null;
	}
	
	public static void Save (Data newData)
	{
		// Serializing happens before any file work, so if it throws, the file on disk is not
		// touched.
		data = SerializeObject (newData);
		CreateXML ();
	}
}
