/*
 * Turns a set of torches on or off, either all at once or one by one with a delay between each.
 * The set is specificTorches when that array has entries, otherwise every StakesTorch below this
 * object. In sequence mode StartSequence takes a snapshot of the set and switches the first torch,
 * then Update counts down sequenceDelay before each next one, using the game-speed delta when
 * sequenceDelayUseGameSpeed is set.
 */
using UnityEngine;

public class StakesTorchGroup : BasicObject
{
    public bool turnOnAtStart;
    public Shooter.Group whenTurnTorchesOn;

    public bool initialized;

    //for debugging
    public bool testTurnOnTorches;
    public StakesTorch[] specificTorches;

    //aux configuration vars
    public bool useSequence;
    public float sequenceDelay = 0.5f;
    public bool sequenceCurrentTurnOn = true;
    public bool sequenceDelayUseGameSpeed = true;

    //aux vars
    public StakesTorch[] sequenceCurrentTorches;
    public int sequenceCurrentTorchIndex;
    /// <summary>
    /// Time left before the next torch; 0 or below means no step is pending.
    /// </summary>
    public float sequenceDelayTimeCurrent;

    //methods

    void Start()
    {
        StartBase();
        if (!initialized)
        {
            if (turnOnAtStart)
            {
                TurnOnTorches();
                turnOnAtStart = false;
            }
            initialized = true;
        }
    }

    void Update()
    {
        if (!UpdateBase()) return;

        if (sequenceDelayTimeCurrent > 0)
        {
            // At most one torch advances per frame; any overshoot past zero is carried into the
            // next delay by SetNewSequence.
            sequenceDelayTimeCurrent -= GameController.GetDT(sequenceDelayUseGameSpeed);
            if (sequenceDelayTimeCurrent <= 0)
            {
                ContinueSequence();
            }
        }

        if (testTurnOnTorches)
        {
            TurnOnTorches();
            testTurnOnTorches = false;
        }
    }

    private StakesTorch[] GetTorches()
    {
        // The fallback includes inactive children.
        if (specificTorches.Length > 0)
        {
            return specificTorches;
        }

        return GetComponentsInChildren<StakesTorch>(true);
    }

    private void StartSequence(bool turnOn)
    {
        sequenceCurrentTorchIndex = 0;
        sequenceDelayTimeCurrent = 0;
        sequenceCurrentTurnOn = turnOn;
        // A snapshot, so changes to the torch set during a run are not seen; calling this mid-run
        // restarts from the first torch.
        sequenceCurrentTorches = GetTorches();
        SetNewSequence();
    }

    private void StopSequence()
    {
        sequenceDelayTimeCurrent = 0;
    }

    private void ContinueSequence()
    {
        sequenceCurrentTorchIndex++;
        SetNewSequence();
    }

    private void SetNewSequence()
    {
        if (sequenceCurrentTorchIndex < sequenceCurrentTorches.Length)
        {
            if (sequenceCurrentTurnOn)
            {
                // The no-argument TurnOn, so each torch in a sequence also fires its individual
                // effect.
                sequenceCurrentTorches[sequenceCurrentTorchIndex].TurnOn();
            }
            else
            {
                sequenceCurrentTorches[sequenceCurrentTorchIndex].TurnOff();
            }

            // Fired for every torch switched in sequence, when turning off as well as on.
            whenTurnTorchesOn.Shoot();

            if (sequenceCurrentTorchIndex < sequenceCurrentTorches.Length - 1)
            {
                // Adds the delay until the timer is positive so the last frame's overshoot carries
                // over; example: with delay 0.5, a timer at -0.1 becomes 0.4. sequenceDelay must
                // be positive for this loop to end.
                while (sequenceDelayTimeCurrent <= 0)
                {
                    sequenceDelayTimeCurrent += sequenceDelay;
                }
                return;
            }
        }

        // Reached after the last torch or with an empty set; clearing the timer stops Update from
        // advancing.
        StopSequence();
    }

    public void TurnOnTorches()
    {
        if (useSequence)
        {
            StartSequence(true);
        }
        else
        {
            // All at once: torches skip their individual effects and the group effect fires once,
            // while TurnOffTorches fires none.
            StakesTorch[] children = GetTorches();
            foreach (StakesTorch child in children)
            {
                child.TurnOn(false);
            }
            whenTurnTorchesOn.Shoot();
        }
    }

    public void TurnOffTorches()
    {
        if (useSequence)
        {
            StartSequence(false);
        }
        else
        {
            StakesTorch[] children = GetTorches();
            foreach (StakesTorch child in children)
            {
                child.TurnOff();
            }
        }
    }
}
