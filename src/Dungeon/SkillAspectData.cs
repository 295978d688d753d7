namespace Dungeon
{
    using System.Collections.Generic;
    using UnityEngine;

    /** Aspect skill levels to support both active and passive states. */
    [System.Serializable]
    public struct SkillAspectLevel
    {
        [SerializeField]
        private int m_level;                                ///< The level required.

        [SerializeField]
        private AspectInfo m_aspect;                        ///< The aspect associated with this skill level.

        /** The level required for the aspect. */
        public int level
        {
            get
            {
                return m_level;
            }
        }

        /** The aspect for the skill level. */
        public AspectInfo aspect
        {
            get
            {
                return m_aspect;
            }
        }
    }

    /**
        Data for a skill with an associated Aspect.
     */
    public class SkillAspectData : ScriptableObject
    {
        public const string RESOURCE_FOLDER = "Dungeon/Plunders/Skills";    ///< The resource folder.

        [SerializeField]
        private PlunderData m_plunder;                                      ///< Plunder base for sale/equipment.

        [TextArea(2, 5)]
        [Header("Skill")]
        [SerializeField]
        private string m_description;                                       ///< The skill description.

        [SerializeField]
        private AspectInfo m_aspect;                                        ///< The aspect the skill self or proxy.

        [SerializeField]
        private List<SkillAspectLevel> m_aspects;                           ///< The list of aspects.

        [SerializeField]
        private int m_baseUses;                                             ///< The number of allowed uses, can be zero or one for limit.

        [Header("Animation")]
        [SerializeField]
        private string m_animation;                                         ///< The animation id, this is for character look animations.

        [Header("Audio")]
        [SerializeField]
        private string m_audio;                                             ///< The audio id, for character sounds like shouts.

        public SkillAspectData()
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

        /** Get the animation id, this is for character look animations. */
        public string animation
        {
            get
            {
                return m_animation;
            }
        }

        /** Get the audio id, for character sounds like shouts. */
        public string audio
        {
            get
            {
                return m_audio;
            }
        }

        /**
            Get the aspect for the level. Returns base Aspect if not found for low level characters.

            @param level The level to check.
            @param skillLevel The skill level of the skill or -1 if there is none.
         */
        public AspectInfo GetAspect(int level, out int skillLevel)
        {
            AspectInfo result = null;
            int skillBase = -1;
            AspectInfo findSkill = null;
            skillLevel = -1;
            foreach(SkillAspectLevel skill in m_aspects)
            {
                // Keeps track of the lowest level entry as the fallback, whatever order the list
                // is in.
                if(result == null || skill.level < skillBase)
                {
                    result = skill.aspect;
                    skillBase = skill.level;
                }

                // The strict comparison means that when two entries share a level, the first one
                // wins.
                if(level >= skill.level && skillLevel < skill.level)
                {
                    findSkill = skill.aspect;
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
