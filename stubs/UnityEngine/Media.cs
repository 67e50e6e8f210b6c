// Stand-in for the Unity engine: audio and particle systems; nothing is heard or emitted.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	// Holds what it is given; it plays nothing, so it is never playing.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;

		public bool isPlaying { get { return false; } }

		public void Play() {}

		public void Stop() {}
	}

	// Keeps its play state; no particle is emitted.
	public class ParticleSystem : Component
	{
		public struct MainModule
		{
			private ParticleSystem m_System;

			internal MainModule(ParticleSystem system) { m_System = system; }

			public float duration { get { return m_System.duration; } }
		}

		public float duration = 5f;

		private bool playing;
		private bool paused;

		public MainModule main { get { return new MainModule(this); } }
		public bool isPlaying { get { return playing; } }
		public bool isPaused { get { return paused; } }

		public void Play()
		{
			playing = true;
			paused = false;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
		}

		public void Pause()
		{
			if(playing)
			{
				playing = false;
				paused = true;
			}
		}
	}
}
