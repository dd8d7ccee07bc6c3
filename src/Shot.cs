/*
 * A projectile that registers with ShotManager and runs its start actions, then moves along its
 * local Y axis at speed until aliveDuration elapses. It then turns off its particle emitters and
 * destroys its GameObject only once none of them has live particles left. Shoot parents it under
 * the given transform, or under the ShotsBox when none is given, optionally overrides speed and
 * duration, and switches it to Alive.
 */
using UnityEngine;

public class Shot : BasicObject
{
	
	public ParticleEmitter[] particleSystems;
	public ActionsGroup[] actions;
	public float speed = 5.0f;
	public float aliveDuration = 5.0f;
	
	enum State
	{
		Off,
		Alive,
		Dissapearing
	}
	
	/// <summary>
	/// Begins as Off, the enum's default, in which Update does nothing, so the shot stays still
	/// until Shoot switches it to Alive.
	/// </summary>
	State state;
	
	float aliveTime;
	
	
	
	
	void Start ()
	{
		StartBase ();
		
		ShotManager.Add (this);
		
		for (int i = 0; i < actions.Length; i ++)
		{
			actions[i].Make ();
		}
	}
	
	
	void Update ()
	{
		if (!UpdateBase ())
		{
			return;
		}
		
		switch (state)
		{
			case State.Alive:
				aliveTime += GameController.GetDTWithGameSpeed ();
				
				if (aliveTime >= aliveDuration)
				{
					SetState (State.Dissapearing);
				}
				
				else
				{
					transform.Translate (0.0f, speed * GameController.GetDTWithGameSpeed (), 0.0f, Space.Self);
				}
				
				break;
			case State.Dissapearing:
				
				bool everyParticleDissapeared = true;
				
				
				foreach (ParticleEmitter particleSystem in particleSystems)
				{
					if (particleSystem.particleCount > 0)
					{
						everyParticleDissapeared = false;
						break;
					}
					
				}
				
				if (everyParticleDissapeared)
				{
					Destroy (gameObject);
				}
				
				break;
		}
	}
	
	
	void SetState (State newState)
	{
		switch (newState)
		{
			case State.Alive:
				
				for (int i = 0; i < particleSystems.Length; i ++)
				{
					particleSystems[i].emit = true;
				}
				
				aliveTime = 0.0f;
				
				break;
			case State.Dissapearing:
				
				for (int i = 0; i < particleSystems.Length; i ++)
				{
					particleSystems[i].emit = false;
				}
				
				break;
		}
		
		state = newState;
	}
	
	
	public void Shoot (Transform newParent, bool useSpecificSpeed, float specificSpeed, bool useSpecificDuration, float specificDuration)
	{
		if (newParent == null)
		{
			transform.parent = ShotsBox.Get ().transform;
		}
		
		else
		{
			transform.parent = newParent;
		}
		
		
		if (useSpecificSpeed)
		{
			speed = specificSpeed;
		}
		
		if (useSpecificDuration)
		{
			aliveDuration = specificDuration;
		}
		
		
		SetState (State.Alive);
	}
}
