using System;

/// <summary>
/// The start: dotnet run --project host [SCENE] [SAVE_DIR]. Builds the first scene (Loader by default),
/// then reads one command a line from standard input until quit or the end of input.
/// </summary>
public static class Program {
	
	public static int Main(string[] args) {
		
		string scene = args.Length > 0 ? args[0] : "Loader";
		string saveDir = args.Length > 1 ? args[1] : (Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? "save");
		
		Game.Start(scene, saveDir);
		
		string line;
		while (!Game.Quitted && (line = Console.ReadLine()) != null) {
			Game.Command(line);
		}
		
		if (!Game.Quitted) {
			Game.Command("quit");
		}
		return 0;
	}
}
