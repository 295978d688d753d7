using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    /// <summary>
    /// A list of items for one slot kind, as a store, the plunder folio and the level plunder
    /// tables read it.
    /// </summary>
    public interface SlotListInterface
    {
        string name { get; }
        SlotData.Kind slot { get; }
        string listName { get; }
        Sprite listIcon { get; }

        /// <summary>
        /// The items of the list for the given inventory; a null inventory gives every item.
        /// </summary>
        List<SlotInterface> GetListItems(List<Plunder> inventory);
    }
}
