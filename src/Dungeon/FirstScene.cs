/*
 * Holds the opening scene for at least m_minSeconds, then pushes m_nextScene with the fade
 * disabled.
 */
using UnityEngine;
using QuareVia;
using System;

namespace Dungeon {

    public class FirstScene : MonoBehaviour {

        //
        // Static
        //

        static FirstScene s_instance;
        public static bool initialized
        {
            get
            {
                return s_instance != null;
            }
        }

        //
        // Inspector
        //

        [Header("UI")]
        [SerializeField]
        string m_nextScene;
        [SerializeField]
        int m_minSeconds;

        DateTime m_startupTime;

        //
        // Construct
        //

        void Start()
        {
            // DateTime.MinValue marks the timer as not started, so the clock begins on the first
            // Update rather than in Start.
            m_startupTime = DateTime.MinValue;

            s_instance = this;
        }
        void Update()
        {
            // Check initialized
            if (!initialized)
            {
                return;
            }

            // Initialize timer
            if (m_startupTime == DateTime.MinValue)
            {
                m_startupTime = DateTime.Now;
            }

            // Advance
            if (!InterfaceStack.inTransition)
            {
                // The push is attempted only while no transition runs; with m_minSeconds at 3, it
                // fires on the first such frame three or more seconds after the timer began.
                if ((DateTime.Now - m_startupTime).TotalSeconds >= m_minSeconds)
                {
                    InterfaceStack.DisableFade(true);
                    InterfaceStack.PushScene(m_nextScene);
                }
            }
        }
    }
}
