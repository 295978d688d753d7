/*
 * Game settings popup with sliders for map zoom and the sound, ambient and combat volumes.
 * Initialize loads current values into the sliders with clicks disabled; the slider callbacks then
 * apply changes live, and closing the popup saves PlayerPrefs.
 */
using QuareVia;
using UnityEngine;
using UnityEngine.UI;

namespace Dungeon
{
    public class GameSettingsModel : PopupModel
    {
        [Header("Game Settings")]
        [SerializeField]
        private Slider  m_zoomSlider;
        [SerializeField]
        private Slider  m_soundSlider;
        [SerializeField]
        private Slider  m_ambientSlider;
        [SerializeField]
        private Slider  m_combatSlider;

        private MapModel    m_mapModel;
        private bool        m_inCombat;

        public void Initialize(string heading, MapModel mapModel, bool inCombat)
        {
            InitializeHeading(heading, ExitHandler, Close.YES);

            m_mapModel = mapModel;
            m_inCombat = inCombat;

            InputBase.DisableClicks();  //this causes the slider events to trip, which might produce unwanted changes
            m_zoomSlider.minValue = m_mapModel.zoomDistanceMin;
            m_zoomSlider.maxValue = m_mapModel.zoomDistanceMax;
            m_zoomSlider.value = m_mapModel.zoomDistance;
            m_soundSlider.value = SettingScene.GetVolume(SettingScene.Volume.SOUND);
            m_ambientSlider.value = SettingScene.GetVolume(SettingScene.Volume.AMBIENT);
            m_combatSlider.value = SettingScene.GetVolume(SettingScene.Volume.COMBAT);
            InputBase.EnableClicks();
        }

        public void ButtonZoom(float value)
        {
            // The float slider value is truncated, e.g. 7.8 becomes zoom 7.
            m_mapModel.SetZoom((int)value);
        }

        public void ButtonSound(float value)
        {
            SettingScene.SetVolumeAndFade(SettingScene.Volume.SOUND, value);
            // Plays a test sound so the player hears the new sound volume right away.
            MasterAudio.PlaySound(Master.instance.testSound);
        }

        public void ButtonAmbient(float value)
        {
            // In combat the ambient volume is set without a fade; outside combat it fades to the
            // new value.
            if (m_inCombat)
                SettingScene.SetVolume(SettingScene.Volume.AMBIENT, value);
            else
                SettingScene.SetVolumeAndFade(SettingScene.Volume.AMBIENT, value);
        }

        public void ButtonCombat(float value)
        {
            SettingScene.SetVolumeAndFade(SettingScene.Volume.COMBAT, value);
        }

        private void ExitHandler()
        {
            // Writes the volume settings to disk so they survive a restart.
            PlayerPrefs.Save();
        }
    }
}
