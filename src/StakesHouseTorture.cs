/*
 * Tracks whether a torture device is on and plays out a fixed list of activation steps. TurnOn
 * fires its group and marks the device on; each Activate call fires the next step and drops it,
 * and the device marks itself off once the list is used up.
 */
using UnityEngine;

public class StakesHouseTorture : BasicObject
{
    public bool on;

    public Shooter.Group whenTurnOn;

    public Shooter[] activationSteps;

    public bool initialized;

    //for debugging
    public bool testActivation;

    //methods

    void Start()
    {
        StartBase();
    }

    void Update()
    {
        if (!UpdateBase()) return;
    }

    public void TurnOn()
    {
        whenTurnOn.Shoot();

        on = true;
    }

    public void Activate()
    {
        // Once the list is empty, further calls do nothing.
        if (activationSteps.Length <= 0)
        {
            return;
        }

        activationSteps[0].Shoot();

        //remove first
        Shooter[] newActivationSteps = new Shooter[activationSteps.Length - 1];
        // Copies the remaining steps down by one into a fresh array, then copies them again into
        // activationSteps. Example: with steps A, B, C, one call fires A and leaves B, C.
        for (int i = 0; i < newActivationSteps.Length; i++)
        {
            newActivationSteps[i] = activationSteps[i + 1];
        }

        activationSteps = new Shooter[newActivationSteps.Length];
        for (int i = 0; i < activationSteps.Length; i++)
        {
            activationSteps[i] = newActivationSteps[i];
        }

        // Continuing the example, the third call empties the list and sets on to false, which
        // StakesHouseTortureReference polls for.
        if (activationSteps.Length <= 0)
        {
            on = false;
        }
    }
}
