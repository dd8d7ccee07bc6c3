/*
 * Exercises world objects inside a playing stage: shooters and the shots they drop, dynamic
 * objects moving along circuits, the path grid and the map's cell queries, paired dynamic and
 * static sectors, player areas and planes, characters, and small transform helpers. Objects are
 * put under the dynamic world with Put. Actions run either through a trigger the player walks into
 * or through Run, which wraps them in a one-off shooter. Timing follows the engine's steps, about
 * 60 per second, so a one-second circuit is half done after 30 steps.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>W1 to W7: shooters and shots, circuits, the path grid, sectors, areas, characters, transform helpers.</summary>
public class WorldTests : GameTest
{
	/// <summary>
	/// Makes a named object under the dynamic world at the given point and adds the component.
	/// </summary>
	static T Put<T>(string name, float x, float y, float z) where T : Component
	{
		return Scenes.Make(name, World(), x, y, z).AddComponent<T>();
	}

	static ActionsGroup Group(params Action[] actions)
	{
		ActionsGroup group = new ActionsGroup();
		group.actions = actions;
		return group;
	}

	/// <summary>
	/// The shooter fires only when Shoot is called, unless a test turns useTimeToShoot back on.
	/// </summary>
	static Shooter Shooter(string name, float z, params Action[] actions)
	{
		Shooter shooter = Put<Shooter>(name, 0, 1, z);
		shooter.useTimeToShoot = false;
		shooter.actions = Group(actions);
		return shooter;
	}

	[Fact]
	public void ShooterFiresOnItsTimerWithItsChainAndItsShotFliesThenIsGone()
	{
		PlayStage();
		Scenes.Add<ShotsBox>("Shots", World());
		Shot shot = EngineHost.CreatePrefab("Shot").AddComponent<Shot>();
		shot.speed = 6;
		shot.aliveDuration = 0.5f;
		shot.actions = new[] { Group(DropSound("whoosh")) };
		ParticleEmitter trail = shot.gameObject.AddComponent<ParticleEmitter>();
		trail.minEnergy = trail.maxEnergy = 0.25f;
		shot.particleSystems = new[] { trail };
		Shooter chained = Shooter("Chained", 0, DropSound("bang"));
		Action drop = new Action();
		Shooter shooter = Shooter("Shooter", 5, drop);
		// The shot is dropped at the shooter's position with its rotation; the shooter is made
		// before the action's shot entry so its transform can be referenced.
		drop.dropShots = new[] { new ActionDropShot { shot = shot, position = shooter.transform, rotation = shooter.transform } };
		shooter.useTimeToShoot = true;
		// A fixed one-second timer: nothing has fired after 50 steps, and a shot exists after 65.
		shooter.timeToShoot.min = shooter.timeToShoot.max = 1;
		// The null entry in the chain is skipped, and only the chained shooter fires, playing
		// bang.
		shooter.shooters.shooters = new[] { null, chained };

		Step(50);
		Assert.Empty(EngineHost.FindAll<Shot>());
		Assert.Equal(0, Played("bang"));
		Step(15);
		Shot flying = EngineHost.FindAll<Shot>().Single();
		Assert.Same(ShotsBox.Get().transform, flying.transform.parent);
		Assert.Equal(1, Played("whoosh"));
		Assert.Equal(1, Played("bang"));
		// Speed 6 moves the shot from y 1 along y while z stays 5; 0.5 s alive gives 3 units, so
		// it should stop near y 4.
		Step(15);
		Assert.InRange(flying.transform.position.y, 2, 3);
		Assert.Equal(5f, flying.transform.position.z, 3);
		Step(20);
		// After its 0.5 s life the trail stops emitting but keeps its particles, which live 0.25
		// s, and ten steps later the shot is gone.
		Assert.False(flying.GetComponent<ParticleEmitter>().emit);
		Assert.True(flying.GetComponent<ParticleEmitter>().particleCount > 0);
		Assert.Equal(3.9f, flying.transform.position.y, 1);
		Step(10);
		Assert.False(flying);
		// bang is still at one after the shot ends, so the chain fired only with the shot itself.
		Assert.Equal(1, Played("bang"));
	}

	[Fact]
	public void ShooterFiresOnlyWhenEveryConditionPassesAndThroughItsReferenceOrIndex()
	{
		PlayStage();
		Switch gate = Put<Switch>("Gate", 0, 0, 0);
		TriggerCondition condition = Put<TriggerCondition>("Condition", 0, 0, 0);
		// The condition passes only while the gate switch is on.
		condition.conditions = new[] { new TriggerConditionIndividual { switchesOn = new[] { gate } } };
		Shooter target = Shooter("Target", 0, DropSound("bang"));
		target.triggersCondition = new[] { condition };
		// shootOnNextFrame delays the target's firing by one step, checked below.
		target.shootOnNextFrame = true;
		Shooter proxy = Shooter("Proxy", 0, DropSound("never"));
		// Shooting the proxy shoots its selfReference target instead, so "never" must never play.
		proxy.selfReference = target;
		Put<ShooterManager>("Shooters", 0, 0, 0).indexedShooters = new[] { proxy };
		Action byIndex = new Action();
		// Index 0 reaches the proxy; index 3 lies past the single-entry list and must be skipped
		// without error.
		byIndex.shootMapIndexed = new[] { 0, 3 };
		Shooter caller = Shooter("Caller", 0, byIndex);
		Shooter dropping = Shooter("Dropping", 0, DropSound("drip"));
		dropping.useTimeToShoot = true;
		// A Dropping start fires once at the start, and the 10 s timer keeps it from firing again
		// during the test.
		dropping.startType = global::Shooter.StartType.Dropping;
		dropping.timeToShoot.min = dropping.timeToShoot.max = 10;
		Step(2);
		Assert.Equal(1, Played("drip"));

		caller.Shoot();
		Step(2);
		// The gate is off, so the condition blocks the shot.
		Assert.Equal(0, Played("bang"));
		gate.on = true;
		caller.Shoot();
		// With the gate on, the shot still waits for the next step.
		Assert.Equal(0, Played("bang"));
		Step(1);
		Assert.Equal(1, Played("bang"));
		Step(60);
		Assert.Equal(1, Played("bang"));
		Assert.Equal(0, Played("never"));
		Assert.Equal(1, Played("drip"));
	}

	static Action StartTimer(Timer timer)
	{
		Action action = new Action();
		action.resetTimers = new[] { timer };
		action.turnOnTimers = new[] { timer };
		return action;
	}

	/// <summary>
	/// Builds a circuit whose start actions also reset and start its timer; the tests use timeEnd,
	/// in seconds, as the length of the move.
	/// </summary>
	static DynamicObjectCircuit Circuit(Transform from, Transform to, float seconds, params Action[] whenStart)
	{
		DynamicObjectCircuit circuit = new DynamicObjectCircuit { startLocation = from, endLocation = to };
		circuit.timer = Put<Timer>("Timer", 0, 0, 0);
		circuit.timer.timeEnd = seconds;
		circuit.actionsWhenStart = Group(whenStart.Concat(new[] { StartTimer(circuit.timer) }).ToArray());
		return circuit;
	}

	[Fact]
	public void DynamicObjectEasesAlongItsCircuitGoesOnToTheNextAndRunsItsActions()
	{
		PlayStage();
		DynamicObject door = Put<DynamicObject>("Door", 0, 0, 8);
		Transform a = Scenes.Make("A", World(), 0, 0, 8).transform;
		Transform b = Scenes.Make("B", World(), 4, 0, 8).transform;
		// Opening runs 1 s from A at x 0 to B at x 4, playing creak at its start, and then moves
		// on to circuit 1.
		DynamicObjectCircuit open = Circuit(a, b, 1, DropSound("creak"));
		open.nextStateWhenFinish = DynamicObjectState.InCircuit;
		open.nextCircuitIndex = 1;
		open.actionsWhenFinish = Group(DropSound("open"));
		DynamicObjectCircuit close = Circuit(b, a, 0.5f);
		// Closing runs 0.5 s back to A and then stops, leaving the door idle.
		close.goToNextCircuitWhenFinish = false;
		close.actionsWhenFinish = Group(DropSound("thud"));
		door.circuits = new[] { open, close };
		Action turnOn = new Action();
		turnOn.turnOnDynamicObjectsCircuit = new[] { door };
		// The trigger at z 3 is reached by walking forward.
		Scenes.Trigger("Trigger Door", World(), 0, 3, 2, turnOn);

		Step(30);
		Assert.True(door.IsIdle());
		EngineHost.Hold(KeyCode.W);
		Assert.True(StepUntil(() => Played("creak") == 1, 120));
		EngineHost.ReleaseAll();
		Step(30);
		// 30 steps into the 1 s move the door is about halfway, near x 2.
		Assert.InRange(door.transform.position.x, 1.5f, 2.5f);
		Step(32);
		Assert.Equal(1, Played("open"));
		// Circuit 1 is now running, so the door is not idle.
		Assert.Equal(1, door.currentCircuitIndex);
		Assert.False(door.IsIdle());
		Step(40);
		Assert.Equal(1, Played("thud"));
		Assert.True(door.IsIdle());
		Assert.Equal(0f, door.transform.position.x, 3);
		// creak played once, because the close circuit has no start sound.
		Assert.Equal(1, Played("creak"));
	}

	[Fact]
	public void CircuitWithoutLocationsOrTimerEndsInPlaceAndActionsChainOrSetCircuits()
	{
		PlayStage();
		CircuitManager manager = Put<CircuitManager>("Circuits", 0, 0, 0);
		// For circuits that lack them, the manager makes start and end locations from this
		// template under autoStartLocation and autoEndLocation.
		manager.locationTemplate = EngineHost.CreatePrefab("Location").AddComponent<CircuitLocation>();
		manager.autoStartLocation = Scenes.Make("Starts", manager.transform).transform;
		manager.autoEndLocation = Scenes.Make("Ends", manager.transform).transform;
		DynamicObject lift = Put<DynamicObject>("Lift", 2, 0, 4);
		// With no locations and no timer this circuit finishes at once, in place.
		DynamicObjectCircuit stay = new DynamicObjectCircuit { actionsWhenFinish = Group(DropSound("stay")) };
		DynamicObjectCircuit rise = new DynamicObjectCircuit { endLocation = Scenes.Make("Top", World(), 2, 5, 4).transform, goToNextCircuitWhenFinish = false };
		lift.circuits = new[] { stay, rise };
		Action turnOn = new Action();
		turnOn.turnOnDynamicObjectsCircuit = new[] { lift };

		Run(turnOn);
		Step(2);
		Assert.Equal(1, Played("stay"));
		Assert.True(lift.IsIdle());
		Assert.Equal(new Vector3(2, 0, 4), lift.transform.position);
		// The made start location is named after the object.
		Assert.Equal("LiftStartLocation", manager.autoStartLocation.GetComponentsInChildren<CircuitLocation>().Single().name);

		Action chain = new Action();
		chain.setDynamicObjectsNextCircuit = new[] { new ActionSetDynamicObjectsNextCircuit { dynamicObjects = new[] { lift }, newCircuitIndex = 1 } };
		// Setting the next circuit to 1 and turning on again reruns stay, which ends at once and
		// moves on to rise; without a timer, rise lands on Top at once and stays there.
		Run(chain, turnOn);
		Step(2);
		Assert.Equal(2, Played("stay"));
		Assert.True(lift.IsIdle());
		Assert.Equal(1, lift.currentCircuitIndex);
		Assert.Equal(new Vector3(2, 5, 4), lift.transform.position);

		Action back = new Action();
		// Index 3 is past the two circuits and leaves the current index at 1; the start-location
		// action puts the lift back at its made start location, (2, 0, 4).
		back.setDynamicObjectsCurrentCircuit = new[] { new ActionSetDynamicObjectsCurrentCircuit { dynamicObjects = new[] { lift }, newCircuitIndex = 3 } };
		back.setDynamicObjectsCurrentStartLocation = new[] { lift };
		Run(back);
		Assert.Equal(1, lift.currentCircuitIndex);
		Assert.Equal(new Vector3(2, 0, 4), lift.transform.position);
	}

	[Fact]
	public void CircuitWithAMissingEndpointAndNoManagerToMakeItRunsInPlace()
	{
		// The main menu has no CircuitManager, so the missing start location cannot be made;
		// updateOnlyWhenGameIsPlaying set to false lets the lift update here anyway.
		StartMainMenu();
		DynamicObject lift = Scenes.Make("Lift", null, 2, 0, 4).AddComponent<DynamicObject>();
		lift.updateOnlyWhenGameIsPlaying = false;
		lift.circuits = new[] { new DynamicObjectCircuit { endLocation = Scenes.Make("Top", null, 2, 5, 4).transform, actionsWhenFinish = Group(DropSound("stay")) } };
		Step(1);

		lift.TurnOnCircuit();
		Step(2);
		Assert.Equal(1, Played("stay"));
		Assert.True(lift.IsIdle());
		// The circuit finishes in place and does not move to the end location.
		Assert.Equal(new Vector3(2, 0, 4), lift.transform.position);
	}

	[Fact]
	public void ThePlayerRidesAMovingCollisionAlongItsCircuitAndLetsGoOnAnotherGround()
	{
		PlayStage();
		Transform player = PlayerController.Get().transform;
		DynamicObject lift = Put<DynamicObject>("Lift", 0, -0.25f, 0);
		lift.transform.localScale = new Vector3(3, 0.5f, 3);
		// On the MovingCollisions layer the lift carries the player: standing on it makes it the
		// player's parent.
		lift.gameObject.layer = LayerMask.NameToLayer("MovingCollisions");
		lift.gameObject.AddComponent<BoxCollider>();
		lift.circuits = new[] { Circuit(Scenes.Make("Low", World(), 0, -0.25f, 0).transform, Scenes.Make("High", World(), 0, 1.75f, 0).transform, 1) };
		lift.circuits[0].goToNextCircuitWhenFinish = false;
		// Centred at y 1 with height 2, the ledge top is at y 2, level with the lift's top after
		// it rises to 1.75 with half height 0.25.
		Box("Ledge", World(), "BasicCollisions", new Vector3(0, 1, 3.5f), new Vector3(3, 2, 4));
		Step(2);
		Assert.Same(lift.transform, player.parent);

		Action turnOn = new Action();
		turnOn.turnOnDynamicObjectsCircuit = new[] { lift };
		Run(turnOn);
		Step(70);
		Assert.Equal(2f, player.position.y, 3);
		Hold(KeyCode.W, 30);
		Step(30);
		// Walking onto the ledge hands the player back to the world at the same height.
		Assert.Same(World(), player.parent);
		Assert.Equal(2f, player.position.y, 3);
	}

	static PathCell CellPrefab(PathCell.PathCellType type, PathCell.PathCellStyle style)
	{
		PathCell cell = EngineHost.CreatePrefab("Cell " + style).AddComponent<PathCell>();
		cell.cellType = type;
		cell.cellStyle = style;
		return cell;
	}

	/// <summary>A 5 x 5 grid of 2 m cells, row 0 at z 10 and rows going to -z, columns x -4 to 4; a
	/// column placed at (0, 6), cell (2, 2); made and set on the map by an action at the start.</summary>
	static PathManager Grid()
	{
		PathManager path = Put<PathManager>("Path", 0, 0, 10);
		path.rowsQuantity = 5;
		path.columnsQuantity = 5;
		path.rowBase = EngineHost.CreatePrefab("Row").AddComponent<PathRow>();
		path.cellsToGenerate.basic = CellPrefab(PathCell.PathCellType.Available, PathCell.PathCellStyle.Floor);
		path.cellsToGenerate.borderLeft = path.cellsToGenerate.borderRight = CellPrefab(PathCell.PathCellType.Unavailable, PathCell.PathCellStyle.Hole);
		path.cellsToGenerate.frameCenter = CellPrefab(PathCell.PathCellType.Available, PathCell.PathCellStyle.Frame);
		path.cellsToGenerate.frameCenterDetection = CellPrefab(PathCell.PathCellType.Unavailable, PathCell.PathCellStyle.Column);
		// Placed before the grid is built; addToManager makes it the cell at its place instead of
		// a generated one, under row 2.
		PathCell column = Put<PathCell>("Column", 0, 0, 6);
		column.cellType = PathCell.PathCellType.Unavailable;
		column.cellStyle = PathCell.PathCellStyle.Column;
		column.addToManager = path;
		Action make = new Action();
		make.createPaths = new[] { path };
		// Builds the grid and makes it the map's current path in the same action.
		make.map = new ActionsOverMap { on = true, setNewPath = true, newPath = path };
		Scenes.Trigger("Trigger Grid", World(), 0, 0, 2, make);
		return path;
	}

	[Fact]
	public void GridIsBuiltByItsActionWithPlacedCellsAndTheMapKnowsThePlayersCell()
	{
		PlayStage();
		MapManager map = Put<MapManager>("Map", 0, 0, 0);
		PathManager path = Grid();
		Step(2);
		Assert.Same(path, map.pathCurrent);
		Assert.Equal(5, path.GetRowsLength());
		Assert.Equal(5, path.GetColumnsLength());
		PathCell placed = EngineHost.FindAll<PathCell>().Single(c => c.cellStyle == PathCell.PathCellStyle.Column);
		Assert.Same(placed, path.GetCell(2, 2));
		Assert.Same(path.cellRows[2].transform, placed.transform.parent);
		// Cell (0, 0) is column x -4 on row z 10.
		Assert.Equal(new Vector3(-4, 0, 10), path.GetCellPosition(0, 0));
		Assert.False(map.PlayerIsOnRange());

		EngineHost.Hold(KeyCode.W);
		// Rows are 2 m apart from z 10 toward -z, so row 3 is centred at z 4 and covers z 3 to 5;
		// at z 3.2 the player is in row 3, and x 0 is column 2.
		Assert.True(StepUntil(() => PlayerController.Get().transform.position.z > 3.2f, 200));
		Assert.Equal(3, map.playerRow);
		Assert.Equal(2, map.playerColumn);
		Assert.True(map.PlayerIsInAvailableCell());
		// Past z 5 the player enters row 2, centred at z 6, which holds the unavailable column.
		Assert.True(StepUntil(() => PlayerController.Get().transform.position.z > 5.2f, 200));
		Assert.True(map.PlayerIsInCell(2, 2));
		Assert.False(map.PlayerIsInAvailableCell());
		// With false, the player is returned only from an available cell; with true, it is
		// returned anyway.
		Assert.Null(map.GetPlayerLocationIfIsInCell(2, 2, false));
		Assert.Same(PlayerController.Get().transform, map.GetPlayerLocationIfIsInCell(2, 2, true));
	}

	[Fact]
	public void GridFramesThePlacedColumnAndTheMapFindsTheFarthestFreeCells()
	{
		PlayStage();
		MapManager map = Put<MapManager>("Map", 0, 0, 0);
		PathManager path = Grid();
		Step(2);
		// Reads each row as the first letters of its five styles, with GetCell taking the column
		// first; Floor and Frame both read F, Hole reads H and Column reads C.
		string[] styles = Enumerable.Range(0, 5).Select(row => string.Concat(Enumerable.Range(0, 5).Select(column => path.GetCell(column, row).cellStyle.ToString()[0]))).ToArray();
		// The left and right columns are holes, and the placed column sits at (2, 2).
		Assert.Equal(new[] { "HFFFH", "HFFFH", "HFCFH", "HFFFH", "HFFFH" }, styles);
		Assert.False(path.CellIsAvailable(0, 1));
		Assert.Null(path.GetCellIfAvailable(2, 2));
		Assert.Null(path.GetCell(5, 0));
		// The expected columns and rows follow from the hole borders and the column in the middle;
		// an index of 7, outside the grid, comes back unchanged.
		Assert.Equal(3, map.GetFarthestAvailableCellColumnFromLeft(4, 2));
		Assert.Equal(1, map.GetFarthestAvailableCellColumnFromLeft(3, 3));
		Assert.Equal(3, map.GetFarthestAvailableCellColumnFromRight(1, 3));
		Assert.Equal(3, map.GetFarthestAvailableCellRowFromUp(2, 4));
		Assert.Equal(4, map.GetFarthestAvailableCellRowFromDown(1, 0));
		Assert.Equal(7, map.GetFarthestAvailableCellRowFromDown(1, 7));
	}

	static T Half<T>(Transform sectors) where T : Sector
	{
		// Makes an inactive sector with a sign text and an activation sound named after its type,
		// so the tests can see it and count its activations.
		T half = Scenes.Add<T>(typeof(T).Name, sectors);
		Scenes.Add<TextMesh>("Sign", half.transform).text = typeof(T).Name;
		half.ownActivated = false;
		half.gameObject.SetActive(false);
		half.whenActivatesActions = Group(DropSound(typeof(T).Name + " on"));
		return half;
	}

	static Action Sectors(ActionsSectors.Type type, Sector.InfluenceType influence, Sector sector)
	{
		Action action = new Action();
		action.sectors = new[] { new ActionsSectors { sectors = new[] { sector }, type = type, influenceType = influence } };
		return action;
	}

	[Fact]
	public void SectorsDynamicAndStaticHalvesSwitchTogether()
	{
		PlayStage();
		SectorDynamic dynamicHalf = Half<SectorDynamic>(GameController.GetDynamicWorld().sectors);
		SectorStatic staticHalf = Half<SectorStatic>(GameController.GetStaticWorld().sectors);
		dynamicHalf.staticReference = staticHalf;
		staticHalf.dynamicReference = dynamicHalf;
		// The On trigger at z 3 activates through the static half and the Off trigger at z 6
		// deactivates through the dynamic half; DynamicAndStatic carries each change to the paired
		// half.
		Scenes.Trigger("Trigger On", World(), 0, 3, 1, Sectors(ActionsSectors.Type.Activate, Sector.InfluenceType.DynamicAndStatic, staticHalf));
		Scenes.Trigger("Trigger Off", World(), 0, 6, 1, Sectors(ActionsSectors.Type.Deactivate, Sector.InfluenceType.DynamicAndStatic, dynamicHalf));
		Step(2);
		Assert.DoesNotContain(EngineHost.Texts(), t => t.text.StartsWith("Sector"));

		EngineHost.Hold(KeyCode.W);
		// Both signs show once the player has passed the On trigger.
		Assert.True(StepUntil(() => EngineHost.Texts().Count(t => t.text.StartsWith("Sector")) == 2, 200));
		Step(2);
		Assert.Equal(1, Played("SectorDynamic on"));
		Assert.Equal(1, Played("SectorStatic on"));
		Assert.True(StepUntil(() => !dynamicHalf.gameObject.activeSelf, 200));
		Assert.False(staticHalf.gameObject.activeSelf);
		Assert.DoesNotContain(EngineHost.Texts(), t => t.text.StartsWith("Sector"));
	}

	[Fact]
	public void SectorInfluenceReachesOnlyTheNamedHalfAndTheirActionsRunOnce()
	{
		PlayStage();
		SectorDynamic dynamicHalf = Half<SectorDynamic>(GameController.GetDynamicWorld().sectors);
		SectorStatic staticHalf = Half<SectorStatic>(GameController.GetStaticWorld().sectors);
		dynamicHalf.staticReference = staticHalf;
		staticHalf.dynamicReference = dynamicHalf;
		// Dynamic influence, named through the static half, activates only its dynamic partner.
		Run(Sectors(ActionsSectors.Type.Activate, Sector.InfluenceType.Dynamic, staticHalf));
		Step(2);
		Assert.True(dynamicHalf.gameObject.activeSelf);
		Assert.False(staticHalf.gameObject.activeSelf);

		// Deactivating the inactive static half and then activating it leaves both halves on, and
		// each activation sound has still played only once.
		Run(Sectors(ActionsSectors.Type.Deactivate, Sector.InfluenceType.Static, dynamicHalf), Sectors(ActionsSectors.Type.Activate, Sector.InfluenceType.Static, dynamicHalf));
		Step(2);
		Assert.True(dynamicHalf.gameObject.activeSelf && staticHalf.gameObject.activeSelf);
		Assert.Equal(1, Played("SectorDynamic on"));
		Assert.Equal(1, Played("SectorStatic on"));

		// Destroying with DynamicAndStatic removes both halves by the next step.
		Run(Sectors(ActionsSectors.Type.Destroy, Sector.InfluenceType.DynamicAndStatic, staticHalf));
		Step(1);
		Assert.False(dynamicHalf);
		Assert.False(staticHalf);
	}

	static Environment Ground(string name)
	{
		Environment ground = Scenes.Add<Environment>(name, null);
		ground.playerSoundSteps.sounds = new[] { Scenes.SoundPrefab(name + " step", 0.1f) };
		return ground;
	}

	/// <summary>
	/// Distance walked along z in six steps: 1 at normal speed, 0.5 with the area's speed factor
	/// 0.5.
	/// </summary>
	static float Stride()
	{
		float z = PlayerController.Get().transform.position.z;
		Step(6);
		return PlayerController.Get().transform.position.z - z;
	}

	[Fact]
	public void AreaChangesThePlayersSpeedCameraListeningLayerMusicAndGroundWhileThePlayerIsInIt()
	{
		PlayStage();
		Scenes.Add<AreaManager>("Areas", null);
		Scenes.Add<EnvironmentManager>("Environments", null).currentEnvironment = Ground("stone");
		Cameras cameras = Cameras.Get();
		CameraObject view = Scenes.Add<CameraObject>("Area view", cameras.transform);
		view.cameraSettings = view.gameObject.AddComponent<Camera>();
		view.cameraSettings.enabled = false;
		view.manager = cameras;
		AudioSource theme = Scenes.Add<AudioSource>("Music", null);
		theme.clip = EngineHost.AudioClip("theme", 100);
		Action music = new Action();
		music.playMusic = theme;
		Scenes.Trigger("Trigger Music", World(), 0, 0, 1, music);
		// A looping copy that plays from awake and is scaled to a quarter while Cave01 is on.
		Sound drips = (Sound)Object.Instantiate(Scenes.SoundPrefab("drips", 100));
		drips.audioSource.loop = drips.playOnAwake = true;
		drips.layerFilters = new[] { new Sound.ListeningLayerFilter { layers = new[] { AudioManager.ListeningLayer.Cave01 }, volumeFactor = 0.25f } };

		// Centred at z 8 with scale 4, the area covers z 6 to 10 by half extents; the checks are
		// made at z 3.5 outside, z 6.5 inside and past z 11 outside again.
		AreaPlayer area = Scenes.Make("Area", World(), 0, 0, 8).AddComponent<AreaPlayer>();
		area.transform.localScale = new Vector3(4, 4, 4);
		area.checking = true;
		area.modifiers.on = area.modifiers.factors.on = area.modifiers.factors.setMoveSpeed = true;
		area.modifiers.factors.moveSpeed = 0.5f;
		Area.CommonModifiers common = area.commonModifiers;
		common.on = common.turnOnCameras.on = common.turnOnAudioListeningLayer.on = common.changeMusic.on = common.changeEnvironment.on = true;
		common.turnOnCameras.camera = view;
		common.turnOnAudioListeningLayer.layer = AudioManager.ListeningLayer.Cave01;
		AudioManager.MusicExternalAttributes.Factor volume = common.changeMusic.attributes.volumeFactor;
		volume.on = volume.useFadeOn = true;
		volume.value = 0.5f;
		// A fade speed of 100 makes the halving of the music volume practically immediate.
		volume.fadeOnSpeed = 100;
		common.changeEnvironment.changeTo = Ground("gravel");

		EngineHost.Hold(KeyCode.W);
		Assert.True(StepUntil(() => PlayerController.Get().transform.position.z > 3.5f, 100));
		// Outside the area: normal stride, the main camera, full music and drips, and stone steps
		// only.
		Assert.Equal(1f, Stride(), 2);
		Assert.Same(Cameras.Get().cameraCurrent.cameraSettings, cameras.GetCurrentCameraSettings());
		float loud = theme.volume, dripping = drips.audioSource.volume;
		Assert.True(theme.isPlaying && loud > 0.5f && dripping > 0.5f);
		Assert.True(Played("stone step") > 0);
		Assert.Equal(0, Played("gravel step"));

		Assert.True(StepUntil(() => PlayerController.Get().transform.position.z > 6.5f, 100));
		Assert.Equal(0.5f, Stride(), 2);
		// Inside the area its camera is used, and the main camera's own Camera is disabled.
		Assert.Same(view.cameraSettings, cameras.GetCurrentCameraSettings());
		Assert.False(Cameras.Get().cameraCurrent.cameraSettings.enabled);
		Assert.Equal(dripping / 4, drips.audioSource.volume, 3);
		Assert.Equal(loud / 2, theme.volume, 3);
		int stone = Played("stone step");
		// Ground steps switch to gravel and stone steps stop.
		Assert.True(StepUntil(() => Played("gravel step") > 1, 60));
		Assert.Equal(stone, Played("stone step"));

		Assert.True(StepUntil(() => PlayerController.Get().transform.position.z > 11, 100));
		// 30 steps let the music factor and the layer return before the values are compared with
		// those from before the area.
		Step(30);
		Assert.Equal(1f, Stride(), 2);
		Assert.Same(Cameras.Get().cameraCurrent.cameraSettings, cameras.GetCurrentCameraSettings());
		Assert.Equal(dripping, drips.audioSource.volume, 3);
		Assert.Equal(loud, theme.volume, 3);
		Assert.True(Played("stone step") > stone);
	}

	/// <summary>Runs the actions through a shooter, as a trigger or a timer would.</summary>
	static void Run(params Action[] actions)
	{
		// The step between making the shooter and calling Shoot lets it go through an update
		// first.
		Shooter shooter = Shooter("Run", 0, actions);
		Step(1);
		shooter.Shoot();
	}

	static AreaPlayerPlane Plane(AreaPlayerPlane.Side side, AudioManager.ListeningLayer layer)
	{
		// A 10 by 10 plane at y 3 over the start; side chooses whether it acts on a player below
		// it or above it.
		AreaPlayerPlane plane = Scenes.Make("Plane " + side, World(), 0, 3, 0).AddComponent<AreaPlayerPlane>();
		plane.transform.localScale = new Vector3(10, 1, 10);
		plane.side = side;
		plane.checking = true;
		plane.modifiers.on = plane.modifiers.controls.on = true;
		// Lock keeps the player from moving while the plane applies.
		plane.modifiers.controls.setDisplacement = PlayerController.Modifiers.Controls.Type.Lock;
		plane.commonModifiers.on = plane.commonModifiers.turnOnAudioListeningLayer.on = true;
		plane.commonModifiers.turnOnAudioListeningLayer.layer = layer;
		return plane;
	}

	[Fact]
	public void PlaneAreaWorksOnItsSideOnlyAndWhileItIsChecking()
	{
		PlayStage();
		Scenes.Add<AreaManager>("Areas", null);
		AreaPlayerPlane below = Plane(AreaPlayerPlane.Side.Bottom, AudioManager.ListeningLayer.Cave01);
		Plane(AreaPlayerPlane.Side.Top, AudioManager.ListeningLayer.Cave02);
		Step(1);
		Hold(KeyCode.W, 30);
		// The bottom plane applies to the player standing below y 3, so z stays 0 and Cave01 is
		// on; the top plane does not apply.
		Assert.Equal(0f, PlayerController.Get().transform.position.z, 3);
		Assert.Equal(AudioManager.ListeningLayer.Cave01, AudioManager.Get().listeningLayer);

		Action stop = new Action();
		stop.turnOffAreasChecking = new[] { below };
		// Once the bottom plane stops checking, the player walks and the layer returns to Default.
		Run(stop);
		Hold(KeyCode.W, 30);
		Assert.True(PlayerController.Get().transform.position.z > 2);
		Assert.Equal(AudioManager.ListeningLayer.Default, AudioManager.Get().listeningLayer);

		// After removal from the AreaManager, turning checking back on has no effect.
		Assert.True(AreaManager.Remove(below));
		below.checking = true;
		float z = PlayerController.Get().transform.position.z;
		Hold(KeyCode.W, 30);
		Assert.True(PlayerController.Get().transform.position.z > z + 2);
		Assert.Equal(AudioManager.ListeningLayer.Default, AudioManager.Get().listeningLayer);
	}

	static AuditoriumEnemyRigid Sentry(string name, Transform parent, float x, float y)
	{
		// An enemy at z 6 with a controller centred 1 above its feet, gravity on and a 30 by 30
		// warning area.
		AuditoriumEnemyRigid sentry = Scenes.Make(name, parent, x, y, 6).AddComponent<AuditoriumEnemyRigid>();
		sentry.controller = sentry.gameObject.AddComponent<CharacterController>();
		sentry.controller.center = new Vector3(0, 1, 0);
		sentry.useGravity = true;
		sentry.warningArea = Scenes.Make("Warning", sentry.transform).transform;
		sentry.warningArea.localScale = new Vector3(30, 1, 30);
		return sentry;
	}

	static Action Characters(ActionsOverCharacters.ActionsOverCharactersChangeState change, CharactersGroup group, params Character[] characters)
	{
		Action action = new Action();
		ActionsOverCharacters over = new ActionsOverCharacters { changeState = change, characters = characters };
		// A null group becomes an empty array.
		over.characterGroups = group == null ? new CharactersGroup[0] : new[] { group };
		action.characters = new[] { over };
		return action;
	}

	[Fact]
	public void CharactersWakeSleepAndDieAloneOrByGroupAndFallToTheFloor()
	{
		PlayStage();
		AuditoriumEnemyRigid falling = Sentry("Falling", World(), 3, 3);
		CharactersGroup group = Put<CharactersGroup>("Group", 0, 0, 0);
		AuditoriumEnemyRigid member = Sentry("Member", group.transform, -3, 0);
		AuditoriumEnemyRigid hidden = Sentry("Hidden", group.transform, -5, 0);
		hidden.ownActivated = false;
		hidden.gameObject.SetActive(false);
		Step(60);
		// Dropped from y 3, the falling sentry lands at y 0 and has been in its state for over 0.5
		// s.
		Assert.Equal(0f, falling.transform.position.y, 3);
		Assert.True(falling.controller.isGrounded);
		Assert.True(falling.stateTimeCurrent > 0.5f);

		Run(Characters(ActionsOverCharacters.ActionsOverCharactersChangeState.Sleep, null, falling));
		// Sleep restarts the target's state time; the group member is untouched.
		Assert.Equal(0f, falling.stateTimeCurrent);
		Assert.True(member.stateTimeCurrent > 0.5f);
		// WakeUp through the group activates the hidden member too.
		Run(Characters(ActionsOverCharacters.ActionsOverCharactersChangeState.WakeUp, group));
		Assert.True(hidden.gameObject.activeSelf);
		Run(Characters(ActionsOverCharacters.ActionsOverCharactersChangeState.Kill, group));
		Step(1);
		// Killing the group destroys its members by the next step and leaves falling alive.
		Assert.False(member);
		Assert.False(hidden);
		Assert.True(falling);
		Run(Characters(ActionsOverCharacters.ActionsOverCharactersChangeState.Kill, null, falling));
		Step(1);
		Assert.False(falling);
	}

	[Fact]
	public void ACharacterPushesTheRigidBodyItLandsOnButNotAKinematicOne()
	{
		PlayStage();
		AuditoriumEnemyRigid pusher = Sentry("Pusher", World(), 0, 1);
		AuditoriumEnemyRigid stander = Sentry("Stander", World(), -4, 1);
		// The crate at x 0.6 lies under the pusher falling from y 1; with drag 5 it slides only a
		// short way, past x 1.
		Rigidbody crate = Box("Crate", World(), "Default", new Vector3(0.6f, 0, 6), new Vector3(1, 1, 1)).gameObject.AddComponent<Rigidbody>();
		crate.drag = 5;
		Rigidbody still = Box("Still", World(), "Default", new Vector3(-3.4f, 0, 6), new Vector3(1, 1, 1)).gameObject.AddComponent<Rigidbody>();
		// A kinematic box is not pushed, so the stander stays on its top at y 0.5.
		still.isKinematic = true;
		Step(60);
		Assert.True(crate.transform.position.x > 1);
		Assert.Equal(0f, pusher.transform.position.y, 3);
		Assert.Equal(-3.4f, still.transform.position.x, 3);
		Assert.Equal(0.5f, stander.transform.position.y, 3);
	}

	[Fact]
	public void HelpersFollowLookKeepTheirParentDissociateAndLayerColliders()
	{
		PlayStage();
		Follower lantern = Put<Follower>("Lantern", 0, 2, 0);
		// Follows the player's x, z and yaw while keeping its own y of 2.
		lantern.takePositionY = false;
		lantern.takeRotationY = true;
		LookAt statue = Put<LookAt>("Statue", 5, 0, 5);
		// Turns about y toward the player at once.
		statue.y.type = LookAt.Movement.Type.Instant;
		Transform keeper = Scenes.Make("Keeper", World()).transform;
		ParentSet kept = Scenes.Add<ParentSet>("Kept", null);
		kept.parent = keeper;
		Transform bundle = Scenes.Make("Bundle", World()).transform;
		Scenes.Make("Left", bundle, -1, 0, 0);
		Scenes.Make("Right", bundle, 1, 0, 0);
		bundle.gameObject.AddComponent<Dissociator>();
		BasicObjectCollision wall = Put<BasicObjectCollision>("Wall", 0, 0, 0);
		Collider brick = Scenes.Make("Brick", wall.transform, 0, 1, 9).AddComponent<Collider>();
		brick.transform.localScale = new Vector3(2, 1, 1);
		wall.layers = new[] { new BasicObjectCollision.Layer { colliders = new[] { brick }, quantity = 2, offsetY = 1 } };
		// Turning the mouse while walking moves the player off x 0, so the yaw checks are not
		// trivial.
		EngineHost.SetAxis("Mouse X", 1);
		Hold(KeyCode.W, 30);
		EngineHost.SetAxis("Mouse X", 0);
		Step(30);

		Transform player = PlayerController.Get().transform;
		Assert.True(player.position.z > 1 && player.position.x != 0);
		Assert.Equal(new Vector3(player.position.x, 2, player.position.z), lantern.transform.position);
		Assert.Equal(player.eulerAngles.y, lantern.transform.eulerAngles.y, 1);
		Vector3 toPlayer = player.position - statue.transform.position;
		// Euler y is brought into -180 to 180 by (y + 540) % 360 - 180: 350 gives 890 % 360 - 180
		// = -10, the same angle as atan2 in degrees.
		Assert.Equal((float)(System.Math.Atan2(toPlayer.x, toPlayer.z) * 180 / System.Math.PI), (statue.transform.eulerAngles.y + 540) % 360 - 180, 1);
		Assert.Equal(0f, statue.transform.eulerAngles.x, 3);
		Assert.Same(keeper, kept.transform.parent);
		// ParentSet puts its parent back on the next step.
		kept.transform.parent = null;
		Step(1);
		Assert.Same(keeper, kept.transform.parent);
		// The Dissociator moves Left and Right up to the world and destroys Bundle.
		Assert.False(bundle);
		Assert.Equal(2, World().GetComponentsInChildren<Transform>().Count(t => t.parent == World() && (t.name == "Left" || t.name == "Right")));
		// Two layer copies, each offset by 1 above the brick at y 1, give y 2 and 3, and the
		// copies keep scale x 2.
		Assert.Equal(new[] { 1f, 2f, 3f }, wall.Get().Select(c => c.transform.position.y).OrderBy(y => y).ToArray());
		Assert.All(wall.Get(), c => Assert.Equal(2f, c.transform.lossyScale.x));

		// A layer of the object's own collider copies the whole object once, and the copy copies nothing.
		BasicObjectCollision fence = Put<BasicObjectCollision>("Fence", 0, 0, 12);
		fence.layers = new[] { new BasicObjectCollision.Layer { colliders = new[] { fence.gameObject.AddComponent<Collider>() }, offsetY = 1 } };
		Step(3);
		Assert.Equal(new[] { "Fence", "FenceLayer1" }, EngineHost.FindAll<BasicObjectCollision>().Select(b => b.name).Where(n => n.StartsWith("Fence")).OrderBy(n => n).ToArray());
	}

	/// <summary>
	/// A fading page with one text whose renderer starts fully opaque.
	/// </summary>
	static RenderersWithFade Page(Panel panel, string text, RenderersWithFade.State state)
	{
		RenderersWithFade page = Scenes.Add<RenderersWithFade>(text, panel.transform);
		page.state = state;
		Scenes.Add<TextMesh>("Text", page.transform).text = text;
		EngineHost.SetMaterials(page.transform.GetComponentsInChildren<TextMesh>()[0].gameObject.AddComponent<Renderer>(), EngineHost.Material(text, new Color(1, 1, 1, 1)));
		return page;
	}

	static string[] Shown()
	{
		// Same filter as the menu check: a text counts only with alpha above 0.01.
		return EngineHost.Texts().Where(t => t.GetComponent<Renderer>().material.color.a > 0.01f).Select(t => t.text).ToArray();
	}

	[Fact]
	public void PanelFadesOutItsPageBeforeTheNextFadesIn()
	{
		PlayStage();
		Panel panel = Put<Panel>("Panel", 0, 2, 5);
		panel.content = new[] { Page(panel, "Page one", RenderersWithFade.State.Visible), Page(panel, "Page two", RenderersWithFade.State.Hidden) };
		Action change = new Action();
		change.scenary = new ActionsOverScenary { on = true };
		change.scenary.changePanelsContentTo = new[] { new ActionsOverScenary.PanelContentChangeTo { panels = new[] { panel }, index = 1 } };
		Step(2);
		Assert.Equal(new[] { "Page one" }, Shown());

		Run(change);
		Step(30);
		// Page one fades out first and is still visible 30 steps in.
		Assert.Equal(new[] { "Page one" }, Shown());
		Step(45);
		// By 75 steps page two shows, though the current index still reads 0 until the change
		// completes.
		Assert.Equal(new[] { "Page two" }, Shown());
		Assert.Equal(0, panel.contentIndexCurrent);
		Step(60);
		// After 135 steps the index is 1 and page two is fully opaque.
		Assert.Equal(1, panel.contentIndexCurrent);
		Assert.Equal(1f, panel.content[1].opacity);

		// A next index past the pages is left alone by a state change, as by the panel's update.
		Panel lone = Put<Panel>("Lone", 0, 2, 6);
		lone.content = new[] { Page(lone, "Lone page", RenderersWithFade.State.Visible) };
		lone.contentIndexNext = 1;
		Action off = new Action();
		off.scenary = new ActionsOverScenary { on = true };
		off.scenary.changePanelsContentState = new[] { new ActionsOverScenary.PanelContentChangeState { panels = new[] { lone } } };
		Run(off);
		Step(60);
		Assert.Contains("Lone page", Shown());
	}
}
