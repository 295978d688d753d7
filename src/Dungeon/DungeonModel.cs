/*
 * Decides whether one dungeon on the map can be entered and hands the result to its view. A
 * needLevel of -1 means open; any other value means locked and is passed on to the select handler.
 */
using QuareVia;
using UnityEngine;
using UnityEngine.UI;

namespace Dungeon
{
    public class DungeonModel : MonoBehaviour
    {
        public delegate void SelectHandler(int needLevel, DungeonData data);

        [SerializeField]
        private DungeonView m_view;
        [SerializeField]
        private DungeonData m_dungeon;

        public string   dungeonLocation { get { return m_dungeon.name; } }
        public int      dungeonLevel    { get { return m_dungeon.levelMin; } }

        public void Initialize(int level, bool academyComplete, SelectHandler selectHandler, ref bool zeroStars)
        {
            int achievedStars = Master.instance.GetDungeonStars(m_dungeon.name);

            int needLevel = -1;
            // Before the academy is complete, level is ignored and zero-star dungeons unlock one
            // at a time: the ref flag is shared across successive calls, so the first zero-star
            // dungeon stays open and every later one gets needLevel 0. Example: stars 3, 0, 0
            // gives -1, -1, 0.
            if (!academyComplete)
            {
                if (achievedStars < 1)
                {
                    if (zeroStars)
                    {
                        needLevel = 0;
                    }
                }
                zeroStars |= achievedStars < 1;
            }
            else if (level < m_dungeon.levelMin)
            {
                needLevel = m_dungeon.levelMin;
            }
            m_view.Initialize(needLevel, achievedStars, m_dungeon, selectHandler);
        }
    }
}
