using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Does Unity's part: loads scenes through Scenes.Build, steps frames of 1/60 s and turns the
/// commands (tap, drag, pinch, back, wait, show, quit) into a frame's input.
/// </summary>
public static class Game {
	
	public static bool Quitted;
	
	/// <summary>Builds the first scene in a fresh engine and lets it settle.</summary>
	public static void Start(string scene, string saveDir) {
		
		Engine.Reset();
		Directory.CreateDirectory(saveDir);
		Engine.persistentDataPath = Path.GetFullPath(saveDir);
		Engine.SceneBuilder = Scenes.Build;
		Engine.layers[8] = "Map";
		Engine.layers[9] = "Jewel";
		Engine.layers[10] = "Selection";
		Quitted = false;
		
		Engine.LoadScene(scene);
		Wait(1f);
	}
	
	/// <summary>Carries out one command line; unknown commands print a usage line.</summary>
	public static void Command(string line) {
		
		string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || Quitted) {
			return;
		}
		int needs = a[0] == "drag" ? 4 : a[0] == "tap" || a[0] == "pinch" || a[0] == "wait" ? 2 : 1;
		
		switch (a.Length < needs ? "" : a[0]) {
		case "tap":
			Vector3 p;
			if (a.Length == 3 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out p.x)) {
				p = new Vector3(p.x, Num(a[2]), 0f);
			}
			else if (!ScreenPoint(a[1], out p)) {
				return;
			}
			Touches(new Touch { position = p, phase = TouchPhase.Began });
			Touches(new Touch { position = p, phase = TouchPhase.Ended, tapCount = 1 });
			break;
		case "drag":
			if (ScreenPoint(a[1], out p)) {
				Drag(p, new Vector3(Num(a[2]), Num(a[3]), 0f));
			}
			break;
		case "pinch":
			Pinch(Num(a[1]));
			break;
		case "back":
			Engine.keysUp.Add(KeyCode.Escape);
			Frame();
			break;
		case "wait":
			Wait(Num(a[1]));
			break;
		case "show":
			Show();
			break;
		case "quit":
			Quit();
			break;
		default:
			Console.WriteLine("Commands: tap NAME|PATH, tap X Y, drag NAME DX DY, pinch PIXELS, back, wait SECONDS, show, quit");
			break;
		}
	}
	
	public static void Wait(float seconds) {
		
		for (int i = 0; i < Mathf.Max(1, (int)(seconds * 60f)) && !Quitted; i++) {
			Frame();
		}
	}
	
	/// <summary>One frame; a quit asked for by the game ends the run as the host's quit does.</summary>
	static void Frame() {
		
		Engine.Step();
		if (Engine.quitRequested) {
			Quit();
		}
	}
	
	static void Quit() {
		
		if (!Quitted) {
			Quitted = true;
			Engine.Quit();
			Console.WriteLine("Quit");
		}
	}
	
	static float Num(string s) {
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
	
	/// <summary>Sets the frame's touches (the mouse follows the first one) and runs the frame.</summary>
	static void Touches(params Touch[] touches) {
		
		Engine.touches.AddRange(touches);
		Engine.mousePosition = touches[0].position;
		Frame();
	}
	
	/// <summary>One finger down, ten moves adding up to the delta, then up.</summary>
	static void Drag(Vector3 p, Vector3 delta) {
		
		Touches(new Touch { position = p, phase = TouchPhase.Began });
		Vector3 step = delta / 10f;
		for (int i = 0; i < 10; i++) {
			p += step;
			Touches(new Touch { position = p, phase = TouchPhase.Moved, deltaPosition = step, deltaTime = 1f / 60f });
		}
		Touches(new Touch { position = p, phase = TouchPhase.Ended });
	}
	
	/// <summary>Two fingers about the screen's centre, opening (pixels &gt; 0) or closing.</summary>
	static void Pinch(float pixels) {
		
		Vector3 c = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		Vector3 d = new Vector3(100f, 0f, 0f), step = new Vector3(pixels / 20f, 0f, 0f);
		Touches(new Touch { fingerId = 0, position = c - d, phase = TouchPhase.Began }, new Touch { fingerId = 1, position = c + d, phase = TouchPhase.Began });
		for (int i = 0; i < 10; i++) {
			d += step;
			Touches(new Touch { fingerId = 0, position = c - d, deltaPosition = -step, phase = TouchPhase.Moved },
				new Touch { fingerId = 1, position = c + d, deltaPosition = step, phase = TouchPhase.Moved });
		}
		Touches(new Touch { fingerId = 0, position = c - d, phase = TouchPhase.Ended }, new Touch { fingerId = 1, position = c + d, phase = TouchPhase.Ended });
	}
	
	/// <summary>The active object by path or name, or null.</summary>
	public static GameObject Find(string nameOrPath) {
		
		return Engine.AllObjects().FirstOrDefault(go => go.activeInHierarchy && (go.name == nameOrPath || PathOf(go.transform) == nameOrPath));
	}
	
	public static string PathOf(Transform tr) {
		return tr.parent == null ? tr.name : PathOf(tr.parent) + "/" + tr.name;
	}
	
	/// <summary>The screen point of an object's centre through the frontmost active camera that sees its layer.</summary>
	static bool ScreenPoint(string nameOrPath, out Vector3 p) {
		
		p = Vector3.zero;
		GameObject go = Find(nameOrPath);
		Camera cam = go == null ? null : Camera(go.layer);
		if (cam == null) {
			Console.WriteLine("Not found: " + nameOrPath);
			return false;
		}
		p = cam.WorldToScreenPoint(Centre(go));
		return true;
	}
	
	public static Camera Camera(int layer) {
		
		return Engine.AllObjects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Camera>())
			.Where(c => c != null && c.enabled && (c.cullingMask & (1 << layer)) != 0).OrderByDescending(c => c.depth).FirstOrDefault();
	}
	
	static Vector3 Centre(GameObject go) {
		
		BoxCollider2D c2 = go.GetComponent<BoxCollider2D>();
		if (c2 != null) {
			return go.transform.position + (Vector3)c2.offset;
		}
		BoxCollider c = go.GetComponent<BoxCollider>();
		return c != null ? go.transform.TransformPoint(c.center) : go.transform.position;
	}
	
	/// <summary>The scene's name, the main camera's position, each active text by path, each active gem with its cell, id and screen point.</summary>
	static void Show() {
		
		Console.WriteLine("Scene: " + Application.loadedLevelName);
		if (UnityEngine.Camera.main != null) {
			Vector3 c = UnityEngine.Camera.main.transform.position;
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Camera {0:0.##} {1:0.##} {2:0.##}", c.x, c.y, c.z));
		}
		foreach (GameObject go in Engine.AllObjects().Where(g => g.activeInHierarchy)) {
			TextMesh tm = go.GetComponent<TextMesh>();
			if (tm != null) {
				Console.WriteLine("Text " + PathOf(go.transform) + ": " + tm.text);
			}
			Jewel j = go.GetComponent<Jewel>();
			if (j != null && UnityEngine.Camera.main != null) {
				Vector3 s = UnityEngine.Camera.main.WorldToScreenPoint(go.transform.position);
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Gem {0} id {1} at {2:0} {3:0}", Scenes.Cell(go), j.id, s.x, s.y));
			}
		}
	}
}
