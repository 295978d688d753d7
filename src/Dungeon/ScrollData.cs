/*
 * Holds the authored data for one scroll: plunder settings, the projectile assault, the base use
 * count and a per-use cost factor. It presents itself as a slot at full uses. Scroll reuses its
 * key, icon, display name, base damage and RefillUseCost to price and describe a partly used copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon {

/****************************************
 * SCROLL DATA
 ****************************************/
public class ScrollData : ScriptableObject, SlotInterface {

    //  CONSTANTS  //
    public const string                 RESOURCE_FOLDER = "Dungeon/Plunders/Scrolls";

    //  ATTRIBUTES  //
    [SerializeField]                    PlunderData                             m_plunder;
    [Header("Projectile")]
    [SerializeField]                    AssaultData                             m_projectile;
    [Header("Scroll")]
    [SerializeField]                    int                                     m_baseUses;
    [SerializeField]                    float                                   m_damageCost;
    [Header("Biped")]
    [SerializeField]                    string                                  m_animation;

    //  PROPERTIES  //
    public PlunderData                  plunder                                 => m_plunder;
    public AssaultData                  assault                                 => m_projectile;
    public int                          baseUses                                => m_baseUses;
    public string                       animation                               => m_animation;

    //  SlotInterface  //
    public SlotData.Kind                slot                                    => m_plunder.slot;
    public string                       slotKey                                 => GetType().Name + ":" + name;
    public bool                         slotScarce                              => m_plunder.scarce;
    /// <summary>
    /// Prices the scroll as if every base use remained.
    /// </summary>
    public int                          slotCost                                => 
        m_plunder.baseCost + RefillUseCost(m_baseUses);
    public Sprite                       slotIcon                                => m_plunder.uiSprite;
    public string                       slotRate                                => "#" + m_baseUses;  
    public string                       slotDisplayName                         => m_plunder.GetDisplayName(null); 

    public bool                         IsSlotAvailable                         (int level) {
        return true; }
    public string                       GetSlotDetail                           (int level, Attributes attributes) {
        SlotDetail detail = new SlotDetail(m_plunder, slotCost);
        detail.SetAttack(m_projectile, null, m_baseUses, m_baseUses);
        detail.SetDamage(m_projectile.damage, null, BaseDamage(attributes));
        return detail.text; }
    public List<SlotValueData>          GetSlotValues                           (int level, Attributes attributes) {
        return m_projectile.damage.GetDamageValues(null, BaseDamage(attributes)); }

    //  METHODS  //
    public int                          BaseDamage                              (Attributes attributes) {
        // Scrolls take base damage from the DAMAGE_MAGIC trait rather than the health trait used
        // by primaries; null attributes give 0.
        if (attributes == null) return 0;
        return attributes.GetTrait(TraitInfo.Kind.DAMAGE_MAGIC); }
    /// <summary>
    /// Projectile max damage times m_damageCost times uses; for non-negative products, adding 0.5
    /// before the truncating cast rounds half up. Example: damageMax 10, factor 0.25 and 3 uses
    /// give 7.5 + 0.5, which becomes 8. An asset with baseUses under 1 prices every refill at 0,
    /// whatever uses is passed.
    /// </summary>
    public int              RefillUseCost                           (int uses) {
        if (m_baseUses < 1) return 0;
        return (int)(m_projectile.damage.damageMax * m_damageCost * uses + 0.5f); }

    // PRIVATE //
    string                              SlotInterface.name                      => name;
}

} // namespace Dungeon
