/*
 * Drives the game without a window from a script on standard input. Main sets the data folder, has
 * Scenes register its builders and loads the main menu. It then turns each input line into held
 * keys, mouse axes or idle frames. Run steps EngineHost one frame at a time and calls Print after
 * each step. Print compares the engine's events, errors, visible texts, screen drawings and player
 * position with what it printed last and writes only the changes; the static fields keep that
 * printed state between frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: registers the scenes, loads the main menu and runs frames, one key line a step from
/// standard input ("Return", "Down", "W 30" holds W for 30 frames, "wait 60", "mouse 5 0 10"), and
/// prints what a player would see and hear.
/// </summary>
public static class Program
{
	/// <summary>
	/// The last printed texts line; Print writes a new one only when the joined list differs from
	/// it.
	/// </summary>
	static string textsShown = "";
	static Dictionary<string, string> drawsShown = new Dictionary<string, string>();
	/// <summary>
	/// Starts at the zero vector, so a player standing within one unit of the origin is not printed
	/// until it moves farther.
	/// </summary>
	static Vector3 playerShown;
	/// <summary>
	/// How many engine events and errors are already printed; Print reads both lists from these
	/// indexes on.
	/// </summary>
	static int eventsShown;
	static int errorsShown;
	/// <summary>
	/// Shortened error strings already printed, so an error raised again every frame shows once.
	/// </summary>
	static HashSet<string> errorsPrinted = new HashSet<string>();

	public static int Main(string[] args)
	{
		// The first argument, when given, names the data folder; otherwise a "game-data" folder
		// under the temp path is used and created if absent.
		string data = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "game-data");
		Directory.CreateDirectory(data);
		EngineHost.SetDataPath(data);
		Console.WriteLine("data folder: " + data);

		Scenes.Register();
		EngineHost.LoadScene(Scenes.MainMenu);
		Print();

		string line;
		// Stops when the game has quit or when ReadLine returns null at the end of input.
		while (!EngineHost.Quit && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with # are skipped without being echoed.
			if (words.Length == 0 || words[0].StartsWith("#"))
			{
				continue;
			}
			Console.WriteLine("> " + line.Trim());
			if (words[0] == "wait")
			{
				Run(Count(words, 1, 1));
			}
			else if (words[0] == "mouse")
			{
				// The axes are reset to 0 after the run, so the mouse moves only for the given
				// frames: "mouse 5 0 10" holds X at 5 and Y at 0 for 10 frames.
				EngineHost.SetAxis("Mouse X", float.Parse(words[1]));
				EngineHost.SetAxis("Mouse Y", float.Parse(words[2]));
				Run(Count(words, 3, 1));
				EngineHost.SetAxis("Mouse X", 0);
				EngineHost.SetAxis("Mouse Y", 0);
			}
			else
			{
				KeyCode key;
				// TryParse matches KeyCode names with case, so "Return" works; the retry with
				// "Arrow" lets "Down" mean DownArrow.
				if (!Enum.TryParse(words[0], out key) && !Enum.TryParse(words[0] + "Arrow", out key))
				{
					Console.WriteLine("unknown key " + words[0]);
					continue;
				}
				EngineHost.Hold(key);
				// "W 30" holds W for 30 steps, then releases it and steps once more, 31 frames in
				// all, so a frame sees the release.
				Run(Count(words, 1, 1));
				EngineHost.Release(key);
				Run(1);
			}
		}
		Console.WriteLine(EngineHost.Quit ? "the game quit" : "end of input");
		return 0;
	}

	static int Count(string[] words, int index, int otherwise)
	{
		// Parses the word at index as a frame count, or gives otherwise when the line has no such
		// word.
		return words.Length > index ? int.Parse(words[index]) : otherwise;
	}

	static void Run(int frames)
	{
		// Stops early once the game quits, even with frames left.
		for (int i = 0; i < frames && !EngineHost.Quit; i++)
		{
			EngineHost.Step();
			Print();
		}
	}

	/// <summary>What changed since the last frame: scenes, sounds, texts, screen drawings, the player.</summary>
	static void Print()
	{
		List<string> events = EngineHost.Events;
		for (; eventsShown < events.Count; eventsShown++)
		{
			Console.WriteLine(events[eventsShown]);
		}
		for (; errorsShown < EngineHost.Errors.Count; errorsShown++)
		{
			string[] lines = EngineHost.Errors[errorsShown].Split('\n');
			// Keeps only the first two lines of the error, trimmed and joined with a space.
			string error = "error " + lines[0].Trim() + (lines.Length > 1 ? " " + lines[1].Trim() : "");
			if (errorsPrinted.Add(error))
			{
				Console.WriteLine(error);
			}
		}

		List<string> texts = new List<string>();
		foreach (TextMesh text in EngineHost.Texts())
		{
			Renderer renderer = text.GetComponent<Renderer>();
			// A text without a renderer or material counts as opaque; one at alpha 0.01 or less is
			// not listed.
			float alpha = renderer == null || renderer.material == null ? 1 : renderer.material.color.a;
			if (alpha > 0.01f)
			{
				// Brackets mark a fully shown text; a bare one is fading.
				texts.Add((alpha > 0.99f ? "[" + text.text + "]" : text.text));
			}
		}
		string shown = string.Join(" | ", texts);
		if (shown != textsShown)
		{
			textsShown = shown;
			Console.WriteLine("texts: " + (shown.Length > 0 ? shown : "(none)"));
		}

		Dictionary<string, string> draws = new Dictionary<string, string>();
		foreach (EngineHost.Draw draw in EngineHost.Draws)
		{
			string name = draw.texture == null ? "screen" : draw.texture.name;
			// Drawings are keyed by texture name, "screen" when untextured; a later drawing with
			// the same name overwrites the earlier one in the frame.
			draws[name] = draw.color.a > 0.99f ? "full" : draw.color.a < 0.01f ? "clear" : "fading";
		}
		foreach (KeyValuePair<string, string> draw in draws)
		{
			string before;
			if (!drawsShown.TryGetValue(draw.Key, out before) || before != draw.Value)
			{
				Console.WriteLine("screen: " + draw.Key + " " + draw.Value);
			}
		}
		// A name drawn last frame but not this one is reported gone.
		foreach (string name in drawsShown.Keys)
		{
			if (!draws.ContainsKey(name))
			{
				Console.WriteLine("screen: " + name + " gone");
			}
		}
		drawsShown = draws;

		PlayerController player = PlayerController.Get();
		if (player != null)
		{
			Vector3 position = player.transform.position;
			// Only moves of more than one unit since the last printed position are printed.
			if (Vector3.Distance(position, playerShown) > 1)
			{
				playerShown = position;
				Console.WriteLine("player at " + position);
			}
		}
	}
}
