/*
 * Makes a limited-use attack item from a scroll asset. The use count starts at the asset's base
 * uses or at a saved value, drops by one on each UseAction, and is written back by GetSave. The
 * same count sets the cost, the rate text and whether the scroll is unusable. Attacks go through
 * the actor's HandleAssaultAction with no boost and no wear on completion, and UpgradeCondition
 * lets a duplicate scroll raise the count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon {
/****************************************
 * SCROLL
 ****************************************/
public class Scroll : Plunder, AssaultInterface, ActionInterface, SlotInterface {

    //  RESOURCE  //
    static PlunderResource<Scroll, ScrollData>
                                        s_resources;

    //  ATTRIBUTES  //
    ScrollData                          m_data;
    int                                 m_uses;
    
    //  PROPERTIES  //
    public int                          uses                                    => m_uses;

    // CONSTRUCTION
    private Scroll() { }
    public static void                  SetupFactory                            () { 
        s_resources = new PlunderResource<Scroll, ScrollData>(Factory, ScrollData.RESOURCE_FOLDER); 
        Plunder.AddFactory(typeof(Scroll), typeof(ScrollData), s_resources);
    }
    /// <summary>
    /// Logs and returns null for missing data, data that is not exactly ScrollData, or a save that
    /// is not exactly PlunderSave; a null save starts a new scroll.
    /// </summary>
    private static Scroll               Factory                                 (ScriptableObject data, PlunderSave save) {
        Scroll scroll = null;
        if (data == null) {
            Debug.LogError("Scroll data missing"); return scroll; }
        if (data.GetType() != typeof(ScrollData)) {
            Debug.LogError("Scroll data mismatch: " + data.GetType().Name); return scroll; }
        if (save != null && save.GetType() != typeof(PlunderSave)) {
            Debug.LogError("Scroll save mismatch: " + save.GetType().Name); return scroll; }
        scroll = new Scroll();
        scroll.InitializeScroll(data as ScrollData, save);
        return scroll;
    }
    /// <summary>
    /// A save restores its stored use count exactly as stored, zero included; without a save the
    /// count starts at the asset's baseUses.
    /// </summary>
    void                                InitializeScroll                        (ScrollData data, PlunderSave save) {
        InitializePlunder(data.name, data.plunder);
        m_data = data;
        if (save != null)
            m_uses = save.uses;
        else
            m_uses = m_data.baseUses; 
    }

    //  PlunderInterface  //
    public override     PlunderSave     GetSave                                 () { 
        // Only the type name, asset name and remaining uses are saved.
        return new PlunderSave() { type = GetType().Name, variant = m_data.name, uses = m_uses };
    }

    //  SlotInterface  //
    public SlotData.Kind                slot                                    => m_data.slot;
    public string                       slotKey                                 => m_data.slotKey;
    public bool                         slotScarce                              => m_data.slotScarce;
    /// <summary>
    /// Cost falls as uses are spent: the base cost plus the refill cost of the uses left. Example:
    /// base cost 10, damageMax 8, damage cost 0.5 and 3 uses give 8*0.5*3 = 12, so 22 in total; at
    /// 0 uses it is 10.
    /// </summary>
    public int                          slotCost                                => 
        m_data.plunder.baseCost + m_data.RefillUseCost(m_uses);
    public Sprite                       slotIcon                                => m_data.slotIcon;
    /// <summary>
    /// Shows the remaining uses, for example "#3".
    /// </summary>
    public string                       slotRate                                => "#" + m_uses;  
    public string                       slotDisplayName                         => m_data.slotDisplayName;  
    public bool                         IsSlotAvailable                         (int level) {
        return m_data.IsSlotAvailable(level); }
    public string                       GetSlotDetail                           (int level, Attributes attributes) {
        // Shows the live cost and the remaining uses against baseUses, with no boost applied.
        SlotDetail detail = new SlotDetail(m_data.plunder, slotCost);
        detail.SetAttack(m_data.assault, null, m_uses, m_data.baseUses);
        detail.SetDamage(m_data.assault.damage, null, m_data.BaseDamage(attributes));
        return detail.text; }
    public List<SlotValueData>          GetSlotValues                           (int level, Attributes attributes) {
        return m_data.GetSlotValues(level, attributes); }

    //  ActionInterface  //
    public bool                         ActionAvailable                         (Character actor, Piece target) { 
        // Beyond an assaultable target within range, at least one use must remain.
        if (target != null && target.assaultable && m_uses > 0) {
            float distance = actor.mapPosition.DistanceTo(target.mapPosition);
            return m_data.assault.AssaultInRange(target, distance);  
        } return false;
    }
    public bool                         UseAction                               (Character actor, Piece target) { 
        if (target == null || target.assaultable == false) {
            Debug.LogError("Scroll target invalid: " + name);
            return false; }
        if (m_uses < 1) {
            Debug.LogError("Scroll has no uses left: " + name);
            return false; }
        // The use is spent before the assault is handed to the actor, so the count is already
        // lowered during HandleAssaultAction.
        m_uses -= 1;
        actor.HandleAssaultAction(target, this); 
        return true;
    }

    public BoostData                    boostData                               => null; 
    public string                       animation                               => m_data.animation;

    //  AssaultInterface  //
    public AssaultSkill                 GetSkillBoost                           (int level) {
        return null; }
    public AssaultData                  GetAssaultData                          (int level) { 
        return m_data.assault; }
    /// <summary>
    /// Completion changes nothing; a scroll runs out only through its use count.
    /// </summary>
    public void                         AssaultComplete                         () { }

    //  Plunder  //
    public override SlotInterface       slotInterface                           => this;
    /// <summary>
    /// The scroll becomes unusable as soon as its count reaches zero.
    /// </summary>
    public override bool                unusable                                => m_uses < 1;
    public override void                AccumulateTraits                        (Attributes traits) { }
    /// <summary>
    /// Accepts only an exact duplicate scroll and keeps the larger use count: this one at 1 use and
    /// the other at 3 becomes 3 and returns true. If the other has equal or fewer uses the result
    /// is false with no log; any other plunder logs a mismatch and returns false.
    /// </summary>
    public override bool                UpgradeCondition                        (Plunder plunder) { 
        if (plunder is Scroll == true && IsExactDuplicate(plunder) == true) {
            Scroll otherScroll = plunder as Scroll;
            if (otherScroll.m_uses > m_uses) {
                m_uses = otherScroll.m_uses;
                return true; }
        } else {
            Debug.LogError("Scroll upgrade mismatch: " + plunder.name); }
        return false; }

    // PRIVATE //
    string                              SlotInterface.name                      => name;
    string                              ActionInterface.name                    => name;
    string                              AssaultInterface.name                   => name;
}

} // namespace Dungeon
