/*
 * Runs one level as a state machine: it fades in, hands over to play, and on death, scene change,
 * exit or quit it fades out, waits, and then performs a queued Change. The object sets itself as
 * the shared instance in Start, and the static wrappers forward to it or do nothing while it is
 * unset. Each transition state times timeCurrent against fadeCurrent.duration in Update and then
 * calls CheckAndMakeNextChange. That call either runs nextChange directly or hands it to an
 * instantiated PlotEffect, which later calls MakeChange and ResetPlot.
 */
using UnityEngine;

[System.Serializable]
public class LevelManagerFade {
	/// <summary>
	/// Length in seconds of this fade. The timeCurrent passed to GetValue and GetColor is measured
	/// against it.
	/// </summary>
	public float duration = 1f;
	public Color[] colorsTransition;
	public InterpolationType colorsTransitionStyle;


	/// <summary>
	/// Passes currentTime, a start of 0, a change of 1 and duration to SSUtils.LinearTween.
	/// </summary>
	public float GetValue(float currentTime) {
		return SSUtils.LinearTween(currentTime, 0f, 1f, duration);
	}
	
	/// <summary>
	/// Spreads the colors evenly over GetValue's result. With a value of 0 it gives the first
	/// color, with 1 the last, and in between it blends the two neighbours. A null or empty array
	/// gives opaque white.
	/// </summary>
	public Color GetColor(float currentTime) {
		if (colorsTransition == null)
			return new Color(1f, 1f, 1f, 1f);
		if (colorsTransition.Length <= 0)
			return new Color(1f, 1f, 1f, 1f);
		if (colorsTransition.Length < 1)
			return colorsTransition[0];
		float room = GetValue(currentTime);
		// With 3 colors and a value of 0.75, colorRoom is 1.5, so colors 1 and 2 are blended by
		// 0.5.
		float colorRoom = room * (colorsTransition.Length - 1);
		int colorIndex = 0;
		// Keeps the highest index that does not pass colorRoom, which is the color the blend
		// starts from.
		for (int i = 0; i < colorsTransition.Length; i++) {
			if (i > colorRoom)
				break;
			colorIndex = i;
		}
		Color colorCurrent = colorsTransition[colorIndex];
		int colorNextIndex = colorIndex + 1;
		// At the end of the range the last color is returned without blending.
		if (colorNextIndex >= colorsTransition.Length)
			return colorCurrent;
		Color colorNext = colorsTransition[colorNextIndex];
		// What is left past the start color's index is the blend factor toward the next color.
		colorRoom -= (float)colorIndex;
		// The blend factor is given with a duration of 1, so it acts as the time along a
		// one-second interpolation of each channel.
		float r = Interpolation.GetValue(colorsTransitionStyle, colorRoom,
			colorCurrent.r, colorNext.r, 1f);
		float g = Interpolation.GetValue(colorsTransitionStyle, colorRoom,
			colorCurrent.g, colorNext.g, 1f);
		float b = Interpolation.GetValue(colorsTransitionStyle, colorRoom,
			colorCurrent.b, colorNext.b, 1f);
		float a = Interpolation.GetValue(colorsTransitionStyle, colorRoom,
			colorCurrent.a, colorNext.a, 1f);
		return new Color(r, g, b, a);
	}
}

public class LevelManager : MonoBehaviour {
	/// <summary>
	/// What the manager does once the current fade or wait ends. MakeChangeMember maps each value
	/// except None to one action.
	/// </summary>
	public enum Change {None, StartNewGame, RestartGame,
			ContinueGame, WaitAfterFallDead, WaitAfterInstantDead,
			LoadNextSceneWait, LoadNextSceneNow,
			ExitToMainMenuWait, ExitToMainMenuNow, QuitGame};
	public enum FadeInType {Start, Restart};
	public enum FadeOutType {Fall, InstantDead, ChangeScene,
			ExitToMainMenu, QuitGame};
	public enum State {Idle, FadeIn, FadeOut,
			WaitAfterFallDead, WaitAfterInstantDead,
			LoadNextSceneWait, OnPlotEffect,
			ExitToMainMenuWait, ExitToMainMenu, QuitGame};
	/// <summary>
	/// Inspector-tuned factors for the map and the player's mask light, read by others through
	/// GetVariables.
	/// </summary>
	[System.Serializable]
	public class Variables {
		[System.Serializable]
		public class Map {
			public float brightnessFactor = 1f;
			public float ambientLightFactor = 1f;
		}
		[System.Serializable]
		public class Player {
			[System.Serializable]
			public class Inventory {
				public float maskLightIntensity = 8f;
			}
			
			public Inventory inventory;
		}
		
		public Map map;
		public Player player;
	}

	/// <summary>
	/// Set in Start. Until then every static accessor returns null and every static action is
	/// ignored.
	/// </summary>
	private static LevelManager instance;

	//
	// Inspector variables
	//
	public Scene scene;
	public CheckPoint defaultStartCheckpoint;
	public Variables variables;

	public LevelManagerFade startFadeIn;
	public LevelManagerFade restartFadeIn;
	public LevelManagerFade fallFadeOut;
	public LevelManagerFade waitAfterFallDead;
	public LevelManagerFade waitAfterInstantDead;
	public LevelManagerFade changeSceneFadeOut;
	public LevelManagerFade changeSceneWait;
	public LevelManagerFade exitToMainMenuFadeOut;
	public LevelManagerFade quitGameFadeOut;
	
	public PlotEffect plotEffectPrefab;
	public PlotEffect plotEffectCurrent;
	public Scene nextSceneToLoad;

	// Current Levelmanager state
	public State state;
	// State before the current state.
	public State statePrevious;
	// Time in current state
	private float timeCurrent;
	// Fade effect acting
	private LevelManagerFade fadeCurrent;
	// Wait after dead effect duration
	private float waitAfterDeadCurrentDuration;
	// What LevelManager should do after the fade effect.
	public Change nextChange = Change.StartNewGame;
	/// <summary>
	/// Run first in StartNewGame, before saved data is loaded.
	/// </summary>
	public ActionsGroup initializations;
	/// <summary>
	/// Set by StartNewGame so that on the next frame Update saves the world and starts the opening
	/// fade-in.
	/// </summary>
	public bool startNewGameOnNextFrame;

	// Static functions
	public static LevelManager Get() {
		return instance;
	}
	public static LevelManager.Variables GetVariables() {
		if (instance == null)
			return null;
		return instance.variables;
	}
	public static CheckPoint GetDefaultStartCheckpoint() {
		if (instance == null)
			return null;
		return instance.defaultStartCheckpoint;
	} 
	public static void FadeIn(FadeInType fadeInType) {
		if (instance == null)
			return;
		instance.FadeInMember(fadeInType);
	} 
	public static void FadeOut(FadeOutType fadeOutType) {
		if (instance == null)
			return;
		instance.FadeOutMember(fadeOutType);
	} 
	public static void MakeChange(Change change) {
		if (instance == null)
			return;
		instance.MakeChangeMember(change);
	} 
	/// <summary>
	/// Death plots kill the player here before the state machine reacts.
	/// </summary>
	public static void MakePlot(Action.Plot plotType,
			PlotEffect plotEffectPrefabNew, Scene nextSceneToLoadNew) {
		if (instance == null)
			return;
		PlayerController player = PlayerController.Get();
		if (player != null)
			switch (plotType) {			
				case Action.Plot.DieFall:
					// DieFall returns before MakePlotMember too, so no fade-out starts either.
					if (!instance.InIdleState())
					// If the player is already waiting after dead, it
					// cannot die again.
						return;
					player.Kill(PlayerController.KillType.Fall);
					break;
				case Action.Plot.DieFallHit:
					player.Kill(PlayerController.KillType.FallHit);
					break;
				case Action.Plot.DieInstant:
					player.Kill(PlayerController.KillType.Instant);
					break;
			}
		// Runs even when no player exists, so scene, menu and quit plots still work.
		instance.MakePlotMember(plotType,
			plotEffectPrefabNew, nextSceneToLoadNew);
	}
	public static void MakePlot(Action.Plot plotType) {
		MakePlot(plotType, null, null);
	}
	/// <summary>
	/// Clears both plot fields so CheckAndMakeNextChange runs the next change directly.
	/// </summary>
	public static void ResetPlot() { // Called by PlotEffects
		if (instance == null)
			return;
		instance.plotEffectPrefab = null;
		instance.plotEffectCurrent = null;
	}
	
	// Unity Callbacks 

	void Start () {
		instance = this;
	}
	
	void Update () {
		if (!ApplicationManager.Playing())
			return;

		// Returns after the fade-in starts, which also replaces nextChange with ContinueGame, so
		// StartNewGame does not run twice.
		if (startNewGameOnNextFrame) {
			GameController.SaveWorld();
			FadeIn(FadeInType.Start);
			startNewGameOnNextFrame = false;
			return;
		}

		// nextChange starts as StartNewGame, so the first frames wait until the Loader has
		// finished and then start the game.
		if (nextChange == Change.StartNewGame) {
			if (Loader.IsWorking())
				return;
			CheckAndMakeNextChange();
			// Once a plot effect has taken the start, clearing nextChange keeps this block from
			// creating another effect on each later frame.
			if (plotEffectPrefab != null)
				nextChange = Change.None;
		}
		
		if (InTransitionState()) {
			// Time is clamped to the fade duration so GetColor never reads past its last color.
			timeCurrent += GameController.GetDT();
			if (fadeCurrent != null) {
				if (timeCurrent > fadeCurrent.duration)
					timeCurrent = fadeCurrent.duration;
				if (timeCurrent >= fadeCurrent.duration) {
					// From transition state to next state.
					CheckAndMakeNextChange();
				}
			}
		}
	}



	// Private functions
	private void SetState(State newState) {
		// Each entry into a timed state restarts its clock.
		if (IsATransitionState(newState))
			timeCurrent = 0f;

		// Entering a wait state sets what follows it. The death waits also tear down the current
		// game, and the load and menu waits time themselves with changeSceneWait.
		switch (newState) {
			case State.WaitAfterFallDead:
			case State.WaitAfterInstantDead:
				nextChange = Change.RestartGame;
				GameController.DestroyCurrentGame();
				break;
			case State.LoadNextSceneWait:
				nextChange = Change.LoadNextSceneNow;
				fadeCurrent = changeSceneWait;
				break;
			case State.ExitToMainMenuWait:
				nextChange = Change.ExitToMainMenuNow;
				fadeCurrent = changeSceneWait;
				break;
		}
		// statePrevious is updated even when the state does not change.
		statePrevious = state;
		state = newState;
	}

	private bool IsATransitionState(State stateToCheck) {
		if (stateToCheck == State.FadeIn)
			return true;
		if (stateToCheck == State.FadeOut)
			return true;
		if (stateToCheck == State.WaitAfterFallDead)
			return true;
		if (stateToCheck == State.WaitAfterInstantDead)
			return true;
		if (stateToCheck == State.LoadNextSceneWait)
			return true;
		if (stateToCheck == State.ExitToMainMenuWait)
			return true;
		return false;
	}
	private void FadeInMember(FadeInType typeInType) {
		switch(typeInType) {
			case FadeInType.Start:
				fadeCurrent = startFadeIn;
				nextChange = Change.ContinueGame;
				SetState(State.FadeIn);
				break;
			case FadeInType.Restart:
				fadeCurrent = restartFadeIn;
				nextChange = Change.ContinueGame;
				SetState(State.FadeIn);
				break;
		}
	}
	private void FadeOutMember(FadeOutType fadeOutType) {
		switch(fadeOutType) {
			case FadeOutType.Fall:
				fadeCurrent = fallFadeOut;
				// The fall death fades out first, and only then waits for waitAfterFallDead.
				waitAfterDeadCurrentDuration = waitAfterFallDuration;
				nextChange = Change.WaitAfterFallDead;
				// Fall sets waitAfterDeadCurrentDuration, plays the fall sound, and fades out
				// before waiting.
				EnvironmentManager.MakeEffect(
					EnvironmentManager.EffectType.PlayPlayerSoundFall);
				SetState(State.FadeOut);
				break;
			// An instant death skips the fade-out and enters the wait directly, timed by
			// waitAfterInstantDead.
			case FadeOutType.InstantDead:
				fadeCurrent = waitAfterInstantDead;
				nextChange = Change.RestartGame;
				SetState(State.WaitAfterInstantDead);
				break;
			case FadeOutType.ChangeScene:
				fadeCurrent = changeSceneFadeOut;
				// With no scene to load, the scene change ends at the main menu.
				if (nextSceneToLoad == null)
					nextChange = Change.ExitToMainMenuWait;
				else	
					nextChange = Change.LoadNextSceneWait;
				SetState(State.FadeOut);
				break;
			case FadeOutType.ExitToMainMenu:
				fadeCurrent = exitToMainMenuFadeOut;
				nextChange = Change.ExitToMainMenuWait;
				// Music fades to silence over the same duration as the screen fade.
				AudioManager.ChangeMusicVolume(0f, fadeCurrent.duration, false);
				SetState(State.FadeOut);
				break;
			case FadeOutType.QuitGame:
				fadeCurrent = quitGameFadeOut;
				nextChange = Change.QuitGame;
				AudioManager.ChangeMusicVolume(0f, fadeCurrent.duration, false);
				SetState(State.FadeOut);
				break;
			default:
				nextChange = Change.None;
				break;
		}
	}
	private void MakePlotMember(Action.Plot plotType,
			PlotEffect plotEffectPrefabNew, Scene nextSceneToLoadNew) {
		Settings settings = Settings.Get();
		// Stores the prefab even when it is null, which clears any earlier plot effect.
		plotEffectPrefab = plotEffectPrefabNew;
		switch (plotType) {			
			case Action.Plot.DieFall:
				FadeOut(FadeOutType.Fall);
				break;
			case Action.Plot.DieFallHit:
				FadeOut(FadeOutType.InstantDead);
				break;
			case Action.Plot.DieInstant:
				FadeOut(FadeOutType.InstantDead);
				break;
			case Action.Plot.ChangeScene:
				// While replaying, the replay data is saved and both the scene and the effect are
				// cleared, so the fade-out leads to the main menu. Otherwise the new scene is
				// unlocked and saved before the fade-out.
				if (settings.game.replaying) {
					GameController.SaveDataReplay();
					nextSceneToLoad = null;
					plotEffectPrefab = null;
				} else {
					nextSceneToLoad = nextSceneToLoadNew;
					if (nextSceneToLoad != null) {
						Settings.Unlock(nextSceneToLoad.id);
						GameController.SaveData(true, nextSceneToLoad.id);
					}
				}
				FadeOut(FadeOutType.ChangeScene);
				break;
			case Action.Plot.ExitToMainMenu:
				// An exit asked for during a plot effect loads the main menu at once with no fade.
				if (InPlotEffectState()) {
					if (settings != null)
						Application.LoadLevel(
							settings.scenes.mainMenu.sceneName);
					break;
				}
				FadeOut(FadeOutType.ExitToMainMenu);
				break;
			case Action.Plot.QuitGame:
				FadeOut(FadeOutType.QuitGame);
				break;
			default:
				return;
		}
	}
	private void StartNewGame() {
		// Takes the latest checkpoint from the loaded data, else defaultStartCheckpoint, and loads
		// it with true. The fade-in is left to the next frame.
		initializations.Make();
		GameController.LoadData();
		// Current start checkpoint is the latest obtained.
		CheckPoint checkPointStart = GameController.GetStartChechPoint();
		// If there is not any current checkpoint, default one is used.
		if (checkPointStart == null)
			checkPointStart = defaultStartCheckpoint;
		if (checkPointStart == null)
			Debug.Log("There is not a start checkpoint assigned."+
				" Set one on defaultStartCheckpoint (Level Manager)");
		if (checkPointStart != null)
			checkPointStart.Load(true);
		
		GoalManager.Work();
		AudioManager.PlayCurrentMusic();
		startNewGameOnNextFrame = true;
	}
	private void RestartGame() {
		// Respawns like StartNewGame but loads the checkpoint with false, resets the cameras and
		// uses the restart fade-in.
		GameController.RestartGame();
		// Current start checkpoint is the respawning at the current level.
		CheckPoint checkPointStart = GameController.GetStartChechPoint();
		// If the respawn does not exist, default one is used.
		if (checkPointStart == null)
			checkPointStart = defaultStartCheckpoint;
		if (checkPointStart != null)
			checkPointStart.Load(false);

		Cameras camerasCurrent = Cameras.Get();
		if (camerasCurrent != null)
			camerasCurrent.ResetCameras();
		FadeIn(FadeInType.Restart);
	}
	private void ContinueGame() {
		SetState(State.Idle);
	}
	private void WaitAfterFallDead() {
		fadeCurrent = waitAfterFallDead;
		SetState(State.WaitAfterFallDead);
	}
	private void WaitAfterInstantDead() {
		SetState(State.WaitAfterInstantDead);
	}
	private void LoadNextSceneWait() {
		SetState(State.LoadNextSceneWait);
	}
	private void LoadNextSceneNow() {
		// Instantiates a copy of nextSceneToLoad and then loads the scene named by
		// Loader.sceneName.
		Instantiate(nextSceneToLoad);
		Application.LoadLevel(Loader.sceneName);
	}
	private void ExitToMainMenuWait() {
		SetState(State.ExitToMainMenuWait);
	}
	private void MakeChangeMember(Change change) {
		switch(change) {
			case Change.StartNewGame:
				StartNewGame();
				break;
			case Change.RestartGame:
				RestartGame();
				break;
			case Change.ContinueGame:
				ContinueGame();
				break;
			case Change.WaitAfterFallDead:
				WaitAfterFallDead();
				break;
			case Change.WaitAfterInstantDead:
				WaitAfterInstantDead();
				break;
			case Change.LoadNextSceneWait:
				LoadNextSceneWait();
				break;
			case Change.LoadNextSceneNow:
				LoadNextSceneNow();
				break;
			case Change.ExitToMainMenuWait:
				ExitToMainMenuWait();
				break;
			case Change.ExitToMainMenuNow:
				// Without Settings nothing is loaded and the state stays as it was.
				Settings settings = Settings.Get();
				if (settings != null)
					Application.LoadLevel(settings.scenes.mainMenu.sceneName);
				break;
			case Change.QuitGame:
				Application.Quit();
				break;
		}
	}
	private void CheckAndMakeNextChange() {
		// To avoid changing next thing on the next movement.
		if (plotEffectPrefab != null) {
			// The new effect gets nextChange. When its Make returns true the manager waits in
			// OnPlotEffect until the effect calls MakeChange itself.
			plotEffectCurrent = Instantiate(plotEffectPrefab)
					as PlotEffect;
			if (plotEffectCurrent.Make(nextChange)) {
				SetState(State.OnPlotEffect);
				return;
			}
		}
		MakeChangeMember(nextChange);
	}
	// Public functions
	public State GetState() {
		return state;
	}
	public bool InTransitionState() {
		return IsATransitionState(state);
	}
	public bool InIdleState() {
		return state == State.Idle;
	}
	public bool InLoadStates() {
		return state == State.LoadNextSceneWait ||
				state == State.ExitToMainMenuWait;
	}
	public bool InWaitAfterDeadState() {
		return state == State.WaitAfterFallDead ||
				state == State.WaitAfterInstantDead;
	}
	public bool InPlotEffectState() {
		return state == State.OnPlotEffect;
	}
	public bool InNoPlayableState() {
		// Idle and the fade states are not counted, so only the load waits, the death waits and
		// plot effects make the game unplayable.
		return InLoadStates() || InWaitAfterDeadState() ||
				InPlotEffectState();
	}
	public float GetTimeCurrent() {
		return timeCurrent;
	}
	public LevelManagerFade GetFadeCurrent() {
		return fadeCurrent;
	}
	public Color GetCurrentFadeColor() {
		// During the death waits the screen uses the single fill color instead of the fade's color
		// list.
		if (state == State.WaitAfterFallDead ||
				state == State.WaitAfterInstantDead)
			return waitAfterDeadColorFill;
		// Without a fade, default(Color) is returned, which is all zero and so fully transparent
		// black.
		if (fadeCurrent == null)
			return new Color();
		return fadeCurrent.GetColor(timeCurrent);
	}
	public float GetWaitAfterDeadCurrentDuration() {
		return waitAfterDeadCurrentDuration;
	}
	
	// External member accesors 
	public Color waitAfterDeadColorFill = new Color(0f, 0f, 0f);
	/// <summary>
	/// Copied into waitAfterDeadCurrentDuration when a fall fade-out starts and read back through
	/// GetWaitAfterDeadCurrentDuration.
	/// </summary>
	public float waitAfterFallDuration = 0.5f;
}
