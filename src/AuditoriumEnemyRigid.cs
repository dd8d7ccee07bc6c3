/*
 * Runs an enemy that attacks the moment the player enters its attack area, or after the player
 * stays in its warning area long enough. While the player is inside the warning area,
 * stateTimeCurrent charges up toward the manager's time to attack; outside, it drains at a faster
 * rate. Warning particles and a warning sound track that charge. Shared tuning and effects come
 * from static AuditoriumEnemyRigidManager calls: Attack when an attack starts, and Kill after
 * attackDurationToMakeResult seconds.
 */
using UnityEngine;

public class AuditoriumEnemyRigid : Character {
	
	public enum State
	{
		Idle,
		Attacking
	}
	
	public AnimationClip animationIdle;
	public AnimationClip animationAttack;
	
	public Action attackEffectStart;
	public Action attackEffectResult;
	
	/// <summary>
	/// Seconds from the start of an attack until AuditoriumEnemyRigidManager.Kill is called.
	/// </summary>
	public float attackDurationToMakeResult = 0.75f;
	public bool attackGived;
	
	public Transform warningArea;
	public Transform areaAttack;
	
	public ParticleSystem[] warningParticleSystems;
	public ParticleEmitter[] warningParticleEmitters;
	
	public State state;
	
	public bool initialized;
	
	public float stateTimeCurrent;
	public float stateTimeEnd;
	
	public Sound warningSoundCurrent;

	// Use this for initialization
	void Start () {
		StartCharacter();
			
		// Start always enters Idle, so the meter and its end time are set no matter what this flag
		// held.
		if(!initialized)
		{
			initialized = true;
		}
		SetState(State.Idle);
		
		ResetVariables();
	}
	
	// Update is called once per frame
	void Update () {
		if(!UpdateCharacter())
		{
			return;
		}
		
		if(!initialized)
		{
			SetState(State.Idle);
			initialized = true;
		}
		
		switch(state)
		{
		case State.Idle:
			if(CheckAreaCollision(areaAttack))
			{
				SetState(State.Attacking);
			}
			else
			{
				// Charging example: with time to attack 1.5, about 1.5 seconds in the warning area
				// triggers the attack.
				if(CheckAreaCollision(warningArea))
				{
					stateTimeCurrent += GameController.GetDTWithGameSpeed();
					if(stateTimeCurrent >= stateTimeEnd)
					{
						SetState(State.Attacking);
					}
					else
					{
						UpdateWarningEffects(true);
					}
				}
				else
				{
					if(stateTimeCurrent > 0)
					{
						// Drain example: factor 1.25 and dt 0.02 remove 0.025 per frame, clamped
						// at 0.
						stateTimeCurrent -= GameController.GetDTWithGameSpeed()*AuditoriumEnemyRigidManager.GetEscapeTimeSpeedResetFactor();
						if(stateTimeCurrent < 0)
						{
							stateTimeCurrent = 0;
						}
					}
					// With a warning sound active and the meter back at 0, this ends in Sleep,
					// which stops the sound.
					UpdateWarningEffects(false);
				}
			}
			break;
		case State.Attacking:
			UpdateTurnToTarget();
			
			StopWarningEffects();
			
			// attackGived makes Kill happen once per attack, at the moment the timer reaches
			// attackDurationToMakeResult.
			if(!attackGived && UpdateStateTimer())
			{
				AuditoriumEnemyRigidManager.Kill();
				attackGived = true;
			}
			
			if(AnimationEnds())
			{
				SetState(State.Idle);
			}
			break;
		}
	}
	
	void ResetVariables()
	{
		gravity = 0;
		attackGived = false;
	}
	
	void SetState(State newState)
	{
		switch(newState)
		{
		case State.Idle:
			PlayAnimation(animationIdle);
			
			// Entering Idle clears the warning meter and reloads its end from the manager.
			stateTimeCurrent = 0;
			stateTimeEnd = AuditoriumEnemyRigidManager.GetTimeToAttack();
			break;
		case State.Attacking:
			StartStateTimer(attackDurationToMakeResult);
			
			// The manager's attack effects fire only while its checking flag is set.
			AuditoriumEnemyRigidManager.Attack();
			if(attackEffectStart != null)
			{
				attackEffectStart.Make();
			}
			attackGived = false;
			PlayAnimation(animationAttack);
			break;
		}
		state = newState;
	}
	
	void UpdateWarningParticleSystems(bool on)
	{
		foreach(ParticleSystem ps in warningParticleSystems)
		{
			ps.enableEmission = on;
		}
		foreach(ParticleEmitter pe in warningParticleEmitters)
		{
			pe.emit = on;
		}
	}
	
	void UpdateWarningEffects(bool on)
	{
		UpdateWarningParticleSystems(on);
		
		// The sound is created once per warning and starts at a random point within its duration.
		if(on && warningSoundCurrent == null)
		{
			if(AuditoriumEnemyRigidManager.GetSound() != null)
			{
				warningSoundCurrent = AudioManager.PlaySound(AuditoriumEnemyRigidManager.GetSound(), transform, transform);
				warningSoundCurrent.SetTimeCurrent(Random.Range(0.0f, warningSoundCurrent.GetDuration()));
			}
		}
		
		if(warningSoundCurrent != null)
		{
			// The meter at zero or below counts as escape. Sleep resets to Idle and stops the
			// sound without a fade.
			if(stateTimeCurrent <= 0)
			{
				Sleep();
			}
			else
			{
				if(!warningSoundCurrent.IsPlaying())
				{
					warningSoundCurrent.Play();
				}
				// Volume = max × (current / end), end being the manager's time to attack. With max 1,
				// end 1.5 and current 0.75, that is 0.5.
				warningSoundCurrent.SetVolume(AuditoriumEnemyRigidManager.GetSoundVolumeMax()*(stateTimeCurrent/stateTimeEnd));
			}
		}
	}
	
	/// <summary>
	/// Used on attack; unlike Sleep, this stops the sound with a fade.
	/// </summary>
	void StopWarningEffects()
	{
		UpdateWarningParticleSystems(false);
		
		if(warningSoundCurrent != null)
		{
			warningSoundCurrent.StopWithFade();
			warningSoundCurrent = null;
		}
	}
	
	void StartStateTimer(float duration)
	{
		stateTimeCurrent = 0;
		stateTimeEnd = duration;
	}
	
	void StartStateTimer(RangeFloat duration)
	{
		StartStateTimer(duration.GetRandomVal());
	}
	
	/// <summary>
	/// Example: with end 0.75 and dt 0.02, this returns true on the frame where the running total
	/// first reaches 0.75.
	/// </summary>
	bool UpdateStateTimer()
	{
		if(stateTimeCurrent >= stateTimeEnd)
		{
			return true;
		}
		
		stateTimeCurrent += GameController.GetDTWithGameSpeed();
		
		if(stateTimeCurrent >= stateTimeEnd)
		{
			return true;
		}
		
		return false;
	}
	
	Transform GetTarget()
	{
		PlayerController playerController = PlayerController.Get();
		
		if(playerController != null)
		{
			return playerController.transform;
		}
		
		return null;
	}
	
	bool CheckAreaCollision(Transform area)
	{
		if(area == null)
		{
			return false;
		}
		
		Transform target = GetTarget();
		
		if(target == null)
		{
			return false;
		}
		
		return SSUtils.CheckDistance2D(target.position, area.position, SSUtils.GetBiggestScale2DHalf(area.lossyScale));
	}
	
	void UpdateTurn(Vector3 toPosition, float speed)
	{
		Vector3 angle = transform.eulerAngles;
		
		float currentAng = SSUtils.GetAngleRestricted360(angle.y);
		float angToTarget = SSUtils.GetAngleBetweenObjects(transform, toPosition).y;
		
		float distAng = SSUtils.GetClosestAngleFinalRestricted360(currentAng, angToTarget) - currentAng;
		
		float add = distAng*speed*GameController.GetDTWithGameSpeed();
		
		transform.eulerAngles = V3.SetY(transform.eulerAngles, currentAng+add);
	}
	
	void UpdateTurnToTarget()
	{
		Transform target = GetTarget();
		
		if(target == null)
		{
			return;
		}
		
		UpdateTurn(target.position, AuditoriumEnemyRigidManager.GetAttackTurnSpeed());
	}
	
	public override void WakeUp()
	{
		// OwnActivate runs before Idle resets the meter and the timer.
		OwnActivate();
		
		SetState(State.Idle);
	}
	public override void Sleep()
	{
		SetState(State.Idle);
		
		if(warningSoundCurrent != null)
		{
			warningSoundCurrent.Stop();
			warningSoundCurrent = null;
		}
	}
}
