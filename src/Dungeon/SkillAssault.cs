namespace Dungeon
{
    using QuareVia;
    using FunTileCore;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /**
        Plunder which grants the player a skill with an integrated Assault.
     */
    public class SkillAssault : Plunder, AssaultInterface, ActionInterface, SlotInterface
    {
        private static PlunderResource<SkillAssault, SkillAssaultData> s_resources; ///< Shared resources.

        /* Skill Assault */
        private SkillAssaultData m_data;                                            ///< Data source.
        private int m_uses;                                                         ///< Number of uses remaining.

        private SkillAssault()
            : base()
        {
        }

        /** Setup the data factory. */
        public static void SetupFactory()
        {
            // This shares the skill folder with SkillAspect; the data type tells the two factories
            // apart.
            s_resources = new PlunderResource<SkillAssault, SkillAssaultData>(Factory, SkillAssaultData.RESOURCE_FOLDER);
            Plunder.AddFactory(typeof(SkillAssault), typeof(SkillAssaultData), s_resources);
        }

        /**
            Factory to create a skill assault from the data and save.

            @param data The data to use for setup.
            @param save The save or null to use data settings.
         */
        private static SkillAssault Factory(ScriptableObject data, PlunderSave save)
        {
            SkillAssault assault = null;

            if(data == null)
            {
                Debug.LogError("Skill assault data missing");
            }
            else if(data.GetType() != typeof(SkillAssaultData))
            {
                Debug.LogError("Skill assault data mismatch: " + data.GetType().Name);
            }
            else if(save != null && save.GetType() != typeof(PlunderSave))
            {
                Debug.LogError("Skill assault save mismatch: " + save.GetType().Name);
            }
            else
            {
                assault = new SkillAssault();
                assault.InitializeSkillAssault(data as SkillAssaultData);
            }
            return assault;
        }

        /** Initialize setup from data. */
        private void InitializeSkillAssault(SkillAssaultData data)
        {
            InitializePlunder(data.name, data.plunder);
            m_data = data;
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
            Check if the skill is available by any level.

            @param level The level of the character.
            @return Flag indicates the skill exists.
         */
        public bool IsSlotAvailable(int level)
        {
            // Unlike SkillAspect, this uses GetAssaultData, which gives null below the lowest
            // entry's level.
            return GetAssaultData(level) != null;
        }

        /**
            Return the slot details of this assault at a level.

            @param level The level.
            @param attributes The attributes to factor in boosts.
            @return The rich text markup.
         */
        public string GetSlotDetail(int level, Attributes attributes)
        {
            int skillLevel;
            AssaultData skillAssault = m_data.GetAssault(level, out skillLevel);
            SlotDetail adapter = new SlotDetail(m_data.plunder, level, skillLevel, m_uses, m_data.baseUses, m_data.description);
            if(skillAssault != null)
            {
                // The attack is shown at the skill level found, which may be above the hero's
                // level when the lowest entry is used as a fallback.
                adapter.SetAttack(skillAssault, null, 0, 0);
                adapter.SetDamage(skillAssault.damage, boostData, BaseDamage(skillAssault, attributes));
            }
            return adapter.text;
        }

        /**
            The slot wrench values for upgrades.

            @param level The current level.
            @param attributes The attributes to factor in boosts.
            @return The list on values for wrench.
         */
        public List<SlotValueData> GetSlotValues(int level, Attributes attributes)
        {
            int skillLevel;
            AssaultData skillAssault = m_data.GetAssault(level, out skillLevel);
            if(skillAssault != null)
            {
                return skillAssault.damage.GetDamageValues(boostData, BaseDamage(skillAssault, attributes));
            }
            return new List<SlotValueData>();
        }

        /** Action item is available when target. */
        public bool ActionAvailable(Character actor, Piece target)
        {
            if(!(actor is Player))
            {
                Debug.LogError("Skill assault actor not player: "+ actor.name);
            }
            else if(target != null && target.assaultable)
            {
                // check the assault:
                AssaultData assault = GetAssaultData(actor.level);
                // The hero must be at least at the assault's level, and a limited skill needs a
                // use left. The range check uses map distance.
                if(assault != null && (m_data.baseUses < 1 || m_uses > 0))
                {
                    float distance = actor.mapPosition.DistanceTo(target.mapPosition);
                    return assault.AssaultInRange(target, distance);
                }
            }
            return false;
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
                Debug.LogError("Skill assault actor not player: "+ actor.name);
            }
            else if(target == null || !target.assaultable)
            {
                Debug.LogError("Skill assault target invalid: " + name);
            }
            else if(m_data.baseUses > 0 && m_uses < 1)
            {
                Debug.LogError("Skill assault has no uses left: " + name);
            }
            else
            {
                // decrease the use count, so we can check what action to use:
                if(m_uses > 0)
                {
                    m_uses--;
                }
                actor.HandleAssaultAction(target, this);
                return true;
            }
            return false;
        }

        /** Boost data references for assault damage boosting. */
        public BoostData boostData
        {
            get
            {
                return null;
            }
        }

        /** The animation for assault. */
        public string animation
        {
            get
            {
                return m_data.animation;
            }
        }

        /**
            Get the boost supported by this assault for the level of the actor.

            @return The boost or null.
         */
        public AssaultSkill GetSkillBoost(int level)
        {
            return null;
        }

        /**
            Given the level, find the assault data.

            @return The assault data or null if not found.
         */
        public AssaultData GetAssaultData(int level)
        {
            int assaultLevel;
            AssaultData assault = m_data.GetAssault(level, out assaultLevel);
            // Drops the low-level fallback from GetAssault; for an empty list the level is -1 and
            // the result is null.
            return assaultLevel <= level ? assault : null;
        }

        /** The assault is complete. */
        public void AssaultComplete()
        {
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
            Base damage at a given level.

            @param skillAssault The assault.
            @param attributes The attributes to check for damage traits.
            @return The base damage.
         */
        private int BaseDamage(AssaultData skillAssault, Attributes attributes)
        {
            // With no attributes, the base damage is 0.
            if(attributes == null)
            {
                return 0;
            }

            // simple assaults use base melee damage while special ones use skills for variants:
            if(skillAssault.attack == TraitInfo.Kind.MAGIC)
            {
                return attributes.GetTrait(TraitInfo.Kind.DAMAGE_MAGIC);
            }
            return attributes.GetTrait(TraitInfo.Kind.DAMAGE_HEALTH);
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

        /**
            Interface single source for inner classes.

            @return Skill name.
         */
        string AssaultInterface.name
        {
            get
            {
                return name;
            }
        }

    }
}
