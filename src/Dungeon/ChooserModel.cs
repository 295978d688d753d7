/*
 * Runs the popup in which the player picks one item from a list of plunder, either to equip it or
 * to sell it for gold. Initialize fills a fixed row of slot views plus an optional extra slot and
 * sets the starting selection. Clicking a slot calls OnChooseSlot, which moves the selection and
 * refreshes outlines, the detail panel and the accept button. Accepting goes straight to OnAccept
 * when equipping; when selling it first pushes a confirmation popup whose accept callback is
 * OnAccept. OnAccept reports the choice through the caller's handler and then pops the popup.
 */
using QuareVia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dungeon
{
    public class ChooserModel : PopupModel
    {
        /// <summary>
        /// SELECT equips the chosen item; DELETE sells it for gold after a confirmation step.
        /// </summary>
        public enum Mode
        {
            SELECT,
            DELETE
        }

        /// <summary>
        /// Called with cancelled true and a null choice when the heading's exit is used, or with
        /// cancelled false and the picked plunder on accept; parameter is passed back unchanged.
        /// </summary>
        public delegate void ChoiceHandler(SlotData.Kind slot, bool cancelled, Plunder choice, object parameter);

        [Header("Slots")]
        [SerializeField]
        private List<SlotModel> m_slotModels;
        [SerializeField]
        private SlotModel       m_extraModel;
        [SerializeField]
        private SlotDetailModel m_detailModel;

        [Header("Buttons")]
        [SerializeField]
        private InputButton m_acceptInput;
        [SerializeField]
        private Image       m_acceptBackground;
        [SerializeField]
        private Text        m_acceptText;

        [Header("Popups")]
        [SerializeField]
        private PopupOneModel m_convertPopup;

        private Player          m_player;
        private Mode            m_mode;
        private SlotData.Kind   m_slot;
        private Plunder         m_extra;
        private List<Plunder>   m_choices;
        private ChoiceHandler   m_handler;
        private object          m_parameter;
        /// <summary>
        /// Index into m_choices for a normal slot, or -1 for the extra slot, or for nothing when
        /// there is no extra.
        /// </summary>
        private int             m_selection;

        public void Initialize(Player player, Mode mode, SlotData.Kind slot, bool selected, List<Plunder> choices, Plunder extra, 
                               ChoiceHandler handler, object parameter)
        {
            m_player = player;
            m_mode = mode;
            // Only SELECT mode gives the heading an exit handler, so only it can report a cancel
            // to the caller.
            if (m_mode == Mode.SELECT)
            {
                InitializeHeading("Equip Item", ExitHandler, Close.YES);
                m_acceptText.text = "Equip Item";
                m_acceptBackground.color = Color.green;
            }
            else
            {
                InitializeHeading("Sell One Item", null, Close.NO);
                m_acceptText.text = "Sell Item For Gold";
                m_acceptBackground.color = Color.red;
            }
            m_slot = slot;
            // Example: selected true with 3 choices starts on the first choice; selected false
            // starts at -1, which outlines the extra slot if present and otherwise selects nothing
            // and leaves accept disabled.
            m_selection = (selected && choices.Count > 0 ? 0 : -1);
            m_extra = extra;
            m_choices = choices;
            m_handler = handler;
            m_parameter = parameter;

            for (int i = 0; i < m_slotModels.Count; ++i)
            {
                SlotModel model = m_slotModels[i];
                Plunder plunder = i < m_choices.Count ? m_choices[i] : null;
                model.Initialize(m_player, BoolActive.ACTIVE, slot, plunder, OnChooseSlot);
            }
            if (m_extra != null)
            {
                m_extraModel.Initialize(m_player, BoolActive.ACTIVE, slot, m_extra, OnChooseSlot);
                m_extraModel.gameObject.SetActive(true);
            }
            else
            {
                m_extraModel.gameObject.SetActive(false);
            }
            UpdateSelectors();
        }

        public void ButtonChoiceAccepted()
        {
            Plunder plunder = null;
            // A negative selection means the extra slot; UpdateSelectors keeps accept
            // non-interactable while nothing real is selected.
            if (m_selection < 0)
            {
                plunder = m_extra;
            }
            else if (m_selection < m_choices.Count)
            {
                plunder = m_choices[m_selection];
            }
            else
            {
                Debug.LogError("Chooser accept plunder missing: " + m_slot);
                return;
            }

            if (m_mode == Mode.DELETE)
            {
                // DELETE defers OnAccept to the confirmation popup's accept button, so the item is
                // reported only after the player confirms.
                m_convertPopup.Initialize(
                    "Convert To Gold",
                    "Are you sure you to wish destroy " + plunder.slotInterface.slotDisplayName + " in exchange for gold?",
                    OnAccept, Color.red, "Destroy For Gold", Close.YES, null, Close.YES);
                InterfaceStack.PushPopup(m_convertPopup);
            }
            else
            {
                OnAccept();
            }
        }

        private void ExitHandler()
        {
            if (m_handler != null)
            {
                m_handler(m_slot, true, null, m_parameter);
            }
        }

        private void OnAccept()
        {
            if (m_handler != null)
            {
                // Only -1 through m_choices.Count - 1 are valid; anything else is logged and
                // reported as an accept with a null choice.
                if (m_selection < -1 || m_selection >= m_choices.Count)
                {
                    Debug.LogError("Chooser selection out of range");
                    m_handler.Invoke(m_slot, false, null, m_parameter);
                }
                else
                {
                    if (m_selection >= 0)
                    {
                        m_handler.Invoke(m_slot, false, m_choices[m_selection], m_parameter);
                    }
                    else
                    {
                        m_handler.Invoke(m_slot, false, m_extra, m_parameter);
                    }
                }
            }
            // Pops even when no handler is set, so accepting always closes a popup.
            InterfaceStack.PopPopup();
        }

        private void OnChooseSlot(SlotInterface slotObj)
        {
            if (slotObj != null)
            {
                // The clicked slot is matched by reference, first against the extra plunder and
                // then against each slot view's object; the match becomes the selection.
                if (slotObj == m_extra)
                {
                    m_selection = -1;
                    UpdateSelectors();
                    return;
                }
                for (int i = 0; i < m_slotModels.Count; ++i)
                {
                    if (slotObj == m_slotModels[i].slotObj)
                    {
                        m_selection = i;
                        UpdateSelectors();
                        return;
                    }
                }
                Debug.LogError("Choose slot not found");
            }
            else
            {
                Debug.LogWarning("Choose slot object null");
            }
        }

        private void UpdateSelectors()
        {
            Plunder plunderSelected = null;
            // Outlines exactly the selected slot view and remembers its plunder for the detail
            // panel.
            for (int i = 0; i < m_slotModels.Count; ++i)
            {
                if (m_selection == i)
                {
                    plunderSelected = m_choices[i];
                    m_slotModels[i].SetOutline(true);
                }
                else
                {
                    m_slotModels[i].SetOutline(false);
                }
            }
            if (m_extra != null)
            {
                if (m_selection == -1)
                {
                    plunderSelected = m_extra;
                    m_extraModel.SetOutline(true);
                }
                else
                {
                    m_extraModel.SetOutline(false);
                }
            }
            if (plunderSelected != null)
            {
                m_detailModel.Initialize(m_player.level, m_player.GetAttributes(), plunderSelected.slotInterface);
                // Selling is allowed for any selected item; equipping also needs the item's slot
                // to be available at the player's current level.
                m_acceptInput.targetInteractable = m_mode != Mode.SELECT || plunderSelected.slotInterface.IsSlotAvailable(m_player.level);
            }
            else
            {
                m_detailModel.Initialize(null);
                m_acceptInput.targetInteractable = false;
            }
        }
    }
}
