/*
 * Builds up a per-area exposure timer while the player stands inside this object's cylinder
 * without a usable antidote item of the configured type and moment, and drains it otherwise. All
 * settings and the on/off switch come from the static StakesDarknessManager getters. When the
 * timer reaches the manager's time to kill and a kill effect is set, the effect is spawned at the
 * player, parented to this area and turned to face it, and checking is stopped for every area at
 * once. A sound attached to the area grows louder in proportion to the timer.
 */
using UnityEngine;

public class StakesDarknessArea : BasicObject
{
    public Sound soundCurrent;
    /// <summary>
    /// Exposure time, kept between 0 and GetTimeToKill(); it drives both the kill and the sound
    /// volume.
    /// </summary>
    public float timeCurrent;

    //methods

    void Start()
    {
        StartBase();
        // The manager may not have run its Start yet, so its sound can still be null here;
        // UpdateSound retries every frame until a sound exists.
        UpdateSound();
    }

    void Update()
    {
        if (!UpdateBase()) return;

        // The else branch also runs once checking has stopped, so after a kill the timer drains
        // back toward zero.
        if (CheckPlayer() && StakesDarknessManager.IsChecking())
        {
            if (timeCurrent < StakesDarknessManager.GetTimeToKill())
            {
                timeCurrent += GameController.GetDTWithGameSpeed();
                // Clamped so the volume ratio in UpdateSound never passes 1.
                if (timeCurrent > StakesDarknessManager.GetTimeToKill())
                {
                    timeCurrent = StakesDarknessManager.GetTimeToKill();
                }
                // Reached only on the frame that crosses the limit, because later frames fail the
                // outer < test, so the effect is spawned once. If no kill effect is set, checking
                // is not stopped and the timer simply holds at the limit while the player stays
                // exposed.
                if (timeCurrent >= StakesDarknessManager.GetTimeToKill())
                {
                    Effect prefab = StakesDarknessManager.GetKillEffect();
                    if (prefab != null)
                    {
                        PlayerController player = PlayerController.Get();
                        prefab = Instantiate(prefab) as Effect;
                        prefab.transform.parent = transform;

                        prefab.transform.position = V3.Set(player.transform.position);
                        prefab.transform.LookAt(transform.position, Vector3.up);
                        // LookAt aims the effect at the area's center; zeroing X and Z keeps only
                        // the yaw so the effect stays upright.
                        prefab.transform.eulerAngles = V3.ResetXZ(prefab.transform.eulerAngles);

                        prefab.Show();

                        StakesDarknessManager.StopChecking();
                    }
                }
            }
        }
        else
        {
            if (timeCurrent > 0)
            {
                // Example: with factor 2 and time to kill 4, a full timer drains in 2 seconds
                // instead of 4.
                timeCurrent -= GameController.GetDTWithGameSpeed() * StakesDarknessManager.GetEscapeTimeSpeedResetFactor();
                if (timeCurrent < 0)
                {
                    timeCurrent = 0;
                }
            }
        }

        UpdateSound();
    }

    private void UpdateSound()
    {
        if (soundCurrent == null)
        {
            Sound sound = StakesDarknessManager.GetSound();
            if (sound == null)
            {
                return;
            }
            soundCurrent = AudioManager.PlaySound(sound, transform, transform);
        }

        if (soundCurrent != null)
        {
            // Restarted whenever it stops, so the sound keeps playing while this area lives.
            if (!soundCurrent.IsPlaying())
            {
                soundCurrent.Play();
            }
            // Example: max 1, time to kill 4 and timer 1 give volume 0.25; with no exposure the
            // sound is silent.
            soundCurrent.SetVolume(StakesDarknessManager.GetSoundVolumeMax() * timeCurrent / StakesDarknessManager.GetTimeToKill());
        }
    }

    /// <summary>
    /// Returns true when the player is exposed: inside the cylinder and not holding an item that is
    /// usable and matches both the antidote type and the antidote moment. No item, or any single
    /// mismatch, counts as exposed; no player or being outside counts as safe.
    /// </summary>
    private bool CheckPlayer()
    {
        PlayerController player = PlayerController.Get();
        if (player == null)
        {
            return false;
        }

        if (!Cylinder.CheckCollisionWithCharacterController(transform, player.controller))
        {
            return false;
        }

        Item activeItem = player.inventory.itemCurrent;

        if (activeItem == null)
        {
            return true;
        }

        if (!activeItem.IsAvailableToUse())
        {
            return true;
        }

        if (activeItem.itemType != StakesDarknessManager.GetAntidoteItemType())
        {
            return true;
        }

        if (activeItem.moment != StakesDarknessManager.GetAntidoteItemMoment())
        {
            return true;
        }

        return false;
    }
}
