/*
 * One row in a monster list, with a button. Initialize places the row under the list, and
 * RefreshLabel fills it with a monster, label, experience value and select callback. A press
 * passes the monster to that callback, and blackout hides the name and experience of a monster
 * that has not been revealed.
 */
using UnityEngine;
using UnityEngine.UI;
using QuareVia;

namespace Dungeon
{
    public class MonsterItemModel : MonoBehaviour
    {
        public delegate void SelectHandler(MonsterInterface monster);

        [Header("UI")]

        [SerializeField]
        private RectTransform m_rectTransform;

        [SerializeField]
        [Header("Actions")]
        private InputButton m_itemButton;

        [Header("Display")]
        [SerializeField]
        private Text m_displayName;
        [SerializeField]
        private Text m_itemLabel;
        [SerializeField]
        private Text m_experience;
        [SerializeField]
        private Outline m_outline;

        private MonsterInterface m_monster;
        private SelectHandler m_onSelect;

        public MonsterInterface monster { get { return m_monster; } }
        public bool outlined { get { return m_outline.enabled; } }

        /// <summary>
        /// Parents the row without keeping its world position, sets it at the vertical offset,
        /// zeroes the width delta and resets the scale; the handler stays null until a refresh.
        /// </summary>
        public void Initialize(RectTransform list, float offset)
        {
            m_rectTransform.SetParent(list, false);
            m_rectTransform.localPosition = new Vector2(0, offset);
            Vector2 size = m_rectTransform.sizeDelta;
            size.x = 0;
            m_rectTransform.sizeDelta = size;
            m_rectTransform.localScale = new Vector3(1, 1, 1);

            m_onSelect = null;
        }

        public void RefreshLabel(BoolVisible blackout, MonsterInterface monster, SelectHandler onSelect, string label, int experience)
        {
            Refresh(blackout, monster, onSelect, label, experience);
        }

        public void SetOutline(bool outlined)
        {
            m_outline.enabled = outlined;
        }

        /// <summary>
        /// Logs an error instead of invoking when no refresh has supplied a handler.
        /// </summary>
        public void OnItemButton()
        {
            if (m_onSelect != null)
            {
                m_onSelect(m_monster);
            }
            else
            {
                Debug.LogError("Monster selection delegate missing: " + (m_monster != null ? m_monster.name : "<null>"));
            }
        }

        /// <summary>
        /// Every refresh turns the outline off, and SetOutline changes it afterwards. A null
        /// monster disables the button and blanks the row. With blackout set to anything but SHOW,
        /// the name is a placeholder and experience is hidden; otherwise 120 experience shows as
        /// "xp120".
        /// </summary>
        private void Refresh(BoolVisible blackout, MonsterInterface monster, SelectHandler onSelect, string label, int experience)
        {
            m_monster = monster;
            m_onSelect = onSelect;

            if (m_monster != null)
            {
                m_itemButton.targetInteractable = true;
                m_outline.enabled = false;

                m_itemLabel.text = label;

                if (blackout == BoolVisible.SHOW)
                {
                    m_displayName.text = m_monster.data.display;
                    m_experience.text = "xp" + experience;
                    m_experience.color = Color.white;
                    m_experience.enabled = true;
                }
                else
                {
                    m_displayName.text = "UNKNOWN NAME";
                    m_experience.enabled = false;
                }
            }
            else
            {
                m_itemButton.targetInteractable = false;
                m_outline.enabled = false;

                m_displayName.text = "UNKNOWN NAME";
                m_itemLabel.text = string.Empty;
                m_experience.enabled = false;
            }
        }
    }
}
