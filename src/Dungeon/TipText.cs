/*
 * Keeps a scene object that survives scene loads, whose serialized tip list backs a static
 * random-tip lookup. The instance registers itself in Start, and callers get an empty string plus
 * a logged error while it is unregistered or has no tips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dungeon
{
    // Holds the tips shown to the player
    public class TipText : MonoBehaviour
    {
        [SerializeField, Header("Tips")]
        List<string> m_textTips = null;

        static TipText s_instance = null;

        void Start()
        {
            DontDestroyOnLoad(this);
            // A later instance's Start replaces this static reference.
            s_instance = this;
        }

        public static bool initialized { get { return s_instance != null; } }

        public static string GetRandomTip()
        {
            string ret = string.Empty;
            if (!initialized)
                Debug.LogError("TipText not initialized");
            else if (s_instance.m_textTips.Count < 1)
                Debug.LogError("TipText has no tips");
            else
            {
                // The integer Range excludes its maximum, so with 3 tips the index is 0, 1 or 2.
                int index = UnityEngine.Random.Range(0, s_instance.m_textTips.Count);
                ret = s_instance.m_textTips[index];
            }
            return ret;
        }
    }
}
