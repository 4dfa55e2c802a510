/*
 * Plays the Map scene through the TestGame host and checks what a player sees and what gets saved.
 * Each test makes a fresh save folder through Start, which can write a prepared player and restart
 * so that the Map loads it from disk. It then drives taps, drags, waits and back presses. Restarts
 * through Saved or TestGame.Start make a new GameManager, so P always reads the player of the
 * current run. Billing results are pushed in by raising OpenIABEventManager's events directly.
 */
using OnePF;
using UnityEngine;

/// <summary>The Map scene's jobs, played through the host.</summary>
public class MapTests {
	
	/// <summary>
	/// Path prefixes for dialog objects under the GUI camera, used where a bare name could be
	/// ambiguous.
	/// </summary>
	const string Gui = "GUIMap/GUICamera/";
	const string Lives = Gui + "LivesDlg/Dlg/";
	const string Shop = Gui + "BuyDiamondsDlg/Dlg/";
	
	/// <summary>
	/// This is read fresh on each use, because TestGame.Start clears the GameManager instance and a
	/// cached player would belong to the previous run.
	/// </summary>
	static PlayerData P => GameManager.Instance.gamePrefs.Player;
	
	/// <summary>
	/// The map scrolls along z, so the camera's z is the scroll position that the tests compare
	/// with item positions.
	/// </summary>
	static float CamZ => Game.Find("MainCamera").transform.position.z;
	
	/// <summary>
	/// Starts at Home (after a setup, saves the player it made and starts again) and plays into the
	/// Map: its first visit.
	/// </summary>
	static string Start(Action<PlayerData> setup = null) {
		
		// Each call gets a new temporary save folder, so tests share no progress.
		string dir = TestGame.Start("Home");
		if (setup != null) {
			setup(P);
			GameManager.Instance.Save();
			// The restart reloads the player from the folder just saved, so the Map sees the setup
			// as stored data rather than as the in-memory object.
			TestGame.Start("Home", dir);
		}
		TestGame.Run("tap PlayBtn", "wait 1");
		return dir;
	}
	
	/// <summary>The player as saved, read by a fresh start.</summary>
	static PlayerData Saved(string dir) {
		
		// This leaves the game at Home, so a caller that goes on must tap PlayBtn again to get
		// back to the Map.
		TestGame.Start("Home", dir);
		return P;
	}
	
	/// <summary>Home and back to the Map: the next visit.</summary>
	static string Revisit() {
		// The returned text is everything printed during the visit, which the interstitial test
		// searches.
		return TestGame.Run("back", "wait 1", "tap PlayBtn", "wait 1");
	}
	
	static bool Lit(string star) {
		// A star is lit when its renderer uses the material named StarActive.
		return Game.Find(star).GetComponent<Renderer>().sharedMaterial.name == "StarActive";
	}
	
	[Fact]
	public void ItemsShowProgressAndTheNextLevelIsUnlockedUnderTheCamera() {
		
		// Level 1 has 3 stars and level 2 has 1, so level 3 is the first without a score.
		Start(p => { p.SetLevelScore(1, 3, 3000); p.SetLevelScore(2, 1, 900); });
		
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.True(Lit("Map/MapLevel1/Active/Star3"));
		Assert.True(Lit("Map/MapLevel2/Active/Star1"));
		Assert.False(Lit("Map/MapLevel2/Active/Star2"));
		Assert.Equal(Game.Find("MapLevel3").transform.position.z, CamZ);
		
		// The next level opens, unplayed; a later one is locked.
		Assert.True(TestGame.Active("Map/MapLevel4/Deactive"));
		TestGame.Run("tap MapLevel4", "wait 1");
		Assert.False(TestGame.Active("LevelIntroDlg"));
		// Level 3 also has a Deactive child, so only tapping tells an openable level from a locked
		// one.
		Assert.True(TestGame.Active("Map/MapLevel3/Deactive"));
		TestGame.Run("tap MapLevel3", "wait 1");
		Assert.Equal("Level 3", TestGame.Text(Gui + "LevelIntroDlg/Dlg/Header"));
	}
	
	[Fact]
	public void WithEveryLevelDoneTheCameraStopsAtTheLastItem() {
		
		// With all 20 items scored there is no next level, so the camera stays on the last item.
		Start(p => { for (int l = 1; l <= 20; l++) p.SetLevelScore(l, 1, 100); });
		Assert.Equal(Game.Find("MapLevel20").transform.position.z, CamZ);
	}
	
	[Fact]
	public void DragScrollsKeepsMovingAfterReleaseAndSpringsBackPastTheEnd() {
		
		Start();
		float z = CamZ;
		// Dragging down by 100 px moves the camera up the map by as much (40 px a unit).
		TestGame.Run("drag MainCamera 0 -100");
		// The drag is 100 px at 40 px a unit, which gives 2.5 units, checked to two decimals.
		Assert.Equal(z + 2.5f, CamZ, 2);
		TestGame.Run("wait 1");
		// After a second without input the camera has coasted beyond 3 units.
		Assert.True(CamZ > z + 3f);
		
		// Dragged back past the first item, it eases back to the start of the map.
		TestGame.Run("wait 10", "drag MainCamera 0 800", "wait 1");
		Assert.Equal(0f, CamZ, 1);
	}
	
	[Fact]
	public void TappingALevelOpensItsIntroAndPlayStartsIt() {
		
		// A score of 2500 is stored with 2 stars, so Star2 shows and Star3 does not.
		Start(p => p.SetLevelScore(1, 2, 2500));
		TestGame.Run("tap MapLevel1", "wait 1");
		
		string d = Gui + "LevelIntroDlg/Dlg/";
		Assert.Equal("Level 1", TestGame.Text(d + "Header"));
		Assert.Equal("6", TestGame.Text(d + "Targets/Target0/Count"));
		Assert.Equal(101, Game.Find(d + "Targets/Target0/Image/jew").GetComponent<Jewel>().id);
		// Level 1 has a single target, so the second target slot is hidden.
		Assert.False(TestGame.Active(d + "Targets/Target1"));
		Assert.Equal("2500", TestGame.Text(d + "Score/ScoreTxt"));
		Assert.True(TestGame.Active(d + "Stars/Star2"));
		Assert.False(TestGame.Active(d + "Stars/Star3"));
		
		TestGame.Run("tap " + d + "PlayGameBtn", "wait 1");
		Assert.Equal("scene1", Application.loadedLevelName);
		Assert.Equal(1, GameManager.Instance.selectedLevel);
	}
	
	[Fact]
	public void PlayWithNoLivesOpensTheLivesShop() {
		
		// The player starts with 5 lives, as the lives-panel test shows, so five decreases leave
		// none.
		Start(p => { for (int l = 0; l < 5; l++) p.DecreaseLives(); });
		TestGame.Run("tap MapLevel1", "wait 1", "tap " + Gui + "LevelIntroDlg/Dlg/PlayGameBtn", "wait 1");
		
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.True(TestGame.Active("BuyLivesDlg"));
		Assert.StartsWith("You have no lives left", TestGame.Text(Gui + "BuyLivesDlg/Dlg/Info1/HeaderTxt"));
	}
	
	[Fact]
	public void TheTutorialItemShowsTheSlidesStepByStep() {
		
		Start();
		string d = Gui + "TutorialDlg/Dlg/";
		// MapLevel0 is the tutorial item, not a playable level.
		TestGame.Run("tap MapLevel0", "wait 1");
		Assert.True(TestGame.Active(d + "Step0"));
		
		// Two Next taps go from Step0 to Step2 and hide the earlier slide.
		TestGame.Run("tap TutorialNewNextBtn", "tap TutorialNewNextBtn");
		Assert.True(TestGame.Active(d + "Step2"));
		Assert.False(TestGame.Active(d + "Step0"));
		TestGame.Run("tap TutorialNewNextBtn");
		Assert.True(TestGame.Active(d + "Step3"));
		// Step3 is the last slide, so Next disappears and only Exit remains.
		Assert.False(TestGame.Active("TutorialNewNextBtn"));
		
		TestGame.Run("tap TutorialNewExitBtn", "wait 1");
		Assert.False(TestGame.Active("TutorialDlg"));
		
		TestGame.Run("tap MapLevel0", "wait 1", "tap TutorialNewNextBtn");
		// A single Next after reopening reaches Step1, so the dialog starts again from Step0.
		Assert.True(TestGame.Active(d + "Step1"));
	}
	
	[Fact]
	public void LivesPanelCountsDownALostLifeAndItsPlusButtonsOpenTheShops() {
		
		Start(p => { p.DecreaseLives(); p.IncreaseDiamonds(7); });
		Assert.Equal("4", TestGame.Text(Lives + "Lives/Count"));
		Assert.Equal("7", TestGame.Text(Lives + "Diamond/Count"));
		string status = TestGame.Text(Lives + "Lives/Status");
		// The countdown has just started, so it reads 20:00 or has fallen by less than ten
		// seconds.
		Assert.Matches("^(20:00|19:5[0-9])$", status);
		
		// Thread.Sleep lets over a second of real time pass, and the game wait that follows lets
		// the panel redraw, so the status text must differ.
		Thread.Sleep(1100);
		TestGame.Run("wait 1");
		Assert.NotEqual(status, TestGame.Text(Lives + "Lives/Status"));
		
		TestGame.Run("tap LivePlusBtn", "wait 1");
		Assert.True(TestGame.Active("BuyLivesDlg"));
		TestGame.Run("tap BuyLivesExitBtn", "wait 1", "tap DiamondPlusBtn", "wait 1");
		Assert.False(TestGame.Active("BuyLivesDlg"));
		Assert.True(TestGame.Active("BuyDiamondsDlg"));
	}
	
	[Fact]
	public void WithFullLivesThereIsNoLivesPlusButton() {
		
		Start();
		Assert.Equal("Full", TestGame.Text(Lives + "Lives/Status"));
		Assert.False(TestGame.Active("LivePlusBtn"));
	}
	
	[Fact]
	public void ALifeCosts11DiamondsElseTheDiamondShopOpens() {
		
		// With 4 lives and 12 diamonds, one life at 11 diamonds leaves 1 diamond and 5 lives.
		string dir = Start(p => { p.DecreaseLives(); p.IncreaseDiamonds(12); });
		TestGame.Run("tap LivePlusBtn", "wait 1", "tap BuyLivesBtn", "wait 1");
		Assert.Equal(5, P.Lives);
		Assert.Equal(1, P.Diamonds);
		Assert.False(TestGame.Active("BuyLivesDlg"));
		Assert.Equal("1", TestGame.Text(Lives + "Diamond/Count"));
		
		PlayerData saved = Saved(dir);
		Assert.Equal(5, saved.Lives);
		Assert.Equal(1, saved.Diamonds);
		
		// One diamond short of a life: the diamond shop instead.
		P.DecreaseLives();
		TestGame.Run("tap PlayBtn", "wait 1", "tap LivePlusBtn", "wait 1", "tap BuyLivesBtn", "wait 1");
		Assert.Equal(4, P.Lives);
		Assert.True(TestGame.Active("BuyDiamondsDlg"));
	}
	
	[Fact]
	public void DiamondShopTiersFailUnpaidAndAPaidPurchaseIsCreditedAndSaved() {
		
		string dir = Start();
		TestGame.Run("tap DiamondPlusBtn", "wait 1");
		// The tiers are read from their buttons, tier 1 to 4.
		string[] counts = Enumerable.Range(1, 4).Select(t => TestGame.Text(Shop + "Active/BuyDiamondsTier" + t + "Btn/Count")).ToArray();
		Assert.Equal(new[] { "20", "54", "120", "250" }, counts);
		
		// The host's billing fails unpaid purchases and prints the failure, which the captured
		// output shows.
		string output = TestGame.Run("tap BuyDiamondsTier2Btn", "wait 1");
		Assert.Contains("purchaseProduct sku_diamonds_tier2 failed (unpaid)", output);
		Assert.Equal("Unable to make purchase.\nPlease try again", TestGame.Text(Shop + "Processing/Note"));
		Assert.Equal(0, P.Diamonds);
		
		// Raising the success event stands in for the store's callback. Tier 3 grants the 120
		// shown on its button.
		OpenIABEventManager.purchaseSucceededEvent(new Purchase { Sku = "sku_diamonds_tier3" });
		Assert.Equal("Purchase success!\n120 diamonds added.", TestGame.Text(Shop + "Processing/Note"));
		TestGame.Run("tap BuyDiamondsContinueBtn", "wait 2");
		Assert.False(TestGame.Active("BuyDiamondsDlg"));
		Assert.Equal("120", TestGame.Text(Lives + "Diamond/Count"));
		Assert.Equal(120, Saved(dir).Diamonds);
	}
	
	[Fact]
	public void PurchasesLeftInTheInventoryAreCreditedOnce() {
		
		string dir = Start();
		TestGame.Run("tap DiamondPlusBtn", "wait 1");
		Inventory left = new Inventory();
		left.purchases.Add(new Purchase { Sku = "sku_diamonds_tier1" });
		left.purchases.Add(new Purchase { Sku = "sku_diamonds_tier4" });
		// Tier 1 (20) plus tier 4 (250) gives 270.
		OpenIABEventManager.queryInventorySucceededEvent(left);
		Assert.Equal("Added 270 Diamonds from previous purchases.", TestGame.Text(Shop + "PrevPurchaseNote"));
		
		// Consumed: the next query finds nothing more.
		TestGame.Run("tap BuyDiamondExitBtn", "wait 2", "tap DiamondPlusBtn", "wait 1");
		// No note on reopening means the two purchases were consumed and not credited again.
		Assert.False(TestGame.Active(Shop + "PrevPurchaseNote"));
		Assert.Equal(270, Saved(dir).Diamonds);
	}
	
	[Fact]
	public void RateDialogOpensOnEveryFifthVisitPastLevel10() {
		
		// A score on level 11 puts the player past level 10. Start itself is visit 1, which shows
		// no dialog.
		string dir = Start(p => p.SetLevelScore(11, 1, 100));
		Assert.False(TestGame.Active("RateDlg"));
		Revisit();
		Assert.True(TestGame.Active("RateDlg"));
		TestGame.Run("tap RateNotNowBtn", "wait 1");
		Assert.False(TestGame.Active("RateDlg"));
		
		for (int visit = 3; visit <= 7; visit++) {
			Revisit();
			// Visits 2 and 7 show the dialog, five apart; visits 3 to 6 do not.
			Assert.Equal(visit == 7, TestGame.Active("RateDlg"));
		}
		string output = TestGame.Run("tap RateOkBtn");
		Assert.Contains("OpenURL: market://details?id=", output);
		Assert.False(TestGame.Active("RateDlg"));
		// Rating also sets the stored never-again flag.
		Assert.True(Saved(dir).DontRateAgain());
	}
	
	[Fact]
	public void DontAskAgainStopsTheRateDialog() {
		
		Start(p => p.SetLevelScore(11, 1, 100));
		Revisit();
		TestGame.Run("tap RateDontAskAgainBtn", "wait 1");
		// Visit 7 would otherwise show the dialog, as the test above shows.
		for (int visit = 3; visit <= 7; visit++) {
			Revisit();
		}
		Assert.False(TestGame.Active("RateDlg"));
	}
	
	[Fact]
	public void OtherVisitsAskForAnInterstitialButNotOnceAdFree() {
		
		// One interstitial in two minutes at most.
		TestGame.Start("Home");
		// The first visit of a run asks for an interstitial; a visit right after it does not.
		Assert.Contains("Chartboost: showInterstitial", TestGame.Run("tap PlayBtn", "wait 1"));
		Assert.DoesNotContain("showInterstitial", Revisit());
		// After 120 seconds of game time an interstitial may be asked for again.
		TestGame.Run("wait 120");
		Assert.Contains("Chartboost: showInterstitial", Revisit());
		
		// The ad-free flag is set on the live player, with the two minutes passed, so only that
		// flag keeps the ad away.
		P.SetAdFree(true);
		TestGame.Run("wait 120");
		Assert.DoesNotContain("showInterstitial", Revisit());
	}
	
	[Fact]
	public void MenuOpensAndClosesAndHomeButtonGoesHome() {
		
		Start();
		TestGame.Run("tap MenuBtn", "wait 1");
		Assert.True(TestGame.Active("MenuDlg"));
		// The menu button toggles the menu dialog.
		TestGame.Run("tap MenuBtn", "wait 1");
		Assert.False(TestGame.Active("MenuDlg"));
		
		TestGame.Run("tap MenuBtn", "wait 1", "tap SettingsBtn", "wait 1");
		Assert.True(TestGame.Active("SettingsDlg"));
		TestGame.Run("tap SettingsExitBtn", "wait 1", "tap HomeBtn", "wait 1");
		Assert.Equal("Home", Application.loadedLevelName);
	}
	
	[Fact]
	public void BackClosesAnOpenDialogFirstThenGoesHome() {
		
		Start();
		// The first back only closes the level intro and stays on the Map; the second leaves for
		// Home.
		TestGame.Run("tap MapLevel1", "wait 1", "back", "wait 1");
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.False(TestGame.Active("LevelIntroDlg"));
		TestGame.Run("back", "wait 1");
		Assert.Equal("Home", Application.loadedLevelName);
	}
}
