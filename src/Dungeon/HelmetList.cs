/*
 * Supplies the helmet choices for one equipment slot from an asset-configured list of helmet data,
 * leaving out any helmet whose name already appears in a given inventory. The inventory should
 * hold only plunder for this list's slot. Its first entry is used to check that, and a mismatch
 * yields an empty result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    public class HelmetList : ScriptableObject, SlotListInterface
    {
        //---------------------------------------------------------------------
        // CONSTANTS
        //---------------------------------------------------------------------
        public const string RESOURCE_FOLDER = "Dungeon/Plunders/Helmets";

        //---------------------------------------------------------------------
        // DATA FIELDS
        //---------------------------------------------------------------------
        [SerializeField] private SlotData.Kind m_slot;
        [SerializeField] private string m_listName;
        [SerializeField] private Sprite m_listIcon;
        /// <summary>
        /// Each entry is added to the result as a SlotInterface and matched against the inventory
        /// by its asset name.
        /// </summary>
        [SerializeField] private List<HelmetData> m_helmets;

        //---------------------------------------------------------------------
        // PROPERTIES
        //---------------------------------------------------------------------
        public SlotData.Kind slot          { get { return m_slot; } }
        public string        listName      { get { return m_listName; } }
        public Sprite        listIcon      { get { return m_listIcon; } }

        //---------------------------------------------------------------------
        // SlotListInterface
        //---------------------------------------------------------------------
        public List<SlotInterface> GetListItems(List<Plunder> inventory)
        {
            List<SlotInterface> list = new List<SlotInterface>();

            // Only the first inventory entry's slot is compared, and a null or empty inventory
            // skips the check; later entries are assumed to share that slot.
            if (inventory != null && inventory.Count > 0 && inventory[0].slotInterface.slot != m_slot)
            {
                Debug.LogError("HelmetList slot mismatch: " + inventory[0].slotInterface.slot);
                return list;
            }

            // With a null inventory every helmet is returned, which is how LevelPlunder gathers
            // the whole catalog. Otherwise each helmet scans the whole inventory, so the cost
            // grows as helmets times inventory entries.
            foreach (HelmetData helmet in m_helmets)
            {
                bool hasIt = false;
                if (inventory != null)
                {
                    foreach (Plunder plunder in inventory)
                    {
                        // Matching is by name only: a helmet counts as owned if any plunder in the
                        // inventory has the same name, whatever its other state.
                        if (plunder.slotInterface.name == helmet.name)
                        {
                            hasIt = true;
                            break;
                        }
                    }
                }
                if (!hasIt)
                {
                    list.Add(helmet);
                }
            }

            return list;
        }
        /// <summary>
        /// Explicit interface member exposing the Unity asset name.
        /// </summary>
        string SlotListInterface.name { get { return name; } }
    }
}
