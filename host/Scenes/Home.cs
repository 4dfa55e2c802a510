using UnityEngine;
using MelbeVik;

/// <summary>
/// The Loader scene (what lives across scenes) and the Home scene: GUIMain with its GUI camera,
/// buttons and dialogs, and the leaderboard.
/// </summary>
public static partial class Scenes {
	
	const string HomeGui = "GUIMain/GUICamera";
	const string Gui = HomeGui + "/";
	
	public static void Loader() {
		
		Make.Obj("StartUp", typeof(StartUp));
		Make.Obj("AudioManager", typeof(AudioSource), typeof(AudioManager));
		Make.Obj("FBManager", typeof(FBManager));
		Make.Obj("AdManager", typeof(AdManager));
		Make.Add<AudioSource>("GameMusic").loop = true;
		Make.Obj("GameMusic", typeof(GameMusicScript));
	}
	
	public static void Home() {
		
		Make.Obj("StartUp", typeof(StartUp));
		Make.Add<GameMusicManagerScript>("GameMusicManager").NewMusic = Make.Clip("HomeMusic");
		
		Camera cam = Make.Add<Camera>(Gui.TrimEnd('/'));
		cam.orthographic = true;
		cam.orthographicSize = 5f;
		cam.cullingMask = 1 << 5;
		cam.transform.localPosition = new Vector3(0f, 0f, -10f);
		
		// Screen 480 x 800 shows x -3..3, y -5..5; GUIBase puts the buttons at z 16.
		var buttons = new (string name, float x, float y)[] {
			("PlayBtn", 0f, -1f), ("FBConnectBtn", -1.2f, -2.6f), ("FacebookDisconnectBtn", 1.2f, -2.6f),
			("SettingsBtn", -2.4f, -4.2f), ("CreditsBtn", -1.2f, -4.2f), ("RateGameBtn", 0f, -4.2f),
			("MoreGameBtn", 1.2f, -4.2f), ("AdFreeBtn", 2.4f, -4.2f),
		};
		foreach (var b in buttons) {
			Make.Button(Gui + "Buttons/" + b.name, b.x, b.y, b.name == "PlayBtn" ? 2f : 1f);
		}
		
		TopList();
		
		GameObject settings = SettingsDlg(HomeGui);
		
		GameObject credits = SlideDialog(HomeGui, "CreditsDlg", "LandOfPeaceBtn", "CCByLicenseBtn", "PlayOnLoopBtn", "CreditsExitBtn");
		credits.AddComponent<CreditsDlg>().goVersion = Make.Text(Gui + "CreditsDlg/Dlg/Version").gameObject;
		
		// FBDlg.SetState shows one panel at a time.
		string d = Gui + "FBDlg/Dlg/";
		FBDlg fb = SlideDialog(HomeGui, "FBDlg", "FBDlgExitBtn").AddComponent<FBDlg>();
		fb.goExitBtn = Make.Obj(d + "FBDlgExitBtn");
		fb.goConnecting = Make.Text(d + "Connecting", "Connecting to Facebook...").gameObject;
		fb.goSuccessConnect = Make.Text(d + "SuccessConnect", "Connected to Facebook").gameObject;
		fb.goLoginFailed = Make.Text(d + "LoginFailed", "Facebook login failed").gameObject;
		fb.goDisconnecting = Make.Text(d + "Disconnecting", "Disconnecting...").gameObject;
		fb.goDisconnected = Make.Text(d + "Disconnected", "Disconnected from Facebook").gameObject;
		
		GameObject ad = BuyAdFreeDlg(HomeGui);
		
		GameObject loading = LoadingDlg(HomeGui);
		
		GUIMain gui = Make.Add<GUIMain>("GUIMain");
		gui.guiCamera = cam;
		gui.uiLayerMask = 1 << 5;
		gui.btnAudio = Make.Clip("Button");
		gui.goDialogs = new[] { loading, Make.Obj(Gui + "FBDlg"), ad, credits, settings };
		gui.goFBConnectBtn = Make.Obj(Gui + "Buttons/FBConnectBtn");
	}
	
	/// <summary>
	/// The leaderboard: a sign-in panel, or the player's total over a pool of HighScoreItem rows
	/// (FBManager stacks them from y 0.7 down).
	/// </summary>
	static void TopList() {
		
		// Small print, about 0.12 a character, so a name of up to 16 fits HighScoreItem's 2 units.
		GameObject row = Make.Obj("HighScoreItem");
		var cells = new (string name, float x)[] { ("Rank", -2f), ("Name", -1.4f), ("Score", 1.8f) };
		foreach (var c in cells) {
			Transform tr = Make.Text("HighScoreItem/" + c.name).transform;
			tr.localPosition = new Vector3(c.x, 0f, 0f);
			tr.localScale = new Vector3(0.15f, 0.15f, 1f);
		}
		row.AddComponent<HighScoreItem>();
		row.SetActive(false);
		
		string t = Gui + "TopList/";
		ObjectPooler pool = Make.Add<ObjectPooler>(t + "Scores/Pool");
		pool.pooledObject = row;
		pool.pooledAmount = 5;
		pool.willGrow = true;
		Make.Text(t + "Scores/TotalScore").transform.localPosition = new Vector3(0f, 1.3f, 0f);
		Make.Text(t + "Login", "Connect to Facebook to see the top list");
		
		TopList tl = Make.Add<TopList>(t.TrimEnd('/'));
		tl.transform.localPosition = new Vector3(0f, 2.5f, 16f);
		tl.goActivate = Make.Obj(t + "Scores");
		tl.goDeactivate = Make.Obj(t + "Login");
		tl.goTopListPool = pool.gameObject;
		tl.goTotalScore = Make.Obj(t + "Scores/TotalScore");
	}
}
