// Stand-in for Unity's engine: input as the host sets it for the current frame (see Engine).
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Ended }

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

	/// <summary>Escape is Android's back key.</summary>
	public enum KeyCode { Escape }

	public static class Input
	{
		public static int touchCount => Engine.touches.Count;
		public static Touch GetTouch(int index) => Engine.touches[index];
		public static bool GetKeyUp(KeyCode key) => Engine.keysUp.Contains(key);

		/// <summary>Buttons 0 to 2.</summary>
		public static bool GetMouseButton(int button) => Engine.mouseButtonsHeld[button];
		public static bool GetMouseButtonDown(int button) => Engine.mouseButtonsDown[button];
		public static bool GetMouseButtonUp(int button) => Engine.mouseButtonsUp[button];
		public static Vector3 mousePosition => Engine.mousePosition;
	}
}
