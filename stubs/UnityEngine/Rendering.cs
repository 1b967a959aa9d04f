// Stand-in for the Unity engine (renderer, screen and device side: Camera, Renderer, Material, Shader, Light, LineRenderer,
// ParticleEmitter, GUITexture, GUIText, TextMesh, GUI, GUILayout, Gizmos, Screen, Display, QualitySettings, TouchScreenKeyboard).
// Nothing is drawn: each keeps its values. GUI buttons and the touch keyboard report what the host side gives them (Host).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public sealed class Shader : Object
	{
		public static int globalMaximumLOD = int.MaxValue;
		/// <summary>
		/// any name gives a new Shader, unlike Unity, which returns null for a shader it cannot
		/// find
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			mainTexture = source.mainTexture;
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
			m_scales = new Dictionary<string, Vector2>(source.m_scales);
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			return m_colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}
		public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return m_offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }
		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return m_scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}
		public void SetTextureScale(string propertyName, Vector2 scale) { m_scales[propertyName] = scale; }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[NonSerialized] bool m_visible;
		[NonSerialized] bool m_ownMaterial;

		// as in Unity, reading material gives this renderer its own copy of the shared one
		public Material material
		{
			get
			{
				if (!m_ownMaterial)
				{
					sharedMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
					m_ownMaterial = true;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				m_ownMaterial = true;
			}
		}
		/// <summary>
		/// the box is built from the object's position and scale, not from the mesh's extent that
		/// Unity's bounds wraps
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public bool isVisible { get { return m_visible; } }

		// nothing is drawn, so a renderer counts as seen while it is enabled on an active object
		internal override void EngineTick(float dt)
		{
			bool visible = enabled;
			if (visible == m_visible) return;
			m_visible = visible;
			gameObject.SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
		}
		internal override void OnDetach()
		{
			if (m_visible && gameObject.activeInHierarchy) gameObject.SendMessage("OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		[NonSerialized] Vector3[] m_positions = new Vector3[2];
		public void SetVertexCount(int count) { Array.Resize(ref m_positions, count); }
		public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
		public void SetWidth(float start, float end) { }
		public void SetColors(Color start, Color end) { }
	}

	public sealed class ParticleEmitter : Component
	{
		public bool emit = true;
		public int particleCount { get; private set; }
		/// <summary>
		/// particleCount only grows here, since particles never expire as they do in Unity
		/// </summary>
		public void Emit() { particleCount++; }
		public void Emit(int count) { particleCount += count; }
	}

	public sealed class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public struct RenderBuffer { internal int m_display; internal bool m_depth; }

	public sealed class Camera : Behaviour
	{
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public int cullingMask = -1;
		public float depth;
		public float fieldOfView = 60f;
		[NonSerialized] internal RenderBuffer m_color, m_depthBuffer;

		public static Camera main
		{
			get
			{
				foreach (GameObject g in World.SceneObjects())
				{
					if (!g.activeInHierarchy || g.tag != "MainCamera") continue;
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
		// only set while a camera renders, and nothing renders here
		public static Camera current { get { return null; } }

		public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer)
		{
			m_color = colorBuffer;
			m_depthBuffer = depthBuffer;
		}
		public int targetDisplay { get { return m_color.m_display; } }

		// a perspective projection onto the screen
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float f = Screen.height * 0.5f / Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) * Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float z = Mathf.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
			return new Vector3(Screen.width * 0.5f + l.x * f / z, Screen.height * 0.5f + l.y * f / z, l.z);
		}
	}

	public sealed class GUITexture : Behaviour
	{
		public Color color = Color.gray;
		public Rect pixelInset;
	}

	public sealed class GUIText : Behaviour
	{
		public string text = "";
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
	}

	[Serializable]
	public sealed class RectOffset
	{
		public int left, right, top, bottom;
	}

	[Serializable]
	public sealed class GUIStyleState
	{
		public Color textColor;
	}

	[Serializable]
	public sealed class GUIStyle
	{
		public TextAnchor alignment;
		public float fixedWidth;
		public RectOffset border = new RectOffset();
		public GUIStyleState normal = new GUIStyleState();
	}

	public sealed class GUILayoutOption
	{
		internal float m_value;
	}

	public sealed class GUI
	{
		internal static HashSet<string> s_pressed = new HashSet<string>();
		internal static List<string> s_shown = new List<string>();

		public static Color color { get; set; } = Color.white;

		internal static bool Pressed(string text)
		{
			s_shown.Add(text);
			return s_pressed.Contains(text);
		}
		internal static void EndFrame()
		{
			s_pressed.Clear();
			s_shown.Clear();
		}

		public static void Label(Rect position, string text) { s_shown.Add(text); }
		public static void Label(Rect position, string text, GUIStyle style) { s_shown.Add(text); }
		public static bool Button(Rect position, string text) { return Pressed(text); }
		public static bool RepeatButton(Rect position, string text) { return Pressed(text); }
	}

	public sealed class GUILayout
	{
		public static GUILayoutOption Height(float height) { return new GUILayoutOption { m_value = height }; }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.s_shown.Add(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public sealed class Screen
	{
		/// <summary>
		/// a fixed 1280 by 720, while Unity reports the actual size of the game window
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
	}

	public sealed class Display
	{
		internal static List<Display> s_displays = new List<Display> { new Display(0, Screen.width, Screen.height) };
		readonly int m_index;

		internal Display(int index, int width, int height)
		{
			m_index = index;
			systemWidth = renderingWidth = width;
			systemHeight = renderingHeight = height;
		}

		public static Display[] displays { get { return s_displays.ToArray(); } }
		public static Display main { get { return s_displays[0]; } }
		public int systemWidth { get; private set; }
		public int systemHeight { get; private set; }
		public int renderingWidth { get; private set; }
		public int renderingHeight { get; private set; }
		public RenderBuffer colorBuffer { get { return new RenderBuffer { m_display = m_index }; } }
		public RenderBuffer depthBuffer { get { return new RenderBuffer { m_display = m_index, m_depth = true }; } }
		public void SetRenderingResolution(int w, int h)
		{
			renderingWidth = w;
			renderingHeight = h;
		}
	}

	public sealed class QualitySettings
	{
		static int s_level = 2;
		/// <summary>
		/// a fixed list of six names, while Unity gives the levels set up in the project's quality
		/// settings
		/// </summary>
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel() { return s_level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = Mathf.Clamp(index, 0, names.Length - 1); }
		internal static void Reset() { s_level = 2; }
	}

	public sealed class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard s_open;
		public string text { get; set; }
		public bool done { get; internal set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
		{
			s_open = new TouchScreenKeyboard { text = text ?? "" };
			return s_open;
		}
	}
}
