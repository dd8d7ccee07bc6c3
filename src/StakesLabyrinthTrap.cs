/*
 * A labyrinth trap driven by a four-state cycle: Deactivated, Activating, Activated, Deactivating.
 * Activate and Deactivate start a transition only from the matching stable state; SetState fires
 * that state's effect group and plays its clip, and Update leaves each transitional state once the
 * Animation component stops playing. The area checks test the player's character controller
 * against two marker transforms, and the Kind tags the trap for the symbol sequence that
 * StakesLabyrinthTrapManager compares against.
 */
using UnityEngine;

public class StakesLabyrinthTrap : BasicObject
{
    public enum State
    {
        Deactivated,
        Activating,
        Activated,
        Deactivating
    }
    /// <summary>
    /// Sequence01 to Sequence04 each map to one symbol renderer in StakesLabyrinthTrapSequence;
    /// Generic has no symbol.
    /// </summary>
    public enum Kind
    {
        Generic,
        Sequence01,
        Sequence02,
        Sequence03,
        Sequence04
    }

    public Kind kind;
    public State state;

    [Header("Animations")]
    public Animation animator;
    public AnimationClip animationDeactivated;
    public AnimationClip animationActivating;
    public AnimationClip animationActivated;
    public AnimationClip animationDeactivating;

    [Header("Effects")]
    public ActionsGroup whenActivate;
    /// <summary>
    /// Fired before whenActivate when activation is requested with the individual effect, as a
    /// single trap rather than through a group.
    /// </summary>
    public ActionsGroup whenActivateIndividually;
    public ActionsGroup whenActivationEnds;

    public ActionsGroup whenDeactivate;
    public ActionsGroup whenDeactivateIndividually;
    public ActionsGroup whenDeactivationEnds;

    [Header("Areas")]
    public Transform areaOver;
    public Transform areaActivation;

    [Header("Debug")]
    public Renderer debugCurrent;
    public bool testActivation;
    public bool testDeactivation;

    //methods

    void Start()
    {
        StartBase();
    }

    void Update()
    {
        if (!UpdateBase()) return;

        switch (state)
        {
            case State.Deactivated:
                if (testActivation)
                {
                    Activate();
                    testActivation = false;
                }

                break;

            case State.Activating:
                // The activating clip must end for this to advance; a looping clip would keep the
                // trap in Activating.
                if (!animator.isPlaying)
                {
                    SetState(State.Activated);
                }
                break;

            case State.Activated:
                if (testDeactivation)
                {
                    Deactivate();
                    testDeactivation = false;
                }

                break;

            case State.Deactivating:
                if (!animator.isPlaying)
                {
                    SetState(State.Deactivated);
                }
                break;
        }
    }

    /// <summary>
    /// Does not check the current state, so callers must keep to the cycle; state is assigned only
    /// after the effect and clip are started.
    /// </summary>
    private void SetState(State newState)
    {
        switch (newState)
        {
            case State.Deactivated:
                whenDeactivationEnds.Make();
                animator.Play(animationDeactivated.name);
                break;

            case State.Activating:
                whenActivate.Make();
                animator.Play(animationActivating.name);
                break;

            case State.Activated:
                whenActivationEnds.Make();
                animator.Play(animationActivated.name);
                break;

            case State.Deactivating:
                whenDeactivate.Make();
                animator.Play(animationDeactivating.name);
                break;
        }

        this.state = newState;
    }

    public bool Activate(bool useIndividualEffect)
    {
        // Calls made in any other state, including mid-transition, are refused with false.
        if (state != State.Deactivated)
        {
            return false;
        }

        if (useIndividualEffect)
        {
            whenActivateIndividually.Make();
        }

        SetState(State.Activating);

        return true;
    }

    /// <summary>
    /// Single-trap use, so the individual effect is included; StakesLabyrinthTrapGroup calls the
    /// overload with false.
    /// </summary>
    public bool Activate()
    {
        return Activate(true);
    }

    public bool Deactivate(bool useIndividualEffect)
    {
        if (state != State.Activated)
        {
            return false;
        }

        if (useIndividualEffect)
        {
            whenDeactivateIndividually.Make();
        }

        SetState(State.Deactivating);

        return true;
    }

    public bool Deactivate()
    {
        return Deactivate(true);
    }

    public bool IsActivated()
    {
        return state == State.Activated;
    }

    public bool IsDeactivated()
    {
        return state == State.Deactivated;
    }

    public bool CheckInsideArea(PlayerController player)
    {
        // Uses areaOver with the helper's default flags, whereas CheckOverArea passes true and
        // false explicitly; the manager uses this one to tell whether the player is in any trap
        // region at all.
        return SSUtils.CheckAreaWithCharacterController(areaOver, player.controller);
    }

    public bool CheckOverArea(PlayerController player)
    {
        return SSUtils.CheckAreaWithCharacterController(areaOver, player.controller, true, false);
    }

    public bool CheckActivationArea(PlayerController player)
    {
        return SSUtils.CheckAreaWithCharacterController(areaActivation, player.controller, true, false);
    }

    /// <summary>
    /// Shows or hides the optional debug renderer; a null renderer is ignored.
    /// </summary>
    public void DebugCurrent(bool value)
    {
        if (debugCurrent != null)
        {
            debugCurrent.enabled = value;
        }
    }
}
