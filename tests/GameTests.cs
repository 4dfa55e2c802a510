/*
 * Plays the game scene through the test host: loading a level, slider and tap selection, swapping,
 * clearing and refilling, the dialogs for a win, running out of moves, giving up and quitting,
 * auto-play, the camera, settings and the tutorial, then checks the board rules directly on
 * LevelManager. Level builds a level file from a compact board string. Play goes from Home to
 * scene1 with a fixed random seed and swaps in that file. TapCell and Cells turn grid cells into
 * taps and read them back from the host's shown output.
 */
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>The game scene's jobs, played through the host, then the rules of the board they rest on.</summary>
public class GameTests {
	
	const string Stats = "GUIHome/GUICamera/Buttons/Statistics/";
	const string Gui = "GUIHome/GUICamera/";
	
	// Boards, rows ";", columns "|", depth ",": no run anywhere; row 0 col 0 depth 0 swaps down to
	// line up three 101 along row 0 (and only that move is open from there).
	const string Swap = "104,104,103|101,102,101|101,104,103;101,101,104|104,103,102|102,101,104;103,102,101|101,104,103|103,102,101";
	// A run along each axis (102 along the columns, 103 down the rows, 104 through the layers).
	const string Axes = "101,104,102|103,102,102|103,104,102;102,101,104|104,103,102|103,101,104;104,104,104|101,104,103|103,102,101";
	// Two runs of 101 crossing at row 0 col 0 depth 0.
	const string Cross = "101,104,103|101,102,101|101,104,103;101,101,104|104,103,102|102,101,104;101,102,101|101,104,103|103,102,101";
	// Clearing the bottom row's front run drops a 103 between two 103 behind it.
	const string Drop = "101,104,103|103,102,101|101,104,103;102,101,104|104,103,102|102,101,104;103,102,101|101,104,103|103,102,101;102,103,103|102,101,104|102,103,102";
	
	static PlayerData P => GameManager.Instance.gamePrefs.Player;
	static LevelManager Lm => Game.Find("LevelManager").GetComponent<LevelManager>();
	static GUIHome Home => Game.Find("GUIHome").GetComponent<GUIHome>();
	static string Text(string stat) => TestGame.Text(Stats + stat);
	
	/// <summary>A level file: the board, moves, one goal (id, count) and the one- and two-star scores.</summary>
	static string Level(string board, int moves = 10, int goal = 101, int count = 3, int one = 100, int two = 300) {
		
		// Sizes come from the first row and its first cell, so every row is expected to have as
		// many columns and depths.
		string[] rows = board.Split(';'), cols = rows[0].Split('|');
		StringBuilder x = new StringBuilder("<level>");
		x.Append($"<rows>{rows.Length}</rows><cols>{cols.Length}</cols><depth>{cols[0].Split(',').Length}</depth>");
		x.Append($"<moves>{moves}</moves><items>101,102,103,104</items>");
		x.Append($"<targets><count>1</count><target0><id>{goal}</id><count>{count}</count></target0></targets>");
		// Three stars need 100000, out of reach of these small boards, so the tests see at most
		// two.
		x.Append($"<stars><one>{one}</one><two>{two}</two><three>100000</three></stars>");
		for (int r = 0; r < rows.Length; r++) {
			cols = rows[r].Split('|');
			x.Append($"<row{r}>");
			for (int c = 0; c < cols.Length; c++) {
				x.Append($"<col{c}>{cols[c]}</col{c}>");
			}
			x.Append($"</row{r}>");
		}
		return x.Append("</level>").ToString();
	}
	
	/// <summary>
	/// From Home (through the Loader) into scene1 as the Map's Play does, playing the given level,
	/// its file replaced by xml when given; returns what was printed.
	/// </summary>
	static string Play(string xml = null, int level = 1) {
		
		TestGame.Start("Home");
		// A fixed seed makes refills and auto-play repeat from run to run.
		UnityEngine.Random.seed = 7;
		GameManager.Instance.selectedLevel = level;
		Application.LoadLevel("scene1");
		// One frame lets scene1 build, so LevelLoader exists; the file is swapped before the two
		// waited seconds in which the level loads.
		TestGame.Run("wait 0");
		if (xml != null) {
			Game.Find("LevelLoader").GetComponent<LevelLoader>().levelXML[level] = new TextAsset(xml);
		}
		return TestGame.Run("wait 2");
	}
	
	/// <summary>Taps the front gem of a cell through the main camera.</summary>
	static string TapCell(int row, int col) {
		
		// CubeGrid takes column, row and depth in that order; depth 0 is the front gem.
		Vector3 p = UnityEngine.Camera.main.WorldToScreenPoint(Lm.GetComponent<CubeGrid>().GetPosition(col, row, 0));
		// Invariant culture keeps decimal points in the coordinates whatever the machine's locale.
		return string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y);
	}
	
	static int Score => int.Parse(Text("Score/Txt"));
	
	/// <summary>The cells shown holding a gem, as "row,col,depth" (goal icons and gems flying off left out).</summary>
	static HashSet<string> Cells(string shown) {
		
		// Takes the second word of each Gem line and keeps only those with commas, which are grid
		// cells.
		return shown.Split('\n').Where(l => l.StartsWith("Gem ")).Select(l => l.Split(' ')[1]).Where(c => c.Contains(',')).ToHashSet();
	}
	
	[Fact]
	public void TheChosenLevelLoadsWithItsGridMovesGoalsAndNoScore() {
		
		Play(level: 3);
		
		Assert.Equal("scene1", Application.loadedLevelName);
		Assert.Equal("3", Text("Level/Txt"));
		Assert.Equal(Lm.moves.ToString(), Text("Moves/CountTxt"));
		Assert.Equal("0", Text("Score/Txt"));
		Assert.StartsWith("0/", Text("Goals/Target0/Count"));
		// Every cell of the grid holds a shown gem.
		Assert.Equal(Lm.rowCount * Lm.colCount * Lm.depthCount, Cells(TestGame.Run("show")).Count);
		// Asked before its Start has run, the gem icons give none.
		Assert.Null(new GameObject("Icons").AddComponent<JewelIcons>().GetJewelIcon(101));
	}
	
	[Fact]
	public void SlidersAndTapsSelectNextShowsMovesAndCancelsStepBack() {
		
		Play(Level(Swap));
		
		// Tapping the three sliders selects the middle cell, 1 on each axis; dragging X right
		// moves it to 2.
		TestGame.Run("tap SliderZ", "tap SliderY", "tap SliderX");
		Assert.Equal(new Vector3(1f, 1f, 1f), Home.selection);
		TestGame.Run("drag SliderX 100 0");
		Assert.Equal(2f, Home.selection.x);
		
		// Row 1 col 1 layer 1 has no move.
		TestGame.Run("wait 1", "tap SliderX", "wait 1");
		Assert.Contains("No possible moves!", TestGame.Run("tap NextButton", "show"));
		Assert.True(TestGame.Active("NextButton"));
		// Any of the three no-move sounds, the last one too.
		Assert.Contains("Sound: NoMove3", TestGame.Run(Enumerable.Repeat("tap NextButton", 12).ToArray()));
		
		TestGame.Run("wait 1", TapCell(0, 0), "wait 1");
		// Tapping a gem moves the selection to its cell, here the origin.
		Assert.Equal(Vector3.zero, Home.selection);
		TestGame.Run("tap NextButton", "wait 1");
		Assert.True(TestGame.Active("ConfirmButton"));
		// From the origin the Swap board's only open move is one row down.
		Assert.Equal(new Vector3(0f, 1f, 0f), Home.moveSelection);
		Assert.True(TestGame.Active("PossibleMove(Clone)"));
		
		// Each cancel steps back one stage: from Confirm to Next, then from Next to Select.
		TestGame.Run("tap CancelConfirm", "wait 1");
		Assert.True(TestGame.Active("NextButton"));
		Assert.False(TestGame.Active("ConfirmButton"));
		TestGame.Run("tap CancelNext", "wait 1");
		Assert.True(TestGame.Active("SelectButton"));
		Assert.False(TestGame.Active("NextButton"));
		TestGame.Run("tap SelectButton", "wait 1");
		Assert.True(TestGame.Active("NextButton"));
		
		// A second tap on the marked cell swaps as Confirm does.
		TestGame.Run("tap NextButton", "wait 1", TapCell(1, 0), TapCell(1, 0), "wait 3");
		// One swap spends one of the ten moves.
		Assert.Equal("9", Text("Moves/CountTxt"));
	}
	
	[Fact]
	public void ASwapClearsTheRunScoresCountsRefillsAndLightsStars() {
		
		Play(Level(Swap));
		
		string said = TestGame.Run("tap NextButton", "wait 1", "tap ConfirmButton", "wait 3");
		
		Assert.Contains("Sound: Swap", said);
		Assert.Equal("9", Text("Moves/CountTxt"));
		// Three targets: 80 + 110 + 140, and whatever the refills line up.
		Assert.True(Score >= 330);
		Assert.True(int.Parse(Text("Goals/Target0/Count").Split('/')[0]) >= 3);
		// The two-star mark of 300 is passed, while the three-star mark stays out of reach.
		Assert.True(TestGame.Active(Stats + "Stars/Star2"));
		Assert.False(TestGame.Active(Stats + "Stars/Star3"));
		// The refill leaves all 27 cells filled, and the first 27 entries of the level data hold
		// gem ids, none below 100.
		Assert.Equal(27, Cells(TestGame.Run("show")).Count);
		Assert.DoesNotContain(Lm.levelData.Take(27), id => id < 100);
	}
	
	[Fact]
	public void TheLastMoveWithGoalsMetCompletesSavesSubmitsSharesAndGoesOn() {
		
		// With one move the swap is the last, and it meets the 3-of-101 goal.
		Play(Level(Swap, moves: 1));
		// Signed in before finishing, so the score submission on completion and the share below
		// run signed in.
		SPFacebook.instance.Login("");
		string said = TestGame.Run("tap NextButton", "wait 1", "tap ConfirmButton", "wait 4");
		
		Assert.True(TestGame.Active("LevelCompleteDlg"));
		string d = Gui + "LevelCompleteDlg/Dlg/";
		Assert.Equal("LEVEL 1 COMPLETE", TestGame.Text(d + "HeaderTxt"));
		Assert.Equal(Text("Score/Txt"), TestGame.Text(d + "ScoreTxt"));
		Assert.True(TestGame.Active(d + "Stars/Star2"));
		Assert.False(TestGame.Active(d + "Stars/Star3"));
		Assert.Equal("Your total game score: " + Score, TestGame.Text(d + "TotalScore"));
		Assert.True(P.GetLevelData(1, out int best, out int stars));
		// The saved record matches the shown score and its 2 stars.
		Assert.Equal((Score, 2), (best, stars));
		Assert.Contains("Current Player Score = " + Score, said);
		
		said = TestGame.Run("tap ShareLevelBtn", "wait 1");
		Assert.Contains("Just completed Cubency level 1", said);
		
		// Next leads to the intro of level 2, and Play there starts it with the score reset.
		TestGame.Run("tap LevelCompleteNextBtn", "wait 1");
		Assert.Equal("Level 2", TestGame.Text(Gui + "LevelIntroDlg/Dlg/Header"));
		TestGame.Run("tap PlayGameBtn", "wait 2");
		Assert.Equal("2", Text("Level/Txt"));
		Assert.Equal("0", Text("Score/Txt"));
		Assert.False(TestGame.Active("LevelIntroDlg"));
		
		// A second run of the same level checks the other exit.
		Play(Level(Swap, moves: 1));
		TestGame.Run("tap NextButton", "wait 1", "tap ConfirmButton", "wait 4", "tap LevelCompleteExitBtn", "wait 1");
		Assert.Equal("Map", Application.loadedLevelName);
	}
	
	[Fact]
	public void OutOfMovesWithAGoalUnmetFiveDiamondsBuyFiveMovesElseTheShopOpens() {
		
		// Twenty 104s can't be cleared in one move, so the moves run out with the goal unmet.
		Play(Level(Swap, moves: 1, goal: 104, count: 20));
		TestGame.Run("tap NextButton", "wait 1", "tap ConfirmButton", "wait 4");
		Assert.True(TestGame.Active("NoMoreMovesDlg"));
		Assert.Equal("5", TestGame.Text(Gui + "NoMoreMovesDlg/Dlg/BuyMovesBtn/Cost"));
		
		// The new player has no diamonds, so buying opens the shop instead.
		TestGame.Run("tap BuyMovesBtn", "wait 1");
		Assert.True(TestGame.Active("BuyDiamondsDlg"));
		TestGame.Run("tap BuyDiamondExitBtn", "wait 2");
		
		P.IncreaseDiamonds(5);
		// With exactly five, the buy spends them all for five moves and play resumes.
		TestGame.Run("tap BuyMovesBtn", "wait 2");
		Assert.False(TestGame.Active("NoMoreMovesDlg"));
		Assert.Equal("5", Text("Moves/CountTxt"));
		Assert.Equal(0, P.Diamonds);
		Assert.True(TestGame.Active("NextButton"));
	}
	
	[Fact]
	public void GivingUpCostsALifeRetryNeedsOneElseTheLivesShopAndExitGoesToTheMap() {
		
		Play(Level(Swap, moves: 1, goal: 104, count: 20));
		TestGame.Run("tap NextButton", "wait 1", "tap ConfirmButton", "wait 4", "tap NoMoreMovesExitBtn", "wait 2");
		Assert.Equal("LEVEL 1 FAIL", TestGame.Text(Gui + "LevelFailDlg/Dlg/HeaderTxt"));
		// Leaving the no-more-moves dialog already cost one of the five lives.
		Assert.Equal(4, P.Lives);
		
		// Four more leave none, so Retry has no life to spend.
		for (int i = 0; i < 4; i++) {
			P.DecreaseLives();
		}
		TestGame.Run("tap RetryBtn", "wait 1");
		Assert.True(TestGame.Active("BuyLivesDlg"));
		TestGame.Run("tap BuyLivesExitBtn", "wait 2");
		
		P.IncreaseLives(1);
		// One life lets Retry reload the level with its single move and no score.
		TestGame.Run("tap RetryBtn", "wait 2");
		Assert.False(TestGame.Active("LevelFailDlg"));
		Assert.Equal("1", Text("Moves/CountTxt"));
		Assert.Equal("0", Text("Score/Txt"));
		// The slider lines are laid anew: two between the three cells on each axis.
		Assert.Equal(6, Home.goSliders.transform.Find("Lines").Cast<Transform>().Count());
		
		TestGame.Run("tap NextButton", "wait 1", "tap ConfirmButton", "wait 4", "tap NoMoreMovesExitBtn", "wait 2", "tap LevelFailExitBtn", "wait 1");
		Assert.Equal("Map", Application.loadedLevelName);
		// The life added for the retry is gone again by the time the Map loads.
		Assert.Equal(0, P.Lives);
	}
	
	[Fact]
	public void QuittingAsksFirstThenCostsALifeOnTheWayToTheMap() {
		
		Play();
		TestGame.Run("tap MenuButton", "wait 1", "tap QuitLevelBtn", "wait 1");
		Assert.True(TestGame.Active("QuitLevelDlg"));
		// Cancelling keeps the level running and the lives untouched.
		TestGame.Run("tap CancelQuitLevelBtn", "wait 2");
		Assert.False(TestGame.Active("QuitLevelDlg"));
		Assert.Equal("scene1", Application.loadedLevelName);
		Assert.Equal(5, P.Lives);
		
		// The back key opens the same confirmation.
		TestGame.Run("back", "wait 1");
		Assert.True(TestGame.Active("QuitLevelDlg"));
		TestGame.Run("tap OkQuitLevelBtn", "wait 1");
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Equal(4, P.Lives);
	}
	
	[Fact]
	public void OnceTheGoalsAreMetAutoPlayPlaysTheMovesLeftToTheEnd() {
		
		Play(Level(Swap, moves: 3));
		// Hidden until the goal is met.
		Assert.False(TestGame.Active("AutoPlayBtn"));
		TestGame.Run("tap NextButton", "wait 1", "tap ConfirmButton", "wait 3");
		Assert.Equal("2", Text("Moves/CountTxt"));
		
		// The two moves left are played without taps, and the level completes.
		TestGame.Run("tap AutoPlayBtn", "wait 6");
		Assert.Equal("0", Text("Moves/CountTxt"));
		Assert.True(TestGame.Active("LevelCompleteDlg"));
	}
	
	[Fact]
	public void MenuSettingsAndHomeWorkAndTheCameraOrbitsAndZooms() {
		
		Play();
		Transform cam = UnityEngine.Camera.main.transform;
		Quaternion turned = cam.rotation;
		TestGame.Run("drag LevelManager/GridCenter 100 0");
		Assert.NotEqual(turned, cam.rotation);
		// Orbiting keeps the camera 30 units from the origin, to three decimals.
		Assert.Equal(30f, Vector3.Distance(cam.position, Vector3.zero), 3);
		TestGame.Run("pinch 100");
		// A pinch brings it closer.
		Assert.True(Vector3.Distance(cam.position, Vector3.zero) < 29f);
		
		TestGame.Run("tap MenuButton", "wait 1", "tap SettingsBtn", "wait 1", "tap MusicsBtn");
		Assert.Equal("Music Off", TestGame.Text(Gui + "SettingsDlg/Dlg/MusicsBtn/Txt"));
		// Opening the settings closes the menu behind them.
		Assert.False(TestGame.Active("MenuDlg"));
		TestGame.Run("tap SettingsExitBtn", "wait 1", "tap MenuButton", "wait 1", "tap HomeBtn", "wait 1");
		Assert.Equal("Home", Application.loadedLevelName);
		// The music choice outlives the scene change.
		Assert.False(GameManager.Instance.gamePrefs.Settings.MusicOn);
	}
	
	[Fact]
	public void TheTutorialWalksItsStepsWithTheActionsItAsksForAndExitsToTheMap() {
		
		// Starting straight in scene1 plays the tutorial as level 0, with the menu button hidden.
		TestGame.Start("scene1");
		UnityEngine.Random.seed = 7;
		Assert.Equal("scene1", Application.loadedLevelName);
		Assert.Equal("0", Text("Level/Txt"));
		Assert.Equal("Welcome!", TestGame.Text("GUIHome/Tutorial/Header"));
		Assert.False(TestGame.Active("MenuButton"));
		
		// Back to step 0 with MenuButton already hidden.
		TestGame.Run("tap TutorialNextBtn", "wait 1", "tap TutorialPrevBtn", "wait 1");
		Assert.Equal("Welcome!", TestGame.Text("GUIHome/Tutorial/Header"));
		Assert.True(TestGame.Active("GUIHome/Tutorial/Step0"));
		Assert.Empty(Engine.exceptions);
		
		// Step 2 waits for Select; steps 4 and 5 for Next and Confirm.
		TestGame.Run("tap TutorialNextBtn", "wait 1", "tap TutorialNextBtn", "wait 1", "tap NextButton", "wait 1");
		Assert.Equal("Select a gem", TestGame.Text("GUIHome/Tutorial/Header"));
		TestGame.Run("tap SelectButton", "wait 1", "tap TutorialNextBtn", "wait 1");
		Assert.Equal("Find a move", TestGame.Text("GUIHome/Tutorial/Header"));
		TestGame.Run("tap NextButton", "wait 1");
		Assert.Equal("Possible moves", TestGame.Text("GUIHome/Tutorial/Header"));
		TestGame.Run("tap ConfirmButton", "wait 3");
		Assert.Equal("Well done!", TestGame.Text("GUIHome/Tutorial/Header"));
		Assert.True(int.Parse(Text("Goals/Target0/Count").Split('/')[0]) >= 3);
		// Finishing the tutorial's move marks it played.
		Assert.True(P.tutorialPlayed);
		
		TestGame.Run("tap EndTutorialBtn", "wait 1");
		Assert.Equal("Map", Application.loadedLevelName);
	}
	
	[Fact]
	public void RunsAreFoundOnEveryAxisAndACellInTwoRunsScoresOnce() {
		
		Play(Level(Axes, count: 5, one: 450, two: 451));
		// Checked on the loaded board before any move: the three runs count as finished.
		Assert.True(Lm.CheckFinishedMove());
		// Nine plain gems: 10 + 20 + ... + 90.
		Assert.Equal(450, Lm.GetCollectedScore());
		// 450 is exactly the one-star mark and one short of two.
		Assert.Equal(1, Lm.GetStarsCount(450));
		
		Game.Find("LevelLoader").GetComponent<LevelLoader>().levelXML[1] = new TextAsset(Level(Cross, count: 9));
		// Reloading with a new file and waiting one frame puts the Cross board in place.
		Lm.LoadLevel(1);
		TestGame.Run("wait 0");
		Assert.True(Lm.CheckFinishedMove());
		// Five targets, the corner once: 80 + 110 + 140 + 170 + 200.
		Assert.Equal(5, Lm.targetsCountDictionary[101]);
		Assert.Equal(700, Lm.GetCollectedScore());
	}
	
	[Fact]
	public void ClearedCellsRefillInCascades() {
		
		Play(Level(Drop));
		Assert.True(Lm.CheckFinishedMove());
		// Clears the runs and starts the fall; one second lets it settle before the next check.
		Lm.UpdateGrid();
		TestGame.Run("wait 1");
		Assert.True(Lm.AllItemsInIdle());
		// The 103 that fell into the bottom row lines up with the two behind it.
		Assert.True(Lm.CheckFinishedMove());
		Assert.True(Lm.GetCollectedScore() >= 10 + 20 + 30);
		Lm.UpdateGrid();
		TestGame.Run("wait 1");
		// Four rows of three by three: all 36 cells are filled again.
		Assert.Equal(36, Cells(TestGame.Run("show")).Count);
	}
	
	[Fact]
	public void ALoadedBoardHasNoRunAndABrokenLevelFileIsRefused() {
		
		Play(level: 5);
		// Ten reloads of level 5, none starting with a run.
		for (int i = 0; i < 10; i++) {
			Lm.LoadLevel(5);
			TestGame.Run("wait 0");
			Assert.False(Lm.CheckFinishedMove());
		}
		
		// The only col2 holding that list is row 2's, so the error names 2, 2 and no gem is shown.
		string said = Play(Level(Swap).Replace("<col2>103,102,101</col2>", ""));
		Assert.Contains("Level load error. Column error! 2, 2", said);
		Assert.Contains("LoadLevel failed!", said);
		Assert.Empty(Cells(TestGame.Run("show")));
	}
}
