/*
 * Holds the authored data for one primary weapon: plunder and gadget settings, the assault, and
 * the biped sprites and animation. It implements SlotInterface itself, so a list can show the
 * weapon before any Primary exists, and Primary forwards most of its slot members here. The audio
 * and effect properties pass straight through to the assault data.
 */
using System.Collections.Generic;
using UnityEngine;
using UILabel = UnityEngine.UI.Text;

namespace Dungeon {

/****************************************
 * PRIMARY DATA
 ****************************************/
public class PrimaryData : ScriptableObject, SlotInterface {

    //  CONSTANTS  //
    public const string                 RESOURCE_FOLDER = "Dungeon/Plunders/Primaries";

    //  ATTRIBUTES  //
    [SerializeField]                    PlunderData                             m_plunder;
    [SerializeField]                    GadgetData                              m_gadget;                   
    [Header("Assault")]
    [SerializeField]                    AssaultData                             m_assault;               
    [Header("Biped")]
    [SerializeField]                    BipedWeapon                             m_sprites;
    [SerializeField]                    string                                  m_animation;

    //  PROPERTIES  //
    public PlunderData                  plunder                                 => m_plunder;
    public GadgetData                   gadget                                  => m_gadget;
    public AssaultData                  assault                                 => m_assault;
    public BipedWeapon                  sprites                                 => m_sprites;
    public string                       animation                               => m_animation;
    public string                       hitAudio                                => m_assault.hitAudio;
    public string                       missAudio                               => m_assault.missAudio;
    public EffectAnim                   shootEffect                             => m_assault.shootEffect;
    public EffectAnim                   hitEffect                               => m_assault.hitEffect;

    //  SlotInterface  //
    public SlotData.Kind                slot                                    => m_plunder.slot;
    /// <summary>
    /// Built from the concrete type and asset name, so an asset named Axe gives "PrimaryData:Axe";
    /// Primary returns this same key, so the prefix stays PrimaryData for instances too.
    /// </summary>
    public string                       slotKey                                 => GetType().Name + ":" + name;       
    public bool                         slotScarce                              => m_plunder.scarce;   
    /// <summary>
    /// Cost depends on the gadget boost through PlunderData.GetBoostCost, and a null boost is
    /// passed on as it is.
    /// </summary>
    public int                          slotCost                                => m_plunder.GetBoostCost(m_gadget.boost); 
    public Sprite                       slotIcon                                => m_plunder.uiSprite;     
    /// <summary>
    /// Shows the boost bonus with a plus sign, so a bonus of 2 gives "+2"; with no boost the text
    /// is empty.
    /// </summary>
    public string                       slotRate                                => m_gadget.boost != null ? "+" + m_gadget.boost.bonus : string.Empty;
    public string                       slotDisplayName                         => m_plunder.GetDisplayName(m_gadget.boost); 

    /// <summary>
    /// Asset entries are available at every level.
    /// </summary>
    public bool                         IsSlotAvailable                         (int level) {
        return true; }
    public string                       GetSlotDetail                           (int level, Attributes attributes) {
        SlotDetail detail = new SlotDetail(m_plunder, m_gadget.boost);
        // A fixed condition of 100 is shown here, since an asset has no live condition;
        // Primary.GetSlotDetail passes its current condition instead.
        detail.SetGadget(m_gadget, 100);
        detail.SetAttack(m_assault, m_gadget.boost, 0, 0);
        detail.SetDamage(m_assault.damage, m_gadget.boost, BaseDamage(attributes));
        detail.SetResistance(m_gadget.boost);
        return detail.text; }
    public List<SlotValueData>          GetSlotValues                           (int level, Attributes attributes) {
        return m_assault.damage.GetDamageValues(m_gadget.boost, BaseDamage(attributes)); }

    //  METHODS  //
    public int                          BaseDamage                              (Attributes attributes) {
        // Null attributes give 0, so the detail and value lists still build when no character is
        // supplied.
        if (attributes == null) return 0;
        return attributes.GetTrait(TraitInfo.Kind.DAMAGE_HEALTH); } 

    // PRIVATE //
    string                              SlotInterface.name                      => name;
}

} // namespace Dungeon
