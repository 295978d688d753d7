/*
 * Connects a loaded scene to InterfaceStack. Start reports the scene as loaded, which ends the
 * loading step. Shutdown passes the leaving mode and the next scene on to the handler set by
 * Initialize.
 */
using UnityEngine;

namespace QuareVia
{
	public class SceneModel : MonoBehaviour
	{
		public delegate void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene);

		private ShutdownHandler m_shutdownHandler;

		private void Start()
		{
			InterfaceStack.SceneLoaded(this);
		}

		public void Initialize(ShutdownHandler shutdownHandler)
		{
			m_shutdownHandler = shutdownHandler;
			if (m_shutdownHandler == null)
			{
				Debug.LogError("SceneModel shutdown handler missing: " + Application.loadedLevelName);
			}
		}

		public void Shutdown(InterfaceStack.StackMode mode, string nextScene)
		{
			if (m_shutdownHandler != null)
			{
				m_shutdownHandler(mode, nextScene);
			}
		}
	}
}
