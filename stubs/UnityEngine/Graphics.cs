// Stand-in for the Unity engine's drawing types: sprites, textures, materials, cameras, renderers,
// particles and animators hold the values the game gives them and draw nothing. Not the engine itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		[SerializeField] private int m_Width = 1;
		[SerializeField] private int m_Height = 1;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class Texture2D : Texture
	{
		private Color[] m_pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			m_pixels = new Color[width * height];
		}

		private Texture2D() : this(1, 1) { }

		public void SetPixel(int x, int y, Color color) { m_pixels[x + y * width] = color; }

		public Color GetPixel(int x, int y) { return m_pixels[x + y * width]; }

		/// <summary>Nothing to upload: the pixels are already where GetPixel reads them.</summary>
		public void Apply() { }
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			// Any name gives a new shader here, unlike Unity, whose Shader.Find returns null for a
			// shader it cannot find.
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		/// <summary>
		/// The shader is ignored in this stub, whereas Unity's material takes it as its shader.
		/// </summary>
		public Material(Shader shader)
		{
		}
	}

	public class Sprite : Object
	{
		private Texture2D m_texture;
		private Rect m_rect;
		private Bounds m_bounds;

		/// <summary>A sprite of the texture's rect, one unit a pixel, centred on its pivot (0 to 1 of the rect).</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite.m_texture = texture;
			sprite.m_rect = rect;
			// Bounds are in pixels here, where Unity's Sprite.Create divides by its default of 100
			// pixels per unit.
			sprite.m_bounds = new Bounds(new Vector3((0.5f - pivot.x) * rect.width, (0.5f - pivot.y) * rect.height, 0f), new Vector3(rect.width, rect.height, 0f));
			return sprite;
		}

		public Texture2D texture { get { return m_texture; } }
		public Rect rect { get { return m_rect; } }
		public Bounds bounds { get { return m_bounds; } }
	}

	public class Camera : Behaviour
	{
		[SerializeField] private bool m_Orthographic = true;
		[SerializeField] private float m_OrthographicSize = 5f;
		private float m_aspect = -1f;
		private Rect m_rect = new Rect(0f, 0f, 1f, 1f);

		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public Rect rect { get { return m_rect; } set { m_rect = value; } }

		/// <summary>Width over height of the camera's part of the screen, unless set.</summary>
		public float aspect
		{
			get { return m_aspect > 0f ? m_aspect : (m_rect.width * Screen.width) / (m_rect.height * Screen.height); }
			set { m_aspect = value; }
		}

		/// <summary>Screen pixels to the world, for an orthographic camera looking down z.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float viewX = (position.x - m_rect.x * Screen.width) / (m_rect.width * Screen.width);
			float viewY = (position.y - m_rect.y * Screen.height) / (m_rect.height * Screen.height);
			Vector3 center = transform.position;
			return new Vector3(center.x + (viewX * 2f - 1f) * m_OrthographicSize * aspect, center.y + (viewY * 2f - 1f) * m_OrthographicSize, center.z + position.z);
		}
	}

	public class Renderer : Component
	{
		[SerializeField] private bool m_Enabled = true;
		[SerializeField] private int m_SortingOrder;
		[SerializeField] private string m_SortingLayerName = "Default";
		[SerializeField] private Material m_Material;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
		public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
		public Material material { get { return m_Material; } set { m_Material = value; } }
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Color m_Color = Color.white;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class ParticleSystemRenderer : Renderer { }

	public class TextMesh : Component
	{
		[SerializeField] private string m_Text;
		[SerializeField] private Color m_Color = Color.white;

		public string text { get { return m_Text; } set { m_Text = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	/// <summary>Plays for its duration on the frame clock, or until stopped when it loops.</summary>
	public class ParticleSystem : Component
	{
		[SerializeField] private float m_Duration = 1f;
		[SerializeField] private bool m_Looping;
		private float m_startTime = -1f;

		public bool loop { get { return m_Looping; } }

		public bool isStopped { get { return m_startTime < 0f || (!m_Looping && Time.time - m_startTime >= m_Duration); } }

		public void Play()
		{
			if (isStopped)
			{
				m_startTime = Time.time;
			}
		}

		public void Simulate(float t, bool withChildren, bool restart)
		{
			if (restart)
			{
				// Only moves the start time back by t when restart is set, and ignores
				// withChildren; Unity also advances the system by t when restart is false.
				m_startTime = Time.time - t;
			}
		}
	}

	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	[Serializable]
	public class AnimatorControllerParameter
	{
		[SerializeField] private string m_Name;
		[SerializeField] private AnimatorControllerParameterType m_Type;

		public string name { get { return m_Name; } set { m_Name = value; } }
		public AnimatorControllerParameterType type { get { return m_Type; } set { m_Type = value; } }
	}

	/// <summary>Holds its parameters' values and layer weights; plays no animation.</summary>
	public class Animator : Behaviour
	{
		[SerializeField] private List<AnimatorControllerParameter> m_Parameters;
		[SerializeField] private List<string> m_Layers;
		private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
		private readonly Dictionary<int, float> m_weights = new Dictionary<int, float>();

		public AnimatorControllerParameter[] parameters { get { return (m_Parameters ?? new List<AnimatorControllerParameter>()).ToArray(); } }

		public int GetLayerIndex(string layerName) { return m_Layers == null ? -1 : m_Layers.IndexOf(layerName); }

		public void SetBool(string name, bool value) { m_bools[name] = value; }

		/// <summary>
		/// The trigger stays true here, whereas Unity resets a trigger once a transition consumes
		/// it.
		/// </summary>
		public void SetTrigger(string name) { m_bools[name] = true; }

		public void SetLayerWeight(int layerIndex, float weight) { m_weights[layerIndex] = weight; }
	}
}
