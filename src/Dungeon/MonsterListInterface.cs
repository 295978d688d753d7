using System.Collections.Generic;

namespace Dungeon
{
    /// <summary>
    /// A list of monster kinds, as the monster folio reads it.
    /// </summary>
    public interface MonsterListInterface
    {
        string name { get; }

        List<MonsterInterface> GetListItems();
    }
}
