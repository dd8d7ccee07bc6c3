using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the engine afresh, as a new launch would, with its own data folder and the
/// example's scenes registered.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string data;

	protected GameTest()
	{
		EngineHost.Reset();
		EngineHost.ThrowErrors = true;
		data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		EngineHost.SetDataPath(data);
		// A launch starts playing; an earlier test's quit ended only its own run.
		typeof(ApplicationManager).GetField("quitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Scenes.Register();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Directory.Delete(data, true);
	}

	protected static void Step(int frames)
	{
		EngineHost.Step(frames);
	}

	protected static void Press(KeyCode key)
	{
		EngineHost.Press(key);
	}

	protected static void Hold(KeyCode key, int frames)
	{
		EngineHost.Hold(key);
		Step(frames);
		EngineHost.Release(key);
		Step(1);
	}

	/// <summary>The live dynamic world, where a test puts what a restart should rebuild.</summary>
	protected static Transform World()
	{
		return GameController.GetDynamicWorld().transform;
	}

	/// <summary>An action that drops a sound, heard as "play clip".</summary>
	protected static Action DropSound(string clip)
	{
		Action action = new Action();
		action.dropSounds = new[] { new ActionDropSound { sound = Scenes.SoundPrefab(clip, 1) } };
		return action;
	}

	protected static int Played(string clip)
	{
		return EngineHost.Events.Count(e => e == "play " + clip);
	}

	/// <summary>A solid box of the given size around a place, on one of the example's layers.</summary>
	protected static BoxCollider Box(string name, Transform parent, string layer, Vector3 centre, Vector3 size)
	{
		GameObject box = Scenes.Make(name, parent, centre.x, centre.y, centre.z);
		box.transform.localScale = size;
		box.layer = LayerMask.NameToLayer(layer);
		return box.AddComponent<BoxCollider>();
	}

	/// <summary>Runs frames until the condition holds, at most the given number; says whether it held.</summary>
	protected static bool StepUntil(Func<bool> condition, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			if (condition())
			{
				return true;
			}
			Step(1);
		}
		return condition();
	}

	/// <summary>The main menu, faded on and waiting for keys.</summary>
	protected static Menu StartMainMenu()
	{
		EngineHost.LoadScene(Scenes.MainMenu);
		Step(40);
		return EngineHost.FindAll<Menu>()[0];
	}

	/// <summary>Play from the main menu: through the loader into the stage, faded in.</summary>
	protected static void PlayStage()
	{
		StartMainMenu();
		Press(KeyCode.Return);
		Step(150);
	}
}
