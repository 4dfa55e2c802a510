using System;
using UnityEngine;

/// <summary>
/// Makes scene objects by path, as the inspector would lay them out: "A/B/C" finds or makes each
/// part, and the last one gets the given components.
/// </summary>
public static class Make {
	
	public static GameObject Obj(string path, params Type[] components) {
		
		Transform tr = null;
		foreach (string part in path.Split('/')) {
			Transform next = tr != null ? tr.Find(part) : Root(part);
			if (next == null) {
				next = new GameObject(part).transform;
				next.parent = tr;
				next.localPosition = Vector3.zero;
			}
			tr = next;
		}
		foreach (Type t in components) {
			tr.gameObject.AddComponent(t);
		}
		return tr.gameObject;
	}
	
	public static T Add<T>(string path) where T : Component {
		return Obj(path, typeof(T)).GetComponent<T>();
	}
	
	/// <summary>A tapped GUI part: tag, layer and a box of the given size at a local position.</summary>
	public static GameObject Button(string path, float x, float y, float w = 1f, float h = 1f, string tag = "UIButton") {
		
		GameObject go = Obj(path);
		go.tag = tag;
		go.layer = LayerMask.NameToLayer("UI");
		go.transform.localPosition = new Vector3(x, y, 0f);
		go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
		return go;
	}
	
	public static TextMesh Text(string path, string text = "") {
		
		TextMesh tm = Add<TextMesh>(path);
		tm.text = text;
		return tm;
	}
	
	public static AudioClip Clip(string name) {
		return new AudioClip { name = name };
	}
	
	static Transform Root(string name) {
		
		foreach (GameObject go in Engine.AllObjects()) {
			if (go.transform.parent == null && go.name == name) {
				return go.transform;
			}
		}
		return null;
	}
}
