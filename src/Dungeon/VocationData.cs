/*
 * Character vocations. VocationLevel holds the trait adjustments and equipment granted at one
 * level. VocationData stores a display name, starting equipment and a list of levels indexed from
 * 0 to the player maximum, and registers each asset by name. GetExperienceFromLevel turns a level
 * into an experience threshold. GetLevelFromExperience walks the levels, adding their tunes and
 * equipment until the experience runs out. GetLevelAdjustments describes what a level grants, and
 * InitialEquipmentSave turns the starting equipment into save records.
 */
namespace Dungeon
{
    using QuareVia;
    using System.Collections.Generic;
    using UnityEngine;
    [System.Serializable]
    public class VocationLevel
    {
        [SerializeField]
        private List<TraitTune> m_traitTunes;
        [SerializeField]
        private List<ScriptableObject> m_equipment;

        public VocationLevel() { }
        public List<TraitTune> traitTunes { get { return m_traitTunes; } }
        public List<ScriptableObject> equipment { get { return m_equipment; } }

        /// <summary>
        /// Adds onto the given Attributes, so calling it for several levels accumulates their
        /// adjustments.
        /// </summary>
        public void TuneAttributes(Attributes tune)
        {
            tune.TuneTraits(m_traitTunes);
        }

        /// <summary>
        /// Appends to the caller's list and skips entries Plunder.GetByData cannot resolve.
        /// </summary>
        public void AddEquipment(List<Plunder> equipment)
        {
            foreach (ScriptableObject data in m_equipment)
            {
                Plunder plunder = Plunder.GetByData(data);
                if (plunder != null)
                {
                    equipment.Add(plunder);
                }
            }
        }
    }

    public class VocationData : ScriptableObject
    {
        public const string RESOURCE_FOLDER = "Dungeon/Characters/Vocations";

        [Header("Base"), SerializeField]
        private string m_display;
        [SerializeField]
        private List<ScriptableObject> m_startEquipment;
        [Header("Levels"), SerializeField]
        private List<VocationLevel> m_levels;

        public VocationData() { }
        /// <summary>
        /// Keyed by the asset's name, which is the string GetVocation expects.
        /// </summary>
        private static Dictionary<string, VocationData> s_byName = new Dictionary<string, VocationData>();
        public string display { get { return m_display; } }

        public static void LoadData()
        {
            VocationData[] loaded = Resources.LoadAll<VocationData>(VocationData.RESOURCE_FOLDER);
            foreach (VocationData value in loaded)
            {
                if (!s_byName.ContainsKey(value.name))
                {
                    s_byName.Add(value.name, value);
                }
                else
                {
                    Debug.LogError("Duplicate vocation: " + value.name);
                }
            }
        }

        public static VocationData GetVocation(string name)
        {
            if (s_byName.ContainsKey(name))
            {
                return s_byName[name];
            }
            Debug.LogError("No vocation: " + name);
            return null;
        }

        /// <summary>
        /// Level 1 needs 750, and each later level i adds (i - 1) × 1500. Level 3 is 750 + 1500 +
        /// 3000 = 5250, with next 5250 + 4500 = 9750. Level 0 gives 0 with next 750. At the maximum
        /// level, next is -1, and higher levels are clamped to the maximum.
        /// </summary>
        public static int GetExperienceFromLevel(int level, out int nextExperience)
        {
            if (level > Player.PLAYER_LEVEL_MAX)
            {
                level = Player.PLAYER_LEVEL_MAX;
            }
            int experience = 0;
            for (int i = 1; i <= level; i++)
            {
                if (i == 1)
                {
                    experience += 750;
                }
                else
                {
                    experience += (i - 1) * 1500;
                }
            }

            if (level == 0)
            {
                nextExperience = experience + 750;
            }
            else if (level < Player.PLAYER_LEVEL_MAX)
            {
                nextExperience = experience + level * 1500;
            }
            else
            {
                nextExperience = -1;
            }
            return experience;
        }

        /// <summary>
        /// Replaces the caller's equipment list and clears tune, then applies levels from 0 upward.
        /// For experience 3000 it applies level 0, passes 750, applies level 1, passes 2250,
        /// applies level 2 and stops at 5250, so it returns 2. If m_levels is short the loop ends
        /// on the count, and the result is one past the last level applied.
        /// </summary>
        public int GetLevelFromExperience(int experience, Attributes tune, ref List<Plunder> equipment)
        {
            int level = 0;
            tune.Clear();
            equipment = new List<Plunder>();
            // Only logs. The loop below still limits itself to the entries that exist.
            if (m_levels.Count != Player.PLAYER_LEVEL_MAX + 1)
            {
                Debug.LogError("VocationData level count does not match player maximum + 1: " + m_levels.Count);
            }
            for (; level <= Player.PLAYER_LEVEL_MAX && level < m_levels.Count; level++)
            {
                m_levels[level].TuneAttributes(tune);
                m_levels[level].AddEquipment(equipment);
                int nextExperience;
                int check = GetExperienceFromLevel(level + 1, out nextExperience);
                if (level == Player.PLAYER_LEVEL_MAX || experience < check)
                {
                    break;
                }
            }

            return level;
        }

        /// <summary>
        /// Returns the level's trait increases as text. It also looks through level 0's equipment
        /// for the first skill that, queried at level 0, reports an unlock level equal to level,
        /// and outputs that skill's name, icon and slot. If none matches, the outputs are null and
        /// NONE. For a boost skill with all levels above 0, the query reports its lowest boost
        /// level.
        /// </summary>
        public string GetLevelAdjustments(int level, out string skillName, out Sprite skillIcon, out SlotData.Kind skillSlot)
        {
            SlotDetail detail = new SlotDetail();
            if (level >= 0 && level < m_levels.Count)
            {
                detail.SetTraits("Increases", m_levels[level].traitTunes);
            }
            PlunderData plunderData = null;
            foreach (ScriptableObject data in m_levels[0].equipment)
            {
                if (data is SkillAspectData)
                {
                    SkillAspectData aspectSkill = data as SkillAspectData;
                    int skillLevel;
                    AspectInfo info = aspectSkill.GetAspect(0, out skillLevel);
                    if (info != null && level == skillLevel)
                    {
                        plunderData = aspectSkill.plunder;
                        break;
                    }
                }
                else if (data is SkillAssaultData)
                {
                    SkillAssaultData assaultSkill = data as SkillAssaultData;
                    int skillLevel;
                    AssaultData assault = assaultSkill.GetAssault(0, out skillLevel);
                    if (assault != null && level == skillLevel)
                    {
                        plunderData = assaultSkill.plunder;
                        break;
                    }
                }
                else if (data is SkillBoostData)
                {
                    SkillBoostData boostSkill = data as SkillBoostData;
                    int skillLevel;
                    AssaultSkill boost = boostSkill.GetBoost(0, out skillLevel);
                    if (boost != null && level == skillLevel)
                    {
                        plunderData = boostSkill.plunder;
                        break;
                    }
                }
            }
            if (plunderData != null)
            {
                skillName = plunderData.GetDisplayName(null);
                skillIcon = plunderData.uiSprite;
                skillSlot = plunderData.slot;
            }
            else
            {
                skillName = null;
                skillIcon = null;
                skillSlot = SlotData.Kind.NONE;
            }

            return detail.text;
        }

        /// <summary>
        /// Builds saves from m_startEquipment rather than from level 0's equipment and skips data
        /// that does not resolve. A vocation with no level entries logs and returns an empty list.
        /// </summary>
        public List<PlunderSave> InitialEquipmentSave()
        {
            List<PlunderSave> saves = new List<PlunderSave>();
            if (m_levels.Count > 0)
            {
                List<Plunder> equipment = new List<Plunder>();
                foreach (ScriptableObject data in m_startEquipment)
                {
                    Plunder plunder = Plunder.GetByData(data);
                    if (plunder != null)
                    {
                        equipment.Add(plunder);
                    }
                }
                foreach (Plunder plunder in equipment)
                {
                    saves.Add(plunder.GetSave());
                }
            }
            else
            {
                Debug.LogError("Vocation has no level data: " + name);
            }
            return saves;
        }
    }
}
