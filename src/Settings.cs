/*
 * A scene-persistent singleton holding the game's configuration groups, from controls, video and
 * audio to unlocks and progression stats. The first instance to run Start takes the static slot
 * and survives scene loads, and later copies destroy themselves. Static Save and Load copy a
 * subset of controls, video, audio and language to and from RecordConfig.Data. Unlock raises the
 * stored scene id and records the stage through Progression, which writes counts and flags to
 * Persistence. Static calls made before any Start do nothing or return false or null.
 */
using UnityEngine;

public class Settings : MonoBehaviour
{
	#region Properties

	// Instance
	private static Settings instance;

	// Public
	public Language language;
	public Game game;
	public LayersSettings layers;
	public QualitySettings quality;
	public WebPlayerSettings webPlayer;
	public SceneSettings scenes;
	public PlotSettings plots;
	public CamerasSettings cameras;
	public InteractivesSettings interactives;
	public ItemsSettings items;
	public DebugsSettings debugs;
	public Controls controls;
	public GeneralVideo generalVideo;
	public GeneralAudio generalAudio;
	public Unlocks unlocks;
	public Progression progression;

	// Private
	private static bool testRelease = true;

	#endregion

	#region Static Methods

	public static Settings Get()
	{
		return instance;
	}

	public static bool IsRelease()
	{
		if ( !Application.isEditor) return true;

		return testRelease;
	}

	/// <summary>
	/// Does nothing until the singleton exists.
	/// </summary>
	public static void Save()
	{
		if ( instance == null) return;

		instance.SaveDataMember();
	}

	/// <summary>
	/// Returns false when there is no instance yet or RecordConfig has no stored data.
	/// </summary>
	public static bool Load()
	{
		if ( instance == null) return false;

		return instance.LoadDataMember();
	}

	/// <summary>
	/// Only a higher scene id takes effect; see UnlockMember.
	/// </summary>
	public static void Unlock( int sceneId)
	{
		if ( instance == null) return;

		instance.UnlockMember( sceneId);
	}

	#endregion

	#region Behaviours

	/// <summary>
	/// The slot is claimed in Start, not Awake, so Settings.Get() called from any Awake in the
	/// first scene still returns null.
	/// </summary>
	private void Start()
	{
		// // // Is the singleton?
		if ( instance == null)
		{
			instance = this;
			// A copy placed in a later scene is destroyed, so the values held by the surviving
			// instance win.
			DontDestroyOnLoad( gameObject);
		}
		else Destroy( gameObject);
	}

	private void Update()
	{
		// With cheats on, each press of P flips the persistence testing flag.
		if ( debugs != null && debugs.cheatsOn && progression != null && Input.GetKeyDown( KeyCode.P))
		{
			progression.persistence.testing = !progression.persistence.testing;
		}
	}

	#endregion

	#region Logic Members

	/// <summary>
	/// Copies mouse speed and inversion, ten key bindings, brightness, additional light, volume and
	/// language. openItems, openNotes, openRelics, the limits and the increments are not copied.
	/// The data is always built, but it is written only when CanWorkWithRecordConfigData allows it.
	/// </summary>
	private void SaveDataMember()
	{
		// // // Config Data
		RecordConfig.Data data = new RecordConfig.Data();

		// // Controls
		data.controls = new RecordConfig.Data.Controls();
		data.controls.mouseSpeed = controls.mouseSpeed;
		data.controls.mouseInverted = controls.mouseInverted;
		data.controls.moveForward = controls.moveForward;
		data.controls.moveBackward = controls.moveBackward;
		data.controls.moveLeftSideStep = controls.moveLeftSideStep;
		data.controls.moveRightSideStep = controls.moveRightSideStep;
		data.controls.deceleration = controls.deceleration;
		data.controls.crouch = controls.crouch;
		data.controls.jump = controls.jump;
		data.controls.interactAndPushObjetcs = controls.interactAndPushObjetcs;
		data.controls.pullObjects = controls.pullObjects;
		data.controls.openInventory = controls.openInventory;

		// // General Video
		data.generalVideo = new RecordConfig.Data.GeneralVideo();
		data.generalVideo.brightness = generalVideo.brightness;
		data.generalVideo.additionalLight = generalVideo.additionalLight;

		// // General Audio
		data.generalAudio = new RecordConfig.Data.GeneralAudio();
		data.generalAudio.volume = generalAudio.volume;

		// // Language
		data.language = language;

		// // // Record Config
		if ( CanWorkWithRecordConfigData())
		{
			RecordConfig.Save( data);
			if ( RecordConfig.debugOn) Debug.Log( "Config recorded!");
		}
	}

	/// <summary>
	/// Not gated by CanWorkWithRecordConfigData, so loading runs in the editor even when recording
	/// there is off. It restores exactly the fields SaveDataMember writes.
	/// </summary>
	private bool LoadDataMember()
	{
		// // // Config Data
		RecordConfig.Data data = RecordConfig.Load();
		// A null result leaves every current setting untouched.
		if ( data == null) return false;

		// // Controls
		controls.mouseSpeed = data.controls.mouseSpeed;
		controls.mouseInverted = data.controls.mouseInverted;
		controls.moveForward = data.controls.moveForward;
		controls.moveBackward = data.controls.moveBackward;
		controls.moveLeftSideStep = data.controls.moveLeftSideStep;
		controls.moveRightSideStep = data.controls.moveRightSideStep;
		controls.deceleration = data.controls.deceleration;
		controls.crouch = data.controls.crouch;
		controls.jump = data.controls.jump;
		controls.interactAndPushObjetcs = data.controls.interactAndPushObjetcs;
		controls.pullObjects = data.controls.pullObjects;
		controls.openInventory = data.controls.openInventory;

		// // General Video
		generalVideo.brightness = data.generalVideo.brightness;
		generalVideo.additionalLight = data.generalVideo.additionalLight;

		// // General Audio
		generalAudio.volume = data.generalAudio.volume;

		// // Language
		language = data.language;

		// // // Debug
		if ( RecordConfig.debugOn) Debug.Log( "Config loaded!");

		return true;
	}

	/// <summary>
	/// Only raises the stored id, so it never decreases: with 3 stored, Unlock(2) does nothing,
	/// while Unlock(5) stores 5 and marks stage 5 cleared.
	/// </summary>
	private void UnlockMember( int sceneId)
	{
		if ( sceneId > unlocks.sceneId)
		{
			unlocks.sceneId = sceneId;
			// The stage stat is written only here, after the comparison, so it stays in step with
			// unlocks.sceneId.
			progression.SetStageClear( sceneId);
		}
	}

	/// <summary>
	/// In the editor, records only when debugs.recordConfigInEditor is set; builds always record.
	/// </summary>
	private bool CanWorkWithRecordConfigData()
	{
		if ( Application.isEditor && !debugs.recordConfigInEditor) return false;

		return true;
	}

	#endregion

	#region Stuctures

	// // // Game
	[System.Serializable]
	public class Game
	{
		// Public
		public Scene replaying;

		/// <summary>
		/// A replay is in progress whenever a scene is assigned to replaying.
		/// </summary>
		public bool IsReplaying()
		{
			return replaying != null;
		}
	}

	// // // Controls
	[System.Serializable]
	public class Controls
	{
		// Enum
		public enum KeyCodeReferences
		{
			None,
			MoveForward,
			MoveBackward,
			MoveLeft,
			MoveRight,
			Deceleration,
			Crouch,
			Jump,
			InteractAndPushObjetcs,
			PullObjects,
			OpenInventory,
			OpenItems,
			OpenNotes,
			OpenRelics,
		};

		// Public
		public KeyCodeReferences settingKey;

		public float mouseSpeed = 1.0f;
		public float mouseSpeedMin = 0.5f;
		public float mouseSpeedMax = 1.5f;
		public float mouseSpeedIncrement = 0.1f;
		public float mouseSpeedIncrementMin = 0.6f;
		public bool mouseInverted;
		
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
		public KeyCode openItems = KeyCode.I;
		public KeyCode openNotes = KeyCode.N;
		public KeyCode openRelics = KeyCode.R;

		public Inputs inventoryOpen;
		public Inputs inventoryOpenMenu;
		public Inputs inventoryClose;
		public Inputs inventoryEnter;
		public Inputs inventoryBack;
		public Inputs inventoryLeft;
		public Inputs inventoryRight;
		public Inputs inventoryItemPageNext;
		public Inputs inventoryItemPagePrevious;

		// Methods
		public KeyCode GetKey( KeyCodeReferences keyCode)
		{
			if ( keyCode != settingKey)
			{
				switch ( keyCode)
				{
				case KeyCodeReferences.MoveForward: return moveForward;
				case KeyCodeReferences.MoveBackward: return moveBackward;
				case KeyCodeReferences.MoveLeft: return moveLeftSideStep;
				case KeyCodeReferences.MoveRight: return moveRightSideStep;
				case KeyCodeReferences.Deceleration: return deceleration;
				case KeyCodeReferences.Crouch: return crouch;
				case KeyCodeReferences.Jump: return jump;
				case KeyCodeReferences.InteractAndPushObjetcs: return interactAndPushObjetcs;
				case KeyCodeReferences.PullObjects: return pullObjects;
				case KeyCodeReferences.OpenInventory: return openInventory;
				case KeyCodeReferences.OpenItems: return openItems;
				case KeyCodeReferences.OpenNotes: return openNotes;
				case KeyCodeReferences.OpenRelics: return openRelics;
				}
			}
			
			return KeyCode.None;
		}

		/// <summary>
		/// Stores the key in whichever binding settingKey names and returns true. It returns false
		/// when settingKey is None, and it leaves settingKey unchanged either way.
		/// </summary>
		public bool SetKey( KeyCode newKey)
		{
			switch ( this.settingKey)
			{
			case KeyCodeReferences.MoveForward: moveForward = newKey; return true;
			case KeyCodeReferences.MoveBackward: moveBackward = newKey; return true;
			case KeyCodeReferences.MoveLeft: moveLeftSideStep = newKey; return true;
			case KeyCodeReferences.MoveRight: moveRightSideStep = newKey; return true;
			case KeyCodeReferences.Deceleration: deceleration = newKey; return true;
			case KeyCodeReferences.Crouch: crouch = newKey; return true;
			case KeyCodeReferences.Jump: jump = newKey; return true;
			case KeyCodeReferences.InteractAndPushObjetcs: interactAndPushObjetcs = newKey; return true;
			case KeyCodeReferences.PullObjects: pullObjects = newKey; return true;
			case KeyCodeReferences.OpenInventory: openInventory = newKey; return true;
			case KeyCodeReferences.OpenItems: openItems = newKey; return true;
			case KeyCodeReferences.OpenNotes: openNotes = newKey; return true;
			case KeyCodeReferences.OpenRelics: openRelics = newKey; return true;
			}

			return false;
		}
	}

	// // // GeneralVideo
	[System.Serializable]
	public class GeneralVideo
	{
		// Public
		public float brightness = 0.0f;
		public float brightnessIncrement = 0.1f;
		public float brightnessFinalMax = 8.0f;
		public float additionalLight = 0.0f;
		public float additionalLightIncrement = 0.1f;
		public float additionalLightFinalMax = 8.0f;
	}

	// // // GeneralAudio
	[System.Serializable]
	public class GeneralAudio
	{
		// Public
		public float volume = 1.0f;
		public float volumeIncrement = 0.1f;
	}

	// // // Unlocks
	[System.Serializable]
	public class Unlocks
	{
		// Public
		public int sceneId = 0;
	}

	// // // Progreesion
	[System.Serializable]
	public class Progression
	{
		#region Variables

		/// <summary>
		/// Per-stage item id ranges for notes and collectibles; SaveItemsGroup treats first and
		/// last as inclusive.
		/// </summary>
		[System.Serializable]
		public class Variables
		{
			[System.Serializable]
			public class ItemIdRange
			{
				public int first;
				public int last;
			}

			public ItemIdRange itemsNotesStage0;
			public ItemIdRange itemsNotesStage1;
			public ItemIdRange itemsNotesStage2;
			public ItemIdRange itemsNotesStage3;
			public ItemIdRange itemsNotesStage4;
			public ItemIdRange itemsCollectiblesStage0;
			public ItemIdRange itemsCollectiblesStage1;
			public ItemIdRange itemsCollectiblesStage2;
			public ItemIdRange itemsCollectiblesStage3;
			public ItemIdRange itemsCollectiblesStage4;
		}

		// Public
		public Persistence persistence;
		public Settings.Progression.Variables variables;

		#endregion

		#region All Methods

		/// <summary>
		/// Maps each id to the item at that index in the matching reference array of the Settings
		/// singleton, so each id must be a valid index there. It then counts the items as the
		/// Item[] overload does.
		/// </summary>
		public void SaveItems( ItemGroup.Type groupType, int[] itemIds)
		{
			Settings settings = Settings.Get();
			Item[] items = new Item[ itemIds.Length];
			switch ( groupType)
			{
			case ItemGroup.Type.Notes:
				for (int i = 0; i < items.Length; i++) 
				{
					items[i] = settings.items.referencesNotes[itemIds[i]];
				}
				break;
			case ItemGroup.Type.Collectibles:
				for (int i = 0; i < items.Length; i++) 
				{
					items[i] = settings.items.referencesCollectibles[itemIds[i]];
				}
				break;
			}
			SaveItems( groupType, items);
		}

		/// <summary>
		/// For notes, NotesAmount0 counts all items and NotesAmount1 to NotesAmount5 count the
		/// stage 0 to stage 4 ranges. The page stats count only items without pages:
		/// NotesPagesAmount0 over all items, and NotesPagesAmount1 to NotesPagesAmount4 within the
		/// stage 1 to stage 4 ranges. Collectibles get CollectiblesAmount0 over all items and
		/// CollectiblesAmount1 to CollectiblesAmount5 over the stage 0 to stage 4 ranges.
		/// </summary>
		public void SaveItems( ItemGroup.Type groupType, Item[] items)
		{
			switch ( groupType)
			{
			case ItemGroup.Type.Notes:
				SaveItemsGroup( Persistence.Stat.Id.NotesAmount0, items, null);
				SaveItemsGroup( Persistence.Stat.Id.NotesAmount1, items, variables.itemsNotesStage0);
				SaveItemsGroup( Persistence.Stat.Id.NotesAmount2, items, variables.itemsNotesStage1);
				SaveItemsGroup( Persistence.Stat.Id.NotesAmount3, items, variables.itemsNotesStage2);
				SaveItemsGroup( Persistence.Stat.Id.NotesAmount4, items, variables.itemsNotesStage3);
				SaveItemsGroup( Persistence.Stat.Id.NotesAmount5, items, variables.itemsNotesStage4);

				SaveItemsGroup( Persistence.Stat.Id.NotesPagesAmount0, items, null, false);
				SaveItemsGroup( Persistence.Stat.Id.NotesPagesAmount1, items, variables.itemsNotesStage1, false);
				SaveItemsGroup( Persistence.Stat.Id.NotesPagesAmount2, items, variables.itemsNotesStage2, false);
				SaveItemsGroup( Persistence.Stat.Id.NotesPagesAmount3, items, variables.itemsNotesStage3, false);
				SaveItemsGroup( Persistence.Stat.Id.NotesPagesAmount4, items, variables.itemsNotesStage4, false);
				break;
			case ItemGroup.Type.Collectibles:
				SaveItemsGroup( Persistence.Stat.Id.CollectiblesAmount0, items, null);
				SaveItemsGroup( Persistence.Stat.Id.CollectiblesAmount1, items, variables.itemsCollectiblesStage0);
				SaveItemsGroup( Persistence.Stat.Id.CollectiblesAmount2, items, variables.itemsCollectiblesStage1);
				SaveItemsGroup( Persistence.Stat.Id.CollectiblesAmount3, items, variables.itemsCollectiblesStage2);
				SaveItemsGroup( Persistence.Stat.Id.CollectiblesAmount4, items, variables.itemsCollectiblesStage3);
				SaveItemsGroup( Persistence.Stat.Id.CollectiblesAmount5, items, variables.itemsCollectiblesStage4);
				break;
			}
		}

		/// <summary>
		/// Writes the id as given, without comparing it to the current value.
		/// </summary>
		public void SetStageClear( int stageId)
		{
			persistence.SetStat( Persistence.Stat.Id.Stage, stageId);
		}

		public void DiscoverEasterEgg()
		{
			persistence.SetStat( Persistence.Stat.Id.EasterEgg, 1);
		}

		#endregion

		#region All Members

		/// <summary>
		/// Counts items whose itemId lies inside the inclusive range, with a null range meaning no
		/// filter. When checkHavePages is set, it also requires HasPages to equal
		/// checkHavePagesYes. For example, range 10 to 14 over items 9, 10, 14 and 15 gives 2. The
		/// count is written even when it is zero, overwriting the stat.
		/// </summary>
		private void SaveItemsGroup( Persistence.Stat.Id statId, Item[] items, Variables.ItemIdRange itemIdRange, bool checkHavePages, bool checkHavePagesYes)
		{
			int ammount = 0;
			foreach ( Item item in items)
			{
				if ( itemIdRange != null)
				{
					if ( item.itemId < itemIdRange.first || item.itemId > itemIdRange.last)
					{
						continue;
					}
				}

				if ( checkHavePages)
				{
					if ( checkHavePagesYes && !item.HasPages()) continue;
					if ( !checkHavePagesYes && item.HasPages()) continue;
				}

				ammount++;
			}
			persistence.SetStat( statId, ammount);
		}

		/// <summary>
		/// Always applies the page filter.
		/// </summary>
		private void SaveItemsGroup( Persistence.Stat.Id statId, Item[] items, Variables.ItemIdRange itemIdRange, bool checkHavePagesYes)
		{
			SaveItemsGroup( statId, items, itemIdRange, true, checkHavePagesYes);
		}

		/// <summary>
		/// No page filter: counts by range only.
		/// </summary>
		private void SaveItemsGroup( Persistence.Stat.Id statId, Item[] items, Variables.ItemIdRange itemIdRange)
		{
			SaveItemsGroup( statId, items, itemIdRange, false, false);
		}

		#endregion
	}
	#endregion
}
