/*
 * Implements a stackable healing item that a player drinks to regain a share of hit points, plus
 * the designer asset that describes each potion kind. SetupFactory registers a loader for the
 * potions folder with Plunder. Its delegate builds a Potion from a PotionData asset and an
 * optional save. A live Potion tracks remaining uses, spends one per successful UseAction and
 * absorbs other potions' uses through Add. Its slot view prices the whole stack by the player's
 * level, while PotionData reports base figures and a null slot key, so no folio record is kept.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    public class Potion : Plunder, ActionInterface, SlotInterface
    {
        //---------------------------------------------------------------------
        // CONSTANTS
        //---------------------------------------------------------------------
        public const int USES_MAX = 20;

        //---------------------------------------------------------------------
        // STATIC DATA
        //---------------------------------------------------------------------
        private static PlunderResource<Potion, PotionData> s_resources;

        //---------------------------------------------------------------------
        // MEMBER DATA
        //---------------------------------------------------------------------
        private PotionData m_data;
        /// <summary>
        /// Remaining drinks, starting at the asset's base uses or at the saved count.
        /// </summary>
        private int m_uses;

        //---------------------------------------------------------------------
        // CLASS METHODS
        //---------------------------------------------------------------------
        private Potion() 
        { }

        //---------------------------------------------------------------------
        // PROPERTIES
        //---------------------------------------------------------------------
        public int uses { get { return m_uses; } }

        //---------------------------------------------------------------------
        // STATIC METHODS
        //---------------------------------------------------------------------
        public static void SetupFactory()
        {
            // Must run before Plunder.LoadAllData, so that this loader is registered and receives
            // its assets.
            s_resources = new PlunderResource<Potion, PotionData>(
                Factory, PotionData.RESOURCE_FOLDER);

            // attach factory to plunder
            AddFactory(typeof(Potion), typeof(PotionData), s_resources);
        }

        private static Potion Factory(ScriptableObject data, PlunderSave save)
        {
            Potion potion = null;

            // The data must be exactly PotionData, not a subclass. A save, when given, must be
            // exactly PlunderSave. Failures are logged and yield null.
            if (data == null)
            {
                Debug.LogError("Potion data missing");
            }
            else
            if (data.GetType() != typeof(PotionData))
            {
                Debug.LogError("Potion data mismatch: " + data.GetType().Name);
            }
            else
            if (save != null && save.GetType() != typeof(PlunderSave))
            {
                Debug.LogError("Potion save mismatch: " + save.GetType().Name);
            }
            else
            {
                potion = new Potion();
                potion.InitializePotion(data as PotionData, save);
            }

            return potion;
        }

        //---------------------------------------------------------------------
        // INITIALIZATION METHODS
        //---------------------------------------------------------------------
        private void InitializePotion(PotionData data, PlunderSave save)
        {
            // The asset name becomes the item name and, later, the save's variant.
            InitializePlunder(data.name, data.plunder);
            m_data = data;

            if (save != null)
            {
                // A saved count is used even when it is zero, so an empty potion stays empty after
                // loading.
                m_uses = save.uses;
            }
            else
            {
                m_uses = m_data.baseUses;
            }
        }

        //---------------------------------------------------------------------
        // PLUNDER METHODS
        //---------------------------------------------------------------------
        public override PlunderSave GetSave()
        {
            PlunderSave save = new PlunderSave();

            save.type = GetType().Name;
            // Only type, variant and uses are stored; the asset supplies everything else on
            // reload.
            save.variant = m_data.name;
            save.uses = m_uses;

            return save;
        }

        //---------------------------------------------------------------------
        // SlotInterface
        //---------------------------------------------------------------------
        public SlotData.Kind slot       { get { return m_data.slot; } }
        public string        slotKey    { get { return m_data.slotKey; } }
        public bool          slotScarce { get { return m_data.slotScarce; } }

        public int slotCost
        {
            get
            {
                // The cost is the asset cost times (player level + 1), then times the remaining
                // uses. Example: asset cost 5, level 2 and 3 uses give 5 + 5*2 = 15 per use, 45 in
                // total. With no player save it is 5*3 = 15, and an empty potion costs 0.
                PlayerSave save = Master.instance.GetPlayerSave();
                int cost = m_data.slotCost;
                if (save != null)
                {
                    int level = save.CalculateLevel();
                    cost += m_data.slotCost * level; // extra cost per level!
                }
                return cost * m_uses;
            }
        }

        public Sprite slotIcon          { get { return m_data.slotIcon; } }
        /// <summary>
        /// Shows the remaining uses, e.g. "#3".
        /// </summary>
        public string slotRate          { get { return "#" + m_uses; } }
        public string slotDisplayName   { get { return m_data.slotDisplayName; } }

        public bool IsSlotAvailable(int level)
        {
            return m_data.IsSlotAvailable(level);
        }

        public string GetSlotDetail(int level, Attributes attributes)
        {
            // Uses the passed level rather than the player's, so the per-use cost shown is the
            // asset cost times (level + 1).
            SlotDetail slotDetail = new SlotDetail(m_data.plunder.GetDisplayName(null));

            slotDetail.SetHeal(m_data.healPercent, m_uses, m_data.slotCost * (level + 1));

            return slotDetail.text;
        }

        public List<SlotValueData> GetSlotValues(int level, Attributes attributes)
        {
            return m_data.GetSlotValues(level, attributes);
        }

        //---------------------------------------------------------------------
        // ActionInterface
        //---------------------------------------------------------------------
        public bool ActionAvailable(Character actor, Piece target)
        {
            // Only a player below full hit points, with a use left, can drink.
            return 
                actor   is Player &&
                actor.hitPoints < actor.hitPointsMax && 
                m_uses > 0;
        }

        /// <summary>
        /// Repeats ActionAvailable's checks in the same order. It logs a warning for the first
        /// check that fails and returns false without spending a use.
        /// </summary>
        public bool UseAction(Character actor, Piece target)
        {
            if (!(actor is Player))
            {
                Debug.LogWarning("Potion target not player");
            }
            else
            if (actor.hitPoints >= actor.hitPointsMax)
            {
                Debug.LogWarning("Potion target at max hit points");
            }
            else
            if (m_uses < 1)
            {
                Debug.LogWarning("Potion has no uses left");
            }
            else
            {
                // The use is spent before healing. The heal amount is the asset's percentage,
                // passed with a reason tag.
                m_uses--;

                (actor as Player).HealHitPoints(m_data.healPercent, "DrinkPotion");

                return true;
            }

            return false;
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

        public override void AccumulateTraits(Attributes traits)
        {
        }

        /// <summary>
        /// Any potion matches, whatever its asset, unlike the base check, which also compares
        /// names.
        /// </summary>
        public override bool IsExactDuplicate(Plunder plunder)
        {
            return plunder is Potion;
        }

        /// <summary>
        /// Adds the other potion's remaining uses to this one; the other potion's own count is only
        /// read.
        /// </summary>
        public void Add(Potion potion)
        {
            Add(potion.uses);
        }

        public void Add(int uses)
        {
            // The count changes by the given amount as is, so a negative amount lowers it.
            m_uses += uses;
        }
        /// <summary>
        /// Both interfaces expose the asset name held by the base class.
        /// </summary>
        string SlotInterface.name { get { return name; } }
        string ActionInterface.name { get { return name; } }
    }

    //-------------------------------------------------------------------------
    // POTION DATA
    //-------------------------------------------------------------------------
    public class PotionData : ScriptableObject, SlotInterface
    {
        //---------------------------------------------------------------------
        // CONSTANTS
        //---------------------------------------------------------------------
        public const string RESOURCE_FOLDER = "Dungeon/Plunders/Potions";

        //---------------------------------------------------------------------
        // DATA FIELDS
        //---------------------------------------------------------------------
        [SerializeField] private PlunderData m_plunder;
        /// <summary>
        /// Icon shown as the single slot value.
        /// </summary>
        [SerializeField] [Header("Usage")] private Sprite m_healIcon;
        /// <summary>
        /// Percentage passed to Player.HealHitPoints for each drink.
        /// </summary>
        [SerializeField] private int m_healPercent;
        /// <summary>
        /// The uses a fresh potion starts with, and the count this asset's slot view displays.
        /// </summary>
        [SerializeField] private int m_baseUses;

        //---------------------------------------------------------------------
        // PROPERTIES
        //---------------------------------------------------------------------
        public PlunderData plunder { get { return m_plunder; } }

        public int healPercent  { get { return m_healPercent; } }
        public int baseUses     { get { return m_baseUses; } }

        //---------------------------------------------------------------------
        // SlotInterface
        //---------------------------------------------------------------------
        public SlotData.Kind slot           { get { return m_plunder.slot; } }
        public string        slotKey        { get { return null; } } // don't use folios for potions
        public bool          slotScarce     { get { return m_plunder.scarce; } }
        /// <summary>
        /// Base cost per use, without the level and use multipliers that Potion applies.
        /// </summary>
        public int           slotCost       { get { return m_plunder.baseCost; } }
        public Sprite        slotIcon       { get { return m_plunder.uiSprite; } }
        public string        slotRate       { get { return "#" + m_baseUses; } }
        public string        slotDisplayName{ get { return m_plunder.GetDisplayName(null); } }

        /// <summary>
        /// Every potion kind is offered at any level.
        /// </summary>
        public bool IsSlotAvailable(int level)
        {
            return true;
        }

        public string GetSlotDetail(int level, Attributes attributes)
        {
            SlotDetail slotDetail = new SlotDetail(m_plunder.GetDisplayName(null));

            // The detail text uses the base uses and the base per-use cost.
            slotDetail.SetHeal(m_healPercent, m_baseUses, slotCost);

            return slotDetail.text;
        }

        public List<SlotValueData> GetSlotValues(int level, Attributes attributes)
        {
            var list = new List<SlotValueData>();

            // A single entry: the heal icon with empty text.
            list.Add(new SlotValueData(m_healIcon, string.Empty));

            return list;
        }
        string SlotInterface.name { get { return name; } }
    }
}
