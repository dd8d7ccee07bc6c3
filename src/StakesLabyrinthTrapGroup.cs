/*
 * Controls a set of child traps together and holds the symbol sequences that
 * StakesLabyrinthTrapManager reads for this group. Activate starts every child trap without
 * individual effects; when auto-deactivation is on, Update waits until all traps report Activated,
 * counts timeToDeactivateAfterActivated seconds, then deactivates them all. The sequence index
 * chooses which StakesLabyrinthTrapSequence is shown and whose kind list is checked.
 */
using UnityEngine;

public class StakesLabyrinthTrapGroup : BasicObject
{
    public StakesLabyrinthTrapSequence[] sequences;
    public int sequenceCurrentIndex;

    public Shooter.Group whenActivate;
    public Shooter.Group whenDeactivate;

    public bool deactivateAfterActivation = false;
    public float timeToDeactivateAfterActivated = 1;
    /// <summary>
    /// Seconds spent with all traps activated; reset to 0 whenever any trap is not.
    /// </summary>
    public float timeToDeactivateAfterActivatedCurrent;

    //for debugging:
    public bool testActivate;
    public bool testDeactivate;

    //methods

    void Start()
    {
        StartBase();
    }

    void Update()
    {
        if (!UpdateBase()) return;

        if (testActivate)
        {
            Activate();
            testActivate = false;
        }

        if (testDeactivate)
        {
            Deactivate();
            testDeactivate = false;
        }

        if (deactivateAfterActivation)
        {
            // With no child traps this stays true, so the timer still runs.
            bool all = true;
            StakesLabyrinthTrap[] traps = GetTraps();
            foreach (StakesLabyrinthTrap trap in traps)
            {
                if (!trap.IsActivated())
                {
                    all = false;
                    break;
                }
            }

            if (all)
            {
                timeToDeactivateAfterActivatedCurrent += GameController.GetDTWithGameSpeed();
                if (timeToDeactivateAfterActivatedCurrent >= timeToDeactivateAfterActivated)
                {
                    // The traps move to Deactivating, so on the next frame the all-activated test
                    // fails and the timer resets.
                    Deactivate();
                }
            }
            else
            {
                timeToDeactivateAfterActivatedCurrent = 0;
            }
        }
    }

    private void SetTrapsState(bool on)
    {
        StakesLabyrinthTrap[] children = GetTraps();
        foreach (StakesLabyrinthTrap child in children)
        {
            if (on)
            {
                // A trap not in the required stable state refuses the call, so a trap still
                // mid-transition carries on with its own animation.
                child.Activate(false);
            }
            else
            {
                child.Deactivate(false);
            }
        }
    }

    public StakesLabyrinthTrap[] GetTraps()
    {
        // Includes inactive children, and the array is rebuilt on every call.
        return GetComponentsInChildren<StakesLabyrinthTrap>(true);
    }

    /// <summary>
    /// Example: Activate(true, true) with a 1 second delay fires whenActivate, and about one second
    /// after the last trap finishes activating the group deactivates itself.
    /// </summary>
    public void Activate(bool newDeactivateAfterActivation, bool dropEffect)
    {
        deactivateAfterActivation = newDeactivateAfterActivation;

        if (dropEffect)
        {
            whenActivate.Shoot();
        }
        timeToDeactivateAfterActivatedCurrent = 0;

        SetTrapsState(true);
    }

    public void Activate()
    {
        Activate(true, true);
    }

    public void Deactivate(bool dropEffect)
    {
        if (dropEffect)
        {
            whenDeactivate.Shoot();
        }

        SetTrapsState(false);
    }

    public void Deactivate()
    {
        Deactivate(true);
    }

    public void SetCurrentSequenceIndex(int newSequenceIndex)
    {
        this.sequenceCurrentIndex = newSequenceIndex;
    }

    public StakesLabyrinthTrap.Kind[] GetCurrentSequenceList()
    {
        // Only the upper bound is checked; an index past the end gives null, which the manager
        // treats as having no sequence.
        if (sequenceCurrentIndex >= sequences.Length)
        {
            return null;
        }

        return sequences[sequenceCurrentIndex].list;
    }

    /// <summary>
    /// Out-of-range indices are ignored.
    /// </summary>
    public void TurnOnSequence()
    {
        if (sequenceCurrentIndex >= sequences.Length)
        {
            return;
        }

        sequences[sequenceCurrentIndex].TurnOn();
    }

    public void TurnOffSequence()
    {
        if (sequenceCurrentIndex >= sequences.Length)
        {
            return;
        }

        sequences[sequenceCurrentIndex].TurnOff();
    }
}
