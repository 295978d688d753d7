/*
 * Runs the settings screen. Start loads the two warning thresholds and five volumes from
 * PlayerPrefs into sliders, and each slider callback writes its value back. Volume callbacks also
 * apply the level to MasterAudio at once and queue a preview, which Update plays after a short
 * pause; a playlist preview is stopped again after a timeout. Static helpers read, store and apply
 * settings without a scene instance, which lets InitializeSettings set every channel from stored
 * values. On shutdown the preferences are saved and playlists are stopped.
 */
using UnityEngine;
using UnityEngine.UI;

using QuareVia;

namespace Dungeon
{
	public class SettingScene: MonoBehaviour
	{
		/// <summary>
		/// Awake hands this model ShutdownHandler, so leaving the scene saves preferences and stops
		/// playlists.
		/// </summary>
		[Header("UI")]
		[SerializeField]
		private SceneModel m_sceneModel;

		[SerializeField]
		private SceneHeadingModel m_headingModel;

		[SerializeField]
		private PopupTwoModel m_confirmPopup;

		[Header("Warnings")]
		[SerializeField]
		private Slider m_potionSlider;

		[SerializeField]
		private Text m_potionDisplay;

		[SerializeField]
		private Slider m_repairSlider;

		[SerializeField]
		private Text m_repairDisplay;

		[Header("Volumes")]
		[SerializeField]
		private Slider m_uiSlider;

		[SerializeField]
		private Slider m_soundSlider;

		[SerializeField]
		private Slider m_ambientSlider;

		[SerializeField]
		private Slider m_combatSlider;

		[SerializeField]
		private Slider m_musicSlider;

		[Header("Scenes")]
		[SerializeField]
        private string m_creditScene;
        
        //-------------------------------------------------------------------

		public enum Volume
		{
			/// <summary>
			/// Each member maps to its own PlayerPrefs key in GetVolumeKey and to a bus or playlist
			/// controller in FadeVolume and Update.
			/// </summary>
			UI = 0,
			SOUND,
			AMBIENT,
			COMBAT,
			MUSIC
		}

        //-------------------------------------------------------------------

        private const string WARNING_POTION_PREF_KEY = "WarningPotion";
		/// <summary>
		/// These are the keys under which settings persist in PlayerPrefs; renaming one leaves
		/// earlier stored values unread, and the getters then fall back to their defaults.
		/// </summary>
		private const string WARNING_REPAIR_PREF_KEY = "WarningRepair";
		private const string VOLUME_UI_PREF_KEY = "VolumeUi";
		private const string VOLUME_SOUND_PREF_KEY = "VolumeSound";
		private const string VOLUME_AMBIENT_PREF_KEY = "VolumeAmbient";
		private const string VOLUME_COMBAT_PREF_KEY = "VolumeCombat";
		private const string VOLUME_MUSIC_PREF_KEY = "VolumeMusic";

		/// <summary>
		/// The potion slider works directly in units from 0 to 16, and 0 is shown as OFF.
		/// </summary>
		private const int WARNING_POTION_MIN = 0;
		private const int WARNING_POTION_MAX = 16;
		/// <summary>
		/// The repair warning is stored as a percentage from 0 to 50, while its slider moves in
		/// steps of WARNING_REPAIR_STEP, giving positions 0 to 10; position 7 stands for 35%.
		/// </summary>
		private const int WARNING_REPAIR_MIN = 0;
		private const int WARNING_REPAIR_MAX = 50;
        private const int WARNING_REPAIR_STEP = 5;
		/// <summary>
		/// Every volume slider change restarts this countdown, so dragging a slider plays the
		/// preview once, 0.2 seconds after the last change.
		/// </summary>
		private const float PLAYBACK_DELAY_SECONDS = 0.2f;
		private const float MUSIC_DELAY_SECONDS = 10.0f;

        //-------------------------------------------------------------------

        private static SettingScene s_instance;

		/// <summary>
		/// Seconds left before the preview for m_playbackType plays; 0 or less means nothing is
		/// queued.
		/// </summary>
		private float m_playbackDelay;
		private Volume m_playbackType;
		/// <summary>
		/// Seconds left before preview playlists are stopped; 0 means no preview music is running.
		/// </summary>
		private float m_musicDelay; // Makes sure the music timesout and stops

		//-------------------------------------------------------------------

		public static bool initialized { get { return s_instance != null; } }

        //-------------------------------------------------------------------

		private void Awake()
		{
			m_sceneModel.Initialize(ShutdownHandler);
		}

		private void Start()
		{
			m_headingModel.Initialize("Settings");

			// Warnings
			InputBase.DisableClicks();
            // Unity's Slider invokes its onValueChanged listeners when value is assigned, so the
            // assignments below may run the Slider handlers, which write the same values back.
            m_potionSlider.minValue = WARNING_POTION_MIN;
			m_potionSlider.maxValue = WARNING_POTION_MAX;

			int potionValue = GetPotionWarning();
			m_potionSlider.value = potionValue;
			m_potionDisplay.text = potionValue > 0 ? potionValue.ToString() : "OFF";

			m_repairSlider.minValue = WARNING_REPAIR_MIN;
			m_repairSlider.maxValue = WARNING_REPAIR_MAX / WARNING_REPAIR_STEP;

			int repairValue = GetRepairWarning();
			// A stored 35 puts the slider at position 7, and the label shows the stored
			// percentage.
			m_repairSlider.value = repairValue / WARNING_REPAIR_STEP;
			m_repairDisplay.text = repairValue > 0 ? repairValue.ToString() + "%" : "OFF";

			// Volumes
			m_uiSlider.value = GetVolume(Volume.UI);
			m_soundSlider.value = GetVolume(Volume.SOUND);
			m_ambientSlider.value = GetVolume(Volume.AMBIENT);
            m_combatSlider.value = GetVolume(Volume.COMBAT);
            m_musicSlider.value = GetVolume(Volume.MUSIC);

			InputBase.EnableClicks();

            // Music
			m_playbackDelay = 0.0f;
			// Zeroed after the sliders are filled, which drops any preview their change callbacks
			// queued, so opening the screen plays no preview.
			m_musicDelay = 0.0f;

            s_instance = this;
		}

        private void Update()
        {
            // Both countdowns pause while InterfaceStack is in a transition.
            if (!initialized || InterfaceStack.inTransition)
                return;

			// Stop the music when needed
			if (m_musicDelay > 0.0f)
			{
                // The music timeout is checked before the preview countdown, so a playlist started
                // below begins its 10-second count on the next frame.
                m_musicDelay -= Time.deltaTime;

				if (m_musicDelay <= 0.0f)
					StopMusic();
			}

			// See if we've finished a delay to start the play back
            if (m_playbackDelay > 0.0f)
            {
                m_playbackDelay -= Time.deltaTime;

                if (m_playbackDelay <= 0.0f)
                {
                    // UI and sound previews play a single sound, while the three playlist kinds
                    // start their playlist and arm the music timeout.
                    switch (m_playbackType)
                    {
                        case Volume.UI:
                            MasterAudio.PlaySound("UiButton");
                            break;

                        case Volume.SOUND:
                            MasterAudio.PlaySound(Master.instance.testSound);
                            break;

                        case Volume.AMBIENT:
                            MasterAudio.StartPlaylist(Master.instance.ambientController, Master.instance.ambientPlaylist);
                            m_musicDelay = MUSIC_DELAY_SECONDS;
							break;

                        case Volume.COMBAT:
                            MasterAudio.StartPlaylist(Master.instance.combatController, Master.instance.combatPlaylist);
                            m_musicDelay = MUSIC_DELAY_SECONDS;
							break;

                        case Volume.MUSIC:
                            MasterAudio.StartPlaylist(Master.instance.musicController, Master.instance.titlePlaylist);
                            m_musicDelay = MUSIC_DELAY_SECONDS;
                            break;
                    }

                    // Reset to exactly 0 so no negative remainder lingers; SetPlayback treats 0 or
                    // less as no pending preview.
                    m_playbackDelay = 0.0f;
                }
            }
        }

        //-------------------------------------------------------------------

        public static void InitializeSettings()
		{
			// Applies each stored volume with no fade delay through the same curve the sliders
			// use, and needs no SettingScene instance.
			FadeVolume(Volume.UI, GetVolume(Volume.UI), 0.0f);
            FadeVolume(Volume.SOUND, GetVolume(Volume.SOUND), 0.0f);
            FadeVolume(Volume.AMBIENT, GetVolume(Volume.AMBIENT), 0.0f);
            FadeVolume(Volume.COMBAT, GetVolume(Volume.COMBAT), 0.0f);
            FadeVolume(Volume.MUSIC, GetVolume(Volume.MUSIC), 0.0f);
        }

		//-------------------------------------------------------------------

		public static int GetPotionWarning()
		{
			// Reads 0, shown as OFF, when nothing is stored, and clamps out-of-range values, so a
			// stored 20 reads as 16.
			return Mathf.Clamp(PlayerPrefs.GetInt(WARNING_POTION_PREF_KEY, WARNING_POTION_MIN), WARNING_POTION_MIN, WARNING_POTION_MAX);
		}

		public static int GetRepairWarning()
        {
			// Same pattern for the repair percentage: default 0, range 0 to 50.
			return Mathf.Clamp(PlayerPrefs.GetInt(WARNING_REPAIR_PREF_KEY, WARNING_REPAIR_MIN), WARNING_REPAIR_MIN, WARNING_REPAIR_MAX);
        }
        
		public static float GetVolume(Volume key)
		{
			// An unknown key gets null from GetVolumeKey, which makes this return 0; a missing
			// preference reads as full volume, 1.0.
			string prefKey = GetVolumeKey(key);

			if (!string.IsNullOrEmpty(prefKey))
				return Mathf.Clamp(PlayerPrefs.GetFloat(prefKey, 1.0f), 0.0f, 1.0f);

			return 0.0f;
		}

		public static bool SetVolume(Volume key, float volume, float delay = 0f)
        {
            // Returns false without storing anything when the key has no preference; otherwise
            // out-of-range values are logged, clamped to 0..1 and written to PlayerPrefs, which
            // ShutdownHandler flushes with PlayerPrefs.Save.
            string prefKey = GetVolumeKey(key);

            if (!string.IsNullOrEmpty(prefKey))
            {
                if (volume < 0.0f || volume > 1.0f)
                    Debug.LogWarning("Volume clamped: " + key +  "=" + volume);

                volume = Mathf.Clamp(volume, 0.0f, 1.0f);

				PlayerPrefs.SetFloat(prefKey, volume);

                return true;
            }

            return false;
        }

		public static void SetVolumeAndFade(Volume key, float volume, float delay = 0f)
        {
            // The fade runs only when the value was stored, so an unknown key changes nothing.
            if (SetVolume(key, volume, delay))
				FadeVolume(key, volume, delay);
        }

		public static void FadeVolume(Volume key, float volume, float delay)
		{
			// Raises the linear setting to the fourth power, so 0.5 becomes 0.0625 and 0.8 becomes
			// 0.4096, while 0 and 1 stay unchanged. UI and sound go to buses, the other three to
			// playlist controllers.
			float adjustedVolume = volume * volume * volume * volume;

            switch (key)
            {
                case Volume.UI:
                    MasterAudio.FadeBusToVolume(Master.instance.uiBus, adjustedVolume, delay);
                    break;

                case Volume.SOUND:
                    MasterAudio.FadeBusToVolume(Master.instance.soundBus, adjustedVolume, delay);
                    break;

                case Volume.AMBIENT:
                    MasterAudio.FadePlaylistToVolume(Master.instance.ambientController, adjustedVolume, delay);
                    break;

                case Volume.COMBAT:
                    MasterAudio.FadePlaylistToVolume(Master.instance.combatController, adjustedVolume, delay);
                    break;

                case Volume.MUSIC:
                    MasterAudio.FadePlaylistToVolume(Master.instance.musicController, adjustedVolume, delay);
                    break;

                default:
                    Debug.LogError("Invalid volume fade key: " + key);
                    break;

            }
        }

		//-------------------------------------------------------------------

		public void ToggleAutoInventory(bool value)
		{
		}

		public void SliderPotion(float value)
		{
			// The float is truncated to int before clamping, so 3.9 stores 3.
			int newValue = Mathf.Clamp((int)value, WARNING_POTION_MIN, WARNING_POTION_MAX);

			if ((int)value < WARNING_POTION_MIN || (int)value > WARNING_POTION_MAX)
				Debug.LogWarning("Potion warning clamped: " + value);

			PlayerPrefs.SetInt(WARNING_POTION_PREF_KEY, newValue);
			m_potionDisplay.text = newValue > 0 ? newValue.ToString() : "OFF";
		}

		public void SliderRepair(float value)
		{
			// Converts the slider position to a percentage before clamping, so position 3 stores
			// 15 and shows 15%.
			int newValue = Mathf.Clamp((int)(value * WARNING_REPAIR_STEP), WARNING_REPAIR_MIN, WARNING_REPAIR_MAX);

			if ((int)value < WARNING_REPAIR_MIN || (int)value > WARNING_REPAIR_MAX)
				Debug.LogWarning("Repair warning clamped: " + value * WARNING_REPAIR_STEP);

			PlayerPrefs.SetInt(WARNING_REPAIR_PREF_KEY, newValue);
			m_repairDisplay.text = newValue > 0 ? newValue.ToString() + "%" : "OFF";
		}

		public void SliderUi(float value)
		{
			// Stores and applies the level at once with no fade delay, then queues the preview;
			// the other volume handlers do the same for their own channel.
			SetVolumeAndFade(Volume.UI, value, 0.0f);
			SetPlayback(Volume.UI);
		}

		public void SliderSound(float value)
		{
			SetVolumeAndFade(Volume.SOUND, value, 0.0f);
			SetPlayback(Volume.SOUND);
		}

		public void SliderAmbient(float value)
		{
			SetVolumeAndFade(Volume.AMBIENT, value, 0.0f);
			SetPlayback(Volume.AMBIENT);
		}

		public void SliderCombat(float value)
		{
			SetVolumeAndFade(Volume.COMBAT, value, 0.0f);
			SetPlayback(Volume.COMBAT);
		}

		public void SliderMusic(float value)
		{
			SetVolumeAndFade(Volume.MUSIC, value, 0.0f);
			SetPlayback(Volume.MUSIC);
        }

        //-------------------------------------------------------------------

        public void ButtonTutorial()
        {
            // Enable runs TutorialAccepted and Cancel runs TutorialCancelled; the popup is set up
            // before it is pushed.
            m_confirmPopup.Initialize("Reset Tutorials", "Do you wish for all completed tutorials to be enabled again?", TutorialAccepted,
				Color.red, "Enable", PopupModel.Close.YES, TutorialCancelled, Color.green, "Cancel", PopupModel.Close.YES, null, PopupModel.Close.NO);

            InterfaceStack.PushPopup(m_confirmPopup);
        }

		public void ButtonCredit()
		{
			InterfaceStack.PushScene(m_creditScene);
		}

        //-------------------------------------------------------------------

        private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
        {
			// Writes the slider settings to disk, then stops any preview playlist that is still
			// playing so it does not carry into the next scene.
			PlayerPrefs.Save();

			// Kill any music left off
			MasterAudio.StopAllPlaylists();
        }

		//-------------------------------------------------------------------

		private static string GetVolumeKey(Volume key)
		{
            // Callers treat the null from the default case as an invalid key and skip reading or
            // storing.
            switch (key)
            {
                case Volume.UI:
                    return VOLUME_UI_PREF_KEY;

                case Volume.SOUND:
                    return VOLUME_SOUND_PREF_KEY;

                case Volume.AMBIENT:
                    return VOLUME_AMBIENT_PREF_KEY;

                case Volume.COMBAT:
                    return VOLUME_COMBAT_PREF_KEY;

                case Volume.MUSIC:
                    return VOLUME_MUSIC_PREF_KEY;

                default:
                    Debug.LogError("Invalid volume key: " + key);
                    return null;
            }
		}

		private void SetPlayback(Volume playback)
        {
            // Stop the music if something is currently being played
            if (m_playbackDelay <= 0.0f && m_musicDelay > 0.0f)
                StopMusic();

			m_playbackDelay = PLAYBACK_DELAY_SECONDS;
			m_playbackType = playback;
		}

		private void StopMusic()
		{
            MasterAudio.StopAllPlaylists();
            // Zeroing the timer keeps Update from stopping the playlists a second time.
            m_musicDelay = 0.0f;
		}

        //-------------------------------------------------------------------

        private void TutorialAccepted()
        {
            TutorialSave.ClearSaveFile();
        }

		private void TutorialCancelled()
		{
		}
    }
}
