using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Runs the host as a player would: a fresh start (a new GameManager, as a new process has) and
/// commands, returning what the game printed meanwhile.
/// </summary>
public static class TestGame {
	
	/// <summary>Starts in the given save folder (a new one when null) and returns the folder.</summary>
	public static string Start(string scene = "Loader", string dir = null) {
		
		dir ??= Directory.CreateTempSubdirectory("game").FullName;
		NewGameManager();
		// Nor does a new process keep the sign-in state, or the old objects' sign-in and billing listeners.
		foreach (FieldInfo f in typeof(FBManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Concat(typeof(OpenIABEventManager).GetFields())) {
			f.SetValue(null, f.FieldType == typeof(bool) ? false : null);
		}
		SPFacebook.instance.Logout();
		SPFacebook.instance.appScores.Clear();
		((System.Collections.IDictionary)typeof(SPFacebook).GetField("listeners", BindingFlags.Instance | BindingFlags.NonPublic)
			.GetValue(SPFacebook.instance)).Clear();
		Capture(() => Game.Start(scene, dir));
		return dir;
	}
	
	/// <summary>As a restarted game has: the next use of Instance makes it anew from the save.</summary>
	public static void NewGameManager() {
		typeof(GameManager).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
			.First(f => f.FieldType == typeof(GameManager)).SetValue(null, null);
	}
	
	/// <summary>Carries out each command and returns what was printed.</summary>
	public static string Run(params string[] commands) {
		
		return Capture(() => {
			foreach (string c in commands) {
				Game.Command(c);
			}
		});
	}
	
	public static string Text(string nameOrPath) {
		return Game.Find(nameOrPath).GetComponent<TextMesh>().text;
	}
	
	public static bool Active(string nameOrPath) {
		return Game.Find(nameOrPath) != null;
	}
	
	public static string Capture(System.Action action) {
		
		TextWriter old = System.Console.Out;
		StringWriter sw = new StringWriter();
		System.Console.SetOut(sw);
		try {
			action();
		}
		finally {
			System.Console.SetOut(old);
		}
		return sw.ToString();
	}
}
