/*
 * Works out which scroll assets can still be offered for one slot kind, leaving out those whose
 * name matches an item already held. It shares its resource folder with ScrollData, and its
 * SlotListInterface name is the asset's Object name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon {

/****************************************
 * SCROLL LIST
 ****************************************/
public class ScrollList : ScriptableObject, SlotListInterface {

    //  CONSTANTS  //
    public const string RESOURCE_FOLDER = "Dungeon/Plunders/Scrolls";

    //  ATTRIBUTES  //
    [SerializeField]                    private SlotData.Kind                   m_slot;
    [SerializeField]                    private string                          m_listName;
    [SerializeField]                    private Sprite                          m_listIcon;
    [SerializeField]                    private List<ScrollData>                m_scrolls;

    //  PROPERTIES  //
    public SlotData.Kind                slot                                    { get { return m_slot; } }
    public string                       listName                                { get { return m_listName; } }
    public Sprite                       listIcon                                { get { return m_listIcon; } }

    //  METHODS  //
    public List<SlotInterface>          GetListItems                            (List<Plunder> inventory) { 
        List<SlotInterface> slots = new List<SlotInterface>();
        // Only the first held item's slot kind is compared with m_slot; on a mismatch the error is
        // logged and nothing is offered, while a null or empty inventory keeps every scroll.
        if (inventory != null && inventory.Count > 0 && inventory[0].slotInterface.slot != m_slot) {
            Debug.LogError("ScrollList slot mismatch: " + inventory[0].slotInterface.slot);
            return slots;
        }
        foreach (ScrollData scroll in m_scrolls) {
            bool depleted = false;
            if (inventory != null) {
                foreach (Plunder plunder in inventory) {
                    // Matching is by exact slot-interface name, so holding one copy of a scroll,
                    // even one with no uses left, removes that scroll from the list.
                    if (plunder.slotInterface.name == scroll.name) { depleted = true; break; }
                }
            }
            if (depleted == false)
                slots.Add(scroll);
        }
        return slots;
    }

    //  SlotListInterface  //
    string                              SlotListInterface.name                  => base.name;
}

} // namespace Dungeon
