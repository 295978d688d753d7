/*
 * Abstract gadget base for off-hand items: subclasses initialise through InitializeOffHand, which
 * forwards every argument unchanged to InitializeGadget, and must supply the biped sprites for the
 * item.
 */
using UnityEngine;

namespace Dungeon {
/****************************************
 * OFF HAND
 ****************************************/
public abstract class OffHand : Gadget {

    // CONSTRUCTION
    protected OffHand() : base() { }
    protected void                      InitializeOffHand                       (string name, PlunderData plunder, GadgetData data, PlunderSave save) {
        InitializeGadget(name, plunder, data, save); 
    }

    //  OffHand  //
    public abstract     BipedWeapon     bipedSprites                            { get; }
}

} // namespace Dungeon
