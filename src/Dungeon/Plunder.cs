/*
 * Defines the common base for every collectable item, plus a static registry that builds items by
 * type name, by data asset or from a save record. Each concrete item type registers a factory
 * through AddFactory, keyed by its own class name and by its data asset's class name. LoadAllData
 * then asks every registered factory to load its assets. GetByName, GetByData and GetBySave can
 * resolve anything only after both steps. Subclasses supply the slot view, save record and trait
 * contribution, while PlunderData holds the designer-set name, icon, scarcity and cost and derives
 * boosted names and costs.
 */
using System.Collections.Generic;
using QuareVia;
using UnityEngine;

namespace Dungeon
{
    public abstract class Plunder
    {
        // member data
        private string m_name;
        /// <summary>
        /// Shared asset data read by uiSprite. It is set only through InitializePlunder, which the
        /// subclass initializers call.
        /// </summary>
        private PlunderData m_data;

        // abstract properties
        public abstract SlotInterface slotInterface { get; }

        // virtual properties
        public string name { get { return m_name; } }
        public virtual Sprite uiSprite { get { return m_data.uiSprite; } }
        public virtual bool unusable   { get { return false; } }

        //---------------------------------------------------------------------
        // ABSTRACT METHODS
        //---------------------------------------------------------------------
        public abstract PlunderSave GetSave();
        /// <summary>
        /// Adds this item's effect to the given attribute set; Potion's version adds nothing.
        /// </summary>
        public abstract void AccumulateTraits(Attributes traits);

        //---------------------------------------------------------------------
        // STATIC DATA FIELDS
        //---------------------------------------------------------------------
        private static List<PlunderFactory> s_factories = new List<PlunderFactory>();
        /// <summary>
        /// Keyed by the item's class name, which is also the type string stored in saves and passed
        /// to GetByName.
        /// </summary>
        private static Dictionary<string, PlunderFactory> s_factoryByType = new Dictionary<string, PlunderFactory>();
        /// <summary>
        /// Keyed by the data asset's exact runtime class name, so a subclass of a registered data
        /// type is not found.
        /// </summary>
        private static Dictionary<string, PlunderFactory> s_factoryByData = new Dictionary<string, PlunderFactory>();

        //---------------------------------------------------------------------
        // PROTECTED FACTORY SETUP METHODS
        //---------------------------------------------------------------------
        protected static void AddFactory(System.Type type, System.Type dataType, PlunderFactory factory)
        {
            // Null or duplicate registrations are logged and dropped. The three collections change
            // together only in the final branch, so they stay in step.
            if (type == null)
            {
                Debug.LogError("Plunder factory type null");
            }
            else
            if (dataType == null)
            {
                Debug.LogError("Plunder factory data type null: " + type.Name);
            }
            else
            if (factory == null)
            {
                Debug.LogError("Plunder factory null: " + type.Name);
            }
            else
            if (s_factoryByType.ContainsKey(type.Name))
            {
                Debug.LogError("Plunder factory type exists: " + type.Name);
            }
            else
            if (s_factoryByData.ContainsKey(dataType.Name))
            {
                Debug.LogError("Plunder factory data type exists: " + dataType.Name);
            }
            else
            {                
                s_factories.Add(factory);
                s_factoryByType.Add(type.Name, factory);
                s_factoryByData.Add(dataType.Name, factory);
            }
        }

        //---------------------------------------------------------------------
        // PROTECTED INITIALISATION METHODS
        //---------------------------------------------------------------------
        protected void InitializePlunder(string name, PlunderData data)
        {
            // A null name falls back to the literal "Plunder".
            m_name = name != null ? name : "Plunder";
            m_data = data;
        }

        //---------------------------------------------------------------------
        // STATIC METHODS
        //---------------------------------------------------------------------
        public static void LoadAllData() 
        {
            // AddFactory must have run first, for example through each item type's SetupFactory;
            // with nothing registered this only logs.
            if (s_factoryByType.Count > 0)
            {
                foreach (PlunderFactory factory in s_factories)
                {
                    factory.LoadData();
                }
            }
            else
            {
                Debug.LogError("Plunder factories empty");
            }
        }

        /// <summary>
        /// The type is a class name such as "Potion"; the variant is the data asset name, passed on
        /// to that factory.
        /// </summary>
        public static Plunder GetByName(string type, string variant)
        {
            if (string.IsNullOrEmpty(type))
            {
                Debug.LogError("Plunder get type empty");
            }
            else
            if (!s_factoryByType.ContainsKey(type))
            {
                Debug.LogError("Plunder get type missing: " + type);
            }
            else
            {
                return s_factoryByType[type].GetByName(variant);
            }
            return null;
        }

        public static Plunder GetByData(ScriptableObject data)
        {
            if (data == null)
            {
                Debug.LogError("Plunder get data missing");
            }
            else
            if (!s_factoryByData.ContainsKey(data.GetType().Name))
            {
                Debug.LogError("Plunder get data type missing: " + data.GetType().Name);
            }
            else
            {
                // Dispatches on the data's runtime type name, and the matching factory receives
                // the asset itself.
                return s_factoryByData[data.GetType().Name].GetByData(data);
            }
            return null;
        }

        public static Plunder GetBySave(PlunderSave save)
        {
            if (save == null)
            {
                Debug.LogError("Plunder get save missing");
            }
            else 
            if (!s_factoryByType.ContainsKey(save.type))
            {
                Debug.LogError("Plunder get save type missing: " + save.type);
            }
            else
            {
                // The chosen factory checks again that save.type matches its own type and that the
                // variant was loaded.
                return s_factoryByType[save.type].GetBySave(save);
            }
            return null;
        }

        //---------------------------------------------------------------------
        // CHARACTER METHODS
        //---------------------------------------------------------------------
        public SpriteCache CreateSprite(ContainerCache parent)
        {
            Sprite sprite = uiSprite;
            if (sprite != null)
            {
                // Takes a pooled sprite keyed by the sprite's name under the parent and places it
                // on the drop layer and order. With no sprite the method returns null.
                SpriteCache cache = SpriteCache.SpritePool.TakeFrom(sprite.name, parent);
                cache.Set(sprite, SpriteTile.Tile.defaultMaterial, Color.white, Drop.DROP_LAYER, Drop.DROP_PLUNDER_ORDER);
                return cache;
            }
            return null;
        }

        /// <summary>
        /// A duplicate needs the same runtime type and the same name; Potion overrides this to
        /// match any potion.
        /// </summary>
        public virtual bool IsExactDuplicate(Plunder plunder)
        {
            return 
                plunder != null && 
                plunder.GetType() == GetType() &&
                plunder.name == name;
        }

        /// <summary>
        /// Base items never count as an upgrade of another.
        /// </summary>
        public virtual bool UpgradeCondition(Plunder plunder)
        {
            return false;
        }
    }

    //-------------------------------------------------------------------------
    // PLUNDER DATA BASE
    //-------------------------------------------------------------------------
    [System.Serializable]
    public class PlunderData
    {
        //---------------------------------------------------------------------
        // CONSTANTS
        //---------------------------------------------------------------------
        public const string RESOURCE_ROOT = "Dungeon/Plunders/";

        //---------------------------------------------------------------------
        // DATA FIELDS
        //---------------------------------------------------------------------
        [Header("Plunder")]
        [SerializeField]
        private SlotData.Kind m_slot;

        /// <summary>
        /// Scarce items are left out of LevelPlunder's common tables.
        /// </summary>
        [SerializeField]
        private bool m_scarce;

        [SerializeField]
        private string m_displayName;

        [SerializeField]
        private Sprite m_uiSprite;

        /// <summary>
        /// Starting cost before boosts. GetBoostCost multiplies it once per bonus point.
        /// </summary>
        [SerializeField]
        private int m_baseCost;

        //---------------------------------------------------------------------
        // PROPERTIES
        //---------------------------------------------------------------------
        public SlotData.Kind slot        { get { return m_slot; } }
        public bool          scarce      { get { return m_scarce; } }
        public Sprite        uiSprite    { get { return m_uiSprite; } }
        public int           baseCost    { get { return m_baseCost; } }

        //---------------------------------------------------------------------
        // CLASS METHODS
        //---------------------------------------------------------------------
        public string GetDisplayName(BoostData boost = null)
        {
            // Example: bonus 2, prefix "Fine", name "Ring" and suffix "of Ash" give "+2 Fine Ring
            // of Ash". An empty prefix or suffix still leaves its separating space.
            if (boost == null)
            {
                return m_displayName;
            }
            else
            {
                return 
                    "+" + boost.bonus +
                    " " + boost.displayPrefix +
                    " " + m_displayName +
                    " " + boost.displaySuffix;
            }
        }

        /// <summary>
        /// Cost grows geometrically, as base times scale to the power of the bonus. With base 10,
        /// scale 3 and bonus 2 the loop gives 10, 30, 90. A null boost, or a bonus of 0 or less,
        /// returns the base cost.
        /// </summary>
        public int GetBoostCost(BoostData boost)
        {
            int cost = m_baseCost;

            if (boost != null)
            {
                // Read from the global Master only when a boost is present.
                int scale = Master.instance.boostCostScale;
                for (int count = 0; count < boost.bonus; ++count)
                {
                    cost *= scale;
                }
            }

            return cost;
        }
    }
}
