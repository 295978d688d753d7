/*
 * Drives one row of a vertical item list. Initialize places the row once under the list; after
 * that, one of the Refresh variants shows a slot with a priced action. The buy, refill and repair
 * variants compare a cost with the treasure's converted gold and pass the action handler only when
 * the cost is affordable. Without a handler, the price appears as a plain label instead of a
 * button. Every variant goes through one private Refresh, which stores the slot, index and
 * handlers that the button callbacks later hand back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using QuareVia;

namespace Dungeon
{
    public class SlotItemModel : MonoBehaviour
    {
        /// <summary>
        /// The index is -1 for every row except those refreshed for selling.
        /// </summary>
        public delegate void SelectHandler(SlotInterface slotObj, int slotIndex);
        public delegate void ActionHandler(SlotInterface slotObj);

        //----------------------------------------------------------------------
        // Member Variables
        //----------------------------------------------------------------------
        [SerializeField]
        [Header("UI")]
        private RectTransform m_rectTransform = null;
        [SerializeField]
        [Header("Actions")]
        private InputButton m_itemButton = null;
        [SerializeField]
        private InputButton m_actionButton = null;
        [SerializeField]
        private Image m_actionButtonImage = null;
        [SerializeField]
        private Text m_actionButtonText = null;
        [SerializeField]
        private Text m_actionLabelText = null;
        [SerializeField]
        [Header("Display")]
        private Text m_displayName = null;
        [SerializeField]
        private Outline m_outline = null;
        [SerializeField]
        private Image m_image = null;
        [SerializeField]
        private Image m_disabled = null;
        [SerializeField]
        [Header("Details")]
        private Text m_rate = null;
        [SerializeField]
        private List<SlotValueModel> m_values = null;
        [SerializeField]
        [Header("Sprites")]
        private Sprite m_greenButton = null;
        [SerializeField]
        private Sprite m_redButton = null;

        /// <summary>
        /// The player is used to compute the row's value icons. When it is null, values are
        /// requested for level 0 with no attributes.
        /// </summary>
        private Player m_player = null;
        private SlotInterface m_slotObj = null;
        private int m_slotIndex = 0;
        private SelectHandler m_onSelect = null;
        private ActionHandler m_onAction = null;

        //----------------------------------------------------------------------
        // Public Properties
        //----------------------------------------------------------------------
        public SlotData.Kind slot { get { return m_slotObj.slot; } }
        public SlotInterface slotObj { get { return m_slotObj; } }
        public bool outlined { get { return m_outline.enabled; } }

        //----------------------------------------------------------------------
        // Public Methods
        //----------------------------------------------------------------------
        public void Initialize(
          Player player, RectTransform list, float offset)
        {
            m_player = player;
            // Passing false to SetParent keeps local values, so the position, size and scale set
            // next are relative to the list.
            m_rectTransform.SetParent(list, false);
            // Rows stack vertically by offset. A zero width delta leaves the width to the anchors
            // alone.
            m_rectTransform.localPosition = new Vector2(0.0f, offset);
            Vector2 size = m_rectTransform.sizeDelta;
            size.x = 0.0f;
            m_rectTransform.sizeDelta = size;
            m_rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            // Clearing the handler makes a click before the first Refresh log an error instead of
            // calling an old handler.
            m_onSelect = null;
        }

        public void RefreshLabel(
          BoolVisible blackout, BoolActive disable,
          SlotInterface slot, SelectHandler onSelect, string label)
        {
            // Label rows get no action handler, so the label shows as plain text, and their index
            // is -1.
            Refresh(blackout, disable, slot, -1, onSelect, label, null);
        }

        public void RefreshBuy(
          Treasure treasure, SlotInterface slot,
          SelectHandler onSelect, ActionHandler onAction)
        {
            // The row is affordable when the cost is at most the converted gold, so a cost of 100
            // with exactly 100 gold is active.
            if (slot.slotCost <= treasure.convertedGold) {
                Refresh(
                  BoolVisible.SHOW, BoolActive.ACTIVE, slot, -1,
                  onSelect, "Buy " + string.Format("{0:n0}", slot.slotCost),
                  onAction);
                // The sprite is set after Refresh because Refresh never touches it. Unaffordable
                // rows hide the button, so their sprite is left as it was.
                m_actionButtonImage.sprite = m_greenButton;
            } else {
                Refresh(
                  BoolVisible.SHOW, BoolActive.INACTIVE, slot, -1,
                  onSelect, "Cost " + string.Format("{0:n0}", slot.slotCost),
                  null);
            }
        }

        public void RefreshRefill(
          Treasure treasure, int refillCost, SlotInterface slot,
          SelectHandler onSelect, ActionHandler onAction)
        {
            if (refillCost <= treasure.convertedGold) {
                Refresh(
                  BoolVisible.SHOW, BoolActive.ACTIVE, slot, -1,
                  onSelect, "Refill " + string.Format("{0:n0}", refillCost),
                  onAction);
                m_actionButtonImage.sprite = m_greenButton;
            } else {
                Refresh(
                  BoolVisible.SHOW, BoolActive.INACTIVE, slot, -1,
                  onSelect, "Refill " + string.Format("{0:n0}", refillCost),
                  null);
            }
        }

        public void RefreshRepair(
          Treasure treasure, int repairCost, SlotInterface slot,
          SelectHandler onSelect, ActionHandler onAction)
        {
            if (repairCost <= treasure.convertedGold) {
                Refresh(
                  BoolVisible.SHOW, BoolActive.ACTIVE, slot, -1,
                  onSelect, "Repair " + string.Format("{0:n0}", repairCost),
                  onAction);
                m_actionButtonImage.sprite = m_greenButton;
            } else {
                Refresh(
                  BoolVisible.SHOW, BoolActive.INACTIVE, slot, -1,
                  onSelect, "Repair " + string.Format("{0:n0}", repairCost),
                  null);
            }
        }

        public void RefreshSell(
          SlotInterface slot, int slotIndex,
          SelectHandler onSelect, ActionHandler onAction)
        {
            // Selling is always active. It shows the cash-out amount and uses the red button, and
            // it is the only variant that stores a real slot index.
            int sellGold = Treasure.CashOutGold(slot);
            Refresh(
              BoolVisible.SHOW, BoolActive.ACTIVE, slot, slotIndex,
              onSelect, "Sell " + string.Format("{0:n0}", sellGold),
              onAction);
            m_actionButtonImage.sprite = m_redButton;
        }

        public void SetOutline(bool outlined)
        {
            m_outline.enabled = outlined;
        }

        public void OnItemButton()
        {
            if (m_onSelect != null) {
                // Hands back the slot and index stored by the last Refresh. A missing handler is
                // only logged, with the slot's name.
                m_onSelect(m_slotObj, m_slotIndex);
            } else {
                Debug.LogError("Slot selection delegate missing: "
                  + (m_slotObj != null ? m_slotObj.name : "<null>"));
            }
        }

        public void OnActionButton()
        {
            if (m_onAction != null) {
                // Hands back the slot stored by the last Refresh. Rows refreshed without an action
                // handler log an error here.
                m_onAction(m_slotObj);
            } else {
                Debug.LogError("Slot action delegate missing: "
                  + (m_slotObj != null ? m_slotObj.name : "<null>"));
            }
        }

        //----------------------------------------------------------------------
        // Private Methods
        //----------------------------------------------------------------------
        private void Refresh(
          BoolVisible blackout, BoolActive disable,
          SlotInterface slot, int slotIndex,
          SelectHandler onSelect, string action, ActionHandler onAction)
        {
            m_slotObj = slot;
            m_slotIndex = slotIndex;
            m_onSelect = onSelect;
            // The handlers are replaced on every refresh, so a null onAction also stops the action
            // callback from firing.
            m_onAction = onAction;
            if (m_slotObj != null) {
                m_itemButton.targetInteractable = true;
                m_outline.enabled = false;
                // The handler decides where the action text goes: on an action button or on a
                // plain label. Only one of the two is active.
                if (m_onAction != null) {
                    m_actionButton.gameObject.SetActive(true);
                    m_actionButtonText.text = action;
                    m_actionLabelText.gameObject.SetActive(false);
                } else {
                    m_actionLabelText.gameObject.SetActive(true);
                    m_actionLabelText.text = action;
                    m_actionButton.gameObject.SetActive(false);
                }
                // The disabled overlay shows only for INACTIVE, and the item button stays
                // clickable either way.
                m_disabled.gameObject.SetActive(disable == BoolActive.INACTIVE);
                m_image.sprite = m_slotObj.slotIcon;
                m_image.fillAmount = 1.0f;
                m_image.enabled = true;
                // The fill loop and the hide loop share valueIndex, so hiding starts where filling
                // stopped. When the slot is blacked out, it starts at 0 and hides every value.
                int valueIndex = 0;
                // A blacked-out slot keeps its icon shape but is tinted black and shows a
                // placeholder name and no rate or values.
                if (blackout == BoolVisible.SHOW) {
                    m_displayName.text = m_slotObj.slotDisplayName;
                    m_image.color = Color.white;
                    if (m_slotObj.slotRate != null) {
                        m_rate.text = m_slotObj.slotRate;
                        m_rate.color = Color.white;
                        m_rate.enabled = true;
                    } else {
                        m_rate.enabled = false;
                    }
                    List<SlotValueData> values;
                    if (m_player != null) {
                        values = m_slotObj.GetSlotValues(
                          m_player.level, m_player.GetAttributes());
                    } else {
                        values = m_slotObj.GetSlotValues(0, null);
                    }
                    // Filling stops at the shorter of the two lists: 3 values and 5 widgets fill 3
                    // and hide 2, and values beyond the widget count are dropped.
                    for (; valueIndex < values.Count && valueIndex < m_values.Count;
                      ++valueIndex) {
                        SlotValueData value = values[valueIndex];
                        SlotValueModel model = m_values[valueIndex];
                        model.icon.sprite = value.icon;
                        model.icon.enabled = true;
                        model.value.text = value.text;
                        model.value.enabled = true;
                    }
                } else {
                    m_displayName.text = "UNKNOWN NAME";
                    m_image.color = Color.black;
                    m_rate.enabled = false;
                }
                for (; valueIndex < m_values.Count; ++valueIndex) {
                    SlotValueModel model = m_values[valueIndex];
                    model.icon.enabled = false;
                    model.value.enabled = false;
                }
            } else {
                // With no slot, the row is overlaid, made non-interactive and cleared, but it
                // still shows the action text as a label.
                m_disabled.gameObject.SetActive(true);
                m_itemButton.targetInteractable = false;
                m_outline.enabled = false;
                m_displayName.text = "UNKNOWN NAME";
                m_actionLabelText.gameObject.SetActive(true);
                m_actionLabelText.text = action;
                m_actionButton.gameObject.SetActive(false);
                m_image.enabled = false;
                m_rate.enabled = false;
                foreach (SlotValueModel model in m_values) {
                    model.icon.enabled = false;
                    model.value.enabled = false;
                }
            }
        }

        private string GetTraitText(int trait)
        {
            // Formats a trait delta: 0 becomes "-", 3 becomes "+3" and -2 becomes "-2".
            if (trait == 0) return "-";
            return (trait > 0 ? "+" : string.Empty) + trait;
        }
    }
}
