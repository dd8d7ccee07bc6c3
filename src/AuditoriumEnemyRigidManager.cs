/*
 * Holds the settings and effect groups shared by every AuditoriumEnemyRigid, reached through
 * static methods on one stored instance. With no instance, the getters fall back to fixed values
 * (no sound, volume 1, time to attack 2.5, reset factor 1, turn speed 1), and Attack and Kill do
 * nothing.
 */
using UnityEngine;

public class AuditoriumEnemyRigidManager : MonoBehaviour {
	
	static AuditoriumEnemyRigidManager instance;
	
	public Sound sound;
	public float soundVolumeMax = 1.0f;
	
	public Shooter.Group attackEffects;
	public Shooter.Group killEffects;
	public float timeToAttack = 1.5f;
	public float escapeTimeSpeedResetFactor = 1.25f;
	public float attackTurnSpeed = 4.0f;
	/// <summary>
	/// Cleared by the first AttackMember, so attackEffects fire only once until something sets this
	/// flag again.
	/// </summary>
	public bool checking = true;
	
	public static Sound GetSound()
	{
		if(instance == null)
		{
			return null;
		}
		
		return instance.sound;
	}
	
	public static float GetSoundVolumeMax()
	{
		if(instance == null)
		{
			return 1;
		}
		
		return instance.soundVolumeMax;
	}
	
	public static float GetTimeToAttack()
	{
		if(instance == null)
		{
			return 2.5f;
		}
		
		return instance.timeToAttack;
	}
	
	public static float GetEscapeTimeSpeedResetFactor()
	{
		if(instance == null)
		{
			return 1;
		}
		
		return instance.escapeTimeSpeedResetFactor;
	}
	
	public static float GetAttackTurnSpeed()
	{
		if(instance == null)
		{
			return 1;
		}
		
		return instance.attackTurnSpeed;
	}
	
	public static void Attack()
	{
		if(instance == null)
		{
			return;
		}
		
		instance.AttackMember();
	}
	
	public static void Kill()
	{
		if(instance == null)
		{
			return;
		}
		
		instance.KillMember();
	}
	
	void Start () {
        instance = this;
    }

    // Update is called once per frame
	void Update () {
        // Reasserted every frame, so with several managers the instance ends up being the last one
        // updated.
        if (instance != this)
        {
            instance = this;
        }
	}
	
	void AttackMember()
	{
		if(!checking)
		{
			return;
		}
		attackEffects.Shoot();
		checking = false;
	}
	
	void KillMember()
	{
		// Kill effects fire on every call, unlike the attack effects.
		killEffects.Shoot();
	}
}
