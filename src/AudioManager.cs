using UnityEngine;

/// <summary>
/// Plays the game's sound effects through its AudioSource. Made once in the Loader scene and kept
/// across scenes; every clip is dropped while sound is off in the settings.
/// </summary>
public class AudioManager : MonoBehaviour {
	
	public static AudioManager Instance;
	
	// Clips that buttons pick by index
	public AudioClip[] audioClips;
	
	void Awake() {
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	private bool SoundOn() {
		return GameManager.Instance.gamePrefs.Settings.AudioOn;
	}
	
	/// <summary>
	/// Clips overlap rather than cut each other off. A null clip is ignored, since many inspector
	/// slots may be left empty.
	/// </summary>
	public void PlayClip(AudioClip clip) {
		
		if (clip == null || !SoundOn()) {
			return;
		}
		audio.PlayOneShot(clip);
	}
	
	public void PlayClip(int index) {
		PlayClip(audioClips[index]);
	}
	
	public void PlayClipAtPoint(AudioClip clip, Vector3 pos) {
		
		if (clip == null || !SoundOn()) {
			return;
		}
		AudioSource.PlayClipAtPoint(clip, pos);
	}
}
