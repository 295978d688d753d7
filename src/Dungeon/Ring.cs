/*
 * Implements a wearable ring built on the gadget base, plus its designer asset type. SetupFactory
 * registers a loader for the rings folder with Plunder. The factory delegate builds a Ring from a
 * RingData asset and passes the asset's plunder data, gadget data and any save to the gadget
 * initializer. RingData derives the cost, display name and rate text from the gadget's boost. It
 * gives each ring kind a folio key built from its class name and asset name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    /// <summary>
    /// Every SlotInterface member forwards to RingData, so a ring and its asset report the same
    /// slot values.
    /// </summary>
    public class Ring : Gadget, SlotInterface
    {
        //---------------------------------------------------------------------
        // STATIC DATA
        //---------------------------------------------------------------------
        private static PlunderResource<Ring, RingData> s_resources;

        //---------------------------------------------------------------------
        // MEMBER DATA
        //---------------------------------------------------------------------
        private RingData m_data;

        //---------------------------------------------------------------------
        // CLASS METHODS
        //---------------------------------------------------------------------
        private Ring() 
        { }

        //---------------------------------------------------------------------
        // STATIC METHODS
        //---------------------------------------------------------------------
        public static void SetupFactory()
        {
            // Must run before Plunder.LoadAllData, as with the other item types.
            s_resources = new PlunderResource<Ring, RingData>(
                Factory, RingData.RESOURCE_FOLDER);

            // attach factory to plunder
            AddFactory(typeof(Ring), typeof(RingData), s_resources);
        }

        private static Ring Factory(ScriptableObject data, PlunderSave save)
        {
            Ring ring = null;

            // Same checks as the potion factory: the data must be exactly RingData, and the save
            // must be absent or exactly PlunderSave. Anything else is logged and yields null.
            if (data == null)
            {
                Debug.LogError("Ring data missing");
            }
            else
            if (data.GetType() != typeof(RingData))
            {
                Debug.LogError("Ring data mismatch: " + data.GetType().Name);
            }
            else
            if (save != null && save.GetType() != typeof(PlunderSave))
            {
                Debug.LogError("Ring save mismatch: " + save.GetType().Name);
            }
            else
            {
                ring = new Ring();
                ring.InitializeRing(data as RingData, save);
            }

            return ring;
        }

        //---------------------------------------------------------------------
        // INITIALIZATION METHODS
        //---------------------------------------------------------------------
        private void InitializeRing(RingData data, PlunderSave save)
        {
            // The save goes to the gadget initializer; the asset is stored afterwards for the slot
            // view.
            InitializeGadget(data.name, data.plunder, data.gadget, save);
            m_data = data;
        }

        //---------------------------------------------------------------------
        // PLUNDER METHODS
        //---------------------------------------------------------------------
        public override PlunderSave GetSave()
        {
            // Records only the type and asset name, so uses and the other counters stay 0.
            PlunderSave save = new PlunderSave();

            save.type = GetType().Name;
            save.variant = m_data.name;

            return save;
        }

        //---------------------------------------------------------------------
        // SlotInterface
        //---------------------------------------------------------------------
        public SlotData.Kind slot       { get { return m_data.slot; } }
        public string        slotKey    { get { return m_data.slotKey; } }
        public bool          slotScarce { get { return m_data.slotScarce; } }
        public int           slotCost   { get { return m_data.slotCost; } }
        public Sprite        slotIcon   { get { return m_data.slotIcon; } }
        public string        slotRate   { get { return m_data.slotRate; } }

        public string    slotDisplayName{ get { return m_data.slotDisplayName; } }

        /// <summary>
        /// RingData allows every level, so this always returns true.
        /// </summary>
        public bool IsSlotAvailable(int level)
        {
            return m_data.IsSlotAvailable(level);
        }

        public string GetSlotDetail(int level, Attributes attributes)
        {
            return m_data.GetSlotDetail(level, attributes);
        }

        public List<SlotValueData> GetSlotValues(int level, Attributes attributes)
        {
            return m_data.GetSlotValues(level, attributes);
        }

        //---------------------------------------------------------------------
        // Plunder
        //---------------------------------------------------------------------
        public override SlotInterface slotInterface
        {
            get
            {
                return this;
            }
        }
        string SlotInterface.name { get { return name; } }
    }

    //-------------------------------------------------------------------------
    // RING DATA
    //-------------------------------------------------------------------------
    public class RingData : ScriptableObject, SlotInterface
    {
        //---------------------------------------------------------------------
        // CONSTANTS
        //---------------------------------------------------------------------
        public const string RESOURCE_FOLDER = "Dungeon/Plunders/Rings";

        //---------------------------------------------------------------------
        // DATA FIELDS
        //---------------------------------------------------------------------
        [SerializeField] private PlunderData m_plunder;
        [SerializeField] private GadgetData m_gadget;

        //---------------------------------------------------------------------
        // PROPERTIES
        //---------------------------------------------------------------------
        public PlunderData plunder { get { return m_plunder; } }
        public GadgetData gadget { get { return m_gadget; } }

        //---------------------------------------------------------------------
        // SlotInterface
        //---------------------------------------------------------------------
        public SlotData.Kind slot       { get { return m_plunder.slot; } }
        /// <summary>
        /// The asset class name, a colon and the asset name, i.e. "RingData:" plus the name;
        /// PlunderFolioSave stores it.
        /// </summary>
        public string        slotKey    { get { return GetType().Name + ":" + name; } }
        public bool          slotScarce { get { return m_plunder.scarce; } }
        /// <summary>
        /// Boosted cost from PlunderData.GetBoostCost; with no boost it is the base cost.
        /// </summary>
        public int           slotCost   { get { return m_plunder.GetBoostCost(m_gadget.boost); } }
        public Sprite        slotIcon   { get { return m_plunder.uiSprite; } }
        /// <summary>
        /// Shows "+" and the bonus, e.g. "+2", or an empty string without a boost.
        /// </summary>
        public string        slotRate   { get { return m_gadget.boost != null ? "+" + m_gadget.boost.bonus : string.Empty; } }

        /// <summary>
        /// A null boost gives the plain name; otherwise the bonus, prefix and suffix are added.
        /// </summary>
        public string    slotDisplayName{ get { return m_plunder.GetDisplayName(m_gadget.boost); } }

        public bool IsSlotAvailable(int level)
        {
            return true;
        }

        public string GetSlotDetail(int level, Attributes attributes)
        {
            // SlotDetail is built from the plunder data and boost, then its gadget and resistance
            // lines are added.
            SlotDetail slotDetail = new SlotDetail(m_plunder, m_gadget.boost);

            slotDetail.SetGadget(m_gadget, 0);
            slotDetail.SetResistance(m_gadget.boost);

            return slotDetail.text;
        }

        public List<SlotValueData> GetSlotValues(int level, Attributes attributes)
        {
            // Rings report no slot values; each call returns a new empty list.
            return new List<SlotValueData>();
        }
        /// <summary>
        /// Exposes the asset name for the interface.
        /// </summary>
        string SlotInterface.name { get { return name; } }
    }
}
