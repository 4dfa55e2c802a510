// Stand-in for Unity's engine: audio clips and sources; each sound played prints "Sound: <clip name>".
using System;

namespace UnityEngine
{
	/// <summary>A named clip; the host makes them with new AudioClip { name = ... }.</summary>
	public class AudioClip : Object { }

	/// <summary>Nothing is heard: a sound played counts as playing until stopped.</summary>
	public class AudioSource : Behaviour
	{
		[NonSerialized] bool playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool isPlaying => playing;

		/// <summary>Plays the clip (printed unless muted); a disabled source stays silent, as in Unity.</summary>
		public void Play()
		{
			if (clip == null) return;
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			playing = true;
			Report(clip, mute);
		}

		public void Stop() => playing = false;

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
			if (isActiveAndEnabled) Report(clip, mute);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
		{
			if (clip != null) Report(clip, false);
		}

		static void Report(AudioClip clip, bool muted)
		{
			if (!muted) Console.WriteLine("Sound: " + clip.name);
		}
	}
}
