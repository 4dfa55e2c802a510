using UnityEngine;

/// <summary>
/// The music player on the GameMusic object, made in the Loader scene and kept across scenes.
/// Each scene's GameMusicManagerScript hands it that scene's track. With music off the track still
/// plays, muted, so turning music on brings it in where it is.
/// </summary>
public class GameMusicScript : MonoBehaviour {
	
	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
	
	public void ChangeAudioTrack(AudioClip clip) {
		
		audio.clip = clip;
		audio.mute = !GameManager.Instance.gamePrefs.Settings.MusicOn;
		audio.Play();
	}
}
