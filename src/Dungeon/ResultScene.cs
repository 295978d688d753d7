/*
 * Shows the end-of-dungeon result: the player's name and three stars. The dungeon star is always
 * on, and the treasure and monster stars come from static flags. Those flags must be set through
 * SetStars before this scene starts. They are cleared on shutdown, so a result shown without a
 * fresh SetStars call shows both stars off. Done pops the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using QuareVia;

namespace Dungeon
{
    public class ResultScene : MonoBehaviour
    {

        [Header("UI")]
        [SerializeField] private SceneModel m_sceneModel;
        [SerializeField] private Text m_playerName;
        [SerializeField] private Image m_dungeonImage;
        [SerializeField] private Image m_treasureImage;
        [SerializeField] private Image m_monsterImage;

        [Header("Sprites")]
        [SerializeField] private Sprite m_starOff;
        [SerializeField] private Sprite m_starOn;

        [Header("Audio")]
        [SerializeField] private string m_musicPlaylist;

        private static bool s_monsterStar;
        private static bool s_treasureStar;

        private void Awake()
        {
            m_sceneModel.Initialize(ShutdownHandler);
        }

        private void Start()
        {
            PlayerSave playerSave = Master.instance.GetPlayerSave();
            if (playerSave != null) {
                m_playerName.text = playerSave.playerName;
            } else {
                Debug.LogError("Result player save missing");
                // A missing player save is logged and leaves the name blank instead of stopping
                // the scene.
                m_playerName.text = string.Empty;
            }
            m_dungeonImage.sprite = m_starOn;
            m_treasureImage.sprite = (s_treasureStar ? m_starOn : m_starOff);
            m_monsterImage.sprite = (s_monsterStar ? m_starOn : m_starOff);
            MasterAudio.StartPlaylist(Master.instance.musicController, m_musicPlaylist);
        }
        
        private void Update()
        {
        }

        /// <summary>
        /// Static, so it can be called before this scene exists. Start reads the values.
        /// </summary>
        public static void SetStars(bool monsterStar, bool treasureStar)
        {
            s_monsterStar = monsterStar;
            s_treasureStar = treasureStar;
        }
        
        public void ButtonDone()
        {
            InterfaceStack.PopScene();
        }
        
        private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
        {
            s_monsterStar = s_treasureStar = false;
            MasterAudio.StopAllPlaylists();
        }

    }

}
