/*
 * Holds two read-only data shapes for attacks: a hit that pairs an aspect with a damage amount,
 * and a skill record with a level, attack tuning, damage multiplier and attack and defense
 * aspects.
 */
using UnityEngine;

namespace Dungeon
{
    /// <summary>
    /// The fields are set only by the constructor, so a hit never changes once made. A default
    /// value holds default(AspectInfo) and zero damage.
    /// </summary>
    public struct AssaultHit
    {
        AspectInfo m_aspect;
        int m_damage;

        public AssaultHit(AspectInfo aspect, int damage)
        {
            m_aspect = aspect;
            m_damage = damage;
        }

        public AspectInfo aspect
        {
            get { return m_aspect; }
        }

        public int damage
        {
            get { return m_damage; }
        }
    }

    /// <summary>
    /// There are no setters, so these values come only from Unity serializing the private fields.
    /// </summary>
    [System.Serializable]
    public class AssaultSkill
    {
        [SerializeField]
        private int m_level;

        [SerializeField]
        private int m_attackTune;

        [SerializeField]
        private int m_damageMultiply;

        [SerializeField]
        private AspectInfo m_attackAspect;

        [SerializeField]
        private AspectInfo m_defenseAspect;
        
        public int level
        {
            get { return m_level; }
        }

        public int attackTune
        {
            get { return m_attackTune; }
        }

        public int damageMultiply
        {
            get { return m_damageMultiply; }
        }

        public AspectInfo attackAspect
        {
            get { return m_attackAspect; }
        }

        public AspectInfo defenseAspect
        {
            get { return m_defenseAspect; }
        }
    }
}
