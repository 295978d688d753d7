/*
 * Shows the logo screen while game saves load, then moves on. Start starts the music and records
 * the start time. The first Update after that launches a coroutine that loads the saves and sets
 * m_initialized one frame later. Once initialized and not in a transition, the scene is replaced
 * with m_nextScene when m_minSeconds have passed since Start, so loading time counts toward that
 * minimum.
 */
using UnityEngine;
using System.Collections;
using System;
using QuareVia;

namespace Dungeon
{

    public class LogoScene : MonoBehaviour
    {

        [Header("UI")]
        [SerializeField] private SceneModel m_sceneModel;
        [SerializeField] private int m_minSeconds;
        [SerializeField] private string m_nextScene;

        [Header("Audio")]
        [SerializeField] private string m_musicPlaylist;

        private static LogoScene s_instance;
        private bool m_initializing;
        private bool m_initialized;
        private DateTime m_startupTime;

        public static bool initialized {
            get { return s_instance != null && s_instance.m_initialized; }
        }

        private void Awake()
        {
            m_sceneModel.Initialize(ShutdownHandler);
        }
        
        private void Start()
        {
            m_initializing = false;
            m_initialized = false;
            m_startupTime = DateTime.Now;

            s_instance = this;
            
            MasterAudio.StartPlaylist(Master.instance.musicController, m_musicPlaylist);
        }
        
        private void Update()
        {
            if (s_instance == null) {
                return;
            }
            if (!m_initializing) {
                m_initializing = true;
                // Started by name, so this string must match the coroutine method's name.
                // m_initializing keeps it from being started twice.
                StartCoroutine("InitializationRoutine");
                return;
            }
            if (!initialized) {
                return;
            }
            if (!InterfaceStack.inTransition) {
                TimeSpan span = DateTime.Now - m_startupTime;
                if (span.TotalSeconds >= m_minSeconds) {
                    InterfaceStack.ReplaceScene(m_nextScene);
                }
            }
        }

        private IEnumerator InitializationRoutine()
        {
            Master.instance.LoadGameSaves();
            // Holds off the initialized flag for one frame after the saves load.
            yield return null;
            m_initialized = true;
        }

        private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
        {
        }

    }

}
