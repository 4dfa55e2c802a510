// Stand-in for Unity's engine: audio clips and sources; each sound played prints "Sound: <clip name>".
using System;

namespace UnityEngine
{
	/// <summary>A named clip; the host makes them with new AudioClip { name = ... }.</summary>
	public class AudioClip : Object { }

	/// <summary>Nothing is heard: a source counts as playing once it has played.</summary>
	public class AudioSource : Behaviour
	{
		[NonSerialized] bool playing;

		public AudioClip clip { get; set; }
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
			if (!mute) Print(clip);
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip == null) Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
			else if (isActiveAndEnabled && !mute) Print(clip);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			if (clip != null) Print(clip);
		}

		static void Print(AudioClip clip) => Console.WriteLine("Sound: " + clip.name);
	}
}
