/*
 * Drives the core objects directly rather than through taps: saved preferences round-tripped
 * through a new GameManager, the lives clock, per-level records, gem movement states, the gem pool
 * and the sound switch. The constructor resets the engine, points its data path at this instance's
 * temporary folder and only then builds the GameManager, so that manager finds no save. Dispose
 * fails the test on any exception the engine caught, then resets the engine and deletes the
 * folder.
 */
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game's own core: saved progress, lives, level records, gem moves and pools, and sound.
/// Each test starts a fresh engine and a fresh GameManager saving to its own folder.
/// </summary>
public class CoreTests : IDisposable {
	
	readonly string dir = Directory.CreateTempSubdirectory("core").FullName;
	
	public CoreTests() {
		Engine.Reset();
		Engine.persistentDataPath = dir;
		TestGame.NewGameManager();
	}
	
	public void Dispose() {
		Assert.Empty(Engine.exceptions);
		Engine.Reset();
		Directory.Delete(dir, true);
	}
	
	/// <summary>
	/// Read anew on each use, so after TestGame.NewGameManager it is the reloaded player.
	/// </summary>
	static PlayerData Player => GameManager.Instance.gamePrefs.Player;
	
	/// <summary>Moves the lives clock back, as if that much time had passed.</summary>
	static void PassTime(TimeSpan time) {
		// The private tick count is moved back by reflection, so the lives clock owes that span of
		// refill.
		FieldInfo f = typeof(PlayerData).GetField("livesTime", BindingFlags.Instance | BindingFlags.NonPublic);
		f.SetValue(Player, (long)f.GetValue(Player) - time.Ticks);
	}
	
	static void Steps(int frames) {
		for (int i = 0; i < frames; i++) Engine.Step();
	}
	
	[Fact]
	public void SavedGameLoadsBackInANewGameManager() {
		Player.DecreaseLives();
		Player.IncreaseDiamonds(20);
		Player.SetLevelScore(1, 2, 640);
		Player.tutorialPlayed = true;
		GameManager.Instance.gamePrefs.Settings.ToggleAudio();
		GameManager.Instance.ToggleMusic();
		GameManager.Instance.Save();
		
		// The new manager must read back everything Save wrote to the folder.
		TestGame.NewGameManager();
		
		Assert.Equal(4, Player.Lives);
		Assert.Equal(20, Player.Diamonds);
		Assert.True(Player.GetLevelData(1, out int best, out int stars));
		Assert.Equal((640, 2), (best, stars));
		Assert.True(Player.tutorialPlayed);
		Assert.False(GameManager.Instance.gamePrefs.Settings.AudioOn);
		Assert.False(GameManager.Instance.gamePrefs.Settings.MusicOn);
	}
	
	[Fact]
	public void MissingSaveGivesANewPlayer() {
		Assert.False(File.Exists(Path.Combine(dir, "gameprefs.dat")));
		Assert.Equal(5, Player.Lives);
		Assert.Equal(0, Player.Diamonds);
		Assert.Equal(0, Player.GetTotalScore());
		Assert.False(Player.tutorialPlayed);
	}
	
	[Fact]
	public void LostLivesComeBackOneAtATimeUpToFive() {
		Assert.Equal("Full", Player.GetLivesStatus(out int lives));
		Player.DecreaseLives();
		Player.DecreaseLives();
		Player.DecreaseLives();
		
		// Three lives lost leave 2, with 20 minutes to the next; 19:59 allows for a second ticking
		// by.
		Assert.Matches(@"^(20:00|19:59)$", Player.GetLivesStatus(out lives));
		Assert.Equal(2, lives);
		
		// Worked: 25 minutes returns one life at the 20-minute mark and leaves 15 of the next 20,
		// so 3 lives and 15:00.
		PassTime(TimeSpan.FromMinutes(25));
		Assert.Matches(@"^(15:00|14:59)$", Player.GetLivesStatus(out lives));
		Assert.Equal(3, lives);
		
		PassTime(TimeSpan.FromMinutes(15));
		Assert.Equal(4, Player.Lives);
		
		// Far more time than needed, yet lives stop at five.
		PassTime(TimeSpan.FromHours(3));
		Assert.Equal("Full", Player.GetLivesStatus(out lives));
		Assert.Equal(5, lives);
	}
	
	[Fact]
	public void LevelScoresKeepTheBestAndAddUp() {
		Assert.Equal(0, Player.GetMaxLevel());
		
		Player.SetLevelScore(1, 2, 500);
		// Best score and stars are kept apart: 700 beats 500, while 1 star doesn't replace 2.
		Player.SetLevelScore(1, 1, 700);
		Player.SetLevelScore(3, 0, 100);
		
		Assert.True(Player.GetLevelData(1, out int best, out int stars));
		Assert.Equal((700, 2), (best, stars));
		Assert.True(Player.GetLevelData(3, out best, out stars));
		Assert.Equal((100, 0), (best, stars));
		// Level 2 was skipped, so it has no record, though the maximum is still 3; the total adds
		// the bests, 700 + 100 = 800.
		Assert.False(Player.GetLevelData(2, out best, out stars));
		Assert.Equal(3, Player.GetMaxLevel());
		Assert.Equal(800, Player.GetTotalScore());
	}
	
	[Fact]
	public void GemMovesReachTheirPointOverFramesAndEndIdle() {
		Jewel gem = null;
		Engine.Build(() => gem = new GameObject("Gem101").AddComponent<Jewel>());
		
		foreach (Action<Vector3> move in new Action<Vector3>[] { gem.MoveTo, gem.MoveDown, gem.CreateNew }) {
			Vector3 target = gem.transform.position + new Vector3(0f, -2f, 0f);
			move(target);
			
			// One frame in, the gem is moving and short of the target, so the move is animated.
			Steps(1);
			Assert.NotEqual(GameConsts.JewelStates.Idle, gem.state);
			Assert.True(gem.transform.position != target);
			
			Steps(60);
			Assert.Equal(GameConsts.JewelStates.Idle, gem.state);
			Assert.True(gem.transform.position == target);
		}
	}
	
	[Fact]
	public void CollectedGemFliesToTheChestAndReturnsToItsPool() {
		GameObject prefab = new GameObject("Gem102");
		prefab.AddComponent<Jewel>();
		prefab.AddComponent<BoxCollider>();
		prefab.SetActive(false);
		ObjectPooler pool = null;
		Engine.Build(() => pool = new GameObject("Pool").AddComponent<ObjectPooler>());
		// No growth and one object: while that object is active the pool has nothing to give.
		pool.willGrow = false;
		pool.InitPool(prefab, 1);
		
		GameObject go = pool.GetPooledObject();
		go.SetActive(true);
		Assert.Null(pool.GetPooledObject());
		
		Vector3 chest = new Vector3(0f, 10f, 0f);
		go.GetComponent<Jewel>().SetCollected(chest, chest);
		Steps(1);
		Assert.True(go.activeSelf);
		Assert.False(go.GetComponent<BoxCollider>().enabled);
		
		// On arrival the gem is hidden, set Idle and its collider restored, so the pool hands out
		// the same object again.
		Steps(120);
		Assert.False(go.activeSelf);
		Assert.Equal(GameConsts.JewelStates.Idle, go.GetComponent<Jewel>().state);
		Assert.True(go.GetComponent<BoxCollider>().enabled);
		Assert.Same(go, pool.GetPooledObject());
	}
	
	[Fact]
	public void AudioManagerPlaysNothingWhileSoundIsOff() {
		AudioClip clip = new AudioClip { name = "click" };
		Engine.Build(() => {
			GameObject go = new GameObject("AudioManager");
			go.AddComponent<AudioSource>();
			go.AddComponent<AudioManager>().audioClips = new[] { clip };
		});
		
		Action playAll = () => {
			AudioManager.Instance.PlayClip(clip);
			AudioManager.Instance.PlayClip(0);
			AudioManager.Instance.PlayClipAtPoint(clip, Vector3.zero);
		};
		
		// Sound starts on, so this turns it off.
		GameManager.Instance.gamePrefs.Settings.ToggleAudio();
		Assert.DoesNotContain("Sound:", TestGame.Capture(playAll));
		
		GameManager.Instance.gamePrefs.Settings.ToggleAudio();
		// Back on, each of the three calls prints its own line.
		Assert.Equal(3, TestGame.Capture(playAll).Split('\n').Count(l => l.Trim() == "Sound: click"));
	}
}
