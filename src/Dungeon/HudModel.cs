using QuareVia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dungeon
{
    /// <summary>
    /// Heads-up display for the player's hit points, experience, treasure and ongoing effects.
    /// Initialize stores the player, sets bar colors and calls Refresh; Refresh does nothing until
    /// a player is set and redraws everything from the player each time it is called.
    /// </summary>
    public class HudModel : MonoBehaviour
    {
        [Header("Experience")]
        [SerializeField]
        private Image   m_experienceBar;
        [SerializeField]
        private Text   m_experienceText;

        [Header("Hit Points")]
        [SerializeField]
        private Image  m_heartBar;
        [SerializeField]
        private Text   m_heartText;

        [Header("Tresure")]
        [SerializeField]
        private Text   m_silverText;
        [SerializeField]
        private Text   m_goldText;
        [SerializeField]
        private Text   m_rubyText;

        [Header("Ongoing")]
        [SerializeField]
        private List<OngoingModel>  m_ongoing;

        private Player m_player;

        public void Initialize(Player player)
        {
            m_player = player;

            m_experienceBar.color = Color.yellow;

            TraitInfo info = TraitInfo.GetInfo(TraitInfo.Kind.HEALTH);
            m_heartBar.color = info.color;

            Refresh();
        }

        public void Refresh()
        {
            if (m_player == null)
            {
                return;
            }
            // The bar is scaled on x by the fraction of hit points left, e.g. 30 of 40 gives 0.75.
            float heartPercent = (float)m_player.hitPoints / m_player.hitPointsMax;
            m_heartBar.rectTransform.localScale = new Vector3(heartPercent, 1, 1);
            m_heartText.text = m_player.hitPoints + "/" + m_player.hitPointsMax;

            int nextExp;
            int levelExp =  VocationData.GetExperienceFromLevel(m_player.level, out nextExp);
            float expPercent; 
            string levelText = "Level " + m_player.level;
            if (nextExp > 0)
            {
                // Progress within the current level, e.g. 150 experience with thresholds 100 and
                // 200 gives 0.5.
                expPercent = (float)(m_player.experience - levelExp) / (nextExp - levelExp);
            }
            else
            {
                // A non-positive next threshold is treated as the top level: the bar is empty and
                // the label gets " (MAX)".
                expPercent = 0;
                levelText += " (MAX)";
            }
            m_experienceBar.rectTransform.localScale = new Vector3(expPercent, 1, 1);
            m_experienceText.text = levelText;

            m_silverText.text = m_player.inventory.treasure.silver.ToString();
            m_goldText.text = m_player.inventory.treasure.gold.ToString();
            m_rubyText.text = m_player.inventory.treasure.ruby.ToString();

            AspectOngoing[] onList = m_player.ongoing;
            // Ongoing effects fill the display slots in order and leftover slots are cleared with
            // null; effects past the slot count are not shown.
            for (int i = 0; i < m_ongoing.Count; ++i)
            {
                if (i < onList.Length)
                {
                    m_ongoing[i].Initialize(onList[i]);
                }
                else
                {
                    m_ongoing[i].Initialize(null);
                }
            }
            // Tutorials about ongoing effects are checked only when at least one is active.
            if (onList.Length > 0)
            {
                GameScene.instance.CheckOngoingTutorials();
            }
        }
    }
}
