/*
 * Map-screen GUI that adds level selection and vertical map scrolling to the GUIBase buttons. A
 * touch-down tries UI colliders first, then a 3D raycast against level items, and otherwise starts
 * a drag. On release, a drag becomes a momentum fling, a level press opens that level's dialog,
 * and anything else goes to GUIBase. Update eases the camera back inside scrollMin and scrollMax
 * and decays the fling.
 */
using UnityEngine;
using MelbeVik;

public class GUIMap : GUIBase {
	
	public LayerMask mapLayerMask;
	public GameObject[] goLevels;
	
	public Vector3 mapItemBtnScale = new Vector3(0.9f, 0.9f, 0.9f);
	
	public GameObject goSelectionParticle;
	public GameObject goSelectionBg;
	
	private Transform trSelected;
	
	private Transform trCam;
	
	private int selectedLevel;
	
	// Camera slide
	public Vector3 scrollMin, scrollMax;
	public float slideSpeed = 1f;
	
	public bool scrollMap;
	public bool scrollFinalize; 
	
	public Vector3 scrollDelta;
	public Vector3 scrollStartPos, scrollLastPos, scrollCurPos;
	
	public float scrollStartTime;
	
	public float scrollSmoothVelocity = 20f;
	public float scrollResistanceFactor = 0.98f;
	public float scrollMoveAdjust = 0.5f;
	
	public Vector3 scrollCam;
	
	/* ---------------------------------------------------------- */
	
	protected override void Awake() {
		base.Awake();
		
		Debug.Log("GUIMap Awake()");
		
		// Cache camera
		trCam = Camera.main.transform;
	}
	
	protected override void Start() {
		
		// Prerolls camera to last map level
		int lvl = GameManager.Instance.gamePrefs.Player.GetMaxLevel();
		// Targets the level after the highest reached, capped at 20: a maximum of 7 gives
		// MapLevel8, while a maximum of 20 stays on MapLevel20.
		lvl = Mathf.Min(lvl + 1, 20);
		
		// Find game object
		GameObject go = GameObject.Find("MapLevel" + lvl);
		
		if (go != null) {
			go.GetComponent<MapItem>().SetItemActive(false);
			
			// Selection
			Vector3 pos = go.transform.position;
			goSelectionBg.transform.position = pos;
			
			pos.y += 4.5f;
			goSelectionParticle.transform.position = pos;
			
			Vector3 cPos = Camera.main.transform.position;
			cPos.z = pos.z;
			Camera.main.transform.position = cPos;
		}
		
		base.Start();
		
		OpenDialog(GUISettings.DialogId.Lives);
		
		GameManager.Instance.rateGameShown++;
		
		// rateGameShown grows by one per map start, so the rate prompt can appear on starts 2, 7,
		// 12 and so on. It appears only past level 10 and unless the player declined; every other
		// start shows an interstitial ad.
		int x = GameManager.Instance.rateGameShown % 5;
		Debug.Log("RateGame X: " + x);
		if (GameManager.Instance.gamePrefs.Player.GetMaxLevel() > 10 && x == 2 && !GameManager.Instance.gamePrefs.Player.DontRateAgain()) {
			OpenDialog(GUISettings.DialogId.Rate);
		}
		else {
			// Interstitial ad
			MelbeVik.AdManager.ShowInterstitial();
		}
	}
	
	protected override void Update() {
		
		// Android back key
		if (Input.GetKeyUp(KeyCode.Escape)) {
			
			string dlgName;
			if (!CheckDialogClose(out dlgName)) {
				ChangeSkene("Home");
				return;
			}
		}
		
		// After a release, this runs each frame until the camera is within the z limits and the
		// fling has died out. Outside a limit the fling is dropped, and the camera eases toward
		// that limit's whole position.
		if (scrollFinalize) {
			
			bool finished = true;
			scrollCam = trCam.position;
			
			// Limits are tested on z with a 0.01 margin. Inside them, with the defaults 0.5 and
			// 0.98, a fling of 9.6 moves the camera by 4.8 in the first frame and falls below
			// 0.0001 after about 570 frames.
			if (trCam.position.z <= scrollMin.z - 0.01f) {
				
				finished = false;
				scrollDelta = Vector3.zero;
				
				trCam.position = Vector3.Lerp(trCam.position, scrollMin, Time.deltaTime * scrollSmoothVelocity);
			}
			else if (trCam.position.z >= scrollMax.z + 0.01f) {
				
				finished = false;
				scrollDelta = Vector3.zero;
				
				trCam.position = Vector3.Lerp(trCam.position, scrollMax, Time.deltaTime * scrollSmoothVelocity);
			}
			else if (scrollDelta.magnitude >= 0.0001f) {
				
				// Cancel the finish 
				finished = false;
				
				// Normal scroll
				trCam.Translate(-1f * scrollDelta * scrollMoveAdjust);
				
				// Slow down
				scrollDelta = scrollDelta * scrollResistanceFactor;				
			}
			
			if (finished) {
				scrollFinalize = false;
			}
		}
		
		base.Update();
	}
	
	protected override void OnButtonPressed(string name)
	{
		bool handled = false;
		
		switch (name)
		{
		case "PlayGameBtn":
			PlaySelectedLevel();
			handled = true;
			break;
		case "HomeBtn":
			ChangeSkene("Home");
			handled = true;
			break;
		case "MenuBtn":
			
			GameObject go = GetDialog(GUISettings.DialogId.Menu);
			
			// Hide/show menu
			if (go.activeSelf) {
				CloseDialog(GUISettings.DialogId.Menu);
			}
			else {
				OpenDialog(GUISettings.DialogId.Menu);
			}
			handled = true;
			break;
		}
		
		if (!handled) {
			base.OnButtonPressed(name);
		}
	}
	
	protected override bool CheckButtonDown(Vector3 pos) {
		scrollFinalize = false;
		
		// Cashe values
		goS = null;
		trSelected = null;
		
		// Check GUI first
		if (base.CheckButtonDown(pos)) {
			return true;
		}
		
		// Check LVL
		Ray ray = Camera.main.ScreenPointToRay(pos);
		
		RaycastHit hit;	
		if (Physics.Raycast(ray, out hit, 500f, mapLayerMask.value)) {
			
			trSelected = hit.transform;
			trSelected.localScale = mapItemBtnScale;
			
			AudioManager.Instance.PlayClip(btnAudio);
			
			return true;
		}
		
		// Scroll the map
		scrollMap = true;
		
		scrollStartPos = pos;
		scrollStartTime = Time.time;
		
		scrollDelta = Vector3.zero;
		scrollLastPos = pos;
		
		return true;
	}

	protected override void CheckButtonUp(Vector3 pos) {
			
		// Map scroll
		if (scrollMap) {
			
			// The fling is the drag's vertical screen distance per second, scaled to one frame.
			// For example, 300 pixels in 0.5 s at a deltaTime of 0.016 gives 600 × 0.016 = 9.6,
			// and a zero drag time gives no fling.
			scrollDelta = pos;
			scrollDelta.x = 0f;
			scrollDelta.z = 0f;
			
			if ((Time.time - scrollStartTime) != 0) {
				scrollDelta.y = (scrollDelta.y - scrollStartPos.y) / (Time.time - scrollStartTime) * Time.deltaTime;
			}
			else {
				scrollDelta.y = 0f;
			}
			
			scrollFinalize = true;
			scrollMap = false;
		}
		// Level selected
		else if (trSelected != null) {
			
			trSelected.localScale = Vector3.one;
			
			Ray ray = Camera.main.ScreenPointToRay(pos);
			
			RaycastHit hit;	
			if (Physics.Raycast(ray, out hit, 500f, mapLayerMask.value) && hit.transform == trSelected) {
				AudioManager.Instance.PlayClip(btnAudio);
				LevelSelected(hit.transform.gameObject);
			}
		}
		else {
			base.CheckButtonUp(pos);
		}
	}
	
	protected override void InputMoved(Vector3 pos) {
		
		// Scroll the map
		if (scrollMap) {
			
			// While dragging, the camera moves on each event by the negated vertical change since
			// the last event times scrollMoveAdjust. No limits apply until release.
			scrollCam = trCam.position;
			
			scrollCurPos = pos;
			
			// Calculate the delta
			scrollDelta.y = -1f * (scrollCurPos.y - scrollLastPos.y);
			
			scrollLastPos = scrollCurPos;
						
			// Move the camera
			trCam.Translate(scrollDelta * scrollMoveAdjust);
		}
		else {
			base.InputMoved(pos);
		}
	}
	
	private void LevelSelected(GameObject goLvl) {
		
		Debug.Log("LevelSelected " + goLvl.name);
		
		selectedLevel = 0;
		// Level items are named MapLevel plus a number, and the text after the first eight
		// characters is parsed, so MapLevel12 gives 12. Text that does not parse yields 0 and
		// opens the tutorial, a negative number opens nothing, and names shorter than eight
		// characters throw.
		int.TryParse(goLvl.name.Substring(8), out selectedLevel);
		
		if (selectedLevel == 0) {
			Debug.Log("TUTORIAL");
			OpenDialog(GUISettings.DialogId.Tutorial);
		}
		else if (selectedLevel > 0) {
			GameObject go = GetDialog(GUISettings.DialogId.LevelIntro);
			go.GetComponent<LevelIntroDlg>().level = selectedLevel;
			
			OpenDialog(GUISettings.DialogId.LevelIntro);
		}
	}
	
	private void PlaySelectedLevel() {
		
		// Check live count
		int lives = GameManager.Instance.gamePrefs.Player.Lives;
		if (lives > 0) {
			
			GameManager.Instance.selectedLevel = selectedLevel;
			ChangeSkene("scene1");
		}
		else {
			OpenDialog(GUISettings.DialogId.BuyLives);
		}
	}
}
