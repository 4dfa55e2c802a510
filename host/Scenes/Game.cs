using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game scene (scene1): the main camera orbiting the grid, LevelManager with its CubeGrid
/// (base at the origin, cubes 2 apart), gem pools and level files, and GUIHome with its GUI camera,
/// buttons, sliders, tutorial and dialogs.
/// </summary>
public static partial class Scenes {
	
	const string Hud = "GUIHome/GUICamera";
	const string Btns = Hud + "/Buttons/";
	
	/// <summary>The gem ids the levels use: prefabs JewelNNN, icons IconNNN.</summary>
	static readonly int[] GemIds = { 101, 102, 103, 104, 105, 106 };
	
	public static void Scene1() {
		
		Make.Obj("StartUp", typeof(StartUp));
		Make.Add<GameMusicManagerScript>("GameMusicManager").NewMusic = Make.Clip("GameTrack");
		
		// Prefabs: active children of an inactive holder, so copies come out active as in Unity.
		GameObject line = Make.Obj("Prefabs/SliderLine");
		GameObject box = Make.Obj("Prefabs/PossibleMove");
		box.layer = 10;
		box.AddComponent<BoxCollider>().size = new Vector3(1.9f, 1.9f, 1.9f);
		
		// The grid: 3 to 5 cells an axis, 2 units apart about the origin; the camera sees 12 x 20.
		Transform centre = Make.Obj("LevelManager/GridCenter").transform;
		Camera main = Make.Add<Camera>("MainCamera");
		main.tag = "MainCamera";
		main.orthographicSize = 10f;
		main.cullingMask = ~(1 << 5);
		main.transform.position = new Vector3(0f, 0f, -30f);
		
		Make.Add<JewelObjects>("LevelManager/Jewels").goItems = Gems("LevelManager/Jewels/Prefabs");
		LevelLoader loader = Make.Add<LevelLoader>("LevelLoader");
		loader.levelXML = LevelFiles();
		Make.Obj("LevelManager/Chest", typeof(Animator)).transform.position = new Vector3(0f, 9f, 0f);
		
		LevelManager lm = Make.Add<LevelManager>("LevelManager");
		lm.goLevelLoader = loader.gameObject;
		lm.lmJewelery = 1 << 9;
		lm.goItemsPool = new GameObject[GemIds.Length];
		for (int i = 0; i < GemIds.Length; i++) {
			lm.goItemsPool[i] = Pool("LevelManager/Pools/Items" + i, null);
		}
		lm.goPossibleMoves = Pool("LevelManager/Pools/PossibleMoves", box);
		lm.goSuccessParticlePool = Pool("LevelManager/Pools/SuccessParticles", Make.Obj("Prefabs/SuccessParticle"));
		lm.goAwakeParticlePool = Pool("LevelManager/Pools/AwakeParticles", Make.Obj("Prefabs/AwakeParticle"));
		lm.trChest = Make.Obj("LevelManager/Chest/Target").transform;
		lm.acSuccess = new[] { Make.Clip("Success1"), Make.Clip("Success2"), Make.Clip("Success3") };
		lm.acSuccessBase = Make.Clip("SuccessBase");
		lm.acAwake = Make.Clip("GemAwake");
		
		CubeGrid grid = lm.gameObject.AddComponent<CubeGrid>();
		grid.levelManager = lm.gameObject;
		grid.BasePosition = centre;
		grid.cubeGridCenter = centre.gameObject;
		grid.cubeSize = new Vector3(2f, 2f, 2f);
		
		Camera gui = Make.Add<Camera>(Hud);
		gui.orthographicSize = 5f;
		gui.cullingMask = 1 << 5;
		gui.depth = 1f;
		
		MouseOrbitInfiniteRotateZoom orbit = main.gameObject.AddComponent<MouseOrbitInfiniteRotateZoom>();
		orbit.uiCamera = gui;
		orbit.target = centre;
		orbit.ignoreLayers = 1 << 5;
		orbit.zoomMin = 15f;
		orbit.zoomMax = 45f;
		orbit.perspectiveZoomSpeed = 0.05f;
		
		// Started before GUIHome, whose Start asks it for the goal icons.
		JewelIcons icons = Make.Add<JewelIcons>("GUIHome/JewelIcons");
		icons.Icons = Array.ConvertAll(GemIds, id => new Sprite { name = "Icon" + id });
		
		GUIHome home = Make.Add<GUIHome>("GUIHome");
		// Off to the side of the grid; the screen shows x -3..3, y -5..5 about the GUI camera.
		home.transform.position = new Vector3(100f, 0f, 0f);
		gui.transform.localPosition = new Vector3(0f, 0f, -10f);
		home.guiCamera = gui;
		home.uiLayerMask = 1 << 5;
		home.btnAudio = Make.Clip("Button");
		home.goJewelIcons = icons.gameObject;
		home.goLevelManager = lm.gameObject;
		home.goPossiblePool = lm.goPossibleMoves;
		home.goShinyItemPool = Pool("GUIHome/ShinyItemPool", Make.Obj("Prefabs/ShinyItem"));
		home.lmJewelery = 1 << 9;
		home.selectionLayerMask = 1 << 10;
		home.goHighlight = Make.Obj("Highlight");
		home.goSelected = Make.Obj("Selected");
		home.selectAudio = Make.Clip("Select");
		home.noMoveAudio = new[] { Make.Clip("NoMove1"), Make.Clip("NoMove2"), Make.Clip("NoMove3") };
		home.swapAudio = Make.Clip("Swap");
		home.acLevelComplete = Make.Clip("LevelComplete");
		home.acStarActivate = Make.Clip("Star");
		home.cTargetReached = Color.green;
		home.cTargetNotReached = Color.white;
		
		// Statistics along the top: moves, level, score, the goal slots and the stars.
		string s = Btns + "Statistics/";
		Make.Text(s + "Moves/CountTxt").transform.localPosition = new Vector3(-2.2f, 4.5f, 0f);
		Make.Text(s + "Level/Txt").transform.localPosition = new Vector3(0f, 4.5f, 0f);
		Make.Text(s + "Score/Txt").transform.localPosition = new Vector3(2.2f, 4.5f, 0f);
		home.goTargets = new GameObject[4];
		for (int t = 0; t < 4; t++) {
			home.goTargets[t] = Make.Obj(s + "Goals/Target" + t);
			home.goTargets[t].transform.localPosition = new Vector3(-2.25f + 1.5f * t, 3.7f, 0f);
			Make.Obj(s + "Goals/Target" + t + "/Icon", typeof(SpriteRenderer));
			Make.Text(s + "Goals/Target" + t + "/Count").transform.localPosition = new Vector3(0.4f, 0f, 0f);
		}
		GameObject[] stars = new GameObject[3];
		for (int t = 0; t < 3; t++) {
			stars[t] = Make.Obj(s + "Stars/Star" + (t + 1));
			stars[t].transform.localPosition = new Vector3(1.6f + 0.5f * t, 4f, 0f);
			stars[t].SetActive(false);
		}
		home.goStar1 = stars[0];
		home.goStar2 = stars[1];
		home.goStar3 = stars[2];
		
		// The bottom row: menu on the left, the select, next and confirm groups, auto-play on the right.
		var buttons = new (string path, float x, float w)[] {
			("MenuButton", -2.4f, 0.8f), ("SelectGroup/SelectButton", 0f, 0.8f),
			("NextGroup/CancelNext", -1.1f, 1.2f), ("NextGroup/NextButton", 1.1f, 1.2f),
			("ConfirmGroup/CancelConfirm", -1.1f, 1.2f), ("ConfirmGroup/ConfirmButton", 1.1f, 1.2f),
			("AutoPlay/AutoPlayBtn", 2.4f, 1f),
		};
		foreach (var b in buttons) {
			Make.Button(Btns + b.path, b.x, -4.4f, b.w, 0.8f);
		}
		home.goSelectGroup = Make.Obj(Btns + "SelectGroup");
		home.goNextGroup = Make.Obj(Btns + "NextGroup");
		home.goConfirmGroup = Make.Obj(Btns + "ConfirmGroup");
		AutoPlay ap = Make.Add<AutoPlay>(Btns + "AutoPlay");
		ap.goAutoPlayBtn = Make.Obj(Btns + "AutoPlay/AutoPlayBtn");
		ap.goAutoPlayTxt = Make.Text(Btns + "AutoPlay/AutoPlayTxt", "Auto play").gameObject;
		ap.goAutoPlayTxt.transform.localPosition = new Vector3(2.4f, -4.4f, 0f);
		ap.min = new Vector3(0.9f, 0.9f, 1f);
		ap.max = new Vector3(1.1f, 1.1f, 1f);
		home.goAutoPlay = ap.gameObject;
		
		// The sliders: columns along the bottom, rows on the left, layers on the right, 3.6 long
		// (the SliderY sprite's height); lines are laid between cells, knobs show the selection.
		Sprite bar = Sprite.Create(null, new Rect(0f, 0f, 60f, 360f), new Vector2(0.5f, 0.5f));
		var sliders = new (string name, float x, float y, float w, float h)[] {
			("SliderX", 0f, -3.3f, 3.6f, 0.6f), ("SliderY", -2.6f, 1f, 0.6f, 3.6f), ("SliderZ", 2.6f, 1f, 0.6f, 3.6f),
		};
		Transform[] tr = new Transform[3], knobs = new Transform[3], moves = new Transform[3];
		for (int i = 0; i < 3; i++) {
			var sl = sliders[i];
			tr[i] = Make.Button(Btns + "Sliders/" + sl.name, sl.x, sl.y, sl.w, sl.h, "UISlider").transform;
			tr[i].gameObject.AddComponent<SpriteRenderer>().sprite = bar;
			knobs[i] = Make.Obj(Btns + "Sliders/Select" + "XYZ"[i]).transform;
			knobs[i].localPosition = tr[i].localPosition;
			moves[i] = Make.Obj(Btns + "MoveSliders/Move" + "XYZ"[i]).transform;
			moves[i].localPosition = tr[i].localPosition;
		}
		home.goSliders = Make.Obj(Btns + "Sliders");
		Make.Obj(Btns + "Sliders/Lines");
		home.trSliderX = tr[0];
		home.trSliderY = tr[1];
		home.trSliderZ = tr[2];
		home.trSliderSelectX = knobs[0];
		home.trSliderSelectY = knobs[1];
		home.trSliderSelectZ = knobs[2];
		home.trSliderMoveX = moves[0];
		home.trSliderMoveY = moves[1];
		home.trSliderMoveZ = moves[2];
		home.goSliderLineX = line;
		home.goSliderLineY = line;
		
		// The level's title, fading in and out at the start.
		LevelIntro intro = Make.Add<LevelIntro>(Hud + "/LevelIntro");
		intro.transform.localPosition = new Vector3(0f, 0.5f, 12f);
		Make.Text(Hud + "/LevelIntro/Txt");
		intro.goParticle = Make.Obj(Hud + "/LevelIntro/Particle");
		intro.gameObject.SetActive(false);
		home.goLevelIntro = intro.gameObject;
		
		// Notes float up from the screen's middle.
		GameObject note = Make.Obj("Prefabs/Note");
		Make.Text("Prefabs/Note/Note");
		note.AddComponent<TextMesh>();
		note.AddComponent<NoteScript>().startPos = new Vector3(100f, 0.5f, 0f);
		NotePoolScript notes = Make.Add<NotePoolScript>(Hud + "/NotePool");
		notes.pooledObject = note;
		notes.pooledAmount = 3;
		home.goNotePool = notes.gameObject;
		
		TutorialPanel();
		
		home.goDialogs = new[] {
			LoadingDlg(Hud), LevelIntroDlg(Hud), CompleteDlg(), FailDlg(), NoMovesDlg(),
			SlideDialog(Hud, "QuitLevelDlg", "OkQuitLevelBtn", "CancelQuitLevelBtn", "QuitLevelExitBtn"),
			MenuDlg(Hud, "SettingsBtn", "HomeBtn", "QuitLevelBtn"), SettingsDlg(Hud), BuyLivesDlg(Hud), BuyDiamondsDlg(Hud), BuyAdFreeDlg(Hud),
		};
		// The back key closes these and leaves for the Map.
		home.goDialogs[1].GetComponent<DialogSlide>().skeneEnd = true;
		home.goDialogs[2].GetComponent<DialogSlide>().skeneEnd = true;
		
		Make.Obj("Prefabs").SetActive(false);
	}
	
	/// <summary>
	/// GUIHome's Tutorial: header and note over the board, next and exit buttons, Step0 to Step6
	/// (steps 1 to 5 step back with their own TutorialPrevBtn, Step6 ends it). It lies in front of
	/// the GUI buttons (z 16) and behind the dialogs.
	/// </summary>
	static void TutorialPanel() {
		
		const string t = "GUIHome/Tutorial/";
		Make.Obj("GUIHome/Tutorial").transform.localPosition = new Vector3(0f, 0f, 4f);
		Make.Text(t + "Header").transform.localPosition = new Vector3(0f, 2.4f, 0f);
		Make.Text(t + "Note").transform.localPosition = new Vector3(0f, 1.8f, 0f);
		Tutorial tut = Make.Add<Tutorial>("GUIHome/Tutorial");
		tut.goNextBtn = Make.Button(t + "TutorialNextBtn", 1.3f, 3f, 1.1f, 0.6f);
		tut.goExitBtn = Make.Button(t + "TutorialExitBtn", 2.5f, 3f, 0.8f, 0.6f);
		for (int i = 0; i <= 6; i++) {
			Make.Obj(t + "Step" + i).SetActive(false);
			if (i >= 1 && i <= 5) {
				Make.Button(t + "Step" + i + "/TutorialPrevBtn", -1.3f, 3f, 1.1f, 0.6f);
			}
		}
		Make.Button(t + "Step6/EndTutorialBtn", 0f, 3f, 2f, 0.6f);
		tut.gameObject.SetActive(false);
	}
	
	/// <summary>The level's goals (up to four gems with counts), its best score and stars, and PlayGameBtn.</summary>
	public static GameObject LevelIntroDlg(string parent) {
		
		string d = parent + "/LevelIntroDlg/Dlg/";
		LevelIntroDlg intro = SlideDialog(parent, "LevelIntroDlg", "LevelIntroExitBtn").AddComponent<LevelIntroDlg>();
		Make.Text(d + "Header").transform.localPosition = new Vector3(0f, 3.5f, 0f);
		Make.Text(d + "Header/TxtShadow");
		intro.goTargets = new GameObject[4];
		for (int t = 0; t < 4; t++) {
			intro.goTargets[t] = Make.Obj(d + "Targets/Target" + t);
			Make.Obj(d + "Targets/Target" + t + "/Image");
			Make.Text(d + "Targets/Target" + t + "/Count").transform.localPosition = new Vector3(0f, -0.5f, 0f);
		}
		Make.Obj(d + "Targets").transform.localPosition = new Vector3(0f, 2.5f, 0f);
		intro.goStar1 = Make.Obj(d + "Stars/Star1");
		intro.goStar2 = Make.Obj(d + "Stars/Star2");
		intro.goStar3 = Make.Obj(d + "Stars/Star3");
		Make.Text(d + "Score/ScoreTxt").transform.localPosition = new Vector3(0f, 0.5f, 0f);
		Make.Button(d + "PlayGameBtn", 0f, -1.5f, 3f, 0.8f);
		return intro.gameObject;
	}
	
	/// <summary>Score, stars (each with its SparkleStar), goals and total score; next level, share, exit.</summary>
	static GameObject CompleteDlg() {
		
		string d = Hud + "/LevelCompleteDlg/Dlg/";
		LevelCompleteDlg dlg = SlideDialog(Hud, "LevelCompleteDlg", "LevelCompleteNextBtn", "ShareLevelBtn", "LevelCompleteExitBtn")
			.AddComponent<LevelCompleteDlg>();
		Header(d);
		Make.Text(d + "ScoreTxt").transform.localPosition = new Vector3(0f, 2.2f, 0f);
		GameObject[] stars = new GameObject[3];
		for (int t = 0; t < 3; t++) {
			stars[t] = Make.Obj(d + "Stars/Star" + (t + 1));
			stars[t].transform.localPosition = new Vector3(-1f + t, 2.8f, 0f);
			SparkleStar sparkle = stars[t].AddComponent<SparkleStar>();
			sparkle.trSprite = sparkle.trScaledObj = Make.Obj(d + "Stars/Star" + (t + 1) + "/Sparkle").transform;
			sparkle.scaleStart = new Vector3(0.2f, 0.2f, 1f);
			sparkle.scaleEnd = Vector3.one;
			sparkle.sparkleArea = new Rect(-0.3f, -0.3f, 0.3f, 0.3f);
		}
		dlg.goStar1 = stars[0];
		dlg.goStar2 = stars[1];
		dlg.goStar3 = stars[2];
		dlg.goTotalScore = Make.Text(d + "TotalScore").gameObject;
		dlg.goTotalScore.transform.localPosition = new Vector3(0f, -3.2f, 0f);
		dlg.goShowUpParticles = new[] { Make.Obj(d + "Particles") };
		dlg.acLevelComplete = Make.Clip("LevelComplete");
		dlg.acStarsAudio = Make.Clip("StarShow");
		return dlg.gameObject;
	}
	
	static GameObject FailDlg() {
		
		string d = Hud + "/LevelFailDlg/Dlg/";
		LevelFailDlg dlg = SlideDialog(Hud, "LevelFailDlg", "RetryBtn", "LevelFailExitBtn").AddComponent<LevelFailDlg>();
		Header(d);
		dlg.goShowUpParticles = new[] { Make.Obj(d + "Particles") };
		dlg.goTargets = new GameObject[0];
		dlg.acFail = Make.Clip("LevelFail");
		return dlg.gameObject;
	}
	
	static GameObject NoMovesDlg() {
		
		string d = Hud + "/NoMoreMovesDlg/Dlg/";
		NoMoreMoves dlg = SlideDialog(Hud, "NoMoreMovesDlg", "BuyMovesBtn", "NoMoreMovesExitBtn").AddComponent<NoMoreMoves>();
		Make.Text(d + "Header", "No more moves").transform.localPosition = new Vector3(0f, 3.5f, 0f);
		dlg.goMoreCost = Make.Text(d + "BuyMovesBtn/Cost").gameObject;
		Goals(d);
		dlg.goShowUpParticles = new[] { Make.Obj(d + "Particles") };
		dlg.acNoMoreMoves = Make.Clip("NoMoreMoves");
		return dlg.gameObject;
	}
	
	/// <summary>A result dialog's header (with its shadow) and goals.</summary>
	static void Header(string d) {
		
		Make.Text(d + "HeaderTxt").transform.localPosition = new Vector3(0f, 3.5f, 0f);
		Make.Text(d + "HeaderTxt/TxtShadow");
		Goals(d);
	}
	
	/// <summary>GoalsResultDlg: four slots with an image (the gem goes in) and a count.</summary>
	static void Goals(string d) {
		
		string g = d + "GoalsResultDlg/";
		GoalsResultDlg goals = Make.Add<GoalsResultDlg>(g.TrimEnd('/'));
		goals.transform.localPosition = new Vector3(0f, -2.2f, 0f);
		goals.goTargets = new GameObject[4];
		goals.trImages = new Transform[4];
		goals.trCounts = new Transform[4];
		for (int t = 0; t < 4; t++) {
			goals.goTargets[t] = Make.Obj(g + "Target" + t);
			goals.trImages[t] = Make.Obj(g + "Target" + t + "/Image").transform;
			goals.trCounts[t] = Make.Text(g + "Target" + t + "/Count").transform;
			goals.trCounts[t].localPosition = new Vector3(0f, -0.5f, 0f);
		}
		goals.cTargetReached = Color.green;
		goals.cTargetNotReached = Color.white;
	}
	
	/// <summary>An ObjectPooler at path, copying prefab (or left for InitPool when null).</summary>
	static GameObject Pool(string path, GameObject prefab) {
		
		ObjectPooler op = Make.Add<ObjectPooler>(path);
		op.pooledObject = prefab;
		op.pooledAmount = prefab == null ? 0 : 5;
		op.willGrow = true;
		return op.gameObject;
	}
	
	/// <summary>
	/// The gem prefabs under the given holder, which is hidden (so copies come out active): one per
	/// id, named JewelNNN, on the Jewel layer with a box a little smaller than its 2-unit cell.
	/// </summary>
	public static GameObject[] Gems(string holder) {
		
		GameObject[] gems = new GameObject[GemIds.Length];
		for (int i = 0; i < gems.Length; i++) {
			gems[i] = Make.Obj(holder + "/Jewel" + GemIds[i], typeof(Jewel));
			gems[i].layer = 9;
			gems[i].AddComponent<BoxCollider>().size = new Vector3(1.8f, 1.8f, 1.8f);
		}
		Make.Obj(holder).SetActive(false);
		return gems;
	}
	
	/// <summary>Levels/level0.xml, level1.xml, … beside the program, as TextAssets named levelN.</summary>
	public static TextAsset[] LevelFiles() {
		
		List<TextAsset> levels = new List<TextAsset>();
		string file;
		while (File.Exists(file = Path.Combine(AppContext.BaseDirectory, "Levels", "level" + levels.Count + ".xml"))) {
			levels.Add(new TextAsset(File.ReadAllText(file)) { name = "level" + levels.Count });
		}
		return levels.ToArray();
	}
	
	/// <summary>A gem's grid cell as "row,col,depth"; "icon" for a goal's copy, "chest" for one flying there.</summary>
	public static string Cell(GameObject gem) {
		
		CubeGrid grid = UnityEngine.Object.FindObjectOfType<CubeGrid>();
		if (gem.layer != 9 || grid == null) {
			return "icon";
		}
		if (gem.GetComponent<Jewel>().state == GameConsts.JewelStates.Collect) {
			return "chest";
		}
		int x, y, z;
		grid.GetPositionCoordinates(gem.transform.position, out x, out y, out z);
		return y + "," + x + "," + z;
	}
}
