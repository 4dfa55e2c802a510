// Stand-in for Unity's engine: camera, screen and plain renderers, materials, textures and animators (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>Pixels; the host may change them.</summary>
		public static int width { get; set; } = 480;
		public static int height { get; set; } = 800;
	}

	/// <summary>
	/// Maps pixels of Screen.width × Screen.height through the camera's position and rotation:
	/// orthographic (the default here) by orthographicSize, half the view's height in world units;
	/// otherwise by fieldOfView.
	/// </summary>
	public class Camera : Behaviour
	{
		float? m_Aspect;

		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;

		/// <summary>Screen.width / Screen.height unless set.</summary>
		public float aspect { get => m_Aspect ?? (float)Screen.width / Screen.height; set => m_Aspect = value; }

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

		float HalfHeight(float distance) => orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

		/// <summary>z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float hh = HalfHeight(p.z), hw = hh * aspect;
			Vector3 local = new Vector3((p.x / Screen.width * 2f - 1f) * hw, (p.y / Screen.height * 2f - 1f) * hh, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			float hh = HalfHeight(local.z), hw = hh * aspect;
			if (Math.Abs(hh) < 1e-9f) return new Vector3(Screen.width / 2f, Screen.height / 2f, local.z);
			return new Vector3((local.x / hw + 1f) / 2f * Screen.width, (local.y / hh + 1f) / 2f * Screen.height, local.z);
		}

		/// <summary>From the pixel on the near plane, along forward (orthographic) or away from the camera.</summary>
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}

		public RenderTexture targetTexture { get; set; }

		/// <summary>
		/// Renders now (nothing is drawn): each enabled image effect on the camera's object gets
		/// OnRenderImage with the picture so far, the last one writing into targetTexture.
		/// </summary>
		public void Render()
		{
			Type[] both = { typeof(RenderTexture), typeof(RenderTexture) };
			List<System.Reflection.MethodInfo> calls = new List<System.Reflection.MethodInfo>();
			List<MonoBehaviour> effects = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
			{
				System.Reflection.MethodInfo m = mb.GetType().GetMethod("OnRenderImage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, both, null);
				if (mb.enabled && m != null) { effects.Add(mb); calls.Add(m); }
			}
			RenderTexture source = new RenderTexture(Screen.width, Screen.height, 24);
			for (int i = 0; i < effects.Count; i++)
			{
				RenderTexture destination = i == effects.Count - 1 ? targetTexture : new RenderTexture(Screen.width, Screen.height, 24);
				try { calls[i].Invoke(effects[i], new object[] { source, destination }); }
				catch (System.Reflection.TargetInvocationException e) { Engine.LogException(e.InnerException ?? e); }
				source = destination;
			}
		}
	}

	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material m_Material;
		[NonSerialized] bool ownMaterial;

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }

		public Material sharedMaterial { get => m_Material; set { m_Material = value; ownMaterial = false; } }

		/// <summary>The renderer's own copy of its material, made on first use, as in Unity.</summary>
		public Material material
		{
			get
			{
				if (m_Material != null && !ownMaterial)
				{
					m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
					ownMaterial = true;
				}
				return m_Material;
			}
			set { m_Material = value; ownMaterial = true; }
		}

		/// <summary>World bounds; empty at the object's position for a plain renderer.</summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	/// <summary>A unit mesh scaled by the transform; on a TextMesh's object, the text's box.</summary>
	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				TextMesh tm = GetComponent<TextMesh>();
				if (tm != null) return tm.TextBounds();
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	/// <summary>
	/// 3D text. Its MeshRenderer's bounds grow with the text: each character is 0.05 × font size
	/// × characterSize wide and each line 0.1 × font size × characterSize high (font size 16 when
	/// 0), times the lossy scale, placed by the anchor.
	/// </summary>
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;

		internal Bounds TextBounds()
		{
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			float size = (fontSize > 0 ? fontSize : 16) * characterSize;
			Vector3 s = transform.lossyScale;
			float w = longest * 0.05f * size * Math.Abs(s.x);
			float h = lines.Length * lineSpacing * 0.1f * size * Math.Abs(s.y);
			int col = (int)anchor % 3, row = (int)anchor / 3;
			Vector3 offset = new Vector3((1 - col) * w / 2f, (row - 1) * h / 2f, 0f);
			return new Bounds(transform.position + transform.rotation * offset, new Vector3(w, h, 0f));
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
				if (sprite == null) return new Bounds(transform.position, Vector3.zero);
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
		Vector2 normalizedPivot = new Vector2(0.5f, 0.5f);

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; } = new Rect(0f, 0f, 100f, 100f);
		public float pixelsPerUnit { get; private set; } = 100f;

		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
				return new Bounds(new Vector3((0.5f - normalizedPivot.x) * size.x, (0.5f - normalizedPivot.y) * size.y, 0f), size);
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, normalizedPivot = pivot, pixelsPerUnit = pixelsPerUnit };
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
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		/// <summary>A blank material (a convenience for the host; Unity's need a shader).</summary>
		public Material() : this((Shader)null) { }

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			floats = new Dictionary<string, float>(source.floats);
		}

		internal override Object CloneAsset() => new Material(this);

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public void SetFloat(string name, float value) => floats[name] = value;
		public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		public TextureFormat format { get; }

		/// <summary>Nothing is rendered, so there are no pixels to read.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }

		/// <summary>Sets source as the material's _MainTex; nothing is drawn.</summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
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
