/*
 * Drives the stage's puzzle parts the way a player meets them. Each test builds parts under the
 * running stage's World and hangs Actions on floor triggers placed along z with RunAt. It then
 * holds W so the player walks over the triggers and steps frames before asserting on component
 * state and on how often each clip played. Part, Shoots and Worlds are shared by every test, and
 * Worlds switches all four world sections on so a test fills only the field it checks. Every test
 * calls PlayStage first, because parts are added to World, which belongs to the stage being
 * played.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Z1 to Z8: the stage puzzles of the auditorium, the underworld and the stakes.</summary>
public class PuzzleTests : GameTest
{
	static T Part<T>(string name) where T : Component
	{
		// Every part is added under World, so it lives and updates in the stage being played
		// rather than at the scene root.
		return Scenes.Add<T>(name, World());
	}

	/// <summary>A group of one shooter that drops a sound of the given clip.</summary>
	static Shooter.Group Shoots(string clip)
	{
		Shooter shooter = Part<Shooter>("Shooter " + clip);
		// With useTimeToShoot off, the shooter is expected to fire only when its group fires, so
		// each firing counts as exactly one play of the clip in Played.
		shooter.useTimeToShoot = false;
		shooter.actions.actions = new[] { DropSound(clip) };
		Shooter.Group group = new Shooter.Group();
		group.shooters = new[] { shooter };
		return group;
	}

	/// <summary>An action with its four world parts on; the test fills in what it needs.</summary>
	static Action Worlds()
	{
		Action action = new Action();
		ActionsOverWorlds worlds = action.worlds = new ActionsOverWorlds();
		worlds.cave = new ActionsOverWorldCave();
		worlds.stakes = new ActionsOverWorldStakes();
		worlds.auditorium = new ActionsOverWorldAuditorium();
		worlds.underworld = new ActionsOverWorldUnderworld();
		// The chained assignment sets every section's on flag, so whichever section a test fills
		// is read; no test here switches one back off.
		worlds.cave.on = worlds.stakes.on = worlds.auditorium.on = worlds.underworld.on = true;
		return action;
	}

	static void RunAt(float z, Action action)
	{
		// The trigger sits at x 0 and the given z with size 1, so a walk up the stage from z 0
		// crosses triggers in order of their z.
		Scenes.Trigger("Run " + z, World(), 0, z, 1, action);
	}

	/// <summary>From a standstill, walks about 7 m up the stage and waits a second.</summary>
	static void Walk()
	{
		Hold(KeyCode.W, 55);
		// The second of waiting after the key is released lets actions fired by the last trigger
		// finish before the test asserts.
		Step(60);
	}

	/// <summary>Gives the part an Animator that plays at its start a 0.5 s clip whose event calls the function at 0.25 s.</summary>
	static void ClipCalls(Component part, string function)
	{
		Animator animator = part.gameObject.AddComponent<Animator>();
		animator.animator = part.gameObject.AddComponent<Animation>();
		animator.animationAtStart = EngineHost.AnimationClip(function, 0.5f);
		// functionName is the method the clip's event calls on the part's object, so "AddToCore"
		// or "TurnOn" runs halfway through the 0.5 s clip, about 15 frames after start at 60
		// frames a second.
		animator.animationAtStart.AddEvent(new AnimationEvent { time = 0.25f, functionName = function });
		EngineHost.AddClip(animator.animator, animator.animationAtStart);
	}

	[Fact]
	public void EachBatteryAddsPowerToTheCoreAndTheGoalFiresOnce()
	{
		PlayStage();
		AuditoriumPowerCore core = Part<AuditoriumPowerCore>("Core");
		core.powerGoal = 2;
		core.shootersWhenAddPower = Shoots("power");
		core.shootersWhenReachPowerGoal = Shoots("goal");
		Action battery = Worlds();
		battery.worlds.auditorium.addPowerToPowerCore = core;
		RunAt(2, battery);
		RunAt(4, battery);
		RunAt(6, battery);
		Walk();
		// Power keeps counting past the goal of 2 to reach 3, yet the goal shooters fire only
		// once, when the second battery lands, and not again at the third.
		Assert.Equal(3, core.powerCurrent);
		Assert.Equal(3, Played("power"));
		Assert.Equal(1, Played("goal"));

		// A power switch feeds the same core when its lever's clip calls it; one without a core does nothing.
		AuditoriumPowerSwitch lever = Part<AuditoriumPowerSwitch>("Lever");
		lever.powerCore = core;
		ClipCalls(lever, "AddToCore");
		ClipCalls(Part<AuditoriumPowerSwitch>("Loose"), "AddToCore");
		// The clip's event at 0.25 s falls between frame 10 and frame 40, so power is still 3
		// after the first wait and 4 after the second; the loose switch has no core and adds
		// nothing.
		Step(10);
		Assert.Equal(3, core.powerCurrent);
		Step(30);
		Assert.Equal(4, core.powerCurrent);
		// A switch reaching the core adds a fourth power sound, but the goal stays at one play
		// because it was already reached.
		Assert.Equal(new[] { 4, 1 }, new[] { "power", "goal" }.Select(Played).ToArray());
	}

	static Action PutInSlot(UnderworldExperimentFrameSlot slot, Item.Type type)
	{
		Action action = Worlds();
		ActionsOverWorldUnderworld.SetExperimentFrameSlotItem put = new ActionsOverWorldUnderworld.SetExperimentFrameSlotItem();
		put.slot = slot;
		put.itemType = type;
		// The field takes an array, so one action could fill several slots; each test action here
		// fills one.
		action.worlds.underworld.setExperimentFrameSlotsItem = new[] { put };
		return action;
	}

	static UnderworldExperimentFrameCore.Slot Slot(string name, Item.Type goal)
	{
		UnderworldExperimentFrameCore.Slot slot = new UnderworldExperimentFrameCore.Slot();
		slot.reference = Part<UnderworldExperimentFrameSlot>(name);
		// itemGoal is the item this slot needs; the frame's goal depends on every slot holding its
		// own goal item, not on the slots merely being full.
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
		Action check = Worlds();
		check.worlds.underworld.turnOnExperimentFramesCoreCheck = new[] { core };
		RunAt(1, check);
		RunAt(2, PutInSlot(core.slots[0].reference, Item.Type.AuditoriumRune01));
		// The right slot first receives the rune that belongs to the left, so after the short walk
		// both slots are full but one is wrong and the goal must stay silent.
		RunAt(3, PutInSlot(core.slots[1].reference, Item.Type.AuditoriumRune01));
		RunAt(5, PutInSlot(core.slots[1].reference, Item.Type.CaveCenterDoorKey));
		// About half a Walk: the test's asserts show the triggers at 1, 2 and 3 were crossed while
		// the correcting one at 5 was not.
		Hold(KeyCode.W, 28);
		Step(10);
		Assert.True(core.checking);
		Assert.Equal(0, Played("frame done"));
		Walk();
		Assert.Equal(1, Played("frame done"));
		// Once every slot matches, the goal fires a single time and checking is switched off with
		// it.
		Assert.False(core.checking);
	}

	static ParticleSystem Particles(string name, Transform parent, float y)
	{
		ParticleSystem system = Scenes.Add<ParticleSystem>(name, parent);
		// SetYResetXZ places the system at world height y with x and z at 0, whatever the parent's
		// position.
		system.transform.position = V3.SetYResetXZ(y);
		return system;
	}

	static UnderworldSewerWaterPipe Pipe(string name, Transform parent)
	{
		UnderworldSewerWaterPipe pipe = Scenes.Add<UnderworldSewerWaterPipe>(name, parent);
		ParticleSystem drops = Particles("Drops", pipe.transform, 3);
		// Gravity makes the drops fall from height 3; the floor marker 2 m up is where the pipe is
		// expected to end them early.
		drops.gravityModifier = 1;
		pipe.particleSystemsDrop = new[] { drops };
		pipe.particleSystemsImpact = new[] { Particles("Impacts", pipe.transform, 3) };
		pipe.locationForParticleSystemsToFinishDrop = Scenes.Make("Floor", pipe.transform, 0, 2, 0).transform;
		// The impact marker at 0.5 m is where the test later finds the impact particles, at world
		// height 0.5.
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
		Action on = Worlds();
		on.worlds.underworld.turnOnWaterGroupOfPipes = new[] { group };
		RunAt(0, on);
		Step(3);
		// Three frames in, only the drops emit and the impacts lag behind. The second, inactive
		// pipe's drops read true both here and after the first pipe is turned off, so the off
		// action touches only the pipe it lists.
		Assert.Equal(new[] { true, false, true }, Emitting(drops, impacts, second.particleSystemsDrop[0]));
		Step(10);
		Assert.True(impacts.enableEmission);
		// About 13 frames after the start the impacts have begun and sit at the impact marker's
		// height.
		Assert.Equal(0.5f, impacts.transform.position.y, 3);

		// Drops end at the floor marker long before their lifetime.
		Step(120);
		Assert.InRange(drops.particleCount, 1, 8);
		Action off = Worlds();
		off.worlds.underworld.turnOffWaterPipes = new[] { first };
		// The off trigger at z 2 is crossed by the walk and stops both the drops and the impacts
		// of the first pipe.
		RunAt(2, off);
		Walk();
		Assert.Equal(new[] { false, false, true }, Emitting(drops, impacts, second.particleSystemsDrop[0]));
	}

	static StakesTorch Torch(string name, Transform parent)
	{
		StakesTorch torch = Scenes.Add<StakesTorch>(name, parent);
		LightObject light = Scenes.Add<LightObject>("Light", torch.transform);
		light.lights = new[] { light.gameObject.AddComponent<Light>() };
		light.lights[0].intensity = 0;
		// A range of 1 to 1 pins a lit torch's intensity at exactly 1. The light starting at 0 and
		// the fire starting unlit make both changes visible in the asserts.
		light.shiningRange.min = light.shiningRange.max = 1;
		torch.lights = new[] { light };
		torch.particleSystems = new[] { Particles("Fire", torch.transform, 2) };
		torch.particleSystems[0].enableEmission = false;
		return torch;
	}

	static bool[] Lit(StakesTorch[] torches)
	{
		// A torch counts as lit when its first fire system emits.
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
		Action light = Worlds();
		light.worlds.cave.groupOfTorchesToTurnOn = new[] { group };
		RunAt(0, light);
		Step(3);
		// With useSequence on, the torches light one by one about 30 frames apart: one after 3
		// frames, two after 33, three after 63.
		Assert.Equal(new[] { true, false, false }, Lit(torches));
		Step(30);
		Assert.Equal(new[] { true, true, false }, Lit(torches));
		Step(30);
		Assert.Equal(new[] { true, true, true }, Lit(torches));
		// Three torches were lit and whenTurnTorchesOn played three times.
		Assert.Equal(3, Played("torch"));
		Assert.Equal(1f, torches[0].lights[0].lights[0].intensity, 3);

		// With the sequence off, the stakes section's off action puts all three out together and
		// the last torch's light falls back to 0.
		group.useSequence = false;
		Action putOut = Worlds();
		putOut.worlds.stakes.groupOfTorchesToTurnOff = new[] { group };
		RunAt(2, putOut);
		Walk();
		Assert.Equal(new[] { false, false, false }, Lit(torches));
		Assert.Equal(0f, torches[2].lights[0].lights[0].intensity, 3);
	}

	static Action Kill(ActionsOverWorldStakes.KillPlayerType type)
	{
		Action action = Worlds();
		action.worlds.stakes.killPlayer = type;
		return action;
	}

	/// <summary>Shooters that kill the player at once, as the lost souls do.</summary>
	static Shooter.Group Dies()
	{
		Shooter.Group group = Shoots("caught");
		// The caught sound is kept ahead of DieInstant, so tests can count catches with Played
		// even though the death changes the level's state.
		group.shooters[0].actions.actions = new[] { group.shooters[0].actions.actions[0], Scenes.Plot(Action.Plot.DieInstant) };
		return group;
	}

	/// <summary>The darkness's manager, whose kill effect tells it to kill, and one dark area about 6 m up the stage.</summary>
	static StakesDarknessArea Darkness()
	{
		StakesDarknessManager manager = Part<StakesDarknessManager>("Darkness");
		manager.antidoteItemType = Item.Type.StakesTorch;
		// The antidote is a StakesTorch item whose moment is 1; the torch test sets the held
		// item's moment to 0 to make it stop protecting.
		manager.antidoteItemMoment = 1;
		manager.timeToKill = 1;
		manager.sound = Scenes.SoundPrefab("danger", 1);
		manager.killEffect = EngineHost.CreatePrefab("Lost souls").AddComponent<Effect>();
		// The kill runs through the effect: when it starts, its action asks the stakes section to
		// kill the player by darkness, and the tests expect that kill to fire whenKill's caught
		// sound.
		manager.killEffect.effectAtStart.actions.actions = new[] { Kill(ActionsOverWorldStakes.KillPlayerType.LostSoulDarkness) };
		manager.whenKill = Dies();
		StakesDarknessArea area = Scenes.Make("Dark", World(), 0, 0, 6).AddComponent<StakesDarknessArea>();
		// Scaled 4 around z 6, the dark area is where a Walk-length stroll up the stage ends.
		area.transform.localScale = V3.SetXYZ(4, 4, 4);
		return area;
	}

	[Fact]
	public void InTheDarknessWithoutTheAntidoteTheDangerGrowsAndTheLostSoulsKill()
	{
		PlayStage();
		StakesDarknessArea area = Darkness();
		Hold(KeyCode.W, 55);
		Step(20);
		// A volume strictly between 0.1 and 0.9 shows the danger building toward timeToKill of 1 s
		// without having killed yet.
		Assert.InRange(area.soundCurrent.volumeBeforeFilter, 0.1f, 0.9f);
		Assert.Equal(0, Played("caught"));
		// Within another second the danger runs out, the lost souls kill, and the level leaves
		// idle.
		Assert.True(StepUntil(() => !LevelManager.Get().InIdleState(), 60));
		Assert.Equal(1, Played("caught"));
		Assert.Equal(LevelManager.State.WaitAfterInstantDead, LevelManager.Get().state);
		Assert.True(StepUntil(() => LevelManager.Get().InIdleState(), 400));
		// Back in idle after the instant death, the player stands again at z 0.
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
		// Alpha1 takes the first received item into the hand, so the torch with moment 1 protects
		// the player as they walk in.
		Press(KeyCode.Alpha1);
		Step(20);
		Hold(KeyCode.W, 55);
		Step(120);
		Assert.True(LevelManager.Get().InIdleState());
		// timeCurrent holds the danger in seconds; it stays 0 for the whole walk because the
		// antidote is held.
		Assert.Equal(0f, area.timeCurrent);

		// The torch goes out: the danger grows, and walking out of the dark drains it at twice the speed.
		PlayerController.Get().inventory.itemCurrent.moment = 0;
		Step(30);
		// Thirty frames at 60 a second add 0.5 s of danger, so timeCurrent grows one for one with
		// time.
		Assert.Equal(0.5f, area.timeCurrent, 1);
		Hold(KeyCode.D, 25);
		float danger = area.timeCurrent;
		Step(6);
		// Six frames are 0.1 s, yet the danger drops by 0.2: out of the dark it drains twice as
		// fast as it grew.
		Assert.Equal(danger - 0.2f, area.timeCurrent, 3);
		Assert.True(StepUntil(() => area.timeCurrent == 0, 30));
		// The danger peaked near 0.5, under timeToKill of 1, so no one is caught.
		Assert.Equal(0, Played("caught"));
	}

	static Renderer Symbol(string name, Transform parent)
	{
		Renderer symbol = Scenes.Add<Renderer>(name, parent);
		EngineHost.SetMaterials(symbol, EngineHost.Material(name, new Color(1, 1, 1, 1)));
		return symbol;
	}

	static float Opacity(Renderer renderer)
	{
		return renderer.materials[0].color.a;
	}

	/// <summary>A tile of the maze, 2 m square, with its clips and its areas over the player's head.</summary>
	static StakesLabyrinthTrap Tile(StakesLabyrinthTrapGroup group, StakesLabyrinthTrap.Kind kind, float z)
	{
		StakesLabyrinthTrap trap = Scenes.Make("Tile " + z, group.transform, 0, 0, z).AddComponent<StakesLabyrinthTrap>();
		trap.animator = trap.gameObject.AddComponent<Animation>();
		// All four clips are added to the Animation so the trap can play each of its rising, up,
		// lowering and down states.
		trap.animationDeactivated = EngineHost.AnimationClip("down", 0.1f);
		trap.animationActivating = EngineHost.AnimationClip("rising", 0.5f);
		trap.animationActivated = EngineHost.AnimationClip("up", 0.1f);
		trap.animationDeactivating = EngineHost.AnimationClip("lowering", 0.5f);
		foreach (AnimationClip clip in new[] { trap.animationDeactivated, trap.animationActivating, trap.animationActivated, trap.animationDeactivating })
		{
			EngineHost.AddClip(trap.animator, clip);
		}
		trap.kind = kind;
		trap.areaOver = trap.areaActivation = Scenes.Make("Area", trap.transform, 0, 3, z).transform;
		trap.areaOver.localScale = V3.SetXYZ(2, 1, 2);
		trap.whenActivate.actions = new[] { DropSound("spikes") };
		// The two sounds tell how a tile rose: spikes for any activation, sprung only when this
		// tile alone is set off, and the tests count them apart.
		trap.whenActivateIndividually.actions = new[] { DropSound("sprung") };
		return trap;
	}

	/// <summary>The maze's manager and one group of tiles up the stage, whose sequence shows the given symbols.</summary>
	static StakesLabyrinthTrapGroup Labyrinth(params StakesLabyrinthTrap.Kind[] shown)
	{
		StakesLabyrinthTrapManager manager = Part<StakesLabyrinthTrapManager>("Labyrinth");
		manager.whenPlayerIsOverOk = Shoots("ok");
		manager.whenCatchPlayer = Shoots("caught");
		StakesLabyrinthTrapGroup group = Part<StakesLabyrinthTrapGroup>("Traps");
		StakesLabyrinthTrapSequence sequence = Part<StakesLabyrinthTrapSequence>("Sequence");
		// list is the order of symbol kinds the player must step on; symbol01 to symbol03 are the
		// renderers whose opacity shows it.
		sequence.list = shown;
		sequence.symbol01 = Symbol("Symbol 1", sequence.transform);
		sequence.symbol02 = Symbol("Symbol 2", sequence.transform);
		sequence.symbol03 = Symbol("Symbol 3", sequence.transform);
		group.sequences = new[] { sequence };
		return group;
	}

	static Action SetTrapGroup(StakesLabyrinthTrapGroup group)
	{
		Action action = Worlds();
		ActionsOverWorldStakes.SetLabyrinthCurrentTrapGroup set = action.worlds.stakes.setLabyrinthCurrentTrapGroup = new ActionsOverWorldStakes.SetLabyrinthCurrentTrapGroup();
		set.on = true;
		set.trapGroup = group;
		return action;
	}

	[Fact]
	public void SteppingOnTheShownSymbolsInOrderIsSafeAndAnyOtherTileSpringsItsTrap()
	{
		PlayStage();
		StakesLabyrinthTrapGroup group = Labyrinth(StakesLabyrinthTrap.Kind.Sequence01, StakesLabyrinthTrap.Kind.Sequence02);
		StakesLabyrinthTrap[] tiles =
		{
			Tile(group, StakesLabyrinthTrap.Kind.Sequence01, 2),
			Tile(group, StakesLabyrinthTrap.Kind.Sequence02, 4),
			Tile(group, StakesLabyrinthTrap.Kind.Sequence03, 6),
		};
		RunAt(0, SetTrapGroup(group));
		StakesLabyrinthTrapSequence sequence = group.sequences[0];
		Step(60);
		// Sixty frames in, the first symbol is half faded in; twenty frames later it is nearly
		// full while symbol02 reads 0.5.
		Assert.Equal(0.5f, Opacity(sequence.symbol01), 2);
		Step(20);
		Assert.InRange(Opacity(sequence.symbol01), 0.8f, 1);
		Assert.Equal(0.5f, Opacity(sequence.symbol02), 2);

		Walk();
		// The walk crosses z 2, 4 and 6. Sequence01 then Sequence02 match the shown order for two
		// ok plays, and the Sequence03 tile, which is not next, is caught once and is the only one
		// to spring.
		Assert.Equal(2, Played("ok"));
		Assert.Equal(1, Played("caught"));
		Assert.Equal(1, Played("sprung"));
		Assert.True(tiles[0].IsDeactivated() && tiles[1].IsDeactivated());
		Assert.True(tiles[2].IsActivated());

		// Going to another group and back while a symbol shows leaves the sequence looping after its round.
		Assert.True(StepUntil(() => sequence.state == StakesLabyrinthTrapSequence.State.ShowingSymbol && sequence.itemCurrent == 1, 150));
		Vector3 at = PlayerController.Get().transform.position;
		// One trigger at the player's position carries both actions, so the group is left for
		// Other and taken back before the next assert.
		Scenes.Trigger("Back", World(), at.x, at.z, 2, SetTrapGroup(Part<StakesLabyrinthTrapGroup>("Other")), SetTrapGroup(group));
		Step(1);
		// Taking the group back restarts the sequence at its first symbol; after its round it
		// returns to waiting instead of carrying on.
		Assert.Equal(0, sequence.itemCurrent);
		Step(110);
		Assert.Equal(StakesLabyrinthTrapSequence.State.WaitingToShowSymbols, sequence.state);
	}

	[Fact]
	public void EachActivationOfAHouseTortureFiresItsNextStepUntilNoneIsLeft()
	{
		PlayStage();
		StakesHouseTorture torture = Part<StakesHouseTorture>("Rack");
		torture.whenTurnOn = Shoots("creak");
		torture.activationSteps = new[] { Shoots("first").shooters[0], Shoots("second").shooters[0] };
		StakesHouseTortureReference device = Part<StakesHouseTortureReference>("Device");
		device.state = Part<Switch>("State");
		device.torture = torture;
		device.renderersOn = new[] { Scenes.Add<Renderer>("Lit", device.transform) };
		device.renderersOff = new[] { Scenes.Add<Renderer>("Dark", device.transform) };
		Action activate = Worlds();
		activate.worlds.stakes.activateHouseTortures = new[] { torture };
		RunAt(2, activate);
		RunAt(4, activate);
		RunAt(6, activate);
		// The device's clip calls TurnOn at 0.25 s, well inside 20 frames; this switches the
		// torture on and swaps the device to its lit renderers.
		ClipCalls(device, "TurnOn");
		Step(20);
		Assert.Equal(1, Played("creak"));
		Assert.True(torture.on && device.renderersOn[0].enabled && !device.renderersOff[0].enabled);

		Hold(KeyCode.W, 22);
		// The short walk crosses only the trigger at 2, which runs the first activation step.
		Assert.Equal(new[] { 1, 0 }, new[] { "first", "second" }.Select(Played).ToArray());
		Assert.True(torture.on);
		Walk();
		Assert.Equal(new[] { 1, 1 }, new[] { "first", "second" }.Select(Played).ToArray());
		// The trigger at 4 runs the second step. At 6 no step is left, the torture turns off, and
		// the device follows: its state goes off and its dark renderers come back.
		Assert.False(torture.on);
		Assert.True(!device.state.on && !device.renderersOn[0].enabled && device.renderersOff[0].enabled);
	}

	[Fact]
	public void BridgeContactsShowAndHideAndTheBridgeKillSkipsThePuzzleChanges()
	{
		PlayStage();
		StakesBridgeContactManager manager = Part<StakesBridgeContactManager>("Bridge");
		manager.whenKill = Dies();
		StakesBridgeContact near = Part<StakesBridgeContact>("Near");
		StakesBridgeContact far = Part<StakesBridgeContact>("Far");
		// Near starts inactive so the show action can be seen to activate it.
		near.OwnDeactivate();
		Action change = Worlds();
		change.worlds.stakes.showBridgeContacts = new[] { near };
		change.worlds.stakes.hideBridgeContacts = new[] { far };
		RunAt(2, change);
		Action kill = Kill(ActionsOverWorldStakes.KillPlayerType.LostSoulBridgeContact);
		// The kill action also lists far to be shown; the test expects that change to be skipped
		// when the action kills.
		kill.worlds.stakes.showBridgeContacts = new[] { far };
		RunAt(5, kill);
		Hold(KeyCode.W, 22);
		Assert.True(near.gameObject.activeSelf);
		Assert.False(far.gameObject.activeSelf);
		Assert.Equal(0, Played("caught"));

		// This Hold has no frame count and keeps W down, so StepUntil drives frames until the
		// trigger at 5 is reached.
		EngineHost.Hold(KeyCode.W);
		Assert.True(StepUntil(() => !LevelManager.Get().InIdleState(), 60));
		Assert.Equal(1, Played("caught"));
		Assert.False(far.gameObject.activeSelf);
		Assert.Equal(LevelManager.State.WaitAfterInstantDead, LevelManager.Get().state);
	}

	static Action ChangeTraps(StakesLabyrinthTrapGroup group, int sequence, ActionsOverWorldStakes.ChangeLabyrinthTrapGroupsState.Change change)
	{
		Action action = Worlds();
		ActionsOverWorldStakes.ChangeLabyrinthTrapCurrentSequence index = new ActionsOverWorldStakes.ChangeLabyrinthTrapCurrentSequence();
		index.groupsOfTraps = new[] { group };
		index.sequenceIndex = sequence;
		// One action sets the sequence index and the state change on the same group, so the chosen
		// sequence is in place whenever the group is later made current.
		action.worlds.stakes.changeLabyrinthGroupsOfTrapsCurrentSequence = new[] { index };
		ActionsOverWorldStakes.ChangeLabyrinthTrapGroupsState state = new ActionsOverWorldStakes.ChangeLabyrinthTrapGroupsState();
		state.groupsOfTraps = new[] { group };
		state.change = change;
		action.worlds.stakes.changeLabyrinthGroupsOfTrapsState = new[] { state };
		return action;
	}

	[Fact]
	public void TrapGroupsRiseAndFallTogetherAndTheChosenSequenceDecidesTheSafeTiles()
	{
		PlayStage();
		StakesLabyrinthTrapGroup group = Labyrinth(StakesLabyrinthTrap.Kind.Sequence01);
		StakesLabyrinthTrapSequence second = Part<StakesLabyrinthTrapSequence>("Second");
		second.list = new[] { StakesLabyrinthTrap.Kind.Sequence02 };
		group.sequences = new[] { group.sequences[0], second };
		group.whenActivate = Shoots("rise");
		group.whenDeactivate = Shoots("fall");
		StakesLabyrinthTrap[] tiles = { Tile(group, StakesLabyrinthTrap.Kind.Sequence01, 2), Tile(group, StakesLabyrinthTrap.Kind.Sequence02, 4) };
		// ActivateAndDeactivate raises every tile together and later lowers them by itself. At 40
		// frames all are up, with one rise and one spikes play per tile and none sprung; within 90
		// more frames all are down with one fall.
		RunAt(0, ChangeTraps(group, 1, ActionsOverWorldStakes.ChangeLabyrinthTrapGroupsState.Change.ActivateAndDeactivate));
		Step(40);
		Assert.True(tiles.All(t => t.IsActivated()));
		Assert.Equal(new[] { 1, 2, 0, 0 }, new[] { "rise", "spikes", "sprung", "fall" }.Select(Played).ToArray());
		Step(90);
		Assert.True(tiles.All(t => t.IsDeactivated()));
		Assert.Equal(1, Played("fall"));

		// With the second sequence chosen, the first tile is the wrong one.
		RunAt(1, SetTrapGroup(group));
		Walk();
		Assert.Equal(StakesLabyrinthTrapSequence.State.Off, group.sequences[0].state);
		Assert.NotEqual(StakesLabyrinthTrapSequence.State.Off, second.state);
		// With the second sequence chosen, the Sequence01 tile at 2 is wrong and springs. The test
		// expects no ok afterwards, not even from the Sequence02 tile at 4.
		Assert.True(tiles[0].IsActivated() && tiles[1].IsDeactivated());
		Assert.Equal(new[] { 1, 0 }, new[] { "caught", "ok" }.Select(Played).ToArray());
	}

	[Fact]
	public void TorchesLitAtStartOrByAGroupSkipTheirOwnEffectAndAGroupKeepsToItsListedTorches()
	{
		PlayStage();
		StakesTorch early = Torch("Early", World());
		early.turnOnAtStart = true;
		early.whenTurnOn = Shoots("whoosh");
		early.whenTurnOnIndividualEffect = Shoots("spark");
		StakesTorchGroup group = Part<StakesTorchGroup>("Torches");
		StakesTorch listed = Torch("Listed", group.transform);
		listed.whenTurnOnIndividualEffect = Shoots("listed spark");
		StakesTorch child = Torch("Child", group.transform);
		group.specificTorches = new[] { listed };
		Step(2);
		// Lit at start, the torch plays its whenTurnOn but skips its individual effect, and its
		// fire emits.
		Assert.Equal(new[] { 1, 0 }, new[] { "whoosh", "spark" }.Select(Played).ToArray());
		Assert.True(early.particleSystems[0].enableEmission);

		Action light = Worlds();
		light.worlds.stakes.groupOfTorchesToTurnOn = new[] { group };
		RunAt(2, light);
		Action relight = Worlds();
		relight.worlds.stakes.torchesToTurnOn = new[] { early };
		RunAt(4, relight);
		Walk();
		// The group lights only its specificTorches, so the child under it that is not listed
		// stays dark.
		Assert.Equal(new[] { true, false }, Lit(new[] { listed, child }));
		// Relit by torchesToTurnOn, the early torch plays both sounds. The listed torch, lit by
		// its group, skips its individual spark.
		Assert.Equal(new[] { 2, 1, 0 }, new[] { "whoosh", "spark", "listed spark" }.Select(Played).ToArray());
	}
}
