/*
 * Drives a scene's touch GUI: a single touch is tested against 2D colliders on uiLayerMask, and a
 * button released where it was pressed is dispatched by its GameObject name to OnButtonPressed.
 * Start builds the table of the scene's dialogs from goDialogs, fixing each dialog's depth and a
 * back-key close order. The open, close and lookup helpers all read that table, so none of them
 * may run before Start. Subclasses override the input hooks and the button handler and pass on
 * whatever they do not handle. Progress is saved on settings exit, life purchases, rating choices,
 * pause and quit.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIBase : MonoBehaviour {
	
	public Camera guiCamera;
	public LayerMask uiLayerMask;
	
	protected bool buttonHit;
	
	public Vector3 btnPressScale = new Vector3(0.98f, 0.98f, 0.98f);
	/// <summary>
	/// Holds the button pressed at touch-down, shown at btnPressScale until release. buttonHit is
	/// set only alongside it, and CheckButtonUp does nothing unless buttonHit is set.
	/// </summary>
	protected GameObject goS;
	
	public AudioClip btnAudio;
	public GameObject[] goDialogs;
	
	// Track settings changes
	private bool _modifiedSettings;
	
	// Scene dialogs
	Dictionary<GUISettings.DialogId, GameObject> sceneDialogs;
	/// <summary>
	/// Holds closable dialogs in ascending z order and is built once in InitSceneDialogs next to
	/// the id table above. CheckDialogClose scans it from the front, so among active dialogs the
	/// one with the lowest z is handled first.
	/// </summary>
	List<GameObject> sceneDialogsCloseOrder;
	
	/* ---------------------------------------------------------- */
	
	protected virtual void Awake() {
		Application.targetFrameRate = -1; // FPS limit
	}
	
	protected virtual void OnDestroy() {
		
		if (sceneDialogs != null) {
			sceneDialogs.Clear();
		}
	}
	
	protected virtual void Start() {
		// Builds the dialog table. A subclass that opens dialogs in its own Start must call
		// base.Start first, as GUIMap does.
		InitSceneDialogs();
	}
	
	protected virtual void Update() {
		
		// Only a lone touch is handled: with two or more fingers down nothing is reported, and
		// phases other than Began, Ended and Moved are ignored.
		if (Input.touchCount == 1) {
			
		    Touch t = Input.GetTouch(0);
			
		    if (t.phase == TouchPhase.Began) {
		        CheckButtonDown(t.position);
			}
		    else if (t.phase == TouchPhase.Ended) {
				CheckButtonUp(t.position);
			}
		    else if (t.phase == TouchPhase.Moved) {
				InputMoved(t.position);
		    }
		}
	}
	
	protected virtual void InputMoved(Vector3 pos) {
		
	}
	
	/// <summary>
	/// Returns true when the touch hit a UI collider tagged BtnBlocker or UIButton, so overrides
	/// can skip their own hit tests. A blocker swallows the touch without arming anything. A
	/// UIButton is stored in goS, shrunk and armed for release, and any other tag gives false.
	/// </summary>
	protected virtual bool CheckButtonDown(Vector3 pos) {
		buttonHit = false;
		goS = null;
			
		// Check GUI first
		Vector3 scrPoint = guiCamera.ScreenToWorldPoint(pos);
		Collider2D col = Physics2D.OverlapPoint(scrPoint, uiLayerMask);
		
		if (col != null) {

			if (col.tag == "BtnBlocker") {
				return true;				
			}

			if (col.tag == "UIButton") {
				
				goS = col.transform.gameObject;
				if (goS != null) {
					buttonHit = true;
					goS.transform.localScale = btnPressScale;

					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// A button fires only if the release point still overlaps the same collider that was pressed.
	/// Its scale is reset and goS cleared either way, so dragging off a button cancels it.
	/// </summary>
	protected virtual void CheckButtonUp(Vector3 pos) {
		
		if (buttonHit) {
			
			// Check button
			Vector3 scrPoint = guiCamera.ScreenToWorldPoint(pos);
			
			buttonHit = false;
			
			if (goS != null) {
				
				Collider2D col = Physics2D.OverlapPoint(scrPoint, uiLayerMask);
				
				if (col != null && goS == col.transform.gameObject) {
					
					// Check button
					if (goS != null) {
						AudioManager.Instance.PlayClip(btnAudio);
						OnButtonPressed(goS.name);
					}
				}
				
				goS.transform.localScale = Vector3.one;
				goS = null;
			}
		}
	}
	
	/// <summary>
	/// Returns null for ids not registered in InitSceneDialogs. Several cases below use the result
	/// unchecked, so those dialogs must be in goDialogs.
	/// </summary>
	protected GameObject GetDialog(GUISettings.DialogId id) {
		
		if (sceneDialogs.ContainsKey(id)) {
			return sceneDialogs[id];
		}
		return null;
	}
	
	protected GameObject FindDialog(string name) {
		
		for (int q = 0; q < goDialogs.Length; q++) {
			if (goDialogs[q].name == name) {
				return goDialogs[q];
			}
		}
		
		return GameObject.Find(name);
	}
	
	protected void OpenDialog(GUISettings.DialogId id) {
		
		if (sceneDialogs.ContainsKey(id)) {
			
			// Show the dialog
			sceneDialogs[id].SetActive(true);
		}
		else {
			Debug.LogWarning("OpenDialog NEW cannot find " + id);
		}
	}
	
	/// <summary>
	/// Does nothing if the dialog is already hidden. When the dialog has a DialogSlide, hiding is
	/// left to its SlideOut; otherwise the dialog is deactivated at once.
	/// </summary>
	protected void CloseDialog(GUISettings.DialogId id) {
		
		if (sceneDialogs.ContainsKey(id)) {
			
			// Hide the dialog
			if (sceneDialogs[id].activeSelf) {
				
				DialogSlide ds = sceneDialogs[id].GetComponent<DialogSlide>();
				if (ds != null) {
					ds.SlideOut();
				}
				else {
					sceneDialogs[id].SetActive(false);
				}
			}
		}
		else {
			Debug.LogWarning("CloseDialog NEW cannot find " + id);
		}
	}
	
	/// <summary>
	/// Handlers are chosen by the pressed GameObject's name, so renaming a button in the scene
	/// disconnects it, and names with no case are ignored. Subclasses handle their own names first.
	/// </summary>
	protected virtual void OnButtonPressed(string name)
	{
		switch (name)
		{
		case "SettingsBtn":
			OpenDialog(GUISettings.DialogId.Settings);
			break;
		case "SettingsExitBtn":
			
			CloseDialog(GUISettings.DialogId.Settings);
			
			// Check if game should be saved
			if (_modifiedSettings) {
				_modifiedSettings = false;
				GameManager.Instance.Save();
			}
			break;
		case "MusicsBtn":
			
			// Toggles only mark the settings as changed, so a single save happens on
			// SettingsExitBtn however many toggles were made.
			_modifiedSettings = true;
			GameManager.Instance.ToggleMusic();
			
			GameObject go = GetDialog(GUISettings.DialogId.Settings);
			go.GetComponent<SettingsDlg>().SetMusicButton();
			break;	
		case "AudioBtn":
			
			_modifiedSettings = true;
			GameManager.Instance.gamePrefs.Settings.ToggleAudio();
			
			go = GetDialog(GUISettings.DialogId.Settings);
			go.GetComponent<SettingsDlg>().SetAudioButton();
			break;	
		case "LivePlusBtn":			
			OpenDialog(GUISettings.DialogId.BuyLives);
			break;
		case "DiamondPlusBtn":			
			OpenDialog(GUISettings.DialogId.BuyDiamonds);
			break;
		case "BuyDiamondExitBtn":			
			CloseDialog(GUISettings.DialogId.BuyDiamonds);
			break;
		case "BuyLivesBtn":			
			
			// Check diamonds
			int d = GameManager.Instance.gamePrefs.Player.Diamonds;
			// A life costs 11 diamonds. With 15 diamonds, 11 are taken, one life is added, the
			// game is saved and the dialog slides out; with 10, the diamond shop opens instead.
			if (d >= 11) {
				GameManager.Instance.gamePrefs.Player.DecreaseDiamonds(11);
				GameManager.Instance.gamePrefs.Player.IncreaseLives(1);
				GameManager.Instance.Save();
				
				GameObject goDlg = FindDialog("BuyLivesDlg");
				if (goDlg != null) {
					goDlg.GetComponent<DialogSlide>().SlideOut();
				}
			}
			else {
				OpenDialog(GUISettings.DialogId.BuyDiamonds);
			}
			
			break;
		case "BuyLivesExitBtn":			
			CloseDialog(GUISettings.DialogId.BuyLives);
			break;
		case "LevelIntroExitBtn":			
			CloseDialog(GUISettings.DialogId.LevelIntro);
			break;
		case "BuyDiamondsContinueBtn":			
			CloseDialog(GUISettings.DialogId.BuyDiamonds);
			break;
		// Each diamond tier and the ad-free button only start an in-app purchase for a fixed
		// product id. Nothing is granted here, since the outcome arrives outside this method.
		case "BuyDiamondsTier1Btn":			
			
			// In-App
			OnePF.OpenIAB.purchaseProduct("sku_diamonds_tier1", string.Empty);
			break;
		case "BuyDiamondsTier2Btn":			
			
			// In-App
			OnePF.OpenIAB.purchaseProduct("sku_diamonds_tier2", string.Empty);
			break;
		case "BuyDiamondsTier3Btn":			
			
			// In-App
			OnePF.OpenIAB.purchaseProduct("sku_diamonds_tier3", string.Empty);
			break;
		case "BuyDiamondsTier4Btn":			
			
			// In-App
			OnePF.OpenIAB.purchaseProduct("sku_diamonds_tier4", string.Empty);
			break;
		case "MoreGameBtn":
			Application.OpenURL("market://search?q=ixdano");
			break;
		case "CreditsBtn":			
			OpenDialog(GUISettings.DialogId.Credits);
			break;
		case "CreditsExitBtn":			
			CloseDialog(GUISettings.DialogId.Credits);
			break;
		case "LandOfPeaceBtn":
			Application.OpenURL("http://www.playonloop.com/2011-music-loops/land-of-peace/");
			break;
		case "CCByLicenseBtn":
			Application.OpenURL("https://creativecommons.org/licenses/by/3.0/");
			break;
		case "PlayOnLoopBtn":
			Application.OpenURL("http://www.playonloop.com/");
			break;
		case "FBConnectBtn":
			FBManager.Connect(GetDialog(GUISettings.DialogId.Facebook));
			break;
		case "FacebookDisconnectBtn":			
			FBManager.LogOut(GetDialog(GUISettings.DialogId.Facebook));
			break;
		case "FBDlgExitBtn":
			CloseDialog(GUISettings.DialogId.Facebook);
			break;
		case "TutorialNewNextBtn":
			
			GameObject goTutorial = GetDialog(GUISettings.DialogId.Tutorial);
			goTutorial.GetComponent<TutorialNew>().NextStep();
			break;	
		case "TutorialNewExitBtn":			
			CloseDialog(GUISettings.DialogId.Tutorial);
			break;
		case "RateExitBtn":			
			CloseDialog(GUISettings.DialogId.Rate);
			break;
		case "RateOkBtn":			
			
			GameObject goRate = GetDialog(GUISettings.DialogId.Rate);
			goRate.SetActive(false);
			RateGame();
			break;
		case "RateNotNowBtn":			
			CloseDialog(GUISettings.DialogId.Rate);
			break;
		case "RateDontAskAgainBtn":			
			
			CloseDialog(GUISettings.DialogId.Rate);
			
			GameManager.Instance.gamePrefs.Player.SetDontRateAgain(true);
			GameManager.Instance.Save();
			break;
		case "RateGameBtn":
			RateGame();
			break;
			
		case "AdFreeBtn":			
			OpenDialog(GUISettings.DialogId.BuyAdFree);
			break;
			
		case "BuyAdFreeExitBtn":			
			CloseDialog(GUISettings.DialogId.BuyAdFree);
			break;
		case "BuyAdFreeContinueBtn":			
			CloseDialog(GUISettings.DialogId.BuyAdFree);
			break;
		case "BuyStoreAdFreeBtn":			
			
			// In-App
			OnePF.OpenIAB.purchaseProduct("sku_ad_free", string.Empty);
			break;
		case "BuyRestoreAdFreeBtn":
			
			// Restore Ad Free
			OnePF.OpenIAB.restoreTransactions();
			break;
		}
	}
	
	private void RateGame() {
		
		GameManager.Instance.gamePrefs.Player.SetDontRateAgain(true);
		GameManager.Instance.Save();
		
		Application.OpenURL("market://details?id=com.ixdano.cubency");
	}
	
	/// <summary>
	/// Handles only the first active dialog in the close order. It returns true when it hid that
	/// dialog or started its slide-out, and false when no closable dialog was active. A dialog
	/// whose DialogSlide has skeneEnd set is hidden at once, yet false is still returned, so
	/// callers also run their no-dialog action. closedDlgName is filled only for dialogs with a
	/// DialogSlide.
	/// </summary>
	protected virtual bool CheckDialogClose(out string closedDlgName) {
		
		closedDlgName = string.Empty;
		
		// Go through dialogs
		for (int q = 0; q < sceneDialogsCloseOrder.Count; q++) {
			
			if (sceneDialogsCloseOrder[q].activeSelf) {
				
				// Hide the dialog
				DialogSlide ds = sceneDialogsCloseOrder[q].GetComponent<DialogSlide>();
				if (ds != null) {
					
					closedDlgName = sceneDialogsCloseOrder[q].name;
					
					if (ds.skeneEnd) {
						sceneDialogsCloseOrder[q].SetActive(false);
					}
					else {
						ds.SlideOut();
						return true;
					}
					return false;
				}
				else {
					sceneDialogsCloseOrder[q].SetActive(false);
				}
				
				// Take only one dialog at a time
				return true;
			}
		}
		
		
		// No dialog closed
		return false;
	}
	
	protected void ChangeSkene(string name) {
		
		OpenDialog(GUISettings.DialogId.Loading);
		
		Application.LoadLevel(name);
	}
	
	#region Application events
	
	private void OnApplicationPause(bool pauseStatus) {
		Debug.Log("GUIBase OnApplicationPause " + pauseStatus);
		
		if (pauseStatus) {
			
			// When the application becomes hidden - save the game
			GameManager.Instance.Save();
		}
	}
	
	private void OnApplicationQuit() {
		Debug.Log("GUIBase OnApplicationQuit Saving...");
		
		// When the user quits the game - save the game
		GameManager.Instance.Save();
	}
	
	#endregion
	
	#region Dialogs
	
	/// <summary>
	/// Runs once from Start. GUISettings is asked for each goDialogs entry by name to get an id, a
	/// z depth and whether the dialog can close. The entry's local z is overwritten, and the first
	/// dialog per id is stored. Unknown names and duplicate ids only log warnings, though a
	/// duplicate still gets its z set.
	/// </summary>
	private void InitSceneDialogs() {
		
		GUISettings.Dialog di;
		
		Vector3 localPos;
		
		float maxZ = 0f;
		
		// Vars
		sceneDialogs = new Dictionary<GUISettings.DialogId, GameObject>();
		sceneDialogsCloseOrder = new List<GameObject>();
		
		// Loop through root dialogs
		for (int q = 0; q < goDialogs.Length; q++) {
			
			if (GUISettings.GetDialogInfo(goDialogs[q].name, out di)) {
			
				// Update the z-coordinate
				localPos = goDialogs[q].transform.localPosition;
				
				localPos.z = di.z;
				goDialogs[q].transform.localPosition = localPos;
				
				
				if (localPos.z > maxZ) {
					maxZ = localPos.z;
				}
				
				if (!sceneDialogs.ContainsKey(di.id)) {
					
					// Save dialog
					sceneDialogs.Add(di.id, goDialogs[q]);
					
					if (di.canClose) {
						
						// Performs an insertion into a list kept sorted by z: the dialog goes
						// before the first entry with a larger z, or at the end. Adding z values
						// 5, 3, 3 in order gives [3 (first), 3 (second), 5].
						for (int index = 0; index < sceneDialogsCloseOrder.Count + 1; index++) {
							if (index == sceneDialogsCloseOrder.Count) {
								sceneDialogsCloseOrder.Add(goDialogs[q]);
								break;
							}
							else if (localPos.z < sceneDialogsCloseOrder[index].transform.localPosition.z) {
								sceneDialogsCloseOrder.Insert(index, goDialogs[q]);
								break;
							}
						}
					}
				}
				else {
					Debug.LogWarning("Dialog already added id: " + di.id + " name: " + goDialogs[q].name);
				}
			}
			else {
				Debug.LogWarning("Not found dialog " + goDialogs[q].name);
			}
		}
		
		// Buttons
		Transform trButtons = transform.FindChild("GUICamera/Buttons");
		// Only direct children of GUICamera/Buttons get the shared GUIButtonsZ depth; deeper
		// descendants keep theirs.
		if (trButtons != null) {
			
			foreach (Transform tr in trButtons) {
				localPos = tr.localPosition;
				localPos.z = GUISettings.GUIButtonsZ;
				tr.localPosition = localPos;
			}
		}
		else {
			Debug.LogWarning("GUIBase not found GUI buttons");
		}
	}
	
	#endregion
}
