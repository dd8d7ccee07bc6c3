/*
 * Models one breakable column. CheckAndBreak moves it from Idle to Damaged to Breaking when the
 * given area overlaps its collision area. Update turns Breaking into Broken once the breaking
 * animation stops playing, and drives the animation-timed shooters. Entering each state fires that
 * state's effect group and plays its clip.
 */
using UnityEngine;

public class AuditoriumEnemyBossColumn : BasicObject {

	public enum State
	{
		Idle,
		Damaged,
		Breaking,
		Broken
	}
	
	public Animation animator;
	
	public AnimationClip animationIdle;
	public AnimationClip animationDamaged;
	public AnimationClip animationBreaking;
	public AnimationClip animationBroken;
	
	public AnimationsWithShooters[] animationsShooters;
	
	public Shooter.Group whenReceiveDamage;
	public Shooter.Group whenBreak;
	public Shooter.Group whenBreakingEnds;
	
	public Transform attackColisionArea;

	public State state;
	
	public bool initialized;
	
	/// <summary>
	/// Set to -1 by PlayAnimation, so the next Update sees a changed time and runs the shooters.
	/// </summary>
	private float animationTimePrevious;
	
	// Use this for initialization
	void Start () {
		StartBase();
		
		if(!initialized)
		{
			SetState(State.Idle);
			initialized = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(!UpdateBase())
		{
			return;
		}
		
		if(!initialized)
		{
			SetState(State.Idle);
			initialized = true;
		}
		
		if(animationTimePrevious != animator[animator.clip.name].time)
		{
			foreach(AnimationsWithShooters aws in animationsShooters)
			{
				aws.Update(animator, animationTimePrevious, transform, transform);
			}
		
			animationTimePrevious = animator[animator.clip.name].time;
		}
		
		// The Animation component no longer playing marks the end of breaking.
		if(state == State.Breaking && !animator.isPlaying)
		{
			SetState(State.Broken);
		}
	}
	
	/// <summary>
	/// Only Idle and Damaged columns react. An Idle column goes to Damaged when a damaged clip
	/// exists, and otherwise straight to Breaking; a Damaged column goes to Breaking. True means
	/// the state changed, and Breaking and Broken columns always return false.
	/// </summary>
	public bool CheckAndBreak(Transform checker)
	{
		if(state == State.Idle || state == State.Damaged)
		{
			if(SSUtils.CheckCollision2D(attackColisionArea, checker))
			{
				if(state == State.Idle && animationDamaged != null)
				{
					SetState(State.Damaged);
				}
				else
				{
					SetState(State.Breaking);
				}
				return true;
			}
		}
		return false;
	}
	
	public bool IsAlive()
	{
		return state != State.Breaking && state != State.Broken;
	}
	
	void SetState(State newState)
	{
		switch(newState)
		{
		case State.Idle:
			PlayAnimation(animationIdle);
			break;
		case State.Damaged:
			whenReceiveDamage.Shoot();
			
			PlayAnimation(animationDamaged);
			break;
		case State.Breaking:
			whenBreak.Shoot();
			
			PlayAnimation(animationBreaking);
			break;
		case State.Broken:
			whenBreakingEnds.Shoot();
			
			PlayAnimation(animationBroken);
			break;
		}
		state = newState;
	}
	
	void PlayAnimation(AnimationClip animation)
	{
		if(animator == null)
		{
			return;
		}
		
		if(animation == null)
		{
			return;
		}
		
		// The clip is assigned first because CrossFade is called with its name.
		animator.clip = animation;
		animator.CrossFade(animator.clip.name);
		
		animationTimePrevious = -1;
	}
}
