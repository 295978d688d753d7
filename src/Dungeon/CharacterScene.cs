/*
 * Drives the character creation screen. Six toggle buttons record vocation, sex and handedness,
 * and a text field records the name; every change reruns UpdateCreate, so the create buttons can
 * be used only while all four choices are set. Creating a character first looks up an existing
 * save for the chosen vocation. If one exists, the overwrite popup is pushed and the new save is
 * written only from its accept handler; otherwise the save is written at once. Both paths create
 * and write a game save, then replace the scene with the last map save. In debug builds a parallel
 * path does the same but starts at a slider-chosen level, with gold looked up per level.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using QuareVia;

namespace Dungeon {
    public class CharacterScene : MonoBehaviour {

        //
        // Private
        //

        enum Vocation {

            FIGHTER,
            WIZARD
        }

        /// <summary>
        /// Each choice stays null until its button is pressed, and validChoices treats null as not
        /// yet chosen; nothing in this class sets them back to null.
        /// </summary>
        Vocation? m_vocation;
        BipedModel.Sex? m_sex;
        BipedModel.Hand? m_hand;
        /// <summary>
        /// Holds the trimmed name from OnNameUpdate; Start also clears it.
        /// </summary>
        string m_playerName = string.Empty;

        //
        // Static
        //

        static CharacterScene s_instance = null;
        /// <summary>
        /// False until Start has finished its setup, because s_instance is assigned near the end of
        /// Start; Update uses it to skip frames before that.
        /// </summary>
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
        SceneHeadingModel m_headingModel;
        [SerializeField]
        Image m_backingFighter;
        [SerializeField]
        Image m_backingWizard;
        [SerializeField]
        Image m_backingMale;
        [SerializeField]
        Image m_backingFemale;
        [SerializeField]
        Image m_backingRight;
        [SerializeField]
        Image m_backingLeft;
        [SerializeField]
        InputField m_inputName;
        [SerializeField]
        InputButton m_buttonCreate;

        [Header("Popups")]
        [SerializeField]
        PopupTwoModel m_overwritePopup;

        [Header("Audio")]
        [SerializeField]
        string m_musicPlaylist;

        [Header("Tutorials")]
        [SerializeField]
        string m_createCharacterTutorial;
        [SerializeField]
        string m_overwriteCharacterTutorial;

        [Header("Debug")]
        [SerializeField]
        GameObject m_debugMenuObject;
        [SerializeField]
        Slider m_debugLevelSlider;
        [SerializeField]
        Text m_debugLevelDisplay;
        [SerializeField]
        InputButton m_debugButtonCreate;
        [SerializeField]
        List<int> m_debugLevelGold;
        /// <summary>
        /// Bounds of the debug level slider. They are also used to clamp the level again when the
        /// debug save is created, so the level that indexes m_debugLevelGold is always between 1
        /// and 10.
        /// </summary>
        const int DEBUG_PLAYER_LEVEL_MIN = 1;
        const int DEBUG_PLAYER_LEVEL_MAX = 10;

        //
        // Construct
        //

        void Awake()
        {
            // Registers ShutdownHandler in Awake, before Start runs; that handler stops all
            // playlists, including the one Start begins.
            m_sceneModel.Initialize(ShutdownHandler);
        }
        void Start()
        {
            m_headingModel.Initialize("Create Character");

            // All six selection highlights start hidden, matching the unset choices.
            m_backingFighter.enabled = false;
            m_backingWizard.enabled = false;

            m_backingMale.enabled = false;
            m_backingFemale.enabled = false;

            m_backingRight.enabled = false;
            m_backingLeft.enabled = false;

            m_playerName = string.Empty;

            // Create stays disabled until UpdateCreate finds every choice set.
            m_buttonCreate.targetInteractable = false;

            // The current game save is cleared on entering the screen, before any new one is
            // created.
            Master.instance.ClearGameSave();

            MasterAudio.StartPlaylist(Master.instance.musicController, m_musicPlaylist);

            // Debug
            if (Debug.isDebugBuild)
            {
                // Slider limits and starting value are set between DisableClicks and EnableClicks,
                // and the display text is set directly to the minimum.
                InputBase.DisableClicks();
                m_debugLevelSlider.minValue = DEBUG_PLAYER_LEVEL_MIN;
                m_debugLevelSlider.maxValue = DEBUG_PLAYER_LEVEL_MAX;
                m_debugLevelSlider.value = DEBUG_PLAYER_LEVEL_MIN;
                m_debugLevelDisplay.text = DEBUG_PLAYER_LEVEL_MIN.ToString();
                InputBase.EnableClicks();
                m_debugMenuObject.SetActive(true);
            }
            else
            {
                m_debugMenuObject.SetActive(false);
            }

            // Syncs both create buttons, the debug one included, with the current choices.
            UpdateCreate();

            s_instance = this;
            // The creation tutorial starts only when no other tutorial is running and it has not
            // been completed before.
            if (!InterfaceStack.tutorialInProgress &&
                !TutorialSave.CheckCompleted(m_createCharacterTutorial))
            {
                TutorialDataModel.StartTutorial(m_createCharacterTutorial, null);
            }
        }
        void Update()
        {
            // Check initialized
            if (!initialized ||
                InterfaceStack.inTransition)
            {
                return;
            }
        }

        //
        // Public
        //

        // Character creation

        public void ButtonFighter()
        {
            // Each pair of buttons is exclusive: selecting one shows its own highlight and hides
            // its partner's, then refreshes the create buttons.
            m_vocation = Vocation.FIGHTER;
            
            m_backingFighter.enabled = true;
            m_backingWizard.enabled = false;

            UpdateCreate();
        }
        public void ButtonWizard()
        {
            m_vocation = Vocation.WIZARD;

            m_backingFighter.enabled = false;
            m_backingWizard.enabled = true;

            UpdateCreate();
        }

        public void ButtonMale()
        {
            m_sex = BipedModel.Sex.MALE;

            m_backingMale.enabled = true;
            m_backingFemale.enabled = false;

            UpdateCreate();
        }
        public void ButtonFemale()
        {
            m_sex = BipedModel.Sex.FEMALE;

            m_backingMale.enabled = false;
            m_backingFemale.enabled = true;

            UpdateCreate();
        }

        public void ButtonRight()
        {
            m_hand = BipedModel.Hand.RIGHT;

            m_backingRight.enabled = true;
            m_backingLeft.enabled = false;

            UpdateCreate();
        }
        public void ButtonLeft()
        {
            m_hand = BipedModel.Hand.LEFT;

            m_backingRight.enabled = false;
            m_backingLeft.enabled = true;

            UpdateCreate();
        }

        public void OnNameUpdate(string text)
        {
            // A null or empty string leaves the name empty. Otherwise the text is trimmed, so
            // input of only spaces also ends up empty and keeps creation disabled; for example "
            // Rook " is stored as "Rook".
            if (!string.IsNullOrEmpty(text))
            {
                m_playerName = text.Trim();
            }
            else
            {
                m_playerName = string.Empty;
            }

            UpdateCreate();
        }

        public void ButtonCreate()
        {
            // Returns without action unless all four choices are set.
            if (validChoices)
            {
                VocationData vocation = GetVocation();

                // A non-null save for the chosen vocation means one already exists, so the player
                // must confirm before it is replaced; a null result goes straight to
                // OverwriteAccepted.
                GameSave vocationSave = Master.instance.GetVocationSave(vocation);
                if (vocationSave != null)
                {
                    // Overwrite prompt
                    m_overwritePopup.Initialize(
                        "Overwrite Save",
                        "Do you wish to restart your saved " + vocation.display + " progress with a new character?",
                        new PopupModel.PopupHandler(OverwriteAccepted),
                        Color.red,
                        "Overwrite",
                        PopupModel.Close.YES,
                        new PopupModel.PopupHandler(OverwriteCancelled),
                        Color.green,
                        "Cancel",
                        PopupModel.Close.YES,
                        null,
                        PopupModel.Close.NO);
                    // Accept runs OverwriteAccepted and cancel runs the empty OverwriteCancelled,
                    // so cancelling leaves the choices and the existing save untouched.
                    InterfaceStack.PushPopup(m_overwritePopup);

                    // The overwrite tutorial starts after the popup is pushed, under the same
                    // once-only rule as the creation tutorial.
                    if (!InterfaceStack.tutorialInProgress &&
                        !TutorialSave.CheckCompleted(m_overwriteCharacterTutorial))
                    {
                        TutorialDataModel.StartTutorial(m_overwriteCharacterTutorial, null);
                    }
                }
                else
                {
                    // Overwrite
                    OverwriteAccepted();
                }
            }
        }

        // Debug

        public void DebugSliderLevel(float value)
        {
            if (Debug.isDebugBuild)
            {
                // The slider value is truncated to int and clamped to 1..10. A value outside that
                // range is logged as a warning but still shown clamped: 12.7 becomes 12, is
                // logged, and displays 10.
                int level = Mathf.Clamp((int)value, DEBUG_PLAYER_LEVEL_MIN, DEBUG_PLAYER_LEVEL_MAX);
                if ((int)value < DEBUG_PLAYER_LEVEL_MIN || (int)value > DEBUG_PLAYER_LEVEL_MAX)
                {
                    Debug.LogWarning("Debug levelslider clamped: " + value);
                }

                m_debugLevelDisplay.text = level.ToString();
            }
            else
            {
                // Outside debug builds this only logs an error and changes nothing.
                Debug.LogError("DebugSliderLevel called in non-debug build");
            }
        }

        public void DebugCreateLevel()
        {
            if (Debug.isDebugBuild)
            {
                // Mirrors ButtonCreate, but the popup text shows the slider level truncated to
                // int, and accepting runs DebugOverwriteAccepted.
                if (validChoices)
                {
                    VocationData vocation = GetVocation();

                    GameSave vocationSave = Master.instance.GetVocationSave(vocation);
                    if (vocationSave != null)
                    {
                        // Overwrite prompt
                        m_overwritePopup.Initialize(
                            "Debug Overwrite",
                            "Do you wish to restart your " + vocation.display + " character from level " + (int)m_debugLevelSlider.value + "?\n\nGo to the store to purchase equipment with the supplied gold.",
                            new PopupModel.PopupHandler(DebugOverwriteAccepted),
                            Color.red,
                            "Overwrite",
                            PopupModel.Close.YES,
                            new PopupModel.PopupHandler(OverwriteCancelled),
                            Color.green,
                            "Cancel",
                            PopupModel.Close.YES,
                            null,
                            PopupModel.Close.NO);
                        InterfaceStack.PushPopup(m_overwritePopup);
                    }
                    else
                    {
                        // Overwrite
                        DebugOverwriteAccepted();
                    }
                }
            }
            else
            {
                Debug.LogError("DebugCreateLevel called in non-debug build");
            }
        }

        //
        // Private
        //

        void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
        {
            // Ignores the mode and next scene and stops every playlist.
            MasterAudio.StopAllPlaylists();
        }

        /// <summary>
        /// True only when vocation, sex and hand are all chosen and the trimmed name is non-empty.
        /// It gates the create buttons, both create handlers and both accept handlers.
        /// </summary>
        bool validChoices
        {
            get
            {
                return m_vocation.HasValue &&
                    m_sex.HasValue && 
                    m_hand.HasValue &&
                    !string.IsNullOrEmpty(m_playerName);
            }
        }

        void OverwriteAccepted()
        {
            // Create a new save for this vocation

            if (validChoices)
            {
                // validChoices is checked again because this can run later from the popup, and sex
                // and hand are read with .Value only after that check.
                LineageData lineage = Master.instance.playerLineage;
                VocationData vocation = GetVocation();
                // A normal character starts at level 0 with 0 gold; the save is created and then
                // written before the scene is replaced.
                Master.instance.CreateGameSave(m_playerName, 0, lineage, vocation, m_sex.Value, m_hand.Value, 0);
                Master.instance.WriteGameSave();

                // Transition to map

                InterfaceStack.ReplaceScene(Master.instance.GetLastMapSave());
            }
        }
        void DebugOverwriteAccepted()
        {
            if (Debug.isDebugBuild)
            {
                if (validChoices)
                {
                    LineageData lineage = Master.instance.playerLineage;
                    VocationData vocation = GetVocation();

                    // The level is clamped again here rather than taken from the slider as is.
                    int debugLevel = Mathf.Clamp((int)m_debugLevelSlider.value, DEBUG_PLAYER_LEVEL_MIN, DEBUG_PLAYER_LEVEL_MAX);
                    int debugGold = 0;
                    // m_debugLevelGold is indexed directly by level, so index 0 is never read and
                    // level 10 needs at least 11 entries. If the list is too short, an error is
                    // logged and the character gets 0 gold; level 3 with 8 entries reads
                    // m_debugLevelGold[3].
                    if (debugLevel < m_debugLevelGold.Count)
                    {
                        debugGold = m_debugLevelGold[debugLevel];
                    }
                    else
                    {
                        Debug.LogError("Debug gold level count invalid: " + debugLevel);
                    }
                    Master.instance.CreateGameSave(m_playerName, debugLevel, lineage, vocation, m_sex.Value, m_hand.Value, debugGold);
                    Master.instance.WriteGameSave();

                    // Transition to map

                    InterfaceStack.ReplaceScene(Master.instance.GetLastMapSave());
                }
            }
            else
            {
                Debug.LogError("DebugOverwriteAccepted called in non-debug build");
            }
        }

        /// <summary>
        /// Does nothing; closing is left to the popup's close setting, and the current choices stay
        /// as they are.
        /// </summary>
        void OverwriteCancelled()
        {
        }
        void UpdateCreate()
        {
            // Both buttons follow the same rule, so the debug create button is enabled in exactly
            // the same cases as the normal one.
            m_buttonCreate.targetInteractable = validChoices;
            m_debugButtonCreate.targetInteractable = validChoices;
        }
        /// <summary>
        /// Returns null when no vocation is chosen; otherwise maps FIGHTER to the master's fighter
        /// data and WIZARD to its wizard data.
        /// </summary>
        VocationData GetVocation()
        {
            if (!m_vocation.HasValue)
            {
                return null;
            }

            return m_vocation.Value == Vocation.FIGHTER ? Master.instance.playerFighter : Master.instance.playerWizard;
        }
    }
}
