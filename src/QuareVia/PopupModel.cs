/*
 * Base popup behaviour that shows or hides its GameObject and wires the heading's exit control to
 * a handler that can pop the popup off InterfaceStack and then run a caller callback; subclasses
 * call InitializeHeading to set this up.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuareVia
{
    public class PopupModel : MonoBehaviour
    {
        [SerializeField]
        [Header("Base")]
        PopupHeadingModel m_headingModel;

        PopupHandler m_exitHandler;
        Close m_exitClose;

        public enum Close { NO = 0, YES = 1 }

        public delegate void PopupHandler();

        public string heading { get { return m_headingModel.heading; } }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        protected void InitializeHeading(string heading, PopupHandler exitHandler, Close exitClose)
        {
            m_exitHandler = exitHandler;
            m_exitClose = exitClose;

            // The exit control is enabled only if there is a callback or closing is requested.
            m_headingModel.Initialize(heading, ExitHandler, m_exitHandler != null || m_exitClose == Close.YES);
        }

        protected void DoClose(Close close)
        {
            if (close == Close.YES)
                InterfaceStack.PopPopup();
        }

        void ExitHandler()
        {
            // The popup is closed before the callback runs.
            DoClose(m_exitClose);
            if (m_exitHandler != null)
                m_exitHandler();
        }
    }
}
