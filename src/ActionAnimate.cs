using UnityEngine;

/// <summary>
/// Controls all actions of animation.
/// </summary>

[System.Serializable]
public class ActionAnimate 
{
	public Animator[] animators;							// Animators to change animation.
	public AnimationClip animation;							// Animation to play.
	public bool useFade;									// Use fade with new animation.
	public float fadeLength;								// Length of fade if useFade is true.
	public Shooter whenFinish;								// Shoots if the animation ends.
	
	public ActionAnimate()
	{}
	
	/// <summary>
	/// Plays the animations.
	/// </summary>
	public void Make()
	{
		// Every listed animator gets the same clip, fade and finish shooter.
		foreach(Animator animator in animators)
		{
			// A null clip stops each animator instead of playing, so leaving animation empty acts
			// as a stop command.
			if(animation == null)
			{
				animator.Stop();
			}
			else
			{
				animator.Play(animation, whenFinish, useFade, fadeLength);	
			}
		}
	}
}
