/*
 * Drives the player's summary popup, which shows attributes, trait values, equipment and skill
 * slots. Initialize must run first: it stores the player, binds each trait row and slot widget to
 * a kind, and mirrors the hand-related rows for left-handed players. Show then refreshes every
 * widget from the player's current attributes and inventory before the base popup appears.
 * Clicking a slot opens the chooser popup with that slot's candidates. A confirmed pick is written
 * to the inventory and the whole game scene is refreshed.
 */
using System.Collections.Generic;
using UnityEngine;
using UI = UnityEngine.UI;

namespace Dungeon
{
    public class SummaryModel : QuareVia.PopupModel
    {
        [Header("Attributes")]
        [SerializeField] AttributeModel m_attributeModel = null;

        [Header("Traits")]
        [SerializeField] TraitModel m_defense = null;
        [SerializeField] TraitModel m_speed = null;
        [SerializeField] TraitModel m_magic = null;
        [SerializeField] TraitModel m_dispel = null;
        [SerializeField] TraitModel m_rightTrait = null;
        [SerializeField] TraitModel m_leftTrait = null;

        [Header("Slots")]
        [SerializeField] SlotModel m_helmet = null;
        [SerializeField] SlotModel m_armor = null;
        [SerializeField] SlotModel m_boot = null;
        [SerializeField] SlotModel m_rightHand = null;
        [SerializeField] SlotModel m_leftHand = null;
        [SerializeField] SlotModel m_ring = null;
        [SerializeField] SlotModel m_scroll = null;

        [Header("Skills")]
        [SerializeField] SlotModel m_skillWeak = null;
        [SerializeField] SlotModel m_skillStrong = null;

        [Header("Popups")]
        [SerializeField] ChooserModel m_chooserModel = null;

        /// <summary>
        /// Set by Initialize and dereferenced by every refresh and slot handler, so Show or a slot
        /// click before Initialize has no player to read.
        /// </summary>
        private Player m_player = null;

        public void Initialize(Player player)
        {
            m_player = player;

            InitializeHeading("Summary", ExitHandler, QuareVia.PopupModel.Close.YES);
            m_attributeModel.Initialize(m_player);

            // traits.
            InitializeTrait(TraitInfo.Kind.DEFENSE, m_defense);
            InitializeTrait(TraitInfo.Kind.SPEED, m_speed);
            InitializeTrait(TraitInfo.Kind.MAGIC, m_magic);
            InitializeTrait(TraitInfo.Kind.DISPEL, m_dispel);

            // slots.
            InitializeSlot(SlotData.Kind.HELMET, m_helmet);
            InitializeSlot(SlotData.Kind.ARMOR, m_armor);
            InitializeSlot(SlotData.Kind.BOOT, m_boot);
            InitializeSlot(SlotData.Kind.RING, m_ring);

            // Puts the dominant hand's content on its physical side. Right-handed: the right
            // widgets get COMBAT and PRIMARY, the left get AIM and OFF_HAND. Left-handed swaps
            // both pairs, so PRIMARY sits on the left.
            if (m_player.hand == BipedModel.Hand.RIGHT)
            {
                InitializeTrait(TraitInfo.Kind.COMBAT, m_rightTrait);
                InitializeTrait(TraitInfo.Kind.AIM, m_leftTrait);

                InitializeSlot(SlotData.Kind.PRIMARY, m_rightHand);
                InitializeSlot(SlotData.Kind.OFF_HAND, m_leftHand);
            }
            else
            {
                InitializeTrait(TraitInfo.Kind.AIM, m_rightTrait);
                InitializeTrait(TraitInfo.Kind.COMBAT, m_leftTrait);

                InitializeSlot(SlotData.Kind.OFF_HAND, m_rightHand);
                InitializeSlot(SlotData.Kind.PRIMARY, m_leftHand);
            }

            // skills.
            InitializeSlot(SlotData.Kind.SKILL_WEAK, m_skillWeak);
            InitializeSlot(SlotData.Kind.SKILL_STRONG, m_skillStrong);

            // items.
            InitializeSlot(SlotData.Kind.SCROLL, m_scroll);
        }

        /// <summary>
        /// Refreshes before the base Show, so the popup never appears with values left from an
        /// earlier opening.
        /// </summary>
        public override void Show()
        {
            RefreshAll();

            base.Show();
        }

        // Private.

        void ExitHandler()
        {
        }

        /// <summary>
        /// Attributes are fetched once and shared by all six trait rows. The hand-side rows need no
        /// handedness check here, because each row refreshes whatever kind Initialize bound to it.
        /// </summary>
        void RefreshAll()
        {
            m_attributeModel.Refresh();

            // traits.
            Attributes attributes = m_player.GetAttributes();

            RefreshTrait(m_defense, attributes);
            RefreshTrait(m_speed, attributes);
            RefreshTrait(m_magic, attributes);
            RefreshTrait(m_dispel, attributes);
            RefreshTrait(m_rightTrait, attributes);
            RefreshTrait(m_leftTrait, attributes);

            // slots.
            RefreshSlot(m_helmet);
            RefreshSlot(m_armor);
            RefreshSlot(m_boot);
            RefreshSlot(m_ring);
            RefreshSlot(m_rightHand);
            RefreshSlot(m_leftHand);

            // skills.
            RefreshSlot(m_skillWeak);
            RefreshSlot(m_skillStrong);

            // items.
            RefreshSlot(m_scroll);
        }

        void InitializeTrait(TraitInfo.Kind kind, TraitModel model)
        {
            model.Initialize(kind);
        }

        void RefreshTrait(TraitModel model, Attributes attributes)
        {
            // model.trait is the kind stored by TraitModel.Initialize, so the value shown always
            // matches the row's label.
            model.Refresh(attributes.GetTrait(model.trait));
        }

        void InitializeSlot(SlotData.Kind kind, SlotModel slot)
        {
            int selections;
            // Looks up the plunder currently selected for this slot kind; only that plunder is
            // passed to the widget.
            Plunder plunder = m_player.inventory.GetSlotSelection(kind, out selections);

            // Every slot shares OnSlotSelect as its callback; the handler tells slots apart by the
            // kind each one reports.
            slot.Initialize(m_player, QuareVia.BoolActive.ACTIVE, kind, plunder, OnSlotSelect);
        }

        void RefreshSlot(SlotModel slot)
        {
            int selections;
            // The kind is read back from the widget, so refreshing needs no knowledge of the
            // handedness mapping.
            Plunder plunder = m_player.inventory.GetSlotSelection(slot.slot, out selections);

            slot.Refresh(QuareVia.BoolActive.ACTIVE, plunder);
        }

        /// <summary>
        /// A null slot only logs a warning and opens nothing.
        /// </summary>
        void OnSlotSelect(SlotInterface slotObj)
        {
            if (slotObj != null)
            {
                List<Plunder> choices = m_player.inventory.GetSlotChoices(slotObj.slot);

                // Opens the chooser in SELECT mode with every candidate for that slot kind;
                // SlotChoiceResult receives the outcome.
                m_chooserModel.Initialize(m_player, ChooserModel.Mode.SELECT, slotObj.slot, true, choices, null, SlotChoiceResult, null);
                QuareVia.InterfaceStack.PushPopup(m_chooserModel);
            }
            else
                Debug.LogWarning("Slot select plunder null");
        }

        /// <summary>
        /// A cancelled choice changes nothing. Otherwise the inventory records the pick and the
        /// game scene refreshes.
        /// </summary>
        void SlotChoiceResult(SlotData.Kind slot, bool cancelled, Plunder choice, object parameter)
        {
            if (!cancelled)
            {
                m_player.inventory.SelectPlunder(slot, choice);
                GameScene.instance.RefreshAll();
            }
        }
    }
}
