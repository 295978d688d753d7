/*
 * Turns a primary weapon asset into a gadget instance that a character can attack with.
 * SetupFactory registers Factory with Plunder; Factory validates the asset and optional save, and
 * InitializePrimary hands the asset's plunder and gadget parts to InitializeGadget before keeping
 * the asset in m_data. Slot display, the action checks and the assault data all read from m_data.
 * An attack runs through UseAction to the actor's HandleAssaultAction with this object as the
 * assault, and AssaultComplete then lowers the condition.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon {
/****************************************
 * PRIMARY
 ****************************************/
public class Primary : Gadget, AssaultInterface, ActionInterface, SlotInterface {

    //  RESOURCE  //
    static PlunderResource<Primary, PrimaryData> 
                                        s_resources;

    //  ATTRIBUTES  //
    PrimaryData                         m_data;

    //  PROPERTIES  //
    public BipedWeapon                  bipedSprites                            => m_data.sprites;

    // CONSTRUCTION
    private Primary() { }
    public static void                  SetupFactory                            () { 
        s_resources = new PlunderResource<Primary, PrimaryData>(Factory, PrimaryData.RESOURCE_FOLDER); 
        Plunder.AddFactory(typeof(Primary), typeof(PrimaryData), s_resources);
    }
    /// <summary>
    /// Logs and returns null when data is null or not exactly PrimaryData, or when a save is given
    /// whose runtime type is not exactly PlunderSave; a null save is accepted and passed on to
    /// InitializeGadget.
    /// </summary>
    private static Primary              Factory                                 (ScriptableObject data, PlunderSave save) {
        Primary primary = null;
        if (data == null) {
            Debug.LogError("Primary data missing"); return primary; }
        if (data.GetType() != typeof(PrimaryData)) {
            Debug.LogError("Primary data mismatch: " + data.GetType().Name); return primary; }
        if (save != null && save.GetType() != typeof(PlunderSave)) {
            Debug.LogError("Primary save mismatch: " + save.GetType().Name); return primary; }
        primary = new Primary();
        primary.InitializePrimary(data as PrimaryData, save);
        return primary;
    }
    /// <summary>
    /// m_data is assigned only after InitializeGadget returns; every member below that reads
    /// m_data, fullGadgetCost included, depends on that assignment.
    /// </summary>
    void                                InitializePrimary                       (PrimaryData data, PlunderSave save) {
        InitializeGadget(data.name, data.plunder, data.gadget, save);
        m_data = data;
    }

    //  PlunderInterface  //
    public override     PlunderSave     GetSave                                 () { 
        // The save holds just the concrete type name, the asset name as variant, and the current
        // degradation.
        return new PlunderSave() { type = GetType().Name, variant = m_data.name, degrade = degradation };
    }

    //  SlotInterface  //
    public SlotData.Kind                slot                                    => m_data.slot;
    public string                       slotKey                                 => m_data.slotKey;       
    public bool                         slotScarce                              => m_data.slotScarce;   
    public int                          slotCost                                => m_data.slotCost; 
    public Sprite                       slotIcon                                => m_data.slotIcon;     
    public string                       slotRate                                => m_data.slotRate;
    public string                       slotDisplayName                         => m_data.slotDisplayName; 
    public bool                         IsSlotAvailable                         (int level) {
        return m_data.IsSlotAvailable(level); }
    /// <summary>
    /// Unlike PrimaryData.GetSlotDetail, which shows a fixed condition of 100, this passes the
    /// item's current condition; attack, damage (based on the DAMAGE_HEALTH trait) and resistance
    /// all use the gadget boost.
    /// </summary>
    public string                       GetSlotDetail                           (int level, Attributes attributes) {
        SlotDetail detail = new SlotDetail(m_data.plunder, m_data.gadget.boost);
        detail.SetGadget(m_data.gadget, condition);
        detail.SetAttack(m_data.assault, m_data.gadget.boost, 0, 0);
        detail.SetDamage(m_data.assault.damage, m_data.gadget.boost, m_data.BaseDamage(attributes));
        detail.SetResistance(m_data.gadget.boost);
        return detail.text; }
    public List<SlotValueData>          GetSlotValues                           (int level, Attributes attributes) { 
        return m_data.GetSlotValues(level, attributes); }

    //  ActionInterface  //
    public bool                         ActionAvailable                         (Character actor, Piece target) { 
        // Needs an assaultable target; the map distance from actor to target is then judged by the
        // assault data's range check. A null or unassaultable target yields false without logging.
        if (target != null && target.assaultable) {
            float distance = actor.mapPosition.DistanceTo(target.mapPosition);
            return m_data.assault.AssaultInRange(target, distance);  
        } return false;
    }
    public bool                         UseAction                               (Character actor, Piece target) { 
        // Only the target is rechecked here, not the range; the range test lives in
        // ActionAvailable.
        if (target == null || target.assaultable == false) {
            Debug.LogError("Primary target invalid: " + name);
            return false; }
        actor.HandleAssaultAction(target, this); 
        return true;
    }

    public BoostData                    boostData                               => m_data.gadget.boost; 
    public string                       animation                               => m_data.animation;

    //  AssaultInterface  //
    public AssaultSkill                 GetSkillBoost                           (int level) {
        return null; }
    public AssaultData                  GetAssaultData                          (int level) { 
        return m_data.assault; }
    public void                         AssaultComplete                         () { 
        // Each completed assault lowers the condition through DegradeCondition; this is the only
        // place in this class that wears the item.
        DegradeCondition();  
    }

    //  Gadget  //
    public override SlotInterface       slotInterface                           => this;
    public override AssaultInterface    assault                                 => this; 
    /// <summary>
    /// The gadget's full cost is the boost-dependent slot cost from the asset.
    /// </summary>
    protected override int              fullGadgetCost                          => slotCost;

    // PRIVATE //
    string                              SlotInterface.name                      => name;
    string                              ActionInterface.name                    => name;
    string                              AssaultInterface.name                   => name;
}

} // namespace Dungeon
