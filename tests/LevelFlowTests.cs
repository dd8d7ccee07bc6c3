/*
 * Drives the level flow through whole frames of the engine host. Each test registers a main menu
 * builder and a stage builder, plays or replays the stage, then steps frames and checks checkpoint
 * saves, deaths and restarts, the in-game menu, replay merging, game speed, cheat keys and goals.
 * The builders extend the shared example scenes with a door, a lever trigger, a goal that reopens
 * the door, circuits and an Escape menu, so every load of a scene rebuilds them the same way.
 * Relaunch resets the host but keeps the data folder, so saves written in one launch are read by
 * the next. Shared frame waits sit in helpers such as WalkToTheHall and UntilPlayingAgain.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>F8, F9, F11, F12, F13 and E7: checkpoints, death and restart, the in-game menu, replay, game speed, goals.</summary>
public class LevelFlowTests : GameTest
{
	public LevelFlowTests()
	{
		// Registering on construction sends every scene load in a test through the builders below;
		// Relaunch calls it again after resetting the host.
		Register();
	}

	static void Register()
	{
		EngineHost.RegisterScene(Scenes.MainMenu, BuildMainMenu);
		EngineHost.RegisterScene(Scenes.Stage, BuildStage);
	}

	/// <summary>The example's main menu with a fifth option that replays the first stage, and the notes a save can name.</summary>
	static void BuildMainMenu()
	{
		Scenes.BuildMainMenu();
		// Takes the first Menu and its first section, builds the replay option under the same
		// parent as the existing options, and appends it after them, so
		// ReplayStageWithNoteThreeOnTheWay reaches it with four Down presses.
		Menu menu = EngineHost.FindAll<Menu>()[0];
		Menu.Section main = menu.sections[0];
		MenuOption replay = Scenes.Option(menu, main.options[0].transform.parent, "Replay", "Rejugar", Menu.Action.ReplayStageCaveStart, -1);
		main.options = main.options.Concat(new[] { replay }).ToArray();
		// Four notes with ids 0 to 3; the replay tests pick note 3 by indexing this array, so
		// array order has to match the ids.
		EngineHost.FindAll<ItemsSettings>()[0].referencesNotes = Enumerable.Range(0, 4).Select(Note).ToArray();
	}

	static Item Note(int id)
	{
		// Built as a prefab with the Notes group type, its index as item id, and a Presentation
		// child.
		Item note = EngineHost.CreatePrefab("Note " + id).AddComponent<Item>();
		note.groupType = ItemGroup.Type.Notes;
		note.itemId = id;
		note.showingPresentation = Scenes.Make("Presentation", note.transform).transform;
		return note;
	}

	/// <summary>
	/// The example's stage with a door
	/// that a lever trigger past the hall opens, a goal that opens it at a start, and the in-game menu.
	/// </summary>
	static void BuildStage()
	{
		Scenes.BuildStage();
		Transform world = EngineHost.FindAll<GameWorldDynamic>()[0].transform;
		PlayerController player = EngineHost.FindAll<PlayerController>()[0];
		// The lever trigger sits at z 14 with size 2, past the hall checkpoint at z 10, so walking
		// on from the hall deactivates the door at z 16. The fall test relies on this to see the
		// world restored after a restart.
		Scenes.Trigger("Trigger Lever", world, 0, 14, 2, Open(Scenes.Make("Door", world, 0, 0, 16).AddComponent<BasicObject>()));
		GoalManager goals = Scenes.Add<GoalManager>("Goals", null);
		// Goal 0's only action deactivates the live door. The goals test shows that setting the
		// goal in play does not run it, but restoring the saved goal at the next start does.
		GoalManager.Goal key = new GoalManager.Goal();
		key.name = "Key found";
		key.actions = new ActionsGroup();
		key.actions.actions = new Action[] { Open(Door()) };
		key.shooters = new Shooter.Group();
		goals.goals = new GoalManager.Goal[] { key };

		// Circuits get a location template prefab and empty parents for the automatic start and
		// end locations.
		CircuitManager circuits = Scenes.Add<CircuitManager>("Circuits", null);
		circuits.locationTemplate = EngineHost.CreatePrefab("Location").AddComponent<CircuitLocation>();
		circuits.autoStartLocation = Scenes.Make("Starts", circuits.transform).transform;
		circuits.autoEndLocation = Scenes.Make("Ends", circuits.transform).transform;
		// Replaces the player's item groups with just the in-game menu group, so Escape opens this
		// menu and no other group.
		player.inventory.itemGroups = new ItemGroup[] { InGameMenu(player.structure.inventoryItems) };
	}

	static Action Open(BasicObject door)
	{
		Action open = new Action();
		// Deactivates only the given object; the tests read the door's activeSelf to see whether
		// the action ran.
		open.ownDeactivateBasicObjects = new BasicObject[] { door };
		return open;
	}

	/// <summary>The door of the live world (the backup holds another).</summary>
	static BasicObject Door()
	{
		// Single throws unless exactly one door has a parent named World, so the lookup fails
		// loudly instead of picking the backup's copy.
		return EngineHost.FindAll<BasicObject>().Single(b => b.name == "Door" && b.transform.parent.name == "World");
	}

	/// <summary>The in-game menu the player holds: a Menu group opened with Escape, whose one item's page holds a Menu.</summary>
	static ItemGroup InGameMenu(Transform items)
	{
		ItemGroup group = Scenes.Add<ItemGroup>("Group Menu", items);
		group.showingPresentation = Scenes.Make("Presentation", group.transform).transform;
		// The tests press Escape and wait 30 frames before reading the shown texts.
		group.shortcuts = Scenes.Keys(KeyCode.Escape);
		Item item = Scenes.Add<Item>("Pause", items);
		item.groupType = ItemGroup.Type.Menu;
		item.showingPresentation = Scenes.Make("Presentation", item.transform).transform;
		Menu menu = Scenes.Add<Menu>("Menu", item.transform);
		// Return selects, Up and Down move. The tests count Down presses from Resume: one press
		// reaches Exit to menu and two reach Quit now, so the option order below matters.
		menu.controls.enter = Scenes.Keys(KeyCode.Return);
		menu.controls.up = Scenes.Keys(KeyCode.UpArrow);
		menu.controls.down = Scenes.Keys(KeyCode.DownArrow);
		Transform main = Scenes.Make("Main", menu.transform).transform;
		menu.sections = new Menu.Section[]
		{
			Scenes.Section("Main", -1,
				Scenes.Option(menu, main, "Resume", "Continuar", Menu.Action.ResumeGame, 0),
				Scenes.Option(menu, main, "Exit to menu", "Salir al menu", Menu.Action.ExitToMainMenu, 0),
				Scenes.Option(menu, main, "Quit now", "Salir ya", Menu.Action.QuitNow, 0)),
		};
		// The item's only page holds the menu, so opening the item shows the options.
		ItemPage page = new ItemPage();
		page.menu = menu;
		item.pages = new ItemPage[] { page };
		group.items = new Item[] { item };
		return group;
	}

	/// <summary>A new launch on the same data folder.</summary>
	void Relaunch()
	{
		// Resets the host and reapplies what a test starts with: thrown errors, the same data
		// folder so saves and persistence survive, and both sets of scene registrations.
		EngineHost.Reset();
		EngineHost.ThrowErrors = true;
		EngineHost.SetDataPath(data);
		Scenes.Register();
		Register();
	}

	static string[] ShownTexts()
	{
		// A text counts as shown only while its material alpha is above 0.01, so texts that are
		// faded out but still present are left out.
		return EngineHost.Texts().Where(t => t.GetComponent<Renderer>().material.color.a > 0.01f).Select(t => t.text).ToArray();
	}

	static bool Drawn(string texture, float alpha)
	{
		// The tests use 0.99 to detect a full fade and 0.01 to detect any trace of an effect.
		return EngineHost.Draws.Any(d => d.texture.name == texture && d.color.a >= alpha);
	}

	static TriggerCylinder Trigger(string name, float z, Action action)
	{
		// Places the trigger at x 0 with size 2 in whichever dynamic world is live at call time.
		return Scenes.Trigger(name, GameController.GetDynamicWorld().transform, 0, z, 2, action);
	}

	static void WalkToTheHall()
	{
		// Walks forward for 60 frames, then waits up to 60 more for the start checkpoint to become
		// the hall. The final 30 frames leave time for the save that follows.
		Hold(KeyCode.W, 60);
		Assert.True(StepUntil(() => GameController.GetStartChechPoint().name == "CheckPoint Hall", 60));
		Step(30);
	}

	static float Z()
	{
		return PlayerController.Get().transform.position.z;
	}

	/// <summary>Runs frames until the level has restarted and the player is back in play.</summary>
	static void UntilPlayingAgain()
	{
		// Waits first for FadeIn, up to 400 frames, then for idle. Checking FadeIn first keeps the
		// idle check from passing before the restart has begun.
		Assert.True(StepUntil(() => LevelManager.Get().state == LevelManager.State.FadeIn, 400));
		Assert.True(StepUntil(() => LevelManager.Get().InIdleState(), 120));
	}

	[Fact]
	public void SavingACheckpointBacksUpTheWorldWritesTheSavesAndShowsTheEffect()
	{
		PlayStage();
		EngineHost.Hold(KeyCode.W);
		// Holding W walks into the hall trigger; the save effect has to reach 0.4 alpha within 200
		// frames.
		Assert.True(StepUntil(() => Drawn("checkpoint saved", 0.4f), 200));
		EngineHost.ReleaseAll();
		// No save file exists yet while the effect shows, so the write comes after it, within 30
		// frames.
		Assert.Null(RecordSaves.Load());
		Assert.True(StepUntil(() => File.Exists(Path.Combine(data, "saves")), 30));
		// The hall is saved as checkpoint index 1 in scene 1.
		Assert.Equal(1, RecordSaves.Load().location.checkpointIndex);
		Assert.Equal(1, RecordSaves.Load().location.sceneId);
		Assert.Equal("CheckPoint Hall", GameController.GetStartChechPoint().name);
		Assert.True(StepUntil(() => !Drawn("checkpoint saved", 0.01f), 30));

		// The backup taken at the save is a single inactive copy of the world. Its hall trigger
		// has already fired, and its player stands at z 10, which is where restarts put the
		// player.
		GameWorldDynamic backup = EngineHost.FindAll<GameWorldDynamic>().Single(w => w.name == "WorldBackup");
		Assert.False(backup.gameObject.activeSelf);
		Assert.True(GameController.GetDynamicWorld().gameObject.activeSelf);
		Assert.False(backup.GetComponentsInChildren<TriggerCylinder>(true).Single(t => t.name == "Trigger Hall").checking);
		Assert.Equal(10f, backup.GetComponentsInChildren<PlayerController>(true)[0].transform.position.z, 1);
	}

	[Fact]
	public void ACheckpointSaveWaitsWhileTheInventoryIsOpen()
	{
		PlayStage();
		Press(KeyCode.Escape);
		Step(30);
		PlayerController.Get().transform.position = new Vector3(0, 0, 10);
		Step(60);
		Assert.False(EngineHost.FindAll<TriggerCylinder>().First(t => t.name == "Trigger Hall").checking);
		Assert.False(File.Exists(Path.Combine(data, "saves")));

		Press(KeyCode.Return);
		Assert.True(StepUntil(() => Drawn("checkpoint saved", 0.01f), 60));
		Assert.True(StepUntil(() => File.Exists(Path.Combine(data, "saves")), 30));
		Assert.Equal(1, RecordSaves.Load().location.checkpointIndex);
	}

	[Fact]
	public void AFallFadesOutAndRestartsAtTheCheckpointWithTheWorldAsItWas()
	{
		PlayStage();
		WalkToTheHall();
		// Walking on past z 15 crosses the lever trigger, so the door is inactive before the
		// death.
		Hold(KeyCode.W, 60);
		Assert.True(Z() > 15);
		Assert.False(Door().gameObject.activeSelf);
		GameWorldDynamic lived = GameController.GetDynamicWorld();

		// Shortens the wait after a fall to 1 second so the loop below can measure it.
		LevelManager.Get().waitAfterFallDead.duration = 1f;
		// At y 400 the fall is long enough to start the fade out while the player is still in the
		// air.
		PlayerController.Get().transform.position = new Vector3(0, 400, Z());
		Assert.True(StepUntil(() => LevelManager.Get().state == LevelManager.State.FadeOut, 600));
		// The lived world stays active through the fade out and is only replaced afterwards.
		Assert.True(lived.gameObject.activeSelf);
		Assert.True(StepUntil(() => Drawn("fade", 0.99f), 60));
		Assert.True(StepUntil(() => LevelManager.Get().state == LevelManager.State.WaitAfterFallDead, 60));
		// Sums the frame deltas spent in WaitAfterFallDead; with the 1 second duration the total
		// must be 1 to one decimal place.
		float waited = 0;
		for (; LevelManager.Get().state == LevelManager.State.WaitAfterFallDead; Step(1))
		{
			waited += EngineHost.DeltaTime;
		}
		Assert.Equal(1f, waited, 1);
		UntilPlayingAgain();

		// Unity's == reports a destroyed object as null, so the lived world is gone. The checks
		// that follow show a fresh copy of the saved state in its place: player at z 10 on the
		// ground, door back, lever trigger checking again.
		Assert.True(lived == null);
		Assert.Equal(10f, Z(), 1);
		Assert.Equal(0f, PlayerController.Get().transform.position.y, 1);
		Assert.True(Door().gameObject.activeSelf);
		Assert.True(GameController.GetDynamicWorld().GetComponentsInChildren<TriggerCylinder>().Single(t => t.name == "Trigger Lever").checking);
		// Exactly one backup remains, so a restart copies the backup instead of using it up.
		Assert.Single(EngineHost.FindAll<GameWorldDynamic>(), w => w.name == "WorldBackup");
	}

	[Fact]
	public void AHardLandingRestartsWithoutFadeOutAndEveryLaterDeathRestartsAgain()
	{
		PlayStage();
		WalkToTheHall();
		// Runs the death twice to check that a restarted world can die and restart again.
		for (int death = 0; death < 2; death++)
		{
			// A drop from y 100 near the hall lands hard enough for an instant death, which skips
			// the fall fade out.
			PlayerController.Get().transform.position = new Vector3(0, 100, 12);
			// The first state that is not idle must already be WaitAfterInstantDead, with no
			// FadeOut before it.
			Assert.True(StepUntil(() => !LevelManager.Get().InIdleState(), 400));
			Assert.Equal(LevelManager.State.WaitAfterInstantDead, LevelManager.Get().state);
			// One frame later the player has been destroyed and the fade is drawn at full
			// strength.
			Step(1);
			Assert.True(PlayerController.Get() == null);
			Assert.True(Drawn("fade", 0.99f));
			UntilPlayingAgain();
			Assert.Equal(10f, Z(), 1);
		}
	}

	[Fact]
	public void ARestartPutsThePlayerOnTheGroundUnderTheCheckpoint()
	{
		PlayStage();
		WalkToTheHall();
		// Ground raised under the hall after the save, outside the world that a restart rebuilds.
		Box("Ground", null, "BasicCollisions", new Vector3(0, 0, 10), new Vector3(4, 0.6f, 4));
		PlayerController.Get().transform.position = new Vector3(0, 100, 14);
		Assert.True(StepUntil(() => LevelManager.Get().state == LevelManager.State.FadeIn, 400));
		// The player back in the world is put on the ground plus the spawn offset, then drops onto it.
		Step(1);
		// The box is centred at y 0 and 0.6 high, so its top is at 0.3; the player appears at
		// 0.38, that is 0.3 plus an offset of 0.08, and 30 frames later rests at 0.3.
		Assert.Equal(0.38f, PlayerController.Get().transform.position.y, 2);
		Step(30);
		Assert.Equal(0.3f, PlayerController.Get().transform.position.y, 3);
	}

	[Fact]
	public void TheInGameMenuResumesAndExitsToTheMainMenu()
	{
		PlayStage();
		Press(KeyCode.Escape);
		Step(30);
		// Options are shown in section order.
		Assert.Equal(new[] { "Resume", "Exit to menu", "Quit now" }, ShownTexts());

		Press(KeyCode.Return);
		Step(30);
		// Return on Resume hides every option and closes the inventory, and walking works again.
		Assert.Empty(ShownTexts());
		Assert.False(PlayerController.Get().inventory.IsWorking());
		Hold(KeyCode.W, 30);
		Assert.True(Z() > 1);

		Press(KeyCode.Escape);
		Step(30);
		// One Down reaches Exit to menu. The state is FadeOut just after the press, and the main
		// menu loads within 120 frames without quitting.
		Press(KeyCode.DownArrow);
		Press(KeyCode.Return);
		Assert.Equal(LevelManager.State.FadeOut, LevelManager.Get().state);
		Assert.True(StepUntil(() => EngineHost.LoadedScene == Scenes.MainMenu, 120));
		Assert.False(EngineHost.Quit);
	}

	[Fact]
	public void QuitNowFromTheInGameMenuFadesOutAndQuits()
	{
		PlayStage();
		Press(KeyCode.Escape);
		Step(30);
		Press(KeyCode.DownArrow);
		Press(KeyCode.DownArrow);
		Press(KeyCode.Return);
		// Quitting waits until the fade is drawn in full, and the stage stays loaded up to the
		// quit.
		Assert.False(EngineHost.Quit);
		Assert.True(StepUntil(() => Drawn("fade", 0.99f), 90));
		Assert.True(StepUntil(() => EngineHost.Quit, 30));
		Assert.Equal(Scenes.Stage, EngineHost.LoadedScene);
	}

	/// <summary>Replays the stage from the main menu, with a trigger on the way that gives note 3.</summary>
	private void ReplayStageWithNoteThreeOnTheWay()
	{
		StartMainMenu();
		// Four Down presses from the first option reach the appended Replay option; 150 frames
		// cover the load, and the player starts at z 0.
		for (int i = 0; i < 4; i++)
		{
			Press(KeyCode.DownArrow);
		}
		Press(KeyCode.Return);
		Step(150);
		Assert.True(Settings.Get().game.IsReplaying());
		Assert.Equal(0f, Z(), 1);

		// Gives note 3 from the settings' note references through a trigger at z 5, which the walk
		// to the exit crosses.
		Action give = new Action();
		give.player = new ActionsOverPlayer();
		give.player.giveItems = new ActionPlayerGiveItems();
		give.player.giveItems.on = true;
		give.player.giveItems.items = new[] { Settings.Get().items.referencesNotes[3] };
		Trigger("Trigger Note", 5, give);
	}

	[Fact]
	public void ReplayingAStageMergesItsPickupsIntoTheSavesAndEndsInTheMainMenu()
	{
		// Seeds saves at the hall checkpoint holding note 1, so the merge can be checked against a
		// kept location and a kept note.
		RecordSaves.Data saved = new RecordSaves.Data();
		saved.location = new RecordSaves.Data.Location();
		saved.location.sceneId = 1;
		saved.location.checkpointIndex = 1;
		saved.player = new RecordSaves.Data.Player();
		saved.player.inventory = new RecordSaves.Data.Player.Inventory();
		saved.player.inventory.itemNotesId = new[] { 1 };
		saved.player.inventory.itemToolsId = new int[0];
		saved.player.inventory.itemCollectiblesId = new int[0];
		RecordSaves.Save(saved);

		ReplayStageWithNoteThreeOnTheWay();
		// Points the exit trigger's global change at the stage prefab with id 2 and gives it a
		// plot effect. The loop checks that the replay never enters the plot effect state and
		// still ends in the main menu.
		ActionMakeGlobalChange end = EngineHost.FindAll<TriggerCylinder>().First(t => t.name == "Trigger Exit").actions.actions[0].makeGlobalChange;
		end.nextSceneIfChange = Scenes.ScenePrefab(2, Scenes.Stage);
		PlotEffect effect = EngineHost.CreatePrefab("Plot effect").AddComponent<PlotEffect>();
		effect.effect = Scenes.Add<Effect>("Effect", effect.transform);
		end.plotEffects = new[] { effect };

		EngineHost.Hold(KeyCode.W);
		for (int i = 0; i < 600 && EngineHost.LoadedScene == Scenes.Stage; i++)
		{
			Assert.False(LevelManager.Get().InPlotEffectState());
			Step(1);
		}
		Assert.Equal(Scenes.MainMenu, EngineHost.LoadedScene);
		// Unlocks stay at scene 0 and the saved checkpoint stays 1, so a replay does not move
		// progress. Only note 3 is merged in after note 1.
		Assert.Equal(0, Settings.Get().unlocks.sceneId);
		RecordSaves.Data saves = RecordSaves.Load();
		Assert.Equal(1, saves.location.checkpointIndex);
		Assert.Equal(new[] { 1, 3 }, saves.player.inventory.itemNotesId);
	}

	[Fact]
	public void ReplayingAStageWithNoSavesYetCountsItsPickupsAndEndsInTheMainMenu()
	{
		ReplayStageWithNoteThreeOnTheWay();

		EngineHost.Hold(KeyCode.W);
		Assert.True(StepUntil(() => EngineHost.LoadedScene == Scenes.MainMenu, 600));
		// With no saves to merge into, none are written; the pickup is counted in the persistence
		// file under NotesAmount0 instead.
		Assert.Null(RecordSaves.Load());
		Assert.Contains("<id>NotesAmount0</id><value>1</value>", File.ReadAllText(Path.Combine(data, "persistence")));
	}

	[Fact]
	public void GameSpeedActionsScaleTheGameTimeAndPlayLocksTheCursor()
	{
		StartMainMenu();
		// Starting play from the main menu's first option locks and hides the cursor.
		Assert.False(Screen.lockCursor);
		Press(KeyCode.Return);
		Step(150);
		Assert.True(Screen.lockCursor);
		Assert.False(Screen.showCursor);

		Action slow = new Action();
		slow.setGameSpeed = new ActionSetGameSpeed();
		slow.setGameSpeed.set = true;
		slow.setGameSpeed.speed = 0.5f;
		Trigger("Trigger Slow", 4, slow);
		Action normal = new Action();
		normal.resetGameSpeed = new ActionResetGameSpeed();
		normal.resetGameSpeed.set = true;
		Trigger("Trigger Normal", 8, normal);
		EngineHost.Hold(KeyCode.W);
		// Measures one frame's stride at normal speed past z 2.5, then crosses the slow trigger at
		// z 4. At speed 0.5 both the scaled delta and the next stride are half as large.
		Assert.True(StepUntil(() => Z() > 2.5f, 120));
		float before = Stride();
		Assert.True(StepUntil(() => Z() > 4, 60));
		Assert.Equal(0.5f, GameController.GetGameSpeed());
		Assert.Equal(EngineHost.DeltaTime * 0.5f, GameController.GetDTWithGameSpeed(), 5);
		Step(1);
		Assert.Equal(before * 0.5f, Stride(), 3);
		// Past the reset trigger at z 8 the speed is back to 1.
		Assert.True(StepUntil(() => Z() > 8, 120));
		Assert.Equal(1f, GameController.GetGameSpeed());
		Assert.Equal(EngineHost.DeltaTime, GameController.GetDTWithGameSpeed(), 5);
	}

	/// <summary>Runs one frame and gives how far the player walked in it.</summary>
	static float Stride()
	{
		// Gives the walking distance only while a move key is held; the caller holds W.
		float z = Z();
		Step(1);
		return Z() - z;
	}

	[Fact]
	public void CheatKeysWorkOnlyWhileDebugsTurnCheatsOn()
	{
		PlayStage();
		WalkToTheHall();
		// With cheats off, holding K while pressing L or P does nothing: the level stays idle and
		// persistence testing stays off.
		EngineHost.Hold(KeyCode.K);
		Press(KeyCode.L);
		Press(KeyCode.P);
		Assert.True(LevelManager.Get().InIdleState());
		Assert.False(Settings.Get().progression.persistence.testing);

		// With debugs' cheats on, K with P sets persistence testing and K with L kills at once,
		// restarting at the hall.
		Settings.Get().debugs.cheatsOn = true;
		Press(KeyCode.P);
		Assert.True(Settings.Get().progression.persistence.testing);
		Press(KeyCode.L);
		EngineHost.ReleaseAll();
		Assert.Equal(LevelManager.State.WaitAfterInstantDead, LevelManager.Get().state);
		UntilPlayingAgain();
		Assert.Equal(10f, Z(), 1);

		// U held while pressing Y turns on the player's debug speed up.
		EngineHost.Hold(KeyCode.U);
		Press(KeyCode.Y);
		EngineHost.ReleaseAll();
		Assert.True(PlayerController.Get().debugSpeedUp);
	}

	[Fact]
	public void GoalsSetInPlayAreSavedWithTheCheckpointAndReplayedAtTheNextStart()
	{
		PlayStage();
		// A trigger at z 5, before the hall, sets goal 0 on.
		ActionSetGoals found = new ActionSetGoals();
		found.ids = new[] { 0 };
		found.on = true;
		Action key = new Action();
		key.setGoals = new[] { found };
		Trigger("Trigger Key", 5, key);
		WalkToTheHall();
		Assert.True(GoalManager.Get()[0].on);
		// In play the goal's door action has not run, yet the checkpoint save records the goal as
		// on.
		Assert.True(Door().gameObject.activeSelf);
		Assert.Equal(new[] { true }, RecordSaves.Load().level.goals.on);

		// After a relaunch on the same data the stage starts at the hall with goal 0 on, and the
		// door is now inactive, so restoring saved goals runs their actions.
		Relaunch();
		PlayStage();
		Assert.Equal(10f, Z(), 1);
		Assert.True(GoalManager.Get()[0].on);
		Assert.False(Door().gameObject.activeSelf);
	}
}
