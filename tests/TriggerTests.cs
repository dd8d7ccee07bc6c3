/*
 * Builds trigger volumes, conditions, counters and actions on the live dynamic world after
 * PlayStage, then walks the player forward and checks what fired. Firing is read mostly from
 * Played counts of DropSound clips, and otherwise from object state. Fixtures are placed along z,
 * the direction the player walks, so their order along z is the order the player reaches them.
 * Place, Part and Child only create components; each test sets their fields directly before the
 * frames that use them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>E1 to E6: trigger volumes, conditions, counters, actions over the world and the player, player zones.</summary>
public class TriggerTests : GameTest
{
	/// <summary>
	/// The scale is uniform, so size sets the extent on every axis; the Zone test later stretches
	/// its height.
	/// </summary>
	static T Place<T>(string name, float x, float y, float z, float size) where T : Component
	{
		T part = Scenes.Make(name, World(), x, y, z).AddComponent<T>();
		part.transform.localScale = V3.SetXYZ(size, size, size);
		return part;
	}

	/// <summary>
	/// useTimeToShoot is turned off, and the given actions become the shooter's own actions.
	/// </summary>
	static Shooter Shooter(string name, params Action[] actions)
	{
		Shooter shooter = Scenes.Add<Shooter>(name, World());
		shooter.useTimeToShoot = false;
		shooter.actions.actions = actions;
		return shooter;
	}

	/// <summary>From a standstill, walks about 7 m up the stage (short of the hall's checkpoint) and waits a second.</summary>
	static void Walk()
	{
		// Later tests rely on this distance; for example, the stop lock near z 7 leaves the player
		// between 6 and 6.5.
		Hold(KeyCode.W, 55);
		Step(60);
	}

	[Fact]
	public void TriggerVolumesFireTheirActionsAndShootersWhenThePlayerWalksIntoThem()
	{
		PlayStage();
		// Scenes.Trigger's second number is the z position, as RunAt shows, so this cylinder sits
		// at z 2.
		TriggerCylinder cylinder = Scenes.Trigger("Cylinder", World(), 0, 2, 1, DropSound("cylinder"));
		cylinder.shooters.shooters = new[] { Shooter("Shooter", DropSound("shot")) };
		TriggerPlane plane = Place<TriggerPlane>("Plane", 0, 2.5f, 4, 1);
		plane.checkingSide = TriggerPlaneCheck.Bottom;
		plane.actions.actions = new[] { DropSound("plane") };
		TriggerSphere sphere = Place<TriggerSphere>("Sphere", 0, 1, 6, 1);
		// This keeps the sphere checking after it fires, so it fires on many frames while the
		// player is inside. The cylinder is expected to stop checking after one firing.
		sphere.continueCheckingWhenApply = true;
		sphere.actions.actions = new[] { DropSound("sphere") };
		// A step with nothing played shows that none of the volumes encloses the player's start.
		Step(1);
		Assert.Equal(0, Played("cylinder") + Played("plane") + Played("sphere"));

		Walk();
		Assert.Equal(1, Played("cylinder"));
		Assert.Equal(1, Played("shot"));
		Assert.Equal(1, Played("plane"));
		Assert.True(Played("sphere") > 5);
		Assert.False(cylinder.checking);
		Assert.True(sphere.checking);
	}

	[Fact]
	public void SpheresMeetThePlayersCapsuleAndPlanesOnlyTheirSide()
	{
		PlayStage();
		// The expected counts 0, 1, 0, 1, 0 bracket the player's capsule. A sphere centred 2.7 up
		// misses and one at 2.3 meets it. A sphere 1 m to the side misses, and one at 0.85 m meets
		// it.
		Place<TriggerSphere>("Over the head", 0, 2.7f, 2, 1).actions.actions = new[] { DropSound("over") };
		Place<TriggerSphere>("At the head", 0, 2.3f, 3, 1).actions.actions = new[] { DropSound("head") };
		Place<TriggerSphere>("Beside", 1, 1, 4, 1).actions.actions = new[] { DropSound("beside") };
		Place<TriggerSphere>("Touching", 0.85f, 1, 5, 1).actions.actions = new[] { DropSound("touching") };
		TriggerPlane top = Place<TriggerPlane>("Top", 0, 2.5f, 6, 1);
		// At the same height, the Bottom plane in the previous test fires, but this Top plane is
		// expected not to.
		top.checkingSide = TriggerPlaneCheck.Top;
		top.actions.actions = new[] { DropSound("top") };
		Walk();
		Assert.Equal(new[] { 0, 1, 0, 1, 0 }, new[] { "over", "head", "beside", "touching", "top" }.Select(Played).ToArray());
	}

	[Fact]
	public void ConditionTriggersFireWhenAnyOfTheirConditionsHoldsInFull()
	{
		PlayStage();
		Switch door = Scenes.Add<Switch>("Door", World());
		TriggerCylinder zone = Scenes.Trigger("Zone", World(), 0, 3, 1);
		zone.checking = false;
		TriggerCondition condition = Scenes.Add<TriggerCondition>("Condition", World());
		condition.actions.actions = new[] { DropSound("condition") };
		TriggerConditionIndividual open = new TriggerConditionIndividual();
		open.switchesOn = new[] { door };
		open.playerHasItemGroupTypes = new[] { ItemGroup.Type.Notes };
		TriggerConditionIndividual jumpInZone = new TriggerConditionIndividual();
		jumpInZone.triggering = new Trigger[] { zone };
		jumpInZone.playerIsOnTheAir = true;
		TriggerConditionIndividual withoutKey = new TriggerConditionIndividual();
		withoutKey.switchesOn = new[] { door };
		withoutKey.playerHasItemTypes = new[] { Item.Type.CaveCenterDoorKey };
		// Each individual condition needs all of its fields, and the trigger needs any one of
		// them. Open wants the door on plus a Notes group. JumpInZone wants the unchecked zone
		// plus being airborne. WithoutKey wants the door on plus the key item. With the door off
		// nothing fires. Two steps after the door turns on, exactly one firing is expected, and
		// then checking stops.
		condition.conditions = new[] { open, jumpInZone, withoutKey };
		Walk();
		Assert.Equal(0, Played("condition"));
		door.on = true;
		Step(2);
		Assert.Equal(1, Played("condition"));
		Assert.False(condition.checking);
	}

	[Fact]
	public void ConditionsGateShootersIncludingTheCameraState()
	{
		PlayStage();
		TriggerCondition following = Scenes.Add<TriggerCondition>("Following", World());
		following.checking = false;
		TriggerConditionIndividual grounded = new TriggerConditionIndividual();
		grounded.playerIsGrounded = true;
		grounded.checkCameraState = TriggerConditionIndividual.CheckCameraState.FollowingPlayer;
		following.conditions = new[] { grounded };
		TriggerCondition moving = Scenes.Add<TriggerCondition>("Moving", World());
		moving.checking = false;
		TriggerConditionIndividual cut = new TriggerConditionIndividual();
		cut.checkCameraState = TriggerConditionIndividual.CheckCameraState.Moving;
		moving.conditions = new[] { cut };
		TriggerCondition empty = Scenes.Add<TriggerCondition>("Empty", World());
		empty.checking = false;
		Shooter open = Shooter("Open", DropSound("open"));
		open.triggersCondition = new[] { following };
		Shooter shut = Shooter("Shut", DropSound("shut"));
		// Shut needs both Following and Moving, and the camera is not expected to be moving while
		// it follows the player, so shut stays silent. None's condition, Empty, has no conditions
		// set and is expected to block it.
		shut.triggersCondition = new[] { following, moving };
		Shooter none = Shooter("None", DropSound("none"));
		none.triggersCondition = new[] { empty };
		Scenes.Trigger("Shoot", World(), 0, 2, 1).shooters.shooters = new[] { open, shut, none };
		Walk();
		Assert.Equal(new[] { 1, 0, 0 }, new[] { "open", "shut", "none" }.Select(Played).ToArray());
	}

	/// <summary>
	/// With check false the points are added but the target is not tested at once; the next test
	/// shows the counter reacting on a later update.
	/// </summary>
	static Action AddPoints(TriggerCounter counter, int points, bool check)
	{
		Action action = new Action();
		ActionTriggerCounterAddPoints add = new ActionTriggerCounterAddPoints();
		add.triggers = new[] { counter };
		add.points = points;
		add.check = check;
		action.addPointsToTriggerCounter = new[] { add };
		return action;
	}

	/// <summary>
	/// A milestone that runs its action when the counter's points equal any listed value.
	/// </summary>
	static TriggerCounter.WhenReachPoints At(Action action, params int[] points)
	{
		TriggerCounter.WhenReachPoints at = new TriggerCounter.WhenReachPoints();
		at.points = points;
		at.actionsWhenReachPoints = new ActionsGroup();
		at.actionsWhenReachPoints.actions = new[] { action };
		return at;
	}

	[Fact]
	public void CountersFireWhenActionsBringTheirPointsToTheTarget()
	{
		PlayStage();
		TriggerCounter counter = Scenes.Add<TriggerCounter>("Counter", World());
		counter.pointsToReach = 3;
		counter.resetWhenReachPoints = true;
		counter.actions.actions = new[] { DropSound("reached") };
		counter.ifAddPointsAndNotReachActions.actions = new[] { DropSound("not yet") };
		counter.whenReachPoints = new[] { At(DropSound("two"), 2) };
		for (int z = 2; z <= 6; z += 2)
		{
			Scenes.Trigger("Point " + z, World(), 0, z, 1, AddPoints(counter, 1, true));
		}
		Walk();
		// Each trigger adds 1 and checks. At 1, not yet plays. At 2, not yet and two play. At 3,
		// reached plays, the counter resets to 0 and stops checking.
		Assert.Equal(new[] { 2, 1, 1 }, new[] { "not yet", "two", "reached" }.Select(Played).ToArray());
		Assert.Equal(0, counter.pointsCurrent);
		Assert.False(counter.checking);
	}

	[Fact]
	public void CountersFireOnlyOnTheirExactPointsAndUncheckedPointsWaitForTheNextUpdate()
	{
		PlayStage();
		TriggerCounter counter = Scenes.Add<TriggerCounter>("Counter", World());
		counter.pointsToReach = 5;
		counter.actions.actions = new[] { DropSound("reached") };
		counter.ifAddPointsAndNotReachActions.actions = new[] { DropSound("not yet") };
		TriggerCounter.WhenReachPoints four = At(DropSound("four"), 4);
		four.reset = true;
		counter.whenReachPoints = new[] { At(DropSound("three"), 3), four };
		Scenes.Trigger("Two", World(), 0, 2, 1, AddPoints(counter, 2, true));
		Scenes.Trigger("Four", World(), 0, 4, 1, AddPoints(counter, 2, true));
		Scenes.Trigger("Five", World(), 0, 6, 1, AddPoints(counter, 5, false));
		Walk();
		// First 0+2 gives 2 and not yet plays. Then 2+2 gives 4, so four and not yet play, and
		// four's reset returns the count to 0; three is never hit exactly. Finally 0+5 unchecked
		// gives 5, and reached plays on a later update. The count stays 5 because
		// resetWhenReachPoints is not set here; without four's reset it would be 9.
		Assert.Equal(new[] { 2, 0, 1, 1 }, new[] { "not yet", "three", "four", "reached" }.Select(Played).ToArray());
		Assert.Equal(5, counter.pointsCurrent);
	}

	static T Part<T>(string name) where T : Component
	{
		return Scenes.Add<T>(name, World());
	}

	static Timer Timer(string name, bool on, float end, string clip)
	{
		Timer timer = Part<Timer>(name);
		timer.on = on;
		timer.timeEnd = end;
		timer.actions.actions = new[] { DropSound(clip) };
		return timer;
	}

	/// <summary>
	/// Returns the action it placed, so a caller can keep configuring it.
	/// </summary>
	static Action RunAt(float z, Action action)
	{
		Scenes.Trigger("Run", World(), 0, z, 1, action);
		return action;
	}

	[Fact]
	public void AnActionSwitchesMakesAndDestroysObjectsAndTurnsCheckingAndTimers()
	{
		PlayStage();
		Switch hidden = Part<Switch>("Hidden");
		// The check after two steps shows this switch's object starts inactive, before the action
		// activates it.
		hidden.ownActivated = false;
		Switch gate = Part<Switch>("Gate");
		Switch crate = Part<Switch>("Crate");
		Switch wall = Part<Switch>("Wall");
		Transform beam = Scenes.Make("Beam", World(), 5, 0, 5).transform;
		GameObject debris = Scenes.Make("Debris", World());
		GameObject rock = EngineHost.CreatePrefab("Rock");
		Transform place = Scenes.Make("Place", World(), 3, 0, 3).transform;
		Switch door = Part<Switch>("Door");
		TriggerCondition always = Part<TriggerCondition>("Always");
		always.checking = false;
		always.conditions = new[] { new TriggerConditionIndividual() };
		always.actions.actions = new[] { DropSound("checked") };
		TriggerCylinder later = Scenes.Trigger("Later", World(), 0, 5, 1, DropSound("later"));
		later.checking = false;
		TriggerCylinder never = Scenes.Trigger("Never", World(), 0, 6, 1, DropSound("never"));
		AreaPlayer area = Part<AreaPlayer>("Area");
		InteractiveButton button = Part<InteractiveButton>("Button");
		// Both start off with 0.5 s to run. The action turns both on, but it also stops frozen's
		// update, so only alarm is expected to play. Stopped is on but gets turned off before its
		// 1 s ends.
		Timer alarm = Timer("Alarm", false, 0.5f, "alarm");
		Timer frozen = Timer("Frozen", false, 0.5f, "frozen");
		Timer stopped = Timer("Stopped", true, 1, "stopped");

		Action action = new Action();
		action.ownActivateBasicObjects = new BasicObject[] { hidden };
		action.ownDeactivateBasicObjects = new BasicObject[] { gate };
		action.turnOffBasicObjectsUpdate = new BasicObject[] { frozen };
		ActionsInstantiateBasicObjects copy = new ActionsInstantiateBasicObjects();
		copy.basicObjects = new BasicObject[] { crate };
		copy.location = ActionsInstantiateBasicObjects.Location.DynamicSectors;
		action.instantiateBasicObjects = new[] { copy };
		action.destroyBasicObjects = new BasicObject[] { wall };
		ActionsChangeParent move = new ActionsChangeParent();
		move.type = ActionsChangeParent.Type.StaticSectors;
		move.objects = new[] { beam };
		action.changeParent = new[] { move };
		ActionSwitchChangeState turnOn = new ActionSwitchChangeState();
		turnOn.switches = new[] { door };
		turnOn.change = ActionSwitchChangeState.Change.TurnOn;
		action.switches = new[] { turnOn };
		action.checkTriggers = new Trigger[] { always };
		action.turnOnTriggersChecking = new Trigger[] { later };
		action.turnOffTriggersChecking = new Trigger[] { never };
		action.turnOnAreasChecking = new Area[] { area };
		action.turnOffInteractivesChecking = new Interactive[] { button };
		action.turnOnTimers = new[] { alarm, frozen };
		action.turnOffTimers = new[] { stopped };
		ActionCreateObjects create = new ActionCreateObjects();
		create.objects = new[] { rock };
		create.location = place;
		create.parent = World();
		action.createObjects = new[] { create };
		ActionDestroyObjects destroy = new ActionDestroyObjects();
		destroy.objects = new[] { debris };
		action.destroyObjects = new[] { destroy };
		RunAt(2, action);
		Step(2);
		Assert.False(hidden.gameObject.activeSelf);

		Walk();
		Assert.True(hidden.gameObject.activeSelf);
		Assert.False(gate.gameObject.activeSelf);
		// The copy is found by the "(Clone)" suffix Instantiate gives and is expected under the
		// dynamic world's sectors.
		Assert.Equal(GameController.GetDynamicWorld().sectors, EngineHost.FindAll<Switch>().Single(c => c.name == "Crate(Clone)").transform.parent);
		// Unity's overloaded equality makes a destroyed object compare equal to null.
		Assert.True(wall == null);
		// The beam keeps its world x of 5 after moving under the static sectors.
		Assert.Equal(GameController.GetStaticWorld().sectors, beam.parent);
		Assert.Equal(5f, beam.position.x, 3);
		Assert.True(door.on);
		// Always has one empty individual condition and fires once when the action checks it.
		// Later is turned on before the player reaches z 5, and never is turned off before z 6.
		Assert.Equal(new[] { 1, 1, 0, 1, 0, 0 }, new[] { "checked", "later", "never", "alarm", "frozen", "stopped" }.Select(Played).ToArray());
		Assert.True(area.checking);
		Assert.False(button.checking);
		Transform copyOfRock = EngineHost.FindAll<Transform>().Single(t => t.name == "Rock(Clone)");
		Assert.Equal(World(), copyOfRock.parent);
		Assert.Equal(3f, copyOfRock.position.z, 3);
		Assert.True(debris == null);
	}

	static T Child<T>(string name, Component parent) where T : Component
	{
		return Scenes.Add<T>(name, parent.transform);
	}

	static LightObject Torch(string name, float intensity, LightObject.ShiningType shining)
	{
		LightObject torch = Part<LightObject>(name);
		torch.lights = new[] { torch.gameObject.AddComponent<Light>() };
		torch.shiningRange.min = torch.shiningRange.max = intensity;
		torch.shining = shining;
		return torch;
	}

	static RenderersWithFade Page(Panel panel, string name, RenderersWithFade.State state)
	{
		RenderersWithFade page = Child<RenderersWithFade>(name, panel);
		page.state = state;
		EngineHost.SetMaterials(Child<Renderer>("Text", page), EngineHost.Material(name, new Color(1, 1, 1, 1)));
		return page;
	}

	[Fact]
	public void AnActionChangesTheSceneryItsVariablesAndTheEnvironment()
	{
		PlayStage();
		Collider post = Part<Collider>("Post");
		Collider fence = Child<Collider>("Plank", Scenes.Make("Fence", World()).transform);
		fence.enabled = false;
		Renderer sign = Part<Renderer>("Sign");
		Transform lamps = Scenes.Make("Lamps", World()).transform;
		Renderer bulb = Child<Renderer>("Bulb", lamps);
		bulb.enabled = false;
		bulb.gameObject.SetActive(false);
		LightObject torch = Torch("Torch", 0.6f, LightObject.ShiningType.None);
		LightObject candle = Torch("Candle", 1, LightObject.ShiningType.On);
		ParticleSystem smoke = Part<ParticleSystem>("Smoke");
		ParticleSystem fire = Part<ParticleSystem>("Fire");
		fire.enableEmission = false;
		Panel panel = Part<Panel>("Panel");
		panel.content = new[] { Page(panel, "Page 0", RenderersWithFade.State.Visible), Page(panel, "Page 1", RenderersWithFade.State.Hidden) };
		ValueReferenceFloat depth = Part<ValueReferenceFloat>("Depth");
		VariablesModifier modifier = Part<VariablesModifier>("Modifier");
		modifier.referenceFloat = depth;
		modifier.valueFloat.value = 7;
		Part<EnvironmentManager>("Environments");
		Environment gravel = Part<Environment>("Gravel");
		gravel.playerSoundSteps.sounds = new[] { Scenes.SoundPrefab("gravel", 0.1f) };

		Action action = new Action();
		ActionsOverScenary scenary = action.scenary = new ActionsOverScenary();
		scenary.on = true;
		scenary.turnOffCollisions = new[] { post };
		scenary.turnOnCollisionsRecursive = new[] { fence.transform.parent };
		scenary.hideRenderers = new[] { sign };
		scenary.showRenderersRecursive = new[] { lamps };
		scenary.turnOnLights = new[] { torch };
		scenary.turnOffLights = new[] { candle };
		scenary.turnOnParticleSystems = new[] { fire };
		scenary.turnOffParticleSystems = new[] { smoke };
		ActionsOverScenary.PanelContentChangeTo page = new ActionsOverScenary.PanelContentChangeTo();
		page.panels = new[] { panel };
		page.index = 1;
		scenary.changePanelsContentTo = new[] { page };
		ActionVariablesModifier set = new ActionVariablesModifier();
		set.variablesModifiers = new[] { modifier };
		set.change = ActionVariablesModifier.Change.SetOnceNow;
		action.variablesModifiers = new[] { set };
		action.environment = new ActionsEnvironment();
		action.environment.change = true;
		action.environment.changeTo = gravel;
		// These frames let the candle reach intensity 1 before the action turns it off.
		Step(60);
		Assert.Equal(1f, candle.lights[0].intensity, 3);
		RunAt(1, action);
		Walk();
		// The extra frames let light, fade and panel changes settle before the checks.
		Step(90);
		Assert.False(post.enabled);
		Assert.True(fence.enabled);
		Assert.False(sign.enabled);
		Assert.True(bulb.enabled);
		Assert.Equal(0.6f, torch.lights[0].intensity, 3);
		Assert.Equal(0f, candle.lights[0].intensity, 3);
		Assert.True(fire.enableEmission);
		Assert.False(smoke.enableEmission);
		Assert.Equal(1, panel.contentIndexCurrent);
		// Passing true includes inactive children, so the old page's renderer is found even if its
		// object was hidden.
		Assert.False(panel.content[0].GetComponentsInChildren<Renderer>(true)[0].enabled);
		Assert.Equal(1f, panel.content[1].GetComponentsInChildren<Renderer>()[0].material.color.a, 3);
		Assert.Equal(7f, depth.value);
		Assert.True(Played("gravel") > 0);
	}

	static ActionsOverPlayer OverPlayer(Action action)
	{
		return action.player = new ActionsOverPlayer();
	}

	/// <summary>
	/// The maximum starts at 0, so a result of 0 means the player never rose above height 0 during
	/// those frames.
	/// </summary>
	static float MostHeight(int frames)
	{
		float most = 0;
		for (int i = 0; i < frames; i++)
		{
			Step(1);
			most = Mathf.Max(most, PlayerController.Get().transform.position.y);
		}
		return most;
	}

	[Fact]
	public void PlayerActionsLockControlsAndSetFactorsAndAttributes()
	{
		PlayStage();
		PlayerController player = PlayerController.Get();
		Action slow = new Action();
		ActionsOverPlayer over = OverPlayer(slow);
		over.setJump = ActionsOverPlayer.ActionPlayerControls.Lock;
		over.setExternalMoveSpeedFactor = new ActionPlayerSetExternalMoveSpeedFactor();
		over.setExternalMoveSpeedFactor.on = true;
		over.setExternalMoveSpeedFactor.value = 0.5f;
		over.attributes = new PlayerController.Modifiers();
		over.attributes.controls = new PlayerController.Modifiers.Controls();
		over.attributes.factors = new PlayerController.Modifiers.Factors();
		over.attributes.on = over.attributes.controls.on = over.attributes.factors.on = true;
		over.attributes.controls.setCrouch = PlayerController.Modifiers.Controls.Type.Lock;
		over.attributes.factors.setJumpPower = true;
		over.attributes.factors.jumpPower = 0.5f;
		RunAt(1, slow);
		Action stop = new Action();
		OverPlayer(stop).setDisplacement = ActionsOverPlayer.ActionPlayerControls.Lock;
		RunAt(7, stop);
		Press(KeyCode.Space);
		// This jump comes before the player reaches the trigger at z 1, so it is not yet locked;
		// StepUntil then waits for the landing.
		Assert.True(MostHeight(30) > 0.2f);
		Assert.True(StepUntil(player.IsGrounded, 300));

		Walk();
		float z = player.transform.position.z;
		// The halved move speed stops one walk between 3 and 5.5, short of the roughly 7 m an
		// unslowed Walk covers.
		Assert.InRange(z, 3, 5.5f);
		Press(KeyCode.Space);
		Assert.Equal(0f, MostHeight(30), 3);
		EngineHost.Hold(KeyCode.LeftControl);
		Step(30);
		// Crouch is locked through the attributes' controls, so holding Control has no effect.
		Assert.False(player.IsCrouch());
		EngineHost.Release(KeyCode.LeftControl);
		Assert.Equal(0.5f, player.attributes.jumpPowerFactor);

		Walk();
		z = player.transform.position.z;
		// The trigger around z 7 locks displacement before the player reaches 6.5, and a further
		// walk leaves z unchanged.
		Assert.InRange(z, 6, 6.5f);
		Walk();
		Assert.Equal(z, player.transform.position.z, 3);
		Assert.True(player.attributes.lockJump);
	}

	static Item ItemPrefab(string name, Item.Type type)
	{
		Item item = EngineHost.CreatePrefab(name).AddComponent<Item>();
		// The Tools group is what lets the later check expect both Menu and Tools after only a
		// Menu group is given.
		item.groupType = ItemGroup.Type.Tools;
		item.itemType = type;
		item.showingPresentation = Scenes.Make("Presentation", item.transform).transform;
		return item;
	}

	[Fact]
	public void PlayerActionsGiveAndRemoveItemsAndHandleTheItemInUse()
	{
		PlayStage();
		PlayerController player = PlayerController.Get();
		Action give = new Action();
		ActionsOverPlayer over = OverPlayer(give);
		over.giveItemGroups = new ActionPlayerGiveItemGroups();
		over.giveItemGroups.on = true;
		over.giveItemGroups.itemGroups = new[] { Scenes.ItemGroupPrefab(ItemGroup.Type.Menu) };
		over.giveItems = new ActionPlayerGiveItems();
		over.giveItems.on = true;
		Item key = ItemPrefab("Key", Item.Type.CaveCenterDoorKey);
		key.modifierActions.actions = new[] { DropSound("glow") };
		over.giveItems.items = new[] { ItemPrefab("Rune", Item.Type.AuditoriumRune01), key };
		RunAt(1, give);
		Hold(KeyCode.W, 15);
		Step(30);
		Assert.True(player.HasItemGroupTypes(new[] { ItemGroup.Type.Menu, ItemGroup.Type.Tools }));
		Assert.True(player.HasItemTypes(new[] { Item.Type.AuditoriumRune01, Item.Type.CaveCenterDoorKey }));
		Press(KeyCode.Alpha1);
		Step(30);
		Item inUse = player.inventory.itemCurrent;
		Assert.Equal("Key(Clone)", inUse.name);
		Assert.True(player.IsUsingItem());

		Action modify = new Action();
		over = OverPlayer(modify);
		over.modifyCurrentItem = new ActionPlayerModifyCurrentItem();
		over.modifyCurrentItem.on = true;
		ActionPlayerModifyCurrentItem.Group glow = new ActionPlayerModifyCurrentItem.Group();
		glow.types = new[] { Item.Type.CaveCenterDoorKey };
		glow.applyModifier = glow.changeMoment = true;
		glow.moment = 3;
		over.modifyCurrentItem.items = new[] { glow };
		over.removeItems = new ActionPlayerRemoveItems();
		over.removeItems.on = true;
		over.removeItems.itemTypes = new[] { Item.Type.AuditoriumRune01 };
		// Placed ahead of the current position, 1.5 m for modify and 3 m for hide, so the next
		// walk runs them in that order.
		RunAt(player.transform.position.z + 1.5f, modify);
		Action hide = new Action();
		over = OverPlayer(hide);
		over.hideUsingItem = new ActionPlayerHideUsingItem();
		over.hideUsingItem.on = true;
		RunAt(player.transform.position.z + 3, hide);
		Walk();
		Assert.Equal(1, Played("glow"));
		// Glow plays once from the key's modifierActions, and its moment becomes 3.
		Assert.Equal(3, inUse.moment);
		Assert.False(player.HasItemTypes(new[] { Item.Type.AuditoriumRune01 }));
		Assert.False(player.IsUsingItem());
		Assert.True(inUse.IsHidden());
	}

	[Fact]
	public void PlayerZonesRunTheirPlayerActionsOnceWhenThePlayerEnters()
	{
		PlayStage();
		PlayerController player = PlayerController.Get();
		TriggerForPlayerCylinder zone = Place<TriggerForPlayerCylinder>("Zone", 0, 0, 3, 1);
		// Height 4 makes the zone tall enough to meet the player, while x and z stay at 1.
		zone.transform.localScale = V3.SetXYZ(1, 4, 1);
		zone.actions.setDisplacement = ActionsOverPlayer.ActionPlayerControls.Lock;
		zone.actions.setExternalLookSpeedFactor.on = true;
		zone.actions.setExternalLookSpeedFactor.value = 0.25f;
		Walk();
		// The displacement lock stops the player between 2 and 2.5, before the zone's centre at 3.
		Assert.InRange(player.transform.position.z, 2, 2.5f);
		Assert.Equal(0.25f, player.attributes.lookSpeedFactor);
		Assert.False(zone.checking);

		// The zone stopped checking after it fired, so clearing the lock by hand lets the next
		// walk pass beyond 5.
		player.attributes.lockDisplacement = false;
		Walk();
		Assert.True(player.transform.position.z > 5);
	}
}
