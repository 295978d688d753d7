/*
 * Collects the player's degraded gadgets into a list of repair entries, each priced at the
 * gadget's repair cost. Refresh clears the list and scans the inventory choices for five equipment
 * slots in turn. The constructor runs it once, so the list is ready on creation, and it needs to
 * be called again after the inventory changes.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Dungeon
{
    public class RepairList: SlotListInterface
    {
        /// <summary>
        /// Holds a gadget with its repair price; both are set only by the constructor.
        /// </summary>
        public class Entry
        {
            private Gadget m_gadget;
            private int m_cost;

            //-------------------------------------------------------------------

            public Entry(Gadget gadget, int cost)
            {
                m_gadget = gadget;
                m_cost = cost;
            }

            //-------------------------------------------------------------------

            public Gadget gadget { get { return m_gadget; } }
            public int cost { get { return m_cost; } }
        }

        private Sprite m_icon;
        private List<Entry> m_repairs = new List<Entry>();

        //-------------------------------------------------------------------

        public RepairList(Sprite icon, Player player)
        {
            m_icon = icon;
            Refresh(player);
        }

        //-------------------------------------------------------------------

        public string name { get { return "RepairList"; } }

        public SlotData.Kind slot { get { return SlotData.Kind.NONE; } }

        public string listName { get { return "Repair"; } }
        public Sprite listIcon { get { return m_icon; } }

        /// <summary>
        /// Always logs an error and returns a new empty list; the inventory argument is ignored.
        /// </summary>
        public List<SlotInterface> GetListItems(List<Plunder> inventory) { Debug.LogError("Repair GetListItems use unexpected"); return new List<SlotInterface>(); }

        //-------------------------------------------------------------------

        public List<Entry> repairs { get { return m_repairs; } }

        //-------------------------------------------------------------------

        public void Refresh(Player player)
        {
            // Clearing first lets Refresh run repeatedly without duplicating entries, and the slot
            // order below sets the entry order, from helmet through off-hand.
            m_repairs.Clear();

            AddGadgets(player, SlotData.Kind.HELMET);
            AddGadgets(player, SlotData.Kind.ARMOR);
            AddGadgets(player, SlotData.Kind.BOOT);
            AddGadgets(player, SlotData.Kind.PRIMARY);
            AddGadgets(player, SlotData.Kind.OFF_HAND);
        }

        //-------------------------------------------------------------------

        private void AddGadgets(Player player, SlotData.Kind slot)
        {
            List<Plunder> inventory = player.inventory.GetSlotChoices(slot);

            foreach (Plunder plunder in inventory)
            {
                if (plunder is Gadget)
                {
                    Gadget gadget = plunder as Gadget;

                    // A gadget qualifies only if it can degrade, has some degradation and has a
                    // positive repair cost, so a damaged gadget with a repair cost of 0 is left
                    // out.
                    if (gadget.canDegrade && gadget.degradation > 0 && gadget.repairCost > 0)
                        m_repairs.Add(new Entry(gadget, gadget.repairCost));
                }
            }
        }
    }
}
