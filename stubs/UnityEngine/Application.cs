// Stand-in for Unity's engine: time, application, debug log, resources, text assets and script attributes.
using System;

namespace UnityEngine
{
	/// <summary>Game time advances by Engine.Step: 1/60 s × timeScale a frame.</summary>
	public static class Time
	{
		internal static double timeDouble;

		public static float time => (float)timeDouble;
		public static float deltaTime { get; internal set; } = Engine.FrameTime;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }

		internal static void ResetTime()
		{
			timeDouble = 0;
			timeScale = 1f;
			deltaTime = Engine.FrameTime;
			frameCount = 0;
		}
	}

	public enum RuntimePlatform { Android }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>The scene changes at the end of the frame.</summary>
		public static void LoadLevel(string name) => Engine.RequestLevel(name);

		/// <summary>Only asks: the host reads Engine.quitRequested.</summary>
		public static void Quit() => Engine.quitRequested = true;

		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static int targetFrameRate { get; set; } = -1;
		public static string persistentDataPath => Engine.persistentDataPath;
	}

	/// <summary>Prints to Console.Out; warnings and errors are prefixed.</summary>
	public static class Debug
	{
		static string Text(object message) => message == null ? "Null" : message.ToString();

		public static void Log(object message) => Console.WriteLine(Text(message));
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + Text(message));
		public static void LogError(object message) => Console.WriteLine("Error: " + Text(message));
	}

	public static class Resources
	{
		/// <summary>Live GameObjects and components of the type, inactive ones included (assets are not tracked).</summary>
		public static Object[] FindObjectsOfTypeAll(Type type) => Object.FindAll(type, true).ToArray();

		/// <summary>Nothing to unload (Unity returns an AsyncOperation, which the game does not use).</summary>
		public static void UnloadUnusedAssets() { }
	}

	/// <summary>Text the host hands the game, e.g. new TextAsset(xml) { name = "level1" }.</summary>
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text ?? ""; }

		public string text { get; }
	}

	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public sealed class ExecuteInEditMode : Attribute { }

	/// <summary>AddComponent adds the required components first.</summary>
	public sealed class RequireComponent : Attribute
	{
		public readonly Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
