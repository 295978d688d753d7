using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    /// <summary>
    /// What an inventory slot, a store and the folio show of an item or its data asset.
    /// </summary>
    public interface SlotInterface
    {
        string name { get; }
        SlotData.Kind slot { get; }
        /// <summary>
        /// Folio key, "DataClass:asset"; null for items the folio does not record.
        /// </summary>
        string slotKey { get; }
        bool slotScarce { get; }
        int slotCost { get; }
        Sprite slotIcon { get; }
        string slotRate { get; }
        string slotDisplayName { get; }

        bool IsSlotAvailable(int level);
        string GetSlotDetail(int level, Attributes attributes);
        List<SlotValueData> GetSlotValues(int level, Attributes attributes);
    }
}
