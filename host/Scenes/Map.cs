using UnityEngine;

/// <summary>
/// The Map scene: the level items along the map (z), the camera looking down on them, GUIMap with
/// its GUI camera and the dialogs it opens, and the Jewels and LevelLoader that LevelIntroDlg finds.
/// </summary>
public static partial class Scenes {
	
	const string MapGui = "GUIMap/GUICamera";
	
	public static void Map() {
		
		Make.Obj("StartUp", typeof(StartUp));
		Make.Add<GameMusicManagerScript>("GameMusicManager").NewMusic = Make.Clip("MapMusic");
		
		// The map camera looks straight down, its up along the map: 20 units of z fill the screen's
		// 800 px. The GUI camera, far below, shows x -3..3, y -5..5 as Home's does.
		Camera cam = Make.Add<Camera>("GUIMap/MainCamera");
		cam.tag = "MainCamera";
		cam.orthographic = true;
		cam.orthographicSize = 10f;
		cam.cullingMask = 1 | 1 << 8;
		cam.transform.position = new Vector3(0f, 20f, 0f);
		cam.transform.eulerAngles = new Vector3(90f, 0f, 0f);
		Camera gui = Make.Add<Camera>(MapGui);
		gui.orthographic = true;
		gui.orthographicSize = 5f;
		gui.cullingMask = 1 << 5;
		gui.depth = 1f;
		gui.transform.position = new Vector3(0f, -100f, -10f);
		
		// Items zigzag up the map, 4 units apart, clear of the screen's centre line.
		Material starOn = new Material { name = "StarActive" }, starOff = new Material { name = "StarInactive" };
		GameObject[] levels = new GameObject[21];
		for (int i = 0; i < levels.Length; i++) {
			string p = "Map/MapLevel" + i;
			MapItem item = Make.Add<MapItem>(p);
			item.gameObject.layer = 8;
			item.transform.position = new Vector3(i % 2 == 0 ? -2f : 2f, 0f, 4f * i);
			item.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 2f);
			item.goActive = Make.Obj(p + "/Active");
			item.goDeactive = Make.Obj(p + "/Deactive");
			item.goTxt = Make.Text(p + "/Txt", i.ToString()).gameObject;
			item.activeColor = Color.white;
			item.deactiveColor = Color.gray;
			item.goStar1 = Make.Obj(p + "/Active/Star1", typeof(MeshRenderer));
			item.goStar2 = Make.Obj(p + "/Active/Star2", typeof(MeshRenderer));
			item.goStar3 = Make.Obj(p + "/Active/Star3", typeof(MeshRenderer));
			item.mStarActive = starOn;
			item.mStarDeactive = starOff;
			levels[i] = item.gameObject;
		}
		
		Make.Add<JewelObjects>("Jewels").goItems = Gems("Jewels/Prefabs");
		Make.Add<LevelLoader>("LevelLoader").levelXML = LevelFiles();
		
		Make.Button(MapGui + "/Buttons/MenuBtn", -2.4f, -4.4f);
		
		GUIMap map = Make.Add<GUIMap>("GUIMap");
		map.guiCamera = gui;
		map.uiLayerMask = 1 << 5;
		map.mapLayerMask = 1 << 8;
		map.btnAudio = Make.Clip("Button");
		map.goLevels = levels;
		map.goSelectionParticle = Make.Obj("Map/SelectionParticle", typeof(FaceToCamera));
		map.goSelectionBg = Make.Obj("Map/SelectionBg");
		map.scrollMin = new Vector3(0f, 20f, 0f);
		map.scrollMax = new Vector3(0f, 20f, 80f);
		// A pixel dragged moves the map a pixel: 1 / 40 of a unit.
		map.scrollMoveAdjust = 0.025f;
		map.goDialogs = new[] {
			LoadingDlg(MapGui), MapLivesDlg(), LevelIntroDlg(MapGui), MapTutorialDlg(), BuyLivesDlg(MapGui), BuyDiamondsDlg(MapGui),
			SlideDialog(MapGui, "RateDlg", "RateOkBtn", "RateNotNowBtn", "RateDontAskAgainBtn", "RateExitBtn"),
			MenuDlg(MapGui, "SettingsBtn", "HomeBtn"), SettingsDlg(MapGui), BuyAdFreeDlg(MapGui),
		};
	}
	
	/// <summary>Lives with their countdown and diamonds along the top, each with a plus button.</summary>
	static GameObject MapLivesDlg() {
		
		string d = MapGui + "/LivesDlg/Dlg/";
		Make.Obj(d + "Lives").transform.localPosition = new Vector3(-2f, 4.4f, 0f);
		Make.Text(d + "Lives/Count");
		Make.Text(d + "Lives/Status").transform.localPosition = new Vector3(0.8f, 0f, 0f);
		Make.Obj(d + "Lives/LiveAddParticle").SetActive(false);
		Make.Button(d + "LivePlusBtn", -0.4f, 4.4f, 0.6f, 0.6f);
		Make.Text(d + "Diamond/Count").transform.localPosition = new Vector3(1.4f, 4.4f, 0f);
		Make.Button(d + "DiamondPlusBtn", 2.4f, 4.4f, 0.6f, 0.6f);
		GameObject go = Make.Obj(MapGui + "/LivesDlg", typeof(LivesDlg));
		go.SetActive(false);
		return go;
	}
	
	/// <summary>TutorialNew's four slides; Next steps through them and hides on the last.</summary>
	static GameObject MapTutorialDlg() {
		
		string d = MapGui + "/TutorialDlg/Dlg/";
		TutorialNew tn = SlideDialog(MapGui, "TutorialDlg", "TutorialNewExitBtn").AddComponent<TutorialNew>();
		tn.goSteps = new GameObject[4];
		for (int s = 0; s < 4; s++) {
			tn.goSteps[s] = Make.Obj(d + "Step" + s);
		}
		tn.goNextBtn = Make.Button(d + "TutorialNewNextBtn", 0f, -3.5f, 3f, 0.8f);
		return tn.gameObject;
	}
	
	/// <summary>A scene's loading screen, shown while the next scene loads.</summary>
	public static GameObject LoadingDlg(string parent) {
		
		GameObject go = SlideDialog(parent, "LoadingDlg");
		Make.Text(parent + "/LoadingDlg/Dlg/Txt", "Loading...");
		return go;
	}
	
	/// <summary>Music and sound switches, each with its Disable overlay and label, and the ad-free shop's button.</summary>
	public static GameObject SettingsDlg(string parent) {
		
		GameObject go = SlideDialog(parent, "SettingsDlg", "MusicsBtn", "AudioBtn", "AdFreeBtn", "SettingsExitBtn");
		foreach (string b in new[] { "MusicsBtn", "AudioBtn" }) {
			Make.Obj(parent + "/SettingsDlg/Dlg/" + b + "/Disable");
			Make.Text(parent + "/SettingsDlg/Dlg/" + b + "/Txt");
		}
		go.AddComponent<SettingsDlg>();
		return go;
	}
	
	/// <summary>A life for 11 diamonds; BuyLivesDlg hides its PlayGameBtn.</summary>
	public static GameObject BuyLivesDlg(string parent) {
		
		string d = parent + "/BuyLivesDlg/Dlg/";
		GameObject go = SlideDialog(parent, "BuyLivesDlg", "BuyLivesBtn", "PlayGameBtn", "BuyLivesExitBtn");
		Make.Text(d + "Info1/HeaderTxt").transform.localPosition = new Vector3(0f, 3f, 0f);
		Make.Text(d + "Info2/StatusTxt").transform.localPosition = new Vector3(0f, 2.2f, 0f);
		Make.Text(d + "BuyLivesBtn/Cost");
		go.AddComponent<BuyLivesDlg>();
		return go;
	}
	
	/// <summary>
	/// The four diamond tiers with count and price (Active), or the store's progress and results
	/// (Processing).
	/// </summary>
	public static GameObject BuyDiamondsDlg(string parent) {
		
		string d = parent + "/BuyDiamondsDlg/Dlg/";
		string[] tiers = { "Active/BuyDiamondsTier1Btn", "Active/BuyDiamondsTier2Btn", "Active/BuyDiamondsTier3Btn", "Active/BuyDiamondsTier4Btn" };
		BuyDiamondsDlg bd = SlideDialog(parent, "BuyDiamondsDlg", tiers[0], tiers[1], tiers[2], tiers[3],
			"Processing/BuyDiamondsContinueBtn", "BuyDiamondExitBtn").AddComponent<BuyDiamondsDlg>();
		bd.goTierCount = new GameObject[4];
		bd.goPrices = new GameObject[4];
		for (int t = 0; t < 4; t++) {
			bd.goTierCount[t] = Make.Text(d + tiers[t] + "/Count").gameObject;
			bd.goPrices[t] = Make.Text(d + tiers[t] + "/Price").gameObject;
			bd.goPrices[t].transform.localPosition = new Vector3(1f, 0f, 0f);
		}
		bd.goActive = Make.Obj(d + "Active");
		bd.goProcessing = Make.Obj(d + "Processing");
		bd.goConnecting = Make.Obj(d + "Processing/Connecting");
		bd.goNote = Make.Text(d + "Processing/Note").gameObject;
		bd.goDiamondIcon = Make.Obj(d + "Processing/DiamondIcon");
		bd.goContinueBtn = Make.Obj(d + "Processing/BuyDiamondsContinueBtn");
		bd.goPrevPurchaseNote = Make.Text(d + "PrevPurchaseNote").gameObject;
		bd.goPrevPurchaseNote.transform.localPosition = new Vector3(0f, 2.8f, 0f);
		bd.acSuccess = Make.Clip("Success");
		return bd.gameObject;
	}
	
	/// <summary>
	/// The ad-free shop, opened by the settings' AdFreeBtn: the buy controls (Active) or the
	/// store's progress and results (Processing).
	/// </summary>
	public static GameObject BuyAdFreeDlg(string parent) {
		
		string d = parent + "/BuyAdFreeDlg/Dlg/";
		BuyAdFreeDlg ad = SlideDialog(parent, "BuyAdFreeDlg", "Active/BuyStoreAdFreeBtn", "Active/BuyRestoreAdFreeBtn",
			"Processing/BuyAdFreeContinueBtn", "BuyAdFreeExitBtn").AddComponent<BuyAdFreeDlg>();
		ad.goActive = Make.Obj(d + "Active");
		ad.goPrice = Make.Text(d + "Active/Price").gameObject;
		ad.goProcessing = Make.Obj(d + "Processing");
		ad.goNote = Make.Text(d + "Processing/Note").gameObject;
		ad.goConnecting = Make.Obj(d + "Processing/Connecting");
		ad.goAdFreeIcon = Make.Obj(d + "Processing/AdFreeIcon");
		ad.goContinueBtn = Make.Obj(d + "Processing/BuyAdFreeContinueBtn");
		// Hidden on every open and never shown again: restoring is BuyRestoreAdFreeBtn's.
		ad.goRestorePurchaseBtn = Make.Obj(d + "Processing/RestorePurchaseBtn");
		ad.acSuccess = Make.Clip("Success");
		return ad.gameObject;
	}
	
	/// <summary>The menu, sliding in from the left above the menu button in the bottom-left corner.</summary>
	public static GameObject MenuDlg(string parent, params string[] buttons) {
		
		string path = parent + "/MenuDlg";
		for (int b = 0; b < buttons.Length; b++) {
			Make.Button(path + "/Dlg/" + buttons[b], -2.4f, -3.3f + b, 0.8f, 0.8f);
		}
		DialogSlide ds = Make.Add<DialogSlide>(path);
		ds.goObjToMove = Make.Obj(path + "/Dlg");
		ds.startPos = new Vector3(-6f, 0f, 0f);
		ds.gameObject.SetActive(false);
		return ds.gameObject;
	}
	
	/// <summary>
	/// A hidden dialog under a GUI camera showing x -3..3, y -5..5: a blocker over the screen behind
	/// its Dlg panel, which slides in from the top with the given buttons (paths under Dlg) laid out
	/// down the middle, exit buttons at the top right. GUIBase sets its z from GUISettings.
	/// </summary>
	public static GameObject SlideDialog(string parent, string name, params string[] buttons) {
		
		string path = parent + "/" + name;
		GameObject go = Make.Obj(path);
		Make.Button(path + "/Blocker", 0f, 0f, 6f, 10f, "BtnBlocker").transform.localPosition = new Vector3(0f, 0f, 0.5f);
		
		float y = 1.5f;
		foreach (string b in buttons) {
			bool exit = b.EndsWith("ExitBtn");
			Make.Button(path + "/Dlg/" + b, exit ? 2.2f : 0f, exit ? 3.5f : y, exit ? 1f : 3f, exit ? 1f : 0.8f);
			y -= exit ? 0f : 1.2f;
		}
		
		DialogSlide ds = go.AddComponent<DialogSlide>();
		ds.goObjToMove = Make.Obj(path + "/Dlg");
		ds.startPos = new Vector3(0f, 10f, 0f);
		ds.endPos = Vector3.zero;
		go.SetActive(false);
		return go;
	}
}
