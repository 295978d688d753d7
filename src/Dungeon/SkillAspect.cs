namespace Dungeon
{
    using System;
    using System.Collections.Generic;
    using QuareVia;
    using FunTileCore;
    using UnityEngine;

    /**
        Plunder which grants the player a skill with an integrated Aspect.
     */
    public class SkillAspect : Plunder, ActionInterface, SlotInterface
    {
        private static PlunderResource<SkillAspect, SkillAspectData> s_resources;   ///< Shared resources.

        private SkillAspectData m_data;                                             ///< Data source.
        private int m_uses;                                                         ///< Number of uses remaining.

        private SkillAspect()
            : base()
        {
        }

        /** Setup the data factory, here so we can protect this class constructor. */
        public static void SetupFactory()
        {
            // The resource folder must match SkillAspectData.RESOURCE_FOLDER; SkillAssault uses
            // the same folder.
            s_resources = new PlunderResource<SkillAspect, SkillAspectData>(Factory, SkillAspectData.RESOURCE_FOLDER);
            Plunder.AddFactory(typeof(SkillAspect), typeof(SkillAspectData), s_resources);
        }

        /**
            Factory to create a skill aspect from the data and save.

            @param data The data to use for setup.
            @param save The save or null to use data settings.
         */
        private static SkillAspect Factory(ScriptableObject data, PlunderSave save)
        {
            // Returns null after logging if the data is missing or of the wrong type, or if the
            // save is a subtype of PlunderSave.
            SkillAspect aspect = null;

            if(data == null)
            {
                Debug.LogError("Skill aspect data missing");
            }
            else if(data.GetType() != typeof(SkillAspectData))
            {
                Debug.LogError("Skill aspect data mismatch: " + data.GetType().Name);
            }
            else if(save != null && save.GetType() != typeof(PlunderSave))
            {
                Debug.LogError("Skill aspect save mismatch: " + save.GetType().Name);
            }
            else
            {
                aspect = new SkillAspect();
                aspect.InitializeSkillEffect(data as SkillAspectData);
            }
            return aspect;
        }

        /** Initialize setup from data. */
        private void InitializeSkillEffect(SkillAspectData data)
        {
            InitializePlunder(data.name, data.plunder);
            m_data = data;
            // With baseUses at 0 this stays 0, and uses are never counted down below.
            m_uses = m_data.baseUses;
        }

        /** Save with the type and data name. */
        public override PlunderSave GetSave()
        {
            return new PlunderSave
            {
                type = GetType().Name,
                variant = m_data.name
            };
        }

        /** The slot kind is skill. */
        public SlotData.Kind slot
        {
            get
            {
                return m_data.plunder.slot;
            }
        }

        /** Get the slot key, this is null for plunders. */
        public string slotKey
        {
            get
            {
                return null;
            }
        }

        /** The skill is not scarce. */
        public bool slotScarce
        {

            get
            {
                return false;
            }
        }

        /** The cost of the skill from data. */
        public int slotCost
        {
            get
            {
                return m_data.plunder.baseCost;
            }
        }

        /** The skill ui icon. */
        public Sprite slotIcon
        {

            get
            {
                return m_data.plunder.uiSprite;
            }
        }

        /** Rate shows the user uses left. */
        public string slotRate
        {
            get
            {
                // Unlimited skills show no rate text.
                return m_data.baseUses > 0 ? "#" + m_uses : null;
            }
        }

        /** The iventory display name. */
        public string slotDisplayName
        {
            get
            {
                return m_data.plunder.GetDisplayName(null);
            }
        }

        /**
            Check if the skill is available at the level.

            @param level The level of the character.
            @return Flag indicates the skill exists.
         */
        public bool IsSlotAvailable(int level)
        {
            int skillLevel;
            // GetAspect falls back to the lowest level entry, so the level check here rules out
            // that fallback when the hero is below it.
            return m_data.GetAspect(level, out skillLevel) != null && level >= skillLevel;
        }

        /**
            Return the slot details of this aspect at a level.

            @param level The level.
            @param attributes The attributes to factor in boosts.
            @return The rich text markup.
         */
        public string GetSlotDetail(int level, Attributes attributes)
        {
            int skillLevel;
            AspectInfo skill = m_data.GetAspect(level, out skillLevel);
            SlotDetail adapter = new SlotDetail(m_data.plunder, level, skillLevel, m_uses, m_data.baseUses, m_data.description);
            if(skill != null)
            {
                adapter.SetOngoing("Defense", skill);
            }
            return adapter.text;
        }

        /**
            The slot wrench values for upgrades, empty for this skill.

            @param level The current level.
            @param attributes The attributes to factor in boosts.
            @return The list on values for wrench.
         */
        public List<SlotValueData> GetSlotValues(int level, Attributes attributes)
        {
            return new List<SlotValueData>();
        }

        /** Action item is available when target. */
        public bool ActionAvailable(Character actor, Piece target)
        {
            // check the assault:
            int aspectLevel;
            AspectInfo aspect = m_data.GetAspect(actor.level, out aspectLevel);
            // A skill is available if it has unlimited uses (base below 1) or has uses left.
            return aspect != null && actor.level >= aspectLevel && (m_data.baseUses < 1 || m_uses > 0);
        }

        /**
            Use the action on the target.

            @param actor The character using the action.
            @param target The target (may be null).
         */
        public bool UseAction(Character actor, Piece target)
        {
            if(!(actor is Player))
            {
                Debug.LogError("Skill aspect actor not player: "+ actor.name);
            }
            else if(m_data.baseUses > 0 && m_uses < 1)
            {
                Debug.LogError("Skill aspect has no uses left: " + name);
            }
            else
            {
                // decrease the use count, so we can check what action to use:
                if(m_uses > 0)
                {
                    m_uses--;
                }

                // get the aspect for the use at level:
                int skillLevel;
                // The use is spent before the aspect is looked up, so a null aspect still costs a
                // use and returns false.
                AspectInfo aspect = m_data.GetAspect(actor.level, out skillLevel);

                // setup aspect on player for firing:
                if(aspect != null)
                {
                    actor.HandleAspectAction(aspect, m_data.animation, m_data.audio);
                    return true;
                }
            }
            return false;
        }

        /**
            Get the slot interface for plunders.

            @param The slot interface with additional methods for plunders.
         */
        public override SlotInterface slotInterface
        {
            get
            {
                return this;
            }
        }
        /**
            Base no trait.

            @param traits The traits to accumulate plunder traits into.
         */
        public override void AccumulateTraits(Attributes traits)
        {
        }

        /**
            Interface single source for inner classes.

            @return Skill name.
         */
        string SlotInterface.name
        {
            get
            {
                return name;
            }
        }

        /**
            Interface single source for inner classes.

            @return Skill name.
         */
        string ActionInterface.name
        {
            get
            {
                return name;
            }
        }
    }
}
