// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems) and the empty
// UnityEngine.SocialPlatforms: the widgets hold the values the game sets and draw nothing. Not the engine.
using System;

namespace UnityEngine
{
	/// <summary>Every transform of the stand-in is a RectTransform, so UI and world objects share one kind.</summary>
	public class RectTransform : Transform
	{
		[SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

		public Rect rect { get { return new Rect(-m_SizeDelta.x / 2f, -m_SizeDelta.y / 2f, m_SizeDelta.x, m_SizeDelta.y); } }
	}
}

namespace UnityEngine.SocialPlatforms
{
	internal static class SocialPlatformsNamespace { }
}

namespace UnityEngine.EventSystems
{
	public abstract class AbstractEventData { }

	public class BaseEventData : AbstractEventData { }

	public class PointerEventData : BaseEventData { }

	public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }

		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] private string m_Text;

		/// <summary>
		/// This stub keeps a null set as null, and its text starts null; Unity's Text starts empty
		/// and stores an empty string when given null or empty text.
		/// </summary>
		public virtual string text { get { return m_Text; } set { m_Text = value; } }
	}

	[Serializable]
	public struct ColorBlock
	{
		[SerializeField] private Color m_NormalColor;
		[SerializeField] private Color m_HighlightedColor;
		[SerializeField] private Color m_DisabledColor;

		public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
		public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
		public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }
	}

	public class Selectable : UIBehaviour
	{
		/// <summary>
		/// All colors start at zero in this stub; Unity's Selectable starts from
		/// ColorBlock.defaultColorBlock.
		/// </summary>
		[SerializeField] private ColorBlock m_Colors;
		[SerializeField] private bool m_Interactable = true;

		public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}

	public class Button : Selectable { }

	/// <summary>
	/// Setting value here calls no handler, whereas Unity's Slider invokes onValueChanged.
	/// </summary>
	public class Slider : Selectable
	{
		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private float m_Value;

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }

		/// <summary>Kept between minValue and maxValue.</summary>
		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); } }
	}

	public class Scrollbar : Selectable
	{
		[SerializeField] private float m_Value;

		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
	}

	public class InputField : Selectable
	{
		[SerializeField] private string m_Text;

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class ScrollRect : UIBehaviour
	{
		/// <summary>
		/// This stub only stores these values, whereas in Unity they are read from the content's
		/// position and setting them moves the content.
		/// </summary>
		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition { get; set; }
	}

	public class BaseMeshEffect : UIBehaviour { }

	public class Shadow : BaseMeshEffect { }

	public class Outline : Shadow { }
}
