namespace Dungeon
{
    using QuareVia;
    using System.Collections.Generic;
    using UnityEngine;

    /** Data level support contains list supports. */
    [System.Serializable]
    public struct SkillAssaultLevel
    {
        [SerializeField]
        private int m_level;                                ///< The level required.

        [SerializeField]
        private AssaultData m_assault;                      ///< The assault.

        /** The level required for the assault. */
        public int level
        {
            get
            {
                return m_level;
            }
        }

        /** The assault for this assault level. */
        public AssaultData assault
        {
            get
            {
                return m_assault;
            }
        }
    }

    /**
        Data for a skill with an associated Assault.
     */
    public class SkillAssaultData : ScriptableObject
    {
        public const string RESOURCE_FOLDER = "Dungeon/Plunders/Skills";    ///< The resource folder.

        [SerializeField]
        private PlunderData m_plunder;                                      ///< Plunder base for sale/equipment.

        [TextArea(2, 5)]
        [SerializeField]
        [Header("Skill")]
        private string m_description;                                       ///< The skill description.

        [SerializeField]
        private List<SkillAssaultLevel> m_assaults;                         ///< The list of assauts.

        [SerializeField]
        private int m_baseUses;                                             ///< The number of allowed uses, can be zero or one for limit.

        [SerializeField]
        [Header("Animation")]
        private string m_animation;                                         ///< The animation id, this is for character look animations.

        public SkillAssaultData()
            : base()
        {
        }

        /** Get the plunder data. */
        public PlunderData plunder
        {
            get
            {
                return m_plunder;
            }
        }

        /** Get the description. */
        public string description
        {
            get
            {
                return m_description;
            }
        }

        /** The base uses. > 0 for limit, 0 for unlimited. */
        public int baseUses
        {
            get
            {
                return m_baseUses;
            }
        }

        /** Get the animation id. */
        public string animation
        {
            get
            {
                return m_animation;
            }
        }

        /**
            Get the assault for the level. Returns base assault if not found for low level characters.

            @param level The level to check.
            @param skillLevel The skill level of the skill or -1 if base/non-level assault.
         */
        public AssaultData GetAssault(int level, out int skillLevel)
        {
            AssaultData result = null;
            int skillBase = -1;
            AssaultData findSkill = null;
            skillLevel = -1;
            foreach(SkillAssaultLevel skill in m_assaults)
            {
                if(result == null || skill.level < skillBase)
                {
                    result = skill.assault;
                    skillBase = skill.level;
                }

                if(level >= skill.level && skillLevel < skill.level)
                {
                    findSkill = skill.assault;
                    skillLevel = skill.level;
                }
            }

            if(findSkill == null)
            {
                findSkill = result;
                skillLevel = skillBase;
            }

            return findSkill;
        }
    }
}
