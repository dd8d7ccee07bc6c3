/*
 * Checks the game's start and end through the real scenes: the main menu's fade-in and items,
 * options that survive a restart through the config file, play through the loader, continuing from
 * saved checkpoints, the stage's end and the move to a next stage. Restart tests call
 * EngineHost.Reset, point it at the same data folder and register the scenes again, so only what
 * the game wrote to disk carries over.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>F1, F6, F7 and F10: the start, the config file, play and the stage's end.</summary>
public class StartTests : GameTest
{
	static string[] ShownTexts()
	{
		// A text counts as shown only when its renderer's alpha is above 0.01, so faded-out items
		// are skipped.
		return EngineHost.Texts().Where(t => t.GetComponent<Renderer>().material.color.a > 0.01f).Select(t => t.text).ToArray();
	}

	[Fact]
	public void MainMenuOpensFadingOnWithSettingsKept()
	{
		EngineHost.LoadScene(Scenes.MainMenu);
		Step(2);
		Menu menu = EngineHost.FindAll<Menu>()[0];
		Assert.Equal(Menu.State.FadeOn, menu.state);
		Assert.NotNull(Settings.Get());

		Step(40);
		Assert.Equal(Menu.State.Idle, menu.state);
		Assert.Equal(new[] { "Play", "Options", "Language", "Quit" }, ShownTexts());
	}

	[Fact]
	public void OptionsChangedInTheMenuComeBackOnTheNextStart()
	{
		StartMainMenu();
		Press(KeyCode.DownArrow);
		// Down then Return opens Options; four more Downs reach the volume row and two Lefts set
		// the volume to 0.8.
		Press(KeyCode.Return);
		Step(40);
		for (int i = 0; i < 4; i++)
		{
			Press(KeyCode.DownArrow);
		}
		Press(KeyCode.LeftArrow);
		Press(KeyCode.LeftArrow);
		Assert.Equal(0.8f, Settings.Get().generalAudio.volume, 3);
		Press(KeyCode.Escape);
		Step(40);
		// Back on the main menu, Up then Return picks Quit, which must write the config file.
		Press(KeyCode.UpArrow);
		Press(KeyCode.Return);
		Step(90);
		Assert.True(EngineHost.Quit);
		Assert.True(File.Exists(Path.Combine(data, "config")));

		EngineHost.Reset();
		EngineHost.SetDataPath(data);
		Scenes.Register();
		StartMainMenu();
		Assert.Equal(0.8f, Settings.Get().generalAudio.volume, 3);
		// The restored volume must also appear as the text "Volume < 8 >".
		Assert.Contains("Volume < 8 >", EngineHost.Texts().Select(t => t.text));
	}

	[Fact]
	public void PlayOpensTheStageThroughTheLoaderAtItsStartCheckpoint()
	{
		StartMainMenu();
		Settings settings = Settings.Get();
		Press(KeyCode.Return);
		Step(90);
		Assert.Contains("load Loader", EngineHost.Events);
		Assert.Equal(Scenes.Stage, EngineHost.LoadedScene);
		Step(90);
		// The Settings object made in the menu is carried into the stage, not rebuilt.
		Assert.Same(settings, Settings.Get());
		Assert.True(LevelManager.Get().InIdleState());
		Assert.Equal(0f, PlayerController.Get().transform.position.z, 1);
	}

	[Fact]
	public void PlayContinuesFromTheSavedCheckpoint()
	{
		PlayStage();
		// Walking forward for 120 steps crosses checkpoint 1, which saves; continuing then starts
		// at z 10.
		Hold(KeyCode.W, 120);
		Step(30);
		Assert.True(File.Exists(Path.Combine(data, "saves")));
		Assert.Equal(1, RecordSaves.Load().location.checkpointIndex);

		EngineHost.Reset();
		EngineHost.SetDataPath(data);
		Scenes.Register();
		PlayStage();
		Assert.Equal(10f, PlayerController.Get().transform.position.z, 1);
	}

	[Fact]
	public void PlayContinuesFromASaveWhoseRecordOfPickupsHadAnEmptyRow()
	{
		PlayStage();
		Hold(KeyCode.W, 30);
		Step(20);
		Press(KeyCode.Mouse0);
		Step(30);
		Press(KeyCode.Backspace);
		Step(60);
		InteractiveManager interactives = InteractiveManager.Get();
		// Adds an empty row to the picked-up list, so the save written at the next checkpoint
		// holds a null entry.
		interactives.interactiveItemsPickuped = new[] { interactives.interactiveItemsPickuped[0], null };
		Hold(KeyCode.W, 80);
		Step(30);
		Assert.Null(RecordSaves.Load().level.interactives.items.pickuped[1]);

		EngineHost.Reset();
		// ThrowErrors makes any error raised while loading that save fail the test.
		EngineHost.ThrowErrors = true;
		EngineHost.SetDataPath(data);
		Scenes.Register();
		PlayStage();
		Assert.Equal(10f, PlayerController.Get().transform.position.z, 1);
		// Only the note picked up before, id 0, is restored, and the picked item is not spawned
		// again.
		Assert.Equal(0, PlayerController.Get().inventory.GetItemGroup(ItemGroup.Type.Notes).items.Single().itemId);
		Assert.Empty(GameController.GetDynamicWorld().GetComponentsInChildren<InteractiveItem>(true));
	}

	[Fact]
	public void StageEndFadesOutBackToTheMainMenuAndQuitEndsTheProgram()
	{
		PlayStage();
		EngineHost.Hold(KeyCode.W);
		// Holding W walks into the stage's end; the fade texture must be drawn at full alpha
		// before the main menu loads.
		Assert.True(StepUntil(() => EngineHost.Draws.Any(d => d.texture.name == "fade" && d.color.a > 0.99f), 400));
		Assert.True(StepUntil(() => EngineHost.LoadedScene == Scenes.MainMenu, 120));
		EngineHost.ReleaseAll();

		Step(40);
		// Three Downs from Play reach Quit.
		for (int i = 0; i < 3; i++)
		{
			Press(KeyCode.DownArrow);
		}
		Press(KeyCode.Return);
		Step(90);
		Assert.True(EngineHost.Quit);
	}

	[Fact]
	public void StageChangeUnlocksSavesAndLoadsTheNextStageThroughTheLoader()
	{
		PlayStage();
		TriggerCylinder exit = EngineHost.FindAll<TriggerCylinder>().First(t => t.name == "Trigger Exit");
		exit.actions.actions[0].makeGlobalChange.nextSceneIfChange = Scenes.ScenePrefab(1, Scenes.Stage);
		Hold(KeyCode.W, 300);
		Step(120);
		Assert.Equal(1, Settings.Get().unlocks.sceneId);
		Assert.Equal(1, RecordSaves.Load().location.sceneId);
		// Skip(3) passes the loads of the first start; the stage change must then go through the
		// loader again.
		Assert.Equal(new[] { "load Loader", "load Stage" }, EngineHost.Events.Where(e => e.StartsWith("load")).Skip(3).ToArray());
	}
}
