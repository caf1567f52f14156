// Stand-in for Unity 4's rendering, text, GUI, camera, Animator and particle types: state only, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Renderer is a Component in Unity, with its own enabled flag.
	public class Renderer : Component
	{
		public bool enabled = true;
		Material mat;

		// A per-renderer copy, made on first access (and again on a clone, whose copied field still points at the original's).
		public Material material
		{
			get
			{
				if (mat == null || mat.owner != this)
				{
					mat = mat == null ? new Material(Shader.Find("Diffuse")) { name = "Default-Material" } : new Material(mat);
					mat.owner = this;
				}
				return mat;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	// Unity adds one beside every ParticleSystem (particleSystem.renderer).
	public class ParticleSystemRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
		public Sprite sprite;
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
	}

	public class LineRenderer : Renderer
	{
		public Color startColor = Color.white, endColor = Color.white;
		public Vector3[] positions = new Vector3[2];

		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class Material : Object
	{
		internal Renderer owner;
		public Color color = Color.white;
		public Texture mainTexture;
		public Shader shader;
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

		Material() : this(Shader.Find("Diffuse")) { }

		public Material(Shader shader) { this.shader = shader; name = ""; }

		public Material(Material source)
		{
			name = source.name + " (Instance)";
			color = source.color;
			mainTexture = source.mainTexture;
			shader = source.shader;
			scales = new Dictionary<string, Vector2>(source.scales);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			vectors = new Dictionary<string, Vector4>(source.vectors);
		}

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return scales.TryGetValue(propertyName, out v) ? v : new Vector2(1f, 1f);
		}

		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public void SetVector(string propertyName, Vector4 vector) { vectors[propertyName] = vector; }
	}

	public class Shader : Object
	{
		Shader() { }

		/// <summary>
		/// Any name gives a new Shader, unlike Unity, which returns null for a shader it cannot
		/// find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		readonly int width, height;
		readonly Color[] pixels;

		Texture2D() { pixels = new Color[0]; }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
				pixels[y * width + x] = color;
		}

		public void Apply() { }
	}

	public class MovieTexture : Texture
	{
		public AudioClip audioClip;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Sprite : Object { }

	public class Font : Object { }

	public enum TextAnchor
	{
		UpperLeft = 0,
		MiddleCenter = 4
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1
	}

	// A TextMesh draws through a MeshRenderer on the same object.
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public TextAnchor anchor;
		public Font font;
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;

		/// <summary>
		/// Always false, unlike Unity, where Button returns true in the frame the button is
		/// clicked, so code behind a button never runs here.
		/// </summary>
		public static bool Button(Rect position, string text) { return false; }
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public int targetDisplay;	// the screen it draws to: 0 the TV, 1 the GamePad

		// The first enabled camera on an active GameObject tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.Live<Camera>())
					if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
						return c;
				return null;
			}
		}

		// Orthographic projection over the whole screen it draws to (the TV's 1280x720, the GamePad's 854x480);
		// z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			// The mapping always spans the full screen of the target display, unlike Unity, which
			// uses the camera's own projection and viewport rect.
			float width = targetDisplay == 1 ? 854f : Screen.width, height = targetDisplay == 1 ? 480f : Screen.height;
			float halfHeight = orthographicSize;
			float halfWidth = halfHeight * width / height;
			float dx = (position.x / width * 2f - 1f) * halfWidth;
			float dy = (position.y / height * 2f - 1f) * halfHeight;
			Transform t = transform;
			return t.position + t.right * dx + t.up * dy + t.forward * position.z;
		}
	}

	/// <summary>
	/// nameHash is always 0 and IsName always false, unlike Unity, where both describe the layer's
	/// current state, so a check against a state name never matches here.
	/// </summary>
	public struct AnimatorStateInfo
	{
		public int nameHash { get { return 0; } }

		public bool IsName(string name) { return false; }
	}

	// Parameters only: no state machine runs.
	public class Animator : Behaviour
	{
		public float speed = 1f;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();	// a clone starts empty

		T Get<T>(string name)
		{
			object v;
			return parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T);
		}

		public void SetBool(string name, bool value) { parameters[name] = value; }
		/// <summary>
		/// A trigger stays true until it is set otherwise, unlike Unity, where the transition that
		/// uses a trigger resets it.
		/// </summary>
		public void SetTrigger(string name) { parameters[name] = true; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public bool GetBool(string name) { return Get<bool>(name); }
		public int GetInteger(string name) { return Get<int>(name); }
		public float GetFloat(string name) { return Get<float>(name); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

		// CRC-32 of the name, as Unity's.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int i = 0; i < 8; i++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}
	}

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public Color startColor = Color.white;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public float startRotation;
		public int maxParticles = 1000;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
