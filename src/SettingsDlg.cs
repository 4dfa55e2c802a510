/*
 * Keeps a settings dialog's music, sound and ad-free buttons in line with the GameManager
 * preferences. Child objects are looked up by path under this transform, and each enable refreshes
 * the labels and Disable overlays. Update hides the ad-free button once the player becomes
 * ad-free.
 */
using UnityEngine;

public class SettingsDlg : MonoBehaviour {

	GameObject goMusicsDisable;
	GameObject goAudioDisable;
	TextMesh tmMusics;
	TextMesh tmAudio;

		
		GameObject goAdFree;
		
	// Use this for initialization
	
	void Awake()
	{
		SetVariables();
	}
	
	void SetVariables ()
	{
		// Every path must exist under this transform for the lookups to succeed.
		goMusicsDisable = transform.FindChild("Dlg/MusicsBtn/Disable").gameObject;
		goAudioDisable = transform.FindChild("Dlg/AudioBtn/Disable").gameObject;
		tmMusics = transform.FindChild("Dlg/MusicsBtn/Txt").gameObject.GetComponent<TextMesh> ();
		tmAudio = transform.FindChild("Dlg/AudioBtn/Txt").gameObject.GetComponent<TextMesh> ();
		goAdFree = transform.FindChild("Dlg/AdFreeBtn").gameObject;
	}
	
	GameManager gm;
	void OnEnable(){
		gm = GameManager.Instance;
		
		// Repeats the lookups when the cached references are empty.
		if (goMusicsDisable == null)
		{
			SetVariables();
		}
		SetMusicButton();
		SetAudioButton();

		if (GameManager.Instance.gamePrefs.Player.AdFree) {
			goAdFree.SetActive(false);
		}
		else {
			goAdFree.SetActive(true);
		}

	}
	void Update ()
	{
		// This only hides the button, never shows it, so an ad-free change made while the dialog
		// is open takes effect at once.
		if (gm.gamePrefs.Player.AdFree && goAdFree.activeSelf) {
			goAdFree.SetActive(false);			

		}
	}
	
	
	/// <summary>
	/// Reads the current MusicOn value, so calling it after that setting changes refreshes the
	/// label and overlay.
	/// </summary>
	public void SetMusicButton() {
		if (GameManager.Instance.gamePrefs.Settings.MusicOn) {
			goMusicsDisable.SetActive(false);
			tmMusics.text = "Music On";
		}
		else {
			goMusicsDisable.SetActive(true);
			tmMusics.text = "Music Off";
		}
	}
	
	public void SetAudioButton() {
		if (GameManager.Instance.gamePrefs.Settings.AudioOn) {
			goAudioDisable.SetActive(false);
			tmAudio.text = "Sounds On";
		}
		else {
			goAudioDisable.SetActive(true);
			tmAudio.text = "Sounds Off";
		}
	}
}
