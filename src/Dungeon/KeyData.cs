using UnityEngine;

namespace Dungeon {
/****************************************
 * KEY DATA
 ****************************************/
public class KeyData : ScriptableObject {

    //  CONSTANTS  //
    public const string                 RESOURCE_FOLDER = "Dungeon/Plunders/Specials";

    //  ATTRIBUTES  //
    [SerializeField]                    PlunderData                             m_plunder;

    //  PROPERTIES  //
    public PlunderData                  plunder                                 => m_plunder;
}

} // namespace Dungeon
