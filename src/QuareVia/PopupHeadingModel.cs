/*
 * Fills in a popup's heading text and connects its exit button to a callback. If the heading text
 * or the exit button is missing, it hides the heading object and logs an error instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuareVia
{
	public class PopupHeadingModel : MonoBehaviour
	{
		public delegate void ExitHandler();

		[SerializeField]
		private Text m_headingText;

		[SerializeField]
		private InputButton m_exitButton;

		private ExitHandler m_exitHandler;

		public string heading
		{
			get
			{
				return m_headingText.text;
			}
		}

		public void Initialize(string heading, ExitHandler exitHandler, bool active)
		{
			if (string.IsNullOrEmpty(heading))
			{
				gameObject.SetActive(false);
				Debug.LogError("Popup header text missing");
			}
			else if (m_exitButton == null)
			{
				gameObject.SetActive(false);
				Debug.LogError("Popup exit button missing: " + heading);
			}
			else
			{
				m_headingText.text = heading;
				m_exitHandler = exitHandler;
				// The handler is stored even when it is null, in which case ButtonExit does
				// nothing; the active flag alone sets whether the button can be clicked.
				m_exitButton.targetInteractable = active;
			}
		}

		public void ButtonExit()
		{
			if (m_exitHandler != null)
			{
				m_exitHandler();
			}
		}
	}
}
