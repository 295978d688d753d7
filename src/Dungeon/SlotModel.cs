/*
 * Defines the icon-and-text values a slot reports and the serialized widget pairs that display
 * them. It also defines SlotModel, which shows one slot of a fixed kind. Initialize records the
 * player, the kind and the select handler, then calls Refresh. Refresh binds whatever plunder
 * fills the slot, or blanks the slot when there is none. Value widgets are filled in order from
 * the slot's GetSlotValues, and any widgets beyond the returned values are hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using QuareVia;

namespace Dungeon
{
    /// <summary>
    /// A read-only pair of sprite and text. Slot objects produce these, and the value widgets of
    /// this class and SlotItemModel consume them.
    /// </summary>
    public struct SlotValueData
    {
        private Sprite m_icon;
        private string m_text;

        public SlotValueData(Sprite icon, string text)
        {
            m_icon = icon;
            m_text = text;
        }

        public Sprite icon { get { return m_icon; } }
        public string text { get { return m_text; } }
    }

    /// <summary>
    /// An Inspector-assigned pair of an icon Image and a value Text, used as an entry in the widget
    /// lists.
    /// </summary>
    [System.Serializable]
    public struct SlotValueModel
    {
        [SerializeField]
        private Image m_icon;
        [SerializeField]
        private Text m_value;

        public Image icon { get { return m_icon; } }
        public Text value { get { return m_value; } }
    }

    public class SlotModel : MonoBehaviour
    {
        public delegate void SelectHandler(SlotInterface slotObj);

        //----------------------------------------------------------------------
        // Member Variables
        //----------------------------------------------------------------------
        [SerializeField]
        [Header("Button")]
        private InputButton m_button = null;
        [SerializeField]
        [Header("Display")]
        private Outline m_outline = null;
        [SerializeField]
        private Image m_image = null;
        [SerializeField]
        private Text m_label = null;
        [SerializeField]
        private Image m_disabled = null;
        [SerializeField]
        [Header("Details")]
        private Text m_rate = null;
        [SerializeField]
        private List<SlotValueModel> m_values = null;

        private Player m_player = null;
        /// <summary>
        /// The kind stays fixed after Initialize, so slot reports it even when the slot is empty,
        /// unlike the item rows, which read it from the bound object.
        /// </summary>
        private SlotData.Kind m_slot = SlotData.Kind.NONE;
        private SlotInterface m_slotObj = null;
        private SelectHandler m_onSelect = null;

        //----------------------------------------------------------------------
        // Public Properties
        //----------------------------------------------------------------------
        public SlotData.Kind slot { get { return m_slot; } }
        public SlotInterface slotObj { get { return m_slotObj; } }

        //----------------------------------------------------------------------
        // Public Methods
        //----------------------------------------------------------------------
        public void Initialize(
          Player player, BoolActive active,
          SlotData.Kind slot, Plunder plunder, SelectHandler onSelect)
        {
            m_player = player;
            m_slot = slot;
            // A kind mismatch is logged, but the plunder is still bound and shown.
            if (plunder != null && plunder.slotInterface.slot != slot) {
                Debug.LogError("Slot kind mismatch: "
                  + plunder.slotInterface.slot + " != " + slot);
            }
            m_onSelect = onSelect;
            Refresh(active, plunder);
        }

        public void Refresh(BoolActive active, Plunder plunder)
        {
            m_slotObj = (plunder != null ? plunder.slotInterface : null);
            if (m_slotObj != null) {
                // An active slot is overlaid when it is not available at the player's level, yet
                // its button stays clickable. An inactive slot is overlaid and not clickable. This
                // path reads the player, so Initialize must receive one before a filled slot is
                // refreshed.
                if (active == BoolActive.ACTIVE) {
                    m_disabled.gameObject.SetActive(
                      !m_slotObj.IsSlotAvailable(m_player.level));
                    m_button.targetInteractable = true;
                } else {
                    m_disabled.gameObject.SetActive(true);
                    m_button.targetInteractable = false;
                }
                m_outline.enabled = false;
                m_image.sprite = m_slotObj.slotIcon;
                m_image.fillAmount = 1.0f;
                m_image.enabled = true;
                // The label is hidden in both branches, so only the icon, rate and values identify
                // the slot.
                m_label.enabled = false;
                if (m_slotObj.slotRate != null) {
                    m_rate.text = m_slotObj.slotRate;
                    m_rate.color = Color.white;
                    m_rate.enabled = true;
                } else {
                    m_rate.enabled = false;
                }
                List<SlotValueData> values = m_slotObj.GetSlotValues(
                  m_player.level, m_player.GetAttributes());
                int valueIndex;
                // Filling stops at the smaller count, and the second loop hides the remaining
                // widgets from where the first stopped.
                for (valueIndex = 0; valueIndex < values.Count
                  && valueIndex < m_values.Count; ++valueIndex) {
                    SlotValueData value = values[valueIndex];
                    SlotValueModel model = m_values[valueIndex];
                    model.icon.sprite = value.icon;
                    model.icon.enabled = true;
                    model.value.text = value.text;
                    model.value.enabled = true;
                }
                for (; valueIndex < m_values.Count; ++valueIndex) {
                    SlotValueModel model = m_values[valueIndex];
                    model.icon.enabled = false;
                    model.value.enabled = false;
                }
            } else {
                m_disabled.gameObject.SetActive(true);
                m_button.targetInteractable = false;
                m_outline.enabled = false;
                m_image.enabled = false;
                m_label.enabled = false;
                m_rate.enabled = false;
                foreach (SlotValueModel model in m_values) {
                    model.icon.enabled = false;
                    model.value.enabled = false;
                }
                // A plunder without a slot interface is shown as empty and logged by name.
                if (plunder != null) {
                    Debug.LogError("Slot plunder interface missing: "
                      + plunder.name);
                }
            }
        }

        public void SetOutline(bool outlined)
        {
            m_outline.enabled = outlined;
        }

        public void OnButton()
        {
            if (m_onSelect != null) {
                // Passes back the bound slot object, which is null when the slot is empty. A
                // missing handler is only logged.
                m_onSelect(m_slotObj);
            } else {
                Debug.LogError("Slot selection delegate missing: "
                  + (m_slotObj != null ? m_slotObj.name : "<null>"));
            }
        }

        //----------------------------------------------------------------------
        // Private Methods
        //----------------------------------------------------------------------
        private string GetTraitText(int trait)
        {
            // Formats a trait delta: "-" for zero, a leading plus for positives, and the plain
            // number for negatives.
            if (trait == 0) return "-";
            return (trait > 0 ? "+" : string.Empty) + trait;
        }
    }
}
