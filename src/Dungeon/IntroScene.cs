/*
 * Runs a timed intro screen. A join panel shows first, and a skip button appears after
 * m_minSeconds. After m_joinSeconds the join panel is swapped for a story panel, whose scrollbar
 * is driven from 1 down to 0 over m_scrollTime seconds. Reaching 0 calls ButtonSkip, which stops
 * all playlists and replaces this scene with m_nextScene. Update does nothing while the static
 * instance is unset or the interface stack is in a transition, and it makes at most one of the two
 * timed switches per frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using QuareVia;

namespace Dungeon
{
    public class IntroScene : MonoBehaviour
    {

        [Header("UI")]
        [SerializeField] private SceneModel m_sceneModel;
        [SerializeField] private RectTransform m_joinRect;
        [SerializeField] private RectTransform m_storyRect;
        [SerializeField] private Scrollbar m_scrollBar;
        [SerializeField] private InputButton m_skipButton;
        [SerializeField] private int m_minSeconds;
        [SerializeField] private int m_joinSeconds;
        [SerializeField] private float m_scrollTime;
        [SerializeField] private string m_nextScene;

        [Header("Audio")]
        [SerializeField] private string m_musicPlaylist;

        private static IntroScene s_instance;
        private DateTime m_startupTime;
        private bool m_showSkip;
        private bool m_showStory;

        private float m_scrollValue;

        public static bool initialized {
            get { return s_instance != null; }
        }

        public static IntroScene instance {
            get { return s_instance; }
        }

        private void Awake()
        {
            m_sceneModel.Initialize(ShutdownHandler);
            m_joinRect.gameObject.SetActive(true);
            m_storyRect.gameObject.SetActive(false);
            m_skipButton.gameObject.SetActive(false);
        }
        
        private void Start()
        {
            m_startupTime = DateTime.Now;
            m_showStory = false;
            s_instance = this;
        }
        
        private void Update()
        {
            if (!initialized || InterfaceStack.inTransition) {
                return;
            }
            // Both timers measure from Start. If the skip time has not come yet, control falls
            // through to the story check. So when m_joinSeconds is below m_minSeconds, the story
            // can start before the skip button shows.
            if (!m_showSkip) {
                TimeSpan span = DateTime.Now - m_startupTime;
                if (span.TotalSeconds >= m_minSeconds) {
                    m_skipButton.gameObject.SetActive(true);
                    m_showSkip = true;
                    return;
                }
            }
            if (!m_showStory) {
                TimeSpan span = DateTime.Now - m_startupTime;
                if (span.TotalSeconds >= m_joinSeconds) {
                    m_joinRect.gameObject.SetActive(false);
                    m_storyRect.gameObject.SetActive(true);
                    m_scrollBar.value = m_scrollValue = 1f;
                    m_showStory = true;
                    return;
                }
            }
            if (m_showStory) {
                // Drops by the share of m_scrollTime that this frame took. With m_scrollTime at
                // 20, the value goes from 1 to 0 in 20 seconds whatever the frame rate.
                m_scrollValue -= Time.deltaTime / m_scrollTime;
                if (m_scrollValue <= 0f) {
                    m_scrollValue = 0f;
                    this.ButtonSkip();
                }
                m_scrollBar.value = m_scrollValue;
            }
        }

        public void ButtonSkip()
        {
            MasterAudio.StopAllPlaylists();
            InterfaceStack.ReplaceScene(m_nextScene);
        }
        
        private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
        {
        }

    }

}
