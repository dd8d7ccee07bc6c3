/*
 * Runs a boss fight as a state machine: SetState does each state's entry work (timer, animation,
 * flags, effect groups), and Update advances the current state every frame by comparing
 * stateTimeCurrent against stateTimeEnd. The boss stays frozen until WakeUp starts the
 * presentation. After that it cycles between idle, taunts and close or far attacks, turning toward
 * the player as it goes. A far attack that misses the near player zone can strike one column
 * through AuditoriumEnemyBossColumn.CheckAndBreak, and that column leaves the columns array once
 * it is breaking. When the array is empty the boss moves to WaitBeforeDie and then to Die.
 */
using UnityEngine;

public class AuditoriumEnemyBoss : Character {
	public enum State
	{
		Freeze,
		Presenting,
		WaitAfterPresentation,
		Idle,
		Taunting,
		AttackingClose,
		AttackingFar,
		WaitBeforeDie,
		Die
	}
	
	public AnimationClip animationFreeze;
	public AnimationClip animationPresenting;
	
	public AnimationClip animationIdle;
	public AnimationClip animationTaunting;
	public AnimationClip animationAttackingClose;
	public AnimationClip animationAttackingFar;
	
	public AnimationClip animationDie;
	
	public AnimationsWithShooters[] animationsShooters;
	
	public RangeFloat waitAfterPresentationDuration;
	public RangeFloat idleDurations;
	public RangeFloat waitBeforeDieDuration;
	
	public Shooter.Group whenPresentationEnds;
	
	public Transform areaAttackClose;
	public Transform areaAttackFarHitPlayerBeforeColumns;
	public Transform areaAttackFarHitColumns;
	public float attackTurnSpeed = 2.5f;
	public float attackCloseTimeToCheck = 0.75f;
	public float attackFarTimeToCheck = 0.75f;
	public bool attackApplied;
	
	public Shooter.Group whenAttackHitsPlayer;
	public Shooter.Group whenAttackHitsColumn;
	public Shooter.Group whenAllColumnsHaveBeenBroken;
	
	public Shooter.Group whenDie;
	
	public AuditoriumEnemyBossColumn[] columns;
	
	/// <summary>
	/// Taunting is only chosen while more than this many columns are still alive. Once the count
	/// falls to this value, every idle expiry leads to a far attack.
	/// </summary>
	public int tauntStopsWhenColumnsLeft = 3;
	/// <summary>
	/// Loaded into tauntMoment when a taunt starts. Each far attack chosen from Idle decrements it,
	/// and a taunt needs it at zero or below. With 2: taunt sets 2, then idle expiries give far
	/// attacks (2→1, 1→0), and the third expiry taunts again.
	/// </summary>
	public int tauntEveryMoments = 2;
	
	public float stateTimeCurrent;
	public float stateTimeEnd;
	
	public State state;
	public int tauntMoment;
	
	/// <summary>
	/// Makes the first SetState(Freeze) happen exactly once, whether Start or Update reaches it
	/// first.
	/// </summary>
	public bool initialized;

	// Use this for initialization
	void Start () {
		StartCharacter();
		
		if(!initialized)
		{
			SetState(State.Freeze);
			initialized = true;
		}
		
		ResetVariables();
	}
	
	// Update is called once per frame
	void Update () {
		// When the base character update returns false, the whole state machine and the animation
		// shooters are skipped for this frame.
		if(!UpdateCharacter())
		{
			return;
		}

		if(!initialized)
		{
			SetState(State.Freeze);
			initialized = true;
		}
		
		// Die is terminal here: nothing else runs, including the animation-timed shooters below.
		if(state == State.Die)
		{
			return;
		}
		
		switch(state)
		{
		case State.Freeze:
			break;
		case State.Presenting:
			UpdateTurnToTarget();
			
			if(AnimationEnds())
			{
				whenPresentationEnds.Shoot();
				
				SetState(State.WaitAfterPresentation);
			}
			break;
		case State.WaitAfterPresentation:
			CheckAndPlayAnimation(animationIdle);
			
			// The player entering the close area interrupts the wait at once; on that frame the
			// timer is not advanced.
			if(CheckAreaCollision(areaAttackClose))
			{
				SetState(State.AttackingClose);
			}
			else
			{
				stateTimeCurrent += GameController.GetDTWithGameSpeed();
				if(stateTimeCurrent >= stateTimeEnd)
				{
					// Starting at zero lets the first idle expiry after the presentation choose a
					// taunt, if enough columns are alive.
					tauntMoment = 0;
					
					SetState(State.AttackingFar);
				}
			}
			break;
		case State.Idle:
			CheckAndPlayAnimation(animationIdle);
			
			if(CheckAreaCollision(areaAttackClose))
			{
				SetState(State.AttackingClose);
			}
			else
			{
				stateTimeCurrent += GameController.GetDTWithGameSpeed();
				if(stateTimeCurrent >= stateTimeEnd)
				{
					if(ColumnsAliveQuantity() > tauntStopsWhenColumnsLeft && tauntMoment <= 0)
					{
						SetState(State.Taunting);
					}
					else
					{
						// Once columns are at or below the threshold, this keeps going below zero,
						// and negative values still pass the zero-or-below test.
						tauntMoment--;
						
						SetState(State.AttackingFar);
					}
				}
			}
			break;
		case State.Taunting:
			UpdateTurnToTarget();
			if(AnimationEnds())
			{
				SetState(State.Idle);
			}
			break;
		case State.AttackingClose:
			UpdateTurnToTarget();
			// attackApplied limits the hit check to once per attack, after attackCloseTimeToCheck
			// seconds. If the animation ends first, the state returns to Idle with no hit.
			if(!attackApplied)
			{
				stateTimeCurrent += GameController.GetDTWithGameSpeed();
				if(stateTimeCurrent >= stateTimeEnd)
				{
					whenAttackHitsPlayer.Shoot();
					attackApplied = true;
				}
			}
			if(AnimationEnds())
			{
				SetState(State.Idle);
			}
			break;
		case State.AttackingFar:
			UpdateTurnToTarget();
			if(!attackApplied)
			{
				stateTimeCurrent += GameController.GetDTWithGameSpeed();
				if(stateTimeCurrent >= stateTimeEnd)
				{
					// A player inside this zone takes the hit, and no column is checked.
					if(CheckAreaCollision(areaAttackFarHitPlayerBeforeColumns))
					{
						whenAttackHitsPlayer.Shoot();
					}
					else
					{
						bool hasColumnCollided = false;
						
						// Columns are tried in array order, and the break after the first hit
						// means one attack affects at most one column.
						for(int i = 0;i < columns.Length;i++)
						{
							if(columns[i].CheckAndBreak(areaAttackFarHitColumns))
							{
								if(!hasColumnCollided)
								{
									hasColumnCollided = true;
								}
								// Remove columns completely broken
								if(columns[i].state == AuditoriumEnemyBossColumn.State.Breaking)
								{
									// New columns wichout columns[i]
									AuditoriumEnemyBossColumn[] newColumns = new AuditoriumEnemyBossColumn[columns.Length-1];
									
									// Rebuilds the array without index i. For 4 columns with i =
									// 1: the first loop copies column 0, then j = 1 and 2 take
									// columns[2] and columns[3], giving 3 entries. The break right
									// after means the shifted indices never meet the outer loop.
									int j;
									
									for(j = 0;j < i;j++)
									{
										newColumns[j] = columns[j];
									}
									
									for(;j < newColumns.Length;j++)
									{
										newColumns[j] = columns[j+1];
									}
									
									columns = new AuditoriumEnemyBossColumn[newColumns.Length];
									
									for(j = 0;j < columns.Length;j++)
									{
										columns[j] = newColumns[j];
									}
								}
								break;
							}
						}
						
						// A column that was only damaged stays in the array, so only breaking
						// columns bring the length toward zero.
						if(hasColumnCollided)
						{
							whenAttackHitsColumn.Shoot();
							
							if(columns.Length <= 0)
							{
								whenAllColumnsHaveBeenBroken.Shoot();
								SetState(State.WaitBeforeDie);
							}
						}
						else
						{
							// When no column is struck either, the player-hit group fires anyway.
							whenAttackHitsPlayer.Shoot();
						}
					}
					// Set whether or not anything was hit, so the far check runs once per attack.
					attackApplied = true;
				}
			}
			if(AnimationEnds())
			{
				SetState(State.Idle);
			}
			break;
		case State.WaitBeforeDie:
			stateTimeCurrent += GameController.GetDTWithGameSpeed();
			if(stateTimeCurrent >= stateTimeEnd)
			{
				SetState(State.Die);
			}
			break;
		}
		
		// Shooters run only when the clip time changed since the last frame. Each call gets the
		// previous time, and the current time is then stored for the next frame.
		if(animationTimePrevious != animator[animator.clip.name].time)
		{
			foreach(AnimationsWithShooters aws in animationsShooters)
			{
				aws.Update(animator, animationTimePrevious, transform, transform);
			}
		
			animationTimePrevious = animator[animator.clip.name].time;
		}
	}
	
	void ResetVariables()
	{
		gravity = 0;
	}
	
	/// <summary>
	/// Entry work runs before state is assigned. Freeze has no case, so entering it only changes
	/// state and leaves the current animation playing. Each call with Die fires whenDie again.
	/// </summary>
	void SetState(State newState)
	{
		switch(newState)
		{
		case State.Presenting:
			PlayAnimation(animationPresenting);
			break;
		case State.WaitAfterPresentation:
			StartStateTimer(waitAfterPresentationDuration);
			
			PlayAnimation(animationIdle);
			break;
		case State.Idle:
			StartStateTimer(idleDurations);
			
			PlayAnimation(animationIdle);
			break;
		case State.Taunting:
			tauntMoment = tauntEveryMoments;
			
			PlayAnimation(animationTaunting);
			break;
		case State.AttackingClose:
			attackApplied = false;
			
			StartStateTimer(attackCloseTimeToCheck);
			
			PlayAnimation(animationAttackingClose);
			break;
		case State.AttackingFar:
			attackApplied = false;
			
			StartStateTimer(attackFarTimeToCheck);
			
			PlayAnimation(animationAttackingFar);
			break;
		case State.WaitBeforeDie:
			StartStateTimer(waitBeforeDieDuration);
			
			PlayAnimation(animationIdle);
			break;
		case State.Die:
			whenDie.Shoot();
			
			PlayAnimation(animationDie);
			break;
		}
		state = newState;
	}
	
	void StartStateTimer(float duration)
	{
		stateTimeCurrent = 0;
		stateTimeEnd = duration;
	}
	
	/// <summary>
	/// A new random duration is drawn from the range on each entry, so every idle wait can differ.
	/// </summary>
	void StartStateTimer(RangeFloat duration)
	{
		StartStateTimer(duration.GetRandomVal());
	}
	
	/// <summary>
	/// Returns true straight away once the end has been reached. Otherwise it adds the scaled frame
	/// time and tests again.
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
	
	/// <summary>
	/// True when the player's position lies within a 2D distance of the area's position. The radius
	/// comes from SSUtils.GetBiggestScale2DHalf of the area's world scale, so scaling the transform
	/// resizes the zone. A null area or a missing player gives false.
	/// </summary>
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
	
	/// <summary>
	/// Turns by a fraction of the remaining angle each frame. With a 40° gap, speed 2.5 and dt
	/// 0.02, the step is 2°. If speed×dt exceeds 1, the step passes beyond the target angle.
	/// </summary>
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
		
		UpdateTurn(target.position, attackTurnSpeed);
	}
	
	/// <summary>
	/// Counts the columns whose IsAlive is true, that is, those not breaking or broken.
	/// </summary>
	int ColumnsAliveQuantity()
	{
		int total = 0;
		
		for(int i = 0;i < columns.Length;i++)
		{
			if(!columns[i].IsAlive())
			{
				continue;
			}
			
			total++;
		}
		
		return total;
	}
	
	/// <summary>
	/// Starts the presentation from whatever state is current.
	/// </summary>
	public override void WakeUp()
	{
		SetState(State.Presenting);
	}
	public override void Sleep()
	{
		SetState(State.Freeze);
	}
	/// <summary>
	/// Goes straight to Die, which fires whenDie and plays the death clip.
	/// </summary>
	public override void Die()
	{
		SetState(State.Die);
	}
}
