/*
 * Works out which ring assets can still be offered for one slot kind, given the current inventory,
 * and exposes the list's name and icon for display. Its SlotListInterface name is the asset's
 * Object name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon {

/****************************************
 * RING LIST
 ****************************************/
public class RingList : ScriptableObject, SlotListInterface {

    //  CONSTANTS  //
    public const string RESOURCE_FOLDER = "Dungeon/Plunders/Rings";

    //  ATTRIBUTES  //
    [SerializeField]                    private SlotData.Kind                   m_slot;
    [SerializeField]                    private string                          m_listName;
    [SerializeField]                    private Sprite                          m_listIcon;
    [SerializeField]                    private List<RingData>                  m_rings;

    //  PROPERTIES  //
    public SlotData.Kind                slot                                    { get { return m_slot; } }
    public string                       listName                                { get { return m_listName; } }
    public Sprite                       listIcon                                { get { return m_listIcon; } }

    //  METHODS  //
    public List<SlotInterface>          GetListItems                            (List<Plunder> inventory) { 
        List<SlotInterface> slots = new List<SlotInterface>();
        // Only the first held item's slot kind is compared with m_slot; a mismatch logs and
        // returns an empty list, and a null or empty inventory keeps every ring.
        if (inventory != null && inventory.Count > 0 && inventory[0].slotInterface.slot != m_slot) {
            Debug.LogError("RingList slot mismatch: " + inventory[0].slotInterface.slot);
            return slots;
        }
        foreach (RingData ring in m_rings) {
            bool depleted = false;
            if (inventory != null) {
                foreach (Plunder plunder in inventory) {
                    // A ring is dropped once any held item has the same slot-interface name, by
                    // exact string match. Example: rings X and Y with X held leave only Y.
                    if (plunder.slotInterface.name == ring.name) { depleted = true; break; }
                }
            }
            if (depleted == false)
                slots.Add(ring);
        }
        return slots;
    }

    //  SlotListInterface  //
    string                              SlotListInterface.name                  => base.name;
}

} // namespace Dungeon
