/*
 * Groups every item from the configured slot lists into cost-based levels at startup, then hands
 * out a random item for a requested level. Start asks each list for its full catalog and maps each
 * item's cost to a level index through the caps in m_valueCap. It files each item into two tables:
 * one with all items and one without scarce items. The static instance is set only after Start
 * finishes, so GetRandomPlunder logs an error and returns null if called earlier.
 * DontDestroyOnLoad keeps the object across scene loads, so the tables are built once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    public class LevelPlunder : MonoBehaviour
    {
        // parameters
        [SerializeField]
        [Header("Levels")]
        private List<int> m_valueCap;

        /// <summary>
        /// Every entry must be a ScriptableObject that also implements SlotListInterface; anything
        /// else is logged and skipped.
        /// </summary>
        [SerializeField]
        [Header("Plunder")]
        private List<ScriptableObject> m_lists;

        // properties
        private Dictionary<int, List<ScriptableObject>> m_allPlunder = new Dictionary<int, List<ScriptableObject>>();
        /// <summary>
        /// Uses the same level keys as m_allPlunder but holds no scarce items, so a level holding
        /// only scarce items has no key here.
        /// </summary>
        private Dictionary<int, List<ScriptableObject>> m_commonPlunder = new Dictionary<int, List<ScriptableObject>>();
        /// <summary>
        /// Set at the end of Start. If more than one instance runs Start, the last one replaces the
        /// earlier tables.
        /// </summary>
        private static LevelPlunder s_instance;

        //---------------------------------------------------------------------
        // ENUM INCLUDE
        //---------------------------------------------------------------------
        public enum Include
        {
            COMMON, // NOT SCARCE
            SCARCE  // ALL
        }

        //---------------------------------------------------------------------
        // PROPERTIES
        //---------------------------------------------------------------------
        public static bool initialized { get { return s_instance != null; } }

        private void Start()
        {
            DontDestroyOnLoad(this);

            foreach (ScriptableObject list in m_lists)
            {
                if (list is SlotListInterface)
                {
                    SlotListInterface slotList = list as SlotListInterface;
                    List<SlotInterface> listItems = slotList.GetListItems(null);
                    foreach (SlotInterface item in listItems)
                    {
                        ScriptableObject data = item as ScriptableObject;
                        if (data != null)
                        {
                            // Items costing more than the last cap get -1 and are left out of both
                            // tables.
                            int level = LevelFromCost(item.slotCost);
                            if (level >= 0)
                            {
                                AddPlunder(m_allPlunder, level, data);
                                if (!item.slotScarce)
                                {
                                    AddPlunder(m_commonPlunder, level, data);
                                }
                            }
                        }
                        else
                        {
                            Debug.LogError("Level plunder item invalid: " + item.slotDisplayName);
                        }
                    }
                }
                else
                {
                    Debug.LogError("Level plunder list invalid: " + list.name);
                }
            }

            s_instance = this;
        }

        //---------------------------------------------------------------------
        // STATIC METHODS
        //---------------------------------------------------------------------
        public static ScriptableObject GetRandomPlunder(int level, Include include)
        {
            ScriptableObject plunder = null;

            if (!initialized)
            {
                Debug.LogError("Plunder levels not initialized");
            }
            else
            {
                Dictionary<int, List<ScriptableObject>> list =
                    (include == Include.SCARCE) ?
                    s_instance.m_allPlunder :
                    s_instance.m_commonPlunder;

                // A level with no items never gets a key, because AddPlunder creates lists only on
                // demand, so this branch is the usual empty case.
                if (!list.ContainsKey(level))
                {
                    Debug.LogError("Plunder level missing: " + level + "[" + include + "]");
                }
                else if (list[level] == null || list[level].Count < 1)
                {
                    Debug.LogError("Plunder level empty: " + level + "[" + include + "]");
                }
                else
                {
                    // Random.Range with int arguments excludes the upper bound, so each index from
                    // 0 to Count-1 is equally likely. An asset added twice is twice as likely to
                    // be picked.
                    int index = Random.Range(0, list[level].Count);
                    plunder = list[level][index];
                }
            }
            return plunder;
        }

        //---------------------------------------------------------------------
        // CLASS METHODS
        //---------------------------------------------------------------------
        private int LevelFromCost(int cost)
        {
            // Returns the first level whose cap is at least the cost, so caps listed in rising
            // order give contiguous cost bands. Example: with caps 10, 50, 200, a cost of 30 gives
            // level 1, a cost of 10 gives level 0 and a cost of 250 gives -1.
            for (int level = 0; level < m_valueCap.Count; ++level)
            {
                if (cost <= m_valueCap[level])
                {
                    return level;
                }
            }
            return -1;
        }

        private void AddPlunder(Dictionary<int, List<ScriptableObject>> dictionary, int level, ScriptableObject plunder)
        {
            List<ScriptableObject> list;
            // Creates the level's list on first use. Duplicates are not filtered.
            if (dictionary.ContainsKey(level))
            {
                list = dictionary[level];
            }
            else
            {
                list = new List<ScriptableObject>();
                dictionary[level] = list;
            }
            list.Add(plunder);
        }
    }
}
