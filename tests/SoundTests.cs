/*
 * Drives the game through scripted stages and checks its audio: dropped and stopped sounds,
 * language and listening-layer variants, delayed and random drops, music volume fades and area
 * factors, sound generators, velocity-driven physics sounds and ground-dependent footsteps. Each
 * test builds a stage through OpenStage or OpenStageWithMusic. Their callback runs inside the
 * scene's build, so the added objects exist when the level starts. The test then fires actions
 * through a trigger at the player and advances the engine with Step. The timing checks count on
 * about 60 steps per second: a one-second fade is expected to be half done after 30 steps and over
 * after 70.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A1, A2 and A3: sounds, music, sound generators, physics sound effects and ground sounds.</summary>
public class SoundTests : GameTest
{
	/// <summary>The example stage with the given objects added, loaded and playing.</summary>
	static void OpenStage(System.Action build)
	{
		// Builds the example stage first and then the test's own objects, so both are in place
		// when the scene loads.
		EngineHost.RegisterScene(Scenes.Stage, () => { Scenes.BuildStage(); build(); });
		EngineHost.LoadScene(Scenes.Stage);
		// Ninety steps must bring the level to its idle state, which the assert requires before
		// any test goes on.
		Step(90);
		Assert.True(LevelManager.Get().InIdleState());
	}

	/// <summary>Runs the action as a level designer's trigger at the player would.</summary>
	static void Fire(Action action)
	{
		Vector3 at = PlayerController.Get().transform.position;
		// The trigger is placed at the player's x and z, so the player already stands inside it;
		// the two steps give it time to run the action before the caller checks results.
		Scenes.Trigger("Fire", GameController.GetDynamicWorld().transform, at.x, at.z, 2, action);
		Step(2);
	}

	/// <summary>
	/// Builds an action that drops one copy of the sound; a null location is accepted, as the
	/// language and delay tests pass one.
	/// </summary>
	static Action Drop(Sound sound, Transform location)
	{
		Action action = new Action();
		action.dropSounds = new[] { new ActionDropSound { sound = sound, location = location } };
		return action;
	}

	/// <summary>The newest copy of a sound with the clip.</summary>
	static Sound Playing(string clip)
	{
		// Dropped sounds are instantiated copies, whose names end in "(Clone)", so the prefab
		// itself is never returned; Last picks the most recent copy with the clip.
		return EngineHost.FindAll<Sound>().Last(s => s.audioSource.clip.name == clip && s.name.EndsWith("(Clone)"));
	}

	/// <summary>
	/// Filter for a single listening layer: with kill the sound is removed while that layer is on,
	/// otherwise its volume is scaled by volumeFactor, as the language test below shows.
	/// </summary>
	static Sound.ListeningLayerFilter Layer(AudioManager.ListeningLayer layer, bool kill, float volume)
	{
		return new Sound.ListeningLayerFilter { layers = new[] { layer }, kill = kill, volumeFactor = volume };
	}

	[Fact]
	public void SoundsDropAtAPlaceUnderTheSoundsBoxAndStopWithAFade()
	{
		OpenStage(() => { });
		Settings.Get().generalAudio.volume = 0.5f;
		Sound bell = Scenes.SoundPrefab("bell", 5);
		bell.volumeMin = 0.4f;
		bell.volumeMax = 0.6f;
		bell.pitchMin = 0.8f;
		bell.pitchMax = 1.2f;
		bell.audioSource.loop = true;
		Fire(Drop(bell, Scenes.Make("Place", null, 3, 1, 4).transform));
		Assert.Equal(1, Played("bell"));
		Sound played = Playing("bell");
		Assert.Same(SoundsBox.Get().transform, played.transform.parent);
		Assert.Equal(V3.SetXYZ(3, 1, 4), played.transform.position);
		float volume = played.audioSource.volume;
		// The volume is drawn from 0.4 to 0.6 and scaled by the general volume 0.5, giving 0.2 to
		// 0.3; the pitch is drawn unscaled from 0.8 to 1.2.
		Assert.InRange(volume, 0.2f, 0.3f);
		Assert.InRange(played.audioSource.pitch, 0.8f, 1.2f);

		Action stop = new Action();
		stop.stopSounds = new[] { new ActionStopSound { sound = played, useSpecificFadeDuration = true, specificFadeDuration = 1, destroy = false } };
		Fire(stop);
		// With Fire's two steps this is 30 steps into the one-second fade, so the volume should be
		// about half of where it started.
		Step(28);
		Assert.InRange(played.audioSource.volume, volume * 0.4f, volume * 0.6f);
		// Seventy steps in all pass the fade's end; destroy is false, so the sound stops but the
		// object survives for the replay below.
		Step(40);
		Assert.False(played.audioSource.isPlaying);
		// Replaying must restore the volume drawn at the drop rather than draw again from the new
		// range of 1 to 1, which would give 0.5 after the general scale.
		played.volumeMin = played.volumeMax = 1;
		Action again = new Action();
		again.playSounds = new[] { new ActionPlaySound { sound = played } };
		Fire(again);
		Assert.Equal(volume, played.audioSource.volume, 3);
	}

	[Fact]
	public void TheClipFollowsTheLanguageAndListeningLayersLowerOrMuteSounds()
	{
		OpenStage(() => { });
		Settings.Get().language = Language.Spanish;
		Settings.Get().generalAudio.volume = 0.5f;
		Sound voice = Scenes.SoundPrefab("voice", 5);
		// With the language set to Spanish the drop plays the clip "voz" in place of "voice", as
		// the next assert checks.
		voice.changeAudioFromLanguage = new[] { new Sound.ChangeAudioFromLanguage { language = Language.Spanish, audioClip = EngineHost.AudioClip("voz", 5) } };
		voice.layerFilters = new[] { Layer(AudioManager.ListeningLayer.Cave01, true, 1), Layer(AudioManager.ListeningLayer.Cave02, false, 0.5f) };
		Fire(Drop(voice, null));
		Assert.Equal(new[] { 0, 1 }, new[] { Played("voice"), Played("voz") });
		Sound played = Playing("voz");
		// No listening layer is switched on yet, so only the general volume 0.5 applies.
		Assert.Equal(0.5f, played.audioSource.volume, 3);

		Action layer = new Action();
		layer.changeAudioListeningLayer = new ActionChangeAudioListeningLayer { set = true, layer = AudioManager.ListeningLayer.Cave02 };
		Fire(layer);
		// Cave02 scales by its factor 0.5: 0.5 × 0.5 = 0.25.
		Assert.Equal(0.25f, played.audioSource.volume, 3);
		layer.changeAudioListeningLayer.layer = AudioManager.ListeningLayer.Cave01;
		Fire(layer);
		// Cave01's filter kills the sound; a destroyed object compares equal to null.
		Assert.True(played == null);
	}

	[Fact]
	public void ADelayedDropWaitsAndARandomDropPlaysOneOfItsList()
	{
		OpenStage(() => { });
		Action drop = Drop(Scenes.SoundPrefab("late", 5), null);
		drop.dropSounds[0].useSpecificDelayToDrop = true;
		drop.dropSounds[0].delayToDrop = 0.5f;
		drop.dropSounds[0].soundsRandom = new[] { Scenes.SoundPrefab("one", 5), Scenes.SoundPrefab("two", 5) };
		Fire(drop);
		// The delay of 0.5 s holds every sound back right after the trigger fires.
		Assert.Equal(0, Played("late") + Played("one") + Played("two"));
		Step(30);
		// After the delay the drop plays its own sound and exactly one sound picked from
		// soundsRandom.
		Assert.Equal(new[] { 1, 1 }, new[] { Played("late"), Played("one") + Played("two") });
	}

	/// <summary>The stage with a looping theme at volume 0.8 as its starting music.</summary>
	static AudioSource OpenStageWithMusic(System.Action build)
	{
		// Filled in by the build callback, which runs when the scene loads inside OpenStage.
		AudioSource music = null;
		OpenStage(() =>
		{
			AudioManager audio = EngineHost.FindAll<AudioManager>()[0];
			music = Scenes.Make("Music", audio.transform).AddComponent<AudioSource>();
			music.clip = EngineHost.AudioClip("theme", 100);
			music.loop = true;
			music.volume = 0.8f;
			audio.startingMusic = music;
			audio.musics = new[] { music };
			build();
		});
		return music;
	}

	static Action MusicVolume(float percent, float fade)
	{
		Action action = new Action();
		action.changeMusicVolume = new ActionChangeMusicVolume { set = true, volumePercent = percent, fadeDuration = fade };
		return action;
	}

	[Fact]
	public void MusicPlaysAndItsVolumeFadesDownAndBack()
	{
		AudioSource music = OpenStageWithMusic(() => { });
		Assert.Equal(1, Played("theme"));
		Assert.Equal(0.8f, music.volume, 3);

		// Setting 50 percent with a one-second fade: halfway through, 0.8 has fallen to about 0.6,
		// and at the end it is 0.4.
		Fire(MusicVolume(50, 1));
		Step(28);
		Assert.Equal(0.6f, music.volume, 1);
		Step(40);
		Assert.Equal(0.4f, music.volume, 3);

		Action reset = new Action();
		reset.resetMusicVolume = new ActionResetMusicVolume { set = true, fadeDuration = 1 };
		// Resetting fades back to the theme's own 0.8 over one second.
		Fire(reset);
		Step(70);
		Assert.Equal(0.8f, music.volume, 3);
		// Music volume follows the general volume from the next step: 0.8 × 0.5 = 0.4.
		Settings.Get().generalAudio.volume = 0.5f;
		Step(1);
		Assert.Equal(0.4f, music.volume, 3);
	}

	[Fact]
	public void AnInstantMusicChangeHoldsAndAnAreaFactorComesAndGoes()
	{
		AreaPlayer area = null;
		AudioSource music = OpenStageWithMusic(() =>
		{
			Scenes.Add<AreaManager>("Areas", null);
			area = Scenes.Make("Area", null, 0, 0, 0).AddComponent<AreaPlayer>();
			area.transform.localScale = V3.SetXYZ(2, 4, 2);
			area.checking = false;
			area.commonModifiers.on = true;
			area.commonModifiers.changeMusic.on = true;
			AudioManager.MusicExternalAttributes.Factor factor = area.commonModifiers.changeMusic.attributes.volumeFactor;
			factor.on = true;
			factor.value = 0.5f;
			factor.useFadeOff = true;
			factor.fadeOffSpeed = 1;
		});
		// A zero-length change applies at once. The Fire calls then check that an instant change
		// made through an action also holds over the following steps, and that 100 percent brings
		// 0.8 back.
		AudioManager.ChangeMusicVolume(50, 0, false);
		Assert.Equal(0.4f, music.volume, 3);
		Fire(MusicVolume(50, 0));
		Step(10);
		Assert.Equal(0.4f, music.volume, 3);
		Fire(MusicVolume(100, 0));
		Assert.Equal(0.8f, music.volume, 3);

		// While the area checks, its volume factor 0.5 halves the 0.8 to 0.4. Once it stops,
		// fadeOffSpeed 1 brings the factor back over about one second, passing 0.6 halfway.
		area.checking = true;
		Step(2);
		Assert.Equal(0.4f, music.volume, 3);
		area.checking = false;
		Step(15);
		Assert.Equal(0.6f, music.volume, 1);
		Step(30);
		Assert.Equal(0.8f, music.volume, 3);
	}

	static Sound.Pack Pack(string clip)
	{
		return new Sound.Pack { sounds = new[] { Scenes.SoundPrefab(clip, 0.5f) } };
	}

	[Fact]
	public void SoundGeneratorsPlayOnTheirTimerWithinTheirShape()
	{
		SoundGenerator generator = null;
		OpenStage(() =>
		{
			generator = Scenes.Make("Drips", null, 10, 2, 0).AddComponent<SoundGenerator>();
			// The cube spans half its scale around the centre (10, 2, 0): x 8 to 12, y 1 to 3, z
			// -3 to 3, as the loop below checks.
			generator.transform.localScale = V3.SetXYZ(4, 2, 6);
			generator.type = SoundGenerator.Type.Cube;
			generator.timeToGenerate = new RangeFloat { min = 0.5f, max = 0.5f };
			generator.soundGroups = new[] { new Sound.Group { randomSounds = new[] { Scenes.SoundPrefab("drip", 5) } } };
		});
		int before = Played("drip");
		Step(120);
		// 120 steps are two seconds, and a fixed timer of 0.5 s gives four plays.
		Assert.Equal(4, Played("drip") - before);
		List<Sound> drips = EngineHost.FindAll<Sound>().Where(s => s.name.EndsWith("(Clone)")).ToList();
		Assert.True(drips.Count >= 4);
		foreach (Sound drip in drips)
		{
			Vector3 p = drip.transform.position;
			Assert.InRange(p.x, 8, 12);
			Assert.InRange(p.y, 1, 3);
			Assert.InRange(p.z, -3, 3);
			Assert.Same(SoundsBox.Get().transform, drip.transform.parent);
		}
		// Placing sounds must not move the generator itself.
		Assert.Equal(V3.SetXYZ(10, 2, 0), generator.transform.position);
	}

	[Fact]
	public void ASphereGeneratorDropsItsSoundsWithinItsRadius()
	{
		SoundGenerator generator = null;
		OpenStage(() =>
		{
			generator = Scenes.Make("Echoes", null, 10, 5, 0).AddComponent<SoundGenerator>();
			// The type is left at its default. The sounds must lie within 3 of the centre, half of
			// the largest scale 6, and some must lie beyond 1, which rules out a radius taken from
			// the y or z scale.
			generator.transform.localScale = V3.SetXYZ(6, 2, 2);
			generator.timeToGenerate = new RangeFloat { min = 0.1f, max = 0.1f };
			generator.soundGroups = new[] { new Sound.Group { randomSounds = new[] { Scenes.SoundPrefab("echo", 5) } } };
		});
		Step(60);
		List<float> distances = EngineHost.FindAll<Sound>().Where(s => s.name.EndsWith("(Clone)")).Select(s => Vector3.Distance(s.transform.position, V3.SetXYZ(10, 5, 0))).ToList();
		// A 0.1 s timer over 60 steps gives about ten sounds.
		Assert.True(distances.Count >= 10);
		Assert.All(distances, d => Assert.InRange(d, 0, 3.01f));
		Assert.Contains(distances, d => d > 1);
		Assert.Equal(V3.SetXYZ(10, 5, 0), generator.transform.position);
	}

	[Fact]
	public void PhysicsEffectsSoundWithSpeed()
	{
		Rigidbody box = null;
		OpenStage(() =>
		{
			box = Scenes.Make("Box", null, 2, 0, 3).AddComponent<Rigidbody>();
			PhysicsEffect physics = box.gameObject.AddComponent<PhysicsEffect>();
			PhysicsEffect.Effect effect = new PhysicsEffect.Effect();
			effect.sounds = new[] { Scenes.SoundPrefab("scrape", 5) };
			// Volume and pitch start from these values at the lowest velocity and rise linearly
			// toward 1.
			effect.soundsVolumeWhenVelocityMin = 0.2f;
			effect.soundsPitchWhenVelocityMin = 0.5f;
			physics.effects = new[] { effect };
		});
		Assert.Equal(0, Played("scrape"));
		box.velocity = V3.SetXYZ(6, 0, 0);
		Step(60);
		// The box moving at 6 sounds twice within 60 steps.
		Assert.Equal(2, Played("scrape"));
		Sound scrape = Playing("scrape");
		// Volume and pitch are interpolated by the same fraction f = 0.09 / 0.39: volume is 0.2 +
		// 0.8 × f and pitch is 0.5 + 0.5 × f.
		Assert.Equal(0.2f + 0.8f * 0.09f / 0.39f, scrape.audioSource.volume, 2);
		Assert.Equal(0.5f + 0.5f * 0.09f / 0.39f, scrape.audioSource.pitch, 2);
	}

	[Fact]
	public void ABodyThatStopsFadesItsSoundAndSoundsAgainAtOnceWhenItMoves()
	{
		Rigidbody box = null;
		OpenStage(() =>
		{
			box = Scenes.Make("Box", null, 2, 0, 3).AddComponent<Rigidbody>();
			PhysicsEffect.Effect effect = new PhysicsEffect.Effect();
			effect.sounds = new[] { Scenes.SoundPrefab("scrape", 5) };
			// A soundsDelay of 10 keeps the timer from sounding again by itself during the test,
			// so the second play below must come from the body starting to move again.
			effect.soundsDelay = 10;
			effect.stopLastSoundsWhenVelocityIsLower = true;
			box.gameObject.AddComponent<PhysicsEffect>().effects = new[] { effect };
		});
		box.velocity = V3.SetXYZ(30, 0, 0);
		Step(10);
		Sound scrape = Playing("scrape");
		box.velocity = Vector3.zero;
		// stopLastSoundsWhenVelocityIsLower fades the playing scrape out when the body stops, and
		// within 70 steps it is destroyed.
		Step(70);
		Assert.True(scrape == null);
		box.velocity = V3.SetXYZ(30, 0, 0);
		Step(2);
		// Moving again after the stop plays a new scrape within two steps, despite soundsDelay.
		Assert.Equal(2, Played("scrape"));
	}

	[Fact]
	public void StepsJumpsAndLandingsSoundByTheGroundType()
	{
		OpenStage(() =>
		{
			Environment stone = Scenes.Add<Environment>("Stone", null);
			stone.playerSoundSteps = Pack("step stone");
			stone.playerSoundJump = Pack("jump stone");
			stone.playerSoundLand = Pack("land stone");
			Environment water = Scenes.Add<Environment>("Water", null);
			water.playerSoundSteps = Pack("step water");
			// Stone is the ground at the start; the pool area switches the ground to water while
			// the player is inside it.
			Scenes.Add<EnvironmentManager>("Environments", null).currentEnvironment = stone;
			Scenes.Add<AreaManager>("Areas", null);
			// Centred at z -6 with scale 8, the pool covers z -2 to -10 by half extents; holding S
			// until z < -8 walks well into it.
			AreaPlayer pool = Scenes.Make("Pool", null, 0, 0, -6).AddComponent<AreaPlayer>();
			pool.transform.localScale = V3.SetXYZ(8, 4, 8);
			pool.checking = true;
			pool.commonModifiers.on = true;
			pool.commonModifiers.changeEnvironment.on = true;
			pool.commonModifiers.changeEnvironment.changeTo = water;
		});
		// Walking on stone plays stone steps only.
		Hold(KeyCode.W, 50);
		Assert.True(Played("step stone") > 0);
		Assert.Equal(0, Played("step water"));
		Press(KeyCode.Space);
		Step(150);
		// One jump and one landing on stone within 150 steps.
		Assert.Equal(new[] { 1, 1 }, new[] { Played("jump stone"), Played("land stone") });
		EngineHost.Hold(KeyCode.S);
		Assert.True(StepUntil(() => PlayerController.Get().transform.position.z < -8, 600));
		Assert.True(Played("step water") > 0);
	}
}
