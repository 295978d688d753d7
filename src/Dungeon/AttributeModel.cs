/*
 * Shows a player's name, vocation, level and experience as UI text; Initialize stores the player,
 * then Refresh rewrites all four labels from it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QuareVia;

namespace Dungeon
{
    public class AttributeModel : MonoBehaviour
    {
        [SerializeField]
        Text m_name = null;
        [SerializeField]
        Text m_vocation = null;
        [SerializeField]
        Text m_level = null;
        [SerializeField]
        Text m_experience = null;

        // Attribute Controller
        Player m_player = null;

        public void Initialize(Player player)
        {
            m_player = player;
            Refresh();
        }

        /// <summary>
        /// Needs Initialize first, since the stored player is read without a null check. Experience
        /// uses N0, so 12345 shows as 12,345 under an en-US culture.
        /// </summary>
        public void Refresh()
        {
            m_name.text = m_player.displayName;
            m_vocation.text = ": " + m_player.vocation;
            m_level.text = "Level: " + m_player.level;
            m_experience.text = "Experience: " + m_player.experience.ToString("N0");
        }
    }
}
