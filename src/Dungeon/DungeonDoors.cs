/*
 * Serializable inspector data that pairs a minimum level with an open sprite and a closed sprite.
 * The fields are set in the Unity inspector and exposed only through get-only properties, so
 * runtime code reads them but cannot reassign them.
 */
using UnityEngine;

namespace Dungeon
{
    [System.Serializable]
    public class DungeonDoors
    {   //--------------------------------------------------
        // Data

        [SerializeField]
        int         m_levelMin;
        [SerializeField]
        Sprite      m_openSprite;
        [SerializeField]
        Sprite      m_closedSprite;

        //--------------------------------------------------
        // Get/Set

        public int levelMin
        {
            get { return m_levelMin; }
        }

        public Sprite openSprite
        {
            get { return m_openSprite; }
        }

        public Sprite closedSprite
        {
            get { return m_closedSprite; }
        }

    }
}
