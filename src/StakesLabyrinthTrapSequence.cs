/*
 * Shows a trap group's symbol sequence by fading one symbol renderer at a time. TurnOn from Off
 * waits waitingToStartShowingSymbolsDuration, then for each entry of list fades its symbol from
 * symbolsOpacyMin up to symbolsOpacyMax during showingSymbolDuration and back down during
 * hidingSymbolDuration. After the last entry it waits and loops, or goes to Off if TurnOff was
 * requested. All symbols are held at the minimum opacity while waiting or off, and timers run on
 * the game-speed delta.
 */
using UnityEngine;

public class StakesLabyrinthTrapSequence : BasicObject
{
    public enum State
    {
        Off,
        WaitingToShowSymbols,
        ShowingSymbol,
        HidingSymbol
    }

    public StakesLabyrinthTrapSequence.State state;

    /// <summary>
    /// Must hold at least one entry before the sequence is turned on, since showing reads
    /// list[itemCurrent]; Generic entries show nothing.
    /// </summary>
    public StakesLabyrinthTrap.Kind[] list;

    //config
    public float symbolsOpacyMin = 0.5f;
    public float symbolsOpacyMax = 1f;
    public float waitingToStartShowingSymbolsDuration = 1f;
    public float showingSymbolDuration = 0.375f;
    public float hidingSymbolDuration = 0.5f;

    public Renderer symbol01;
    public Renderer symbol02;
    public Renderer symbol03;
    public Renderer symbol04;

    public Shooter.Group effectWhenShow;
    public Shooter.Group effectWhenShowFromOff;
    public Shooter.Group effectWhenShowSymbol;
    public Shooter.Group effectWhenHide;

    //current
    public bool turnOff;
    /// <summary>
    /// Index into list of the symbol being shown or hidden.
    /// </summary>
    public int itemCurrent;
    public float timeCurrent;
    public float durationCurrent;

    public bool initialized;

    //for debugging
    public bool testTurnOn;
    public bool testTurnOff;

    //methods

    void Start()
    {
        StartBase();

        // Skipped when initialized is already true, so an existing state is not forced back to
        // Off.
        if (!initialized)
        {
            SetState(State.Off);
            initialized = true;
        }
    }

    void Update()
    {
        if (!UpdateBase()) return;

        switch (state)
        {
            case State.Off:
                if (testTurnOn)
                {
                    TurnOn();
                    testTurnOn = false;
                }
                else
                {
                    // Reapplied every frame so all symbols stay at minimum opacity while off.
                    ModifyAllSymbolsRendererToMin();
                }
                break;

            case State.WaitingToShowSymbols:
                if (UpdateTime())
                {
                    TurnOnNow();
                }
                else
                {
                    ModifyAllSymbolsRendererToMin();
                }
                break;

            case State.ShowingSymbol:
                // The debug turn-off, like TurnOff, only sets the deferred request.
                if (testTurnOff)
                {
                    TurnOff();
                    testTurnOff = false;
                }
                else if (UpdateTime())
                {
                    // On the frame the timer completes, the state changes instead of writing
                    // opacity, so the ramp formula is never evaluated past the end of its
                    // duration.
                    SetState(State.HidingSymbol);
                }
                else
                {
                    // Example: with min 0.5, max 1 and duration 0.375, at 0.1875 seconds the
                    // opacity is 0.5 + 0.5 * 0.5 = 0.75.
                    ModifyCurrentSymbolRenderer(symbolsOpacyMin + (timeCurrent / durationCurrent) * (symbolsOpacyMax - symbolsOpacyMin));
                }
                break;

            case State.HidingSymbol:
                if (testTurnOff)
                {
                    TurnOff();
                    testTurnOff = false;
                }
                else if (UpdateTime())
                {
                    // Example: a list of three entries shows indices 0, 1 and 2, then this reaches
                    // 3 and the run ends.
                    itemCurrent++;
                    if (itemCurrent >= list.Length)
                    {
                        if (turnOff)
                        {
                            TurnOffNow();
                        }
                        else
                        {
                            // With no pending turn-off, the run repeats after the waiting delay,
                            // and TurnOnNow restarts it at entry 0.
                            SetState(State.WaitingToShowSymbols);
                        }
                    }
                    else
                    {
                        SetState(State.ShowingSymbol);
                    }
                }
                else
                {
                    // Mirror of the showing ramp, going from max down to min.
                    ModifyCurrentSymbolRenderer(symbolsOpacyMax - (timeCurrent / durationCurrent) * (symbolsOpacyMax - symbolsOpacyMin));
                }
                break;
        }
    }

    private void SetState(State newState)
    {
        switch (newState)
        {
            case State.Off:
                ModifyAllSymbolsRendererToMin();
                break;

            case State.WaitingToShowSymbols:
                ModifyAllSymbolsRendererToMin();

                StartTimer(waitingToStartShowingSymbolsDuration);
                break;

            case State.ShowingSymbol:
                // Fires once for each symbol shown, at the start of its ramp.
                effectWhenShowSymbol.Shoot();
                ModifyCurrentSymbolRenderer(symbolsOpacyMin);

                StartTimer(showingSymbolDuration);
                break;

            case State.HidingSymbol:
                ModifyCurrentSymbolRenderer(symbolsOpacyMax);

                StartTimer(hidingSymbolDuration);
                break;
        }

        this.state = newState;
    }

    private void StartTimer(float newDuration)
    {
        timeCurrent = 0;
        durationCurrent = newDuration;
    }

    /// <summary>
    /// Returns true once the accumulated time reaches the duration; a duration of 0 completes on
    /// the first update.
    /// </summary>
    private bool UpdateTime()
    {
        timeCurrent += GameController.GetDTWithGameSpeed();
        return timeCurrent >= durationCurrent;
    }

    private void ModifySymbolRenderer(StakesLabyrinthTrap.Kind kind, float opacy)
    {
        Renderer renderer;

        switch (kind)
        {
            case StakesLabyrinthTrap.Kind.Sequence01:
                renderer = symbol01;
                break;

            case StakesLabyrinthTrap.Kind.Sequence02:
                renderer = symbol02;
                break;

            case StakesLabyrinthTrap.Kind.Sequence03:
                renderer = symbol03;
                break;

            case StakesLabyrinthTrap.Kind.Sequence04:
                renderer = symbol04;
                break;

            default:
                // Generic and any other kind have no symbol renderer, so nothing changes.
                return;
        }

        Renderers.SetRenderersOpacy(renderer, opacy);
    }

    private void ModifyCurrentSymbolRenderer(float opacy)
    {
        ModifySymbolRenderer(list[itemCurrent], opacy);
    }

    private void ModifyAllSymbolsRenderer(float opacy)
    {
        ModifySymbolRenderer(StakesLabyrinthTrap.Kind.Sequence01, opacy);
        ModifySymbolRenderer(StakesLabyrinthTrap.Kind.Sequence02, opacy);
        ModifySymbolRenderer(StakesLabyrinthTrap.Kind.Sequence03, opacy);
        ModifySymbolRenderer(StakesLabyrinthTrap.Kind.Sequence04, opacy);
    }

    private void ModifyAllSymbolsRendererToMin()
    {
        ModifyAllSymbolsRenderer(symbolsOpacyMin);
    }

    //public methods

    public void TurnOn()
    {
        itemCurrent = 0;
        // A turn-off still pending from before is dropped, so the sequence loops again.
        turnOff = false;

        // From Off there is a waiting delay first; in any other state the display jumps straight
        // to the first symbol and fires a different effect group.
        if (state == State.Off)
        {
            effectWhenShowFromOff.Shoot();
            SetState(State.WaitingToShowSymbols);
        }
        else
        {
            effectWhenShow.Shoot();
            SetState(State.ShowingSymbol);
        }
    }

    /// <summary>
    /// Skips the waiting delay and starts at entry 0; Update calls it when the waiting timer ends.
    /// </summary>
    public void TurnOnNow()
    {
        itemCurrent = 0;
        SetState(State.ShowingSymbol);
    }

    public void TurnOff()
    {
        turnOff = true;
    }

    /// <summary>
    /// Switches to Off at once and also clears the pending request.
    /// </summary>
    public void TurnOffNow()
    {
        turnOff = false;
        effectWhenHide.Shoot();
        SetState(State.Off);
    }
}
