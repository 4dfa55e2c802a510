using UnityEngine;

/// <summary>
/// Plays the game's sound effects. Made once in the Loader scene and kept across scenes; every
/// clip is dropped while sound is off in the settings.
/// </summary>
public class AudioManager : MonoBehaviour {
	
	public static AudioManager Instance;
	
	// Clips that buttons pick by index
	public AudioClip[] audioClips;
	
	private AudioSource source;
	
	void Awake() {
		Instance = this;
		DontDestroyOnLoad(gameObject);
		
		source = GetComponent<AudioSource>();
		if (source == null) {
			source = gameObject.AddComponent<AudioSource>();
		}
	}
	
	void OnDestroy() {
		if (Instance == this) {
			Instance = null;
		}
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
		source.PlayOneShot(clip);
	}
	
	/// <summary>
	/// An index outside audioClips plays nothing.
	/// </summary>
	public void PlayClip(int index) {
		
		if (audioClips != null && index >= 0 && index < audioClips.Length) {
			PlayClip(audioClips[index]);
		}
	}
	
	public void PlayClipAtPoint(AudioClip clip, Vector3 pos) {
		
		if (clip == null || !SoundOn()) {
			return;
		}
		AudioSource.PlayClipAtPoint(clip, pos);
	}
}
