/// <summary>
/// Fixed game numbers and the gem states.
/// </summary>
public static class GameConsts {
	
	/// <summary>
	/// Scoring bases that LevelManager reads once per cleared move. The level number is passed so
	/// that levels could score differently; for now all score alike.
	/// </summary>
	public static class Level {
		
		// Points for a plain gem, growing by 10 per gem within one clear
		public static int GetBaseScore(int level) {
			return 10;
		}
		
		// Points for a target gem start here and grow by 30 per gem within one clear
		public static int GetHitScore(int level) {
			return 50;
		}
	}
	
	/// <summary>
	/// A gem is Idle when it rests in its cell; the others last while it travels.
	/// </summary>
	public enum JewelStates {
		Idle,
		Swap,      // Moving to the cell it was swapped into
		Fall,      // Dropping into an emptied cell below
		Spawn,     // Entering the grid from above the top row
		Collect    // Flying to the chest before going back to its pool
	}
}
