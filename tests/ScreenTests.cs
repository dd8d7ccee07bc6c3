/*
 * Exercises the screen-side parts: effects, flashes, level fades, screen covers, brightness,
 * lights, video, animators and plot effects. Each test builds them in the running stage, or in a
 * stage scene registered through StageWith, fires them with Actions on a trigger under the player
 * and steps frames. Results are read from what EngineHost recorded: Draws with texture, rect,
 * depth and colour, and Events strings such as "play", "movie" and "animate". The local Played
 * hides the inherited one and answers only whether a clip played, not how often.
 */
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
		// The single step lets callers assert right after Run; tests that need more time step
		// further themselves.
		Step(1);
	}

	static ActionsGroup Actions(params Action[] actions)
	{
		return new ActionsGroup { actions = actions };
	}

	/// <summary>A shooter in the stage that fires only when told.</summary>
	static Shooter Shooter(params Action[] actions)
	{
		Shooter shooter = Scenes.Add<Shooter>("Shooter", GameController.GetDynamicWorld().transform);
		shooter.useTimeToShoot = false;
		shooter.actions = Actions(actions);
		return shooter;
	}

	static bool Played(string clip)
	{
		// True once any play of the clip has been recorded, however many times it played.
		return EngineHost.Events.Contains("play " + clip);
	}

	/// <summary>Renderers that fade in or out in 0.25 s.</summary>
	static RenderersWithFade Fading(string name, Transform parent, RenderersWithFade.State state)
	{
		RenderersWithFade fading = Scenes.Add<RenderersWithFade>(name, parent);
		fading.state = state;
		fading.appearDuration = 0.25f;
		fading.disappearDuration = 0.25f;
		// An opaque white material lets the renderer's alpha read the fade's progress from 0 to 1.
		EngineHost.SetMaterials(fading.gameObject.AddComponent<Renderer>(), EngineHost.Material(name, new Color(1, 1, 1, 1)));
		return fading;
	}

	/// <summary>
	/// An effect prefab: at its start a shine fades in and a veil fades out; at 0.5 s sparks are dropped and a sound plays;
	/// when it has ended, another sound.
	/// </summary>
	static Effect EffectPrefab(float duration)
	{
		Effect effect = EngineHost.CreatePrefab("Effect").AddComponent<Effect>();
		effect.duration = duration;
		RenderersWithFade shine = Fading("Shine", effect.transform, RenderersWithFade.State.Hidden);
		effect.effectAtStart.renderersToHide = Fading("Veil", effect.transform, RenderersWithFade.State.Visible);
		ParticleSystem sparks = Scenes.Add<ParticleSystem>("Sparks", effect.transform);
		EngineHost.SetParticles(sparks, 60, 1, false, 0.2f);
		effect.effectAtStart.renderersToShow = shine;
		effect.effects = new[]
		{
			new EffectStep
			{
				// The step works 0.5 s after the effect starts.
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
		// The box is added at the scene root and given a frame, so it exists when the drop parents
		// the new effect to it.
		Scenes.Add<EffectsBox>("Effects", null);
		Step(1);
		Action drop = new Action();
		drop.dropEffects = new[] { new ActionDropEffect { effect = EffectPrefab(1) } };
		Run(drop);

		Effect effect = EngineHost.FindAll<Effect>().Single();
		// Children are found in the order EffectPrefab made them, so the first renderer is the
		// shine and the second the veil.
		Renderer shine = effect.GetComponentsInChildren<Renderer>()[0];
		Renderer veil = effect.GetComponentsInChildren<Renderer>()[1];
		ParticleSystem sparks = effect.GetComponentsInChildren<ParticleSystem>()[0];
		Assert.Equal(Effect.State.Showing, effect.state);
		Assert.Same(EffectsBox.Get().transform, effect.transform.parent);
		// About 8 frames after the drop, roughly half of the 0.25 s fade, both read alpha 0.5, one
		// rising and one falling.
		Step(7);
		Assert.True(veil.enabled);
		Assert.Equal(0.5f, veil.material.color.a, 1);
		Assert.Equal(0.5f, shine.material.color.a, 1);
		// By about 21 frames both fades are done; the veil is disabled once fully hidden, and the
		// step at 0.5 s has not yet come.
		Step(13);
		Assert.True(shine.enabled);
		Assert.Equal(1f, shine.material.color.a, 2);
		Assert.False(veil.enabled);
		Assert.False(Played("sparkle"));
		Step(15);
		Assert.True(Played("sparkle"));
		// Past the 1 s duration the effect is disappearing, and 30 frames later its shine is
		// hidden.
		Step(30);
		Assert.Equal(Effect.State.Disappearing, effect.state);
		Step(30);
		Assert.False(shine.enabled);
		// The sparks dropped at 0.5 s are still alive while the effect hides.
		Assert.True(sparks.particleCount > 0);
		Assert.False(Played("effect end"));
		// The finish sound is heard only once the effect object is gone.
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
		ParticleSystem steam = Scenes.Add<ParticleSystem>("Steam", effect.transform);
		EngineHost.SetParticles(steam, 60, 0.5f, true, 1);
		steam.enableEmission = false;
		effect.effectAtStart.particleSystemsStartShowing.particleSystems = new[] { steam };
		Step(60);
		// Until an action turns the effect on, its start step has not run and the steam, made with
		// emission off, stays empty.
		Assert.Equal(0, steam.particleCount);
		Action on = new Action();
		on.turnOnEffects = new[] { effect };
		Run(on);
		Step(120);
		Assert.Equal(Effect.State.Showing, effect.state);
		Assert.True(steam.particleCount > 0);

		Action off = new Action();
		off.turnOffEffects = new[] { effect };
		Run(off);
		// Run's single frame is enough for the off action to start the disappearing.
		Assert.Equal(Effect.State.Disappearing, effect.state);
		Step(10);
		Assert.True(effect != null);
		Assert.False(steam.enableEmission);
		// The effect outlives the off action by at least 10 frames while its end step drops smoke
		// and its steam stops emitting; it is destroyed within a second after that.
		Assert.True(smoke.particleCount > 0);
		Assert.True(StepUntil(() => effect == null, 60));
	}

	static EngineHost.Draw[] Drawn(string texture)
	{
		// Draws without a texture are skipped, so only textured screen draws named like the
		// texture count.
		return EngineHost.Draws.Where(d => d.texture != null && d.texture.name == texture).ToArray();
	}

	[Fact]
	public void FlashDrawsOverTheScreenFromItsStartToItsEndColourThenFiresItsShooters()
	{
		PlayStage();
		Scenes.Add<Flash>("Flash", null).defaultImage = EngineHost.Texture("flash");
		Step(1);
		Action flash = new Action();
		flash.dropFlashes = new[] { new FlashAttributes { duration = 1, colorStart = new Color(1, 0, 0, 1), colorEnd = new Color(1, 0, 0, 0), shooters = new Shooter.Group { shooters = new[] { Shooter(DropSound("flash end")) } } } };
		Run(flash);

		EngineHost.Draw draw = Drawn("flash").Single();
		// The flash draws at depth 128 over the whole 1280 by 720 screen in its start colour, red
		// at full alpha.
		Assert.Equal(128, draw.depth);
		Assert.Equal(new Rect(0, 0, 1280, 720), draw.rect);
		Assert.Equal(1f, draw.color.r, 2);
		Assert.Equal(1f, draw.color.a, 1);
		Step(29);
		// Thirty frames into the 1 s flash, alpha is halfway from the start's 1 to the end's 0.
		Assert.Equal(0.5f, Drawn("flash").Single().color.a, 1);
		Assert.False(Played("flash end"));
		Step(31);
		Assert.Empty(Drawn("flash"));
		// When the second has passed the draw is gone and the flash's shooters have fired.
		Assert.True(Played("flash end"));
	}

	/// <summary>The example's stage, with more of a scene's parts added when it is built.</summary>
	static void StageWith(System.Action<LevelManager> more)
	{
		// Registered before StartMainMenu, the builder runs whenever the stage scene loads, and
		// the test's additions are made to that stage's single LevelManager.
		EngineHost.RegisterScene(Scenes.Stage, () =>
		{
			Scenes.BuildStage();
			more(EngineHost.FindAll<LevelManager>().Single());
		});
	}

	[Fact]
	public void LevelFadeDrawsTheLevelManagersFadeColourAndAScreenCoverTints()
	{
		// The fade lasts 1 s through three colours: black, then red, then transparent red.
		StageWith(level => level.startFadeIn = Scenes.Fade(1, new Color(0, 0, 0, 1), new Color(1, 0, 0, 1), new Color(1, 0, 0, 0)));
		StartMainMenu();
		Press(KeyCode.Return);
		Assert.True(StepUntil(() => LevelManager.Get() != null && LevelManager.Get().GetState() == LevelManager.State.FadeIn, 200));
		LevelManager level = LevelManager.Get();
		StepUntil(() => level.GetTimeCurrent() >= 0.24f, 30);
		EngineHost.Draw fade = Drawn("fade").Single();
		// The level fade draws at depth 1. At 0.24 s its red is 0.5, halfway from black to red at
		// full alpha.
		Assert.Equal(1, fade.depth);
		Assert.Equal(0.5f, fade.color.r, 1);
		Assert.Equal(1f, fade.color.a, 1);
		StepUntil(() => level.GetTimeCurrent() >= 0.49f, 30);
		Assert.Equal(1f, Drawn("fade").Single().color.r, 1);
		StepUntil(() => level.GetTimeCurrent() >= 0.74f, 30);
		// Red is full at the 0.5 s midpoint, and by 0.75 s alpha is halfway to the last colour's
		// 0.
		Assert.Equal(0.5f, Drawn("fade").Single().color.a, 1);
		Assert.True(StepUntil(() => level.InIdleState(), 30));
		Step(1);
		// One frame after reaching idle the level no longer draws its fade.
		Assert.Empty(Drawn("fade"));

		ScreenCover cover = Scenes.Add<ScreenCover>("Cover", GameController.GetDynamicWorld().transform);
		Renderer window = Scenes.Add<Renderer>("Window", cover.transform);
		EngineHost.SetMaterials(window, EngineHost.Material("window", new Color(1, 1, 1, 1)));
		cover.renderers = new[] { window };
		cover.screens = new[] { EngineHost.Texture("cover") };
		cover.color = new Color(0, 0, 1, 0.5f);
		Step(1);
		Assert.Equal(cover.color, Drawn("cover").Single().color);
		// A cover with alpha 0.5 draws its screen in its own colour and gives the same colour to
		// its listed renderers' materials.
		Assert.Equal(cover.color, window.material.color);
		cover.color = new Color(0, 0, 1, 0);
		Step(1);
		Assert.Empty(Drawn("cover"));
		// At alpha 0 the cover is no longer drawn, but the renderers still take its transparent
		// colour.
		Assert.Equal(0f, window.material.color.a);
	}

	[Fact]
	public void BrightnessSetInTheMenuReachesTheCamerasImageEffect()
	{
		StageWith(level =>
		{
			level.variables.map.brightnessFactor = 0.5f;
			// The camera gets an overlay and a brightness image effect; the test reads the result
			// from the BrightnessEffect.
			GameObject view = EngineHost.FindAll<CameraObject>().Single().gameObject;
			view.AddComponent<CameraScreenOverlay>();
			view.AddComponent<BrightnessEffect>();
		});
		StartMainMenu();
		Press(KeyCode.DownArrow);
		Press(KeyCode.Return);
		Step(40);
		Press(KeyCode.DownArrow);
		Press(KeyCode.DownArrow);
		Press(KeyCode.RightArrow);
		Press(KeyCode.RightArrow);
		// The key presses set brightness in the main menu before the stage loads; the 40-frame
		// waits let each menu screen settle.
		Press(KeyCode.Escape);
		Step(40);
		Press(KeyCode.Return);
		Step(150);
		Assert.Equal(Scenes.Stage, EngineHost.LoadedScene);
		// The expected intensity is worked out with the stage's brightnessFactor of 0.5: 2 + 0.2 ×
		// 8 × 0.5 = 2.8.
		Assert.Equal(2 + 0.2f * 8 * 0.5f, EngineHost.FindAll<BrightnessEffect>().Single().intensity, 3);
	}

	static Action Scenary(System.Action<ActionsOverScenary> set)
	{
		Action action = new Action();
		// The scenary section is switched on here, and the callback fills only the fields the test
		// uses.
		action.scenary = new ActionsOverScenary { on = true };
		set(action.scenary);
		return action;
	}

	[Fact]
	public void LightImpulseRampsItsLightsAndAShiningLightFlickersWithinItsRange()
	{
		PlayStage();
		Transform world = GameController.GetDynamicWorld().transform;
		LightImpulse impulse = Scenes.Add<LightImpulse>("Impulse", world);
		Light lamp = impulse.gameObject.AddComponent<Light>();
		impulse.lights = new[] { lamp };
		impulse.turningOnSpeed = 2;
		// TurnOffNow sets the lamp to 0 at once, so the ramp starts from zero.
		impulse.TurnOffNow();
		LightObject torch = Scenes.Add<LightObject>("Torch", world);
		Light flame = torch.gameObject.AddComponent<Light>();
		torch.lights = new[] { flame };
		torch.shiningRange = new RangeFloat { min = 0.5f, max = 1.5f };
		Step(1);
		Assert.Equal(0f, lamp.intensity);

		Run(Scenary(s =>
		{
			s.turnOnLightImpulses = new[] { new ActionsOverScenary.TurnOnLightImpulse { lightImpulses = new[] { impulse } } };
			s.turnOnLights = new[] { torch };
		}));
		Step(14);
		// A turning-on speed of 2 reaches 0.5 after about 15 frames, 0.25 s; by 45 frames the lamp
		// is at 1 and the impulse is idle.
		Assert.Equal(0.5f, lamp.intensity, 1);
		Step(30);
		Assert.Equal(1f, lamp.intensity);
		Assert.Equal(LightImpulse.State.Idle, impulse.state);

		float[] flicker = new float[120];
		for (int i = 0; i < flicker.Length; i++)
		{
			Step(1);
			flicker[i] = flame.intensity;
		}
		// Over two seconds the shining light stays within its range of 0.5 to 1.5 but moves across
		// more than 0.3 of it.
		Assert.All(flicker, f => Assert.InRange(f, 0.5f, 1.5f));
		Assert.True(flicker.Max() - flicker.Min() > 0.3f);

		Run(Scenary(s =>
		{
			s.turnOffLightImpulses = new[] { new ActionsOverScenary.TurnOffLightImpulse { lightImpulses = new[] { impulse }, speedType = ActionsOverScenary.ActionLightImpulse.SpeedType.SetSpecific, speedSpecific = 4 } };
			s.turnOffLights = new[] { torch };
		}));
		Step(7);
		// Turning off at speed 4 takes 0.25 s, so after about 8 frames the lamp is near 0.5; the
		// torch goes straight to 0.
		Assert.Equal(0.5f, lamp.intensity, 1);
		Step(30);
		Assert.Equal(0f, lamp.intensity);
		Assert.Equal(0f, flame.intensity);
	}

	/// <summary>A video in the stage with its movie and sound in each language, 2 s long.</summary>
	static Video Video()
	{
		Video video = Scenes.Add<Video>("Video", GameController.GetDynamicWorld().transform);
		video.guiDepth = 5;
		// One movie per language, each with its own sound, so the test can check which one
		// Settings' language picks.
		video.movies = new[] { Movie(video, Language.English, "intro en"), Movie(video, Language.Spanish, "intro es") };
		return video;
	}

	static Video.Movie Movie(Video video, Language language, string name)
	{
		AudioSource sound = Scenes.Add<AudioSource>("Sound " + name, video.transform);
		sound.clip = EngineHost.AudioClip(name + " sound", 2);
		return new Video.Movie { language = language, video = EngineHost.Movie(name, 2), audio = sound };
	}

	static Action Videos(Video[] play, Video[] pause, Video[] stop)
	{
		Action action = new Action();
		action.videos = new[] { new ActionOverVideos { play = play, pause = pause, stop = stop } };
		return action;
	}

	[Fact]
	public void VideoPlaysTheLanguagesMovieFullScreenWithItsSoundPausesAndStops()
	{
		PlayStage();
		Video video = Video();
		Video[] none = new Video[0];
		Step(1);
		Run(Videos(new[] { video }, none, none));
		Assert.Contains("movie intro en", EngineHost.Events);
		Assert.True(Played("intro en sound"));
		EngineHost.Draw draw = Drawn("intro en").Single();
		Assert.Equal(new Rect(0, 0, 1280, 720), draw.rect);
		// The movie is drawn full screen at the video's guiDepth of 5.
		Assert.Equal(5, draw.depth);

		Step(30);
		Run(Videos(none, new[] { video }, none));
		Assert.False(video.IsPlaying());
		// A paused video is not drawn; playing it again resumes drawing it.
		Assert.Empty(Drawn("intro en"));
		Step(60);
		Run(Videos(new[] { video }, none, none));
		Step(50);
		Assert.True(video.IsPlaying());
		Assert.Single(Drawn("intro en"));
		Run(Videos(none, none, new[] { video }));
		Assert.False(video.IsPlaying());
		// Stopping ends both playing and drawing at once.
		Assert.Empty(Drawn("intro en"));
	}

	[Fact]
	public void VideoFollowsTheLanguageAndVolumeStopsBeforeItsEndAndGoes()
	{
		PlayStage();
		Settings.Get().language = Language.Spanish;
		Settings.Get().generalAudio.volume = 0.5f;
		Video video = Video();
		video.stopBeforeEnd = true;
		video.stopBeforeEndSeconds = 0.5f;
		video.destroyAfterPlay = true;
		AudioSource sound = video.movies[1].audio;
		Step(1);
		Run(Videos(new[] { video }, new Video[0], new Video[0]));
		Assert.Contains("movie intro es", EngineHost.Events);
		Assert.Single(Drawn("intro es"));
		// With Spanish set, the Spanish movie and its sound play, at the general volume of 0.5.
		Assert.Equal(0.5f, sound.volume, 3);
		Run(Videos(new Video[0], new[] { video }, new Video[0]));
		Step(30);
		// Pausing does not count as the end, so destroyAfterPlay leaves the video in place.
		Assert.True(video != null);
		Run(Videos(new[] { video }, new Video[0], new Video[0]));
		Step(80);
		Assert.True(video.IsPlaying());
		// The 2 s movie stops 0.5 s early, at 1.5 s. About 83 frames of playing is still under
		// that, and within 20 more frames the video is destroyed with its sound stopped.
		Assert.True(StepUntil(() => video == null, 20));
		Assert.False(sound.isPlaying);
	}

	static Action Animate(Animator animator, AnimationClip clip, bool useFade, Shooter whenFinish)
	{
		Action action = new Action();
		// fadeLength is used only when useFade is set; a null clip stops the animators.
		action.animate = new[] { new ActionAnimate { animators = new[] { animator }, animation = clip, useFade = useFade, fadeLength = 0.2f, whenFinish = whenFinish } };
		return action;
	}

	/// <summary>A door whose animation holds an "open" clip of 1 s and a "close" clip of 0.5 s.</summary>
	static Animator Door(out AnimationClip open, out AnimationClip close)
	{
		Animator door = Scenes.Add<Animator>("Door", GameController.GetDynamicWorld().transform);
		door.animator = door.gameObject.AddComponent<Animation>();
		open = EngineHost.AnimationClip("open", 1);
		close = EngineHost.AnimationClip("close", 0.5f);
		EngineHost.AddClip(door.animator, open);
		EngineHost.AddClip(door.animator, close);
		return door;
	}

	[Fact]
	public void AnimatorPlaysCrossFadesAndStopsClipsAndShootsWhenAClipEnds()
	{
		PlayStage();
		AnimationClip open, close;
		Animator door = Door(out open, out close);
		Animation animation = door.animator;
		Shooter opened = Shooter(DropSound("opened"));
		Step(1);

		Run(Animate(door, open, false, opened));
		Step(1);
		Assert.Contains("animate open", EngineHost.Events);
		Assert.True(animation.IsPlaying("open"));
		Step(55);
		Assert.False(Played("opened"));
		Step(10);
		// The 1 s open clip is still playing at about 57 frames and over by 67, when its finish
		// shooter has fired exactly once.
		Assert.False(animation.isPlaying);
		Assert.Single(EngineHost.Events.Where(e => e == "play opened"));

		Run(Animate(door, close, true, null));
		Step(1);
		Assert.True(animation.IsPlaying("close"));
		Run(Animate(door, null, false, null));
		// Running an animate with no clip stops the cross-faded close at once, and the earlier
		// shooter does not fire again.
		Assert.False(animation.isPlaying);
		Step(60);
		Assert.Single(EngineHost.Events.Where(e => e == "play opened"));
	}

	[Fact]
	public void ClipQueuedByAFinishShooterPlaysNextAndTheFirstShooterFiresOnce()
	{
		PlayStage();
		AnimationClip open, close;
		Animator door = Door(out open, out close);
		Shooter opened = Shooter(Animate(door, close, false, Shooter(DropSound("closed"))));
		Step(1);
		Run(Animate(door, open, false, opened));
		Step(120);
		// The open clip's finish shooter starts the close clip, whose own finish shooter plays
		// closed, in that order.
		Assert.Equal(new[] { "animate open", "animate close", "play closed" }, EngineHost.Events.Where(e => e.StartsWith("animate") || e == "play closed"));
	}

	/// <summary>An effect of a plot's sequence: it runs outside play, hidden until its step shows it, fading in a title.</summary>
	static Effect TitleEffect(Transform parent, string title)
	{
		Effect effect = Scenes.Add<Effect>(title, parent);
		// Not an in-game effect, so it runs outside play; hidden and not self-activated until its
		// sequence step shows it.
		effect.inGameType = false;
		effect.duration = 0.5f;
		effect.ownActivated = false;
		effect.effectAtStart.renderersToShow = Fading("Text", effect.transform, RenderersWithFade.State.Hidden);
		EngineHost.SetActive(effect.gameObject, false);
		return effect;
	}

	static Renderer Title(string title)
	{
		// A title counts as shown only while one enabled, active renderer under an object of that
		// name exists.
		return EngineHost.FindAll<Renderer>().SingleOrDefault(r => r.transform.parent.name == title && r.enabled && r.gameObject.activeInHierarchy);
	}

	[Fact]
	public void PlotWithAnEffectShowsItsSequenceThenChangesTheStage()
	{
		PlayStage();
		PlotEffect plot = EngineHost.CreatePrefab("Plot Effect").AddComponent<PlotEffect>();
		EffectSequence sequence = Scenes.Add<EffectSequence>("Sequence", plot.transform);
		sequence.updateOnlyWhenGameIsPlaying = false;
		sequence.animator = sequence.gameObject.AddComponent<Animation>();
		AnimationClip titles = EngineHost.AnimationClip("titles", 1);
		// The clip's keys turn startNewStep on at 0.1 s and at 0.5 s, one step each.
		titles.SetCurve("", typeof(EffectSequence), "startNewStep", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 1), new Keyframe(0.4f, 0), new Keyframe(0.6f, 1)));
		EngineHost.AddClip(sequence.animator, titles);
		sequence.timeDurationBeforeEffects = 0.5f;
		sequence.timeDurationAfterEffects = 0.5f;
		sequence.steps = new[]
		{
			new EffectSequence.Step { effects = new[] { TitleEffect(sequence.transform, "title 1") } },
			new EffectSequence.Step { effects = new[] { TitleEffect(sequence.transform, "title 2") } },
		};
		plot.effectSequence = sequence;
		// The stage's exit trigger is made to load the stage again after showing the plot effect.
		ActionMakeGlobalChange change = EngineHost.FindAll<TriggerCylinder>().First(t => t.name == "Trigger Exit").actions.actions[0].makeGlobalChange;
		change.nextSceneIfChange = Scenes.ScenePrefab(1, Scenes.Stage);
		change.plotEffects = new[] { plot };

		EngineHost.Hold(KeyCode.W);
		LevelManager level = LevelManager.Get();
		// Holding W walks the player into the exit trigger, which puts the level into its plot
		// effect state.
		Assert.True(StepUntil(() => level.InPlotEffectState(), 400));
		EngineHost.ReleaseAll();
		EffectSequence shown = EngineHost.FindAll<EffectSequence>().Single();
		Assert.True(StepUntil(() => shown.state == EffectSequence.State.OnEffects, 40));
		Assert.Contains("animate titles", EngineHost.Events);
		// While the sequence's effects run, no level fade is drawn.
		Assert.Empty(Drawn("fade"));
		Step(10);
		Assert.NotNull(Title("title 1"));
		Assert.Null(Title("title 2"));
		Step(25);
		// The clip's second step shows title 2 about 25 frames after title 1.
		Assert.NotNull(Title("title 2"));

		Assert.True(StepUntil(() => shown.state == EffectSequence.State.OffEnd, 120));
		Assert.Null(Title("title 1"));
		Assert.Equal(LevelManager.State.OnPlotEffect, level.state);
		// The sequence ends with the level still in OnPlotEffect, and only then is the next scene
		// loaded.
		Assert.True(StepUntil(() => EngineHost.LoadedScene == Loader.sceneName, 60));
	}

	[Fact]
	public void StagesOwnPlotEffectShowsBeforeTheGameStarts()
	{
		StageWith(level =>
		{
			PlotEffect plot = EngineHost.CreatePrefab("Intro").AddComponent<PlotEffect>();
			plot.effect = TitleEffect(plot.transform, "intro");
			// Unlike a sequence's title, this effect activates itself, so the stage's plot effect
			// shows on its own before the game.
			plot.effect.ownActivated = true;
			EngineHost.SetActive(plot.effect.gameObject, true);
			level.plotEffectPrefab = plot;
		});
		StartMainMenu();
		Press(KeyCode.Return);
		Assert.True(StepUntil(() => LevelManager.Get() != null && LevelManager.Get().InPlotEffectState(), 200));
		LevelManager level = LevelManager.Get();
		Step(10);
		Assert.NotNull(Title("intro"));
		Assert.True(StepUntil(() => level.GetState() == LevelManager.State.FadeIn, 60));
		Assert.Null(Title("intro"));
		// After the plot effect the level fades in; by then the prefab reference is cleared, and
		// no PlotEffect remains once idle.
		Assert.Null(level.plotEffectPrefab);
		Assert.True(StepUntil(() => level.InIdleState(), 70));
		Assert.Empty(EngineHost.FindAll<PlotEffect>());
	}
}
