/*
 * Drives the stage's item flow through key presses and frame steps: picking up a note and a menu
 * group, reading pages, browsing the inventory and spending a key on a door. Tests read the
 * player's inventory, counts of played sounds, texts shown at full opacity, the inventory mask's
 * opacity in the draw list, the global volume factor, and the persistence file and save in the
 * data directory. PickUpTheNote relies on the stage's own note lying ahead of the start, and the
 * first test restarts the engine to check what a new launch keeps.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>I1 to I4: picking up items, reading notes, browsing the inventory and using tools.</summary>
public class ItemTests : GameTest
{
	/// <summary>
	/// Fetched from the player controller on every access, so it follows the new controller after
	/// the engine is reset and the stage played again.
	/// </summary>
	static PlayerController.Inventory Inventory { get { return PlayerController.Get().inventory; } }

	static ItemGroup Group(ItemGroup.Type type)
	{
		return Inventory.GetItemGroup(type);
	}

	/// <summary>From the stage's start, walks up to its note and takes it.</summary>
	static void PickUpTheNote()
	{
		PlayStage();
		// Thirty steps of W reach the note, twenty more pass, and a click takes it.
		Hold(KeyCode.W, 30);
		Step(20);
		Press(KeyCode.Mouse0);
	}

	/// <summary>Texts on screen at full opacity.</summary>
	static string[] Shown()
	{
		// The 0.99 cut leaves out texts still fading in, which the reading test checks on its own.
		return EngineHost.Texts().Where(t => t.GetComponent<Renderer>().material.color.a > 0.99f).Select(t => t.text).ToArray();
	}

	static float Mask()
	{
		// Reads the alpha of the draw that uses the inventory mask texture, 0 when it is not
		// drawn; Single throws if the mask is drawn more than once.
		return EngineHost.Draws.Where(d => d.texture.name == "inventory mask").Select(d => d.color.a).DefaultIfEmpty(0).Single();
	}

	int Stat(string id)
	{
		// Loads the persistence XML from the test's data directory and parses the value of the one
		// Stat whose id matches; Single throws if the id is missing or repeated.
		XElement stat = XDocument.Load(Path.Combine(data, "persistence")).Descendants("Stat").Single(s => s.Element("id").Value == id);
		return int.Parse(stat.Element("value").Value);
	}

	static InteractiveItem[] ItemsInTheWorld()
	{
		// The true flag includes inactive objects, so a hidden pickup still counts.
		return GameController.GetDynamicWorld().GetComponentsInChildren<InteractiveItem>(true);
	}

	[Fact]
	public void PickingUpANoteShowsItPutsItInItsGroupAndRecordsItForTheNextSave()
	{
		PickUpTheNote();
		Item note = Inventory.itemCurrent;
		Assert.Equal(1, Played("note 0 pickup"));
		Assert.Equal(new[] { note }, Group(ItemGroup.Type.Notes).items);
		// A note raises the notes stat and leaves the collectibles stat at 0.
		Assert.Equal(1, Stat("NotesAmount0"));
		Assert.Equal(0, Stat("CollectiblesAmount0"));

		Step(30);
		Press(KeyCode.Backspace);
		Step(60);
		Assert.Equal(1, Played("note 0 away"));
		// Putting it away clears the current item and hides the note, and no pickup is left in the
		// world.
		Assert.Null(Inventory.itemCurrent);
		Assert.False(note.gameObject.activeSelf);
		Assert.Empty(ItemsInTheWorld());

		// The hall's checkpoint saves it as picked up and held; the next launch keeps it so.
		Hold(KeyCode.W, 80);
		Step(30);
		RecordSaves.Data save = RecordSaves.Load();
		Assert.True(save.level.interactives.items.pickuped[0].ids[0]);
		Assert.Equal(new[] { 0 }, save.player.inventory.itemNotesId);
		// Reset and re-register as a fresh launch against the same data directory, so the stage is
		// loaded from the save.
		EngineHost.Reset();
		EngineHost.ThrowErrors = true;
		EngineHost.SetDataPath(data);
		Scenes.Register();
		PlayStage();
		Assert.Equal(0, Group(ItemGroup.Type.Notes).items.Single().itemId);
		Assert.Empty(ItemsInTheWorld());
	}

	[Fact]
	public void PickingUpAGroupShowsItAddsItInTypeOrderAndRunsItsStoringActionsWhenPutAway()
	{
		PlayStage();
		ItemGroup map = Scenes.ItemGroupPrefab(ItemGroup.Type.Menu);
		map.soundPickup = Scenes.SoundPrefab("map pickup", 0.5f);
		// The map is a Menu group; its storing sound plays only once the group is put away.
		InteractiveItem interactive = Scenes.ItemToPickUp("Map", GameController.GetDynamicWorld().transform, map, InteractiveItem.PickupType.Group.Menus, 0, 1);
		ActionDropSound stored = new ActionDropSound();
		stored.sound = Scenes.SoundPrefab("stored", 0.2f);
		interactive.whenSaveOnInventory.dropSounds = new[] { stored };
		Step(2);

		Press(KeyCode.Mouse0);
		Step(30);
		Assert.Equal(1, Played("map pickup"));
		// Groups stay in type order, Menu before Notes, Tools and Collectibles, and the new Menu
		// group becomes current.
		Assert.Equal(new[] { ItemGroup.Type.Menu, ItemGroup.Type.Notes, ItemGroup.Type.Tools, ItemGroup.Type.Collectibles }, Inventory.itemGroups.Select(g => g.groupType));
		Assert.Same(Inventory.itemGroups[0], Inventory.itemGroupCurrent);
		Assert.Equal(0, Played("stored"));

		// A turn of the view while it is shown carries the group, which has no animator, along with it.
		Action turn = new Action();
		turn.player = new ActionsOverPlayer();
		turn.player.turnTo = new ActionPlayerTurnTo { target = Scenes.Make("Mark", World(), 5, 1, 5).transform };
		Scenes.Trigger("Turn", World(), 0, 0, 2, turn);
		// The trigger at the origin catches the player; the group's x must move by 0.5 to 2 m as
		// the view turns toward the mark at (5, 1, 5).
		float before = Inventory.itemGroupCurrent.transform.position.x;
		Step(60);
		Assert.InRange(Inventory.itemGroupCurrent.transform.position.x, before + 0.5f, before + 2);

		Press(KeyCode.Backspace);
		Step(60);
		Assert.Equal(1, Played("stored"));
		Assert.False(Inventory.IsOn());
		Assert.DoesNotContain(ItemsInTheWorld(), i => i.name == "Map");
	}

	[Fact]
	public void ReadingANoteFadesItsPagesInAndTurnsThemWithTheirSoundsAndNarration()
	{
		PickUpTheNote();
		Step(5);
		// Five steps in, the only text is partway through its fade.
		float alpha = EngineHost.Texts().Single().GetComponent<Renderer>().material.color.a;
		Assert.InRange(alpha, 0.01f, 0.99f);
		Step(60);
		Assert.Equal(new[] { "The door is behind you." }, Shown());
		Assert.Equal(1, Played("narration 0.0"));

		Press(KeyCode.DownArrow);
		// The page sound plays on the press itself, before any step.
		Assert.Equal(1, Played("page next"));
		Step(70);
		Assert.Equal(new[] { "Do not look back." }, Shown());
		Assert.Equal(1, Played("narration 0.1"));

		Press(KeyCode.UpArrow);
		Assert.Equal(1, Played("page previous"));
		Step(30);
		Assert.Equal(new[] { "The door is behind you." }, Shown());

		// Next on the last page puts the note away.
		Press(KeyCode.DownArrow);
		Step(30);
		Press(KeyCode.DownArrow);
		Step(60);
		Assert.Equal(2, Played("page next"));
		Assert.Equal(1, Played("note 0 away"));
		Assert.Empty(EngineHost.Texts());
		Assert.False(Inventory.IsOn());
	}

	[Fact]
	public void TheInventoryOpensMovesThroughGroupsAndItemsUnderItsMaskWithTheVolumeLowered()
	{
		PlayStage();
		PlayerController.Get().ReceiveItems(new[] { Scenes.StageNote(), Scenes.NotePrefab(1, "Second note.", "Segunda nota.") });
		Item[] notes = Group(ItemGroup.Type.Notes).items;
		Step(2);
		Assert.Equal(0, Mask());

		Press(KeyCode.Tab);
		Assert.Equal(1, Played("inventory open"));
		Step(60);
		// Sixty steps after opening, the mask reaches 0.8 alpha.
		Assert.Equal(0.8f, Mask(), 3);
		Assert.Same(Group(ItemGroup.Type.Notes), Inventory.itemGroupCurrent);
		Press(KeyCode.RightArrow);
		Step(30);
		Assert.Equal(1, Played("item next"));
		Assert.Same(Group(ItemGroup.Type.Tools), Inventory.itemGroupCurrent);
		// Return on the Tools group plays the refusal sound.
		Press(KeyCode.Return);
		Assert.Equal(1, Played("cannot"));
		Press(KeyCode.LeftArrow);
		Step(30);
		Assert.Equal(1, Played("item previous"));

		// In the open group, Up on a first page stays, and Right moves to the next note.
		Press(KeyCode.Return);
		Step(150);
		Assert.Same(notes[0], Inventory.itemCurrent);
		Assert.Contains("Second note.", Shown());
		// While a note is read the global volume factor is 0.375, and it is back to 1 once the
		// inventory closes.
		Assert.Equal(0.375f, AudioManager.GetGlobalVolumeFactor(), 3);
		Press(KeyCode.UpArrow);
		Assert.Equal(2, Played("cannot"));
		Press(KeyCode.RightArrow);
		Step(30);
		Assert.Equal(2, Played("item next"));
		Assert.Same(notes[1], Inventory.itemCurrent);

		// The first Backspace closes the note and leaves its group current; the second closes the
		// inventory.
		Press(KeyCode.Backspace);
		Step(60);
		Assert.Null(Inventory.itemCurrent);
		Assert.Same(Group(ItemGroup.Type.Notes), Inventory.itemGroupCurrent);
		Press(KeyCode.Backspace);
		Step(150);
		Assert.False(Inventory.IsOn());
		Assert.Equal(0, Mask());
		Assert.Equal(1f, AudioManager.GetGlobalVolumeFactor());
	}

	[Fact]
	public void WithOneGroupTheOpenKeyDoesNothingButTheGroupShortcutOpensItsFirstItem()
	{
		EngineHost.RegisterScene(Scenes.Stage, () =>
		{
			Scenes.BuildStage();
			// The stage is rebuilt with its level manager giving only the Notes group, so there is
			// a single group.
			EngineHost.FindAll<LevelManager>()[0].initializations.actions = new[] { Scenes.GiveItemGroups(ItemGroup.Type.Notes) };
		});
		PlayStage();
		PlayerController.Get().ReceiveItems(new[] { Scenes.StageNote() });
		Group(ItemGroup.Type.Notes).shortcuts = Scenes.Keys(KeyCode.N);
		Step(2);

		Press(KeyCode.Tab);
		Step(30);
		Assert.False(Inventory.IsOn());
		// N is the Notes shortcut set above, and it opens the group's first item, the stage note.
		Press(KeyCode.N);
		Step(60);
		Assert.Equal(new[] { "The door is behind you." }, Shown());
		Press(KeyCode.Backspace);
		Step(150);
		Assert.False(Inventory.IsOn());
		Assert.Empty(EngineHost.Texts());
	}

	[Fact]
	public void ATwoUseKeyInHandOpensTheDoorThatAcceptsItAndIsGoneWhenSpent()
	{
		PlayStage();
		Transform world = GameController.GetDynamicWorld().transform;
		Item key = Scenes.ItemPrefab("key", ItemGroup.Type.Tools, 0);
		key.itemType = Item.Type.CaveCenterDoorKey;
		key.usableType = Item.UsableType.SpecificTimes;
		key.usableSpecificTimesQuantity = 2;
		// Two uses, hidden once picked up, so the pickup plays "key away".
		key.hideAfterPickup = true;
		Scenes.ItemToPickUp("Key", world, key, InteractiveItem.PickupType.Group.Tools, 0, 1);
		InteractiveButton door = Scenes.InteractiveAt<InteractiveButton>("Door", world, 0, -1.3f);
		door.usingItemRestrictions = new[] { Item.Type.CaveCenterDoorKey };
		ActionDropSound opens = new ActionDropSound();
		opens.sound = Scenes.SoundPrefab("door opens", 1);
		door.whenTake.dropSounds = new[] { opens };
		PlayerController.Get().interactingItems.soundCannotTake = Scenes.SoundPrefab("cannot take", 0.2f);
		Step(2);

		Press(KeyCode.Mouse0);
		Step(60);
		Assert.Equal(1, Played("key away"));
		Item held = Group(ItemGroup.Type.Tools).items.Single();
		// Clicking the door with the key only stored plays the refusal, not the door.
		Press(KeyCode.Mouse0);
		Assert.Equal(1, Played("cannot take"));
		Assert.Equal(0, Played("door opens"));

		// Alpha1 takes the key in hand.
		Press(KeyCode.Alpha1);
		Step(10);
		Assert.True(Inventory.IsUsingItem());
		Press(KeyCode.Mouse0);
		Assert.Equal(1, Played("door opens"));
		Assert.Same(held, Inventory.GetUsingItem());
		// The second use spends it: the Tools group empties, the key object is destroyed, which
		// Unity's bool conversion reports as false, and the inventory closes.
		Press(KeyCode.Mouse0);
		Assert.Equal(2, Played("door opens"));
		Assert.Empty(Group(ItemGroup.Type.Tools).items);
		Assert.False(held);
		Assert.False(Inventory.IsOn());
	}
}
