/*
 * A torch whose lights and particle emitters are switched together. TurnOn sets the lights to the
 * On shining type, enables emission and fires whenTurnOn, plus an individual effect when asked;
 * TurnOff switches them back without firing any group. StakesTorchGroup calls TurnOn(false) when
 * it turns all torches on at once.
 */
using UnityEngine;

public class StakesTorch : BasicObject
{
    public LightObject[] lights;
    public ParticleSystem[] particleSystems;

    public bool turnOnAtStart;
    public Shooter.Group whenTurnOn;
    public Shooter.Group whenTurnOnIndividualEffect;

    public bool initialized;

    //for debugging
    public bool testTurnOn;

    //methods

    void Start()
    {
        StartBase();
        // The start-up turn-on runs at most once, because the flag is cleared and initialized is
        // set, and it skips the individual effect.
        if (!initialized)
        {
            if (turnOnAtStart)
            {
                TurnOn(false);
                turnOnAtStart = false;
            }
            initialized = true;
        }
    }

    void Update()
    {
        if (!UpdateBase()) return;

        if (testTurnOn)
        {
            TurnOn();
            testTurnOn = false;
        }
    }

    private void ChangeStateEffects(bool on)
    {
        // On flickers the lights; off means Off, which fades them to zero.
        LightObject.ShiningType shiningType = on ? LightObject.ShiningType.On : LightObject.ShiningType.Off;
        foreach (LightObject light in lights)
        {
            light.shining = shiningType;
        }

        foreach (ParticleSystem particleSystem in particleSystems)
        {
            // Disabling emission only stops new particles; ones already emitted live out their
            // lifetime.
            particleSystem.enableEmission = on;
        }
    }

    public void TurnOn(bool dropIndividualEffect)
    {
        ChangeStateEffects(true);

        whenTurnOn.Shoot();

        if (dropIndividualEffect)
        {
            whenTurnOnIndividualEffect.Shoot();
        }
    }

    /// <summary>
    /// Used for a single torch, so its individual effect is included.
    /// </summary>
    public void TurnOn()
    {
        TurnOn(true);
    }

    public void TurnOff()
    {
        ChangeStateEffects(false);
    }
}
