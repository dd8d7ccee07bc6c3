/*
 * Builds small scenes of enemies around the player and steps the game frame by frame. The tests
 * check how searchers, the auditorium boss and its columns, sentries and the roaming boss change
 * state, which sounds and animations they start, and when the player dies. Grid makes the path
 * cells and hands them to a map. The builders give each enemy one-second clips and child areas
 * whose x and z scale is their diameter, and Wake with Run fires a wake-up through a trigger
 * placed on the player. Every moment an enemy reports goes through a Shoots group, so its clip
 * name lands in the engine's event log, and Seen turns that log into the ordered lists the tests
 * assert.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>N1 to N5: searchers, the auditorium searcher, boss and columns, sentries, the roaming boss.</summary>
public class EnemyTests : GameTest
{
	/// <summary>A shooter group that plays the sound, or kills the player for "death".</summary>
	static Shooter.Group Shoots(string clip)
	{
		// Each call adds its own shooter, so every enemy moment gets a separate one, told apart in
		// Seen by its clip name; "death" is the only name that swaps the sound for the
		// instant-death plot.
		Shooter shooter = Scenes.Add<Shooter>("Shooter " + clip, World());
		shooter.useTimeToShoot = false;
		shooter.actions.actions = new[] { clip == "death" ? Scenes.Plot(Action.Plot.DieInstant) : DropSound(clip) };
		Shooter.Group group = new Shooter.Group();
		group.shooters = new[] { shooter };
		return group;
	}

	/// <summary>Sounds and animations started since the stage, in order.</summary>
	static string[] Seen()
	{
		// Keeps the log's "play " and "animate " entries in recorded order and drops the two named
		// sounds, so the asserted arrays hold only what the scene's enemies and items start.
		return EngineHost.Events.Where(e => (e.StartsWith("play ") || e.StartsWith("animate ")) && e != "play option enter" && e != "play stage music").ToArray();
	}

	/// <summary>
	/// An 11 x 11 grid of 2 m cells around the player at the origin, its cell (5, 5): column c lies at
	/// x = 2c - 10, row r at z = 10 - 2r. The given cells (column, row pairs) are walls. The map follows it.
	/// </summary>
	static PathManager Grid(params int[] walls)
	{
		// The path object sits at z = 10, the z of row 0 in the formula above; 11 columns and rows
		// of 2 m cells make a 22 m square with the player's cell (5, 5) at the origin.
		PathManager path = Scenes.Make("Path", World(), 0, 0, 10).AddComponent<PathManager>();
		path.cellSize = 2;
		path.columnsQuantity = 11;
		path.rowsQuantity = 11;
		path.rowBase = EngineHost.CreatePrefab("Row").AddComponent<PathRow>();
		path.cellsToGenerate.basic = EngineHost.CreatePrefab("Cell").AddComponent<PathCell>();
		// Walls come as column, row pairs, so Grid(4, 0, 4, 1) makes two specific cells and the
		// array holds half the argument count.
		path.cellsSpecific = new PathCell[walls.Length / 2];
		for (int i = 0; i < walls.Length; i += 2)
		{
			// Worked example: the pair (4, 5) puts a wall at x = 2 * 4 - 10 = -2, z = 10 - 2 * 5 =
			// 0, one cell to the player's left; each wall is marked unavailable, which is how the
			// tests build corridors and screens.
			PathCell wall = Scenes.Make("Wall", World(), 2 * walls[i] - 10, 0, 10 - 2 * walls[i + 1]).AddComponent<PathCell>();
			wall.cellType = PathCell.PathCellType.Unavailable;
			wall.cellStyle = PathCell.PathCellStyle.Column;
			path.cellsSpecific[i / 2] = wall;
		}
		// The cells are made only after cellsSpecific is filled, so the walls are in place when
		// generation runs, and the map is pointed at the finished grid last.
		path.CreateCells();
		Scenes.Add<MapManager>("Map", World()).pathCurrent = path;
		return path;
	}

	/// <summary>
	/// A searcher at a place, facing -z, with a one-second clip for each state, arrive areas of 1 m,
	/// an attack area of 3 m, its scan radius, and a growl when it warns, a bite and the player's death
	/// when it attacks.
	/// </summary>
	static T Searcher<T>(float x, float z, int radius) where T : Character
	{
		// The generic parameter lets one builder serve the abyss, underworld and auditorium
		// searchers, and the object is named after the type.
		T searcher = Scenes.Make(typeof(T).Name, World(), x, 0, z).AddComponent<T>();
		// A yaw of 180 degrees turns its forward axis to -z, toward the player at the origin,
		// since the tests place searchers on row 0 at z = 10.
		searcher.transform.eulerAngles = V3.SetXYZ(0, 180, 0);
		searcher.controller = searcher.gameObject.AddComponent<CharacterController>();
		searcher.controller.center = V3.SetYResetXZ(1);
		// Order matters: the loop below fills the first six into fields named from these strings,
		// and the seventh, Attack, goes into the attack array; the clips get lower-cased names, so
		// Seen logs "animate walk" for Walk.
		string[] states = { "Freeze", "Presentation", "Idle", "Walk", "Warning", "Run", "Attack" };
		AnimationClip[] clips = Clips(searcher.gameObject, states.Select(state => state.ToLower()).ToArray());
		searcher.animator = searcher.GetComponent<Animation>();
		for (int i = 0; i < 6; i++)
		{
			// Builds names such as animationFreeze and animationRun from the state strings and
			// writes them by reflection.
			Set(searcher, "animation" + states[i], clips[i]);
		}
		Set(searcher, "animationsAttack", new[] { clips[6] });
		Set(searcher, "wakeUpRadiusCells", radius);
		// Scale 1 lets a searcher stop within half a metre of a step's cell, which matches the z
		// of 6.5 asserted for lost searchers whose cell lies at z = 6; the attack area of 3
		// reaches 1.5 m.
		Set(searcher, "areaWalkArrive", Area("Walk", searcher.transform, 1));
		Set(searcher, "areaRunArrive", Area("Run", searcher.transform, 1));
		Set(searcher, "areaAttack", Area("Attack", searcher.transform, 3));
		Set(searcher, "warningEffectAtStart", DropSound("growl"));
		Set(searcher, "attackEffectStart", DropSound("bite"));
		Set(searcher, "attackResult", Scenes.Plot(Action.Plot.DieInstant));
		return searcher;
	}

	/// <summary>
	/// Writes a public instance field by name through reflection so one helper reaches any searcher
	/// type; Type.GetField returns null for a missing or non-public name, so a misspelt field fails
	/// the test with a null reference instead of being ignored.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field).SetValue(target, value);
	}

	/// <summary>A child area of the given diameter, as the enemies' arrive and attack areas are.</summary>
	static Transform Area(string name, Transform parent, float diameter)
	{
		// The area is a child of the enemy, so it moves and turns with it; x and z carry the
		// diameter while y stays 1, so an area of 4 covers 2 m around its centre.
		Transform area = Scenes.Make(name, parent).transform;
		area.localScale = V3.SetXYZ(diameter, 1, diameter);
		return area;
	}

	/// <summary>Runs the action through a trigger around the player, as the stage would.</summary>
	static void Run(Action action)
	{
		// The trigger is centred on the player's current x and z with size 2, so it catches the
		// player at once, and the single step lets it fire before the caller asserts the new
		// state.
		Vector3 player = PlayerController.Get().transform.position;
		Scenes.Trigger("Trigger", World(), player.x, player.z, 2, action);
		Step(1);
	}

	static Action Wake(params Character[] characters)
	{
		// One ActionsOverCharacters entry lists every given character with the WakeUp change, so a
		// single trigger wakes several enemies in the same step, as the lost-searcher and
		// roaming-boss tests need.
		Action wake = new Action();
		wake.characters = new[] { new ActionsOverCharacters() };
		wake.characters[0].characters = characters;
		wake.characters[0].changeState = ActionsOverCharacters.ActionsOverCharactersChangeState.WakeUp;
		return wake;
	}

	/// <summary>Gives the object an animation with a one-second clip of each name; returns the clips.</summary>
	static AnimationClip[] Clips(GameObject go, params string[] names)
	{
		// Each clip lasts one second and is registered on a fresh Animation component; callers
		// then fetch that component as the animator and index the returned array in the order of
		// the names.
		Animation animation = go.AddComponent<Animation>();
		AnimationClip[] clips = names.Select(name => EngineHost.AnimationClip(name, 1)).ToArray();
		foreach (AnimationClip clip in clips)
		{
			EngineHost.AddClip(animation, clip);
		}
		return clips;
	}

	/// <summary>
	/// The auditorium boss at (0, 10) facing the player: a close area of 4 m around it, a far hit of
	/// 2 m six metres ahead, half-second waits, and a sound for each of its moments.
	/// </summary>
	static AuditoriumEnemyBoss Boss()
	{
		// Facing -z from z = 10 puts the player at the origin straight ahead.
		AuditoriumEnemyBoss boss = Scenes.Make("Boss", World(), 0, 0, 10).AddComponent<AuditoriumEnemyBoss>();
		boss.transform.eulerAngles = V3.SetXYZ(0, 180, 0);
		AnimationClip[] clips = Clips(boss.gameObject, "freeze", "presenting", "idle", "taunting", "close", "far", "die");
		boss.animator = boss.GetComponent<Animation>();
		boss.animationFreeze = clips[0];
		boss.animationPresenting = clips[1];
		boss.animationIdle = clips[2];
		boss.animationTaunting = clips[3];
		boss.animationAttackingClose = clips[4];
		boss.animationAttackingFar = clips[5];
		boss.animationDie = clips[6];
		// Equal min and max fix each wait at 0.5 s, so the step counts in the boss tests repeat;
		// one test raises the idle to 2 s to give the player time to walk.
		boss.waitAfterPresentationDuration.min = boss.waitAfterPresentationDuration.max = 0.5f;
		boss.idleDurations.min = boss.idleDurations.max = 0.5f;
		boss.waitBeforeDieDuration.min = boss.waitBeforeDieDuration.max = 0.5f;
		// The close area is 4 m across, 2 m around the boss. The far area is pushed 6 m along
		// local z, which after the 180-degree turn is world z = 10 - 6 = 4, where the columns are
		// built, so a far attack lands on a column at (0, 4).
		boss.areaAttackClose = Area("Close", boss.transform, 4);
		boss.areaAttackFarHitColumns = Area("Far", boss.transform, 2);
		boss.areaAttackFarHitColumns.localPosition = V3.SetZResetXY(6);
		// Each moment gets its own named sound, and whenAttackHitsPlayer kills; the second boss
		// test swaps that for a plain "hit" so the player lives through two hits.
		boss.whenPresentationEnds = Shoots("roar");
		boss.whenAttackHitsPlayer = Shoots("death");
		boss.whenAttackHitsColumn = Shoots("crash");
		boss.whenAllColumnsHaveBeenBroken = Shoots("all broken");
		boss.whenDie = Shoots("boss dies");
		return boss;
	}

	/// <summary>A column of 2 m, with or without a damaged stage before it breaks.</summary>
	static AuditoriumEnemyBossColumn Column(float x, float z, bool damaged)
	{
		AuditoriumEnemyBossColumn column = Scenes.Make("Column", World(), x, 0, z).AddComponent<AuditoriumEnemyBossColumn>();
		AnimationClip[] clips = Clips(column.gameObject, "standing", "cracked", "breaking", "broken");
		column.animator = column.GetComponent<Animation>();
		column.animationIdle = clips[0];
		// Without a damaged clip the column skips its cracked stage: the damaged column plays
		// "cracks" on its first far hit and breaks on the second, while the undamaged one plays
		// "breaks" at once.
		column.animationDamaged = damaged ? clips[1] : null;
		column.animationBreaking = clips[2];
		column.animationBroken = clips[3];
		// A 2 m hit area around the column overlaps the boss's far area when the column stands at
		// (0, 4).
		column.attackColisionArea = Area("Hit", column.transform, 2);
		column.whenReceiveDamage = Shoots("cracks");
		column.whenBreak = Shoots("breaks");
		return column;
	}

	/// <summary>
	/// A sentry 4 m ahead of the player, warning within 3 m and striking within 1 m, and the manager
	/// that hums its warning, sounds the alarm and kills the player.
	/// </summary>
	static AuditoriumEnemyRigid Sentry()
	{
		// The manager is built before the sentry and holds the warning hum, the alarm played when
		// the sentry attacks and the death shooter.
		AuditoriumEnemyRigidManager manager = Scenes.Add<AuditoriumEnemyRigidManager>("Sentries", World());
		manager.sound = Scenes.SoundPrefab("hum", 2);
		manager.attackEffects = Shoots("alarm");
		manager.killEffects = Shoots("death");
		// At z = 4, a warning area of 6 and an attack area of 2 mean warning within 3 m (z above
		// 1) and striking within 1 m (z above 3), so the player at the origin starts outside both
		// until W is held.
		AuditoriumEnemyRigid sentry = Scenes.Make("Sentry", World(), 0, 0, 4).AddComponent<AuditoriumEnemyRigid>();
		AnimationClip[] clips = Clips(sentry.gameObject, "idle", "attack");
		sentry.animator = sentry.GetComponent<Animation>();
		sentry.animationIdle = clips[0];
		sentry.animationAttack = clips[1];
		sentry.warningArea = Area("Warning", sentry.transform, 6);
		sentry.areaAttack = Area("Attack", sentry.transform, 2);
		sentry.attackEffectStart = DropSound("strike");
		// One step lets the manager and sentry start before the test reads their state.
		Step(1);
		return sentry;
	}

	[Fact]
	public void ASearcherWokenPresentsFollowsItsCircuitFindsThePlayerWarnsRunsAndAttacks()
	{
		PlayStage();
		PathManager path = Grid();
		// At column 3, row 0, x = -4; the first circuit's cell (5, 0) is x = 0, z = 10, the spot
		// asserted below, and finishing it jumps to circuit 1, whose cell (5, 3) lies at z = 4,
		// toward the player.
		AbyssEnemySearcher searcher = Searcher<AbyssEnemySearcher>(-4, 10, 3);
		searcher.circuits = new[] { new AbyssEnemySearcher.Circuit(), new AbyssEnemySearcher.Circuit() };
		searcher.circuits[0].steps = new[] { new AbyssEnemySearcher.CircuitStep() };
		searcher.circuits[0].steps[0].location = path.GetCell(5, 0);
		searcher.circuits[0].steps[0].whenFinishGotoNextCircuit = true;
		searcher.circuits[0].steps[0].nextCircuitIndex = 1;
		searcher.circuits[1].steps = new[] { new AbyssEnemySearcher.CircuitStep() };
		searcher.circuits[1].steps[0].location = path.GetCell(5, 3);
		searcher.presentationWaitAfterDuration = 0.5f;
		Step(1);
		Assert.Equal(AbyssEnemySearcher.State.Freeze, searcher.state);

		Run(Wake(searcher));
		Assert.Equal(AbyssEnemySearcher.State.Presenting, searcher.state);
		// The 70 steps outlast the one-second presentation clip, and the 30 more outlast the 0.5 s
		// wait set above, so each state is asserted after its timer.
		Step(70);
		Assert.Equal(AbyssEnemySearcher.State.PresentingWait, searcher.state);
		Step(30);
		Assert.Equal(AbyssEnemySearcher.State.InCircuit, searcher.state);
		// StepUntil passes only if its condition holds within the given number of steps, so the
		// searcher must reach its first cell and then start warning within those limits.
		Assert.True(StepUntil(() => SSUtils.GetDistance2D(searcher.transform.position, V3.SetXYZ(0, 0, 10)) < 0.5f, 180));
		Assert.True(StepUntil(() => searcher.state == AbyssEnemySearcher.State.Warning, 120));
		// Three cells from the player's row at most.
		Assert.InRange(searcher.transform.position.z, 4, 7.5f);
		Assert.True(StepUntil(() => searcher.state == AbyssEnemySearcher.State.Attack, 120));
		// The attack state begins with the level still idle; the death from attackResult shows
		// only 30 steps later.
		Assert.Equal(LevelManager.State.Idle, LevelManager.Get().state);
		Step(30);
		Assert.Equal(LevelManager.State.WaitAfterInstantDead, LevelManager.Get().state);
		// The growl is logged before the warning clip and the bite before the attack clip, and the
		// run has no sound of its own.
		Assert.Equal(new[] { "animate freeze", "animate presentation", "animate idle", "animate walk", "animate walk", "play growl", "animate warning", "animate run", "play bite", "animate attack" }, Seen());
	}

	[Fact]
	public void ASearcherLosesThePlayerBehindAWallGoesBackToItsCircuitAndRunsAtOnceOnSeeingThemAgain()
	{
		PlayStage();
		// Column 4 is walled on all eleven rows, a screen at x = -2 just left of the player, so
		// stepping left puts it between the player and the searcher at x = 0.
		PathManager path = Grid(4, 0, 4, 1, 4, 2, 4, 3, 4, 4, 4, 5, 4, 6, 4, 7, 4, 8, 4, 9, 4, 10);
		UnderworldEnemySearcher searcher = Searcher<UnderworldEnemySearcher>(0, 10, 3);
		// With no presentation clip the searcher skips presenting, and Seen goes from freeze
		// straight to walk.
		searcher.animationPresentation = null;
		searcher.circuits = new[] { new UnderworldEnemySearcher.Circuit() };
		searcher.circuits[0].steps = new[] { new UnderworldEnemySearcher.CircuitStep() };
		searcher.circuits[0].steps[0].location = path.GetCell(5, 3);
		Step(1);
		Run(Wake(searcher));
		Assert.True(StepUntil(() => searcher.state == UnderworldEnemySearcher.State.Warning, 120));

		// The player steps aside behind the wall of column 4 while it growls.
		EngineHost.Hold(KeyCode.A);
		Assert.True(StepUntil(() => searcher.state == UnderworldEnemySearcher.State.Run, 120));
		EngineHost.Release(KeyCode.A);
		Assert.True(StepUntil(() => searcher.state == UnderworldEnemySearcher.State.InCircuit, 60));
		Step(120);
		Assert.Equal(UnderworldEnemySearcher.State.InCircuit, searcher.state);
		// It stands at z = 4, half a metre from its only step's cell (5, 3) at z = 4 is within
		// tolerance 0, and the level stays idle.
		Assert.Equal(4, searcher.transform.position.z, 0);
		Assert.Equal(LevelManager.State.Idle, LevelManager.Get().state);

		EngineHost.Hold(KeyCode.D);
		// Passing x = -1 takes the player back out from behind the wall at x = -2.
		Assert.True(StepUntil(() => PlayerController.Get().transform.position.x > -1, 120));
		EngineHost.Release(KeyCode.D);
		Assert.True(StepUntil(() => searcher.state == UnderworldEnemySearcher.State.Attack, 120));
		// On the second sighting "animate run" follows "animate idle" with no growl or warning
		// clip, so the searcher runs at once.
		Assert.Equal(new[] { "animate freeze", "animate walk", "play growl", "animate warning", "animate run", "animate walk", "animate idle", "animate run", "play bite", "animate attack" }, Seen());
	}

	[Fact]
	public void LostSearchersPassOverAStepWithoutAPlaceAndStandStillOnAnEmptyCircuit()
	{
		PlayStage();
		PathManager path = Grid();
		// Each has a step without a place, and a step two cells ahead that leads to an empty circuit.
		AbyssEnemySearcher abyss = Searcher<AbyssEnemySearcher>(-4, 10, 1);
		abyss.animationPresentation = null;
		abyss.circuits = new[] { new AbyssEnemySearcher.Circuit(), new AbyssEnemySearcher.Circuit(), new AbyssEnemySearcher.Circuit() };
		abyss.circuits[0].steps = new[] { new AbyssEnemySearcher.CircuitStep() };
		abyss.circuits[1].steps = new[] { new AbyssEnemySearcher.CircuitStep() };
		// Cell (3, 2) is x = -4, z = 6, two rows ahead of the abyss searcher on row 0; the other's
		// cell (7, 2) is x = 4, z = 6.
		abyss.circuits[1].steps[0].location = path.GetCell(3, 2);
		abyss.circuits[1].steps[0].whenFinishGotoNextCircuit = true;
		abyss.circuits[1].steps[0].nextCircuitIndex = 2;
		UnderworldEnemySearcher underworld = Searcher<UnderworldEnemySearcher>(4, 10, 1);
		underworld.animationPresentation = null;
		underworld.circuits = new[] { new UnderworldEnemySearcher.Circuit(), new UnderworldEnemySearcher.Circuit(), new UnderworldEnemySearcher.Circuit() };
		underworld.circuits[0].steps = new[] { new UnderworldEnemySearcher.CircuitStep() };
		underworld.circuits[1].steps = new[] { new UnderworldEnemySearcher.CircuitStep() };
		underworld.circuits[1].steps[0].location = path.GetCell(7, 2);
		underworld.circuits[1].steps[0].whenFinishGotoNextCircuit = true;
		underworld.circuits[1].steps[0].nextCircuitIndex = 2;
		Step(1);
		// Waking moves both past circuit 0, whose only step has no place, so the index is already
		// 1 here.
		Run(Wake(abyss, underworld));
		Assert.Equal(1, abyss.circuitCurrentIndex);
		Assert.Equal(1, underworld.circuitCurrentIndex);
		Assert.True(StepUntil(() => abyss.circuitCurrentIndex == 2 && underworld.circuitCurrentIndex == 2, 120));
		Step(60);
		// Circuit 2 has no steps, so both end with no current step, still InCircuit, at z = 6.5,
		// half a metre short of their cells by the 1 m arrive areas.
		Assert.Null(abyss.circuitCurrentStep);
		Assert.Null(underworld.circuitCurrentStep);
		Assert.Equal(6.5f, abyss.transform.position.z, 1);
		Assert.Equal(6.5f, underworld.transform.position.z, 1);
		Assert.Equal(AbyssEnemySearcher.State.InCircuit, abyss.state);
		Assert.Equal(UnderworldEnemySearcher.State.InCircuit, underworld.state);
	}

	[Fact]
	public void TheAuditoriumSearcherStuckOnItsCircuitPatrolsRandomGridStepsEasingItsSpeed()
	{
		PlayStage();
		// A fixed seed makes the random patrol steps repeat, so the bounds below hold on every
		// run.
		EngineHost.SetSeed(3);
		// A corridor: row 0, walled along row 1.
		PathManager path = Grid(0, 1, 1, 1, 2, 1, 3, 1, 4, 1, 5, 1, 6, 1, 7, 1, 8, 1, 9, 1, 10, 1);
		AuditoriumEnemySearcher searcher = Searcher<AuditoriumEnemySearcher>(0, 10, 3);
		// Turned to +x along the corridor, toward its circuit cell (9, 0) at x = 8, z = 10.
		searcher.transform.eulerAngles = V3.SetXYZ(0, 90, 0);
		searcher.animationPresentation = null;
		searcher.paths = path;
		searcher.circuits = new[] { new AuditoriumEnemyCircuit() };
		searcher.circuits[0].steps = new[] { new AuditoriumEnemyCircuitStep() };
		searcher.circuits[0].steps[0].location = path.GetCell(9, 0);
		// Exactly two grid steps per move and a chance of 100, so every patrol step moves;
		// acceleration 1 gives the 0.5 asserted after 30 steps and the 3 reached by the end.
		searcher.patrolMoveSteps = new RangeInt(2, 2);
		searcher.patrolChancesToMove = 100;
		searcher.speedChangeAcceleration = 1;
		searcher.normalSpeedTurn = 10;
		Step(1);
		Run(Wake(searcher));
		Assert.Equal(AuditoriumEnemySearcher.AuditoriumEnemyState.InCircuit, searcher.state);

		// Easing up from rest, it covers less than a metre in 0.75 s: stuck, it leaves its circuit.
		Step(30);
		Assert.Equal(0.5f, searcher.speedCurrent, 2);
		Assert.True(StepUntil(() => searcher.state == AuditoriumEnemySearcher.AuditoriumEnemyState.Patrol, 20));
		Assert.True(searcher.transform.position.x < 0.5f);

		// Over 900 steps it must stay on row 0, within 0.6 m of z = 10, and reach both ends of the
		// corridor, past x = -7 and x = 7.
		float left = 0, right = 0;
		for (int i = 0; i < 900; i++)
		{
			Step(1);
			Vector3 at = searcher.transform.position;
			Assert.True(System.Math.Abs(at.z - 10) < 0.6f, "off its row at " + at);
			left = System.Math.Min(left, at.x);
			right = System.Math.Max(right, at.x);
		}
		Assert.Equal(3, searcher.speedCurrent);
		Assert.True(left < -7 && right > 7, left + " " + right);
		Assert.Equal(AuditoriumEnemySearcher.AuditoriumEnemyState.Patrol, searcher.state);
	}

	[Fact]
	public void TheAuditoriumSearcherWaitsAfterItsPresentationAndWaitsOutAPatrolWaitInPlace()
	{
		PlayStage();
		PathManager path = Grid();
		// No circuits are set, and the state after the presentation wait is Patrol.
		AuditoriumEnemySearcher searcher = Searcher<AuditoriumEnemySearcher>(0, 10, 1);
		searcher.paths = path;
		searcher.presentationWaitAfterDuration = 0.5f;
		searcher.patrolMoveSteps = new RangeInt(2, 2);
		// A chance of 0 makes the first patrol step a wait, fixed at 3 s.
		searcher.patrolChancesToMove = 0;
		searcher.patrolWaitDuration.min = searcher.patrolWaitDuration.max = 3;
		searcher.speedChangeAcceleration = 1;
		Step(1);
		Run(Wake(searcher));
		Step(70);
		Assert.Equal(AuditoriumEnemySearcher.AuditoriumEnemyState.PresentingWait, searcher.state);
		Step(30);
		Assert.Equal(AuditoriumEnemySearcher.AuditoriumEnemyState.Patrol, searcher.state);

		// Its first patrol step waits three seconds in place, well past the stuck check; the next walks.
		searcher.patrolChancesToMove = 100;
		// The 150 steps still fall inside the 3 s wait, so the speed is 0, and within the next 60
		// the wait ends and it moves.
		Step(150);
		Assert.Equal(0, searcher.speedCurrent);
		Assert.True(StepUntil(() => searcher.speedCurrent > 0, 60));
	}

	[Fact]
	public void TheBossTauntsAndAttacksFarUntilItsColumnBreaksThenDies()
	{
		PlayStage();
		AuditoriumEnemyBoss boss = Boss();
		boss.tauntStopsWhenColumnsLeft = 0;
		// One damaged column at (0, 4), under the far area, so it takes two far hits: cracks, then
		// breaks.
		boss.columns = new[] { Column(0, 4, true) };
		Step(1);
		Run(Wake(boss));
		Assert.Equal(AuditoriumEnemyBoss.State.Presenting, boss.state);
		Assert.True(StepUntil(() => boss.state == AuditoriumEnemyBoss.State.Die, 400));
		// The broken column is removed from the boss's array.
		Assert.Empty(boss.columns);
		// The first far attack cracks the column, a taunt comes between attacks, the second breaks
		// it, and the all-broken and death moments follow; "play crash" follows each hit.
		Assert.Equal(new[] { "animate standing", "animate presenting", "play roar", "animate idle", "animate far", "play cracks", "animate cracked", "play crash", "animate idle", "animate taunting", "animate idle", "animate far", "play breaks", "animate breaking", "play crash", "play all broken", "animate idle", "play boss dies", "animate die" }, Seen());
		// The player at the origin stays out of the 2 m close area and the far area at z = 4, so
		// the death shooter never runs.
		Assert.Equal(LevelManager.State.Idle, LevelManager.Get().state);
	}

	[Fact]
	public void ThePlayerInFrontTakesTheFarAttackCloseByTheCloseOneAndAColumnWithoutDamageBreaksAtOnce()
	{
		PlayStage();
		AuditoriumEnemyBoss boss = Boss();
		boss.whenAttackHitsPlayer = Shoots("hit");
		boss.idleDurations.min = boss.idleDurations.max = 2;
		// The front area is 6 m across, 8 m out along local z, world z = 2, so it spans z = -1 to
		// 5 and covers the player at the origin.
		boss.areaAttackFarHitPlayerBeforeColumns = Area("Front", boss.transform, 6);
		boss.areaAttackFarHitPlayerBeforeColumns.localPosition = V3.SetZResetXY(8);
		AuditoriumEnemyBossColumn column = Column(0, 4, false);
		boss.columns = new[] { column };
		Step(1);
		Run(Wake(boss));
		Assert.True(StepUntil(() => boss.state == AuditoriumEnemyBoss.State.Idle, 200));
		Assert.Equal(AuditoriumEnemyBossColumn.State.Idle, column.state);

		EngineHost.Hold(KeyCode.W);
		// Past z = 7.5 the player is inside the close area, 2 m around the boss at z = 10.
		Assert.True(StepUntil(() => PlayerController.Get().transform.position.z > 7.5f, 200));
		EngineHost.Release(KeyCode.W);
		Assert.True(StepUntil(() => boss.state == AuditoriumEnemyBoss.State.AttackingClose, 60));
		EngineHost.Hold(KeyCode.S);
		// Below z = -2 the player is out of the front area, which ends at z = -1.
		Assert.True(StepUntil(() => PlayerController.Get().transform.position.z < -2, 200));
		EngineHost.Release(KeyCode.S);
		Assert.True(StepUntil(() => boss.state == AuditoriumEnemyBoss.State.WaitBeforeDie, 300));
		// The undamaged column breaks on its one hit, and no cracks sound is logged.
		Assert.Equal(AuditoriumEnemyBossColumn.State.Breaking, column.state);
		// Only sounds are compared: two hits on the player, then the column breaks and all columns
		// are down.
		Assert.Equal(new[] { "play roar", "play hit", "play hit", "play breaks", "play crash", "play all broken" }, Seen().Where(e => e.StartsWith("play")));
	}

	[Fact]
	public void StayingInASentrysWarningAreaChargesItsAttackWhichKillsThroughTheManager()
	{
		PlayStage();
		AuditoriumEnemyRigid sentry = Sentry();
		EngineHost.Hold(KeyCode.W);
		// Holding W until the charge starts brings the player into the 3 m warning area, and the
		// hum starts.
		Assert.True(StepUntil(() => sentry.stateTimeCurrent > 0, 60));
		EngineHost.Release(KeyCode.W);
		Assert.Contains("play hum", Seen());
		Step(60);
		Assert.Equal(AuditoriumEnemyRigid.State.Idle, sentry.state);
		// While the player stays in the area the hum's volume has passed 0.3.
		Assert.True(sentry.warningSoundCurrent.audioSource.volume > 0.3f);

		// It reaches Attacking within 60 more steps; one step later the warning sound is cleared
		// and the alarm is logged before the strike.
		Assert.True(StepUntil(() => sentry.state == AuditoriumEnemyRigid.State.Attacking, 60));
		Step(1);
		Assert.Null(sentry.warningSoundCurrent);
		Assert.Equal(new[] { "play alarm", "play strike" }, Seen().Where(e => e == "play alarm" || e == "play strike"));
		// The kill comes through the manager's death shooter.
		Assert.True(StepUntil(() => LevelManager.Get().state == LevelManager.State.WaitAfterInstantDead, 60));
	}

	[Fact]
	public void LeavingASentrysWarningAreaDrainsTheChargeAndStopsItsHumBeforeAnyAttack()
	{
		PlayStage();
		AuditoriumEnemyRigid sentry = Sentry();
		EngineHost.Hold(KeyCode.W);
		Assert.True(StepUntil(() => sentry.stateTimeCurrent > 0, 60));
		EngineHost.Release(KeyCode.W);
		Step(50);
		// The charge is read after 50 steps in the area; 30 steps walking back out must lower it.
		float charge = sentry.stateTimeCurrent;
		EngineHost.Hold(KeyCode.S);
		Step(30);
		EngineHost.Release(KeyCode.S);
		Assert.True(sentry.stateTimeCurrent < charge);
		// Once it drains to zero, a step later the hum is cleared and no hum sound is still
		// playing.
		Assert.True(StepUntil(() => sentry.stateTimeCurrent == 0, 120));
		Step(1);
		Assert.Null(sentry.warningSoundCurrent);
		Assert.DoesNotContain(EngineHost.FindAll<Sound>(), sound => sound.IsPlaying() && sound.audioSource.clip.name == "hum");
		// Another 200 steps pass with no attack and the level still idle.
		Step(200);
		Assert.Equal(AuditoriumEnemyRigid.State.Idle, sentry.state);
		Assert.Equal(LevelManager.State.Idle, LevelManager.Get().state);
	}

	[Fact]
	public void TheRoamingBossWalksItsCircuitsRunsTimedActionsAndFadesWithThePlayersDistance()
	{
		PlayStage();
		PathManager path = Grid();
		// Built at the centre of row 0, z = 10, with no turn.
		UnderworldEnemyBoss boss = Scenes.Make("Roamer", World(), 0, 0, 10).AddComponent<UnderworldEnemyBoss>();
		AnimationClip[] clips = Clips(boss.gameObject, "freeze", "idle", "walk", "scream");
		boss.animator = boss.GetComponent<Animation>();
		boss.animationFreeze = clips[0];
		boss.animationIdle = clips[1];
		boss.animationWalk = clips[2];
		// A child renderer with an opaque white material; its alpha is how the boss's fade is
		// read.
		Renderer body = Scenes.Make("Body", boss.transform).AddComponent<Renderer>();
		EngineHost.SetMaterials(body, EngineHost.Material("skin", new Color(1, 1, 1, 1)));
		boss.areaWalkArrive = Area("Walk", boss.transform, 1);
		// The areas are 4, 12 and 6 across, so 2, 6 and 3 m around the boss.
		boss.areaPlayerCollisionMin = Area("Min", boss.transform, 4);
		boss.areaPlayerCollisionMax = Area("Max", boss.transform, 12);
		boss.areaPlayerClose = Area("Close", boss.transform, 6);
		// The walk leg goes to cell (5, 3) at z = 4, and its timed action plays "moan" 0.5 s in.
		UnderworldEnemyBoss.Circuit walk = new UnderworldEnemyBoss.Circuit();
		walk.location = path.GetCell(5, 3);
		walk.nextCircuitIndex = 1;
		walk.actionsOverTime = new[] { new UnderworldEnemyBoss.Circuit.ActionsOverTime() };
		walk.actionsOverTime[0].workAt = 0.5f;
		walk.actionsOverTime[0].actions = new ActionsGroup();
		walk.actionsOverTime[0].actions.actions = new[] { DropSound("moan") };
		// The scream leg stays in place for exactly 1 s, plays its own clip and hands on to the
		// plain leg back.
		UnderworldEnemyBoss.Circuit scream = new UnderworldEnemyBoss.Circuit();
		scream.useDuration = true;
		scream.duration = new RangeFloat();
		scream.duration.min = scream.duration.max = 1;
		scream.gotoLocation = false;
		scream.specificAnimation = clips[3];
		scream.nextCircuitIndex = 2;
		// A plain leg back: done at once while the player is not close.
		UnderworldEnemyBoss.Circuit back = new UnderworldEnemyBoss.Circuit();
		back.location = path.GetCell(5, 0);
		boss.circuits = new[] { walk, scream, back };
		// The upgrade ties a "thud" to the walk clip a quarter second in, so each walk logs thud
		// before moan.
		boss.animationsUpgrades = new[] { new AnimationsWithShooters() };
		boss.animationsUpgrades[0].animation = clips[2];
		boss.animationsUpgrades[0].moments = new[] { new AnimationsWithShooters.Moment() };
		boss.animationsUpgrades[0].moments[0].time = 0.25f;
		boss.animationsUpgrades[0].moments[0].sound = Scenes.SoundPrefab("thud", 1);
		Step(1);
		Run(Wake(boss));
		Assert.Equal(UnderworldEnemyBoss.State.InCircuit, boss.state);
		Step(30);
		Assert.Equal(new[] { "animate freeze", "animate walk", "play thud", "play moan" }, Seen());
		// With the player 10 m away the body sits at 0.875 alpha; at 4.5 m it is about 0.6, and
		// with the player close it drops to 0.125.
		Assert.Equal(0.875f, body.material.color.a, 3);
		Assert.True(StepUntil(() => boss.circuitCurrentIndex == 1, 240));
		// It stops at z = 4.5, half a metre short of its cell at z = 4, by its 1 m arrive area.
		Assert.Equal(4.5f, boss.transform.position.z, 1);
		Assert.Equal(0.6f, body.material.color.a, 1);

		Assert.True(StepUntil(() => boss.circuitCurrentIndex == 0, 70));
		// Index 0 and z = 10 within 70 steps of a 1 s scream leaves no walking time on the leg
		// back.
		Assert.Equal(10, boss.transform.position.z, 1);
		Step(1);
		Assert.Equal(0.875f, body.material.color.a, 3);

		// With the player close by, the plain leg back is walked, and the boss shows least.
		EngineHost.Hold(KeyCode.W);
		Assert.True(StepUntil(() => PlayerController.Get().transform.position.z > 2.2f, 60));
		EngineHost.Release(KeyCode.W);
		Assert.True(StepUntil(() => boss.circuitCurrentIndex == 1, 240));
		Assert.Equal(0.125f, body.material.color.a, 3);
		Assert.True(StepUntil(() => boss.circuitCurrentIndex == 2, 70));
		Step(60);
		// This time, 60 steps into the leg back, the boss is between z = 5 and 8, still walking.
		Assert.InRange(boss.transform.position.z, 5, 8);
		// The second round repeats walk, thud, moan and scream; the final walk logs only the thud,
		// since the leg back has no timed action.
		Assert.Equal(new[] { "animate freeze", "animate walk", "play thud", "play moan", "animate scream", "animate walk", "play thud", "play moan", "animate scream", "animate walk", "play thud" }, Seen());
	}

	/// <summary>
	/// A roaming boss at x on the grid's first row, with its clips and areas: it arrives within
	/// half a metre and counts the player close within 3 m.
	/// </summary>
	static UnderworldEnemyBoss Roamer(float x, params UnderworldEnemyBoss.Circuit[] circuits)
	{
		// Placed on row 0 at z = 10 with no turn; the areas are 0.5, 2, 6 and 3 m around it, as in
		// the previous test.
		UnderworldEnemyBoss boss = Scenes.Make("Roamer", World(), x, 0, 10).AddComponent<UnderworldEnemyBoss>();
		AnimationClip[] clips = Clips(boss.gameObject, "freeze", "idle", "walk");
		boss.animator = boss.GetComponent<Animation>();
		boss.animationFreeze = clips[0];
		boss.animationIdle = clips[1];
		boss.animationWalk = clips[2];
		boss.areaWalkArrive = Area("Walk", boss.transform, 1);
		boss.areaPlayerCollisionMin = Area("Min", boss.transform, 4);
		boss.areaPlayerCollisionMax = Area("Max", boss.transform, 12);
		boss.areaPlayerClose = Area("Close", boss.transform, 6);
		boss.circuits = circuits;
		return boss;
	}

	/// <summary>A plain leg: a walk to a place, then the next circuit.</summary>
	static UnderworldEnemyBoss.Circuit Leg(PathCell location, int next)
	{
		// nextCircuitIndex picks the circuit that follows, and a null location is allowed, as the
		// placeless roamer shows.
		UnderworldEnemyBoss.Circuit leg = new UnderworldEnemyBoss.Circuit();
		leg.location = location;
		leg.nextCircuitIndex = next;
		return leg;
	}

	[Fact]
	public void TheRoamingBossFarFromThePlayerWalksALoopOfPlainLegsAndStandsOnALegWithoutAPlace()
	{
		PlayStage();
		PathManager path = Grid();
		// Legs between cells (3, 3) and (3, 0), z = 4 and z = 10 at x = -4, loop to each other;
		// the second roamer's one leg has no place and points to itself.
		UnderworldEnemyBoss looping = Roamer(-4, Leg(path.GetCell(3, 3), 1), Leg(path.GetCell(3, 0), 0));
		UnderworldEnemyBoss placeless = Roamer(4, Leg(null, 0));
		Step(1);
		Run(Wake(looping, placeless));
		Assert.Equal(UnderworldEnemyBoss.State.InCircuit, looping.state);
		Assert.Equal(0, looping.circuitCurrentIndex);
		Step(60);
		// Mid-leg positions between z = 5 and 9 show both legs are walked while the player is far.
		Assert.InRange(looping.transform.position.z, 5, 9);
		Assert.True(StepUntil(() => looping.circuitCurrentIndex == 1, 240));
		Step(60);
		Assert.InRange(looping.transform.position.z, 5, 9);

		Assert.Equal(UnderworldEnemyBoss.State.InCircuit, placeless.state);
		// The placeless roamer never moves from where it was built.
		Assert.Equal(V3.SetXYZ(4, 0, 10), placeless.transform.position);
	}
}
