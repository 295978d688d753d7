/*
 * Builds a key item that is a plunder with no saved state and no traits. SetupFactory must run
 * before keys can be made, because it creates s_resources from Factory and the specials folder and
 * registers it with Plunder. Factory checks the asset, then InitializePlunder takes the asset's
 * name and plunder data. The key's slot face is fixed: no slot kind, no cost, no icon, available
 * at every level, and a detail text built from a constant label.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon {
/****************************************
 * KEY
 ****************************************/
public class Key : Plunder, SlotInterface {

    //  RESOURCE  //
    static PlunderResource<Key, KeyData>
                                        s_resources;

    // CONSTRUCTION
    private Key() { }
    /// <summary>
    /// Creates s_resources first, then hands it to Plunder.AddFactory together with the Key and
    /// KeyData types; a second call replaces the stored resource.
    /// </summary>
    public static void                  SetupFactory                            () { 
        s_resources = new PlunderResource<Key, KeyData>(Factory, KeyData.RESOURCE_FOLDER); 
        Plunder.AddFactory(typeof(Key), typeof(KeyData), s_resources);
    }
    /// <summary>
    /// Logs and returns null when data is null, when its runtime type is not exactly KeyData (a
    /// subclass is rejected too), or when any save is supplied at all.
    /// </summary>
    private static Key                  Factory                                 (ScriptableObject data, PlunderSave save) {
        Key key = null;
        if (data == null) {
            Debug.LogError("Key data missing"); return key; }
        if (data.GetType() != typeof(KeyData)) {
            Debug.LogError("Key data mismatch: " + data.GetType().Name); return key; }
        if (save != null) {
            Debug.LogError("Key save unexpected: " + save.GetType().Name); return key; }
        key = new Key();
        key.InitializeKey(data as KeyData);
        return key;
    }
    void                                  InitializeKey                           (KeyData data) {
        InitializePlunder(data.name, data.plunder);
    }

    //  PlunderInterface  //
    public override     PlunderSave     GetSave                                 () { 
        // Logs an error and returns null on every call, which matches Factory refusing any save.
        Debug.LogError("Key save unavailble"); 
        return null;
    }

    //  SlotInterface  //
    public SlotData.Kind                slot                                    => SlotData.Kind.NONE;
    public string                       slotKey                                 => null;
    public bool                         slotScarce                              => false;
    public int                          slotCost                                => 0;
    public Sprite                       slotIcon                                => null;
    public string                       slotRate                                => string.Empty;  
    public string                       slotDisplayName                         => "Dungeon Key"; 
    /// <summary>
    /// Keys are offered at every level, the detail is the constant label wrapped by SlotDetail, and
    /// no slot values are listed.
    /// </summary>
    public bool                         IsSlotAvailable                         (int level) {
        return true; }
    public string                       GetSlotDetail                           (int level, Attributes attributes) {
        return new SlotDetail("Dungeon Key").text; }
    public List<SlotValueData>          GetSlotValues                           (int level, Attributes attributes) {
        return new List<SlotValueData>(); }

    //  Plunder  //
    public override SlotInterface       slotInterface                           => this;
    public override void                AccumulateTraits                        (Attributes traits) { }

    // PRIVATE //
    string                              SlotInterface.name                      => name;
}

} // namespace Dungeon
