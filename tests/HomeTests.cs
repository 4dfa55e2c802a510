/*
 * Starts the game through the test host and plays the Home scene as a player would: the start-up
 * path, music and settings, credits and store links, the ad-free purchase, Facebook sign-in and
 * its leaderboard, the back key, and how dialogs and presses gate the buttons. Tests that check
 * saving start once, keep the returned folder and start again from it. Dispose fails any test
 * during which the engine caught an exception.
 */
using UnityEngine;

/// <summary>
/// The start and the Home scene's jobs, played through the host as a player would.
/// </summary>
public class HomeTests : IDisposable {
	
	const string Dlg = "GUIMain/GUICamera/";
	
	public void Dispose() {
		Assert.Empty(Engine.exceptions);
	}
	
	static PlayerData Player => GameManager.Instance.gamePrefs.Player;
	
	static AudioSource Music => Game.Find("GameMusic").GetComponent<AudioSource>();
	
	[Theory]
	[InlineData("Loader")]
	[InlineData("Home")]
	public void StartOpensHomeThroughTheLoader(string scene) {
		
		TestGame.Start(scene);
		
		// Either start ends in Home with its own music playing, unmuted.
		Assert.Equal("Home", Application.loadedLevelName);
		Assert.True(TestGame.Active("GUIMain/GUICamera/Buttons/PlayBtn"));
		Assert.Equal("HomeMusic", Music.clip.name);
		Assert.True(Music.isPlaying && !Music.mute);
	}
	
	[Fact]
	public void PlayLoadsTheMapAndTheMusicFollows() {
		
		TestGame.Start();
		TestGame.Run("tap PlayBtn", "wait 1");
		
		Assert.Equal("Map", Application.loadedLevelName);
		// The music clip changes with the scene.
		Assert.Equal("MapMusic", Music.clip.name);
	}
	
	[Fact]
	public void SettingsToggleAndAreSavedOnClose() {
		
		string dir = TestGame.Start();
		// Both switches are turned off in one visit.
		TestGame.Run("tap SettingsBtn", "wait 1", "tap MusicsBtn", "tap AudioBtn");
		
		Assert.Equal("Music Off", TestGame.Text(Dlg + "SettingsDlg/Dlg/MusicsBtn/Txt"));
		Assert.Equal("Sounds Off", TestGame.Text(Dlg + "SettingsDlg/Dlg/AudioBtn/Txt"));
		Assert.True(TestGame.Active(Dlg + "SettingsDlg/Dlg/MusicsBtn/Disable"));
		Assert.True(Music.mute);
		
		// With sounds off, closing prints no sound.
		Assert.DoesNotContain("Sound:", TestGame.Run("tap SettingsExitBtn", "wait 1"));
		Assert.False(TestGame.Active("SettingsDlg"));
		
		// Started again from the same folder, the saved settings apply before any dialog opens.
		TestGame.Start("Loader", dir);
		Assert.True(Music.mute);
		TestGame.Run("tap SettingsBtn", "wait 1");
		Assert.Equal("Music Off", TestGame.Text(Dlg + "SettingsDlg/Dlg/MusicsBtn/Txt"));
		Assert.Equal("Sounds Off", TestGame.Text(Dlg + "SettingsDlg/Dlg/AudioBtn/Txt"));
		
		TestGame.Run("tap MusicsBtn");
		// Turning music back on unmutes at once.
		Assert.False(Music.mute);
	}
	
	[Fact]
	public void CreditsShowTheVersionAndOpenTheLinks() {
		
		TestGame.Start();
		// Three link taps in one visit, each printing the address it opens.
		string output = TestGame.Run("tap CreditsBtn", "wait 1", "tap LandOfPeaceBtn", "tap CCByLicenseBtn", "tap PlayOnLoopBtn");
		
		Assert.Equal("Version 1.1", TestGame.Text("Version"));
		Assert.Contains("OpenURL: http://www.playonloop.com/2011-music-loops/land-of-peace/", output);
		Assert.Contains("OpenURL: https://creativecommons.org/licenses/by/3.0/", output);
		// The newline shows this address is printed alone, not only as the start of a longer one.
		Assert.Contains("OpenURL: http://www.playonloop.com/\n", output);
		
		TestGame.Run("tap CreditsExitBtn", "wait 1");
		Assert.False(TestGame.Active("CreditsDlg"));
	}
	
	[Fact]
	public void RateAndMoreGamesOpenTheStoreAndRatingIsSaved() {
		
		string dir = TestGame.Start();
		string output = TestGame.Run("tap RateGameBtn", "tap MoreGameBtn");
		
		Assert.Contains("OpenURL: market://details?id=", output);
		Assert.Contains("OpenURL: market://search?q=", output);
		
		TestGame.Start("Loader", dir);
		// Rating once is remembered across the restart.
		Assert.True(Player.DontRateAgain());
	}
	
	[Fact]
	public void AdFreeConnectsAndFailsUnpaid() {
		
		TestGame.Start();
		Assert.Contains("OpenIAB: init", TestGame.Run("tap AdFreeBtn", "wait 1"));
		// Once the store connects, both buy and restore are offered.
		Assert.True(TestGame.Active("BuyStoreAdFreeBtn"));
		Assert.True(TestGame.Active("BuyRestoreAdFreeBtn"));
		
		TestGame.Run("tap BuyStoreAdFreeBtn");
		// Unpaid, the purchase fails with a note, and the buy button goes.
		Assert.StartsWith("Unable to make purchase.", TestGame.Text("Note"));
		Assert.False(TestGame.Active("BuyStoreAdFreeBtn"));
		
		TestGame.Run("tap BuyAdFreeContinueBtn", "wait 1", "tap AdFreeBtn", "wait 1", "tap BuyRestoreAdFreeBtn");
		Assert.StartsWith("Purchase restore failed.", TestGame.Text("Note"));
		// The failed restore leaves the player without ad-free.
		Assert.False(Player.AdFree);
		
		TestGame.Run("tap BuyAdFreeExitBtn", "wait 1");
		Assert.False(TestGame.Active("BuyAdFreeDlg"));
	}
	
	[Fact]
	public void APaidAdFreePurchaseIsSavedAndHidesTheAdsForGood() {
		
		string dir = TestGame.Start();
		TestGame.Run("tap AdFreeBtn", "wait 1");
		// Raised by hand, as the store would raise it on a paid purchase of the ad-free item.
		string printed = TestGame.Capture(() => OpenIABEventManager.purchaseSucceededEvent(new OnePF.Purchase { Sku = "sku_ad_free" }));
		Assert.Contains("AdMob: Hide", printed);
		
		TestGame.Start("Home", dir);
		Assert.True(Player.AdFree);
		// After a restart the flag is kept, and Play shows no interstitial.
		Assert.DoesNotContain("showInterstitial", TestGame.Run("tap PlayBtn", "wait 1"));
	}
	
	[Fact]
	public void FacebookSignsInAndOutAndTheLeaderboardFollows() {
		
		TestGame.Start();
		Assert.True(TestGame.Active("Login"));
		Assert.False(TestGame.Active("Scores"));
		
		TestGame.Run("tap FBConnectBtn", "wait 1");
		Assert.True(TestGame.Active("SuccessConnect"));
		Assert.False(TestGame.Active("Connecting"));
		// The leaderboard switches over once the dialog is closed.
		Assert.True(TestGame.Active("Login"));
		
		TestGame.Run("tap FBDlgExitBtn", "wait 1");
		Assert.False(TestGame.Active("FBDlg"));
		Assert.True(TestGame.Active("Scores"));
		// Signed in with no levels played, the total is 0.
		Assert.Equal("Your score: 0", TestGame.Text("TotalScore"));
		// Connect again while signed in: the dialog shows success at once, and closes.
		TestGame.Run("tap FBConnectBtn", "wait 1");
		Assert.True(TestGame.Active("SuccessConnect"));
		TestGame.Run("tap FBDlgExitBtn", "wait 1");
		Assert.False(TestGame.Active("FBDlg"));
		
		// As the game scene does on completing a level, then back home.
		Player.SetLevelScore(1, 3, 1250);
		// The new total of 1250 is sent before Home reloads.
		FBManager.SubmitScore(Player.GetTotalScore());
		Application.LoadLevel("Home");
		TestGame.Run("wait 1");
		
		Assert.Equal("Your score: 1250", TestGame.Text("TotalScore"));
		// Only active score rows count: one row, the player's, ranked first.
		HighScoreItem[] rows = Engine.AllObjects().Where(go => go.activeInHierarchy)
			.Select(go => go.GetComponent<HighScoreItem>()).Where(h => h != null).ToArray();
		Assert.Single(rows);
		Assert.Equal("1250", rows[0].transform.Find("Score").GetComponent<TextMesh>().text);
		Assert.Equal("1", rows[0].transform.Find("Rank").GetComponent<TextMesh>().text);
		
		TestGame.Run("tap FacebookDisconnectBtn", "wait 1");
		Assert.True(TestGame.Active("Disconnected"));
		// Disconnecting signs the player out.
		Assert.False(FBManager.IsAuthenticated());
		TestGame.Run("tap FBDlgExitBtn", "wait 1");
		Assert.False(TestGame.Active("FBDlg"));
	}
	
	[Fact]
	public void BackClosesTheFrontDialogFirstThenQuitsAndSaves() {
		
		string dir = TestGame.Start();
		// Ad-free opened from the settings lies in front of them.
		TestGame.Run("tap SettingsBtn", "wait 1", "tap MusicsBtn", "tap " + Dlg + "SettingsDlg/Dlg/AdFreeBtn", "wait 1");
		Assert.True(TestGame.Active("BuyAdFreeDlg"));
		
		TestGame.Run("back", "wait 1");
		Assert.False(TestGame.Active("BuyAdFreeDlg"));
		Assert.True(TestGame.Active("SettingsDlg"));
		
		TestGame.Run("back", "wait 1");
		Assert.False(TestGame.Active("SettingsDlg"));
		// The second back closes the settings only; the third quits.
		Assert.False(Game.Quitted);
		
		Assert.Contains("OnApplicationQuit", TestGame.Run("back"));
		Assert.True(Game.Quitted);
		
		// Closing the settings by the back key did not save; quitting did.
		TestGame.Start("Loader", dir);
		Assert.False(GameManager.Instance.gamePrefs.Settings.MusicOn);
	}
	
	[Fact]
	public void AnOpenDialogBlocksTheButtonsBehindIt() {
		
		TestGame.Start();
		// Play is tapped under the open credits dialog.
		TestGame.Run("tap CreditsBtn", "wait 1", "tap PlayBtn", "wait 1");
		
		Assert.Equal("Home", Application.loadedLevelName);
		Assert.True(TestGame.Active("CreditsDlg"));
	}
	
	[Fact]
	public void APressFiresOnlyWhenReleasedOnTheSameButton() {
		
		TestGame.Start();
		// Released 200 units down, off the button, the press does nothing.
		TestGame.Run("drag PlayBtn 0 200", "wait 1");
		Assert.Equal("Home", Application.loadedLevelName);
		
		// A small slip that stays on the button still counts.
		TestGame.Run("drag PlayBtn 5 5", "wait 1");
		Assert.Equal("Map", Application.loadedLevelName);
	}
}
