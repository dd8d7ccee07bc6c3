/*
 * Drives the menu with simulated key presses and checks what the player would see and hear: which
 * option texts are visible, which one is selected, and which sounds started. Visibility is read
 * from each text renderer's material alpha. Sounds drains the shared EngineHost event list, so
 * each call reports only what happened since the previous one. Most tests step 40 frames after
 * entering or leaving a section so the fades finish before texts are read. Two tests edit the
 * loaded menu before the first step, so their additions are in place when it first shows.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>F2, F3, F4 and F5: menu navigation, options, key rebinding and language.</summary>
public class MenuTests : GameTest
{
	/// <summary>The texts the player sees.</summary>
	static string[] Shown()
	{
		// Any text above 0.01 alpha counts as shown, so texts partway through a fade are included.
		return EngineHost.Texts().Where(t => t.GetComponent<Renderer>().material.color.a > 0.01f).Select(t => t.text).ToArray();
	}

	/// <summary>The selected option's text, the only one at full opacity.</summary>
	static string Selected()
	{
		// Single throws unless exactly one text is above 0.99 alpha, so reading this during a fade
		// fails the test instead of picking one.
		return EngineHost.Texts().Single(t => t.GetComponent<Renderer>().material.color.a > 0.99f).text;
	}

	/// <summary>The sounds started since the last call.</summary>
	static string[] Sounds()
	{
		// Substring(5) strips "play ", leaving the clip name. Clearing the list also resets what
		// Played counts, since both read the same events.
		string[] sounds = EngineHost.Events.Where(e => e.StartsWith("play ")).Select(e => e.Substring(5)).ToArray();
		EngineHost.Events.Clear();
		return sounds;
	}

	/// <summary>
	/// Each press is one Press call, with no Step between presses.
	/// </summary>
	static void Presses(KeyCode key, int times)
	{
		for (int i = 0; i < times; i++)
		{
			Press(key);
		}
	}

	/// <summary>An option shown only while every condition on the unlocked stage holds, put into a section of the menu.</summary>
	static MenuOption AddConditioned(Menu menu, int section, int index, string name, params MenuOption.Condition[] conditions)
	{
		// The option is parented beside the section's first option, which must exist. It is
		// spliced into a copy of the array at the index, so later options shift down one. Index 1
		// in section 0 puts it right after Play.
		Menu.Section s = menu.sections[section];
		MenuOption option = Scenes.Option(menu, s.options[0].transform.parent, name, name, Menu.Action.None, 0);
		option.onConditions = conditions;
		List<MenuOption> options = s.options.ToList();
		options.Insert(index, option);
		s.options = options.ToArray();
		return option;
	}

	static MenuOption.Condition Condition(MenuOption.Condition.Type type, int stage)
	{
		MenuOption.Condition condition = new MenuOption.Condition();
		condition.type = type;
		condition.unlockedStageId = stage;
		return condition;
	}

	[Fact]
	public void MenuMovesBetweenOptionsAndSectionsWithItsSounds()
	{
		Menu menu = StartMainMenu();
		Sounds();
		// Up from Play wraps to Quit. The two downs then go Quit, Play, Options, and each of the
		// three moves plays one option select.
		Press(KeyCode.UpArrow);
		Assert.Equal("Quit", Selected());
		Press(KeyCode.DownArrow);
		Press(KeyCode.DownArrow);
		Assert.Equal("Options", Selected());
		Assert.Equal(new[] { "option select", "option select", "option select" }, Sounds());

		// Left and right on a section's option only sound; enter fades over to the section.
		Press(KeyCode.RightArrow);
		Assert.Equal("Options", Selected());
		Press(KeyCode.Return);
		Step(40);
		// One option enter comes from the right arrow and one from Return.
		Assert.Equal(new[] { "option enter", "option enter" }, Sounds());
		// These are the defaults a fresh data folder gives: speed 5, brightness 0, light 0, volume
		// 10, forward on W.
		Assert.Equal(new[] { "Mouse speed < 5 >", "Invert mouse (   )", "Brightness < 0 >", "Light < 0 >", "Volume < 10 >", "Forward [ W ]", "Back" }, Shown());
		Assert.Equal("Mouse speed < 5 >", Selected());

		Press(KeyCode.Escape);
		Step(40);
		Assert.Equal(new[] { "section back" }, Sounds());
		// Going back selects Play, not Options, the option that opened the section.
		Assert.Equal("Play", Selected());

		// Back on a top section resumes, saving the settings.
		Press(KeyCode.Escape);
		// The message is set on the press itself, without a step, and the config file lands in
		// this test's own data folder.
		Assert.Equal(Menu.ExternalMessage.ResumeGame, menu.externalMessage);
		Assert.True(File.Exists(Path.Combine(data, "config")));
	}

	[Fact]
	public void OptionsWhoseUnlockConditionsFailAreHiddenAndSkipped()
	{
		// No step yet, so the conditioned options are inserted before the menu first evaluates
		// them.
		EngineHost.LoadScene(Scenes.MainMenu);
		Menu menu = EngineHost.FindAll<Menu>()[0];
		// Shown only while stage 1 is the last unlocked: after 0, before 2.
		MenuOption resume = AddConditioned(menu, 0, 1, "Continue", Condition(MenuOption.Condition.Type.UnlockedStageIdIsMayorTo, 0), Condition(MenuOption.Condition.Type.UnlockedStageIdIsMinorTo, 2));
		AddConditioned(menu, 1, 0, "Stages", Condition(MenuOption.Condition.Type.UnlockedStageIdIsMayorTo, 0));
		Step(40);
		// With the unlocked stage at 0, neither added option shows, and Down from Play skips the
		// hidden Continue.
		Assert.Equal(new[] { "Play", "Options", "Language", "Quit" }, Shown());
		Press(KeyCode.DownArrow);
		Assert.Equal("Options", Selected());
		// Hidden options take no row, so Options, at index 2, sits in the second row at y -1.
		Assert.Equal(-1f, menu.sections[0].options[2].transform.localPosition.y, 3);

		// A section whose first option is hidden opens on the next one.
		Press(KeyCode.Return);
		Step(40);
		Assert.Equal("Mouse speed < 5 >", Selected());
		Press(KeyCode.Escape);
		Step(40);

		// One step lets the menu re-evaluate. Continue now shows after Play and pushes Options to
		// y -2.
		Settings.Get().unlocks.sceneId = 1;
		Step(1);
		Press(KeyCode.DownArrow);
		Assert.Equal("Continue", Selected());
		Assert.Contains("Continue", Shown());
		Assert.Equal(-2f, menu.sections[0].options[2].transform.localPosition.y, 3);

		// At stage 2 the MinorTo condition fails, so Continue turns off and Up from it lands on
		// Play.
		Settings.Get().unlocks.sceneId = 2;
		Step(1);
		Assert.False(resume.on);
		Press(KeyCode.UpArrow);
		Assert.Equal("Play", Selected());
	}

	[Fact]
	public void OptionsStepWithinTheirBoundsAndTheLabelsShowTheValues()
	{
		StartMainMenu();
		Press(KeyCode.DownArrow);
		Press(KeyCode.Return);
		Step(40);
		Settings settings = Settings.Get();

		// Eight rights from 5 stop at 10, with speed 1.5, and twelve lefts stop at 1, with 0.6.
		// The label is a clamped step count, not the stored factor.
		Presses(KeyCode.RightArrow, 8);
		Assert.Equal(1.5f, settings.controls.mouseSpeed, 3);
		Assert.Equal("Mouse speed < 10 >", Selected());
		Presses(KeyCode.LeftArrow, 12);
		Assert.Equal(0.6f, settings.controls.mouseSpeed, 3);
		Assert.Equal("Mouse speed < 1 >", Selected());

		Press(KeyCode.DownArrow);
		Press(KeyCode.RightArrow);
		Assert.True(settings.controls.mouseInverted);
		Assert.Equal("Invert mouse ( x )", Selected());
		Press(KeyCode.LeftArrow);
		Assert.Equal("Invert mouse (   )", Selected());

		Press(KeyCode.DownArrow);
		// Twelve rights clamp brightness at 1, and one left then shows 9, so 1 is shown as 10.
		Presses(KeyCode.RightArrow, 12);
		Assert.Equal(1f, settings.generalVideo.brightness);
		Press(KeyCode.LeftArrow);
		Assert.Equal("Brightness < 9 >", Selected());

		Press(KeyCode.DownArrow);
		Presses(KeyCode.RightArrow, 3);
		Assert.Equal("Light < 3 >", Selected());
		// Five lefts from 3 clamp at 0 rather than going negative.
		Presses(KeyCode.LeftArrow, 5);
		Assert.Equal(0f, settings.generalVideo.additionalLight);
		Assert.Equal("Light < 0 >", Selected());

		Press(KeyCode.DownArrow);
		Presses(KeyCode.LeftArrow, 12);
		Assert.Equal(0f, settings.generalAudio.volume);
		Assert.Equal("Volume < 0 >", Selected());
	}

	[Fact]
	public void RebindingAKeyWaitsForItAndThePlayerMovesWithIt()
	{
		StartMainMenu();
		Press(KeyCode.DownArrow);
		Press(KeyCode.Return);
		Step(40);
		// Five downs from Mouse speed reach Forward, the sixth option.
		Presses(KeyCode.DownArrow, 5);
		Sounds();

		// Waiting: the label is empty, keys outside the candidates are ignored, Escape cancels.
		Press(KeyCode.Return);
		Assert.Equal("Forward [  ]", Selected());
		// Alpha1 is not accepted, so settingKey still names MoveForward and the rebind is still
		// waiting.
		Press(KeyCode.Alpha1);
		Assert.Equal(Settings.Controls.KeyCodeReferences.MoveForward, Settings.Get().controls.settingKey);
		Press(KeyCode.Escape);
		Step(40);
		Assert.Equal("Forward [ W ]", Selected());
		Assert.Equal(new[] { "option enter", "section back" }, Sounds());

		Press(KeyCode.Return);
		Press(KeyCode.I);
		Assert.Equal("Forward [ I ]", Selected());
		Assert.Equal(new[] { "option enter", "key set" }, Sounds());

		Press(KeyCode.Escape);
		Step(40);
		Press(KeyCode.Return);
		Step(150);
		Assert.Equal(Scenes.Stage, EngineHost.LoadedScene);
		Transform player = PlayerController.Get().transform;
		Hold(KeyCode.W, 30);
		Assert.Equal(0f, player.position.z, 3);
		Hold(KeyCode.I, 30);
		Assert.True(player.position.z > 1);
	}

	[Fact]
	public void ChangingLanguageShowsTheOtherLanguagesTextsMaterialsAndClips()
	{
		EngineHost.LoadScene(Scenes.MainMenu);
		Menu menu = EngineHost.FindAll<Menu>()[0];
		// A Spanish clip for the option-enter sound, heard under its own name once Spanish is
		// chosen.
		Sound.ChangeAudioFromLanguage clip = new Sound.ChangeAudioFromLanguage();
		clip.language = Language.Spanish;
		clip.audioClip = EngineHost.AudioClip("opcion entrar", 0.2f);
		menu.soundOptionEnter.changeAudioFromLanguage = new[] { clip };

		LanguageModifier sign = Scenes.Add<LanguageModifier>("Sign", null);
		// Turned off so the sign follows the language while the menu is up.
		sign.updateOnlyWhenGameIsPlaying = false;
		Renderer renderer = sign.gameObject.AddComponent<Renderer>();
		Material english = EngineHost.Material("sign", new Color(1, 1, 1, 1));
		Material spanish = EngineHost.Material("cartel", new Color(1, 1, 1, 1));
		sign.changeMaterials = new[] { Modify(Language.English, renderer, english), Modify(Language.Spanish, renderer, spanish) };
		Step(40);
		Assert.Same(english, renderer.material);

		// Two downs from Play reach Language, whose section opens on the current language.
		Presses(KeyCode.DownArrow, 2);
		Press(KeyCode.Return);
		Step(40);
		Assert.Equal("English <", Selected());
		Press(KeyCode.DownArrow);
		// The language changes on enter only.
		Press(KeyCode.RightArrow);
		Assert.Equal(Language.English, Settings.Get().language);
		Press(KeyCode.Return);
		Step(40);
		Assert.Equal(new[] { "Jugar", "Opciones", "Idioma", "Salir" }, Shown());
		Assert.Same(spanish, renderer.material);

		Sounds();
		Press(KeyCode.DownArrow);
		Press(KeyCode.Return);
		// The enter sound now plays the Spanish clip set up above.
		Assert.Equal(new[] { "option select", "opcion entrar" }, Sounds());
	}

	static LanguageModifier.ModifyMaterial Modify(Language language, Renderer renderer, Material material)
	{
		LanguageModifier.ModifyMaterial modify = new LanguageModifier.ModifyMaterial();
		modify.language = language;
		modify.renderers = new[] { renderer };
		modify.changeMaterialTo = material;
		return modify;
	}
}
