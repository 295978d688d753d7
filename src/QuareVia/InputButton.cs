using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace QuareVia
{
	/// <summary>
	/// Drives a UI button: sets whether it is interactable and reports its clicks.
	/// </summary>
	public class InputButton : InputBase
	{
		[SerializeField]
		private Button m_uiButton;

		public Button uiButton
		{
			get
			{
				return m_uiButton;
			}
		}

		public bool targetInteractable
		{
			set
			{
				m_uiButton.interactable = value;
			}
		}

		/// <summary>
		/// False while clicks are disabled, even if the button itself is interactable.
		/// </summary>
		public bool interactable
		{
			get
			{
				return clicksEnabled && m_uiButton.interactable;
			}
		}

		/// <summary>
		/// A click counts only while the button is interactable.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			if (interactable)
			{
				InputReceived();
			}
		}
	}
}
