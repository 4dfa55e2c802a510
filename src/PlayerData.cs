using System;

/// <summary>
/// The player's saved progress: lives, diamonds, purchases and the best result of each completed
/// level. Lives below MaxLives come back one every LifeMinutes, counted from livesTime, so the
/// clock keeps running while the game is closed.
/// </summary>
[Serializable]
public class PlayerData {
	
	public const int MaxLives = 5;
	public const int LifeMinutes = 20;
	
	public bool tutorialPlayed;
	
	private int lives = MaxLives;
	// DateTime ticks of the last life regained, or of the first life lost from full
	private long livesTime;
	
	private int diamonds;
	private bool adFree;
	private bool dontRateAgain;
	
	// Indexed by level number and grown as levels are completed. A level can be completed with no
	// stars, so completion has its own flag.
	private bool[] levelDone = new bool[0];
	private int[] levelScore = new int[0];
	private int[] levelStars = new int[0];
	
	/* ---------------------------------------------------------- */
	
	/// <summary>
	/// Reading the count first adds the lives regained since the last look.
	/// </summary>
	public int Lives {
		get {
			RegenerateLives();
			return lives;
		}
	}
	
	public int Diamonds {
		get { return diamonds; }
	}
	
	public bool AdFree {
		get { return adFree; }
	}
	
	public void SetAdFree(bool value) {
		adFree = value;
	}
	
	public bool DontRateAgain() {
		return dontRateAgain;
	}
	
	public void SetDontRateAgain(bool value) {
		dontRateAgain = value;
	}
	
	public void IncreaseDiamonds(int count) {
		diamonds += count;
	}
	
	// Callers check the balance before spending
	public void DecreaseDiamonds(int count) {
		diamonds -= count;
	}
	
	#region Lives
	
	/// <summary>
	/// Bought lives may take the count past MaxLives; only regeneration stops there.
	/// </summary>
	public void IncreaseLives(int count) {
		RegenerateLives();
		lives += count;
	}
	
	/// <summary>
	/// Losing a life from full starts the countdown to the next one; below full the running
	/// countdown carries on.
	/// </summary>
	public void DecreaseLives() {
		RegenerateLives();
		
		if (lives <= 0) {
			return;
		}
		
		if (lives >= MaxLives) {
			livesTime = DateTime.Now.Ticks;
		}
		lives--;
	}
	
	/// <summary>
	/// Returns the text shown beside the lives count: "Full", or the time to the next life as
	/// mm:ss, rounded up so it never reads 00:00 before the life has come.
	/// </summary>
	public string GetLivesStatus(out int livesCount) {
		
		RegenerateLives();
		livesCount = lives;
		
		if (lives >= MaxLives) {
			return "Full";
		}
		
		TimeSpan left = TimeSpan.FromMinutes(LifeMinutes) - new TimeSpan(DateTime.Now.Ticks - livesTime);
		int seconds = Math.Max(0, (int)Math.Ceiling(left.TotalSeconds));
		
		return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
	}
	
	/// <summary>
	/// Adds one life for each whole period since livesTime and moves livesTime on by those
	/// periods, so the part of a period already waited is kept.
	/// </summary>
	private void RegenerateLives() {
		
		if (lives >= MaxLives) {
			return;
		}
		
		long now = DateTime.Now.Ticks;
		long period = TimeSpan.FromMinutes(LifeMinutes).Ticks;
		
		long gained = (now - livesTime) / period;
		if (gained > 0) {
			lives = (int)Math.Min(MaxLives, lives + gained);
			livesTime += gained * period;
		}
	}
	
	#endregion
	
	#region Levels
	
	/// <summary>
	/// Returns false, with zero score and stars, for a level not completed yet.
	/// </summary>
	public bool GetLevelData(int level, out int bestScore, out int stars) {
		
		bestScore = 0;
		stars = 0;
		
		if (level >= levelDone.Length || !levelDone[level]) {
			return false;
		}
		
		bestScore = levelScore[level];
		stars = levelStars[level];
		return true;
	}
	
	/// <summary>
	/// Marks the level completed and keeps the better of the old and new score, and of the old and
	/// new stars, each on its own.
	/// </summary>
	public void SetLevelScore(int level, int stars, int score) {
		
		if (level >= levelDone.Length) {
			Array.Resize(ref levelDone, level + 1);
			Array.Resize(ref levelScore, level + 1);
			Array.Resize(ref levelStars, level + 1);
		}
		
		levelDone[level] = true;
		levelScore[level] = Math.Max(levelScore[level], score);
		levelStars[level] = Math.Max(levelStars[level], stars);
	}
	
	/// <summary>
	/// The highest completed level, or 0 when none is; the map then opens at level 1.
	/// </summary>
	public int GetMaxLevel() {
		
		for (int q = levelDone.Length - 1; q > 0; q--) {
			if (levelDone[q]) {
				return q;
			}
		}
		return 0;
	}
	
	public int GetTotalScore() {
		
		int total = 0;
		for (int q = 0; q < levelScore.Length; q++) {
			total += levelScore[q];
		}
		return total;
	}
	
	#endregion
}
