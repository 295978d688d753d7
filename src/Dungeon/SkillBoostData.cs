/*
 * Asset for one skill boost: its plunder data, description, base use count and a list of boosts
 * each tagged with a level. GetBoost chooses the boost for a given level.
 */
namespace Dungeon
{
    using QuareVia;
    using System.Collections.Generic;
    using UnityEngine;
    public class SkillBoostData : ScriptableObject
    {
        public const string RESOURCE_FOLDER = "Dungeon/Plunders/Skills";
        [SerializeField]
        private PlunderData m_plunder;
        [TextAreaAttribute(2, 5), Header("Skill"), SerializeField]
        private string m_description;
        [SerializeField]
        private List<AssaultSkill> m_boosts;
        [SerializeField]
        private int m_baseUses;

        public SkillBoostData() { }
        public PlunderData plunder { get { return m_plunder; } }
        public string description { get { return m_description; } }
        public int baseUses { get { return m_baseUses; } }

        /// <summary>
        /// Returns the highest boost at or below level, or else the lowest boost, with its level in
        /// skillLevel. Example with boosts at 2, 5 and 8: level 6 gives the level-5 boost; level 1
        /// gives the level-2 boost with skillLevel 2. Callers compare skillLevel with level to
        /// detect the locked case. When levels are equal, the earlier entry wins. An empty list
        /// gives null and -1.
        /// </summary>
        public AssaultSkill GetBoost(int level, out int skillLevel)
        {
            AssaultSkill lowest = null;
            int lowestLevel = -1;
            AssaultSkill highest = null;
            skillLevel = -1;
            foreach (AssaultSkill boost in m_boosts)
            {
                if (lowest == null || boost.level < lowestLevel)
                {
                    lowest = boost;
                    lowestLevel = boost.level;
                }
                if (level >= boost.level && skillLevel < boost.level)
                {
                    highest = boost;
                    skillLevel = boost.level;
                }
            }

            if (highest == null)
            {
                highest = lowest;
                skillLevel = lowestLevel;
            }
            return highest;
        }
    }
}
