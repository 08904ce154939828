using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.SoundManager;
using Zenmetor.SoundManager.Internals;

namespace Game.Tests
{
	public class SoundTests
	{
		const float ClipLength = 0.5f;

		/// <summary>
		/// The shipped sound data through the game's own loader, with what the engine's import would add: no audio file
		/// exists here, so each sound gets a clip of ClipLength seconds, and it plays from the configuration's shared
		/// "Default" pool, whose sources the test can watch.
		/// </summary>
		class ClippedSounds : IResourceLoader
		{
			readonly ResourceLoader _shipped = new ResourceLoader();

			public UnityEngine.Object Load(string path)
			{
				return Load(path, null);
			}

			public UnityEngine.Object Load(string path, Type type)
			{
				if (type == typeof(AudioClip))
				{
					return new AudioClip { length = ClipLength };
				}
				UnityEngine.Object asset = _shipped.Load(path, type);
				SampleEffectConfiguration effect = asset as SampleEffectConfiguration;
				if (effect != null && effect.clip.clips.Count == 0)
				{
					effect.clip.clips.Add(new AudioClipWrapper { assetPath = "Assets/Resources/Sounds/Test.wav" });
					effect.concurrencySettings.useUniquePool = false;
				}
				return asset;
			}
		}

		class Owner : IAudioSourceOwner
		{
			public Owner(AudioType type, DuckingType duckingType)
			{
				this.type = type;
				this.duckingType = duckingType;
			}

			public AudioType type { get; private set; }
			public DuckingType duckingType { get; private set; }
			public int revoked;

			public void OnAudioSourceRevoked()
			{
				revoked++;
			}
		}

		static ISoundManagerInternal Internal
		{
			get { return (ISoundManagerInternal)SoundManager.Instance; }
		}

		static AudioSourcePool DefaultPool
		{
			get { return (AudioSourcePool)Internal.GetSharedAudioSourcePool("Default"); }
		}

		/// <summary>
		/// The sound manager of an earlier test or boot outlives the engine's reset (nothing shuts it down at quit, and
		/// its update pump stays behind as a static): it is shut down before a new one starts.
		/// </summary>
		static void StartSounds()
		{
			if (SoundManager.Instance != null)
			{
				SoundManager.Shutdown();
			}
			TestGame.Reset();
			SoundManager.Init(new ClippedSounds());
		}

		/// <summary>The sound manager is left behind as a booted game leaves it, for the tests that boot after.</summary>
		static void StopSounds()
		{
			TestGame.Quit();
		}

		static void RunFor(float seconds)
		{
			for (int i = 0; i < Mathf.CeilToInt(seconds * 30f); i++)
			{
				EngineHost.RunFrame();
			}
		}

		/// <summary>A source of the shared pool for the owner, playing a clip of the given length.</summary>
		static AudioSourceWrapper Play(Owner owner, float clipLength, float volume)
		{
			AudioSourceWrapper source = (AudioSourceWrapper)DefaultPool.GetNextAudioSource(owner);
			source.clip = new AudioClip { length = clipLength };
			source.volume = volume;
			source.Play(0f);
			return source;
		}

		[Fact]
		public void ShippedConfigGivesAnEffectForAConfiguredIdThatPlaysForItsClipLength()
		{
			StartSounds();
			try
			{
				Assert.Null(SoundManager.Instance.GetEffect("no_such_sound"));

				using (ISoundEffect explosion = SoundManager.Instance.GetEffect("explosion"))
				{
					explosion.Play(new Vector3(1f, 2f, 3f));
				}

				// Disposing the effect lets the sound already playing go on.
				AudioSourceWrapper source = DefaultPool.Cast<AudioSourceWrapper>().Single(s => s.isPlaying);
				Assert.Equal(new Vector3(1f, 2f, 3f), source.position);
				RunFor(ClipLength - 0.1f);
				Assert.True(source.isPlaying);
				RunFor(0.2f);
				Assert.False(source.isPlaying);
			}
			finally
			{
				StopSounds();
			}
		}

		[Fact]
		public void MusicAndSoundVolumesScaleTheirSourcesOnTheNextUpdateAndDuckingLowersOnlyTheMusic()
		{
			StartSounds();
			try
			{
				AudioSourceWrapper music = Play(new Owner(AudioType.Music, DuckingType.Music), 60f, 0.8f);
				AudioSourceWrapper shot = Play(new Owner(AudioType.Sounds, DuckingType.None), 60f, 1f);
				Assert.Equal(0.8f, music.outputVolume, 3);

				SoundManager.Instance.VolumeMusic = 0.5f;
				SoundManager.Instance.VolumeSounds = 0.25f;
				Assert.Equal(0.8f, music.outputVolume, 3);
				EngineHost.RunFrame();
				Assert.Equal(0.4f, music.outputVolume, 3);
				Assert.Equal(0.25f, shot.outputVolume, 3);

				// The shipped ducking: music at 0.5 within 0.3 s, back 0.5 s after the last ducking sound, over 1 s.
				AudioSourceWrapper voice = Play(new Owner(AudioType.Sounds, DuckingType.Ducking), ClipLength, 1f);
				voice.InvokeDucking();
				RunFor(0.4f);
				Assert.Equal(0.2f, music.outputVolume, 3);
				Assert.Equal(0.25f, shot.outputVolume, 3);

				RunFor(ClipLength + 0.5f);
				Assert.False(voice.isPlaying);
				Assert.True(music.outputVolume < 0.4f);
				RunFor(1.2f);
				Assert.Equal(0.4f, music.outputVolume, 3);
			}
			finally
			{
				StopSounds();
			}
		}

		[Fact]
		public void PausedSourcesOfATypeResumeWhereTheyWereAndStillPlayTheirClipLength()
		{
			StartSounds();
			try
			{
				AudioSourceWrapper music = Play(new Owner(AudioType.Music, DuckingType.Music), 60f, 1f);
				AudioSourceWrapper shot = Play(new Owner(AudioType.Sounds, DuckingType.None), 1f, 1f);
				RunFor(0.5f);

				SoundManager.Instance.PauseSoundSystem(0f, AudioType.Sounds);
				Assert.False(shot.isPlaying);
				Assert.True(music.isPlaying);

				// Paused, the source stays its owner's and its clip's time stands still.
				RunFor(2f);
				Assert.True(shot.isUsed);
				SoundManager.Instance.ResumeSoundSystem();
				Assert.True(shot.isPlaying);
				RunFor(0.4f);
				Assert.True(shot.isPlaying);
				RunFor(0.2f);
				Assert.False(shot.isPlaying);

				// A pause with a fade lowers the volume first and pauses when the fade ends.
				SoundManager.Instance.PauseSoundSystem(0.5f);
				RunFor(0.25f);
				Assert.True(music.isPlaying);
				Assert.InRange(music.outputVolume, 0.3f, 0.7f);
				RunFor(0.35f);
				Assert.False(music.isPlaying);
			}
			finally
			{
				StopSounds();
			}
		}

		[Fact]
		public void ABusySourceIsTakenFromItsOldOwnerWhoIsToldOnlyWherePlaysMayBeInterrupted()
		{
			StartSounds();
			try
			{
				// The shared pool (8 sources) gives the one handed out longest ago when all are busy.
				Owner first = new Owner(AudioType.Sounds, DuckingType.None);
				List<AudioSourceWrapper> taken = new List<AudioSourceWrapper>();
				for (int i = 0; i < 8; i++)
				{
					taken.Add(Play(first, 60f, 1f));
				}
				Owner second = new Owner(AudioType.Sounds, DuckingType.None);
				AudioSourceWrapper stolen = Play(second, 60f, 1f);
				Assert.Same(taken[0], stolen);
				Assert.Same(second, stolen.owner);
				Assert.Equal(1, first.revoked);
				Assert.True(taken.Skip(1).All(s => s.isPlaying && s.owner == first));

				// A pool that may not interrupt has no source to give until one stops.
				IAudioSourcePoolConfigurable single = Internal.GetUniqueAudioSourcePool(1, false, "single");
				IAudioSourceWrapper busy = single.GetNextAudioSource(first);
				busy.clip = new AudioClip { length = ClipLength };
				busy.Play(0f);
				Assert.Null(single.GetNextAudioSource(second));
				RunFor(ClipLength + 0.1f);
				Assert.Same(busy, single.GetNextAudioSource(second));
				Assert.Equal(1, first.revoked);

				Exception unknown = Assert.ThrowsAny<Exception>(() => Internal.GetSharedAudioSourcePool("Music"));
				Assert.Equal("Shared Pool Music does not exist", unknown.Message);
			}
			finally
			{
				StopSounds();
			}
		}
	}
}
