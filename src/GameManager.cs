using UnityEngine;
using System.IO;

/// <summary>
/// Game-wide state that lives for the whole run: made on first use, not a component, so it
/// survives scene loads without DontDestroyOnLoad. The saved part is gamePrefs; the rest is reset
/// on every start.
/// </summary>
public class GameManager {
	
	private const string PrefsFileName = "gameprefs.dat";
	
	// Seconds between two interstitials
	public const float AdInterval = 120f;
	
	private static GameManager instance;
	
	public static GameManager Instance {
		get {
			if (instance == null) {
				instance = new GameManager();
			}
			return instance;
		}
	}
	
	public bool loaderLoaded;
	/// <summary>
	/// The scene that sent the player through the Loader; empty when the game started there.
	/// </summary>
	public string skeneName = string.Empty;
	public int selectedLevel;
	public int rateGameShown;
	public float adStartTime;
	
	public GamePrefs gamePrefs;
	
	// The store's public key for verifying purchases. None is shipped here, so it stays empty.
	private string storeKey = string.Empty;
	
	/* ---------------------------------------------------------- */
	
	private GameManager() {
		Load();
	}
	
	private string PrefsPath() {
		return Path.Combine(Application.persistentDataPath, PrefsFileName);
	}
	
	/// <summary>
	/// A missing save file gives a new player.
	/// </summary>
	private void Load() {
		gamePrefs = EasySerializer.DeserializeObjectFromFile(PrefsPath()) as GamePrefs ?? new GamePrefs();
	}
	
	public void Save() {
		EasySerializer.SerializeObjectToFile(gamePrefs, PrefsPath());
	}
	
	/// <summary>
	/// Flips the setting and mutes or unmutes the music source at once; the setting is saved by
	/// the caller.
	/// </summary>
	public void ToggleMusic() {
		
		gamePrefs.Settings.MusicOn = !gamePrefs.Settings.MusicOn;
		
		GameObject goMusic = GameObject.Find("GameMusic");
		if (goMusic != null) {
			
			AudioSource source = goMusic.GetComponent<AudioSource>();
			if (source != null) {
				source.mute = !gamePrefs.Settings.MusicOn;
			}
		}
	}
	
	/// <summary>
	/// Hides the ads now; the ad-free flag itself is set by the purchase handlers.
	/// </summary>
	public void DisableAds() {
		MelbeVik.AdManager.PermanentlyDisableAds();
	}
	
	public string Key() {
		return storeKey;
	}
	
	/// <summary>
	/// True once AdInterval seconds have passed since the last interstitial. AdManager sets
	/// adStartTime that far back when it wakes, so the first one may show at once.
	/// </summary>
	public bool CanShowChartBoostAd(float time) {
		return time - adStartTime >= AdInterval;
	}
}
