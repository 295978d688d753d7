using System;

using UnityEngine;

using QuareVia;

namespace Dungeon
{
	public class StartupScene: MonoBehaviour
	{
		[Header("UI")]
		[SerializeField]
		private string m_nextScene;

		[SerializeField]
		private int m_minSeconds;

        //-------------------------------------------------------------------

        private static StartupScene s_instance;

        /// <summary>
        /// Wall-clock time is used, so the wait is unaffected by Time.timeScale.
        /// </summary>
        private DateTime m_startupTime;

        //-------------------------------------------------------------------

        public static bool initialized { get { return s_instance != null; } }

        //-------------------------------------------------------------------

		private void Start()
		{
			// Time the startup
			m_startupTime = DateTime.MinValue; // gets defined in the first Update
            
            s_instance = this;
		}

		private void Update()
        {
            if (!initialized || !Master.initialized) // need master so the pop-ups work
                return;

			// Measuring the minimum startup time
            if (m_startupTime == DateTime.MinValue)
				m_startupTime = DateTime.Now;

			// Keep going to the next scene
            if (!QuareVia.InterfaceStack.inTransition)
            {
	            // Only one ReplaceScene call happens per transition, because inTransition blocks
	            // the next frame.
	            if ((DateTime.Now - m_startupTime).TotalSeconds >= m_minSeconds)
				{
					QuareVia.InterfaceStack.DisableFade(false);
					QuareVia.InterfaceStack.ReplaceScene(m_nextScene);
				}
            }
        }
	}
}
