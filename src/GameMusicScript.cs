using UnityEngine;

/// <summary>
/// The music player on the GameMusic object, made in the Loader scene and kept across scenes.
/// Each scene's GameMusicManagerScript hands it that scene's track. With music off the track still
/// plays, muted, so turning music on brings it in where it is.
/// </summary>
public class GameMusicScript : MonoBehaviour {
	
	private AudioSource source;
	
	void Awake() {
		DontDestroyOnLoad(gameObject);
		GetSource();
	}
	
	// Scenes may hand over a track before this object has woken
	private void GetSource() {
		
		if (source == null) {
			source = GetComponent<AudioSource>();
			if (source == null) {
				source = gameObject.AddComponent<AudioSource>();
			}
		}
	}
	
	public void ChangeAudioTrack(AudioClip clip) {
		
		GetSource();
		source.clip = clip;
		source.mute = !GameManager.Instance.gamePrefs.Settings.MusicOn;
		source.Play();
	}
}
