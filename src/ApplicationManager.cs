using UnityEngine;

/// <summary>
/// The application's manager: playing until Quit is called. In the main menu it shows the menu and,
/// once the menu has faded off, acts on what it asked for: play, replay a stage or quit.
/// </summary>
public class ApplicationManager : MonoBehaviour
{
	private static bool quitting;

	public Menu menu;

	private bool menuShown;
	private Menu.ExternalMessage menuMessage;

	/// <summary>
	/// False once Quit is called, so game updates and painting stop at once.
	/// </summary>
	public static bool Playing()
	{
		return !quitting;
	}

	public static void Quit()
	{
		quitting = true;

		Application.Quit();
	}

	/// <summary>
	/// Leaves a copy of the stage for Loader, then opens the loader scene, as LevelManager does.
	/// </summary>
	public static void OpenStage(Scene stage)
	{
		Instantiate(stage);
		Application.LoadLevel(Loader.sceneName);
	}

	private void Update()
	{
		if (this.menu == null)
		{
			return;
		}

		// Shown on the first update, when Settings has started, so the menu loads the config.
		if (!this.menuShown)
		{
			this.menuShown = true;
			this.menu.Show();
			return;
		}

		// The menu's message is readable only during its fade-off; it is acted on once that ends.
		if (this.menu.state == Menu.State.FadeOff)
		{
			this.menuMessage = this.menu.externalMessage;
			return;
		}

		if (this.menu.state != Menu.State.Off || this.menuMessage == Menu.ExternalMessage.None)
		{
			return;
		}

		Menu.ExternalMessage message = this.menuMessage;
		this.menuMessage = Menu.ExternalMessage.None;

		Settings settings = Settings.Get();

		switch (message)
		{
		case Menu.ExternalMessage.Play:
			settings.game.replaying = null;
			OpenStage(GetSavedStage(settings.scenes));
			break;
		case Menu.ExternalMessage.QuitGame:
			Quit();
			break;
		case Menu.ExternalMessage.ReplayStageCaveStart:
		case Menu.ExternalMessage.ReplayStageStakes:
		case Menu.ExternalMessage.ReplayStageAuditorium:
		case Menu.ExternalMessage.ReplayStageCaveTransition:
		case Menu.ExternalMessage.ReplayStageUnderworld:
		case Menu.ExternalMessage.ReplayStageAbyss:
			// The replay messages follow the order of the stages.
			settings.game.replaying = settings.scenes.stages[message - Menu.ExternalMessage.ReplayStageCaveStart];
			OpenStage(settings.game.replaying);
			break;
		}
	}

	/// <summary>
	/// The stage of the saved location, or the first stage when nothing is saved.
	/// </summary>
	private Scene GetSavedStage(SceneSettings scenes)
	{
		RecordSaves.Data saves = RecordSaves.Load();

		if (saves != null && saves.location != null)
		{
			foreach (Scene stage in scenes.stages)
			{
				if (stage.id == saves.location.sceneId)
				{
					return stage;
				}
			}
		}

		return scenes.stages[0];
	}
}
