// Stand-in for Unity's engine: camera, screen and plain renderers, materials, textures and animators (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>Pixels.</summary>
		public static int width => 480;
		public static int height => 800;
	}

	/// <summary>
	/// Orthographic (the only projection here): maps pixels of Screen.width × Screen.height through
	/// the camera's position and rotation, orthographicSize being half the view's height in world
	/// units.
	/// </summary>
	public class Camera : Behaviour
	{
		/// <summary>Kept as set; the projection is orthographic whatever it says.</summary>
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }

		/// <summary>The first active, enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.AllObjects())
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		/// <summary>Half the view's width and height in world units.</summary>
		Vector2 HalfView => new Vector2(orthographicSize * Screen.width / Screen.height, orthographicSize);

		/// <summary>z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector2 h = HalfView;
			Vector3 local = new Vector3((p.x / Screen.width * 2f - 1f) * h.x, (p.y / Screen.height * 2f - 1f) * h.y, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector2 h = HalfView;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			return new Vector3((local.x / h.x + 1f) / 2f * Screen.width, (local.y / h.y + 1f) / 2f * Screen.height, local.z);
		}

		/// <summary>From the pixel on the near plane (0.3 in front), along forward.</summary>
		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0.3f)), transform.forward);

		/// <summary>
		/// Renders now (nothing is drawn): each enabled image effect on the camera's object gets
		/// OnRenderImage with the picture so far, the last one writing into targetTexture.
		/// </summary>
		public void Render()
		{
			Type[] both = { typeof(RenderTexture), typeof(RenderTexture) };
			List<(MonoBehaviour mb, MethodInfo m)> effects = new List<(MonoBehaviour, MethodInfo)>();
			foreach (Component c in gameObject.components)
				if (c is MonoBehaviour mb && !mb.destroyed && mb.enabled
					&& mb.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, both, null) is MethodInfo m)
					effects.Add((mb, m));
			RenderTexture source = new RenderTexture(Screen.width, Screen.height, 24);
			for (int i = 0; i < effects.Count; i++)
			{
				RenderTexture destination = i == effects.Count - 1 ? targetTexture : new RenderTexture(Screen.width, Screen.height, 24);
				try { effects[i].m.Invoke(effects[i].mb, new object[] { source, destination }); }
				catch (TargetInvocationException e) { Engine.LogException(e.InnerException ?? e); }
				source = destination;
			}
		}
	}

	/// <summary>World bounds: empty at the object's position unless a renderer knows better.</summary>
	public class Renderer : Component
	{
		public Material sharedMaterial { get; set; }

		/// <summary>Only set by the game (Unity would make the renderer its own copy when it is read).</summary>
		public Material material { set => sharedMaterial = value; }

		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	/// <summary>On a TextMesh's object, its bounds are the text's box.</summary>
	public class MeshRenderer : Renderer
	{
		public override Bounds bounds => GetComponent<TextMesh>()?.TextBounds() ?? base.bounds;
	}

	/// <summary>
	/// 3D text, anchored at its upper left. Its MeshRenderer's bounds grow with the text: each
	/// character 0.8 wide and each line 1.6 high (Unity's 0.05 and 0.1 × the default font size
	/// 16), times the lossy scale.
	/// </summary>
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;

		internal Bounds TextBounds()
		{
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			Vector3 s = transform.lossyScale;
			float w = longest * 0.8f * Math.Abs(s.x), h = lines.Length * 1.6f * Math.Abs(s.y);
			return new Bounds(transform.position + transform.rotation * new Vector3(w / 2f, -h / 2f, 0f), new Vector3(w, h, 0f));
		}
	}

	/// <summary>Its bounds are the sprite's size times the lossy scale.</summary>
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Vector3 size = Vector3.Scale(sprite.bounds.size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(sprite.bounds.center), new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
			}
		}
	}

	/// <summary>
	/// A picture of rect.width × rect.height pixels at pixelsPerUnit about its pivot (0..1 of the
	/// rect); new Sprite() is one world unit square about its centre.
	/// </summary>
	public class Sprite : Object
	{
		internal Bounds bounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
			return new Sprite { bounds = new Bounds(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f), size) };
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	/// <summary>Keeps what is set on it; nothing is drawn.</summary>
	public class Material : Object
	{
		/// <summary>A blank material (a convenience for the host; Unity's need a shader).</summary>
		public Material() { }

		public Material(Shader shader) { this.shader = shader; name = shader?.name; }

		public Shader shader { get; }
		public Texture mainTexture { get; set; }
	}

	public class Texture : Object
	{
		internal Texture(int width, int height) { this.width = width; this.height = height; }

		public int width { get; }
		public int height { get; }
	}

	public enum TextureFormat { RGB24 }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : base(width, height) { }

		/// <summary>Nothing is rendered, so there are no pixels to read.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : base(width, height) { }
	}

	public static class Graphics
	{
		/// <summary>Sets source as the material's _MainTex; nothing is drawn.</summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			if (mat != null) mat.mainTexture = source;
		}
	}

	/// <summary>There are no animations: a trigger does nothing.</summary>
	public class Animator : Behaviour
	{
		public void SetTrigger(string name) { }
	}
}
