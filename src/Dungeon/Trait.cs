/*
 * Trait data for characters. TraitTune pairs a trait kind with an integer adjustment and is
 * serialized so lists of it can be edited on assets such as vocation levels. TraitInfo holds the
 * display data for each trait kind: label, colour, icon and a scaled-value flag. LoadInfo builds a
 * static lookup from the Resources folder, and GetInfo reads it.
 */
namespace Dungeon
{
    using QuareVia;
    using System.Collections.Generic;
    using System.Reflection;
    using UnityEngine;
    /// <summary>
    /// Both fields are private with read-only properties, so after construction a tune can be
    /// changed only through serialization.
    /// </summary>
    [System.Serializable]
    public struct TraitTune
    {
        [SerializeField]
        private TraitInfo.Kind m_trait;
        [SerializeField]
        private int m_tune;

        public TraitTune(TraitInfo.Kind trait, int tune)
        {
            m_trait = trait;
            m_tune = tune;
        }

        public TraitInfo.Kind trait { get { return m_trait; } }
        public int tune { get { return m_tune; } }
    }

    public class TraitInfo : ScriptableObject
    {
        public enum Kind
        {
            NONE,
            HEALTH,
            SPEED,
            COMBAT,
            AIM,
            DEFENSE,
            MAGIC,
            DISPEL,
            DAMAGE_HEALTH,
            DAMAGE_MAGIC
        }
        public const string RESOURCE_FOLDER = "Dungeon/Characters/Traits";
        /// <summary>
        /// Keyed by kind. It is not cleared on reload, so a second LoadInfo reports every asset as
        /// a duplicate.
        /// </summary>
        private static Dictionary<TraitInfo.Kind, TraitInfo> s_dataAll = new Dictionary<TraitInfo.Kind, TraitInfo>();
        [SerializeField]
        private TraitInfo.Kind m_kind;
        [SerializeField]
        private string m_label;
        [SerializeField]
        private Color m_color;
        [SerializeField]
        private Sprite m_iconSprite;
        [SerializeField]
        private bool m_scaledValue = false;

        public TraitInfo.Kind kind { get { return m_kind; } }
        public string label { get { return m_label; } }
        public Color color { get { return m_color; } }
        public Sprite iconSprite { get { return m_iconSprite; } }
        public bool scaledValue { get { return m_scaledValue; } }

        /// <summary>
        /// Skips assets of kind NONE, keeps the first asset seen for each kind and logs later ones.
        /// It then logs every kind except NONE that has no asset.
        /// </summary>
        public static void LoadInfo()
        {
            TraitInfo[] loaded = Resources.LoadAll<TraitInfo>(TraitInfo.RESOURCE_FOLDER);
            foreach (TraitInfo info in loaded)
            {
                if (info.kind == TraitInfo.Kind.NONE)
                {
                    Debug.LogError("Trait kind NONE");
                    continue;
                }
                if (!s_dataAll.ContainsKey(info.m_kind))
                {
                    s_dataAll.Add(info.m_kind, info);
                }
                else
                {
                    Debug.LogError("Duplicate info: " + info.m_kind);
                }
            }
            foreach (Kind kind in System.Enum.GetValues(typeof(Kind)))
            {
                if (kind != Kind.NONE && !s_dataAll.ContainsKey(kind))
                {
                    Debug.LogError("Missing info: " + kind);
                }
            }
        }

        /// <summary>
        /// Returns null with a log entry for an unknown kind. NONE always ends up here because it
        /// is never stored.
        /// </summary>
        public static TraitInfo GetInfo(TraitInfo.Kind kind)
        {
            if (s_dataAll.ContainsKey(kind))
            {
                return s_dataAll[kind];
            }
            Debug.LogError("No trait: " + kind);
            return null;
        }
    }
}
