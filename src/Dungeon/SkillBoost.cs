/*
 * A plunder item whose skill rides on the player's primary weapon. Its own data decides the level
 * at which the boost unlocks and how many uses remain. Assault data, boost data and animation are
 * forwarded from whatever plunder sits in the player's PRIMARY slot. SetupFactory registers
 * Factory with Plunder so saved or configured items can be built. ActionAvailable checks unlock,
 * uses and range. UseAction spends a use and hands the attack to the actor with this object as the
 * assault source.
 */
namespace Dungeon
{
    using QuareVia;
    using System.Collections.Generic;
    using UnityEngine;
    public class SkillBoost : Plunder, AssaultInterface, ActionInterface, SlotInterface
    {
        /// <summary>
        /// Built and registered by SetupFactory, which has to run before Plunder can create skill
        /// boosts.
        /// </summary>
        private static PlunderResource<SkillBoost, SkillBoostData> s_resources;
        private SkillBoostData m_data;
        /// <summary>
        /// Starts at baseUses. A baseUses below 1 means unlimited use: the checks pass and the
        /// counter is never decremented unless positive. GetSave stores no count and Factory reads
        /// no save fields, so a restored boost starts again at baseUses.
        /// </summary>
        private int m_uses;
        private SkillBoost() {}
        public static void SetupFactory()
        {
            s_resources = new PlunderResource<SkillBoost, SkillBoostData>(Factory, SkillBoostData.RESOURCE_FOLDER);
            Plunder.AddFactory(typeof(SkillBoost), typeof(SkillBoostData), s_resources);
        }

        /// <summary>
        /// Returns null after logging when data is missing or the data or save is not exactly the
        /// expected type. Subclasses are rejected. A null save is accepted.
        /// </summary>
        private static SkillBoost Factory(ScriptableObject data, PlunderSave save)
        {
            SkillBoost skill = null;
            if (data == null)
            {
                Debug.LogError("Skill boost data missing");
            }
            else if (data.GetType() != typeof(SkillBoostData))
            {
                Debug.LogError("Skill boost data mismatch: " + data.GetType().Name);
            }
            else if (save != null && save.GetType() != typeof(PlunderSave))
            {
                Debug.LogError("Skill boost save mismatch: " + save.GetType().Name);
            }
            else
            {
                skill = new SkillBoost();
                skill.InitializeSkillBoost(data as SkillBoostData);
            }

            return skill;
        }

        private void InitializeSkillBoost(SkillBoostData data)
        {
            InitializePlunder(data.name, data.plunder);
            m_data = data;
            m_uses = m_data.baseUses;
        }

        public override PlunderSave GetSave()
        {
            PlunderSave save = new PlunderSave();
            save.type = GetType().Name;
            save.variant = m_data.name;
            return save;
        }

        public SlotData.Kind slot { get { return m_data.plunder.slot; } }
        public string slotKey { get { return null; } }
        public bool slotScarce { get { return false; } }
        public int slotCost { get { return m_data.plunder.baseCost; } }
        public Sprite slotIcon { get { return m_data.plunder.uiSprite; } }
        /// <summary>
        /// Shows the remaining count, such as "#3", only for limited boosts. Unlimited ones show no
        /// rate.
        /// </summary>
        public string slotRate { get { return (m_data.baseUses > 0 ? "#" + m_uses : null); } }
        public string slotDisplayName { get { return m_data.plunder.GetDisplayName(null); } }

        public bool IsSlotAvailable(int level)
        {
            return (GetSkillBoost(level) != null);
        }

        public string GetSlotDetail(int level, Attributes attributes)
        {
            int skillLevel;
            // GetBoost falls back to the lowest boost when nothing is unlocked yet, so the detail
            // can describe a locked skill along with its required skillLevel.
            AssaultSkill skill = m_data.GetBoost(level, out skillLevel);
            SlotDetail detail = new SlotDetail(m_data.plunder, level, skillLevel,
                m_uses, m_data.baseUses, m_data.description);
            if (skill != null)
            {
                detail.SetSkill(skill);
            }

            return detail.text;
        }

        public List<SlotValueData> GetSlotValues(int level, Attributes attributes)
        {
            List<SlotValueData> list = new List<SlotValueData>();
            int skillLevel;
            AssaultSkill skill = m_data.GetBoost(level, out skillLevel);
            if (skill != null && skill.attackAspect != null)
            {
                list.Add(new SlotValueData(skill.attackAspect.iconSprite, string.Empty));
            }

            return list;
        }

        public bool ActionAvailable(Character actor, Piece target)
        {
            if (!(actor is Player))
            {
                Debug.LogError("Skill boost actor not player: " + actor.name);
            }
            else if (target != null && target.assaultable)
            {
                // Null unless the boost is unlocked at the actor's level and the player has a
                // primary assault.
                AssaultData data = GetAssaultData(actor.level);
                if (data != null)
                {
                    if (m_data.baseUses < 1 || m_uses > 0)
                    {
                        // The range test is left to the primary weapon's assault data, using the
                        // straight-line distance between actor and target.
                        float distance = actor.mapPosition.DistanceTo(target.mapPosition);
                        return data.AssaultInRange(target, distance);
                    }
                }
            }

            return false;
        }

        public bool UseAction(Character actor, Piece target)
        {
            if (!(actor is Player))
            {
                Debug.LogError("Skill boost actor not player: " + actor.name);
            }
            else if (target == null || !target.assaultable)
            {
                Debug.LogError("Skill boost target invalid: " + name);
            }
            else if (m_data.baseUses > 0 && m_uses < 1)
            {
                Debug.LogError("Skill boost has no uses left: " + name);
            }
            else
            {
                if (m_uses > 0)
                {
                    m_uses--;
                }
                AssaultInterface assault = GetPlayerPrimary(actor as Player);
                if (assault != null)
                {
                    // Passing this makes the actor read boostData, animation and GetAssaultData
                    // from the boost, and each of those forwards to the primary weapon.
                    actor.HandleAssaultAction(target, this);
                    return true;
                }
            }

            return false;
        }

        public BoostData boostData
        {
            get
            {
                // Looks up GameScene's player rather than an actor argument, so the forwarding
                // always follows the current player's primary slot.
                AssaultInterface assault = GetPlayerPrimary(GameScene.instance.player);
                if (assault != null)
                {
                    return assault.boostData;
                }
                return null;
            }
        }

        public string animation
        {
            get
            {
                AssaultInterface assault = GetPlayerPrimary(GameScene.instance.player);
                if (assault != null)
                {
                    return assault.animation;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Filters out the fallback GetBoost gives for locked skills. With boosts at levels 2 and
        /// 5: level 1 gets the level-2 boost with skillLevel 2 &gt; 1, so the result is null. Level
        /// 3 gets the level-2 boost. An empty list gives null with skillLevel -1.
        /// </summary>
        public AssaultSkill GetSkillBoost(int level)
        {
            int skillLevel;
            AssaultSkill skill = m_data.GetBoost(level, out skillLevel);
            return (skillLevel > level ? null : skill);
        }

        public AssaultData GetAssaultData(int level)
        {
            if (GetSkillBoost(level) != null)
            {
                AssaultInterface assault = GetPlayerPrimary(GameScene.instance.player);
                if (assault != null)
                {
                    return assault.GetAssaultData(level);
                }
            }

            return null;
        }

        public void AssaultComplete()
        {
        }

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
        /// Logs and returns null when the player is missing or the PRIMARY selection is not an
        /// AssaultInterface, and a null selection also fails the test. The selection count is not
        /// used.
        /// </summary>
        private AssaultInterface GetPlayerPrimary(Player player)
        {
            if (player != null)
            {
                int selections;
                Plunder plunder = player.inventory.GetSlotSelection(SlotData.Kind.PRIMARY, out selections);
                if (plunder is AssaultInterface)
                {
                    return plunder as AssaultInterface;
                }
                else
                {
                    Debug.LogError("Skill boost primary assault missing");
                }
            }
            else
            {
                Debug.LogError("Skill boost player missing");
            }

            return null;
        }
    }
}
