/*
 * Checks the player's controls in the stage scene. Each test builds small props at run time, holds
 * or presses keys and mouse axes for set frame counts, then reads positions, angles and health.
 * Helpers make triggers under the player, interactives scaled from one size, crates with
 * rigidbodies, and ability prefabs whose action changes health, so firings can be counted through
 * health. Triggers from Underfoot act on the next frame, so tests step at least two frames before
 * checking. Expected numbers follow from the example's tuning and the frame counts, so changing
 * either shifts the ranges.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>P1 to P6: the player's movement, look, interactives, pushing, abilities and health.</summary>
public class PlayerTests : GameTest
{
	/// <summary>The stage's player, with the interactor just ahead of its eyes.</summary>
	static PlayerController StagePlayer()
	{
		PlayStage();
		PlayerController player = PlayerController.Get();
		// Interactives placed 1.2 to 1.4 ahead at eye height are in reach from this interactor,
		// and one at z 3 is not.
		player.structure.interactor.localPosition = new Vector3(0, 0, 0.8f);
		return player;
	}

	static Action PlayerAction(System.Action<ActionsOverPlayer> set)
	{
		Action action = new Action();
		action.player = new ActionsOverPlayer();
		set(action.player);
		return action;
	}

	static Action Health(int change)
	{
		// Sets a plain health value with the change switched on; negative values are damage.
		return PlayerAction(a => a.healthChange = new ActionPlayerMakeHealthChange { on = true, health = new VarInt { value = change } });
	}

	/// <summary>A trigger under the player's feet, which runs its actions on the next frame.</summary>
	static TriggerCylinder Underfoot(params Action[] actions)
	{
		Vector3 at = PlayerController.Get().transform.position;
		// Placed at the player's current x and z in the world, with size 2.
		return Scenes.Trigger("Trigger", World(), at.x, at.z, 2, actions);
	}

	static T Interactive<T>(string name, float x, float y, float z, float size) where T : Interactive
	{
		T interactive = Scenes.Make(name, World(), x, y, z).AddComponent<T>();
		// Applies the size to all three axes and makes the interactive its own checker.
		interactive.transform.localScale = new Vector3(size, size, size);
		interactive.checker = interactive.transform;
		return interactive;
	}

	/// <summary>A crate 3 wide resting ahead of the player; its weight counts three times.</summary>
	static InteractiveMovable Crate(float weight)
	{
		// Sits at z 1.6 with size 3, so it reaches from 0.1 to 3.1; a drag of 20 stops it quickly
		// once it is let go.
		InteractiveMovable crate = Interactive<InteractiveMovable>("Crate", 0, 0, 1.6f, 3);
		crate.weight = weight;
		crate.gameObject.AddComponent<Rigidbody>().drag = 20;
		return crate;
	}

	static Ability AbilityPrefab(Ability.Id id, int healthChange)
	{
		Ability ability = EngineHost.CreatePrefab("Ability " + id).AddComponent<Ability>();
		ability.id = id;
		// Every firing applies the given health change, which is how the ability tests count
		// firings.
		ability.actions.actions = new[] { Health(healthChange) };
		return ability;
	}

	/// <summary>Moves the mouse for some frames, then lets the view settle.</summary>
	static void Mouse(float x, float y, int frames)
	{
		// Axes are set for the given frames and then zeroed.
		EngineHost.SetAxis("Mouse X", x);
		EngineHost.SetAxis("Mouse Y", y);
		Step(frames);
		EngineHost.SetAxis("Mouse X", 0);
		EngineHost.SetAxis("Mouse Y", 0);
		Step(60);
	}

	// P1

	[Fact]
	public void BoundKeysWalkStrafeSlowDownJumpAndCrouch()
	{
		PlayStage();
		PlayerController player = PlayerController.Get();
		Transform t = player.transform;
		// 60 frames of W and 30 to come to a stop must end between z 7 and 10, straight ahead.
		Hold(KeyCode.W, 60);
		Step(30);
		float walked = t.position.z;
		Assert.InRange(walked, 7f, 10f);
		Assert.Equal(0f, t.position.x, 3);

		Hold(KeyCode.D, 60);
		Step(30);
		// Strafing for the same frames covers 0.75 of the forward walk.
		Assert.InRange(t.position.x, 0.75f * 7f, 0.75f * 10f);
		EngineHost.Hold(KeyCode.LeftShift);
		Hold(KeyCode.W, 60);
		Step(30);
		EngineHost.Release(KeyCode.LeftShift);
		// Ending at 1.5 times the first walk means the walk with LeftShift held covered half as
		// far.
		Assert.Equal(walked * 1.5f, t.position.z, 2);

		// The jump leaves the ground within the press. The peak is tracked each frame until
		// landing and must lie between 5 and 8, and the landing is back at y 0.
		Press(KeyCode.Space);
		Assert.False(player.IsGrounded());
		float top = 0;
		Assert.True(StepUntil(() => { top = Mathf.Max(top, t.position.y); return player.IsGrounded(); }, 300));
		Assert.InRange(top, 5f, 8f);
		Assert.Equal(0f, t.position.y, 3);

		// Crouching halves the controller height from 2 to 1 and puts the body at y 1; releasing
		// brings back 2.
		EngineHost.Hold(KeyCode.LeftControl);
		Step(30);
		Assert.True(player.IsCrouch());
		Assert.Equal(1f, player.controller.height, 3);
		Assert.Equal(1f, player.structure.body.position.y, 3);
		EngineHost.Release(KeyCode.LeftControl);
		Step(30);
		Assert.False(player.IsCrouch());
		Assert.Equal(2f, player.controller.height, 3);
	}

	[Fact]
	public void AFallFastEnoughKillsThroughTheLevelsPlots()
	{
		PlayStage();
		PlayerController player = PlayerController.Get();
		Transform t = player.transform;
		LevelManager level = LevelManager.Get();

		// From 10 the landing speed is about 14: the player lands alive.
		t.position = new Vector3(0, 10, 0);
		Assert.True(StepUntil(() => t.position.y < 0.001f, 120));
		Step(2);
		Assert.True(level.InIdleState());

		// From 80 it is about 40, past the 36 a landing takes: a fall hit, an instant death.
		t.position = new Vector3(0, 80, 0);
		Assert.True(StepUntil(() => t.position.y < 0.001f, 300));
		Assert.Equal(LevelManager.State.WaitAfterInstantDead, level.state);

		// From far above, in a new launch, passing 72 in the air starts the fall's fade out before
		// any landing.
		EngineHost.Reset();
		EngineHost.ThrowErrors = true;
		EngineHost.SetDataPath(data);
		Scenes.Register();
		PlayStage();
		t = PlayerController.Get().transform;
		t.position = new Vector3(0, 1000, 0);
		Assert.True(StepUntil(() => LevelManager.Get().state == LevelManager.State.FadeOut, 600));
		// The fade out starts while the player is still between y 700 and 800.
		Assert.InRange(t.position.y, 700f, 800f);
	}

	[Fact]
	public void JumpNeedsGroundAndStandingAndCrouchOrLandingSlowTheWalk()
	{
		PlayStage();
		PlayerController player = PlayerController.Get();
		Transform t = player.transform;
		Hold(KeyCode.W, 60);
		Step(30);
		float walked = t.position.z;

		// Crouched, Space does not jump: y stays 0.
		EngineHost.Hold(KeyCode.LeftControl);
		Step(30);
		Press(KeyCode.Space);
		Assert.Equal(0f, t.position.y, 3);
		Hold(KeyCode.W, 60);
		Step(30);
		EngineHost.Release(KeyCode.LeftControl);
		// Ending at 1.25 times the first walk means the crouched walk covered a quarter of it.
		Assert.Equal(walked * 1.25f, t.position.z, 2);
		Step(30);

		// A second press in the air does not jump again.
		Press(KeyCode.Space);
		Step(20);
		Press(KeyCode.Space);
		// The peak matches a single jump's range, so the second press added nothing.
		float top = 0;
		Assert.True(StepUntil(() => { top = Mathf.Max(top, t.position.y); return player.IsGrounded(); }, 300));
		Assert.InRange(top, 5f, 8f);

		// Landing cuts the walking speed kept in the air by half.
		EngineHost.Hold(KeyCode.W);
		Step(30);
		Press(KeyCode.Space);
		float before = 0, step = 0, last = t.position.z;
		// Tracks each frame's z step; the landing frame's step must be 0.5 to 0.56 of the step
		// before it.
		Assert.True(StepUntil(() => { before = step; step = t.position.z - last; last = t.position.z; return t.position.y < 0.001f; }, 300));
		Assert.InRange(step / before, 0.5f, 0.56f);
	}

	[Fact]
	public void AWallStopsTheWalkAndUnderALowCeilingTheCrouchedPlayerStaysDown()
	{
		PlayStage();
		PlayerController player = PlayerController.Get();
		// The ceiling spans z 2 to 4 with its bottom at y 1.5; the wall's face is at z 4.
		Box("Ceiling", World(), "BasicCollisions", new Vector3(0, 2, 3), new Vector3(4, 1, 2));
		Box("Wall", World(), "Default", new Vector3(0, 1, 5), new Vector3(4, 2, 2));
		// Crouched under the ceiling, up to the wall: 0.4 of radius from its face.
		EngineHost.Hold(KeyCode.LeftControl);
		Hold(KeyCode.W, 120);
		// The wall face at 4 minus a radius of 0.4 gives 3.6.
		Assert.Equal(3.6f, player.transform.position.z, 3);

		EngineHost.Release(KeyCode.LeftControl);
		Step(30);
		// The standing height of 2 does not fit under the ceiling's bottom at 1.5, so the player
		// stays crouched after the key is released.
		Assert.True(player.IsCrouch());
		// Out from under it, the player stands up.
		Hold(KeyCode.S, 120);
		Step(30);
		// Back past z 1.6, which is the ceiling's edge at 2 minus the 0.4 radius, the player
		// stands.
		Assert.True(player.transform.position.z < 1.6f);
		Assert.False(player.IsCrouch());
	}

	// P2

	[Fact]
	public void MouseLookFollowsTheSpeedAndInvertSettingsAndTheHeadBobs()
	{
		PlayStage();
		PlayerController player = PlayerController.Get();
		Transform neck = player.structure.neck;
		// Up as far as the pitch goes: 30 frames at 2 a frame stop at 45.
		Mouse(1, 1, 30);
		Assert.Equal(45f, player.transform.eulerAngles.y, 1);
		// A local pitch of 315 is 45 up.
		Assert.Equal(315f, neck.localEulerAngles.x, 1);

		Settings.Get().controls.mouseSpeed = 1.5f;
		Settings.Get().controls.mouseInverted = true;
		// At speed 1.5, ten frames add 10 × 1.5 × 1.5 = 22.5 of yaw, taking it from 45 to 67.5.
		// Inverted, the same upward mouse lowers the pitch by 10 × 2 × 1.5 = 30, from 315 to 345.
		Mouse(1, 1, 10);
		Assert.Equal(67.5f, player.transform.eulerAngles.y, 1);
		Assert.Equal(345f, neck.localEulerAngles.x, 1);

		// Records the highest head bob over 120 frames standing, then over 120 frames walking;
		// walking must bob several times more.
		float idle = 0;
		for (int i = 0; i < 120; i++)
		{
			Step(1);
			idle = Mathf.Max(idle, Mathf.Abs(player.structure.head.localPosition.y));
		}
		float walking = 0;
		EngineHost.Hold(KeyCode.W);
		for (int i = 0; i < 120; i++)
		{
			Step(1);
			walking = Mathf.Max(walking, Mathf.Abs(player.structure.head.localPosition.y));
		}
		Assert.InRange(idle, 0.005f, 0.02f);
		Assert.InRange(walking, 0.05f, 0.1f);
	}

	[Fact]
	public void ActionsTurnTheViewSetTheLocationFollowTheCameraAndShakeTheView()
	{
		PlayStage();
		PlayerController player = PlayerController.Get();
		Transform t = player.transform;
		// The example's eyes are 1.6 above the feet; after the turn the mouse has the view again.
		Transform target = Scenes.Make("Target", World(), 10, 1.6f, 10).transform;
		// The target is 10 along x and 10 along z at eye height, so the turn ends at yaw 45 with a
		// level pitch. A mouse move of 1 for 10 frames then adds 15.
		Underfoot(PlayerAction(a => a.turnTo = new ActionPlayerTurnTo { target = target, duration = 0.5f }));
		Step(40);
		Assert.Equal(45f, t.eulerAngles.y, 1);
		Assert.Equal(0f, player.structure.neck.localEulerAngles.x, 1);
		Mouse(1, 0, 10);
		Assert.Equal(60f, t.eulerAngles.y, 1);

		Transform place = Scenes.Make("Place", World(), 3, 0, -4).transform;
		place.eulerAngles = new Vector3(0, 90, 0);
		// Takes only x and z of the position and only the y rotation from the place, so the player
		// ends at (3, 0, -4) facing 90.
		ActionPlayerSetLocation.LocationSingle xz = new ActionPlayerSetLocation.LocationSingle { x = true, z = true };
		Underfoot(PlayerAction(a => a.setLocation = new ActionPlayerSetLocation { transform = place, setPosition = xz, setRotation = new ActionPlayerSetLocation.LocationSingle { y = true } }));
		Step(30);
		Assert.True(Vector3.Distance(new Vector3(3, 0, -4), t.position) < 0.01f);
		Assert.Equal(90f, t.eulerAngles.y, 1);

		Underfoot(new Action { shakeView = new ActionShakeView { shake = true } });
		// The shake swings the torso sideways by 0.3 to 0.7 within 30 frames, and 60 more frames
		// bring it back to 0.
		float swing = 0;
		for (int i = 0; i < 30; i++)
		{
			Step(1);
			swing = Mathf.Max(swing, Mathf.Abs(player.structure.torso.localPosition.x));
		}
		Assert.InRange(swing, 0.3f, 0.7f);
		Step(60);
		Assert.Equal(0f, player.structure.torso.localPosition.x, 3);

		// While following the camera the eyes stay on it despite the walk, and collisions are off.
		Cameras.Get().transform.position = new Vector3(5, 4, 5);
		Underfoot(PlayerAction(a => a.follow = new ActionPlayerFollow { on = true, type = PlayerController.Variables.Following.Type.Camera }));
		Hold(KeyCode.W, 30);
		Assert.True(Vector3.Distance(new Vector3(5, 4, 5), player.structure.eyes.position) < 0.01f);
		Assert.False(player.controller.detectCollisions);
	}

	// P3

	[Fact]
	public void TheNearestInteractiveInReachIsHighlightedAndTheInteractKeyPressesIt()
	{
		StagePlayer();
		GameObject door = Scenes.Make("Door", World(), 0, 0, 5);
		BasicObject doorObject = door.AddComponent<BasicObject>();
		InteractiveButton near = Interactive<InteractiveButton>("Near", 0, 1.6f, 1.2f, 1);
		near.whenTake = new Action { ownDeactivateBasicObjects = new[] { doorObject } };
		near.selectedRenderers = Scenes.Add<RenderersWithFade>("Glow", near.transform);
		Renderer glow = near.selectedRenderers.gameObject.AddComponent<Renderer>();
		// The glow starts fully transparent; once near is selected, the glow must be enabled and
		// fully opaque.
		EngineHost.SetMaterials(glow, EngineHost.Material("glow", new Color(1, 1, 1, 0)));
		InteractiveButton far = Interactive<InteractiveButton>("Far", 0.3f, 1.6f, 1.4f, 1);
		Interactive<InteractiveButton>("Out of reach", 0, 1.6f, 3, 1);
		// Both near and far are in reach; only the nearer is selected and activated.
		Step(70);
		Assert.Same(near, InteractiveManager.GetSelected());
		Assert.True(near.activated);
		Assert.False(far.activated);
		Assert.True(glow.enabled);
		Assert.Equal(1f, glow.material.color.a, 2);

		// Mouse0 runs near's take action, which deactivates the door at once.
		Press(KeyCode.Mouse0);
		Assert.False(door.activeSelf);

		// Turned away, nothing is in reach and the glow fades out.
		Mouse(6, 0, 20);
		Step(10);
		Assert.Null(InteractiveManager.GetSelected());
		Assert.False(glow.enabled);
	}

	// P4

	[Fact]
	public void PushingAndPullingAMovableMovesItAndLettingGoLeavesIt()
	{
		StagePlayer();
		InteractiveMovable crate = Crate(2);
		crate.holdingSound = Scenes.SoundPrefab("drag", 5);
		Transform t = crate.transform;
		// A movable without a rigidbody is never moved, and its updates go on without one.
		InteractiveMovable post = Interactive<InteractiveMovable>("Post", 3, 0, 3, 1);
		// Holding Mouse0 for 10 frames plays the drag sound and pushes the crate from z 1.6 to
		// between 1.7 and 1.9.
		Step(5);
		Hold(KeyCode.Mouse0, 10);
		Assert.Contains("play drag", EngineHost.Events);
		Assert.InRange(t.position.z, 1.7f, 1.9f);
		Step(20);
		// After release the crate stays within 0.01 of where it was left and never drifts
		// sideways.
		float left = t.position.z;
		Step(60);
		Assert.InRange(t.position.z, left - 0.01f, left + 0.01f);
		Assert.Equal(0f, t.position.x, 3);

		// Mouse1 pulls the crate back by 0.1 to 0.3, while the post stays exactly where it was
		// made.
		Hold(KeyCode.Mouse1, 10);
		Step(10);
		Assert.InRange(t.position.z, left - 0.3f, left - 0.1f);
		Assert.Equal(new Vector3(3, 0, 3), post.transform.position);
	}

	[Fact]
	public void AHeavyMovableSlowsThePlayerHoldingIt()
	{
		PlayerController player = StagePlayer();
		Crate(20);
		Step(5);
		EngineHost.Hold(KeyCode.Mouse0, KeyCode.W);
		Step(10);
		float holding = player.transform.position.z;
		EngineHost.ReleaseAll();
		Step(60);
		float start = player.transform.position.z;
		EngineHost.Hold(KeyCode.W);
		Step(10);
		float walking = player.transform.position.z - start;
		// 0.375 when holding, times (75 - 60) / 75 of strength left, after a first frame at full speed.
		Assert.InRange(holding / walking, 0.08f, 0.11f);
	}

	[Fact]
	public void AHeldMovableThatTouchesASettledOneWakesIt()
	{
		StagePlayer();
		InteractiveMovable held = Crate(2);
		held.gameObject.AddComponent<BoxCollider>();
		// In the world's sectors, which update before the player: the hold of the frame still counts when the bodies meet.
		held.transform.parent = GameController.GetDynamicWorld().sectors;
		// The settled box's back face is at z 3.2, just past the held crate's front at 3.1, so a
		// small push makes them meet. The post beside it has a collider but no rigidbody and must
		// stay without gravity.
		InteractiveMovable settled = Interactive<InteractiveMovable>("Settled", 0, 0, 3.7f, 1);
		settled.gameObject.AddComponent<Rigidbody>();
		settled.gameObject.AddComponent<BoxCollider>();
		InteractiveMovable post = Interactive<InteractiveMovable>("Post", -1.2f, 0, 3.7f, 1);
		post.gameObject.AddComponent<BoxCollider>();
		Step(5);
		EngineHost.Hold(KeyCode.Mouse0);
		// Holding pushes the crate into the settled box within 30 frames, turning its gravity on.
		Assert.True(StepUntil(() => settled.gravityOn, 30));
		Step(5);
		Assert.False(post.gravityOn);
	}

	// P5

	[Fact]
	public void AnAbilityGainedFromAnInteractiveFiresOncePerPressAlsoInsideAPlayerArea()
	{
		PlayerController player = StagePlayer();
		Scenes.Add<AreaManager>("Areas", null);
		// A player area around the player halves move speed; the ability must still fire inside
		// it.
		AreaPlayer area = Scenes.Make("Area", World(), 0, 0, player.transform.position.z).AddComponent<AreaPlayer>();
		area.transform.localScale = new Vector3(4, 4, 4);
		area.checking = true;
		area.modifiers.on = area.modifiers.factors.on = area.modifiers.factors.setMoveSpeed = true;
		area.modifiers.factors.moveSpeed = 0.5f;
		Ability ability = AbilityPrefab(Ability.Id.Cave01, -10);
		ability.keyCodesDown = Scenes.Keys(KeyCode.F);
		ability.checking = true;
		ability.continueWorkingAfterWork = true;
		InteractiveAbility gift = Interactive<InteractiveAbility>("Gift", 0, 1.6f, 1.2f, 1);
		gift.ability = ability;
		Step(5);
		// Taking the gift destroys the interactive, so Unity's bool conversion reads false.
		// Exactly one Ability is left, and it has not fired.
		Press(KeyCode.Mouse0);
		Assert.False(gift);
		Assert.Single(EngineHost.FindAll<Ability>());
		Assert.Equal(100, player.attributes.health);

		// Each F press fires the ability once for 10, since keyCodesDown counts only the press
		// moment.
		Press(KeyCode.F);
		Assert.Equal(90, player.attributes.health);
		Press(KeyCode.F);
		Assert.Equal(80, player.attributes.health);
	}

	[Fact]
	public void AbilitiesFromActionsFireOnTheirOwnKeyMomentsAndCanBeRemoved()
	{
		PlayerController player = StagePlayer();
		Ability up = AbilityPrefab(Ability.Id.Stakes01, -10);
		up.keyCodesUp = Scenes.Keys(KeyCode.G);
		Ability held = AbilityPrefab(Ability.Id.Stakes02, -1);
		held.keyCodesPress = Scenes.Keys(KeyCode.H);
		// Shares Stakes01 with up. The id list keeps one ability per id, the first added, and
		// holding G below never applies the -50 of this one.
		Ability sameId = AbilityPrefab(Ability.Id.Stakes01, -50);
		sameId.keyCodesDown = Scenes.Keys(KeyCode.G);
		Underfoot(PlayerAction(a => a.abilities = new ActionPlayerAbilities { on = true, add = new[] { up, held, sameId }, remove = new Ability.Id[0] }));
		Step(2);
		Assert.Equal(new[] { Ability.Id.Stakes01, Ability.Id.Stakes02 }, player.abilities.abilities.Select(a => a.id));

		// Holding G does nothing until it is released, when the up ability takes 10.
		EngineHost.Hold(KeyCode.G);
		Step(3);
		Assert.Equal(100, player.attributes.health);
		EngineHost.Release(KeyCode.G);
		Step(3);
		Assert.Equal(90, player.attributes.health);
		// H held for 5 frames fires every frame, 1 each time, taking health from 90 to 85.
		Hold(KeyCode.H, 5);
		Assert.Equal(85, player.attributes.health);

		// Removing Stakes01 by id leaves only Stakes02, and G does nothing after that.
		Underfoot(PlayerAction(a => a.abilities = new ActionPlayerAbilities { on = true, add = new Ability[0], remove = new[] { Ability.Id.Stakes01 } }));
		Step(2);
		Press(KeyCode.G);
		Assert.Equal(85, player.attributes.health);
		Assert.Equal(Ability.Id.Stakes02, player.abilities.abilities.Single().id);
	}

	// P6

	[Fact]
	public void HealthChangesRespectBlinkImmunityAndAtZeroFireTheIfDieShooter()
	{
		PlayerController player = StagePlayer();
		ValueReferenceInt damage = Scenes.Add<ValueReferenceInt>("Damage", World());
		damage.value = -30;
		ValueReferenceFloat blink = Scenes.Add<ValueReferenceFloat>("Blink", World());
		blink.value = 0.5f;
		ValueReferenceBool respect = Scenes.Add<ValueReferenceBool>("Respect", World());
		respect.value = true;
		Shooter ifDie = Scenes.Add<Shooter>("If die", World());
		ifDie.useTimeToShoot = false;
		ifDie.actions.actions = new[] { Scenes.Plot(global::Action.Plot.DieInstant) };
		ActionPlayerMakeHealthChange change = new ActionPlayerMakeHealthChange { on = true, ifDie = ifDie };
		change.health = new VarInt { reference = damage };
		change.respectCurrentBlink = new VarBool { reference = respect };
		change.newBlinkDuration = new VarFloat { reference = blink };
		// Damage, blink and respect are all read through scene references. The trigger keeps
		// checking, so the change is applied again on every frame the player stands on it.
		Underfoot(PlayerAction(a => a.healthChange = change)).continueCheckingWhenApply = true;

		// The first hit leaves 70. The 0.5 blink blocks hits for at least the next 25 frames, then
		// 40, 10 and 0 follow one blink apart. At 10 the level is still idle; at 0 the if-die
		// shooter runs the instant death plot.
		Step(2);
		Assert.Equal(70, player.attributes.health);
		Step(25);
		Assert.Equal(70, player.attributes.health);
		Step(10);
		Assert.Equal(40, player.attributes.health);
		Assert.True(StepUntil(() => player.attributes.health == 10, 40));
		Assert.True(LevelManager.Get().InIdleState());
		Assert.True(StepUntil(() => player.attributes.health == 0, 40));
		Step(1);
		Assert.Equal(LevelManager.State.WaitAfterInstantDead, LevelManager.Get().state);
	}

	[Fact]
	public void ChangesDuringABlinkCountUnlessTheyRespectItAndHealthIsCapped()
	{
		PlayerController player = StagePlayer();
		VarFloat longBlink = new VarFloat { value = 5 };
		ActionPlayerMakeHealthChange blinking = new ActionPlayerMakeHealthChange { on = true, health = new VarInt { value = -20 }, newBlinkDuration = longBlink };
		ActionPlayerMakeHealthChange respectful = new ActionPlayerMakeHealthChange { on = true, health = new VarInt { value = -20 }, respectCurrentBlink = new VarBool { value = true } };
		// In order: -20 leaves 80, -20 with a 5 second blink leaves 60, the respectful -20 is
		// skipped during that blink, and +30 counts despite the blink, giving 90.
		Underfoot(Health(-20), PlayerAction(a => a.healthChange = blinking), PlayerAction(a => a.healthChange = respectful), Health(30));
		Step(2);
		Assert.Equal(90, player.attributes.health);
		// Adding 50 to 90 stops at healthMax.
		Underfoot(Health(50));
		Step(2);
		Assert.Equal(PlayerController.Attributes.healthMax, player.attributes.health);
	}
}
