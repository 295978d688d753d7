using UnityEngine;

namespace Dungeon
{
    /// <summary>
    /// Builds one kind of plunder from its data assets, by asset name, by asset or from a save.
    /// </summary>
    public interface PlunderFactory
    {
        void LoadData();
        Plunder GetByName(string variant);
        Plunder GetByData(ScriptableObject data);
        Plunder GetBySave(PlunderSave save);
    }
}
