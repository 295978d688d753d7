/*
 * Adds a second option button to the one-option popup and sets it up the same way. Initialize
 * calls InitializeHeading, InitializeOne and InitializeTwo in that order. Pressing the second
 * button applies its own Close setting before calling its own handler.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuareVia
{
	public class PopupTwoModel : PopupOneModel
	{
		[Header("Popup Two")]
		[SerializeField]
		private InputButton m_optionTwoButton;

		[SerializeField]
		private Image m_optionTwoBacking;

		[SerializeField]
		private Text m_optionTwoText;

		private PopupHandler m_optionTwoHandler;

		private Close m_optionTwoClose;

		public void Initialize(string heading, string details, PopupHandler handlerOne, Color colorOne, string textOne, Close closeOne, PopupHandler handlerTwo, Color colorTwo, string textTwo, Close closeTwo, PopupHandler exitHandler, Close exitClose)
		{
			InitializeHeading(heading, exitHandler, exitClose);
			InitializeOne(details, handlerOne, colorOne, textOne, closeOne);
			InitializeTwo(handlerTwo, colorTwo, textTwo, closeTwo);
		}

		public void ButtonOptionTwo()
		{
			DoClose(m_optionTwoClose);
			if (m_optionTwoHandler != null)
			{
				m_optionTwoHandler();
			}
		}

		protected void InitializeTwo(PopupHandler handler, Color color, string text, Close close)
		{
			m_optionTwoHandler = handler;
			m_optionTwoClose = close;
			// As with option one, a missing handler is logged only when the button would not close
			// the popup.
			if (m_optionTwoHandler == null && close != Close.YES)
			{
				Debug.LogError("Popup option two handler missing: " + heading);
			}
			m_optionTwoBacking.color = color;
			m_optionTwoText.text = text;
			// The button is clickable only with a handler or with Close.YES; otherwise it stays
			// disabled.
			m_optionTwoButton.targetInteractable = (m_optionTwoHandler != null || m_optionTwoClose == Close.YES);
		}
	}
}
