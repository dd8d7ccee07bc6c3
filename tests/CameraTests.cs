/*
 * Drives the stage's camera actions frame by frame and checks where the view ends up. The cases
 * are eased moves to a spot and back, camera states read by trigger conditions, animation clips,
 * follow lerp, switching rigs by area or action, an object that follows the view, and render
 * settings set and restored. Each test builds the stage with PlayStage, sometimes after
 * registering its own scene builder. It then queues actions through Run, which fires a trigger
 * around the player and steps one frame, so frame totals below include that frame. Shooters passed
 * as whenFinish drop sounds, and Played reads their order back from the host's events.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>C1 and C2: cut-scenes and camera rigs.</summary>
public class CameraTests : GameTest
{
	/// <summary>A shooter that fires only when asked.</summary>
	static Shooter Shooter(Action action)
	{
		// Passed as a whenFinish target, so its one action marks in Played the moment a camera
		// move or clip ends.
		Shooter shooter = Scenes.Add<Shooter>("Shooter", World());
		shooter.useTimeToShoot = false;
		shooter.actions.actions = new[] { action };
		return shooter;
	}

	static ActionCameraGoTo GoTo(Transform location, float duration, bool back, Shooter whenFinish)
	{
		// x, y and yaw change evenly, but z uses Acceleration, which is why the first test expects
		// only a quarter of the z distance at half time.
		ActionCameraGoTo goTo = new ActionCameraGoTo();
		goTo.location = location;
		goTo.rotate = true;
		goTo.duration = duration;
		goTo.moveStyleInX = InterpolationType.Linear;
		goTo.moveStyleInY = InterpolationType.Linear;
		goTo.moveStyleInZ = InterpolationType.Acceleration;
		goTo.rotateStyleInY = InterpolationType.Linear;
		goTo.goBackToPlayerWhenFinish = back;
		goTo.whenFinish = whenFinish;
		return goTo;
	}

	/// <summary>Runs the action through a trigger around the player, as the stage would.</summary>
	static void Run(Action action)
	{
		Vector3 player = PlayerController.Get().transform.position;
		Scenes.Trigger("Trigger Cut", World(), player.x, player.z, 2, action);
		Step(1);
	}

	static string[] Played()
	{
		// Leaves out play option enter and play stage music, so the arrays compare only the sounds
		// these tests drop, in order.
		return EngineHost.Events.Where(e => e.StartsWith("play ") && e != "play option enter" && e != "play stage music").ToArray();
	}

	static void AssertNear(Vector3 expected, Vector3 actual)
	{
		Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);
	}

	[Fact]
	public void CameraGoToTakesTheViewToAPlaceAndBackToThePlayerThenShoots()
	{
		PlayStage();
		Cameras cameras = Cameras.Get();
		Transform eyes = PlayerController.Get().structure.eyes;
		Vector3 start = eyes.position;
		AssertNear(start, cameras.transform.position);
		Transform spot = Scenes.Make("Spot", World(), 4, 3, 6).transform;
		spot.eulerAngles = new Vector3(0, 90, 0);
		Action cut = new Action();
		cut.cameraGoTo = GoTo(spot, 1, true, Shooter(DropSound("arrived")));
		Run(cut);

		// 30 frames is half the 1 s move: x 2 and yaw 45 are half of 4 and 90, y is the mean of
		// eye height and 3, and z 1.5 is 6 × 0.5², the Acceleration curve on z.
		Step(29);
		Assert.True(cameras.IsMoving());
		AssertNear(new Vector3(2, (start.y + 3) / 2, 1.5f), cameras.transform.position);
		Assert.Equal(45f, cameras.transform.eulerAngles.y, 1);
		// At 61 frames the move has ended and arrived has played, yet the camera still moves
		// because goBackToPlayerWhenFinish starts the way back.
		Step(31);
		AssertNear(spot.position, cameras.transform.position);
		Assert.Equal(new[] { "play arrived" }, Played());
		Assert.True(cameras.IsMoving());

		Step(61);
		Assert.True(cameras.IsFollowingPlayer());
		AssertNear(eyes.position, cameras.transform.position);
		Assert.Equal(0f, cameras.transform.eulerAngles.y, 1);
	}

	static void WhenCamera(TriggerConditionIndividual.CheckCameraState state, string clip)
	{
		// The lists below show each of the three conditions dropping its sound once, in the order
		// the camera reaches the states.
		TriggerCondition condition = Scenes.Add<TriggerCondition>("When " + clip, World());
		condition.conditions = new[] { new TriggerConditionIndividual() };
		condition.conditions[0].checkCameraState = state;
		condition.actions.actions = new[] { DropSound(clip) };
	}

	[Fact]
	public void CameraStatesAnswerAlongACutSceneThroughTriggerConditions()
	{
		PlayStage();
		Cameras cameras = Cameras.Get();
		Transform eyes = PlayerController.Get().structure.eyes;
		WhenCamera(TriggerConditionIndividual.CheckCameraState.FollowingPlayer, "following");
		WhenCamera(TriggerConditionIndividual.CheckCameraState.Moving, "moving");
		WhenCamera(TriggerConditionIndividual.CheckCameraState.Idle, "idle");
		Transform spot = Scenes.Make("Spot", World(), 4, 3, 6).transform;
		spot.eulerAngles = new Vector3(0, 300, 0);
		Action look = new Action();
		look.cameraGoTo = GoTo(spot, 1, false, null);
		// Turns only: the camera stays at the eyes while the yaw goes from 0 to 300.
		look.cameraGoTo.move = false;
		Run(look);

		// At 30 frames the yaw is 330, halfway from 360 to 300 the short way round, not 150, which
		// is halfway the long way.
		Step(29);
		Assert.Equal(new[] { "play following", "play moving" }, Played());
		AssertNear(eyes.position, cameras.transform.position);
		Assert.Equal(330f, cameras.transform.eulerAngles.y, 1);
		Step(32);
		Assert.True(cameras.IsIdle());
		Assert.Equal("play idle", Played().Last());
		Assert.Equal(300f, cameras.transform.eulerAngles.y, 1);

		Action back = new Action();
		back.cameraGoBackToPlayer = new ActionCameraGoBackToPlayer();
		back.cameraGoBackToPlayer.on = true;
		back.cameraGoBackToPlayer.duration = 0.25f;
		back.cameraGoBackToPlayer.useGameSpeed = true;
		back.cameraGoBackToPlayer.whenFinish = Shooter(DropSound("back"));
		back.setGameSpeed = new ActionSetGameSpeed();
		back.setGameSpeed.set = true;
		back.setGameSpeed.speed = 0.5f;
		// With useGameSpeed at speed 0.5 the 0.25 s return is still moving after 21 frames and
		// done after 32, and back plays after idle.
		Run(back);
		Step(20);
		Assert.True(cameras.IsMoving());
		Step(11);
		Assert.True(cameras.IsFollowingPlayer());
		Assert.Equal(new[] { "play following", "play moving", "play idle", "play back" }, Played());
		Assert.Equal(0f, cameras.transform.eulerAngles.y, 1);
	}

	static Action Animate(AnimationClip clip, Shooter whenFinish)
	{
		Action animate = new Action();
		animate.cameraAnimate = new ActionCameraAnimate();
		animate.cameraAnimate.on = true;
		animate.cameraAnimate.animation = clip;
		animate.cameraAnimate.whenFinish = whenFinish;
		return animate;
	}

	static Action FollowLerp(ActionCameraChangeFollowLerp.State state)
	{
		Action lerp = new Action();
		lerp.cameraChangeFollowLerp = new ActionCameraChangeFollowLerp();
		lerp.cameraChangeFollowLerp.on = true;
		lerp.cameraChangeFollowLerp.changeToState = state;
		return lerp;
	}

	[Fact]
	public void CameraClipsPlayAndFollowingThePlayerStopsThemOrEasesWithLerp()
	{
		PlayStage();
		Cameras cameras = Cameras.Get();
		Transform eyes = PlayerController.Get().structure.eyes;
		cameras.animator = cameras.gameObject.AddComponent<Animation>();
		AnimationClip pan = EngineHost.AnimationClip("pan", 0.5f);
		AnimationClip sweep = EngineHost.AnimationClip("sweep", 10);
		// The pan moves the view 2 m forward and turns it a quarter round to the right.
		pan.SetCurve("", typeof(Transform), "localPosition.z", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 2)));
		pan.SetCurve("", typeof(Transform), "localRotation.y", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.7071f)));
		pan.SetCurve("", typeof(Transform), "localRotation.w", new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0.7071f)));
		EngineHost.AddClip(cameras.animator, pan);
		EngineHost.AddClip(cameras.animator, sweep);
		Run(Animate(pan, Shooter(DropSound("panned"))));
		Assert.Contains("animate pan", EngineHost.Events);
		Assert.True(cameras.IsMoving());
		// At 15 frames, half the 0.5 s pan, z is 1, half of 2; the rotation keys at their midpoint
		// give y 0.354 and w 0.854, and 2·atan(0.354/0.854) is the asserted 45 degrees.
		Step(14);
		Assert.Equal(1f, cameras.transform.position.z, 2);
		Assert.Equal(45f, cameras.transform.eulerAngles.y, 1);
		// When the pan ends the camera stays idle where the clip left it, z 2 and yaw 90, not back
		// at the eyes.
		Step(16);
		Assert.True(cameras.IsIdle());
		Assert.Equal(new[] { "play panned" }, Played());
		AssertNear(new Vector3(eyes.position.x, eyes.position.y, 2), cameras.transform.position);
		Assert.Equal(90f, cameras.transform.eulerAngles.y, 1);

		Shooter swept = Shooter(DropSound("swept"));
		Run(Animate(sweep, swept));
		// The 10 s sweep is still playing when the follow action comes; following stops the clip
		// and moves the view to the eyes, and swept never plays.
		Step(10);
		Action follow = new Action();
		follow.cameraFollowPlayer = new ActionCameraFollowPlayer();
		follow.cameraFollowPlayer.on = true;
		Run(follow);
		Assert.True(cameras.IsFollowingPlayer());
		Assert.False(cameras.animator.isPlaying);
		AssertNear(eyes.position, cameras.transform.position);

		// With lerp on and W held for 20 frames the camera trails the eyes on z by over 0.01 yet
		// has moved past 0.1; turning lerp off puts it back on the eyes within Run's one frame.
		Run(FollowLerp(ActionCameraChangeFollowLerp.State.On));
		EngineHost.Hold(KeyCode.W);
		Step(20);
		float lag = eyes.position.z - cameras.transform.position.z;
		Assert.True(lag > 0.01f && cameras.transform.position.z > 0.1f, "lag " + lag);
		Run(FollowLerp(ActionCameraChangeFollowLerp.State.Off));
		AssertNear(eyes.position, cameras.transform.position);
		Assert.Equal(new[] { "play panned" }, Played());
	}

	static CameraObject Rig(Cameras cameras, string name)
	{
		// Each rig gets its own Camera and an OVRCameraController child; SettingsAreActive and
		// GetCurrentCameraSettings are checked against these.
		CameraObject rig = Scenes.Add<CameraObject>(name, cameras.transform);
		rig.cameraSettings = rig.gameObject.AddComponent<Camera>();
		rig.manager = cameras;
		rig.ovrCameraController = Scenes.Add<OVRCameraController>("OVR", rig.transform);
		return rig;
	}

	/// <summary>The example stage with the rigs Corner and Night, and an area at z 4 that asks for Corner.</summary>
	static void PlayRigStage()
	{
		EngineHost.RegisterScene(Scenes.Stage, () =>
		{
			Scenes.BuildStage();
			Cameras cameras = EngineHost.FindAll<Cameras>()[0];
			CameraObject corner = Rig(cameras, "Corner");
			corner.masks = new[] { new CameraObject.Mask() };
			corner.masks[0].texture = EngineHost.Texture("corner mask");
			corner.masks[0].color = new Color(1, 1, 1, 0.5f);
			Rig(cameras, "Night");
			Scenes.Add<AreaManager>("Areas", null);
			// The area sits at z 4, scaled 2 by 4 by 2, so walking forward with W enters it and
			// then leaves it.
			AreaPlayer area = Scenes.Make("Area", EngineHost.FindAll<GameWorldStatic>()[0].transform, 0, 0, 4).AddComponent<AreaPlayer>();
			area.transform.localScale = new Vector3(2, 4, 2);
			area.checking = true;
			area.commonModifiers.on = true;
			area.commonModifiers.turnOnCameras.on = true;
			area.commonModifiers.turnOnCameras.camera = corner;
		});
		PlayStage();
	}

	static CameraObject Find(string name)
	{
		return EngineHost.FindAll<CameraObject>().First(c => c.name == name);
	}

	[Fact]
	public void AreasAndActionsSwitchTheCameraRigAndARestartResetsIt()
	{
		PlayRigStage();
		Cameras cameras = Cameras.Get();
		CameraObject view = Find("View");
		CameraObject corner = Find("Corner");
		CameraObject night = Find("Night");
		Assert.True(view.SettingsAreActive());
		Assert.False(corner.SettingsAreActive() || night.SettingsAreActive());

		EngineHost.Hold(KeyCode.W);
		// Inside the area Corner takes over and its mask is drawn at alpha 0.5 and GUI depth 128;
		// walking on returns to View and the mask is no longer drawn.
		Assert.True(StepUntil(() => corner.SettingsAreActive(), 120));
		Assert.False(view.SettingsAreActive());
		Assert.Same(corner.cameraSettings, cameras.GetCurrentCameraSettings());
		Assert.Contains(EngineHost.Draws, d => d.texture.name == "corner mask" && d.color.a == 0.5f && d.depth == 128);
		Assert.True(StepUntil(() => view.SettingsAreActive(), 120));
		Assert.False(corner.SettingsAreActive());
		Assert.DoesNotContain(EngineHost.Draws, d => d.texture.name == "corner mask");
		EngineHost.ReleaseAll();

		night.ovrCameraController.transform.localEulerAngles = new Vector3(0, 40, 0);
		// A die plot that also switches to Night and starts a 5 s move; Night stays current
		// through the restart, and the 40 degree turn of its OVR controller is back at zero.
		Action die = Scenes.Plot(Action.Plot.DieInstant);
		die.turnOnNewCamera = new ActionTurnOnCamera();
		die.turnOnNewCamera.camera = night;
		die.cameraGoTo = GoTo(Scenes.Make("Spot", World(), 4, 3, 6).transform, 5, false, null);
		Run(die);
		Assert.True(night.SettingsAreActive());
		Assert.False(view.SettingsAreActive());
		Assert.True(cameras.IsMoving());
		Assert.True(StepUntil(() => cameras.IsFollowingPlayer(), 200));
		// The restarted player, cloned from the backup, starts on the next frame.
		Step(2);
		AssertNear(Vector3.zero, night.ovrCameraController.transform.localEulerAngles);
		AssertNear(PlayerController.Get().structure.eyes.position, cameras.transform.position);
		Assert.Same(night.cameraSettings, cameras.GetCurrentCameraSettings());
	}

	[Fact]
	public void CameraFollowerTurnsWithTheView()
	{
		PlayStage();
		Transform lamp = Scenes.Make("Lamp", World(), 3, 1, 3).transform;
		lamp.gameObject.AddComponent<CameraFollower>();
		Transform spot = Scenes.Make("Spot", World(), 4, 3, 6).transform;
		// Once the 0.5 s move ends the lamp holds the view's rotation, pitch 20 and yaw 90, while
		// keeping its place at 3, 1, 3.
		spot.eulerAngles = new Vector3(20, 90, 0);
		Action look = new Action();
		look.cameraGoTo = GoTo(spot, 0.5f, false, null);
		Run(look);
		Step(40);
		AssertNear(new Vector3(20, 90, 0), lamp.eulerAngles);
		AssertNear(new Vector3(3, 1, 3), lamp.position);
	}

	static RenderSettingsChanger Render(string name, bool fog, float density)
	{
		RenderSettingsChanger changer = Scenes.Add<RenderSettingsChanger>(name, null);
		changer.fog = fog;
		changer.fogDensity = density;
		return changer;
	}

	[Fact]
	public void RenderSettingsAreKeptOnceTheCamerasExistThenSetAndRestored()
	{
		RenderSettingsChanger dark = null;
		EngineHost.RegisterScene(Scenes.Stage, () =>
		{
			RenderSettings.fog = false;
			RenderSettings.fogDensity = 0.05f;
			Render("Original", true, 0.01f).original = true;
			dark = Render("Dark", true, 0.2f);
			dark.setMain = true;
			Scenes.BuildStage();
		});
		PlayStage();
		// Dark, marked setMain, is in effect once the stage is built: fog on at 0.2.
		Assert.True(RenderSettings.fog);
		Assert.Equal(0.2f, RenderSettings.fogDensity);

		Action restore = new Action();
		restore.setOriginalRenderSettings = new ActionSetOriginalRenderSettings();
		restore.setOriginalRenderSettings.on = true;
		Run(restore);
		// Restore brings back fog off and 0.05, the settings in place before any changer, not the
		// Original changer's own fog on and 0.01.
		Assert.False(RenderSettings.fog);
		Assert.Equal(0.05f, RenderSettings.fogDensity);
		Action set = new Action();
		set.setRenderSettings = dark;
		Run(set);
		Assert.Equal(0.2f, RenderSettings.fogDensity);
	}
}
