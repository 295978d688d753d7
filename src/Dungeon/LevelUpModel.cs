/*
 * Level-up popup: asks the player's vocation data for this level's message and any new skill,
 * shows the skill name and icon if one was gained, and flags reaching the level cap. The new
 * skill's slot kind is kept so the "View Skills" button can start the matching tutorial.
 */
using QuareVia;
using UnityEngine;
using UnityEngine.UI;

namespace Dungeon
{
    public class LevelUpModel : PopupOneModel
    {
        [Header("UI")]
        [SerializeField]
        private Text    m_skillName;
        [SerializeField]
        private Image   m_skillIcon;
        [SerializeField]
        private Text    m_maxLevel;

        private SlotData.Kind  m_skillSlot;

        public void Initialize(Player player)
        {
            string skillName;
            Sprite skillSprite;
            // Also stores the slot kind of the new skill in m_skillSlot for SkillHandler.
            string message = player.vocationData.GetLevelAdjustments(player.level, out skillName, out skillSprite, out m_skillSlot);
            InitializeHeading("Level " + player.level, null, Close.YES);
            // Both a name and a sprite are needed to show a skill; otherwise the button gets no
            // handler and is passed Close.NO.
            if (skillName != null && skillSprite != null)
            {
                m_skillName.text = skillName;
                m_skillIcon.sprite = skillSprite;
                m_skillIcon.enabled = true;
                InitializeOne(message, SkillHandler, Color.green, "View Skills", Close.YES);
            }
            else
            {
                m_skillName.text = "No New Skill";
                m_skillIcon.enabled = false;
                InitializeOne(message, null, Color.green, "View Skills", Close.NO);
            }
            // Shown at or above the level cap.
            m_maxLevel.enabled = player.level >= Player.PLAYER_LEVEL_MAX;
        }

        public void SkillHandler()
        {
            // Only the weak and strong skill slots have tutorials; any other kind is logged.
            if (m_skillSlot == SlotData.Kind.SKILL_WEAK)
            {
                TutorialDataModel.StartTutorial("ShowWeakSkills");
            }
            else if (m_skillSlot == SlotData.Kind.SKILL_STRONG)
            {
                TutorialDataModel.StartTutorial("ShowStrongSkills");
            }
            else
            {
                Debug.LogError("Level up skill slot is invalid: " + m_skillSlot);
            }
        }
    }
}
