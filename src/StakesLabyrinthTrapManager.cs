/*
 * Follows the player through the current trap group each frame and decides which trap the player
 * stands over. The nearest trap in 2D whose over area holds the player becomes currentOver.
 * Stepping into its activation area counts as a correct step if its kind is the next entry of the
 * group's current sequence list; otherwise it springs that trap and marks the player caught.
 * Leaving all trap areas resets progress, and SetCurrentTrapGroup swaps groups, turning the old
 * group's symbol display off and the new one's on.
 */
using UnityEngine;

public class StakesLabyrinthTrapManager : BasicObject
{
    private static StakesLabyrinthTrapManager instance;

    [Header("Current")]
    public StakesLabyrinthTrapGroup currentGroup;

    /// <summary>
    /// Position in the current sequence list of the last correct step; -1 means none yet, so the
    /// next expected entry is index 0.
    /// </summary>
    public int sequenceCurrentIndex = -1;

    public StakesLabyrinthTrap currentOver;
    /// <summary>
    /// Last trap the player stepped on; a trap is judged again only after the player moves to
    /// another trap, is caught or leaves every area.
    /// </summary>
    public StakesLabyrinthTrap currentActive;

    [Header("Groups")]
    public Shooter.Group whenPlayerIsOverOk;
    public Shooter.Group whenCatchPlayer;

    /// <summary>
    /// Once set, this class never clears it, so whenPlayerIsOverOk stops firing after a catch.
    /// </summary>
    public bool catchPlayer = false;

    [Header("Debug")]
    public bool debugCurrent;

    //methods

    void Start()
    {
        StartBase();
        instance = this;
    }

    void Update()
    {
        if (!UpdateBase()) return;

        PlayerController player = PlayerController.Get();
        if (player == null)
        {
            return;
        }

        if (currentGroup != null)
        {
            // Read only after currentOver has been set, so its start value of 0 never decides
            // anything.
            float overCurrentDistance = 0;
            bool insideAny = false;
            StakesLabyrinthTrap[] traps = currentGroup.GetTraps();
            currentOver = null;
            foreach (StakesLabyrinthTrap trap in traps)
            {
                if (trap == null)
                {
                    continue;
                }

                if (trap.CheckInsideArea(player))
                {
                    if (!insideAny)
                    {
                        insideAny = true;
                    }

                    if (trap.CheckOverArea(player))
                    {
                        float distance = SSUtils.GetDistance2D(player.transform.position, trap.transform.position);
                        // Nearest wins. Example: two traps at 2D distances 1.5 and 0.8 both pass
                        // the over check, and the 0.8 trap becomes currentOver.
                        if (currentOver == null || distance < overCurrentDistance)
                        {
                            overCurrentDistance = distance;
                            currentOver = trap;
                        }
                    }
                }
            }

            //current remember to check if entered the same trap (this counts for sequences)
            StakesLabyrinthTrap lastActiveTrap = currentActive;

            //set current as null
            //if we are not inside any
            if (!insideAny)
            {
                sequenceCurrentIndex = -1;
                currentActive = null;
            }
            //if over not deactivated
            else if (currentOver != null && currentOver.CheckActivationArea(player) && currentOver != currentActive)
            {
                //if is in next sequence index
                if (TrapKindIsInSequenceNextIndex(currentOver))
                {
                    // Example: with list Sequence01, Sequence03 and index -1, Sequence01 is
                    // expected; stepping on a Sequence01 trap sets the index to 0, a Sequence03
                    // trap then sets it to 1, and the expected index wraps back to 0.
                    sequenceCurrentIndex = GetSequenceNextIndex(sequenceCurrentIndex);
                }
                else
                {
                    // A wrong kind, or a group with no sequence list, lands here; if the trap is
                    // not deactivated, Activate returns false and the player is not caught.
                    if (currentOver.Activate())
                    {
                        // Clearing it makes currentActive null below and hides the debug marker on
                        // the sprung trap this frame.
                        currentOver = null;
                        catchPlayer = true;
                        whenCatchPlayer.Shoot();
                    }
                }

                currentActive = currentOver;
            }

            if (!catchPlayer)
            {
                // Fires when currentActive changes to a different non-null trap, not when it
                // becomes null on leaving.
                if (currentActive != null && currentActive != lastActiveTrap)
                {
                    whenPlayerIsOverOk.Shoot();
                }
            }

            foreach (StakesLabyrinthTrap trap in traps)
            {
                // Only the currentOver trap shows its debug renderer, and only while debugCurrent
                // is on.
                trap.DebugCurrent(debugCurrent && (trap == currentOver));
            }
        }
    }

    private void SetCurrentTrapGroupMember(StakesLabyrinthTrapGroup newGroup)
    {
        // Re-selecting the same group keeps the player's progress.
        if (currentGroup == newGroup)
        {
            return;
        }

        if (currentGroup != null)
        {
            // TurnOff on a sequence is deferred, so the old symbols finish their current run
            // before going off.
            currentGroup.TurnOffSequence();
        }

        this.currentGroup = newGroup;
        this.currentOver = null;
        this.currentActive = null;
        this.sequenceCurrentIndex = -1;

        if (currentGroup != null)
        {
            currentGroup.TurnOnSequence();
        }
    }

    /// <summary>
    /// Steps an index forward with wraparound; with no sequence list it returns 0. Example: for a
    /// list of length 2, index 1 gives 0 and index -1 gives 0.
    /// </summary>
    private int GetSequenceNextIndex(int index)
    {
        index++;

        StakesLabyrinthTrap.Kind[] list = currentGroup.GetCurrentSequenceList();

        if (list == null)
        {
            return 0;
        }

        if (index >= list.Length)
        {
            index = 0;
        }

        return index;
    }

    /// <summary>
    /// True only for 0 up to the list length minus 1.
    /// </summary>
    private bool SequenceIndexIsAvailable(int index)
    {
        if (index < 0)
        {
            return false;
        }

        StakesLabyrinthTrap.Kind[] list = currentGroup.GetCurrentSequenceList();

        if (list == null)
        {
            return false;
        }

        if (index >= list.Length)
        {
            return false;
        }

        return true;
    }

    private bool TrapKindIsInSequenceIndex(StakesLabyrinthTrap trap, int index)
    {
        if (!SequenceIndexIsAvailable(index))
        {
            return false;
        }

        StakesLabyrinthTrap.Kind[] list = currentGroup.GetCurrentSequenceList();

        if (list == null)
        {
            return false;
        }

        return trap.kind == list[index];
    }

    private bool TrapKindIsInSequenceNextIndex(StakesLabyrinthTrap trap)
    {
        int index = GetSequenceNextIndex(sequenceCurrentIndex);

        StakesLabyrinthTrap.Kind[] list = currentGroup.GetCurrentSequenceList();

        if (list == null)
        {
            return false;
        }

        if (index >= list.Length)
        {
            index = 0;
        }

        return TrapKindIsInSequenceIndex(trap, index);
    }

    /// <summary>
    /// Does nothing if no manager has run Start yet.
    /// </summary>
    public static void SetCurrentTrapGroup(StakesLabyrinthTrapGroup newGroup)
    {
        if (instance == null)
        {
            return;
        }

        instance.SetCurrentTrapGroupMember(newGroup);
    }
}
