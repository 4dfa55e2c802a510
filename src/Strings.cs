/// <summary>
/// Texts shown by the game.
/// </summary>
public static class Strings {
	
	/// <summary>
	/// Header and note for each tutorial step, indexed by GUIHome's tutorialStep (0 to 6).
	/// </summary>
	public static class Tutorial {
		
		public static readonly string[] StepHeaders = {
			"Welcome!",
			"The cube",
			"Select a gem",
			"The sliders",
			"Find a move",
			"Possible moves",
			"Well done!"
		};
		
		public static readonly string[] StepNotes = {
			"Line up three gems of a kind\nto clear them and reach the goals.",
			"The gems fill a cube. Turn it with\none finger, pinch to zoom.",
			"Press Select to pick a gem\nwith the sliders.",
			"Drag the sliders to move the\nselection through rows, columns\nand layers.",
			"Press Next to see where\nthe selected gem can go.",
			"Boxes mark the swaps that make\na line. Press Confirm to swap.",
			"Three in a row! Cleared gems fill\nthe goals. Now try the levels."
		};
	}
}
