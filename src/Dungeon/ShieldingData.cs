/*
 * Tuning asset for a shielding, with a resource folder constant and a base defense and an
 * alter-magic value set in the inspector and exposed read-only.
 */
using UnityEngine;
using UILabel = UnityEngine.UI.Text;

namespace Dungeon {
/****************************************
 * SHIELDING DATA
 ****************************************/
public class ShieldingData : ScriptableObject {

    //  CONSTANTS  //
    public const string                 RESOURCE_FOLDER = "Dungeon/Plunders/Shieldings";

    //  ATTRIBUTES  //
    [SerializeField] [Header("Tuning")] int m_baseDefense;
    [SerializeField]                    int m_alterMagic;

    //  PROPERTIES  //
    public int                          baseDefense                             => m_baseDefense;
    public int                          alterMagic                              => m_alterMagic;
}

} // namespace Dungeon
