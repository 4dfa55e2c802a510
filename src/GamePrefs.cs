using System;

/// <summary>
/// Everything GameManager saves, written whole with EasySerializer. Plain fields only, no engine
/// types, so BinaryFormatter can write it.
/// </summary>
[Serializable]
public class GamePrefs {
	
	public PlayerData Player = new PlayerData();
	public SettingsData Settings = new SettingsData();
}
