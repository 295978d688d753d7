using UnityEngine;
using UnityEngine.UI;

namespace Dungeon
{
    public class TitleScene : MonoBehaviour
    {
        public const string SAVE_ROOT = "Dungeon/Save/";

        [SerializeField, Header("UI")]
        private QuareVia.SceneModel m_sceneModel = null;

        [SerializeField]
        private QuareVia.InputButton m_buttonFighter = null;

        [SerializeField]
        private InputField m_nameFighter = null;

        [SerializeField]
        private QuareVia.InputButton m_buttonWizard = null;

        [SerializeField]
        private InputField m_nameWizard = null;

        [SerializeField]
        private Text m_version = null;

        [Header("Scenes")]
        [SerializeField]
        private string m_characterScene = null;

        [SerializeField]
        private string m_plunderScene = null;

        [SerializeField]
        private string m_monsterScene = null;

        [Header("Tutorials")]
        [SerializeField]
        private string m_newCharacterTutorial = null;

        [SerializeField]
        private string m_replayFighterTutorial = null;

        [SerializeField]
        private string m_replayWizardTutorial = null;

        [SerializeField]
        private string m_rateUsTutorial = null;

        private static TitleScene s_instance = null;

        public static bool initialized
        {
            get { return s_instance != null; }
        }

        private void Awake()
        {
            m_sceneModel.Initialize(ShutdownHandler);
            QuareVia.InterfaceStack.SetAppQuitHandler(AppQuitHandler);
            GetRateUrl();
        }

        private void Start()
        {
            // Instance ready
            s_instance = this;

            m_version.text = "v1.0.1";

            MasterAudio.StartPlaylist(Master.instance.musicController, Master.instance.titlePlaylist);

            // Clear as leaked in-game save, ensure config is not nested
            Master.instance.ClearGameSave();

            GameSave saveFighter = Master.instance.GetVocationSave(Master.instance.playerFighter);
            GameSave saveWizard = Master.instance.GetVocationSave(Master.instance.playerWizard);

            if (saveFighter != null)
            {
                m_buttonFighter.targetInteractable = true;
                m_nameFighter.text = saveFighter.player.playerName;
                m_nameFighter.gameObject.SetActive(true);
            }
            else
            {
                m_buttonFighter.targetInteractable = false;
                m_nameFighter.gameObject.SetActive(false);
            }

            if (saveWizard != null)
            {
                m_buttonWizard.targetInteractable = true;
                m_nameWizard.text = saveWizard.player.playerName;
                m_nameWizard.gameObject.SetActive(true);
            }
            else
            {
                m_buttonWizard.targetInteractable = false;
                m_nameWizard.gameObject.SetActive(false);
            }

            if (!QuareVia.InterfaceStack.tutorialInProgress)
            {
                // Check for no saves, start new character tutorial
                if (saveFighter == null && saveWizard == null && !QuareVia.TutorialSave.CheckCompleted(m_newCharacterTutorial))
                {
                    // Start new character tutorial
                    QuareVia.TutorialDataModel.StartTutorial(m_newCharacterTutorial);
                }
                else
                {
                    if (!QuareVia.TutorialSave.CheckCompleted(m_rateUsTutorial) 
                        && (saveFighter != null && saveFighter.graduated || saveWizard != null && saveWizard.graduated))
                    {
                        // Rate Us tutorial
                        QuareVia.TutorialDataModel.StartTutorial(m_rateUsTutorial);
                    }
                    else if (QuareVia.InterfaceStack.lastSceneMode != QuareVia.InterfaceStack.StackMode.POP)
                    {
                        if (saveFighter != null && !QuareVia.TutorialSave.CheckCompleted(m_replayFighterTutorial))
                        {
                            // Replay with fighter
                            QuareVia.TutorialDataModel.StartTutorial(m_replayFighterTutorial);

                            QuareVia.TutorialSave.AddComplete(m_replayWizardTutorial);
                        }
                        else if (saveWizard != null && !QuareVia.TutorialSave.CheckCompleted(m_replayWizardTutorial))
                        {
                            // Replay with wizard
                            QuareVia.TutorialDataModel.StartTutorial(m_replayWizardTutorial);

                            QuareVia.TutorialSave.AddComplete(m_replayFighterTutorial);
                        }
                    }
                }
            }
        }

        // Update is called once per frame
        private void Update()
        {
            if (!initialized || QuareVia.InterfaceStack.inTransition)
                return;


        }

        public void ButtonPlayFighter()
        {
            if (Master.instance.SetGameSave(Master.instance.playerFighter))
            {
                QuareVia.InterfaceStack.PushScene(Master.instance.GetLastMapSave());
            }
        }

        public void OnRenameFighter(string text)
        {
            GameSave saveFighter = Master.instance.GetVocationSave(Master.instance.playerFighter);

            if (saveFighter != null && !RenameSave(saveFighter, text))
                m_nameFighter.text = saveFighter.player.playerName;
        }

        public void ButtonPlayWizard()
        {
            if (Master.instance.SetGameSave(Master.instance.playerWizard))
            {
                QuareVia.InterfaceStack.PushScene(Master.instance.GetLastMapSave());
            }
        }

        public void OnRenameWizard(string text)
        {
            GameSave saveWizard = Master.instance.GetVocationSave(Master.instance.playerWizard);

            if (saveWizard != null && !RenameSave(saveWizard, text))
                m_nameWizard.text = saveWizard.player.playerName;
        }

        public void ButtonNewCharacter()
        {
            QuareVia.InterfaceStack.PushScene(m_characterScene);
        }

        public void ButtonPlunderFolio()
        {
            QuareVia.InterfaceStack.PushScene(m_plunderScene);
        }

        public void ButtonMonsterFolio()
        {
            QuareVia.InterfaceStack.PushScene(m_monsterScene);
        }

        public void ButtonRateApp()
        {
            string rateUrl = GetRateUrl();

            if (!string.IsNullOrEmpty(rateUrl))
                Application.OpenURL(rateUrl);
        }
        public void ButtonRenvaLor()
        {
            Application.OpenURL("http://renvalorgames.com");
        }

        private void ShutdownHandler(QuareVia.InterfaceStack.StackMode mode, string nextScene)
        {
            MasterAudio.StopAllPlaylists();
        }

        // Must return void for use by app quit handler delegate
        private void AppQuitHandler()
        {
            // Instantly stop all audio
            MasterAudio.StopEverything();
        }

        private bool RenameSave(GameSave save, string text)
        {
            if (save != null)
            {
                string newName = (!string.IsNullOrEmpty(text)) ? text.Trim() : string.Empty;

                if (!string.IsNullOrEmpty(newName))
                {
                    if (save.player.playerName != newName)
                    {
                        save.player.playerName = newName;

                        Master.instance.WriteGameSave(save);
                    }

                    return true;
                }
                else
                {
                    Debug.LogWarning("Invalid player name: " + newName);
                }
            }
            else
            {
                Debug.LogWarning("Invalid player name save");
            }

            return false;
        }

        private string GetRateUrl()
        {
#if UNITY_ANDROID
            string rateUrl = "market://details?id=com.renvalorgames.academy";
            string platform = "Google";
            
#elif UNITY_IOS
            string rateUrl = "itms://itunes.apple.com/app/idXXXXXXXXX";
            string platform = "iTunes";
#else
            string rateUrl = null;
            string platform = "Unknown";
#endif
            if (string.IsNullOrEmpty(rateUrl))
                Debug.LogError("Rate URL missing for platform: " + platform);

            return rateUrl;
        }
    }
}
