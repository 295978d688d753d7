/*
 * Builds the list of refill offers for the player: potion entries made from the selected potion,
 * then an entry for each off-hand Secondary that needs a refill. Refresh rebuilds the whole list
 * from the inventory. The constructor runs it once, so the list is filled as soon as the object
 * exists. Callers read the entries through refills and need to call Refresh again after the
 * inventory changes.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Dungeon
{
    public class RefillList: SlotListInterface
    {
        /// <summary>
        /// Pairs an item with the price shown for it; neither value can change after construction
        /// because there are no setters.
        /// </summary>
        public class Entry
        {
            private Plunder m_plunder;
            private int m_cost;

            //-------------------------------------------------------------------

            public Entry(Plunder plunder, int cost)
            {
                m_plunder = plunder;
                m_cost = cost;
            }

            //-------------------------------------------------------------------

            public Plunder plunder { get { return m_plunder; } }
            public int cost { get { return m_cost; } }
        }

        private Sprite m_icon;
        private List<Entry> m_refills = new List<Entry>();

        //-------------------------------------------------------------------

        public RefillList(Sprite icon, Player player)
        {
            m_icon = icon;
            Refresh(player);
        }

        //-------------------------------------------------------------------

        public string name { get { return "RefillList"; } }

        public SlotData.Kind slot { get { return SlotData.Kind.NONE; } }

        public string listName { get { return "Refill"; } }
        public Sprite listIcon { get { return m_icon; } }

        /// <summary>
        /// Always logs an error and returns a new empty list, ignoring the inventory argument; the
        /// entries are exposed through refills.
        /// </summary>
        public List<SlotInterface> GetListItems(List<Plunder> inventory) { Debug.LogError("Refill GetListItems use unexpected"); return new List<SlotInterface>(); }

        //-------------------------------------------------------------------

        public List<Entry> refills { get { return m_refills; } }

        //-------------------------------------------------------------------

        public void Refresh(Player player)
        {
            int selections;
            Potion selectedPotion = player.inventory.GetSlotSelection(SlotData.Kind.POTION, out selections) as Potion;

            // Clearing first lets Refresh be called again without duplicating entries.
            m_refills.Clear();

            // Only one use of potion can be refilled at a time
            if (selectedPotion != null && selectedPotion.uses < Potion.USES_MAX)
            {
                // Add maximum displayed
                AddPotion(selectedPotion, Potion.USES_MAX - selectedPotion.uses);

                // Try add lescer paces next
                if (selectedPotion.uses < 10)
                    AddPotion(selectedPotion, 10);

                // Each threshold is checked on its own, so with 12 uses the 10 entry above is
                // skipped but the 5 and 1 entries are added; at 19 or more uses none of these
                // three is added.
                if (selectedPotion.uses < 15)
                    AddPotion(selectedPotion, 5);

                if (selectedPotion.uses < 19)
                    AddPotion(selectedPotion, 1);
            }

            // Off-hand entries always follow the potion entries, and only Secondary items with
            // refillRequired set are offered, priced at refillCost.
            List<Plunder> offHandItems = player.inventory.GetSlotChoices(SlotData.Kind.OFF_HAND);

            foreach (Plunder plunder in offHandItems)
            {
                if (plunder is Secondary)
                {
                    Secondary secondary = plunder as Secondary;

                    if (secondary.refillRequired)
                        m_refills.Add(new Entry(secondary, secondary.refillCost));
                }
            }
        }

        //-------------------------------------------------------------------

        private void AddPotion(Potion potion, int uses)
        {
            // Works on the Potion that Plunder.GetBySave returns for the selected potion's save,
            // and passes Add the gap between uses and that potion's count; a count of 7 with uses
            // of 10 gives Add(3). Potion entries are listed at a cost of 0.
            Potion newPotion = Plunder.GetBySave(potion.GetSave()) as Potion;
            newPotion.Add(uses - newPotion.uses);

            m_refills.Add(new Entry(newPotion, 0));
        }
    }
}
