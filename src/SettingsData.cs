using System;

/// <summary>
/// Sound settings kept in the save; both start on.
/// </summary>
[Serializable]
public class SettingsData {
	
	public bool MusicOn = true;
	public bool AudioOn = true;
	
	/// <summary>
	/// AudioManager reads the flag on every clip, so nothing else needs telling.
	/// </summary>
	public void ToggleAudio() {
		AudioOn = !AudioOn;
	}
}
