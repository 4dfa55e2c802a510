using System;
using UnityEngine;

/// <summary>
/// The scenes Unity would load, built in code: each makes only the objects its scripts use.
/// </summary>
public static partial class Scenes {
	
	public static void Build(string name) {
		
		switch (name) {
		case "Loader": Loader(); break;
		case "Home": Home(); break;
		case "Map": Map(); break;
		case "scene1": Scene1(); break;
		default: Debug.LogError("No scene " + name); break;
		}
	}
}
