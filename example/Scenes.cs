/*
 * Builds each scene as an object graph through EngineHost: Register maps the main menu, loader and
 * stage names to builder methods that EngineHost runs on load. The main menu gets Settings, audio
 * and an ApplicationManager holding a three-section Menu. The loader scene holds only a Loader.
 * The stage adds a game world, two checkpoints, a level with its fades, cameras, a player in the
 * dynamic world, a saving trigger, a scene-changing trigger and one note to pick up. Order inside
 * a builder matters: layers are set by BuildSettings before the player's masks name them, and the
 * InteractiveManager must exist before RecordPickups looks it up.
 */
using UnityEngine;

/// <summary>
/// The scenes the run visits, built from the game's own classes with the values a scene would hold:
/// the main menu, the loader scene and one small stage. Tests build on these parts too.
/// </summary>
public static class Scenes
{
	public const string MainMenu = "MainMenu";
	public const string Stage = "Stage";

	public static void Register()
	{
		EngineHost.RegisterScene(MainMenu, BuildMainMenu);
		// The loader scene is registered under Loader's own scene name, the one
		// ApplicationManager.OpenStage loads after leaving a stage copy.
		EngineHost.RegisterScene(Loader.sceneName, BuildLoader);
		EngineHost.RegisterScene(Stage, BuildStage);
	}

	// Parts

	public static GameObject Make(string name, Transform parent, float x, float y, float z)
	{
		GameObject go = EngineHost.Create(name, parent);
		// Assigns transform.position, the world position, from the three values, whatever the
		// parent.
		go.transform.position = V3.SetXYZ(x, y, z);
		return go;
	}

	public static GameObject Make(string name, Transform parent)
	{
		return EngineHost.Create(name, parent);
	}

	public static T Add<T>(string name, Transform parent) where T : Component
	{
		// Each call makes a new object named name under parent, null for the scene root, and adds
		// a single T to it.
		return Make(name, parent).AddComponent<T>();
	}

	public static Inputs Keys(params KeyCode[] keys)
	{
		Inputs inputs = new Inputs();
		inputs.keys = keys;
		return inputs;
	}

	/// <summary>A stage or menu descriptor: a prefab, as Unity keeps them, so only copies wake.</summary>
	public static Scene ScenePrefab(int id, string sceneName)
	{
		// The id matters: ApplicationManager picks the saved stage by comparing stage ids with the
		// saved location's scene id.
		Scene scene = EngineHost.CreatePrefab(sceneName).AddComponent<Scene>();
		scene.id = id;
		scene.sceneName = sceneName;
		return scene;
	}

	public static Sound SoundPrefab(string clip, float length)
	{
		GameObject go = EngineHost.CreatePrefab("Sound " + clip);
		AudioSource source = go.AddComponent<AudioSource>();
		// The clip is asked of EngineHost by name with its length in seconds.
		source.clip = EngineHost.AudioClip(clip, length);
		Sound sound = go.AddComponent<Sound>();
		sound.audioSource = source;
		return sound;
	}

	/// <summary>A text in both languages, as the menu and the notes show it.</summary>
	public static LanguageRenderer Text(string name, Transform parent, string english, string spanish)
	{
		LanguageRenderer texts = Add<LanguageRenderer>(name, parent);
		// Cleared here and on each language group so the texts update in the main menu too.
		texts.updateOnlyWhenGameIsPlaying = false;
		TextLanguage(texts.transform, Language.English, english);
		TextLanguage(texts.transform, Language.Spanish, spanish);
		return texts;
	}

	public static LanguageRendererGroup TextLanguage(Transform parent, Language language, string text)
	{
		LanguageRendererGroup group = Add<LanguageRendererGroup>(language.ToString(), parent);
		group.updateOnlyWhenGameIsPlaying = false;
		group.language = language;
		group.gameObject.AddComponent<TextMesh>().text = text;
		// The material is requested with white at alpha 0; Program.Print skips texts at alpha 0.01
		// or less, so a text stays unlisted until something raises its alpha.
		EngineHost.SetMaterials(group.gameObject.AddComponent<Renderer>(), EngineHost.Material(text, new Color(1, 1, 1, 0)));
		return group;
	}

	public static Settings BuildSettings()
	{
		string[] layers = { "Player", "Inventory", "BasicCollisions", "MovingCollisions", "Interactives", "InteractivesSelectionObjects", "InteractivesSelectionEffects" };
		for (int i = 0; i < layers.Length; i++)
		{
			// Numbers the layers from 8 in list order: Player is 8, BasicCollisions 10,
			// MovingCollisions 11 and InteractivesSelectionEffects 14.
			EngineHost.SetLayer(layers[i], 8 + i);
		}

		Settings settings = Add<Settings>("Settings", null);
		GameObject go = settings.gameObject;
		settings.layers = go.AddComponent<LayersSettings>();
		// These names must match the registered layer names above, plus Default and Ignore
		// Raycast.
		settings.layers.defaultLayer.name = "Default";
		settings.layers.player.name = "Player";
		settings.layers.inventory.name = "Inventory";
		settings.layers.basicCollisions.name = "BasicCollisions";
		settings.layers.movingCollisions.name = "MovingCollisions";
		settings.layers.ignoreRaycast.name = "Ignore Raycast";
		settings.layers.interactives.name = "Interactives";
		settings.layers.interactivesSelectionObjects.name = "InteractivesSelectionObjects";
		settings.layers.interactivesSelectionEffects.name = "InteractivesSelectionEffects";
		settings.quality = go.AddComponent<QualitySettings>();
		settings.webPlayer = go.AddComponent<WebPlayerSettings>();
		settings.scenes = go.AddComponent<SceneSettings>();
		// The main menu gets id 0 and the single stage id 1; BuildStage gives its level a separate
		// prefab with the same id 1 and name.
		settings.scenes.mainMenu = ScenePrefab(0, MainMenu);
		settings.scenes.stages = new Scene[] { ScenePrefab(1, Stage) };
		settings.plots = go.AddComponent<PlotSettings>();
		settings.cameras = go.AddComponent<CamerasSettings>();
		settings.interactives = go.AddComponent<InteractivesSettings>();
		settings.items = go.AddComponent<ItemsSettings>();
		settings.debugs = go.AddComponent<DebugsSettings>();
		// Each StageNote call builds a new prefab, so this list and the note on the stage floor
		// hold distinct copies sharing id 0.
		settings.items.referencesNotes = new Item[] { StageNote() };
		return settings;
	}

	public static AudioManager BuildAudio()
	{
		AudioManager audio = Add<AudioManager>("Audio", null);
		audio.audioBox = Add<SoundsBox>("Sounds", audio.transform).transform;
		// A one-second template sound prefab; the Sounds box's transform becomes audioBox.
		audio.soundTemplate = SoundPrefab("template", 1);
		return audio;
	}

	// Main menu

	public static MenuOption Option(Menu menu, Transform section, string english, string spanish, Menu.Action enter, int enterSection)
	{
		MenuOption option = Add<MenuOption>("Option " + english, section);
		option.updateOnlyWhenGameIsPlaying = false;
		option.actionEnter = enter;
		option.actionEnterSection = enterSection;
		option.languageRenderers = Text("Text", option.transform, english, spanish);
		return option;
	}

	public static MenuOption Option(Menu menu, Transform section, string english, string spanish, Menu.Action left, Menu.Action right, LanguageRendererGroup.TextModifier.Type shows)
	{
		// Builds through the plain overload with no enter action, and appends " |" to both labels
		// before the modifiers are attached.
		MenuOption option = Option(menu, section, english + " |", spanish + " |", Menu.Action.None, 0);
		option.actionLeft = left;
		option.actionRight = right;
		// Passing true includes inactive groups, so both languages get a modifier whether shown or
		// not.
		foreach (LanguageRendererGroup group in option.languageRenderers.GetComponentsInChildren<LanguageRendererGroup>(true))
		{
			LanguageRendererGroup.TextModifier modifier = new LanguageRendererGroup.TextModifier();
			modifier.text = group.GetComponent<TextMesh>();
			modifier.type = shows;
			// Each language's own TextMesh gets a one-element modifier array of the requested
			// type; KeyOption relies on that single element.
			group.textModifiers = new LanguageRendererGroup.TextModifier[] { modifier };
		}
		return option;
	}

	public static Menu.Section Section(string name, int backSection, params MenuOption[] options)
	{
		Menu.Section section = new Menu.Section();
		section.name = name;
		// backSection is the index of the section that back returns to; Main uses -1.
		section.backSection = backSection;
		section.options = options;
		return section;
	}

	/// <summary>The menu's sounds run outside a playing game, as its scene sets them.</summary>
	static Sound MenuSoundPrefab(string clip)
	{
		Sound sound = SoundPrefab(clip, 0.2f);
		sound.updateOnlyWhenGameIsPlaying = false;
		return sound;
	}

	/// <summary>Main: Play, Language, Quit; Options: mouse, video, volume, keys; Language: both.</summary>
	public static Menu BuildMenu()
	{
		Menu menu = Add<Menu>("Menu", null);
		menu.controls.enter = Keys(KeyCode.Return);
		menu.controls.back = Keys(KeyCode.Escape);
		menu.controls.up = Keys(KeyCode.UpArrow);
		menu.controls.down = Keys(KeyCode.DownArrow);
		menu.controls.left = Keys(KeyCode.LeftArrow);
		menu.controls.right = Keys(KeyCode.RightArrow);
		menu.soundOptionSelect = MenuSoundPrefab("option select");
		menu.soundOptionEnter = MenuSoundPrefab("option enter");
		menu.soundSectionBack = MenuSoundPrefab("section back");
		menu.soundSetKey = MenuSoundPrefab("key set");
		// The vertical offset between options is built from -1.
		menu.optionsOffset = V3.SetYResetXZ(-1);

		Transform main = Make("Main", menu.transform).transform;
		Transform options = Make("Options", menu.transform).transform;
		Transform language = Make("Language", menu.transform).transform;
		// The array order fixes section indexes: Main 0, Options 1, Language 2, which the
		// GoToSection options and backSection values refer to.
		menu.sections = new Menu.Section[]
		{
			Section("Main", -1,
				Option(menu, main, "Play", "Jugar", Menu.Action.Play, -1),
				Option(menu, main, "Options", "Opciones", Menu.Action.GoToSection, 1),
				Option(menu, main, "Language", "Idioma", Menu.Action.GoToSection, 2),
				Option(menu, main, "Quit", "Salir", Menu.Action.Quit, 0)),
			Section("Options", 0,
				Option(menu, options, "Mouse speed", "Velocidad del raton", Menu.Action.MouseSpeedDown, Menu.Action.MouseSpeedUp, LanguageRendererGroup.TextModifier.Type.MouseSpeed),
				Option(menu, options, "Invert mouse", "Invertir raton", Menu.Action.MouseInvertedToggle, Menu.Action.MouseInvertedToggle, LanguageRendererGroup.TextModifier.Type.MouseInverted),
				Option(menu, options, "Brightness", "Brillo", Menu.Action.VideoGammaCorrectionDown, Menu.Action.VideoGammaCorrectionUp, LanguageRendererGroup.TextModifier.Type.VideoGammaCorrection),
				Option(menu, options, "Light", "Luz", Menu.Action.VideoAdditionalLightDown, Menu.Action.VideoAdditionalLightUp, LanguageRendererGroup.TextModifier.Type.VideoAdditionalLight),
				Option(menu, options, "Volume", "Volumen", Menu.Action.AudioVolumeDown, Menu.Action.AudioVolumeUp, LanguageRendererGroup.TextModifier.Type.AudioVolume),
				KeyOption(menu, options, "Forward", "Avanzar", Menu.Action.KeySetMoveForward, Settings.Controls.KeyCodeReferences.MoveForward),
				Option(menu, options, "Back", "Volver", Menu.Action.GoToSection, 0)),
			Section("Language", 0,
				LanguageOption(menu, language, "English", "English", Language.English),
				LanguageOption(menu, language, "Espanol", "Espanol", Language.Spanish)),
		};
		return menu;
	}

	static MenuOption KeyOption(Menu menu, Transform section, string english, string spanish, Menu.Action set, Settings.Controls.KeyCodeReferences key)
	{
		// Built with no left or right action and a KeyCode modifier; only then is enter set to the
		// key-setting action.
		MenuOption option = Option(menu, section, english, spanish, Menu.Action.None, Menu.Action.None, LanguageRendererGroup.TextModifier.Type.KeyCode);
		option.actionEnter = set;
		foreach (LanguageRendererGroup group in option.languageRenderers.GetComponentsInChildren<LanguageRendererGroup>(true))
		{
			// Fills in the modifier made by the other overload with the key reference it shows.
			group.textModifiers[0].fromKeyCode = key;
		}
		return option;
	}

	/// <summary>The chosen language's label gets the marker appended; the others keep their text.</summary>
	static MenuOption LanguageOption(Menu menu, Transform section, string english, string spanish, Language language)
	{
		MenuOption option = Option(menu, section, english, spanish, Menu.Action.ChangeLanguage, 0);
		// ChangeLanguage uses actionEnterLanguage to know which language the option picks.
		option.actionEnterLanguage = language;
		foreach (LanguageRendererGroup group in option.languageRenderers.GetComponentsInChildren<LanguageRendererGroup>(true))
		{
			LanguageRendererGroup.TextModifier modifier = new LanguageRendererGroup.TextModifier();
			modifier.text = group.GetComponent<TextMesh>();
			modifier.type = LanguageRendererGroup.TextModifier.Type.Language;
			// Both language groups of this option get fromLanguage set to this option's language.
			modifier.applyInCharacter = "";
			modifier.fromLanguage = language;
			group.textModifiers = new LanguageRendererGroup.TextModifier[] { modifier };
		}
		return option;
	}

	public static void BuildMainMenu()
	{
		// Settings comes first, as ApplicationManager shows the menu only on its first Update,
		// after Settings has started.
		BuildSettings();
		BuildAudio();
		ApplicationManager application = Add<ApplicationManager>("Application", null);
		application.menu = BuildMenu();
	}

	public static void BuildLoader()
	{
		// Holds only the Loader, which takes over from the stage copy OpenStage leaves behind.
		Add<Loader>("Loader", null);
	}

	// Stage

	public static LevelManagerFade Fade(float duration, params Color[] colors)
	{
		LevelManagerFade fade = new LevelManagerFade();
		fade.duration = duration;
		// The colours the fade passes through over duration; a single colour, as in the waits,
		// holds it.
		fade.colorsTransition = colors;
		return fade;
	}

	public static Action Plot(Action.Plot plot)
	{
		Action action = new Action();
		action.makeGlobalChange = new ActionMakeGlobalChange();
		// A global change action that carries only the plot type; the exit trigger uses
		// ChangeScene.
		action.makeGlobalChange.plotType = plot;
		return action;
	}

	public static TriggerCylinder Trigger(string name, Transform parent, float x, float z, float size, params Action[] actions)
	{
		TriggerCylinder trigger = Make(name, parent, x, 0, z).AddComponent<TriggerCylinder>();
		// A cylinder standing at floor height, size wide on both X and Z and 4 high.
		trigger.transform.localScale = V3.SetXYZ(size, 4, size);
		trigger.actions.actions = actions;
		return trigger;
	}

	public static GameController BuildGame()
	{
		GameController game = Add<GameController>("Game", null);
		game.dynamicWorld = Add<GameWorldDynamic>("World", game.transform);
		// Each world's main is its own transform; the dynamic world also gets a Sectors child, the
		// static one References and Sectors.
		game.dynamicWorld.main = game.dynamicWorld.transform;
		game.dynamicWorld.sectors = Make("Sectors", game.dynamicWorld.transform).transform;
		game.staticWorld = Add<GameWorldStatic>("Static", game.transform);
		game.staticWorld.main = game.staticWorld.transform;
		game.staticWorld.references = Make("References", game.staticWorld.transform).transform;
		game.staticWorld.sectors = Make("Sectors", game.staticWorld.transform).transform;
		return game;
	}

	public static CheckPoint CheckPoint(string name, GameController game, float x, float z)
	{
		// Checkpoints go under the static world at floor height.
		return Make(name, game.staticWorld.transform, x, 0, z).AddComponent<CheckPoint>();
	}

	/// <summary>The level with its fades, the checkpoints in saving order (the first starts), and the screen's managers.</summary>
	public static LevelManager BuildLevel(Scene scene, params CheckPoint[] checkPoints)
	{
		LevelManager level = Add<LevelManager>("Level", null);
		level.scene = scene;
		// Needs at least one checkpoint: the first becomes the default start and the array is the
		// saving order.
		level.defaultStartCheckpoint = checkPoints[0];
		Color black = new Color(0, 0, 0, 1);
		Color clear = new Color(0, 0, 0, 0);
		// Start and restart fade from black to clear in 1 s; a fall fades to black in 0.5 s and
		// waits 0.5 s on black.
		level.startFadeIn = Fade(1, black, clear);
		level.restartFadeIn = Fade(1, black, clear);
		level.fallFadeOut = Fade(0.5f, clear, black);
		level.waitAfterFallDead = Fade(0.5f, black);
		level.waitAfterInstantDead = Fade(0.5f, black);
		level.changeSceneFadeOut = Fade(1, clear, black);
		level.changeSceneWait = Fade(0.5f, black);
		level.exitToMainMenuFadeOut = Fade(1, clear, black);
		level.quitGameFadeOut = Fade(1, clear, black);

		Fades fades = Add<Fades>("Fades", null);
		fades.fadeTexture = EngineHost.Texture("fade");
		CheckPointManager manager = Add<CheckPointManager>("CheckPoints", null);
		manager.record = checkPoints;
		// The save flash rises from clear to half-white in 0.25 s and falls back in another 0.25
		// s.
		CheckPointManager.SaveEffect effect = manager.savingCheckpointEffect;
		effect.fadeTexture = EngineHost.Texture("checkpoint saved");
		effect.fadeBeforeSave.colorStart = clear;
		effect.fadeBeforeSave.colorEnd = new Color(1, 1, 1, 0.5f);
		effect.fadeBeforeSave.duration = 0.25f;
		effect.fadeAfterSave.colorStart = new Color(1, 1, 1, 0.5f);
		effect.fadeAfterSave.colorEnd = clear;
		effect.fadeAfterSave.duration = 0.25f;
		return level;
	}

	public static Cameras BuildCameras()
	{
		Cameras cameras = Add<Cameras>("Cameras", null);
		CameraObject view = Add<CameraObject>("View", cameras.transform);
		// The only CameraObject, made current; Cameras.Start deactivates the settings of any other
		// child camera.
		view.cameraSettings = view.gameObject.AddComponent<Camera>();
		view.manager = cameras;
		cameras.cameraCurrent = view;
		return cameras;
	}

	/// <summary>The player at a place: its body parts, controller and inventory groups; its crouch and spawn checks test the collision layers.</summary>
	public static PlayerController BuildPlayer(float x, float z)
	{
		PlayerController player = Make("Player", null, x, 0, z).AddComponent<PlayerController>();
		Transform t = player.transform;
		player.controller = player.gameObject.AddComponent<CharacterController>();
		player.controller.center = V3.SetYResetXZ(1);
		player.controller.height = 2;
		// A 2-high capsule of radius 0.4, centred from the value 1.
		player.controller.radius = 0.4f;
		PlayerController.Structure s = player.structure;
		s.root = Make("Root", t).transform;
		// Body at height 2 and neck at 1.6; the eyes hang under head and neck, and Cameras follows
		// the eyes when following the player.
		s.body = Make("Body", s.root, x, 2, z).transform;
		s.torso = Make("Torso", s.body).transform;
		s.neck = Make("Neck", s.torso, x, 1.6f, z).transform;
		s.head = Make("Head", s.neck).transform;
		s.eyes = Make("Eyes", s.head).transform;
		s.interactor = Make("Interactor", s.eyes).transform;
		s.inventoryItems = Make("Items", s.eyes).transform;
		s.abilities = Make("Abilities", t).transform;
		player.debugs.controller = Make("Debug", t).transform;
		// The body bounds markers sit at heights 2 and 1.
		player.references.bodyMax = Make("BodyMax", t, x, 2, z).transform;
		player.references.bodyMin = Make("BodyMin", t, x, 1, z).transform;
		// The layer names must already exist, so BuildSettings has to run first, as BuildStage
		// does.
		player.references.crouchCollisionsCheck = EngineHost.LayerMask("BasicCollisions", "MovingCollisions");
		player.references.spawnCollisionsCheck = player.references.crouchCollisionsCheck;
		return player;
	}

	public static ItemGroup ItemGroupPrefab(ItemGroup.Type type)
	{
		ItemGroup group = EngineHost.CreatePrefab("Group " + type).AddComponent<ItemGroup>();
		group.groupType = type;
		// Each group prefab gets its own Presentation child.
		group.showingPresentation = Make("Presentation", group.transform).transform;
		return group;
	}

	/// <summary>The action that gives the player its inventory groups, as a stage's initializations do.</summary>
	public static Action GiveItemGroups(params ItemGroup.Type[] types)
	{
		Action give = new Action();
		give.player = new ActionsOverPlayer();
		give.player.giveItemGroups = new ActionPlayerGiveItemGroups();
		give.player.giveItemGroups.on = true;
		// Makes one new group prefab for each type given, in order.
		give.player.giveItemGroups.itemGroups = System.Array.ConvertAll(types, ItemGroupPrefab);
		return give;
	}

	public static void BuildStage()
	{
		BuildSettings();
		AudioManager audio = BuildAudio();
		audio.startingMusic = Add<AudioSource>("Music", audio.transform);
		// A 120-second clip set to loop.
		audio.startingMusic.clip = EngineHost.AudioClip("stage music", 120);
		audio.startingMusic.loop = true;
		GameController game = BuildGame();
		CheckPoint start = CheckPoint("CheckPoint Start", game, 0, 0);
		CheckPoint hall = CheckPoint("CheckPoint Hall", game, 0, 10);
		// Checkpoints start at z 0 and hall at z 10; start is the default start.
		LevelManager level = BuildLevel(ScenePrefab(1, Stage), start, hall);
		// The interactives' manager lives in the dynamic world too: a restart brings back its list
		// of the world's interactives and of what was picked up, as they were at the checkpoint.
		Add<InteractiveManager>("Interactives", game.dynamicWorld.transform);
		// Gives the player the Notes, Tools and Collectibles groups through the level's
		// initialization actions.
		level.initializations.actions = new Action[] { GiveItemGroups(ItemGroup.Type.Notes, ItemGroup.Type.Tools, ItemGroup.Type.Collectibles) };
		BuildCameras();
		// The player lives in the dynamic world, so a restart clones it back at the checkpoint.
		PlayerController player = BuildPlayer(0, 0);
		// Setting the parent keeps the player's world position.
		player.transform.parent = game.dynamicWorld.transform;

		Action save = new Action();
		save.saveCheckpoint = new ActionSaveCheckpoint();
		save.saveCheckpoint.checkpoint = hall;
		// Walking into the hall trigger at z 10 saves the hall checkpoint with the flash; the exit
		// trigger at z 20 changes scene.
		save.saveCheckpoint.useEffect = true;
		Trigger("Trigger Hall", game.dynamicWorld.transform, 0, 10, 2, save);
		Trigger("Trigger Exit", game.dynamicWorld.transform, 0, 20, 2, Plot(global::Action.Plot.ChangeScene));

		// One note to pick up a few metres ahead, read on pickup, and recorded for the saves.
		PlayerInventory(player);
		BuildCircuits();
		// Must come after the InteractiveManager is added, since it takes the first one found.
		RecordPickups(8, InteractiveItem.PickupType.Group.Notes);
		// The note lies at z 5, between the start and the hall trigger, and its id 0 is recorded
		// in the Notes row.
		ItemToPickUp("Note", game.dynamicWorld.transform, StageNote(), InteractiveItem.PickupType.Group.Notes, 0, 5);
	}

	/// <summary>The stage's note, id 0 of the notes that the settings list for the saves.</summary>
	public static Item StageNote()
	{
		// Four strings make two pages: English then Spanish for each.
		return NotePrefab(0, "The door is behind you.", "La puerta esta detras de ti.", "Do not look back.", "No mires atras.");
	}

	// Items

	/// <summary>
	/// The player's inventory as its prefab holds it: keys (pages turn with Down and Up, so that Left
	/// and Right still move between notes), sounds, the mask, and the volume lowered while a note is read.
	/// </summary>
	public static void PlayerInventory(PlayerController player)
	{
		PlayerController.KeyCodes keys = player.keyCodes;
		keys.inventoryOpenMenu = Keys(KeyCode.Escape);
		// Escape is listed both to open the menu and to close the inventory, beside Tab.
		keys.inventoryClose = Keys(KeyCode.Tab, KeyCode.Escape);
		keys.inventoryEnter = Keys(KeyCode.Return);
		keys.inventoryBack = Keys(KeyCode.Backspace);
		keys.inventoryLeft = Keys(KeyCode.LeftArrow);
		keys.inventoryRight = Keys(KeyCode.RightArrow);
		keys.inventoryItemPageNext = Keys(KeyCode.DownArrow);
		keys.inventoryItemPagePrevious = Keys(KeyCode.UpArrow);
		PlayerController.Inventory inventory = player.inventory;
		inventory.soundShow = SoundPrefab("inventory open", 0.2f);
		inventory.soundHide = SoundPrefab("inventory close", 0.2f);
		inventory.soundCanNotInteract = SoundPrefab("cannot", 0.2f);
		inventory.soundItemNext = SoundPrefab("item next", 0.2f);
		inventory.soundItemPrevious = SoundPrefab("item previous", 0.2f);
		inventory.maskTexture = EngineHost.Texture("inventory mask");
		inventory.maskTextureOpacityMax = 0.8f;
		// Only reading notes lowers the volume.
		inventory.volumeChangeItemGroups = new ItemGroup.Type[] { ItemGroup.Type.Notes };
	}

	/// <summary>The manager of the points the view turns to while an item is shown.</summary>
	public static CircuitManager BuildCircuits()
	{
		CircuitManager circuits = Add<CircuitManager>("Circuits", null);
		// The location template is a prefab; the auto start and end points are plain children.
		circuits.locationTemplate = EngineHost.CreatePrefab("Location").AddComponent<CircuitLocation>();
		circuits.autoStartLocation = Make("Starts", circuits.transform).transform;
		circuits.autoEndLocation = Make("Ends", circuits.transform).transform;
		return circuits;
	}

	/// <summary>The level's record of picked-up items that checkpoint saves keep: a row of ids for each pickup group.</summary>
	public static void RecordPickups(int ids, params InteractiveItem.PickupType.Group[] groups)
	{
		// Takes the first InteractiveManager found, so one must already exist.
		InteractiveManager manager = EngineHost.FindAll<InteractiveManager>()[0];
		manager.interactiveItemsPickuped = new InteractiveManager.InteractiveItemsPickuped[groups.Length];
		for (int i = 0; i < groups.Length; i++)
		{
			manager.interactiveItemsPickuped[i] = new InteractiveManager.InteractiveItemsPickuped();
			manager.interactiveItemsPickuped[i].group = groups[i];
			// One row per group, each of ids flags; with 8 ids, items 0 to 7 can be recorded.
			manager.interactiveItemsPickuped[i].ids = new bool[ids];
		}
	}

	/// <summary>An item of a group, with its sounds and presentation, kept as a prefab that pickups copy.</summary>
	public static Item ItemPrefab(string name, ItemGroup.Type group, int id)
	{
		Item item = EngineHost.CreatePrefab(name).AddComponent<Item>();
		item.groupType = group;
		item.itemId = id;
		// Every item prefab gets its own Presentation child and half-second pickup and away
		// sounds.
		item.showingPresentation = Make("Presentation", item.transform).transform;
		item.soundPickup = SoundPrefab(name + " pickup", 0.5f);
		item.soundSave = SoundPrefab(name + " away", 0.5f);
		return item;
	}

	/// <summary>A note of the Notes group: its pages given as pairs of English and Spanish text, each with its narration.</summary>
	public static Item NotePrefab(int id, params string[] pages)
	{
		Item note = ItemPrefab("note " + id, ItemGroup.Type.Notes, id);
		note.soundPageNext = SoundPrefab("page next", 0.3f);
		note.soundPagePrevious = SoundPrefab("page previous", 0.3f);
		// An odd count drops the last string; page i reads strings 2i and 2i+1, so page 1 of
		// StageNote uses the third and fourth.
		note.pages = new ItemPage[pages.Length / 2];
		for (int i = 0; i < note.pages.Length; i++)
		{
			ItemPage page = new ItemPage();
			page.languagesRenderers = new LanguageRenderer[] { Text("Page " + i, note.transform, pages[2 * i], pages[2 * i + 1]) };
			// Each page's narration is a 3-second sound named from the note id and page index,
			// e.g. "narration 0.1".
			page.sound = SoundPrefab("narration " + id + "." + i, 3);
			note.pages[i] = page;
		}
		return note;
	}

	/// <summary>An interactive on the floor, which the player reaches within a metre and a half of its checker.</summary>
	public static T InteractiveAt<T>(string name, Transform parent, float x, float z) where T : Interactive
	{
		T interactive = Make(name, parent, x, 0, z).AddComponent<T>();
		// The checker sits one unit above the floor point, scaled 2 on each axis.
		interactive.checker = Make("Checker", interactive.transform, x, 1, z).transform;
		interactive.checker.localScale = V3.SetXYZ(2, 2, 2);
		return interactive;
	}

	/// <summary>What the player picks up: its item prefab, and the group and id that the saves record it by.</summary>
	public static InteractiveItem ItemToPickUp(string name, Transform parent, ItemBase item, InteractiveItem.PickupType.Group group, float x, float z)
	{
		InteractiveItem interactive = InteractiveAt<InteractiveItem>(name, parent, x, z);
		interactive.item = item;
		interactive.pickupType.group = group;
		// Only an Item carries an id; any other ItemBase is recorded as id 0.
		interactive.pickupType.id = item is Item ? ((Item)item).itemId : 0;
		return interactive;
	}
}
