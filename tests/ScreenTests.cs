using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>S1 to S5 and F10's plot effects: effects, flashes, fades, covers, brightness, lights, video, animation.</summary>
public class ScreenTests : GameTest
{
	/// <summary>Runs the actions as a stage's trigger under the player's feet does, on the next playable frame.</summary>
	static void Run(params Action[] actions)
	{
		Scenes.Trigger("Trigger Test", GameController.GetDynamicWorld().transform, 0, 0, 2, actions);
		Step(1);
	}

	static Action DropSound(string clip)
	{
		Action action = new Action();
		action.dropSounds = new[] { new ActionDropSound { sound = Scenes.SoundPrefab(clip, 1) } };
		return action;
	}

	static ActionsGroup Actions(params Action[] actions)
	{
		return new ActionsGroup { actions = actions };
	}

	static bool Played(string clip)
	{
		return EngineHost.Events.Contains("play " + clip);
	}

	/// <summary>
	/// An effect prefab: at its start a shine fades in; at 0.5 s sparks are dropped and a sound plays;
	/// when it has ended, another sound.
	/// </summary>
	static Effect EffectPrefab(float duration)
	{
		Effect effect = EngineHost.CreatePrefab("Effect").AddComponent<Effect>();
		effect.duration = duration;
		RenderersWithFade shine = Scenes.Add<RenderersWithFade>("Shine", effect.transform);
		shine.appearDuration = 0.25f;
		shine.disappearDuration = 0.25f;
		EngineHost.SetMaterials(shine.gameObject.AddComponent<Renderer>(), EngineHost.Material("shine", Color.white));
		ParticleSystem sparks = Scenes.Add<ParticleSystem>("Sparks", effect.transform);
		EngineHost.SetParticles(sparks, 60, 1, false, 0.2f);
		effect.effectAtStart.renderersToShow = shine;
		effect.effects = new[]
		{
			new EffectStep
			{
				timeToWork = 0.5f,
				particleSystemsDrop = new ParticleSystemManagerDrop { particleSystems = new[] { sparks } },
				actions = Actions(DropSound("sparkle")),
			},
		};
		effect.actionsWhenFinish = Actions(DropSound("effect end"));
		return effect;
	}

	[Fact]
	public void DroppedEffectShowsItsStepsRunsItsActionsAndEnds()
	{
		PlayStage();
		Scenes.Add<EffectsBox>("Effects", null);
		Step(1);
		Action drop = new Action();
		drop.dropEffects = new[] { new ActionDropEffect { effect = EffectPrefab(1) } };
		Run(drop);

		Effect effect = EngineHost.FindAll<Effect>().Single();
		Renderer shine = effect.GetComponentsInChildren<Renderer>()[0];
		ParticleSystem sparks = effect.GetComponentsInChildren<ParticleSystem>()[0];
		Assert.Equal(Effect.State.Showing, effect.state);
		Assert.Same(EffectsBox.Get().transform, effect.transform.parent);
		Step(20);
		Assert.True(shine.enabled);
		Assert.Equal(1f, shine.material.color.a, 2);
		Assert.False(Played("sparkle"));
		Step(15);
		Assert.True(Played("sparkle"));
		Step(30);
		Assert.Equal(Effect.State.Disappearing, effect.state);
		Step(30);
		Assert.False(shine.enabled);
		Assert.True(sparks.particleCount > 0);
		Assert.False(Played("effect end"));
		Assert.True(StepUntil(() => effect == null, 20));
		Assert.True(Played("effect end"));
	}

	[Fact]
	public void EffectSwitchedOnStaysUntilSwitchedOffAndItsEndStepIsSeenToItsEnd()
	{
		PlayStage();
		Effect effect = Scenes.Add<Effect>("Effect", GameController.GetDynamicWorld().transform);
		effect.useDuration = false;
		ParticleSystem smoke = Scenes.Add<ParticleSystem>("Smoke", effect.transform);
		EngineHost.SetParticles(smoke, 60, 0.5f, false, 0.2f);
		effect.effectAtEnd.particleSystemsDrop.particleSystems = new[] { smoke };
		Step(60);
		Action on = new Action();
		on.turnOnEffects = new[] { effect };
		Run(on);
		Step(120);
		Assert.Equal(Effect.State.Showing, effect.state);

		Action off = new Action();
		off.turnOffEffects = new[] { effect };
		Run(off);
		Assert.Equal(Effect.State.Disappearing, effect.state);
		Step(10);
		Assert.True(effect != null);
		Assert.True(smoke.particleCount > 0);
		Assert.True(StepUntil(() => effect == null, 60));
	}
}
