/*
 * Switches a pipe's particle emitters between two states. TurningOn enables the drop emitters at
 * once and the impact emitters after timeToStartImpacts of game-speed time; Idle disables both.
 * Every frame, drop particles expected to pass below the finish location are removed, and impact
 * systems are held at the impact location's height once the delay has passed. The test flags
 * trigger TurnOn and TurnOff from the inspector and clear themselves.
 */
using UnityEngine;

public class UnderworldSewerWaterPipe : BasicObject
{
	public enum State
	{
		Idle,
		TurningOn
	}

	public ParticleSystem[] particleSystemsDrop;
	public ParticleSystem[] particleSystemsImpact;
	public Transform locationForParticleSystemsToFinishDrop;
	public Transform locationForParticleSystemsToImpact;

	public State state;
	public float stateTimer;
	public bool initialized;

	// Tests:

	public bool testTurnOn;
	public bool testTurnOff;

	public float particleSystemsDropLifeTimeDecrement = 0.125f;
	public float timeToStartImpacts = 0.125f;

	void Start()
	{
		StartBase();

		if (!initialized)
		{
			SetState(State.Idle);
			initialized = true;
		}
	}

	void Update()
	{
		if (!UpdateBase())
			return;

		switch (state)
		{
			case State.TurningOn:
				// testTurnOff is read only while turning on, and testTurnOn only while idle.
				if (testTurnOff)
				{
					TurnOff();
					testTurnOff = false;
				}
				else if (stateTimer < timeToStartImpacts)
				{
					stateTimer += GameController.GetDTWithGameSpeed();
					if (stateTimer >= timeToStartImpacts)
					{
						TurnOnParticleSystems(particleSystemsImpact);
					}
				}
				break;
			case State.Idle:
				if (testTurnOn)
				{
					TurnOn();
					testTurnOn = false;
				}
				break;
		}

		if (locationForParticleSystemsToFinishDrop != null)
		{
			foreach(ParticleSystem particleSystem in particleSystemsDrop)
			{
				// Sized to the live count so GetParticles returns every particle; those given
				// lifetime 0 disappear when the array is written back.
				ParticleSystem.Particle[] currentParticles = new ParticleSystem.Particle[particleSystem.particleCount];
				int numParticlesFound = particleSystem.GetParticles(currentParticles);
				for (int i = 0; i < currentParticles.Length; i++)
				{
					Vector3 currentPosition = particleSystem.transform.position;
					// Height is the system's y plus the particle's y, plus an estimated fall of
					// lifetime times frame time times scaled gravity. At y 10 with particle y -2,
					// lifetime 2, frame 0.02, modifier 1 and gravity -9.81, this gives about 7.61,
					// so a finish height of 8 removes the particle.
					if (currentPosition.y + currentParticles[i].position.y +
						currentParticles[i].lifetime * Time.deltaTime * (particleSystem.gravityModifier * Physics.gravity.y) <
                        locationForParticleSystemsToFinishDrop.transform.position.y)
					{
						currentParticles[i].lifetime = 0;
					}
                }
				particleSystem.SetParticles(currentParticles, numParticlesFound);
			}
		}

		if (locationForParticleSystemsToImpact != null && stateTimer >= timeToStartImpacts)
		{
			foreach (ParticleSystem particleSystem in particleSystemsImpact)
			{
				particleSystem.transform.position = V3.SetY(particleSystem.transform.position, locationForParticleSystemsToImpact.position.y);
			}
		}
	}

	void SetState(State newState)
	{
		switch (newState)
		{
			case State.Idle:
				TurnOffParticleSystems(particleSystemsDrop);
				TurnOffParticleSystems(particleSystemsImpact);
				break;
			case State.TurningOn:
				// Restarted so the impact delay counts from this TurnOn.
				stateTimer = 0;
				TurnOnParticleSystems(particleSystemsDrop);
				break;
		}
		state = newState;
	}

	void ChangeParticleSystemsState(ParticleSystem[] particleSystems, bool on)
	{
		foreach(ParticleSystem particleSystem in particleSystems)
		{
			particleSystem.enableEmission = on;
		}
	}

	void TurnOnParticleSystems(ParticleSystem[] particleSystems)
	{
		ChangeParticleSystemsState(particleSystems, true);
	}

	void TurnOffParticleSystems(ParticleSystem[] particleSystems)
	{
		ChangeParticleSystemsState(particleSystems, false);
	}

	public void TurnOn()
	{
		// Already on: returning keeps the running impact timer from restarting.
		if (state == State.TurningOn)
			return;

		SetState(State.TurningOn);
	}

	public void TurnOff()
	{
		if (state == State.Idle)
			return;

		SetState(State.Idle);
	}
}
