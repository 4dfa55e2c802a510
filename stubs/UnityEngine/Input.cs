// Stand-in for Unity's engine: input as the host sets it for the current frame (see Engine).
using System;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	/// <summary>One finger; every field can be set by the host.</summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Unity's values; Escape is Android's back key.</summary>
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Home = 278, Menu = 319 }

	public static class Input
	{
		public static int touchCount => Engine.touches.Count;
		public static Touch GetTouch(int index) => Engine.touches[index];
		public static Touch[] touches => Engine.touches.ToArray();

		public static bool GetKey(KeyCode key) => Engine.keysHeld.Contains(key) || Engine.keysDown.Contains(key);
		public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => Engine.keysUp.Contains(key);

		public static bool GetMouseButton(int button) => Pressed(Engine.mouseButtonsHeld, button);
		public static bool GetMouseButtonDown(int button) => Pressed(Engine.mouseButtonsDown, button);
		public static bool GetMouseButtonUp(int button) => Pressed(Engine.mouseButtonsUp, button);
		public static Vector3 mousePosition => Engine.mousePosition;

		static bool Pressed(bool[] buttons, int button) => buttons != null && button >= 0 && button < buttons.Length && buttons[button];
	}
}
