/*
 * Drives a map screen. Start records this map as the last one visited, writes the save, and shows
 * the player name and a tip. It gives each dungeon door the OnLoadDungeon callback and each
 * navigation link the OnLoadMap callback. After start-up, or once a newly earned graduation popup
 * closes, CheckStoreWarnings may push a store warning, and then CheckTutorials may start
 * tutorials. Static flags keep that chain and the playlist from repeating across map scenes until
 * ShutdownHandler resets them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using QuareVia;

namespace Dungeon
{
    public class MapScene : MonoBehaviour
    {

        [Header("UI")]
        [SerializeField] private SceneModel m_sceneModel;
        [SerializeField] private Text m_playerName;
        [SerializeField] private Text m_tipText;
        [SerializeField] private List<NavigateModel> m_navigates;
        [SerializeField] private List<DungeonModel> m_dungeons;

        [Header("Popups")]
        [SerializeField] private GraduationModel m_graduationModel;
        [SerializeField] private PopupOneModel m_warningPopup;

        [Header("Audio")]
        [SerializeField] private string m_musicPlaylist;

        [Header("Tutorials")]
        [SerializeField] private MapTutorialData m_mapTutorials;

        public delegate void LoadDungeon(DungeonData dungeon);

        /// <summary>
        /// Holds the playlist left playing when this scene handed over to another map. Start leaves
        /// the music alone if it asks for the same one, then clears this value.
        /// </summary>
        private static string s_lastPlaylist = null;
        
        /// <summary>
        /// These are static, so they outlive the scene. Store warnings and the first-time tutorials
        /// run once and stay done until ShutdownHandler clears the flags on a pop or on leaving for
        /// the setting or game scene.
        /// </summary>
        private static bool s_storeChecked;
        private static bool s_tutorialsChecked;

        private void Awake()
        {
            m_sceneModel.Initialize(ShutdownHandler);
        }

        private void Start()
        {
            string playList = m_musicPlaylist;
            bool wasComplete;
            // isComplete true with wasComplete false means graduation was just earned. The
            // graduation popup is then pushed and its playlist chosen, and the store check waits
            // for GraduatedHandler.
            bool isComplete = Master.instance.IsAcademySaveComplete(out wasComplete);
            if (isComplete && !wasComplete) {
                m_graduationModel.Initialize(GraduatedHandler);
                InterfaceStack.PushPopup(m_graduationModel);
                playList = Master.instance.graduationPlaylist;
            }
            Master.instance.SetLastMapSave(Application.loadedLevelName);
            Master.instance.WriteGameSave();
            PlayerSave playerSave = Master.instance.GetPlayerSave();
            if (playerSave == null) {
                InterfaceStack.PopScene();
                return;
            }
            m_playerName.text = playerSave.playerName;
            m_tipText.text = TipText.GetRandomTip();
            int level = playerSave.CalculateLevel();
            bool autoSelect = false;
            // autoSelect is passed by reference through the dungeon models in list order, so
            // whatever one model leaves in it is what the next model receives.
            foreach (DungeonModel dungeonModel in m_dungeons) {
                dungeonModel.Initialize(level, isComplete, OnLoadDungeon, ref autoSelect);
            }
            foreach (NavigateModel navigateModel in m_navigates) {
                navigateModel.Initialize(isComplete, OnLoadMap);
            }
            // The music keeps playing when the stored name matches the playlist chosen here. No
            // stored name, or a different one, starts the playlist fresh.
            if (s_lastPlaylist == null || s_lastPlaylist != playList) {
                MasterAudio.StartPlaylist(Master.instance.musicController, playList);
            }
            s_lastPlaylist = null;
            if (!isComplete || wasComplete) {
                CheckStoreWarnings();
            }
        }
        
        private void Update()
        {
        }
        
        public void ButtonStore()
        {
            InterfaceStack.PushScene(Master.instance.storeScene);
        }

        private void GraduatedHandler()
        {
            MasterAudio.StartPlaylist(Master.instance.musicController, m_musicPlaylist);
            CheckStoreWarnings();
        }
        
        private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
        {
            if (mode == InterfaceStack.StackMode.POP) {
                GameScene.ClearGame();
            }
            // Leaving for the store scene does not reset the flags, so the warning is not shown
            // again when the map starts after the store visit.
            if (mode == InterfaceStack.StackMode.POP || nextScene == Master.instance.settingScene || nextScene == Master.instance.gameScene) {
                s_storeChecked = s_tutorialsChecked = false;
            }
            if (mode == InterfaceStack.StackMode.POP || nextScene == Master.instance.settingScene || nextScene == Master.instance.storeScene || nextScene == Master.instance.gameScene) {
                MasterAudio.StopAllPlaylists();
            } else {
                // Any other next scene leaves the music playing and records its name for the next
                // map scene's Start.
                s_lastPlaylist = m_musicPlaylist;
            }
        }

        /// <summary>
        /// This check runs once until the flags are reset, and later calls go straight to
        /// CheckTutorials. When a popup is pushed, tutorials wait. Cancelling reaches them through
        /// WarningCancelled. Going to the store leaves s_tutorialsChecked false, so the next call
        /// here reaches them.
        /// </summary>
        private void CheckStoreWarnings()
        {
            if (s_storeChecked) {
                CheckTutorials();
                return;
            }
            s_storeChecked = true;
            int potionWarning = SettingScene.GetPotionWarning();
            int repairWarning = SettingScene.GetRepairWarning();
            bool outPotions, overPotions, overRepairs;
            if (StoreScene.CheckWarnings(potionWarning, out outPotions, out overPotions, repairWarning, out overRepairs)) {
                if (overPotions || overRepairs) {
                    string type = string.Empty;
                    if (overPotions) {
                        type += "minimum potion";
                    }
                    if (overRepairs) {
                        if (overPotions) {
                            type += " and ";
                        }
                        type += "maximum degradation";
                    }
                    m_warningPopup.Initialize("Warning!", "You have exceeded your " + type + " limit. Do you wish to go to the store?", ButtonStore, Color.green, "Go To Store", PopupModel.Close.YES, WarningCancelled, PopupModel.Close.YES);
                    InterfaceStack.PushPopup(m_warningPopup);
                } else if (outPotions) {
                    m_warningPopup.Initialize("Warning!", "You have zero potions. It is recommended you go to the store?", ButtonStore, Color.green, "Go To Store", PopupModel.Close.YES, WarningCancelled, PopupModel.Close.YES);
                    InterfaceStack.PushPopup(m_warningPopup);
                } else {
                    Debug.LogError("Warning triggered without potion or repair set");
                    CheckTutorials();
                }
                return;
            }
            CheckTutorials();
        }
        
        private void WarningCancelled()
        {
            CheckTutorials();
        }
        
        private void CheckTutorials()
        {
            // The first-time choice depends on academy completion. Before it, the first dungeon
            // tutorial runs, or the random dungeon one if the first is done. After it, the
            // graduation tutorial runs. Each is skipped when its name is empty or it is already
            // completed.
            if (!s_tutorialsChecked) {
                s_tutorialsChecked = true;
                if (m_mapTutorials != null && !InterfaceStack.tutorialInProgress) {
                    bool wasComplete;
                    bool isComplete = Master.instance.IsAcademySaveComplete(out wasComplete);
                    if (!isComplete) {
                        if (!string.IsNullOrEmpty(m_mapTutorials.firstDungeonTutorial) && !TutorialSave.CheckCompleted(m_mapTutorials.firstDungeonTutorial)) {
                            TutorialDataModel.StartTutorial(m_mapTutorials.firstDungeonTutorial, null);
                        } else if (!string.IsNullOrEmpty(m_mapTutorials.randomDungeonTutorial) && !TutorialSave.CheckCompleted(m_mapTutorials.randomDungeonTutorial)) {
                            TutorialDataModel.StartTutorial(m_mapTutorials.randomDungeonTutorial, null);
                        }
                    } else if (!string.IsNullOrEmpty(m_mapTutorials.graduationTutorial) && !TutorialSave.CheckCompleted(m_mapTutorials.graduationTutorial)) {
                        TutorialDataModel.StartTutorial(m_mapTutorials.graduationTutorial, null);
                    }
                }
                
            }
            // Checked on every call, not only the first, and only when no tutorial is in progress
            // at this point.
            if (m_mapTutorials != null && !InterfaceStack.tutorialInProgress && !string.IsNullOrEmpty(m_mapTutorials.toAcademyTutorial) && !TutorialSave.CheckCompleted(m_mapTutorials.toAcademyTutorial)) {
                TutorialDataModel.StartTutorial(m_mapTutorials.toAcademyTutorial, null);
            }
        }
        
        private void OnLoadMap(string map)
        {
            if (!string.IsNullOrEmpty(map)) {
                InterfaceStack.ReplaceScene(map);
            }
        }

        /// <summary>
        /// needLevel carries the outcome. Above 0 is the level still required, and 0 means earlier
        /// lessons lack a star. Below 0 means the dungeon is open, so it is set on GameScene and
        /// the game scene is pushed. For example, 5 gives "You must reach level 5".
        /// </summary>
        private void OnLoadDungeon(int needLevel, DungeonData dungeon)
        {
            if (needLevel > 0) {
                m_warningPopup.Initialize("Need Level", "You must reach level " + needLevel + " before you can access this dungeon.\n\nMonsters and treasure are best suited to the level range appearing below each dungeon door.", null, Color.green, "Continue", PopupModel.Close.YES, null, PopupModel.Close.YES);
                InterfaceStack.PushPopup(m_warningPopup);
            } else if (needLevel == 0) {
                m_warningPopup.Initialize("Finish Lessons", "Complete prior dungeon lessons with at least one star to access this dungeon.\n\nFind the dungeon key and exit, saving progress, for a star.", null, Color.green, "Continue", PopupModel.Close.YES, null, PopupModel.Close.YES);
                InterfaceStack.PushPopup(m_warningPopup);
            } else if (dungeon != null) {
                GameScene.SetDungeon(dungeon);
                InterfaceStack.PushScene(Master.instance.gameScene);
            } else {
                Debug.LogError("Dungeon load data missing");
            }
        }

    }

}
