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
		EngineHost.RegisterScene(Scenes.Stage, () => { Scenes.BuildStage(); build(); });
		EngineHost.LoadScene(Scenes.Stage);
		Step(90);
		Assert.True(LevelManager.Get().InIdleState());
	}

	/// <summary>Runs the action as a level designer's trigger at the player would.</summary>
	static void Fire(Action action)
	{
		Vector3 at = PlayerController.Get().transform.position;
		Scenes.Trigger("Fire", GameController.GetDynamicWorld().transform, at.x, at.z, 2, action);
		Step(2);
	}

	static Action Drop(Sound sound, Transform location)
	{
		Action action = new Action();
		action.dropSounds = new[] { new ActionDropSound { sound = sound, location = location } };
		return action;
	}

	static Sound Playing(string clip)
	{
		return EngineHost.FindAll<Sound>().Single(s => s.audioSource.clip.name == clip && s.name.EndsWith("(Clone)"));
	}

	static int Played(string clip)
	{
		return EngineHost.Events.Count(e => e == "play " + clip);
	}

	static Sound.ListeningLayerFilter Layer(AudioManager.ListeningLayer layer, bool kill, float volume)
	{
		return new Sound.ListeningLayerFilter { layers = new[] { layer }, kill = kill, volumeFactor = volume };
	}

	[Fact]
	public void SoundsDropAtAPlaceUnderTheSoundsBoxAndStopWithAFade()
	{
		OpenStage(() => { });
		Sound bell = Scenes.SoundPrefab("bell", 5);
		bell.volumeMin = 0.4f;
		bell.volumeMax = 0.6f;
		bell.pitchMin = 0.8f;
		bell.pitchMax = 1.2f;
		Fire(Drop(bell, Scenes.Make("Place", null, 3, 1, 4).transform));
		Assert.Equal(1, Played("bell"));
		Sound played = Playing("bell");
		Assert.Same(SoundsBox.Get().transform, played.transform.parent);
		Assert.Equal(V3.SetXYZ(3, 1, 4), played.transform.position);
		float volume = played.audioSource.volume;
		Assert.InRange(volume, 0.4f, 0.6f);
		Assert.InRange(played.audioSource.pitch, 0.8f, 1.2f);

		Action stop = new Action();
		stop.stopSounds = new[] { new ActionStopSound { sound = played, useSpecificFadeDuration = true, specificFadeDuration = 1 } };
		Fire(stop);
		Step(28);
		Assert.InRange(played.audioSource.volume, volume * 0.4f, volume * 0.6f);
		Step(40);
		Assert.True(played == null);
	}

	[Fact]
	public void TheClipFollowsTheLanguageAndListeningLayersLowerOrMuteSounds()
	{
		OpenStage(() => { });
		Settings.Get().language = Language.Spanish;
		Settings.Get().generalAudio.volume = 0.5f;
		Sound voice = Scenes.SoundPrefab("voice", 5);
		voice.changeAudioFromLanguage = new[] { new Sound.ChangeAudioFromLanguage { language = Language.Spanish, audioClip = EngineHost.AudioClip("voz", 5) } };
		voice.layerFilters = new[] { Layer(AudioManager.ListeningLayer.Cave01, true, 1), Layer(AudioManager.ListeningLayer.Cave02, false, 0.5f) };
		Fire(Drop(voice, null));
		Assert.Equal(new[] { 0, 1 }, new[] { Played("voice"), Played("voz") });
		Sound played = Playing("voz");
		Assert.Equal(0.5f, played.audioSource.volume, 3);

		Action layer = new Action();
		layer.changeAudioListeningLayer = new ActionChangeAudioListeningLayer { set = true, layer = AudioManager.ListeningLayer.Cave02 };
		Fire(layer);
		Assert.Equal(0.25f, played.audioSource.volume, 3);
		layer.changeAudioListeningLayer.layer = AudioManager.ListeningLayer.Cave01;
		Fire(layer);
		Assert.True(played == null);
	}

	/// <summary>The stage with a looping theme at volume 0.8 as its starting music.</summary>
	static AudioSource OpenStageWithMusic(System.Action build)
	{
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

		Fire(MusicVolume(50, 1));
		Step(28);
		Assert.Equal(0.6f, music.volume, 1);
		Step(40);
		Assert.Equal(0.4f, music.volume, 3);

		Action reset = new Action();
		reset.resetMusicVolume = new ActionResetMusicVolume { set = true, fadeDuration = 1 };
		Fire(reset);
		Step(70);
		Assert.Equal(0.8f, music.volume, 3);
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
		Fire(MusicVolume(50, 0));
		Step(10);
		Assert.Equal(0.4f, music.volume, 3);
		Fire(MusicVolume(100, 0));

		area.checking = true;
		Step(2);
		Assert.Equal(0.4f, music.volume, 3);
		area.checking = false;
		Step(15);
		Assert.Equal(0.6f, music.volume, 1);
		Step(30);
		Assert.Equal(0.8f, music.volume, 3);
	}
}
