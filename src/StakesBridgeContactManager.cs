using UnityEngine;

/// <summary>
/// The lost souls' bridge kill: KillPlayer fires the whenKill shooters, and does nothing until a
/// manager has started.
/// </summary>
public class StakesBridgeContactManager : MonoBehaviour
{
    private static StakesBridgeContactManager instance;

    //configuration

    public Shooter.Group whenKill;

    //methods

    public static void KillPlayer()
    {
        if (instance == null)
        {
            return;
        }

        instance.KillPlayerMember();
    }

    void Start()
    {
        instance = this;
    }

    private void KillPlayerMember()
    {
        whenKill.Shoot();
    }
}
