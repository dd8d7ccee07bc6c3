/*
 * Holds the darkness settings in one scene object and serves them through static getters over the
 * instance registered in Start. Every getter returns a fallback when no instance exists yet (no
 * sound, no kill effect, checking off, time to kill 1), so callers such as StakesDarknessArea can
 * run before this Start without null checks. StopChecking clears a shared flag that halts all
 * areas at once, and KillPlayer fires the configured whenKill group.
 */
using UnityEngine;

public class StakesDarknessManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start; if several managers exist, the last one to start wins.
    /// </summary>
    private static StakesDarknessManager instance;

    //configuration

    public Item.Type antidoteItemType;
    /// <summary>
    /// Compared with the held item's moment; type and moment must both match for the item to
    /// protect the player.
    /// </summary>
    public int antidoteItemMoment;

    public Sound sound;
    public float soundVolumeMax = 1f;

    /// <summary>
    /// Seconds of exposure before the kill; also the divisor for each area's sound volume.
    /// </summary>
    public float timeToKill = 4f;

    /// <summary>
    /// Multiplier on the drain speed while the player is safe; values above 1 drain faster than
    /// exposure builds.
    /// </summary>
    public float escapeTimeSpeedResetFactor = 2;

    public Effect killEffect;

    public Shooter.Group whenKill;

    /// <summary>
    /// Read by every area each frame; StopChecking sets it false.
    /// </summary>
    public bool checking = true;

    //methods

    public static Item.Type GetAntidoteItemType()
    {
        if (instance == null)
        {
            return Item.Type.None;
        }

        return instance.antidoteItemType;
    }

    public static int GetAntidoteItemMoment()
    {
        if (instance == null)
        {
            return 0;
        }

        return instance.antidoteItemMoment;
    }

    public static Sound GetSound()
    {
        if (instance == null)
        {
            return null;
        }

        return instance.sound;
    }

    public static float GetSoundVolumeMax()
    {
        if (instance == null)
        {
            return 1;
        }

        return instance.soundVolumeMax;
    }

    public static float GetTimeToKill()
    {
        if (instance == null)
        {
            // A fallback of 1 keeps the volume division in the areas away from zero.
            return 1;
        }

        return instance.timeToKill;
    }

    public static float GetEscapeTimeSpeedResetFactor()
    {
        if (instance == null)
        {
            return 0.5f;
        }

        return instance.escapeTimeSpeedResetFactor;
    }

    public static Effect GetKillEffect()
    {
        if (instance == null)
        {
            return null;
        }

        return instance.killEffect;
    }

    public static bool IsChecking()
    {
        if (instance == null)
        {
            // With no manager, areas never build exposure.
            return false;
        }

        return instance.checking;
    }

    public static void StopChecking()
    {
        if (instance == null)
        {
            return;
        }

        instance.checking = false;
    }

    public static void KillPlayer()
    {
        if (instance == null)
        {
            return;
        }

        instance.KillPlayerMember();
    }

    //methods

    void Start()
    {
        instance = this;
    }

    private void KillPlayerMember()
    {
        whenKill.Shoot();
    }
}
