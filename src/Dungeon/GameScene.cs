using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuareVia;
using FunTileCore;

namespace Dungeon
{
    /**********************************************************************
	 * The central game player interactions.
	 */ 
    public class GameScene : MonoBehaviour
    {
        //--------------------------------------------------------------------
        // Constants and Data
        //--------------------------------------------------------------------
        
        // Collider masks
        public const ushort WALL_COLLIDER_MASK = 1 << 4;
        public const ushort CEILING_COLLIDER_MASK = 1 << 5;
        public const ushort DOOR_COLLIDER_MASK = 1 << 15;

        // Filler tile
        public const uint FILLER_TILE = 4;
        
        //--------------------------------------------------------------------
        // Editor Variables
        //--------------------------------------------------------------------
       
        [Header("UI")]

        // Active map camera
        [SerializeField]
        Camera m_mapCamera = null;

        // Scene model
        [SerializeField]
        SceneModel m_sceneModel = null;
        
        // Fade in image
        [SerializeField]
        Image m_fadeInImage = null;

        // Time that fading takes
        [SerializeField]
        float m_fadeDuration = 0;
        
        // Player damaged image
        [SerializeField]
        Image m_damagedImage = null;
        
        // Map model
        [SerializeField]
        MapModel m_mapModel = null;
        
        // Hud model
        [SerializeField]
        HudModel m_hudModel = null;
        
        // Move model
        [SerializeField]
        MoveModel m_moveModel = null;

        // Action model
        [SerializeField]
        ActionModel m_actionModel = null;

        // Minimap image
        [SerializeField]
        Image m_hudMapImage = null;

        [Header("Popups")]
        // Settings model
        [SerializeField]
        GameSettingsModel m_settingsModel = null;

        // Minimap model
        [SerializeField]
        MiniMapModel m_miniMapModel = null;
        
        // Summary model
        [SerializeField]
        SummaryModel m_summaryModel = null;

        // Chooser model
        [SerializeField]
        ChooserModel m_chooserModel = null;

        // Level up model
        [SerializeField]
        LevelUpModel m_levelUpModel = null;

        // Complete model
        [SerializeField]
        PopupOneModel m_completeModel = null;

        // Defeat model
        [SerializeField]
        DefeatModel m_defeatModel = null;

        // Exit popup
        [SerializeField]
        PopupOneModel m_exitPopup = null;

        [Header("Sprites")]
        // HUD icons
        [SerializeField]
        Sprite m_healIcon = null;

        [Header("Effects")]
        // Item drop
        [SerializeField]
        EffectAnim m_dropEffect = null;

        // Level up
        [SerializeField]
        EffectAnim m_levelEffect = null;

        [Header("Audio")]
        // Playlist for defeat music
        [SerializeField]
        string m_defeatPlaylist = null;

        [Header("Tutorials")]
        [SerializeField]
        Transform m_tutorialDirection = null;
        [SerializeField]
        string m_moveTutorial = null;
        [SerializeField]
        string m_doorTutorial = null;
        [SerializeField]
        string m_stashTutorial = null;
        [SerializeField]
        string m_dropPlunderTutorial = null;
        [SerializeField]
        string m_monsterPlunderTutorial = null;
        [SerializeField]
        string m_monsterExperienceTutorial = null;
        [SerializeField]
        string m_monsterTutorial = null;
        [SerializeField]
        string m_manyTargetTutorial = null;
        [SerializeField]
        string m_pickupTreasureTutorial = null;
        [SerializeField]
        string m_pickupPotionTutorial = null;
        [SerializeField]
        string m_pickupHelmetTutorial = null;
        [SerializeField]
        string m_pickupArmorTutorial = null;
        [SerializeField]
        string m_pickupBootTutorial = null;
        [SerializeField]
        string m_pickupRingTutorial = null;
        [SerializeField]
        string m_pickupScrollTutorial = null;
        [SerializeField]
        string m_pickupPrimaryRightTutorial = null;
        [SerializeField]
        string m_pickupPrimaryLeftTutorial = null;
        [SerializeField]
        string m_pickupOffHandRightTutorial = null;
        [SerializeField]
        string m_pickupOffHandLeftTutorial = null;
        [SerializeField]
        string m_cashOutTutorial = null;
        [SerializeField]
        string m_dropKeyTutorial = null;
        [SerializeField]
        string m_pickupKeyTutorial = null;

        [SerializeField]
        string m_miniMapTutorial = null;
        [SerializeField]
        string m_summaryTutorial = null;
        [SerializeField]
        string m_levelUpTutorial = null;
        [SerializeField]
        string m_lowHealthTutorial = null;
        [SerializeField]
        string m_ongoingTutorial = null;

        [SerializeField]
        string m_defeatTutorial = null;

        [Header("Scenes")]
        // Save and exit scene
        [SerializeField]
        string m_saveExit = null;

        //--------------------------------------------------------------------
        // Constant Data
        //--------------------------------------------------------------------

        // The layer constants
        public const int FLOOR_DEPTH = 0;
        public const int FURNITURE_DEPTH = 1;
        public const int ITEM_DEPTH = 2;
        public const int LIGHT_DEPTH = 3;
        public const int WALL_DEPTH = 4;
        public const int CEILING_DEPTH = 5;
        public const int DOOR_COLLIDER_DEPTH = 15;

        //--------------------------------------------------------------------
        // Class Data
        //--------------------------------------------------------------------

        // Active game
        static GameScene s_instance = null;
        // Game to start
        static DungeonData s_dungeon = null;
        //--------------------------------------------------------------------
        // Instance Data
        //--------------------------------------------------------------------

        // Active dungeon
        DungeonData m_activeDungeon = null;
        // Active save
        PlayerSave m_activeSave = null;
        // Active player
        Player m_activePlayer = null;

        // Time remaining for fade in (fraction of 1)
        float m_fadeTime = 0;
        // Controller action mode
        BoolActive m_actionInput = BoolActive.INACTIVE;
        // Controller movement mode
        BoolActive m_moveInput = BoolActive.INACTIVE;
        // If player is in combat
        bool m_inCombat = false;
        // Current target setup
        Piece m_setupTarget = null;
        int m_setupTargets = 0;
        bool m_setupAttackers = false;
        // Flash effect for player getting damaged (between 0 and 1)
        float m_damagedCurrentAlpha = 0;
        float m_damagedEndAlpha = 0;
        // Name of degraded item to show on the next update
        string m_degradedItem = null;
        // If on the next update level up needs to be shown
        bool m_showLevelUp = false;
        // If level exit is enabled
        bool m_enableExit = false;
        // If on the next update level completion needs checked
        bool m_checkDone = false;
        // If level done was already shown
        bool m_doneShown = false;

        //--------------------------------------------------------------------
        // Public Methods
        //--------------------------------------------------------------------

        // If the level model has been initialized
        public static bool levelInitialized { get { return (s_instance != null); } }

        // Get current game instance
        public static GameScene instance { get { return s_instance; } }
       
        // Get the active player
        public Player player { get { return m_activePlayer; } }
        
        // Get the map zoom level
        public int zoomDistance { get { return m_mapModel.zoomDistance; } }

        // Get chooser model
        public ChooserModel chooserModel { get { return m_chooserModel; } }

        // Get mini map
        public TileMiniMap miniMap { get { return m_miniMapModel.miniMap; } }
        // Set mini map transform
        public Int2 miniMapTransform
        {
            // The minimap image moves the other way from the transform, with a half-cell offset so
            // the cell's centre lines up.
            set {
                // Set icon transform
                m_hudMapImage.rectTransform.localPosition = new Vector3(-value.x - 0.5f, -value.y - 0.5f);

                // Set popup transform
                m_miniMapModel.miniMapTransform = value;
            }
        }

        // Heal icon
        public Sprite healIcon { get { return m_healIcon; } }
        // Drop effect
        public EffectAnim dropEffect { get { return m_dropEffect; } }
        // Level effect
        public EffectAnim levelEffect { get { return m_levelEffect; } }
        // Get tutorial direction
        public Transform tutorialDirection { get { return m_tutorialDirection; } }

        //--------------------------------------------------------------------
        // MonoBehaviour Methods
        //--------------------------------------------------------------------

        // Use this for construction.
        void Awake()
        {
            m_sceneModel.Initialize(ShutdownHandler);
            // The fade image is switched on at once so the level loads out of sight; Update hides
            // it again once the fade reaches 0.
            m_fadeInImage.gameObject.SetActive(true);
        }
        
        // Use this for initialization.
        void Start()
        {
            // Hide the mouse cursor
            Cursor.visible = false;

            // Setup the camera on to the map model for orientation
            m_mapModel.SetupCamera();

            // If setting dungeon
            if (s_dungeon != null)
            {
                // Get active save
                m_activeSave = Master.instance.GetPlayerSave();
                // Make a working instance of the dungeon
                m_activeDungeon = Instantiate(s_dungeon);
            }

            // If active data not setup
            if ((m_activeSave == null) || (m_activeDungeon == null))
            {
                // Pop to the dungeon selection
                InterfaceStack.PopScene();

                // Returning here keeps s_instance unset for a scene that is being left.
                return;
            }
            
            // Load the dungeon
            m_activeDungeon.LoadLevel(m_mapCamera);

            // Initialize the mini map
            m_miniMapModel.Initialize("Areas Visited", m_activeDungeon.loadedStack);

            // Get mini-map
            TileMiniMap map = m_miniMapModel.miniMap;
            // Setup UI
            m_hudMapImage.sprite = map.sprite;
            m_hudMapImage.rectTransform.sizeDelta = new Vector2(map.width, map.height);
           
            // Setup UI initial values
            FlashDamageAlpha(1, 1);

            // Setup instance for simple access
            s_instance = this;
        }

        // Update is called once per frame.
        void Update()
        {
            // If not set up or transitioning
            if (!levelInitialized || InterfaceStack.inTransition)
            {
                // Nothing runs while the interface stack is changing scenes.
                return;
            }

            // If fading
            if (m_fadeTime > 0)
            {
                // The alpha is the time left, going from 1 to 0 over m_fadeDuration seconds.
                // Example: with a duration of 0.5 and a frame of 0.1 seconds, 0.2 is taken off
                // each frame.
                Color fadeColor = m_fadeInImage.color;

                // Subtract fraction fade time for the frame
                m_fadeTime -= Time.deltaTime / m_fadeDuration;
                // If done fading
                if (m_fadeTime <= 0)
                {
                    // Ensure fade is cleared
                    m_fadeTime = 0;
                    // Deactivate fade object
                    m_fadeInImage.gameObject.SetActive(false);
                }

                // Set alpha
                fadeColor.a = m_fadeTime;
                m_fadeInImage.color = fadeColor;
            }

            // If player not loaded
            if (m_activePlayer == null)
            {
                // Get the time of day
                int timeSeed = (int)System.DateTime.Now.Ticks;
                // Set global seed
                Random.seed = timeSeed;

                // Get player start cell
                RoleLocation start = RoleStart.GetStartCell();

                // Create the player model
                m_activePlayer = Player.Create(start, m_activeSave);
                // Player creation can fail; the scene then leaves before the camera, HUD or level
                // are set up with a null player.
                if (m_activePlayer == null)
                {
                    // Pop to the dungeon selection
                    InterfaceStack.PopScene();

                    return;
                }
                InterfaceStack.TutorialActorUpdate(m_activePlayer);
                // Get campaign save
                bool campaignSave;
                // Until the academy save is complete the player always gets at least the academy
                // number of potions. The campaign flag is read but not used here.
                if (!Master.instance.IsAcademySaveComplete(out campaignSave))
                {
                    // Set minimum potions in inventory
                    m_activePlayer.inventory.SetMinimumPotions(Master.instance.academyPotions);
                }

                // Setup the map camera to follow the player
                CameraFollow follow = m_mapCamera.gameObject.AddComponent<CameraFollow>();
                m_activePlayer.SetFollowCamera(follow);
                // Force camera to be positioned for first frame
                SpriteTile.Tile.ForceCameraUpdate();

                // Initialize HUD with player values
                m_hudModel.Initialize(m_activePlayer);

                // Setup level with player
                m_activeDungeon.PopulateLevel(m_activePlayer);
                
                // Enable player actions
                EnablePlayerActions();
                
                // Restart ambient audio
                MasterAudio.StartPlaylist(Master.instance.ambientController, Master.instance.ambientPlaylist);
                
                // Start fade in
                m_fadeTime = 1;
            }
            
            // Check for defeat alert
            if (m_damagedCurrentAlpha > m_damagedEndAlpha)
            {
                Color damagedColor = m_damagedImage.color;

                // Fade player alert over number of animation frames
                m_damagedCurrentAlpha = Mathf.Max(m_damagedEndAlpha, m_damagedCurrentAlpha - 0.01f);
                // Set alpha
                damagedColor.a = m_damagedCurrentAlpha;
                m_damagedImage.color = damagedColor;
            }

            // Get point range for updates
            int range = Master.instance.showRange;
            // Only pieces and lights inside a square of 2 * showRange + 1 cells around the player
            // are updated each frame. Example: range 5 at (10,10) covers (5,5) to (15,15).
            Int2 min = new Int2(m_activePlayer.mapPosition.x - range, m_activePlayer.mapPosition.y - range);
            Int2 max = new Int2(m_activePlayer.mapPosition.x + range, m_activePlayer.mapPosition.y + range);

            // Update visible pieces
            RoleLight.Update(min, max);
            // A true result means the player is still busy this frame, so enemies, popups and
            // completion checks wait for the next frame.
            if (m_activePlayer.PieceUpdate(min, max))
            {
                // No further processing possible
                return;
            }
            int updating;
            int destroyed;
            Piece.UpdateAll(m_activePlayer, min, max, out updating, out destroyed);
            // While any piece is acting, a zero move holds the player in place, and popups are
            // deferred so they never open in the middle of a reaction.
            if (updating > 0)
            {
                // Pause player movement until pieces react
                m_activePlayer.DoMoveAction(Int2.ZERO);

                return;
            }

            // If any active touch operations are in progress
            if (m_mapModel.UpdateActivePieces(m_activePlayer))
            {
                return;
            }

            // Level up and completion are never handled in the same frame; the level up popup goes
            // first and the completion check waits for a later frame with the flag still set.
            if (m_showLevelUp)
            {
                // Setup level up displays
                m_levelUpModel.Initialize(m_activePlayer);

                // Check for level up display
                InterfaceStack.PushPopup(m_levelUpModel);

                // Clear level up check
                m_showLevelUp = false;

                // Do level up tutorial if not level checking
                if (!InterfaceStack.tutorialInProgress && !TutorialSave.CheckCompleted(m_levelUpTutorial))
                {
                   TutorialDataModel.StartTutorial(m_levelUpTutorial);
                }
            }
            // Else if level completion needs checked
            else if (m_checkDone)
            {
                // Clear check flag and check
                CheckLevelDone();
            }
            // Check if any degraded items
            if (!string.IsNullOrEmpty(m_degradedItem) && !InterfaceStack.tutorialInProgress)
            {
                // This reuses the exit popup with no callbacks, so it only informs the player.
                m_exitPopup.Initialize("Item Broken!",
                    "Your " + m_degradedItem + " is damaged beyond use!\n\n" +
                    "Repair items at the store to keep them in good condition.",
                    null,
                    Color.green,
                    "Continue",
                    PopupModel.Close.YES,
                    null,
                    PopupModel.Close.YES);

                InterfaceStack.PushPopup(m_exitPopup);

                // Clear check
                m_degradedItem = null;
            }

            // Do additional move updating
            m_moveModel.DoUpdate();
        }
        
        //--------------------------------------------------------------------
        // Class Methods
        //--------------------------------------------------------------------

        // Setup for next scene setup
        // 'dungeon' Dungeon needing setup
        public static void SetDungeon(DungeonData dungeon)
        {
            // If player not saved
            if (Master.instance.GetPlayerSave() == null)
            {
                // Exit with warning
                Debug.LogError("GameScene dungeon player not set");

                return;
            }
            // If instance not set
            if (dungeon == null)
            {
                // Exit with warning
                Debug.LogError("GameScene dungeon set null");

                return;
            }

            // Set instance
            s_dungeon = dungeon;
        }

        // Clear dungeon setup
        public static void ClearGame()
        {
            // Clear instance
            s_dungeon = null;
        }

        //--------------------------------------------------------------------
        // Instance Methods
        //--------------------------------------------------------------------

        // Set the fill fade based on percent of player life remaining
        // 'hitPoint' Current player life remaining
        // 'hitPointsMax' Current player maximum health
        public void FlashDamageAlpha(int hitPoints, int hitPointsMax)
        {
            // A zero or negative maximum gives a fraction of 0, so the flash goes to full strength
            // instead of dividing by zero. Example: 30 of 100 gives 0.3, so the flash starts at
            // 0.7.
            float hitFraction = (hitPointsMax > 0 ? (float)hitPoints / hitPointsMax : 0);

            // Above half health both stay 0, which hides the flash at once.
            float current = 0;
            float end = 0;
            // If less than half damage
            if (hitFraction <= 0.5f)
            {
                // Fade life remaining
                current = 1 - hitFraction;
                // If quarter damage
                if (hitPoints <= (hitPointsMax / 4))
                {
                    // Keep flash active
                    end = 0.5f;
                }
            }

            // Set fade alpha for flash
            m_damagedEndAlpha = Mathf.Clamp(end, 0, 1);
            // The start alpha is never below the end alpha, so Update only ever fades downwards.
            // Example: 20 of 100 starts at 0.8 and fades to 0.5, which stays on screen; 40 of 100
            // starts at 0.6 and fades to 0.
            m_damagedCurrentAlpha = Mathf.Clamp(current, m_damagedEndAlpha, 1);

            // Set alpha
            Color damagedColor = m_damagedImage.color;
            damagedColor.a = m_damagedCurrentAlpha;
            m_damagedImage.color = damagedColor;

            // Setup low health tutorial
            if (hitFraction <= 0.4f && !InterfaceStack.tutorialInProgress && !TutorialSave.CheckCompleted(m_lowHealthTutorial))
            {
                TutorialDataModel.StartTutorial(m_lowHealthTutorial);
            }
        }

        // Update model with player stats change
        public void UpdateHud()
        {
            // Refresh hud
            m_hudModel.Refresh();
        }

        // Show notice of player level increase
        public void PlayerLevelUp()
        {
            // Set level up check on next update
            m_showLevelUp = true;
            
            // Refresh everything
            instance.UpdateHud();
        }

        // Notice of player red line on equipment.
        // Called once per player stats update.
        // 'gadget' Gadget slot degraded
        public void PlayerGadgetDegraded(Gadget gadget)
        {
            // If no gadget
            if (gadget == null)
            {
                // Report error
                Debug.LogError("Degraded gadget empty");

                return;
            }

            // Check for already set
            if (!string.IsNullOrEmpty(m_degradedItem))
            {
                // Report error
                Debug.LogError("Degraded gadget replaced before shown: " + m_degradedItem);
            }

            // Set display name
            m_degradedItem = gadget.slotInterface.slotDisplayName;
        }

        // Player model was killed.
        // Assumes everything has been deactivated.
        public void PlayerKilled()
        {
            // Show defeat message
            m_defeatModel.Initialize(m_defeatPlaylist);

            InterfaceStack.PushPopup(m_defeatModel);

            // Do defeat tutorial
            if (!TutorialSave.CheckCompleted(m_defeatTutorial))
            {
                TutorialDataModel.StartTutorial(m_defeatTutorial);
            }
        }

        // Start player move action
        public void PlayerMoveStarted()
        {
            // Reset controls
            m_actionInput = BoolActive.INACTIVE;
            m_moveInput = BoolActive.ACTIVE;

            // Setup HUD for all controller actions
            RefreshAll();
        }

        // Full player action model taken without movement
        public void PlayerActionTaken()
        {
            // Reset controls
            m_actionInput = BoolActive.INACTIVE;
            m_moveInput = BoolActive.INACTIVE;

            // Setup HUD for all controller actions
            RefreshAll();

            // Allow active pieces to operate
            PlayerActionComplete();
        }

        // Completion of player action (includes map updates)
        public void PlayerActionComplete()
        {
            // Allow moved pieces to continue action
            m_mapModel.EnableActivePieces();

            // Update player turn
            if (player != null)
            {
                // If player process triggered plunder update
                if (player.ProcessTurn())
                {
                    // Update HUD for plunder
                    UpdateHud();
                }

                // Update tutorials with current position
                InterfaceStack.TutorialPositionUpdate(player.mapPosition);
            }
        }

        // Enable all player actions
        public void EnablePlayerActions()
        {
            // If first action and tutorial not done
            if (!InterfaceStack.tutorialInProgress && !TutorialSave.CheckCompleted(m_moveTutorial))
            {
                TutorialDataModel.StartTutorial(m_moveTutorial, CheckTargetTutorials);
            }

            // Set controls
            m_actionInput = BoolActive.ACTIVE;
            m_moveInput = BoolActive.ACTIVE;

            // If player exists
            if (player != null)
            {
                // Remove any consumed or dummy items
                player.inventory.RemoveUnusables();
                
                // Refresh the viewable area
                m_mapModel.SetLineOfSight();
            }

            // Setup HUD for all controller actions
            RefreshAll();
        }

        // Update player and world with plunder dropped.
        // 'plunder' Dropped plunder
        public void RefreshPlunder(Plunder plunder)
        {
            // Show discovered items
            m_mapModel.ShowPlunder(plunder);

            // Add into folio for unbroken items
            Master.instance.AddFolioPlunder(plunder);
        }

        // Update player and world with experience gained
        // 'experience' Amount of experience gained
        public void AddExperience(int experience)
        {
            // If player exists
            if (player != null)
            {
                // Add experience to player
                player.AddExperience(experience);

                // Update player's target range with new experience
                m_mapModel.UpdateTargets(player.mapPosition);
            }
        }

        // Refresh main scene with timed out view or finished monster view.
        // 'target' Target of player movement
        // 'targets' Count of targets
        // 'attackers' If showing attacking monsters
        public void RefreshTarget(Piece target, int targets, bool attackers)
        {
            // Set new target
            m_setupTarget = target;
            m_setupTargets = targets;
            m_setupAttackers = attackers;

            // Refresh the action buttons
            RefreshAll();
            
            // If attacking and not fighting
            if (m_setupAttackers && !m_inCombat)
            {
                // Fade to combat
                SettingScene.FadeVolume(SettingScene.Volume.AMBIENT, 0, 1);
                MasterAudio.StartPlaylist(Master.instance.combatController, Master.instance.combatPlaylist);
                m_inCombat = true;
            }
            // Else if not attacking and fighting
            else if (!m_setupAttackers && m_inCombat)
            {
                // Return to ambient
                SettingScene.FadeVolume(SettingScene.Volume.AMBIENT, SettingScene.GetVolume(SettingScene.Volume.AMBIENT), 1);
                MasterAudio.StopPlaylist(Master.instance.combatController);
                m_inCombat = false;
            }

            // Check for tutorials opened by new target
            CheckTargetTutorials();
        }

        // Refresh all action controls with the current target
        public void RefreshAll()
        {
            // Update map for movement
            m_mapModel.SetupActions(m_actionInput, m_setupTarget);
            // Update the move model for action disabling
            m_moveModel.SetupActions(m_moveInput, m_activePlayer, m_setupTarget);
            // Update the HUD for click actions
            m_actionModel.SetupAction(m_actionInput, m_activePlayer, m_setupTarget, m_setupTargets);
        }

        // Show settings popup
        public void ButtonShowSettings()
        {
            // Start the setting popup
            m_settingsModel.Initialize("Settings", m_mapModel, m_inCombat);

            InterfaceStack.PushPopup(m_settingsModel);
        }

        // Show mini map popup
        public void ButtonShowMiniMap()
        {
            // Save current position
            m_miniMapModel.SetPosition(player.mapPosition);
            
            InterfaceStack.PushPopup(m_miniMapModel);

            // Do mini map tutorial
            if (!InterfaceStack.tutorialInProgress && !TutorialSave.CheckCompleted(m_miniMapTutorial))
            {
                TutorialDataModel.StartTutorial(m_miniMapTutorial);
            }
        }

        // Show summary popup
        public void ButtonShowSummary()
        {
            // Start the summary popup
            m_summaryModel.Initialize(m_activePlayer);

            InterfaceStack.PushPopup(m_summaryModel);

            // Do summary tutorial
            if (!InterfaceStack.tutorialInProgress && !TutorialSave.CheckCompleted(m_summaryTutorial))
            {
                TutorialDataModel.StartTutorial(m_summaryTutorial);
            }
        }

        // Enable level completion
        public void EnableExit()
        {
            // Set flag to save progress
            m_enableExit = true;

            // Start key glow
            m_mapModel.AnimateKey();
        }

        // Exit level button pressed
        public void ButtonExit()
        {
            // If completion enabled
            if (m_enableExit)
            {
                m_exitPopup.Initialize("Save Progress",
                    "With the dungeon key you can save progress. Do you wish to save and exit the dungeon?",
                    SaveAccepted,
                    Color.green,
                    "Save",
                    PopupModel.Close.YES,
                    SaveCancelled,
                    PopupModel.Close.YES);

                InterfaceStack.PushPopup(m_exitPopup);
            }
            else
            {
                m_exitPopup.Initialize("Abandon Dungeon",
                    "You do not have the dungeon key. Do you wish to abandon the dungeon without saving progress?",
                    AbandonAccepted,
                    Color.red,
                    "Abandon",
                    PopupModel.Close.YES,
                    ExitCancelled,
                    PopupModel.Close.YES);

                InterfaceStack.PushPopup(m_exitPopup);
            }
        }

        // Check for dropping tutorials
        // 'plunder' Dropped plunder
        public void CheckDropTutorials(Plunder plunder)
        {
            // Set level completion check flag
            m_checkDone = true;

            // If dropping key
            if ((plunder is Key) && !TutorialSave.CheckCompleted(m_dropKeyTutorial))
            {
                TutorialDataModel.StartTutorial(m_dropKeyTutorial, CheckTargetTutorials);
            }
            // If dropping plunder
            else if (plunder != null && !(plunder is Key) && !TutorialSave.CheckCompleted(m_dropPlunderTutorial))
            {
                // Add item drop tutorial
                TutorialDataModel.StartTutorial(m_dropPlunderTutorial, CheckTargetTutorials);
            }
        }

        // Check for monster plunder tutorials
        // 'plunder' Plunder dropped
        public void CheckMonsterTutorials(Plunder plunder)
        {
            // Set level completion check flag
            m_checkDone = true;

            // Plunder and experience tutorials wait for the level up popup, so they do not compete
            // with it.
            if (!m_showLevelUp && !InterfaceStack.tutorialInProgress)
            {
                // If monster drops item and tutorial not done
                if (plunder != null && !TutorialSave.CheckCompleted(m_monsterPlunderTutorial))
                {
                    TutorialDataModel.StartTutorial(m_monsterPlunderTutorial, CheckTargetTutorials);
                }
                // Else if monster drops experience
                else if (!TutorialSave.CheckCompleted(m_monsterExperienceTutorial))
                {
                    // Add experience drop tutorial
                    TutorialDataModel.StartTutorial(m_monsterExperienceTutorial, CheckTargetTutorials);
                }
            }
        }

        // Check for pickup tutorials
        // 'drop' Item dropped
        public void CheckPickupTutorials(Drop drop)
        {
            // Set level completion check flag
            m_checkDone = true;

            // If item is the key and tutorial not done
            if ((drop.plunder is Key) && !TutorialSave.CheckCompleted(m_pickupKeyTutorial))
            {
                TutorialDataModel.StartTutorial(m_pickupKeyTutorial, CheckTargetTutorials);
            }
            else if (!InterfaceStack.tutorialInProgress)
            {
                // If item is a treasure and tutorial not done
                if ((drop.plunder is Treasure) && !TutorialSave.CheckCompleted(m_pickupTreasureTutorial))
                {
                    TutorialDataModel.StartTutorial(m_pickupTreasureTutorial, CheckTargetTutorials);
                }
                // Else if item is a potion and tutorial not done
                else if ((drop.plunder is Potion) && !TutorialSave.CheckCompleted(m_pickupPotionTutorial))
                {
                    TutorialDataModel.StartTutorial(m_pickupPotionTutorial, CheckTargetTutorials);
                }
                // Else if item is a helmet and tutorial not done
                else if ((drop.plunder is Helmet) && !TutorialSave.CheckCompleted(m_pickupHelmetTutorial))
                {
                    TutorialDataModel.StartTutorial(m_pickupHelmetTutorial, CheckTargetTutorials);
                }
                // Else if item is armor and tutorial not done
                else if ((drop.plunder is Armor) && !TutorialSave.CheckCompleted(m_pickupArmorTutorial))
                {
                    TutorialDataModel.StartTutorial(m_pickupArmorTutorial, CheckTargetTutorials);
                }
                // Else if item is a boot and tutorial not done
                else if ((drop.plunder is Boot) && !TutorialSave.CheckCompleted(m_pickupBootTutorial))
                {
                    TutorialDataModel.StartTutorial(m_pickupBootTutorial, CheckTargetTutorials);
                }
                // Else if item is a ring and tutorial not done
                else if ((drop.plunder is Ring) && !TutorialSave.CheckCompleted(m_pickupRingTutorial))
                {
                    TutorialDataModel.StartTutorial(m_pickupRingTutorial, CheckTargetTutorials);
                }
                // Else if item is a scroll and tutorial not done
                else if ((drop.plunder is Scroll) && !TutorialSave.CheckCompleted(m_pickupScrollTutorial))
                {
                    TutorialDataModel.StartTutorial(m_pickupScrollTutorial, CheckTargetTutorials);
                }
                // Else if player is right handed
                else if (m_activePlayer.hand == BipedModel.Hand.RIGHT)
                {
                    // If weapon and tutorial not done
                    if ((drop.plunder is Primary) && !TutorialSave.CheckCompleted(m_pickupPrimaryRightTutorial))
                    {
                        TutorialDataModel.StartTutorial(m_pickupPrimaryRightTutorial, CheckTargetTutorials);
                    }
                    // Else if off hand and tutorial not done
                    else if ((drop.plunder is OffHand) && !TutorialSave.CheckCompleted(m_pickupOffHandLeftTutorial))
                    {
                        TutorialDataModel.StartTutorial(m_pickupOffHandLeftTutorial, CheckTargetTutorials);
                    }
                }
                // Else if weapon and tutorial not done
                else if ((drop.plunder is Primary) && !TutorialSave.CheckCompleted(m_pickupPrimaryLeftTutorial))
                {
                    TutorialDataModel.StartTutorial(m_pickupPrimaryLeftTutorial, CheckTargetTutorials);
                }
                // Else if off hand and tutorial not done
                else if ((drop.plunder is OffHand) && !TutorialSave.CheckCompleted(m_pickupOffHandRightTutorial))
                {
                    TutorialDataModel.StartTutorial(m_pickupOffHandRightTutorial, CheckTargetTutorials);
                }
            }
        }

        // Check for ending tutorials
        public void CheckCashOutTutorials()
        {
            if (!InterfaceStack.tutorialInProgress && !TutorialSave.CheckCompleted(m_cashOutTutorial))
            {
                TutorialDataModel.StartTutorial(m_cashOutTutorial);
            }
        }

        public void CheckOngoingTutorials()
        {
            if (!InterfaceStack.tutorialInProgress && !TutorialSave.CheckCompleted(m_ongoingTutorial))
            {
                TutorialDataModel.StartTutorial(m_ongoingTutorial);
            }
        }

        //--------------------------------------------------------------------
        // Local Methods
        //--------------------------------------------------------------------

        // Check for active target tutorials
        void CheckTargetTutorials()
        {
            // If not level up or target
            if (!m_showLevelUp && m_setupTarget != null && !InterfaceStack.tutorialInProgress)
            {
                // Check for monster target
                if ((m_setupTarget is Monster) && !TutorialSave.CheckCompleted(m_monsterTutorial))
                {
                    TutorialDataModel.StartTutorial(m_monsterTutorial, CheckTargetTutorials);
                }
                // Else if not attacked
                else if (!m_setupAttackers)
                {
                    // If multiple targets at current position
                    if ((m_setupTargets > 1) && !TutorialSave.CheckCompleted(m_manyTargetTutorial))
                    {
                        TutorialDataModel.StartTutorial(m_manyTargetTutorial, CheckTargetTutorials);
                    }
                    // Else if door target
                    else if ((m_setupTarget is Door) && !TutorialSave.CheckCompleted(m_doorTutorial))
                    {
                        TutorialDataModel.StartTutorial(m_doorTutorial, CheckTargetTutorials);
                    }
                    // Else if stash target
                    else if ((m_setupTarget is Stash) && !TutorialSave.CheckCompleted(m_stashTutorial))
                    {
                        TutorialDataModel.StartTutorial(m_stashTutorial, CheckTargetTutorials);
                    }
                }
            }
        }
        
        // Check for level completion.
        // 'return' If level complete popup shown
        bool CheckLevelDone()
        {
            // If not finished or already shown
            if (!m_enableExit || m_doneShown || InterfaceStack.tutorialInProgress)
            {
                // m_checkDone stays set here, so the check runs again on later frames until a
                // tutorial ends or the exit is enabled.
                return false;
            }

            // Recheck will be handled if shown
            m_checkDone = false;

            // Check for monsters not queued
            List<Monster> monsters = Monster.monsters;
            // Level counts as cleared when no monster remains or the only one left is already
            // queued for destruction; two or more always block, even if all are queued.
            if ((monsters.Count > 1) || ((monsters.Count > 0) && !monsters[0].destroyQueued))
            {
                return false;
            }

            // Check for stash not queued
            List<Stash> stash = Stash.stashes;
            // Same rule for stashes: a single stash queued for destruction still counts as opened,
            // two or more always block completion.
            if ((stash.Count > 1) || (stash.Count > 0) && !stash[0].destroyQueued)
            {
                return false;
            }

            // Show dungeon complete modal
            m_completeModel.Initialize("Dungeon Complete!",
                "You have defeated all dungeon inhabitants " +
                "and opened all barrels and chests!\n\n" +
                "Pick up any last plunder. Then select the Skeleton " +
                "Key to save your progress and plunder.",
                null,
                Color.green,
                "Continue",
                PopupModel.Close.YES,
                null,
                PopupModel.Close.YES);

            InterfaceStack.PushPopup(m_completeModel);

            // Leave start animated
            m_mapModel.AnimateWarp();

            // Done popup shown
            m_doneShown = true;

            return true;
        }
        
        // On game close
        // 'mode' Stack position shutdown type
        // 'nextScene' Next scene to transition to (null if none)
        void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
        {
            // Stop background audio
            MasterAudio.StopAllPlaylists();

            // Unload the tile level
            SpriteTile.Tile.UnloadLevel();
            // Release dungeon
            ClearGame();

            // Save Folio
            Master.instance.WriteFolioSave();
        }

        // Get the array index of a direction
        // 'dir' Direction to consider
        // 'return' Normalized index
        int GetDirectionIndex(Int2 dir)
        {
            int dirInd = 0;
            // Down and any other direction map to 0; up is 1, left 2, right 3.
            if (dir == Int2.UP)
            {
                dirInd = 1;
            }
            else if (dir == Int2.LEFT)
            {
                dirInd = 2;
            }
            else if (dir == Int2.RIGHT)
            {
                dirInd = 3;
            }

            return dirInd;
        }

        // Exit cancelled callback
        void ExitCancelled()
        {
        }

        // Save accepted callback
        void SaveAccepted()
        {
            // Get initial completion count
            int completeCount = 1;
            bool monsterFreeCheck = false;
            // These count every monster and stash still listed, so ones queued for destruction
            // still block a star, unlike the completion popup.
            if (Monster.monsters.Count <= 0)
            {
                monsterFreeCheck = true;
                ++completeCount;
            }
            bool treasureFreeCheck = false;
            if (Stash.stashes.Count <= 0)
            {
                treasureFreeCheck = true;
                ++completeCount;
            }
            // Set stars for monster and treasure free
            ResultScene.SetStars(monsterFreeCheck, treasureFreeCheck);

            // Set the player model for reload
            Master.instance.SetPlayerSave(m_activePlayer.GetSave());
            // Write save data to player manager
            Master.instance.UpdateDungeonSave(s_dungeon.name, completeCount);
            // Write save to disk
            Master.instance.WriteGameSave();

            InterfaceStack.ReplaceScene(m_saveExit);
        }

        // Save cancelled callback
        void SaveCancelled()
        {
            // Confirm exit without save
            m_exitPopup.Initialize("Abandon Dungeon",
                "You can leave without saving progress. Do you wish to abandon the dungeon without saving?",
                AbandonAccepted,
                Color.red,
                "Abandon",
                PopupModel.Close.YES,
                ExitCancelled,
                PopupModel.Close.YES);

            InterfaceStack.PushPopup(m_exitPopup);
        }

        // Exit without save accepted callback
        void AbandonAccepted()
        {
            // Exit to dungeon selection
            InterfaceStack.PopScene();
        }
    }
}
