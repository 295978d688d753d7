/*
 * Works out which primary weapon assets can still be offered for one slot kind, skipping any whose
 * name matches a held item. Its resource folder is the same one PrimaryData uses, and its
 * SlotListInterface name is the asset's Object name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon {

/****************************************
 * PRIMARY LIST
 ****************************************/
public class PrimaryList : ScriptableObject, SlotListInterface {

    //  CONSTANTS  //
    public const string RESOURCE_FOLDER = "Dungeon/Plunders/Primaries";

    //  ATTRIBUTES  //
    [SerializeField]                    private SlotData.Kind                   m_slot;
    [SerializeField]                    private string                          m_listName;
    [SerializeField]                    private Sprite                          m_listIcon;
    [SerializeField]                    private List<PrimaryData>               m_primaries;

    //  PROPERTIES  //
    public SlotData.Kind                slot                                    { get { return m_slot; } }
    public string                       listName                                { get { return m_listName; } }
    public Sprite                       listIcon                                { get { return m_listIcon; } }

    //  METHODS  //
    public List<SlotInterface>          GetListItems                            (List<Plunder> inventory) { 
        List<SlotInterface> slots = new List<SlotInterface>();
        // Only the first held item's slot kind is compared to m_slot; on a mismatch the error is
        // logged and nothing is offered. A null or empty inventory returns every configured
        // primary. Example: primaries Sword, Axe and Mace with a held item named Axe give Sword
        // then Mace, in authored order.
        if (inventory != null && inventory.Count > 0 && inventory[0].slotInterface.slot != m_slot) {
            Debug.LogError("PrimaryList slot mismatch: " + inventory[0].slotInterface.slot);
            return slots;
        }
        foreach (PrimaryData primary in m_primaries) {
            bool depleted = false;
            if (inventory != null) {
                foreach (Plunder plunder in inventory) {
                    if (plunder.slotInterface.name == primary.name) { depleted = true; break; }
                }
            }
            if (depleted == false)
                slots.Add(primary);
        }
        return slots;
    }

    //  SlotListInterface  //
    string                              SlotListInterface.name                  => base.name;
}

} // namespace Dungeon
