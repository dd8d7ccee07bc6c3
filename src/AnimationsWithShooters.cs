using UnityEngine;

/// <summary>
/// Moments of one animation clip, each firing its shooters and dropping its sound when the clip
/// time passes it. The sound is played at the location given to Update and under its parent.
/// </summary>
[System.Serializable]
public class AnimationsWithShooters
{
	public AnimationClip animation;
	public Moment[] moments;

	[System.Serializable]
	public class Moment
	{
		public float time;
		public Shooter.Group shooters;
		public Sound sound;
	}

	/// <summary>
	/// Works only while animation is the animator's clip. A moment fires when the clip time went
	/// past it since animationTimePrevious; a looping clip's time keeps growing past its length,
	/// so each lap counts once, and a previous time of -1 lets a moment at 0 fire.
	/// </summary>
	public void Update(Animation animator, float animationTimePrevious, Transform location, Transform parent)
	{
		if (animator.clip != this.animation)
		{
			return;
		}

		float animationTimeCurrent = animator[this.animation.name].time;

		foreach (Moment moment in this.moments)
		{
			if (GetLap(animationTimeCurrent, moment.time) > GetLap(animationTimePrevious, moment.time))
			{
				moment.shooters.Shoot();
				AudioManager.PlaySound(moment.sound, location, parent);
			}
		}
	}

	/// <summary>
	/// How many times the clip time has passed momentTime: -1 before it (and before the clip
	/// starts), 0 from it to one length later, and so on.
	/// </summary>
	private int GetLap(float animationTime, float momentTime)
	{
		if (animationTime < 0f)
		{
			return -1;
		}

		return (int)System.Math.Floor((animationTime - momentTime) / this.animation.length);
	}
}
