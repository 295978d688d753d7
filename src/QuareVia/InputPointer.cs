using UnityEngine.EventSystems;

namespace QuareVia
{
	/// <summary>
	/// A pressable area, such as a move direction, that can be switched off and reports its
	/// presses.
	/// </summary>
	public class InputPointer : InputBase
	{
		private bool m_interactable = true;

		public bool targetInteractable
		{
			set
			{
				m_interactable = value;
			}
		}

		/// <summary>
		/// A press counts only while the pointer is interactable and clicks are enabled.
		/// </summary>
		public void OnPointerDown(PointerEventData eventData)
		{
			if (clicksEnabled && m_interactable)
			{
				InputReceived();
			}
		}
	}
}
