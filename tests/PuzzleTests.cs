using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Z1 to Z8: the stage puzzles of the auditorium, the underworld and the stakes.</summary>
public class PuzzleTests : GameTest
{
	static Transform World()
	{
		return GameController.GetDynamicWorld().transform;
	}

	static T Part<T>(string name) where T : Component
	{
		return Scenes.Add<T>(name, World());
	}

	static Action Sound(string clip)
	{
		Action action = new Action();
		ActionDropSound drop = new ActionDropSound();
		drop.sound = Scenes.SoundPrefab(clip, 0.1f);
		action.dropSounds = new[] { drop };
		return action;
	}

	/// <summary>A group of one shooter that drops a sound of the given clip.</summary>
	static Shooter.Group Shoots(string clip)
	{
		Shooter shooter = Part<Shooter>("Shooter " + clip);
		shooter.useTimeToShoot = false;
		shooter.actions.actions = new[] { Sound(clip) };
		Shooter.Group group = new Shooter.Group();
		group.shooters = new[] { shooter };
		return group;
	}

	static int Played(string clip)
	{
		return EngineHost.Events.Count(e => e == "play " + clip);
	}

	/// <summary>An action whose world part is filled by the given setter.</summary>
	static Action Worlds(System.Action<ActionsOverWorlds> set)
	{
		Action action = new Action();
		action.worlds = new ActionsOverWorlds();
		set(action.worlds);
		return action;
	}

	static void RunAt(float z, Action action)
	{
		Scenes.Trigger("Run " + z, World(), 0, z, 1, action);
	}

	/// <summary>From a standstill, walks about 7 m up the stage and waits a second.</summary>
	static void Walk()
	{
		Hold(KeyCode.W, 55);
		Step(60);
	}

	static Action AddPower(AuditoriumPowerCore core)
	{
		return Worlds(w =>
		{
			w.auditorium = new ActionsOverWorldAuditorium();
			w.auditorium.on = true;
			w.auditorium.addPowerToPowerCore = core;
		});
	}

	[Fact]
	public void EachBatteryAddsPowerToTheCoreAndTheGoalFiresOnce()
	{
		PlayStage();
		AuditoriumPowerCore core = Part<AuditoriumPowerCore>("Core");
		core.powerGoal = 2;
		core.shootersWhenAddPower = Shoots("power");
		core.shootersWhenReachPowerGoal = Shoots("goal");
		RunAt(2, AddPower(core));
		RunAt(4, AddPower(core));
		RunAt(6, AddPower(core));
		Walk();
		Assert.Equal(3, core.powerCurrent);
		Assert.Equal(3, Played("power"));
		Assert.Equal(1, Played("goal"));
	}

	static Action Frame(System.Action<ActionsOverWorldUnderworld> set)
	{
		return Worlds(w =>
		{
			w.underworld = new ActionsOverWorldUnderworld();
			w.underworld.on = true;
			set(w.underworld);
		});
	}

	static Action PutInSlot(UnderworldExperimentFrameSlot slot, Item.Type type)
	{
		return Frame(u =>
		{
			ActionsOverWorldUnderworld.SetExperimentFrameSlotItem put = new ActionsOverWorldUnderworld.SetExperimentFrameSlotItem();
			put.slot = slot;
			put.itemType = type;
			u.setExperimentFrameSlotsItem = new[] { put };
		});
	}

	static UnderworldExperimentFrameCore.Slot Slot(string name, Item.Type goal)
	{
		UnderworldExperimentFrameCore.Slot slot = new UnderworldExperimentFrameCore.Slot();
		slot.reference = Part<UnderworldExperimentFrameSlot>(name);
		slot.itemGoal = goal;
		return slot;
	}

	[Fact]
	public void TheExperimentFrameFiresItsGoalOnceWhenEverySlotHoldsItsItem()
	{
		PlayStage();
		UnderworldExperimentFrameCore core = Part<UnderworldExperimentFrameCore>("Frame");
		core.slots = new[] { Slot("Left", Item.Type.AuditoriumRune01), Slot("Right", Item.Type.CaveCenterDoorKey) };
		core.whenReachGoal = Shoots("frame done");
		RunAt(1, Frame(u => u.turnOnExperimentFramesCoreCheck = new[] { core }));
		RunAt(2, PutInSlot(core.slots[0].reference, Item.Type.AuditoriumRune01));
		RunAt(3, PutInSlot(core.slots[1].reference, Item.Type.AuditoriumRune01));
		RunAt(5, PutInSlot(core.slots[1].reference, Item.Type.CaveCenterDoorKey));
		Hold(KeyCode.W, 28);
		Step(10);
		Assert.True(core.checking);
		Assert.Equal(0, Played("frame done"));
		Walk();
		Assert.Equal(1, Played("frame done"));
		Assert.False(core.checking);
	}

	static ParticleSystem Particles(string name, Transform parent, float y)
	{
		ParticleSystem system = Scenes.Add<ParticleSystem>(name, parent);
		system.transform.position = V3.SetYResetXZ(y);
		return system;
	}

	static UnderworldSewerWaterPipe Pipe(string name, Transform parent)
	{
		UnderworldSewerWaterPipe pipe = Scenes.Add<UnderworldSewerWaterPipe>(name, parent);
		ParticleSystem drops = Particles("Drops", pipe.transform, 3);
		drops.gravityModifier = 1;
		pipe.particleSystemsDrop = new[] { drops };
		pipe.particleSystemsImpact = new[] { Particles("Impacts", pipe.transform, 3) };
		pipe.locationForParticleSystemsToFinishDrop = Scenes.Make("Floor", pipe.transform, 0, 2, 0).transform;
		pipe.locationForParticleSystemsToImpact = Scenes.Make("Impact", pipe.transform, 0, 0.5f, 0).transform;
		return pipe;
	}

	static bool[] Emitting(params ParticleSystem[] systems)
	{
		return systems.Select(s => s.enableEmission).ToArray();
	}

	[Fact]
	public void SewerPipesStartTheirDropsAndThenTheirImpactsAndStopBoth()
	{
		PlayStage();
		UnderworldSewerWaterPipeGroup group = Part<UnderworldSewerWaterPipeGroup>("Pipes");
		UnderworldSewerWaterPipe first = Pipe("First", group.transform);
		UnderworldSewerWaterPipe second = Pipe("Second", group.transform);
		second.gameObject.SetActive(false);
		ParticleSystem drops = first.particleSystemsDrop[0];
		ParticleSystem impacts = first.particleSystemsImpact[0];
		RunAt(0, Frame(u => u.turnOnWaterGroupOfPipes = new[] { group }));
		Step(3);
		Assert.Equal(new[] { true, false, true }, Emitting(drops, impacts, second.particleSystemsDrop[0]));
		Step(10);
		Assert.True(impacts.enableEmission);
		Assert.Equal(0.5f, impacts.transform.position.y, 3);

		// Drops end at the floor marker long before their lifetime.
		Step(120);
		Assert.InRange(drops.particleCount, 1, 8);
		RunAt(2, Frame(u => u.turnOffWaterPipes = new[] { first }));
		Walk();
		Assert.Equal(new[] { false, false, true }, Emitting(drops, impacts, second.particleSystemsDrop[0]));
	}

	static StakesTorch Torch(string name, Transform parent)
	{
		StakesTorch torch = Scenes.Add<StakesTorch>(name, parent);
		LightObject light = Scenes.Add<LightObject>("Light", torch.transform);
		light.lights = new[] { light.gameObject.AddComponent<Light>() };
		light.lights[0].intensity = 0;
		light.shiningRange.min = light.shiningRange.max = 1;
		torch.lights = new[] { light };
		torch.particleSystems = new[] { Particles("Fire", torch.transform, 2) };
		torch.particleSystems[0].enableEmission = false;
		return torch;
	}

	static bool[] Lit(StakesTorch[] torches)
	{
		return torches.Select(t => t.particleSystems[0].enableEmission).ToArray();
	}

	[Fact]
	public void CaveAndStakesActionsLightTorchGroupsOneByOneAndPutThemOut()
	{
		PlayStage();
		StakesTorchGroup group = Part<StakesTorchGroup>("Torches");
		group.useSequence = true;
		group.whenTurnTorchesOn = Shoots("torch");
		StakesTorch[] torches = { Torch("First", group.transform), Torch("Second", group.transform), Torch("Third", group.transform) };
		RunAt(0, Worlds(w =>
		{
			w.cave = new ActionsOverWorldCave();
			w.cave.on = true;
			w.cave.groupOfTorchesToTurnOn = new[] { group };
		}));
		Step(3);
		Assert.Equal(new[] { true, false, false }, Lit(torches));
		Step(30);
		Assert.Equal(new[] { true, true, false }, Lit(torches));
		Step(30);
		Assert.Equal(new[] { true, true, true }, Lit(torches));
		Assert.Equal(3, Played("torch"));
		Assert.Equal(1f, torches[0].lights[0].lights[0].intensity, 3);

		group.useSequence = false;
		RunAt(2, Worlds(w =>
		{
			w.stakes = new ActionsOverWorldStakes();
			w.stakes.on = true;
			w.stakes.groupOfTorchesToTurnOff = new[] { group };
		}));
		Walk();
		Assert.Equal(new[] { false, false, false }, Lit(torches));
		Assert.Equal(0f, torches[2].lights[0].lights[0].intensity, 3);
	}

	static Action Stakes(System.Action<ActionsOverWorldStakes> set)
	{
		return Worlds(w =>
		{
			w.stakes = new ActionsOverWorldStakes();
			w.stakes.on = true;
			set(w.stakes);
		});
	}

	static Action Kill(ActionsOverWorldStakes.KillPlayerType type)
	{
		return Stakes(s => s.killPlayer = type);
	}

	/// <summary>Shooters that kill the player at once, as the lost souls do.</summary>
	static Shooter.Group Dies()
	{
		Shooter.Group group = Shoots("caught");
		group.shooters[0].actions.actions = new[] { group.shooters[0].actions.actions[0], Scenes.Plot(Action.Plot.DieInstant) };
		return group;
	}

	/// <summary>The darkness's manager, whose kill effect tells it to kill, and one dark area about 6 m up the stage.</summary>
	static StakesDarknessArea Darkness()
	{
		StakesDarknessManager manager = Part<StakesDarknessManager>("Darkness");
		manager.antidoteItemType = Item.Type.StakesTorch;
		manager.antidoteItemMoment = 1;
		manager.timeToKill = 1;
		manager.sound = Scenes.SoundPrefab("danger", 1);
		manager.killEffect = EngineHost.CreatePrefab("Lost souls").AddComponent<Effect>();
		manager.killEffect.effectAtStart.actions.actions = new[] { Kill(ActionsOverWorldStakes.KillPlayerType.LostSoulDarkness) };
		manager.whenKill = Dies();
		StakesDarknessArea area = Scenes.Make("Dark", World(), 0, 0, 6).AddComponent<StakesDarknessArea>();
		area.transform.localScale = V3.SetXYZ(4, 4, 4);
		return area;
	}

	static void UntilPlayingAgain()
	{
		Assert.True(StepUntil(() => LevelManager.Get().InIdleState(), 400));
	}

	[Fact]
	public void InTheDarknessWithoutTheAntidoteTheDangerGrowsAndTheLostSoulsKill()
	{
		PlayStage();
		StakesDarknessArea area = Darkness();
		Hold(KeyCode.W, 55);
		Step(20);
		Assert.InRange(area.soundCurrent.volumeBeforeFilter, 0.1f, 0.9f);
		Assert.Equal(0, Played("caught"));
		Assert.True(StepUntil(() => !LevelManager.Get().InIdleState(), 60));
		Assert.Equal(1, Played("caught"));
		Assert.Equal(LevelManager.State.WaitAfterInstantDead, LevelManager.Get().state);
		UntilPlayingAgain();
		Assert.Equal(0f, PlayerController.Get().transform.position.z, 1);
	}

	[Fact]
	public void TheLitTorchInHandKeepsTheDarknessAwayAndLeavingItDrainsTheDangerTwiceAsFast()
	{
		PlayStage();
		StakesDarknessArea area = Darkness();
		Item torch = Scenes.ItemPrefab("torch", ItemGroup.Type.Tools, 0);
		torch.itemType = Item.Type.StakesTorch;
		torch.moment = 1;
		PlayerController.Get().ReceiveItems(new[] { torch });
		Step(2);
		Press(KeyCode.Alpha1);
		Step(20);
		Hold(KeyCode.W, 55);
		Step(120);
		Assert.True(LevelManager.Get().InIdleState());
		Assert.Equal(0f, area.timeCurrent);

		// The torch goes out: the danger grows, and walking out of the dark drains it at twice the speed.
		PlayerController.Get().inventory.itemCurrent.moment = 0;
		Step(30);
		Assert.Equal(0.5f, area.timeCurrent, 1);
		Hold(KeyCode.D, 25);
		float danger = area.timeCurrent;
		Step(6);
		Assert.Equal(danger - 0.2f, area.timeCurrent, 3);
		Assert.True(StepUntil(() => area.timeCurrent == 0, 30));
		Assert.Equal(0, Played("caught"));
	}
}
