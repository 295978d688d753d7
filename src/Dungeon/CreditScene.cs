/*
 * Shows the credits with their own playlist and leaves by popping itself off the interface stack,
 * either on the exit button or once m_minSeconds of wall-clock time have passed since Start.
 * Update waits for Start and for any transition to finish, and the handler registered in Awake
 * stops the music.
 */
using UnityEngine;
using QuareVia;
using System;

namespace Dungeon {

    public class CreditScene : MonoBehaviour {

        //
        // Static
        //

        static CreditScene s_instance;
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
        SceneModel m_sceneModel;
        [SerializeField]
        int m_minSeconds;

        [Header("Audio")]
        [SerializeField]
        string m_musicPlaylist;

        //
        // Private
        //

        DateTime m_startupTime;

        //
        // Construct
        //

        void Awake()
        {
            m_sceneModel.Initialize(ShutdownHandler);
        }
        void Start()
        {
            m_startupTime = DateTime.Now;

            s_instance = this;

            MasterAudio.StartPlaylist(Master.instance.musicController, m_musicPlaylist);
        }
        void Update()
        {
            // Check initialized
            if (!initialized ||
                InterfaceStack.inTransition)
            {
                return;
            }

            // With m_minSeconds at 20, the pop happens on the first eligible frame at or past 20
            // seconds; 0 or less pops on the first eligible frame.
            if ((DateTime.Now - m_startupTime).TotalSeconds >= m_minSeconds)
            {
                InterfaceStack.PopScene();
            }
        }

        public void ButtonExit()
        {
            InterfaceStack.PopScene();
        }

        //
        // Private
        //

        void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
        {
            MasterAudio.StopAllPlaylists();
        }
    }
}
