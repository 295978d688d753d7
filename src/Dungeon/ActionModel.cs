/*
 * Drives the dungeon action bar for one player. SetupAction stores the player, current target and
 * target count, then RefreshAction rebuilds six inventory slot widgets, the target button and the
 * action button from that state. The action button either hands the press to the target's use
 * handling or ends the player's turn. Slot presses pass the slot's selected item to its own action
 * against the stored target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuareVia;

namespace Dungeon
{
    public class ActionModel : MonoBehaviour
    {
        [SerializeField]
        InputButton m_targetButton = null;
        [SerializeField]
        Image m_targetBack = null;
        [SerializeField]
        InputButton m_actionButton = null;
        [SerializeField]
        Image m_actionBack = null;
        [SerializeField]
        Image m_actionImage = null;
        [SerializeField]
        Text m_actionLabel = null;
        [SerializeField]
        Sprite m_spriteDefend = null;
        [SerializeField]
        Sprite m_spriteUse = null;

        [SerializeField, Header("Slots")]
        SlotModel m_primaryModel = null;
        [SerializeField]
        SlotModel m_offHandModel = null;
        [SerializeField]
        SlotModel m_weakModel = null;
        [SerializeField]
        SlotModel m_strongModel = null;
        [SerializeField]
        SlotModel m_scrollModel = null;
        [SerializeField]
        SlotModel m_potionModel = null;

        [SerializeField, Header("Popups")]
        ChooserModel m_chooserModel = null;

        // Basic data
        Player m_player = null;
        /// <summary>
        /// Set by RefreshAction and read by ButtonPerformAction, so a press acts on the usability
        /// found at the last refresh and does not check the target again.
        /// </summary>
        bool m_usable;

        // Action Controller
        Piece m_target;
        /// <summary>
        /// Count of selectable targets; the target button is interactable only when this is above
        /// one.
        /// </summary>
        int m_targets;

        /// <summary>
        /// This has to run before RefreshAction does anything, because RefreshAction returns early
        /// while no player is stored.
        /// </summary>
        public void SetupAction(BoolActive active, Player player, Piece target, int targets)
        {
            m_player = player;
            m_target = target;
            m_targets = targets;

            RefreshAction(active);
        }

        public void RefreshAction(BoolActive active)
        {
            // Target must have a player
            if (m_player == null)
                return;

            // Set action slots
            RefreshSlot(m_primaryModel, SlotData.Kind.PRIMARY, active);
            RefreshSlot(m_offHandModel, SlotData.Kind.OFF_HAND, active);
            RefreshSlot(m_weakModel, SlotData.Kind.SKILL_WEAK, active);
            RefreshSlot(m_strongModel, SlotData.Kind.SKILL_STRONG, active);
            RefreshSlot(m_scrollModel, SlotData.Kind.SCROLL, active);
            RefreshSlot(m_potionModel, SlotData.Kind.POTION, active);

            // Set target button
            Color col = Color.green;
            // With no target the backgrounds stay green and m_usable is false, so the action
            // button falls back to skipping the turn.
            if (m_target != null)
            {
                col = m_target.targetColor;
                m_usable = m_target.IsUsable(m_player.mapPosition);
            }
            else
                m_usable = false;
            m_targetBack.color = col;
            // Switching targets needs at least two of them: with 1 target this button stays
            // disabled even when the bar is active.
            m_targetButton.targetInteractable = active == BoolActive.ACTIVE && m_targets > 1;

            // Set action button
            m_actionBack.color = col;
            if (m_usable)
            {
                m_actionImage.sprite = m_spriteUse;
                m_actionImage.enabled = true;
                m_actionLabel.enabled = false;
            }
            else
            {
                m_actionImage.enabled = false;
                m_actionLabel.text = "SKIP\nTURN";
                m_actionLabel.enabled = true;
            }
            m_actionButton.targetInteractable = active == BoolActive.ACTIVE;
        }

        // Listeners
        public void ButtonPerformAction()
        {
            // Reads the button's current interactable state, so presses while the bar is inactive
            // do nothing.
            if (m_actionButton.interactable)
            {
                if (m_target != null && m_usable)
                    m_target.HandleUsedAction();
                else
                {
                    // A press with no usable target counts as skipping the turn and is reported to
                    // the scene.
                    GameScene.instance.PlayerActionTaken();
                    MasterAudio.PlaySound("UiClick");
                }
            }
        }

        void RefreshSlot(SlotModel model, SlotData.Kind slot, BoolActive active)
        {
            // Only the first choice for the slot is shown. An active slot is still made inactive
            // when that item has no action, or when its action is unavailable for the player
            // against the current target, which may be null.
            List<Plunder> list = m_player.inventory.GetSlotChoices(slot);

            // Only interactive if item exists
            if (list.Count > 0)
            {
                // Only interactive if action exists
                ActionInterface action = list[0] as ActionInterface;
                if (active == BoolActive.ACTIVE)
                {
                    if (action == null || !action.ActionAvailable(m_player, m_target))
                        active = BoolActive.INACTIVE;
                }

                model.Initialize(m_player, active, slot, list[0], SlotHandler);
            }
            else
                model.Initialize(m_player, BoolActive.INACTIVE, slot, null, SlotHandler);
        }

        void SlotHandler(SlotInterface slotObj)
        {
            int selections;
            // The item used comes from the inventory's current selection for the slot, which can
            // differ from the first choice RefreshSlot displayed.
            Plunder item = m_player.inventory.GetSlotSelection(slotObj.slot, out selections);
            if (item != null)
            {
                // This item is special, has an action
                if (item is ActionInterface)
                {
                    // Attempt perform
                    ActionInterface action = item as ActionInterface;
                    if (action.UseAction(m_player, m_target))
                    {
                        // Success, handled elsewhere
                    }
                }
            }
        }
    }
}
