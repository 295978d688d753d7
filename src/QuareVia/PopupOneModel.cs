/*
 * Adds detail text and one option button to a popup, on top of PopupModel's heading setup.
 * Initialize sets up the heading first and then the option. Pressing the button applies its Close
 * setting through DoClose before calling the handler.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuareVia
{
	public class PopupOneModel : PopupModel
	{
		[Header("Popup One")]
		[SerializeField]
		private Text m_detailText;

		[SerializeField]
		private InputButton m_optionOneButton;

		[SerializeField]
		private Image m_optionOneBacking;

		[SerializeField]
		private Text m_optionOneText;

		private PopupHandler m_optionOneHandler;

		private Close m_optionOneClose;

		public void Initialize(string heading, string details, PopupHandler handler, Color color, string text, Close close, PopupHandler exitHandler, Close exitClose = Close.YES)
		{
			InitializeHeading(heading, exitHandler, exitClose);
			InitializeOne(details, handler, color, text, close);
		}

		public void ButtonOptionOne()
		{
			DoClose(m_optionOneClose);
			if (m_optionOneHandler != null)
			{
				m_optionOneHandler();
			}
		}

		protected void InitializeOne(string details, PopupHandler handler, Color color, string text, Close close)
		{
			m_detailText.text = details;
			m_optionOneHandler = handler;
			m_optionOneClose = close;
			// A null handler is an error only when the button would not close the popup.
			if (m_optionOneHandler == null && close != Close.YES)
			{
				Debug.LogError("Popup option one handler missing: " + heading);
			}
			m_optionOneBacking.color = color;
			m_optionOneText.text = text;
			// The button can be clicked only when pressing it does something: it has a handler, or
			// its Close setting is YES.
			m_optionOneButton.targetInteractable = (m_optionOneHandler != null || m_optionOneClose == Close.YES);
		}
	}
}
