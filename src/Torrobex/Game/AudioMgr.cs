using System.Collections;
using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// Plays the game's sounds through its own AudioSources: one for the background music, one for
	/// the ambient loop, one for stings and a few for effects, taken in turn. Made on first use and
	/// kept across scene loads.
	/// </summary>
	public class AudioMgr : MonoBehaviour
	{
		const int sfxSourceCount = 8;

		static AudioMgr instance;

		AudioSource bgmSource;
		AudioSource loopSource;
		AudioSource stingSource;
		AudioSource[] sfxSources;
		int nextSfx;

		BGMParts currentMusic;
		Coroutine musicCR;

		public static AudioMgr Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("AudioMgr");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<AudioMgr>();
				}
				return instance;
			}
		}

		void Awake()
		{
			bgmSource = CreateSource("BGM");
			loopSource = CreateSource("Loop");
			stingSource = CreateSource("Sting");
			sfxSources = new AudioSource[sfxSourceCount];
			for (int i = 0; i < sfxSourceCount; i++)
			{
				sfxSources[i] = CreateSource("SFX" + i);
			}
		}

		AudioSource CreateSource(string sourceName)
		{
			GameObject go = new GameObject(sourceName);
			go.transform.SetParent(transform, false);
			return go.AddComponent<AudioSource>();
		}

		//_____________________________________________________________________________________________
		public void PlaySFX(InfoClip info)
		{
			if (info == null)
				return;

			Play(NextSfxSource(), info.clip, info.volume, info.pitch, false);
		}

		public void PlaySFX(AudioClip clip)
		{
			Play(NextSfxSource(), clip, 1f, 1f, false);
		}

		/// <summary>
		/// The volume is scaled by volumeScale. With skipIfPlaying the sound is not started again
		/// while the same clip still sounds, so many calls at once give one sound.
		/// </summary>
		public void PlaySFX(InfoClip info, float volumeScale, bool skipIfPlaying)
		{
			if (info == null || info.clip == null)
				return;

			if (skipIfPlaying)
			{
				foreach (AudioSource source in sfxSources)
				{
					if (source.isPlaying && source.clip == info.clip)
						return;
				}
			}

			Play(NextSfxSource(), info.clip, info.volume * volumeScale, info.pitch, false);
		}

		/// <summary>
		/// Plays from a point of the world, at the given pitch.
		/// </summary>
		public void PlaySFX(InfoClip info, Vector3 position, float pitch)
		{
			if (info == null)
				return;

			AudioSource source = NextSfxSource();
			source.transform.position = position;
			Play(source, info.clip, info.volume, info.pitch * pitch, false);
		}

		/// <summary>
		/// Replaces the ambient loop.
		/// </summary>
		public void PlaySFXLoop(AudioClip clip)
		{
			Play(loopSource, clip, 1f, 1f, true);
		}

		public void PlaySting(AudioClip clip)
		{
			Play(stingSource, clip, 1f, 1f, false);
		}

		/// <summary>
		/// Starts the music unless it is already the one playing: its intro, then its repeating
		/// part, which loops when loop is set.
		/// </summary>
		public void SetBGMusic(BGMParts music, bool loop)
		{
			if (music == currentMusic)
				return;

			currentMusic = music;
			if (musicCR != null)
				StopCoroutine(musicCR);
			bgmSource.Stop();

			if (music != null)
				musicCR = StartCoroutine(MusicCR(music, loop));
		}

		//_____________________________________________________________________________________________
		IEnumerator MusicCR(BGMParts music, bool loop)
		{
			if (music.intro != null)
			{
				Play(bgmSource, music.intro, music.volume, 1f, false);
				while (bgmSource.isPlaying)
				{
					yield return null;
				}
			}

			if (music.loop != null)
				Play(bgmSource, music.loop, music.volume, 1f, loop);
			musicCR = null;
		}

		AudioSource NextSfxSource()
		{
			AudioSource source = sfxSources[nextSfx];
			nextSfx = (nextSfx + 1) % sfxSources.Length;
			return source;
		}

		static void Play(AudioSource source, AudioClip clip, float volume, float pitch, bool loop)
		{
			if (clip == null)
				return;

			source.clip = clip;
			source.volume = volume;
			source.pitch = pitch;
			source.loop = loop;
			source.Play();
		}
	}
}
