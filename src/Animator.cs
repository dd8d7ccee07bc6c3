using UnityEngine;

/// <summary>
/// Wraps a Unity Animation; Play only queues a clip, and the next Update starts it.
/// </summary>
public class Animator : BasicObject 
{
	public Animation animator;									// Unity's Animation class.
	public AnimationClip animationAtStart;						// The animation to play at start.
	public bool playAnimationOnUpdate;							// PlayAnimation only on update. This option avoids the recursive of the call in PlayAnimation of CheckpointManager.
	public bool playAnimationOnUpdateUseFade;					// Use fade at new animation.
	public float playAnimationOnUpdateFadeLength;				// Length if the fade is used.
	public Shooter playAnimationOnUpdateWhenEnd;				// When animation ends shoots the targeted Shooter.
	
	private void Start()
	{
		StartBase();
		
		// Automatically to play the defined animation.
		if(animationAtStart != null)
		{
			Play(animationAtStart);
			// Cleared so the start clip is never queued again.
			animationAtStart = null;
		}
	}

	private void Update()
	{
		if(!UpdateBase()) return;	
	
		// Queued playback starts here, cross-fading over the stored length or playing plainly.
		if(playAnimationOnUpdate)
		{
			if(playAnimationOnUpdateUseFade)
			{
				animator.CrossFade(animator.clip.name, playAnimationOnUpdateFadeLength);
			}
			else
			{
				animator.Play();
			}
			playAnimationOnUpdate = false;	
		}
		
		// Checks if the animation is playing.
		if(animator != null)
		if(animator.clip != null)
		if(playAnimationOnUpdateWhenEnd != null)
		if(!animator.IsPlaying(animator.clip.name))
		{
			// The shooter is cleared before Shoot, so one that queues a new animation here keeps
			// its new finish shooter and the old one fires only once.
			Shooter localPlayAnimationOnUpdateWhenEnd = playAnimationOnUpdateWhenEnd;
			playAnimationOnUpdateWhenEnd = null;
			localPlayAnimationOnUpdateWhenEnd.Shoot();
		}
	}
	
	public void Play(AnimationClip animationNew, Shooter whenAnimationEndsNew, bool useFade, float fadeLength)
	{
		if(animator == null) return;
		
		// A null clip is ignored; use Stop to halt.
		if(animationNew == null) return;
		
		animator.clip = animationNew;
		playAnimationOnUpdate = true;
		playAnimationOnUpdateUseFade = useFade;
		playAnimationOnUpdateFadeLength = fadeLength;
		playAnimationOnUpdateWhenEnd = whenAnimationEndsNew;
	}
	
	public void Play(AnimationClip animationNew, Shooter whenAnimationEndsNew, bool useFade)
	{
		// When only useFade is given, the fade length is 1.
		Play(animationNew, whenAnimationEndsNew, useFade, 1);
	}
	
	public void Play(AnimationClip animationNew, Shooter whenAnimationEndsNew)
	{
		Play(animationNew, whenAnimationEndsNew, false);
	}
	
	public void Play(AnimationClip animationNew)
	{
		Play(animationNew, null);
	}
	
	public void Stop()
	{
		if(animator == null) return;
		
		animator.Stop();
	}
}
