using UnityEngine;

/// <summary>
/// One-shot particle systems: Drop plays them and each ends its own emission; each is watched
/// until it has stopped playing and its last particle has died.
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
	/// True while any of them still plays or still has particles, so a system dropped this frame,
	/// with no particle born yet, counts.
	/// </summary>
	public bool IsAlive()
	{
		foreach (ParticleSystem particleSystem in this.particleSystems)
		{
			if (particleSystem.IsAlive())
			{
				return true;
			}
		}

		return false;
	}
}
