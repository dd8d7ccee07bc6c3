using UnityEngine;

/// <summary>
/// Those are the main elements of the game.
/// </summary>

public class Character : BasicObject 
{
	public CharacterController controller;					// Character controller.
	public Rigidbody physics;								// Character physics.
	public Animation animator;								// Animation component of character.
	public bool useGravity;									// Is using gravity function.
	protected float gravity;								// Value of gravity.
	protected float animationTimePrevious;					// Time of previous animation.
	public float pushPower = 100;								// Power of push.
	public float pushArea = 4;								// Area of push when hit a rigidbody.
	
	/// <summary>
	/// Raises the controller collider hit event.
	/// </summary>
	/// <param name="hit">
	/// Collider hit.
	/// </param>
	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		// Hits on inactive objects are ignored.
		if(!hit.gameObject.activeSelf) return;
		
		Rigidbody pushed = hit.collider.attachedRigidbody;

		// No rigidbody attached or is kinematic (not physical enough) so do nothing.
		if (pushed == null || pushed.isKinematic) return; 
		
		// The push starts from the character's position, so bodies farther than pushArea from it
		// get no force.
		pushed.AddExplosionForce(pushPower, transform.position, pushArea);
	}
	
	/// <summary>
	/// Start this base instance.
	/// </summary>
	protected void StartCharacter()
	{
		StartBase();
	}
	
	/// <summary>
	/// Update this base instance.
	/// </summary>
	protected bool UpdateCharacter()
	{
		if(!UpdateBase()) return false;
		
		if(useGravity)
		{
			// Gravity builds up as a downward speed each frame and is applied as a move; with
			// gravity -9.81 and a step of 0.02, the speed grows by about 0.2 per frame.
			gravity += Physics.gravity.y * GameController.GetDTWithGameSpeed();
			Move(Vector3.up * gravity * GameController.GetDTWithGameSpeed());
			// Checked after Move, so isGrounded reflects this frame's fall, and the speed resets
			// on landing instead of building up while standing.
			if(controller != null)
			if(controller.isGrounded)
			{
				gravity = 0;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Plays the animation.
	/// </summary>
	/// <param name="animation">
	/// Animation to play.
	/// </param>
	protected void PlayAnimation(AnimationClip animation)
	{
		if(animator == null) return;
		if(animation == null) return;
		
		animator.clip = animation;
		animator.CrossFade(animator.clip.name);
		// Reset to -1 whenever a new clip starts.
		animationTimePrevious = -1;
	}
	
	/// <summary>
	/// Plays the animation, getting one of the array randomly.
	/// </summary>
	/// <param name="animation">
	/// Animation to play.
	/// </param>
	protected void PlayAnimation(AnimationClip[] animations)
	{
		// An empty array throws; the int Range excludes its upper bound, so every clip can be
		// picked.
		PlayAnimation(animations[Random.Range(0, animations.Length)]);
	}
	
	/// <summary>
	/// Checks all animation, if is equal to the parameter one and is playing, the method does nothing.
	/// </summary>
	/// <param name="animation">
	/// Animation target comparison.
	/// </param>
	protected void CheckAndPlayAnimation(AnimationClip animation)
	{
		// The same clip still playing is left alone so it does not restart; animator must not be
		// null here.
		if(animator.clip == animation)
		if(animator.isPlaying)
		{
			return;
		}
		
		PlayAnimation(animation);
	}
	
	/// <summary>
	/// Checks the current animation, if is equal to any currently animation and is playing, the method does nothing, but plays again.
	/// </summary>
	protected void CheckAndPlayCurrentAnimation()
	{
		if(animator == null) return;
		
		// Replays the current clip only once it has stopped.
		CheckAndPlayAnimation(animator.clip);
	}
	
	/// <summary>
	/// Animations the end.
	/// </summary>
	/// <returns>
	/// <c>true</c>, if it ends, <c>false</c> otherwise.
	/// </returns>
	protected bool AnimationEnds()
	{
		// Without an Animation component, animations count as ended.
		if(animator == null) return true;
		
		return !animator.isPlaying;
	}
	
	/// <summary>
	/// Moves the character.
	/// </summary>
	/// <param name="displacement">
	/// Target displacement.
	/// </param>
	public void Move(Vector3 displacement)
	{
		// Without a CharacterController the move is a plain translate in local space, with no
		// collision.
		if(controller == null)
		{
			transform.Translate(displacement);
			return;
		}
		
		controller.Move(displacement);
	}
	
	/// <summary>
	/// Wakes up.
	/// </summary>
	public virtual void WakeUp()
	{}
	
	/// <summary>
	/// Sleep.
	/// </summary>
	public virtual void Sleep()
	{}
	
	/// <summary>
	/// Called by actions to throw out from this game.
	/// </summary>
	public virtual void Die()
	{
		// By default death just destroys the object; subclasses may override it.
		DestroyBasicObject();
	}
}
