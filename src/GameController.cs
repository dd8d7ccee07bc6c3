/*
 * Runs the level's global state through one controller whose static wrappers return null, 1 or
 * nothing until Start has stored the instance. Frame time is scaled by the speed held in GamePlay.
 * An inactive clone of the dynamic world serves as a backup: SaveWorld replaces it, LoadWorld and
 * RestartGame build a fresh live world from it, and DestroyCurrentGame removes the live world
 * after moving its shared shooters out. SaveData and LoadData turn pickups, movables, goals and
 * inventory ids into a RecordSaves record and back, and SaveDataReplay merges newly found items
 * into the stored lists.
 */
using UnityEngine;


/// <summary>
/// Holds the static world's transforms; references receives the shared shooters moved out of a
/// dynamic world before that world is destroyed.
/// </summary>
public class GameWorldStatic : MonoBehaviour
{
	public Transform main;
	public Transform references;
	public Transform sectors;

	void Start()
	{}
}

/// <summary>
/// The part of the level that is cloned as a backup and rebuilt on restart; commonObjects holds
/// this copy's shooters, commonObjectsReferences the shooters whose selfReference is pointed at a
/// copy's shooters.
/// </summary>
public class GameWorldDynamic : MonoBehaviour
{
	public Transform main;
	public Transform sectors;

	public CommonObjects commonObjects;
	public CommonObjects commonObjectsReferences;
	
	[System.Serializable]
	public class CommonObjects
	{
		public Shooter.Group[] shooterGroups;
		
		/// <summary>
		/// True as soon as one non-null group has at least one shooter; an empty group array or
		/// all-empty groups give false.
		/// </summary>
		public bool HasContent()
		{
			for (int i = 0; i < shooterGroups.Length; i ++)
			{
				if (shooterGroups[i] == null)
				{
					continue;
				}
				
				if (shooterGroups[i].shooters.Length > 0)
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Pairs shooters by position, so shooter [i][j] here gets newObjects' shooter [i][j] as
		/// its selfReference; both sets need the same group and shooter counts, and null slots here
		/// are skipped.
		/// </summary>
		public void SetReferences(CommonObjects newObjects)
		{
			for (int i = 0; i < shooterGroups.Length; i ++)
			{
				for (int j = 0; j < shooterGroups[i].shooters.Length; j ++)
				{
					if (shooterGroups[i].shooters[j] == null)
					{
						continue;
					}
					
					shooterGroups[i].shooters[j].selfReference = newObjects.shooterGroups[i].shooters[j];
				}
			}
		}
		
		/// <summary>
		/// New group objects and arrays are built, but the Shooter references themselves are
		/// shared, so afterwards both CommonObjects point at the same shooters while their arrays
		/// stay independent.
		/// </summary>
		public void Copy(CommonObjects newObjects)
		{
			shooterGroups = new Shooter.Group[newObjects.shooterGroups.Length];
			
			for (int i = 0; i < this.shooterGroups.Length; i ++)
			{
				this.shooterGroups[i] = new Shooter.Group();
				this.shooterGroups[i].name = newObjects.shooterGroups[i].name;
				this.shooterGroups[i].shooters = new Shooter[newObjects.shooterGroups[i].shooters.Length];
				
				for (int j = 0; j < this.shooterGroups[i].shooters.Length; j ++)
				{
					this.shooterGroups[i].shooters[j] = newObjects.shooterGroups[i].shooters[j];
				}
			}
		}
		
		/// <summary>
		/// Reparents every listed shooter under the static world's references after stripping its
		/// children and deactivating it; without a controller or static world nothing moves.
		/// </summary>
		public void PutInStaticReferences()
		{
			GameWorldStatic world = GameController.GetStaticWorld();
			
			if (world == null)
			{
				return;
			}
			
			for (int i = 0; i < this.shooterGroups.Length; i ++)
			{			
				for (int j = 0; j < this.shooterGroups[i].shooters.Length; j ++)
				{
					Shooter shooter = this.shooterGroups[i].shooters[j];
					GameObjectTools.SetActive(shooter.gameObject, true);
					
					// Passing true includes inactive children. The list also holds the shooter's
					// own transform, which the parent test skips, so only direct children are
					// destroyed and deeper ones go with them.
					Transform[] transformList = shooter.GetComponentsInChildren<Transform>(true);
					
					for (int k = 0; k < transformList.Length; k ++)
					{
						if ((transformList[k] != null) && (transformList[k].parent == shooter.transform))
						{
							Destroy(transformList[k].gameObject);
						}
					}
					
					shooter.OwnDeactivate();
					shooter.transform.parent = world.references;
				}
			}
		}
	}
}

[System.Serializable]
public class GamePlay
{
	public int playingTimes = 0;
	public float speed = 1.0f;
	public bool mouseMove = true;
	
	public float originalSpeed = 1.0f;
	
	/// <summary>
	/// The speed set at start is remembered so ResetGameSpeed can undo any later change.
	/// </summary>
	public void Start()
	{
		Screen.showCursor = false;
		this.originalSpeed = this.speed;
	}
	
	public void Update()
	{
		UpdateDebugs();
		// Applied on every update, so a toggle of mouseMove takes effect on the next frame.
		Screen.lockCursor = this.mouseMove;		
	}
	
	public void UpdateDebugs()
	{
		// The lock toggle exists only in the editor; builds keep mouseMove as set.
		if (Application.isEditor)
		{
			Settings settings = Settings.Get();
			
			if (settings.debugs.mouseLock.KeyDown())
			{
				this.mouseMove = !this.mouseMove;
			}
		}
	}
	
	public void ResetGameSpeed()
	{
		this.speed = this.originalSpeed;
	}
}

public class GameController : MonoBehaviour
{
	private static GameController instance = null;
	
	public GameWorldDynamic dynamicWorld;
	public GameWorldStatic staticWorld;
	
	public CheckPoint startCheckPoint;
	public GamePlay gamePlay;
	
	private GameWorldDynamic dynamicWorldLast = null;
	private string dynamicWorldName = null;
	
	/// <summary>
	/// Each check that fails returns false: application not playing, loader busy, no level manager,
	/// or a level state that is not playable.
	/// </summary>
	public static bool IsPlaying()
	{
		if (!ApplicationManager.Playing())
		{
			return false;
		}
		
		if (Loader.IsWorking())
		{
			return false;
		}
		
		LevelManager levelManager = LevelManager.Get();
		
		if (levelManager == null)
		{
			return false;
		}
		
		if (levelManager.InNoPlayableState())
		{
			return false;
		}
		
		return true;
	}
	
	public static GameController Get()
	{
		return instance;
	}
	
	public static float GetDT()
	{
		return Time.deltaTime;
	}
	
	/// <summary>
	/// Falls back to 1 without a controller, so scaled and raw frame times match; for example a
	/// 0.02 s frame at speed 0.5 gives 0.01 s from GetDTWithGameSpeed.
	/// </summary>
	public static float GetGameSpeed()
	{
		if (instance == null)
		{
			return 1.0f;
		}
		
		return instance.gamePlay.speed;
	}
	
	public static float GetDTWithGameSpeed()
	{
		return GetDT() * GetGameSpeed();
	}
	
	public static float GetDT(bool withGameSpeed)
	{
		if (withGameSpeed)
		{
			return GetDTWithGameSpeed();
		}
		
		return GetDT();
	}
	
	public static GameWorldDynamic GetDynamicWorld()
	{
		if (instance == null)
		{
			return null;
		}
		else
		{
			return instance.dynamicWorld;
		}
	}
	
	public static GameWorldStatic GetStaticWorld()
	{
		if (instance == null)
		{
			return null;
		}
		else
		{
			return instance.staticWorld;			
		}
	}
	
	public static CheckPoint GetStartChechPoint()
	{
		if (instance == null)
		{
			return null;
		}
		else
		{
			return instance.startCheckPoint;			
		}		
	}
	
	/// <summary>
	/// The static wrappers below do nothing, or return null, until Start has set the instance.
	/// </summary>
	public static void SaveWorld()
	{
		if (instance == null)
		{
			return;
		}
		
		instance.SaveWorldMember();
	}
	
	public static void SaveWorld(CheckPoint checkpoint, Transform playerLocation)
	{
		if (instance == null)
		{
			return;
		}
		
		instance.SaveWorldMember(checkpoint, playerLocation);
	}
	
	public static void LoadWorld()
	{
		if (instance == null)
		{
			return;
		}
		
		instance.LoadWorldMember();
	}
	
	public static void DestroyCurrentGame()
	{
		if (instance == null)
		{
			return;
		}
		
		instance.DestroyCurrentGameMember();
	}
	
	public static void RestartGame()
	{
		if (instance == null)
		{
			return;
		}
		
		instance.RestartGameMember();
	}
	
	public static void SaveData(bool finishingLevel, int sceneId, int checkpointIndex)
	{
		if (instance == null)
		{
			return;
		}
		
		instance.SaveDataMember(finishingLevel, sceneId, checkpointIndex);
	}
	
	public static void SaveData(bool finishingLevel, int sceneId)
	{
		// Saves with checkpoint index 0.
		GameController.SaveData(finishingLevel, sceneId, 0);
	}
	
	public static void SaveDataReplay()
	{
		if (instance == null)
		{
			return;
		}
		
		instance.SaveDataReplayMember();
	}
	
	public static void LoadData()
	{
		if (instance == null)
		{
			return;
		}
		
		instance.LoadDataMember();
	}

	private void Start()
	{
		instance = this;
		
		this.gamePlay.Start();
		
		// Instantiate appends a clone suffix to names, so the original name is kept here and
		// reapplied to every rebuilt world, with Backup added for the saved copy.
		this.dynamicWorldName = this.dynamicWorld.name;
		
		// Takes the first backup, so LoadWorld has a world to clone even if no checkpoint was ever
		// reached.
		GameController.SaveWorld();
	}

	private void Update()
	{
		if (!IsPlaying())
		{
			return;
		}
		
		this.gamePlay.Update();
	}
	
	private void SaveWorldMember()
	{
		SaveWorld(null, null);
	}
	
	private void SaveWorldMember(CheckPoint checkpoint, Transform playerLocation)
	{
		// Only one backup is kept; the previous one is destroyed before the new clone is taken.
		if (this.dynamicWorldLast != null)
		{
			Destroy(this.dynamicWorldLast.gameObject);
			this.dynamicWorldLast = null;
		}
		
		// A null checkpoint keeps the current start checkpoint.
		if (checkpoint != null)
		{
			this.startCheckPoint = checkpoint;
		}
		
		PlayerController player;
		Vector3 originalPlayerPosition;
		Vector2 originalPlayerLookRotation;
		
		// The player is placed at playerLocation only while the clone is taken and then put back
		// to its live pose, so the backup is taken with the player standing at the checkpoint.
		if (playerLocation != null)
		{
			player = PlayerController.Get();
			
			originalPlayerPosition = V3.Set(player.transform.position);
			originalPlayerLookRotation = V2.Set(player.GetLookRotation());
			
			player.transform.position = V3.Set(playerLocation.position);
			player.SetLookRotation(V2.SetXY(playerLocation.eulerAngles.x, playerLocation.eulerAngles.y));
		}	
		else
		{
			player = null;
			
			originalPlayerPosition = V3.Reset();
			originalPlayerLookRotation = V2.Reset();
		}
			
		this.dynamicWorldLast = Instantiate(this.dynamicWorld) as GameWorldDynamic;
		
		// Keeping the backup beside the live world under the same parent lets LoadWorld give each
		// rebuilt world that parent too.
		this.dynamicWorldLast.transform.parent = this.dynamicWorld.transform.parent;				
		this.dynamicWorldLast.name = this.dynamicWorldName + "Backup";
		
		// An inactive backup does not update or render alongside the live world.
		GameObjectTools.SetActive(this.dynamicWorldLast.gameObject, false);

		if (playerLocation != null)
		{
			player.transform.position = V3.Set(originalPlayerPosition);
			player.SetLookRotation(originalPlayerLookRotation);
		}	
		
		// player is set only when playerLocation was given, so look values are reset only after a
		// move.
		if (player != null)
		{
			player.ResetLookValues();
		}
	}
	
	/// <summary>
	/// Clones the backup instead of activating it, so the backup survives and the world can be
	/// restarted again and again from the same state; it needs a backup taken by SaveWorld.
	/// </summary>
	private void LoadWorldMember()
	{
		this.dynamicWorld = Instantiate(this.dynamicWorldLast) as GameWorldDynamic;
		this.dynamicWorld.transform.parent = this.dynamicWorldLast.transform.parent;	
		this.dynamicWorld.name = this.dynamicWorldName;
		
		GameObjectTools.SetActive(this.dynamicWorld.gameObject, true);
		
		// Points each shooter held in commonObjectsReferences at its counterpart, by group and
		// index, in the fresh world's commonObjects.
		this.dynamicWorld.commonObjectsReferences.SetReferences(this.dynamicWorld.commonObjects);
	}
	
	private void DestroyCurrentGameMember()
	{
		if (this.dynamicWorld != null)
		{
			// Redo the definitive references
			
			if (this.dynamicWorldLast)
			{
				// Runs on the first teardown only: the backup receives the live world's shooters
				// as its reference list, and those shooters are moved into the static world so
				// destroying the live world does not take them with it.
				if (!this.dynamicWorldLast.commonObjectsReferences.HasContent())
				{
					this.dynamicWorldLast.commonObjectsReferences.Copy(this.dynamicWorld.commonObjects);
					this.dynamicWorld.commonObjects.PutInStaticReferences();
				}

				// Relinks the reference shooters to the backup's own shooters until the next
				// LoadWorld links them to a new copy.
				this.dynamicWorldLast.commonObjectsReferences.SetReferences(this.dynamicWorldLast.commonObjects);
			}
			
			Destroy(this.dynamicWorld.gameObject);
			this.dynamicWorld = null;
		}
	}
	
	private void RestartGameMember()
	{
		LoadWorldMember();
	}
	
	/// <summary>
	/// Outside the editor recording is allowed; in the editor it also needs settings, debug
	/// settings and recordSavesInEditor switched on.
	/// </summary>
	private bool CanWorkWithRecordData()
	{
		if (Application.isEditor)
		{
			Settings settings = Settings.Get();
			
			if (settings == null)
			{
				return false;
			}
			
			DebugsSettings debugs = settings.debugs;
			
			if (debugs == null)
			{
				return false;
			}
			
			if (!debugs.recordSavesInEditor)
			{
				return false;
			}
		}
		
		return true;
	}
	
	public void SaveDataMember(bool finishingLevel, int sceneId, int checkpointIndex)
	{
		LevelManager level = LevelManager.Get();
		
		// Nothing is saved while replaying or when there is no level manager.
		if (Settings.Get().game.IsReplaying() || level == null)
		{
			return;
		}
		
		RecordSaves.Data levelData = new RecordSaves.Data();

		levelData.location = new RecordSaves.Data.Location();
		levelData.location.sceneId = sceneId;
		levelData.location.checkpointIndex = checkpointIndex;
		
		levelData.level = new RecordSaves.Data.Level();
		
		// When finishing a level only the location and the player's inventory are saved; pickups,
		// movables and goals are left out.
		if (!finishingLevel)
		{
			if (levelData.level.interactives == null)
			{
				levelData.level.interactives = new RecordSaves.Data.Level.Interactives();
			}
			
			if (levelData.level.interactives.items == null)
			{
				levelData.level.interactives.items = new RecordSaves.Data.Level.Interactives.Items();
			}

			if (levelData.level.interactives.movables == null)
			{
				levelData.level.interactives.movables = new RecordSaves.Data.Level.Interactives.Movables();
			}
			
			InteractiveManager interactiveManager = InteractiveManager.Get();
			
			if (interactiveManager != null)
			{
				if (interactiveManager.interactiveItemsPickuped != null)
				{
					// Flags are copied element by element, so later pickups in the manager do not
					// change this record.
					levelData.level.interactives.items.pickuped = new RecordSaves.Data.Level.Interactives.Items.Pickuped[interactiveManager.interactiveItemsPickuped.Length];
					
					for (int i = 0; i < levelData.level.interactives.items.pickuped.Length; i ++)
					{
						if (interactiveManager.interactiveItemsPickuped[i] != null)
						{
							levelData.level.interactives.items.pickuped[i] = new RecordSaves.Data.Level.Interactives.Items.Pickuped();
							
							if (interactiveManager.interactiveItemsPickuped[i].ids != null)
							{
								levelData.level.interactives.items.pickuped[i].ids = new bool[interactiveManager.interactiveItemsPickuped[i].ids.Length];
								
								for (int j = 0; j < levelData.level.interactives.items.pickuped[i].ids.Length; j ++)
								{
									levelData.level.interactives.items.pickuped[i].ids[j] = interactiveManager.interactiveItemsPickuped[i].ids[j];
								}
							}
						}
					}
				}
				
				if (interactiveManager.interactiveMovables != null)
				{
					// Slots whose movable is null stay null and are skipped on load.
					levelData.level.interactives.movables.objects = new RecordSaves.Data.Level.Interactives.Movables.Object[interactiveManager.interactiveMovables.Length];
					
					for (int i = 0; i < levelData.level.interactives.movables.objects.Length; i ++)
					{
						if (interactiveManager.interactiveMovables[i] != null)
						{
							levelData.level.interactives.movables.objects[i] = new RecordSaves.Data.Level.Interactives.Movables.Object();
							levelData.level.interactives.movables.objects[i].position = V3.Set(interactiveManager.interactiveMovables[i].transform.position);
							levelData.level.interactives.movables.objects[i].angle = V3.Set(interactiveManager.interactiveMovables[i].transform.eulerAngles);
						}
					}
				}
			}
			
			if (levelData.level.goals == null)
			{
				levelData.level.goals = new RecordSaves.Data.Level.Goals();
			}

			GoalManager.Goal[] goals = GoalManager.Get();
			
			// Without a goal manager the goal flags are stored as null and nothing is set on load.
			if (goals == null)
			{
				levelData.level.goals.on = null;
			}
			else
			{
				levelData.level.goals.on = new bool[goals.Length];
				
				for (int i = 0; i < levelData.level.goals.on.Length; i ++)
				{
					levelData.level.goals.on[i] = goals[i].on;
				}
			}
		}
		
		if (levelData.player == null)
		{
			levelData.player = new RecordSaves.Data.Player();
		}
		
		if (levelData.player.inventory == null)
		{
			levelData.player.inventory = new RecordSaves.Data.Player.Inventory();
		}
		
		levelData.player.inventory.itemNotesId = GetDataPlayerInventoryItemsForSave(ItemGroup.Type.Notes);
		levelData.player.inventory.itemToolsId = GetDataPlayerInventoryItemsForSave(ItemGroup.Type.Tools);
		levelData.player.inventory.itemCollectiblesId = GetDataPlayerInventoryItemsForSave(ItemGroup.Type.Collectibles);
		
		// The record is always built but written only when CanWorkWithRecordData allows.
		if (CanWorkWithRecordData())
		{
			RecordSaves.Save(levelData);
			
			if (RecordSaves.debugOn)
			{
				Debug.Log("Recorded saves!");
			}
		}
	}
	
	/// <summary>
	/// Returns the item ids of one inventory group, or null when there is no player.
	/// </summary>
	private int[] GetDataPlayerInventoryItemsForSave(ItemGroup.Type groupType)
	{
		PlayerController player = PlayerController.Get();
		
		if (player == null)
		{
			return null;
		}
		
		PlayerController.Inventory inventory = player.inventory;
		
		ItemGroup itemGroup = inventory.GetItemGroup(groupType);
		
		Item[] items = itemGroup.items;
		
		int[] idList = new int[items.Length];
		
		// Fifo groups keep their order, others are reversed; for example ids [4, 9, 1] in a
		// non-fifo group are saved as [1, 9, 4].
		if (itemGroup.fifo)
		{
			for (int i = 0; i < idList.Length; i ++)
			{
				idList[i] = items[i].itemId;
			}
		}
		else
		{
			for (int i = 0; i < idList.Length; i ++)
			{
				idList[i] = items[idList.Length-1-i].itemId;
			}
		}
		
		return idList;
	}
	
	public void LoadDataMember()
	{
		RecordSaves.Data levelData = RecordSaves.Load();
		
		// While replaying, or with no record, only a default start checkpoint is ensured and
		// nothing else is restored.
		if (Settings.Get().game.IsReplaying() || (levelData == null))
		{
			if (this.startCheckPoint == null)
			{
				this.startCheckPoint = LevelManager.GetDefaultStartCheckpoint();
			}
			
			return;
		}
		
		// A checkpoint already set, for example by SaveWorld, takes precedence over the recorded
		// one.
		if (this.startCheckPoint == null)
		{
			CheckPointManager checkManager = CheckPointManager.Get();
			RecordSaves.Data.Location location = levelData.location;
			
			// A recorded index beyond the manager's checkpoint list leaves the start checkpoint
			// unset.
			if ((checkManager != null) && (location.checkpointIndex < checkManager.record.Length))
			{
				this.startCheckPoint = checkManager.record[location.checkpointIndex];
			}
		}
		
		RecordSaves.Data.Level level = levelData.level;
		
		if (level != null)
		{
			RecordSaves.Data.Level.Interactives leveInteractives = level.interactives;
			
			if (leveInteractives != null)
			{
				RecordSaves.Data.Level.Interactives.Items leveInteractivesItems = leveInteractives.items;
				
				if (leveInteractivesItems != null)
				{
					RecordSaves.Data.Level.Interactives.Items.Pickuped[] leveInteractivesItemsPickuped = leveInteractivesItems.pickuped;
					
					if (leveInteractivesItemsPickuped != null)
					{
						for (int i = 0; i < leveInteractivesItemsPickuped.Length; i ++)
						{
							// A slot saved null, or with no ids, has nothing to remove.
							if ((leveInteractivesItemsPickuped[i] == null) || (leveInteractivesItemsPickuped[i].ids == null))
							{
								continue;
							}
							
							for (int j = 0; j < leveInteractivesItemsPickuped[i].ids.Length; j ++)
							{
								// A true flag at [i][j] means item j of group i was picked up, so
								// it is removed from the level.
								if (leveInteractivesItemsPickuped[i].ids[j])
								{
									InteractiveManager.RemovePickupedInteractiveItem(i, j);
								}
							}
						}
					}
				}
				
				RecordSaves.Data.Level.Interactives.Movables leveInteractiveMovables = leveInteractives.movables;
				
				if (leveInteractiveMovables != null)
				{
					RecordSaves.Data.Level.Interactives.Movables.Object[] leveInteractiveMovablesObjects = leveInteractiveMovables.objects;
					
					if (leveInteractiveMovablesObjects != null)
					{
						for (int i = 0; i < leveInteractiveMovablesObjects.Length; i ++)
						{
							if (leveInteractiveMovablesObjects[i] != null)
							{
								// Each saved movable is matched to the manager's movable with the
								// same index.
								InteractiveManager.SetMovablesAttributes(i, leveInteractiveMovablesObjects[i].position, leveInteractiveMovablesObjects[i].angle);
							}
						}
					}			
				}
			}
			
			RecordSaves.Data.Level.Goals leveGoals = level.goals;
			
			if (leveGoals != null)
			{
				bool[] leveGoalsOn = leveGoals.on;
				
				if (leveGoalsOn != null)
				{
					for (int i = 0; i < leveGoalsOn.Length; i ++)
					{
						// Goals are restored by index, so the saved array must match the goal
						// list's order and length.
						GoalManager.Set(i, leveGoalsOn[i]);
					}
				}
			}
		}

		PlayerController playerC = PlayerController.Get();
		
		if (playerC != null)
		{
			RecordSaves.Data.Player player = levelData.player;
			
			if (player != null)
			{
				RecordSaves.Data.Player.Inventory inventory = player.inventory;
				
				if (inventory != null)
				{
					Settings settings = Settings.Get();
					
					if (settings != null)
					{
						ItemsSettings items = settings.items;
						
						// Ids are turned back into item references through the settings' reference
						// arrays, one call per group.
						playerC.ReceiveItems(GetDataPlayerInventoryItemsForLoad(inventory.itemNotesId, items.referencesNotes));
						playerC.ReceiveItems(GetDataPlayerInventoryItemsForLoad(inventory.itemToolsId, items.referencesTools));
						playerC.ReceiveItems(GetDataPlayerInventoryItemsForLoad(inventory.itemCollectiblesId, items.referencesCollectibles));
					}
				}
			}
		}

		if (RecordSaves.debugOn)
		{
			Debug.Log("Saves loaded!");
		}
	}
	
	private Item[] GetDataPlayerInventoryItemsForLoad(int[] itemsId, Item[] itemsReferences)
	{
		// A list saved while there was no player is null, and gives nothing back.
		if (itemsId == null)
		{
			return null;
		}
		
		Item[] items = new Item[itemsId.Length];
		
		for (int i = 0; i < items.Length; i ++)
		{
			// The id is the index into the reference array; for example ids [2, 0] give
			// [references[2], references[0]].
			items[i] = itemsReferences[itemsId[i]];
		}
		
		return items;
	}
	
	/// <summary>
	/// Used during replay to keep found notes and collectibles: the stored id lists are extended
	/// with the player's new items and pushed to progression settings.
	/// </summary>
	public void SaveDataReplayMember()
	{
		RecordSaves.Data recordSave = RecordSaves.Load();
		
		// With no record yet the items are merged into empty lists for progression, and no
		// record is written, since one without a location could not be continued.
		bool recorded = (recordSave != null);
		
		if (!recorded)
		{
			recordSave = new RecordSaves.Data();
			recordSave.player = new RecordSaves.Data.Player();
			recordSave.player.inventory = new RecordSaves.Data.Player.Inventory();
		}
	
		// Tools are not merged here; only notes and collectibles take part.
		recordSave.player.inventory.itemNotesId = GetDataReplayPlayerInventoryItemsForSave(ItemGroup.Type.Notes, recordSave.player.inventory.itemNotesId);
		recordSave.player.inventory.itemCollectiblesId = GetDataReplayPlayerInventoryItemsForSave(ItemGroup.Type.Collectibles, recordSave.player.inventory.itemCollectiblesId);
		
		// Progression is updated even when no record exists.
		Settings.Get().progression.SaveItems(ItemGroup.Type.Notes, recordSave.player.inventory.itemNotesId);
		Settings.Get().progression.SaveItems(ItemGroup.Type.Collectibles, recordSave.player.inventory.itemCollectiblesId);
		
		if (recorded && CanWorkWithRecordData())
		{
			RecordSaves.Save(recordSave);
			
			if (RecordSaves.debugOn)
			{
				Debug.Log("Recorded saves!");
			}
		}

		if (RecordSaves.debugOn)
		{
			Debug.Log("Saves loaded!");
		}
	}
	
	/// <summary>
	/// Returns originalItems plus every inventory id of the group not already in it, merged in
	/// ascending order; null when there is no player.
	/// </summary>
	private int[] GetDataReplayPlayerInventoryItemsForSave(ItemGroup.Type groupType, int[] originalItems)
	{
		PlayerController player = PlayerController.Get();
		
		if (player == null)
		{
			return null;
		}
		
		// A list saved while there was no player is null, and is merged as an empty one.
		if (originalItems == null)
		{
			originalItems = new int[0];
		}
		
		PlayerController.Inventory inventory = player.inventory;
		
		ItemGroup itemGroup = inventory.GetItemGroup(groupType);
		
		// temp is sized for the worst case, every item new, and count tracks how many were really
		// added.
		int[] temp = new int[itemGroup.items.Length];
		int count = 0;
		
		for (int i = 0; i < itemGroup.items.Length; i ++)
		{
			bool add = true;
			
			for (int j = 0; j < originalItems.Length; j ++)
			{
				if (itemGroup.items[i].itemId == originalItems[j])
				{
					add = false;
					break;
				}
			}
			
			if (add)
			{
				temp[count] = itemGroup.items[i].itemId;
				count ++;
			}
		}
		
		// Trims temp to the new ids only, then sorts them so they can be merged.
		int[] unknow = new int[count];
		
		for (int i = 0; i < unknow.Length; i ++)
		{
			unknow[i] = temp[i];
		}
		
		for (int i = 0; i < unknow.Length; i ++)
		{
			Debug.Log(unknow[i]);
		}
		
		System.Array.Sort(unknow);
		
		for (int i = 0; i < unknow.Length; i ++)
		{
			Debug.Log(unknow[i]);
		}
		
		int[] items = new int[originalItems.Length + unknow.Length];
		
		for (int i = 0; i < originalItems.Length; i ++)
		{
			Debug.Log(originalItems[i]);
		}
		
		int str = 0;
		int stu = 0;
		
		// Two-way merge taking the smaller head each step; the result stays ascending only if
		// originalItems is already sorted. For example original [2, 5] and inventory [7, 3, 5]
		// give new ids [3, 7] and a result of [2, 3, 5, 7].
		for (int i = 0; i < items.Length; i ++)
		{
			if (str < originalItems.Length)
			{
				// When the new ids are used up, the rest of originalItems is copied straight
				// across.
				if ((stu >= unknow.Length) || (originalItems[str] < unknow[stu]))
				{
					items[i] = originalItems[str];
					str ++;
					continue;
				}
			}
			
			if (stu < unknow.Length)
			{
				items[i] = unknow[stu];
				stu ++;
			}
		}
		
		originalItems = new int[items.Length];
		
		for (int i = 0; i < originalItems.Length; i ++)
		{
			originalItems[i] = items[i];
			Debug.Log(originalItems[i]);
		}
		
		return originalItems;
	}
}
