using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Drives a faded, sectioned menu: each frame it lays out the options, advances a timed state
/// machine that fades sections in and out, and in Idle turns navigation keys into option actions or
/// captures a new key for a pending rebind.
/// </summary>
public class Menu : MonoBehaviour
{
  /// <summary>
  /// Menu navigation bindings; in Idle only the first of enter, left, right, back, up, down whose
  /// KeyDown is true is handled each frame, in that order.
  /// </summary>
  [System.Serializable]
  public class Controls
  {
    public Inputs enter;
    public Inputs back;
    public Inputs up;
    public Inputs down;
    public Inputs left;
    public Inputs right;
  }

  /// <summary>
  /// A page of options; only the section at Menu.currentSection is drawn with non-zero opacity and
  /// receives navigation.
  /// </summary>
  [System.Serializable]
  public class Section
  {
    public string name = string.Empty;

    /// <summary>
    /// Index into options of the highlighted entry; OptionUp and OptionDown only move it onto
    /// entries whose IsAvailableToSelect is true.
    /// </summary>
    public int currentOption = 0;

    public MenuOption[] options;

    /// <summary>
    /// Index ResetCurrentOption starts from each time the section is entered.
    /// </summary>
    public int firstOption = 0;

    /// <summary>
    /// Section that OptionBack moves to; a negative value makes back resume the game instead.
    /// </summary>
    public int backSection = 0;

    /// <summary>
    /// Switched-off options get 0 so they vanish; among the rest the selected option gets the
    /// selected opacity, and others get the important or normal one. Selection wins over
    /// importance, so an important selected option uses optionSelectedOpacy.
    /// </summary>
    public void SetOpacy(float optionsOpacy, float optionsImportantOpacy, float optionSelectedOpacy)
    {
      for (int i = 0; i < options.Length; i++)
      {
        if (options[i].on == true)
        {
          if (i == currentOption)
          {
            options[i].SetOpacy(optionSelectedOpacy);
          }
          else
          {
            if (options[i].isImportant == true)
            {
              options[i].SetOpacy(optionsImportantOpacy);
            }
            else
            {
              options[i].SetOpacy(optionsOpacy);
            }
          }
        }
        else
        {
          options[i].SetOpacy(0f);
        }
      }
    }

    public MenuOption GetCurrentOption()
    {
      return options[currentOption];
    }

    public int GetBackSection()
    {
      return backSection;
    }

    /// <summary>
    /// If firstOption cannot be selected, the selection moves down to the next option that can,
    /// wrapping; if none can, it stays on firstOption.
    /// </summary>
    public void ResetCurrentOption()
    {
      currentOption = firstOption;

      if (options[currentOption].IsAvailableToSelect() == false)
      {
        OptionDown();
      }
    }

    /// <summary>
    /// Steps up with wrap-around, trying each option at most once. Example with 4 options, current
    /// 1, option 0 unavailable: 1 goes to 0 (skipped), then wraps to 3 and returns if 3 is
    /// available. If no option is available the loop ends back on the start and current is
    /// restored.
    /// </summary>
    public void OptionUp()
    {
      int current = currentOption;

      for (int i = 0; i < options.Length; i++)
      {
        currentOption--;

        if (currentOption < 0)
        {
          currentOption = options.Length - 1;
        }

        if (options[currentOption].IsAvailableToSelect() == true)
        {
          return;
        }
      }

      // Reached only when a full cycle found nothing selectable, so the selection is left
      // unchanged.
      currentOption = current;
    }

    /// <summary>
    /// Mirror of OptionUp: steps down, wrapping from the last index to 0, and keeps the old index
    /// when no option is selectable.
    /// </summary>
    public void OptionDown()
    {
      int current = currentOption;

      for (int i = 0; i < options.Length; i++)
      {
        currentOption++;

        if (currentOption >= options.Length)
        {
          currentOption = 0;
        }

        if (options[currentOption].IsAvailableToSelect() == true)
        {
          return;
        }
      }

      currentOption = current;
    }
  }

  /// <summary>
  /// Extra renderers that fade with the whole menu but not during section changes; see
  /// Menu.SetOpacy.
  /// </summary>
  [System.Serializable]
  public class Additional
  {
    public Renderer[] renderers;
    public float renderersOpacy = 1f;

    /// <summary>
    /// renderersOpacy is the full-visibility level, scaled by the fade factor: with renderersOpacy
    /// 0.8 and factor 0.5 the renderers get 0.4.
    /// </summary>
    public void SetOpacy(float factor)
    {
      Renderers.SetRenderersOpacy(renderers, renderersOpacy * factor);
    }
  }

  /// <summary>
  /// What an option does for Enter, Left or Right; OptionActions maps each to a settings change,
  /// key rebind, section change or external message.
  /// </summary>
  public enum Action
  {
    None,
    Play,
    GoToSection,
    Quit,

    MouseSpeedDown,
    MouseSpeedUp,

    MouseInvertedToggle,

    KeySetMoveForward,
    KeySetMoveBackward,
    KeySetStrafeLeft,
    KeySetStrafeRight,

    KeySetDeceleration,
    KeySetCrouch,
    KeySetJump,

    KeySetInteractAndPushObjetcs,
    KeySetPullObjects,
    KeySetOpenInventory,

    VideoGammaCorrectionDown,
    VideoGammaCorrectionUp,

    AudioVolumeDown,
    AudioVolumeUp,

    ChangeLanguage,

    ResumeGame,
    ExitToMainMenu,
    QuitNow,

    VideoAdditionalLightDown,
    VideoAdditionalLightUp,

    QuitWithoutSaving,
    ReplayStageCaveStart,
    ReplayStageStakes,
    ReplayStageAuditorium,
    ReplayStageCaveTransition,
    ReplayStageUnderworld,
    ReplayStageAbyss
  }

  public enum ActionKeySet
  {
    None,
    MoveForward,
    MoveBackward,
    StrafeLeft,
    StrafeRight,
    Deceleration,
    Crouch,
    Jump,
    InteractAndPushObjetcs,
    PullObjects,
    OpenInventory,
    OpenItems,
    OpenNotes,
    OpenRelics
  }

  /// <summary>
  /// Outcome left on externalMessage; it is set by Play, quit, replay and resume actions, and
  /// cleared by ResetExternalMessage or on entering Off.
  /// </summary>
  public enum ExternalMessage
  {
    None,
    Play,
    ReplayStageCaveStart,
    ReplayStageStakes,
    ReplayStageAuditorium,
    ReplayStageCaveTransition,
    ReplayStageUnderworld,
    ReplayStageAbyss,
    QuitGame,
    ResumeGame,
    ExitToMainMenu
  }

  /// <summary>
  /// Lifecycle: Off, FadeOn, Idle, then any number of ChangeFadeOff and ChangeFadeOn pairs back to
  /// Idle, and finally FadeOff back to Off.
  /// </summary>
  public enum State
  {
    Off,
    FadeOn,
    Idle,
    ChangeFadeOff,
    ChangeFadeOn,
    FadeOff
  }

  public Controls controls;
  public Section[] sections;
  public Additional[] additionals;
  public State state = State.Off;
  /// <summary>
  /// Local position of the first enabled option in every section; UpdateOptions stacks the rest
  /// from here.
  /// </summary>
  public Vector3 optionsLocalPositionStart = new Vector3();
  public Vector3 optionsOffset = new Vector3();
  public Sound soundOptionSelect;
  public Sound soundOptionEnter;
  public Sound soundSectionBack;
  public Sound soundSetKey;
  /// <summary>
  /// Section to open when Settings.Load fails on FadeOn; only used when it is above 0 and a valid
  /// index.
  /// </summary>
  public int ifNoSettingsStartOnSection = -1;
  public float sectionsFadeOnDuration = 0.5f;
  public float sectionChangeFadeOffDuration = 0.25f;
  public float sectionChangeFadeOnDuration = 0.25f;
  public float sectionsFadeOff = 1f;
  public float optionsOpacy = 0.5f;
  public float optionsImportantOpacy = 0.75f;
  public float optionSelectedOpacy = 1f;

  /// <summary>
  /// Shared timer for every fade state: StartTimer resets it, UpdateTimer advances it, and
  /// SetOpacyFromTimeCurrent turns it into an opacy factor.
  /// </summary>
  public float timeCurrent;
  public float timeDurationCurrent;
  public int currentSection;
  /// <summary>
  /// Target of a pending section change; it becomes currentSection on entering ChangeFadeOn,
  /// halfway through the transition.
  /// </summary>
  public int nextSection;
  public ExternalMessage externalMessage;

  public Settings.Controls.KeyCodeReferences actionKeySetCurrent;


  private void Start()
  {
    SetState(State.Off);
  }

  /// <summary>
  /// Layout runs before the state switch on every frame, in every state including Off.
  /// </summary>
  private void Update()
  {
    UpdateOptions();

    switch (state)
    {
      case State.Off:
        {
        }

        break;

      case State.FadeOn:
        {
          // Fade in: factor rises from 0 to 1 over sectionsFadeOnDuration.
          SetOpacyFromTimeCurrent(true);

          if (UpdateTimer() == true)
          {
            SetState(State.Idle);
          }
        }

        break;

      case State.Idle:
        {
          SetOpacy(1);

          // A non-None settingKey means a rebind is waiting, and while it waits all menu
          // navigation is ignored.
          Settings settings = Settings.Get();

          if (settings != null && settings.controls.settingKey != Settings.Controls.KeyCodeReferences.None)
          {
            Settings.Controls settingsControls = settings.controls;

            // Escape cancels the rebind; it is not among newKeyCandidates, so it can never be
            // bound itself.
            if (Input.GetKeyDown(KeyCode.Escape) == true)
            {
              settingsControls.settingKey = Settings.Controls.KeyCodeReferences.None;
              AudioManager.PlaySound(soundSectionBack);
            }
            else
            {
              KeyCode keyCode = GetNewKey();

              if (keyCode != KeyCode.None)
              {
                // If SetKey returns false the rebind stays pending and the next key press is
                // tried.
                if (settingsControls.SetKey(keyCode) == true)
                {
                  settingsControls.settingKey = Settings.Controls.KeyCodeReferences.None;
                  AudioManager.PlaySound(soundSetKey);
                }
              }
            }
          }
          else
          {
            if (controls.enter.KeyDown() == true)
            {
              OptionActions(MenuOption.Actions.Enter);
            }
            else if (controls.left.KeyDown() == true)
            {
              OptionActions(MenuOption.Actions.Left);
            }
            else if (controls.right.KeyDown() == true)
            {
              OptionActions(MenuOption.Actions.Right);
            }
            else if (controls.back.KeyDown() == true)
            {
              OptionBack();
            }
            else if (controls.up.KeyDown() == true)
            {
              OptionUp();
            }
            else if (controls.down.KeyDown() == true)
            {
              OptionDown();
            }
          }
        }

        break;

      case State.ChangeFadeOff:
        {
          // First half of a section change: the current section fades out before ChangeFadeOn
          // swaps to nextSection.
          SetOpacyFromTimeCurrent(false);

          if (UpdateTimer() == true)
          {
            SetState(State.ChangeFadeOn);
          }
        }

        break;

      case State.ChangeFadeOn:
        {
          SetOpacyFromTimeCurrent(true);

          if (UpdateTimer() == true)
          {
            SetState(State.Idle);
          }
        }

        break;

      case State.FadeOff:
        {
          SetOpacyFromTimeCurrent(false);

          if (UpdateTimer() == true)
          {
            SetState(State.Off);
          }
        }

        break;
    }
  }

  /// <summary>
  /// Entry actions run before state is assigned, so anything they call still sees the previous
  /// state; SetOpacy in the FadeOn entry therefore uses the old state to pick the factor for
  /// additionals.
  /// </summary>
  private void SetState(State newState)
  {
    switch (newState)
    {
      case State.Off:
        {
          // Entering Off clears any pending external message, including on ExitToMainMenu and
          // QuitNow.
          ResetExternalMessage();
        }

        break;

      case State.FadeOn:
        {
          if (Settings.Load() == false)
          {
            if (ifNoSettingsStartOnSection > 0 && ifNoSettingsStartOnSection < sections.Length)
            {
              currentSection = ifNoSettingsStartOnSection;
            }
          }

          // Starts fully transparent so the fade-in begins from nothing.
          SetOpacy(0f);
          StartTimer(sectionsFadeOnDuration);
        }

        break;

      case State.Idle:
        {
          SetOpacy(1f);
        }

        break;

      case State.ChangeFadeOff:
        {
          StartTimer(sectionChangeFadeOffDuration);
        }

        break;

      case State.ChangeFadeOn:
        {
          // The swap happens between the two halves of the change, so the old section is hidden
          // when the new one starts fading in with its selection reset.
          currentSection = nextSection;
          sections[currentSection].ResetCurrentOption();

          StartTimer(sectionChangeFadeOnDuration);
        }

        break;

      case State.FadeOff:
        {
          StartTimer(sectionsFadeOff);
        }

        break;
    }

    state = newState;
  }

  /// <summary>
  /// Stacks enabled options from optionsLocalPositionStart, with each step scaled by the height
  /// scale of the option just placed. Example: offset (0,-1,0), scales 1 then 0.5: first at start,
  /// second at start + (0,-1,0), the next one half a step below that. Disabled options take no
  /// slot.
  /// </summary>
  private void UpdateOptions()
  {
    foreach (Section section in sections)
    {
      Vector3 positionOffset = V3.Set(optionsLocalPositionStart);

      foreach (MenuOption option in section.options)
      {
        if (option.on == true)
        {
          option.transform.localPosition = V3.Set(positionOffset);
          positionOffset = V3.Add(positionOffset, optionsOffset * option.transform.lossyScale.y);
        }
      }
    }
  }

  private void StartTimer(float newDuration)
  {
    timeCurrent = 0f;
    timeDurationCurrent = newDuration;
  }

  /// <summary>
  /// Advances by frame time, clamps at the duration so the factor never passes 1, and reports
  /// completion. With duration 0.5 and 0.2 per frame: 0.2, 0.4, then 0.6 clamped to 0.5, which
  /// returns true.
  /// </summary>
  private bool UpdateTimer()
  {
    timeCurrent += Time.deltaTime;

    if (timeCurrent > timeDurationCurrent)
    {
      timeCurrent = timeDurationCurrent;
    }

    return timeCurrent >= timeDurationCurrent;
  }

  /// <summary>
  /// positive gives a factor rising from 0 to 1, otherwise falling from 1 to 0.
  /// </summary>
  private void SetOpacyFromTimeCurrent(bool positive)
  {
    float factor = timeCurrent / timeDurationCurrent;

    if (positive == true)
    {
      SetOpacy(factor);
    }
    else
    {
      SetOpacy(1 - factor);
    }
  }

  /// <summary>
  /// Picks the option's action for the pressed direction, applies it and plays the enter sound for
  /// every action, including None.
  /// </summary>
  private void OptionActions(MenuOption.Actions action)
  {
    MenuOption option = sections[currentSection].GetCurrentOption();

    Menu.Action menuAction;

    switch (action)
    {
      case MenuOption.Actions.Enter:
        {
          menuAction = option.actionEnter;
        }

        break;

      case MenuOption.Actions.Left:
        {
          menuAction = option.actionLeft;
        }

        break;

      // Any direction other than Enter or Left is treated as Right.
      default:
        {
          menuAction = option.actionRight;
        }

        break;
    }

    Settings settings = Settings.Get();
    
    Settings.Controls settingsControls = settings.controls;
    Settings.GeneralVideo settingsGeneralVideo = settings.generalVideo;
    Settings.GeneralAudio settingsGeneralAudio = settings.generalAudio;

    AudioManager.PlaySound(soundOptionEnter);

    switch (menuAction)
    {
      case Menu.Action.Play:
        {
          // With a loadable record save and a valid target section, Play opens that section
          // instead of starting; otherwise settings are saved and the menu fades out with Play.
          if (RecordSaves.Load() != null && CheckSection(option.actionEnterSection) == true)
          {
            GoToSection(option.actionEnterSection);
          }
          else
          {
            Settings.Save();

            externalMessage = ExternalMessage.Play;
            SetState(State.FadeOff);
          }
        }

        break;

      case Menu.Action.GoToSection:
        {
          // Section changes only react to Enter; Left and Right on such an option do nothing
          // beyond the sound.
          if (action == MenuOption.Actions.Enter)
          {
            GoToSection(option.actionEnterSection);
          }
        }

        break;

      case Menu.Action.Quit:
        {
          Settings.Save();

          externalMessage = ExternalMessage.QuitGame;
          SetState(State.FadeOff);
        }

        break;

      case Menu.Action.MouseSpeedDown:
        {
          // Steps down only while above mouseSpeedIncrementMin, then clamps to mouseSpeedMin.
          if (settingsControls.mouseSpeed > settingsControls.mouseSpeedIncrementMin)
          {
            settingsControls.mouseSpeed -= settingsControls.mouseSpeedIncrement;

            if (settingsControls.mouseSpeed < settingsControls.mouseSpeedMin)
            {
              settingsControls.mouseSpeed = settingsControls.mouseSpeedMin;
            }
          }
        }

        break;

      case Menu.Action.MouseSpeedUp:
        {
          // Steps up by the increment and clamps to mouseSpeedMax, so an increment that would
          // overshoot lands exactly on the maximum.
          if (settingsControls.mouseSpeed < settingsControls.mouseSpeedMax)
          {
            settingsControls.mouseSpeed += settingsControls.mouseSpeedIncrement;

            if (settingsControls.mouseSpeed > settingsControls.mouseSpeedMax)
            {
              settingsControls.mouseSpeed = settingsControls.mouseSpeedMax;
            }
          }
        }

        break;

      case Menu.Action.MouseInvertedToggle:
        {
          settingsControls.mouseInverted = !settingsControls.mouseInverted;
        }

        break;

      case Menu.Action.KeySetMoveForward:
        {
          // Only marks which binding is waiting; the next key is captured in Idle through
          // GetNewKey.
          SetKey(Settings.Controls.KeyCodeReferences.MoveForward);
        }

        break;

      case Menu.Action.KeySetMoveBackward:
        {
          SetKey(Settings.Controls.KeyCodeReferences.MoveBackward);
        }

        break;

      case Menu.Action.KeySetStrafeLeft:
        {
          SetKey(Settings.Controls.KeyCodeReferences.MoveLeft);
        }

        break;

      case Menu.Action.KeySetStrafeRight:
        {
          SetKey(Settings.Controls.KeyCodeReferences.MoveRight);
        }

        break;

      case Menu.Action.KeySetDeceleration:
        {
          SetKey(Settings.Controls.KeyCodeReferences.Deceleration);
        }

        break;

      case Menu.Action.KeySetCrouch:
        {
          SetKey(Settings.Controls.KeyCodeReferences.Crouch);
        }

        break;

      case Menu.Action.KeySetJump:
        {
          SetKey(Settings.Controls.KeyCodeReferences.Jump);
        }

        break;

      case Menu.Action.KeySetInteractAndPushObjetcs:
        {
          SetKey(Settings.Controls.KeyCodeReferences.InteractAndPushObjetcs);
        }

        break;

      case Menu.Action.KeySetPullObjects:
        {
          SetKey(Settings.Controls.KeyCodeReferences.PullObjects);
        }

        break;

      case Menu.Action.KeySetOpenInventory:
        {
          SetKey(Settings.Controls.KeyCodeReferences.OpenInventory);
        }

        break;

      case Menu.Action.VideoGammaCorrectionDown:
        {
          // Brightness, additional light and volume all stay in 0 to 1: a step past either end is
          // clamped. Example: volume 0.95 plus increment 0.1 gives 1.05, set back to 1.
          if (settingsGeneralVideo.brightness > 0f)
          {
            settingsGeneralVideo.brightness -= settingsGeneralVideo.brightnessIncrement;

            if (settingsGeneralVideo.brightness < 0f)
            {
              settingsGeneralVideo.brightness = 0f;
            }
          }
        }

        break;

      case Menu.Action.VideoAdditionalLightDown:
        {
          if (settingsGeneralVideo.additionalLight > 0f)
          {
            settingsGeneralVideo.additionalLight -= settingsGeneralVideo.additionalLightIncrement;

            if (settingsGeneralVideo.additionalLight < 0f)
            {
              settingsGeneralVideo.additionalLight = 0f;
            }
          }
        }

        break;

      case Menu.Action.VideoGammaCorrectionUp:
        {
          if (settingsGeneralVideo.brightness < 1f)
          {
            settingsGeneralVideo.brightness += settingsGeneralVideo.brightnessIncrement;

            if (settingsGeneralVideo.brightness > 1f)
            {
              settingsGeneralVideo.brightness = 1f;
            }
          }
        }

        break;

      case Menu.Action.VideoAdditionalLightUp:
        {
          if (settingsGeneralVideo.additionalLight < 1f)
          {
            settingsGeneralVideo.additionalLight += settingsGeneralVideo.additionalLightIncrement;

            if (settingsGeneralVideo.additionalLight > 1f)
            {
              settingsGeneralVideo.additionalLight = 1f;
            }
          }
        }

        break;

      case Menu.Action.AudioVolumeDown:
        {
          if (settingsGeneralAudio.volume > 0f)
          {
            settingsGeneralAudio.volume -= settingsGeneralAudio.volumeIncrement;

            if (settingsGeneralAudio.volume < 0f)
            {
              settingsGeneralAudio.volume = 0f;
            }
          }
        }

        break;

      case Menu.Action.AudioVolumeUp:
        {
          if (settingsGeneralAudio.volume < 1f)
          {
            settingsGeneralAudio.volume += settingsGeneralAudio.volumeIncrement;

            if (settingsGeneralAudio.volume > 1f)
            {
              settingsGeneralAudio.volume = 1f;
            }
          }
        }

        break;

      case Menu.Action.ChangeLanguage:
        {
          // Stores the chosen language and then moves to the option's section on Enter only.
          if (action == MenuOption.Actions.Enter)
          {
            settings.language = option.actionEnterLanguage;
            GoToSection(option.actionEnterSection);
          }
        }

        break;

      case Menu.Action.ResumeGame:
        {
          // Only sets the ResumeGame message; the state is not changed here.
          ResumeGame();
        }

        break;

      case Menu.Action.ExitToMainMenu:
        {
          // Saves, hands the plot to LevelManager and drops straight to Off without a fade, which
          // also clears externalMessage.
          Settings.Save();

          LevelManager.MakePlot(global::Action.Plot.ExitToMainMenu);
          SetState(State.Off);
        }

        break;

      case Menu.Action.QuitNow:
        {
          Settings.Save();

          LevelManager.MakePlot(global::Action.Plot.QuitGame);
          SetState(State.Off);
        }

        break;

      case Menu.Action.QuitWithoutSaving:
        {
          // Sets the quit message and fades out without calling Settings.Save.
          externalMessage = ExternalMessage.QuitGame;
          SetState(State.FadeOff);
        }

        break;

      case Menu.Action.ReplayStageCaveStart:
      case Menu.Action.ReplayStageStakes:
      case Menu.Action.ReplayStageAuditorium:
      case Menu.Action.ReplayStageCaveTransition:
      case Menu.Action.ReplayStageUnderworld:
      case Menu.Action.ReplayStageAbyss:
        {
          externalMessage = ExternalMessage.None;

          // Maps each replay action to the matching external message.
          switch (menuAction)
          {
            case Menu.Action.ReplayStageCaveStart:
              {
                externalMessage = ExternalMessage.ReplayStageCaveStart;
              }

              break;

            case Menu.Action.ReplayStageStakes:
              {
                externalMessage = ExternalMessage.ReplayStageStakes;
              }

              break;

            case Menu.Action.ReplayStageAuditorium:
              {
                externalMessage = ExternalMessage.ReplayStageAuditorium;
              }

              break;

            case Menu.Action.ReplayStageCaveTransition:
              {
                externalMessage = ExternalMessage.ReplayStageCaveTransition;
              }

              break;

            case Menu.Action.ReplayStageUnderworld:
              {
                externalMessage = ExternalMessage.ReplayStageUnderworld;
              }

              break;

            case Menu.Action.ReplayStageAbyss:
              {
                externalMessage = ExternalMessage.ReplayStageAbyss;
              }

              break;
          }

          // The fade and save happen only when a message was set.
          if (externalMessage != ExternalMessage.None)
          {
            Settings.Save();
            SetState(State.FadeOff);
          }
        }

        break;
    }
  }

  /// <summary>
  /// Negative backSection means the current section has no parent, so back resumes the game.
  /// </summary>
  private void OptionBack()
  {
    AudioManager.PlaySound(soundSectionBack);

    int backSection = sections[currentSection].GetBackSection();

    if (backSection >= 0)
    {
      // Looks up the back section again; it returns the same value already held in backSection.
      GoToSection(sections[currentSection].GetBackSection());
    }
    else
    {
      ResumeGame();
    }
  }

  private void ResumeGame()
  {
    Settings.Save();
    externalMessage = ExternalMessage.ResumeGame;
  }

  private bool CheckSection(int section)
  {
    return section >= 0 && section < sections.Length;
  }

  /// <summary>
  /// Invalid indices are ignored, leaving the menu idle on the current section.
  /// </summary>
  private void GoToSection(int newSection)
  {
    if (CheckSection(newSection) == false)
    {
      return;
    }

    nextSection = newSection;
    SetState(State.ChangeFadeOff);
  }

  private void OptionUp()
  {
    AudioManager.PlaySound(soundOptionSelect);
    sections[currentSection].OptionUp();
  }

  private void OptionDown()
  {
    AudioManager.PlaySound(soundOptionSelect);
    sections[currentSection].OptionDown();
  }

  private void SetKey(Settings.Controls.KeyCodeReferences setKey)
  {
    Settings settings = Settings.Get();

    if (settings != null)
    {
      settings.controls.settingKey = setKey;
    }
  }

  /// <summary>
  /// Keys and mouse buttons accepted for a rebind; when several are pressed in one frame the
  /// earliest in this array wins.
  /// </summary>
  private static readonly KeyCode[] newKeyCandidates = new KeyCode[]
  {
    KeyCode.Backspace,
    KeyCode.Delete,
    KeyCode.Tab,
    KeyCode.Clear,
    KeyCode.Return,
    KeyCode.Pause,
    KeyCode.Space,
    KeyCode.KeypadPeriod,
    KeyCode.KeypadDivide,
    KeyCode.KeypadMultiply,
    KeyCode.KeypadMinus,
    KeyCode.KeypadPlus,
    KeyCode.KeypadEnter,
    KeyCode.KeypadEquals,
    KeyCode.UpArrow,
    KeyCode.DownArrow,
    KeyCode.RightArrow,
    KeyCode.LeftArrow,
    KeyCode.Insert,
    KeyCode.Home,
    KeyCode.End,
    KeyCode.PageUp,
    KeyCode.PageDown,
    KeyCode.Exclaim,
    KeyCode.DoubleQuote,
    KeyCode.Hash,
    KeyCode.Dollar,
    KeyCode.Ampersand,
    KeyCode.Quote,
    KeyCode.LeftParen,
    KeyCode.RightParen,
    KeyCode.Asterisk,
    KeyCode.Plus,
    KeyCode.Comma,
    KeyCode.Minus,
    KeyCode.Period,
    KeyCode.Slash,
    KeyCode.Colon,
    KeyCode.Semicolon,
    KeyCode.Less,
    KeyCode.Equals,
    KeyCode.Greater,
    KeyCode.Question,
    KeyCode.At,
    KeyCode.LeftBracket,
    KeyCode.RightBracket,
    KeyCode.Caret,
    KeyCode.Underscore,
    KeyCode.BackQuote,
    KeyCode.A,
    KeyCode.B,
    KeyCode.C,
    KeyCode.D,
    KeyCode.E,
    KeyCode.F,
    KeyCode.G,
    KeyCode.H,
    KeyCode.I,
    KeyCode.J,
    KeyCode.K,
    KeyCode.L,
    KeyCode.M,
    KeyCode.N,
    KeyCode.O,
    KeyCode.P,
    KeyCode.Q,
    KeyCode.R,
    KeyCode.S,
    KeyCode.T,
    KeyCode.U,
    KeyCode.V,
    KeyCode.W,
    KeyCode.X,
    KeyCode.Y,
    KeyCode.Z,
    KeyCode.RightShift,
    KeyCode.LeftShift,
    KeyCode.RightControl,
    KeyCode.LeftControl,
    KeyCode.RightAlt,
    KeyCode.LeftAlt,
    KeyCode.LeftCommand,
    KeyCode.LeftApple,
    KeyCode.LeftWindows,
    KeyCode.RightCommand,
    KeyCode.RightApple,
    KeyCode.RightWindows,
    KeyCode.AltGr,
    KeyCode.Help,
    KeyCode.Print,
    KeyCode.SysReq,
    KeyCode.Break,
    KeyCode.Menu,
    KeyCode.Mouse0,
    KeyCode.Mouse1,
    KeyCode.Mouse2,
    KeyCode.Mouse3,
    KeyCode.Mouse4,
    KeyCode.Mouse5,
    KeyCode.Mouse6
  };

  /// <summary>
  /// Returns the first candidate pressed down this frame, or None when none is.
  /// </summary>
  private KeyCode GetNewKey()
  {
    foreach (KeyCode candidate in newKeyCandidates)
    {
      if (Input.GetKeyDown(candidate) == true)
      {
        return candidate;
      }
    }

    return KeyCode.None;
  }

  public void Show()
  {
    SetState(State.FadeOn);
  }

  /// <summary>
  /// During section changes the additionals stay at full opacy so only the options fade; sections
  /// other than the current one are forced to 0.
  /// </summary>
  public void SetOpacy(float factor)
  {
    foreach (Additional additional in additionals)
    {
      additional.SetOpacy(state == State.ChangeFadeOff || state == State.ChangeFadeOn ? 1f : factor);
    }

    for (int i = 0; i < sections.Length; i++)
    {
      if (i == currentSection)
      {
        sections[i].SetOpacy(optionsOpacy * factor, optionsImportantOpacy * factor, optionSelectedOpacy * factor);
      }
      else
      {
        sections[i].SetOpacy(0f, 0f, 0f);
      }
    }
  }

  public void ResetExternalMessage()
  {
    externalMessage = ExternalMessage.None;
  }

  /// <summary>
  /// Returns to section 0 and resets its selection; the length check skips this for an empty
  /// sections array.
  /// </summary>
  public void Reset()
  {
    currentSection = 0;

    if (currentSection < sections.Length)
    {
      sections[currentSection].ResetCurrentOption();
    }
  }

  /// <summary>
  /// Shows the menu at once, skipping the fade-in and the settings load done on FadeOn.
  /// </summary>
  public void ShowNow()
  {
    SetState(State.Idle);
  }
  /// <summary>
  /// Hides the menu at once, skipping the fade-out and clearing externalMessage.
  /// </summary>
  public void TurnOffNow()
  {
    SetState(State.Off);
  }
}
