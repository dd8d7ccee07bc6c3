using UnityEngine;

/// <summary>
/// One-shot particle systems: Drop plays them and each ends its own emission, so only their
/// particles are watched.
/// </summary>
[System.Serializable]
public class ParticleSystemManagerDrop
{
	public ParticleSystem[] particleSystems;

	public void Drop()
	{
		foreach (ParticleSystem particleSystem in this.particleSystems)
		{
			particleSystem.Play();
		}
	}

	/// <summary>
	/// True while any of them still has particles.
	/// </summary>
	public bool IsAlive()
	{
		foreach (ParticleSystem particleSystem in this.particleSystems)
		{
			if (particleSystem.particleCount > 0)
			{
				return true;
			}
		}

		return false;
	}
}
