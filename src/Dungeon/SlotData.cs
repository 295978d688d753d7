/*
 * Defines the equipment slot kinds and one asset per kind that names a default item. LoadData
 * fills a static map from the Resources folder. It skips assets of kind NONE and keeps the first
 * asset when a kind appears twice, then logs every kind left without an asset. GetData reads that
 * map, so it needs LoadData to have run first.
 */
namespace Dungeon
{
    using QuareVia;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    public class SlotData : ScriptableObject
    {
        public enum Kind
        {
            NONE,
            HELMET,
            ARMOR,
            BOOT,
            PRIMARY,
            OFF_HAND,
            RING,
            SKILL_WEAK,
            SKILL_STRONG,
            SCROLL,
            POTION
        }
        public const string RESOURCE_FOLDER = "Dungeon/Characters/Slots";
        /// <summary>
        /// Never cleared, so calling LoadData a second time logs every loaded kind as a duplicate
        /// and leaves the first entries in place.
        /// </summary>
        private static Dictionary<SlotData.Kind, SlotData> s_data = new Dictionary<SlotData.Kind, SlotData>();
        [SerializeField]
        private SlotData.Kind m_kind;
        [SerializeField]
        private ScriptableObject m_defaultItem;
        public SlotData() { }
        public SlotData.Kind kind { get { return m_kind; } }
        public ScriptableObject defaultItem { get { return m_defaultItem; } }

        public static void LoadData()
        {
            SlotData[] loaded = Resources.LoadAll<SlotData>(SlotData.RESOURCE_FOLDER);
            foreach (SlotData data in loaded)
            {
                if (data.kind == Kind.NONE)
                {
                    Debug.LogError("Slot data kind NONE");
                    continue;
                }
                if (!s_data.ContainsKey(data.m_kind))
                {
                    s_data.Add(data.m_kind, data);
                }
                else
                {
                    Debug.LogError("Duplicate slot data: " + data.m_kind);
                }
            }
            // Checks every enum value except NONE, so a new Kind added without a matching asset is
            // reported at load time.
            foreach (Kind kind in Enum.GetValues(typeof(Kind)))
            {
                if (kind != Kind.NONE && !s_data.ContainsKey(kind))
                {
                    Debug.LogError("Missing slot data: " + kind);
                }
            }
        }

        /// <summary>
        /// Returns null and logs for a kind with no asset, including NONE, which is never stored.
        /// </summary>
        public static SlotData GetData(SlotData.Kind kind)
        {
            if (s_data.ContainsKey(kind))
            {
                return s_data[kind];
            }
            Debug.LogError("No slot data: " + kind);
            return null;
        }
    }
}
