/*
 * Fills one UI Text with a detail string. The string is either passed in directly, produced by the
 * slot object for a level and attributes, or assembled with SlotDetail for a monster and its folio
 * record. Each overload replaces the whole text, and a null source clears it to empty.
 */
using UnityEngine;
using UnityEngine.UI;

using QuareVia;

namespace Dungeon
{
    //--------------------------------------------------------------------------
    public class SlotDetailModel : MonoBehaviour
    {
        //----------------------------------------------------------------------
        // Member Variables
        //----------------------------------------------------------------------
        [SerializeField]
        [Header("Details")]
        private Text m_text = null;

        //----------------------------------------------------------------------
        // Public Methods
        //----------------------------------------------------------------------
        public void Initialize(string text)
        {
            // Null input is stored as an empty string.
            m_text.text = !string.IsNullOrEmpty(text) ? text : string.Empty;
        }

        public void Initialize(
          int level, Attributes attributes, SlotInterface slotObj)
        {
            if (slotObj != null) {
                // The slot object alone decides the text for the given level and attributes.
                m_text.text = slotObj.GetSlotDetail(level, attributes);
            } else {
                m_text.text = string.Empty;
            }
        }

        public void Initialize(MonsterInterface monster, MonsterFolioSave save)
        {
            if (monster != null) {
                // The monster detail lists experience, then the folio's victory and defeat counts.
                // Both counts read zero when there is no save. A spacer and the description
                // follow.
                SlotDetail slotDetail = new SlotDetail(monster.data.display);
                slotDetail.SetText("Experience", monster.data.experience.ToString());
                slotDetail.SetText("Victories", (save != null ? save.victories : 0).ToString());
                slotDetail.SetText("Defeats", (save != null ? save.defeats : 0).ToString());
                slotDetail.SetSection(string.Empty);
                slotDetail.SetParagraph(monster.description, Color.white);
                m_text.text = slotDetail.text;
            } else {
                m_text.text = string.Empty;
            }
        }
    }
}
