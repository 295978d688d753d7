/*
 * Shows one trait row: Initialize fixes the trait kind and styles the label from its info; Refresh
 * writes only the number.
 */
using UnityEngine;
using UI = UnityEngine.UI;

namespace Dungeon
{
    public class TraitModel : MonoBehaviour
    {
        [SerializeField] UI.Text m_labelText = null;
        [SerializeField] UI.Text m_valueText = null;

        private TraitInfo.Kind m_trait;
        public TraitInfo.Kind trait { get { return m_trait; } }

        /// <summary>
        /// Stores the kind that callers read back through trait to choose which value to pass to
        /// Refresh.
        /// </summary>
        public void Initialize(TraitInfo.Kind trait)
        {
            m_trait = trait;

            TraitInfo info = TraitInfo.GetInfo(m_trait);

            m_labelText.text = info.label;
            m_labelText.color = info.color;
        }

        public void Refresh(int value)
        {
            m_valueText.text = value.ToString();
        }
    }
}
