/*
 * Links a switch and a StakesHouseTorture to two sets of renderers: turning on starts the torture,
 * shows renderersOn and hides renderersOff. Each frame, while the switch is on and the torture has
 * gone off because its steps ran out, it swaps the renderers back and clears the switch.
 */
using UnityEngine;

public class StakesHouseTortureReference : BasicObject
{
    //configuration

    public Switch state;
    public StakesHouseTorture torture;

    public Renderer[] renderersOn;
    public Renderer[] renderersOff;

    //auxiliary vars

    public bool initialized;

    //for debugging
    public bool testTurnOn;

    //methods

    void Start()
    {
        StartBase();
    }

    void Update()
    {
        if (!UpdateBase()) return;

        if (state.on)
        {
            if (torture != null)
            {
                // Because this is polled, the visual reset can lag the torture by up to one frame.
                if (!torture.on)
                {
                    TurnOff();
                }
            }
        }

        if (testTurnOn)
        {
            TurnOn();
            testTurnOn = false;
        }
    }

    public void TurnOn()
    {
        // Must come before state.on is set, or the next Update would see an on switch with the
        // torture off and undo the turn-on; torture must be assigned, since it is used here
        // without a null check.
        torture.TurnOn();

        foreach (Renderer renderer in renderersOn)
        {
            renderer.enabled = true;
        }
        foreach (Renderer renderer in renderersOff)
        {
            renderer.enabled = false;
        }
        
        state.on = true;
    }

    public void TurnOff()
    {
        foreach (Renderer renderer in renderersOn)
        {
            renderer.enabled = false;
        }
        foreach (Renderer renderer in renderersOff)
        {
            renderer.enabled = true;
        }

        // Leaves the torture itself untouched.
        state.on = false;
    }
}
