using UnityEngine;

/// <summary>
/// Particle systems that start and stop emitting together.
/// </summary>
[System.Serializable]
public class ParticleSystemManagerShow
{
	public ParticleSystem[] particleSystems;

	public void Start()
	{
		foreach (ParticleSystem particleSystem in this.particleSystems)
		{
			particleSystem.enableEmission = true;
		}
	}

	public void Stop()
	{
		foreach (ParticleSystem particleSystem in this.particleSystems)
		{
			particleSystem.enableEmission = false;
		}
	}

	/// <summary>
	/// True while any of them still emits or still has particles; a stopped system stays alive
	/// until its last particle dies.
	/// </summary>
	public bool IsAlive()
	{
		foreach (ParticleSystem particleSystem in this.particleSystems)
		{
			if (particleSystem.enableEmission || particleSystem.particleCount > 0)
			{
				return true;
			}
		}

		return false;
	}
}
