/*
 * Drives one entry in a horizontally laid-out list of slot lists. Initialize places it once under
 * the list at a horizontal offset. Refresh binds a list interface with its select handler, and
 * OnListButton hands that interface back. A null interface blanks the entry and makes its button
 * non-interactive.
 */
using UnityEngine;
using UnityEngine.UI;

using QuareVia;

namespace Dungeon
{
    //--------------------------------------------------------------------------
    public class SlotListModel : MonoBehaviour
    {
        //----------------------------------------------------------------------
        public delegate void SelectHandler(SlotListInterface slotObj);

        //----------------------------------------------------------------------
        // Member Variables
        //----------------------------------------------------------------------
        [SerializeField]
        [Header("UI")]
        private RectTransform m_rectTransform = null;
        [SerializeField]
        [Header("Display")]
        private InputButton m_itemButton = null;
        [SerializeField]
        private Outline m_outline = null;
        [SerializeField]
        private Image m_image = null;
        [SerializeField]
        private Text m_label = null;

        private SlotListInterface m_slotObj = null;
        private SelectHandler m_onSelect = null;

        //----------------------------------------------------------------------
        // Public Properties
        //----------------------------------------------------------------------
        public SlotData.Kind slot { get { return m_slotObj.slot; } }
        public SlotListInterface slotObj { get { return m_slotObj; } }
        public bool outlined { get { return m_outline.enabled; } }

        //----------------------------------------------------------------------
        // Public Methods
        //----------------------------------------------------------------------
        public void Initialize(RectTransform list, float offset)
        {
            // Passing false to SetParent keeps local values, so the offset is relative to the
            // list. The zero height delta leaves the height to the anchors.
            m_rectTransform.SetParent(list, false);
            m_rectTransform.localPosition = new Vector2(offset, 0.0f);
            Vector2 size = m_rectTransform.sizeDelta;
            size.y = 0.0f;
            m_rectTransform.sizeDelta = size;
            m_rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            // A click before the first Refresh logs an error rather than calling an old handler.
            m_onSelect = null;
        }

        public void Refresh(SlotListInterface slot, SelectHandler onSelect)
        {
            m_slotObj = slot;
            m_onSelect = onSelect;
            // Every refresh clears the outline, so callers reapply any selection with SetOutline
            // afterwards.
            if (m_slotObj != null) {
                m_itemButton.targetInteractable = true;
                m_outline.enabled = false;
                m_label.text = m_slotObj.listName;
                // The label and icon come from the bound list interface, with the icon fully
                // filled.
                m_image.sprite = m_slotObj.listIcon;
                m_image.fillAmount = 1.0f;
                m_image.enabled = true;
            } else {
                m_itemButton.targetInteractable = false;
                m_outline.enabled = false;
                m_label.text = string.Empty;
                m_image.enabled = false;
            }
        }

        public void SetOutline(bool outlined)
        {
            m_outline.enabled = outlined;
        }

        public void OnListButton()
        {
            // Passes back the interface from the last Refresh, which is null for a blank entry. A
            // missing handler is only logged.
            if (m_onSelect != null) {
                m_onSelect(m_slotObj);
            } else {
                Debug.LogError("Slot list selection delegate missing: "
                  + (m_slotObj != null ? m_slotObj.name : "<null>"));
            }
        }
    }
}
