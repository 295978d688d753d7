/*
 * Works out which off-hand asset entries can still be offered for one slot kind, given the items
 * already held. The inspector supplies the slot kind, a list name and icon, and two entry lists.
 * GetListItems walks the secondaries first, then the shields, and keeps each entry whose asset
 * name no held item shares. The SlotListInterface name is the asset's own Object name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon {

/****************************************
 * OFF HAND LIST
 ****************************************/
public class OffHandList : ScriptableObject, SlotListInterface {

    //  CONSTANTS  //
    public const string RESOURCE_FOLDER = "Dungeon/Plunders/OffHands";

    //  ATTRIBUTES  //
    [SerializeField]                    private SlotData.Kind                   m_slot;
    [SerializeField]                    private string                          m_listName;
    [SerializeField]                    private Sprite                          m_listIcon;
    [SerializeField]                    private List<SecondaryData>             m_secondaries;
    [SerializeField]                    private List<ShieldData>                m_shields;

    //  PROPERTIES  //
    public SlotData.Kind                slot                                    { get { return m_slot; } }
    public string                       listName                                { get { return m_listName; } }
    public Sprite                       listIcon                                { get { return m_listIcon; } }

    //  METHODS  //
    public List<SlotInterface>          GetListItems                            (List<Plunder> inventory) { 
        List<SlotInterface> slots = new List<SlotInterface>();
        if (inventory != null && inventory.Count > 0 && inventory[0].slotInterface.slot != m_slot) {
            Debug.LogError("OffHandList slot mismatch: " + inventory[0].slotInterface.slot);
            return slots;
        }
        foreach (SecondaryData secondary in m_secondaries) {
            bool depleted = false;
            if (inventory != null) {
                foreach (Plunder plunder in inventory) {
                    // Matching is by exact name string against each held item's slot-interface
                    // name, so a single held copy removes the entry.
                    if (plunder.slotInterface.name == secondary.name) { depleted = true; break; }
                }
            }
            if (depleted == false)
                slots.Add(secondary);
        }
        foreach (ShieldData shield in m_shields) {
            bool depleted = false;
            if (inventory != null) {
                foreach (Plunder plunder in inventory) {
                    if (plunder.slotInterface.name == shield.name) { depleted = true; break; }
                }
            }
            if (depleted == false)
                slots.Add(shield);
        }
        return slots;
    }

    //  SlotListInterface  //
    string                              SlotListInterface.name                  => base.name;
}

} // namespace Dungeon
