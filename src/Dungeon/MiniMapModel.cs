/*
 * Minimap popup: Initialize builds a TileMiniMap from a tile stack and shows its sprite at one
 * unit per cell. Initialize must run first, because the cursor setter and SetPosition read the
 * minimap's size.
 */
using UnityEngine;
using UnityEngine.UI;
using FunTileCore;
using QuareVia;

namespace Dungeon
{
    public class MiniMapModel : PopupModel
    {
        [Header("MiniMap")]

        [SerializeField]
        private Image m_mapImage;
        [SerializeField]
        private ScrollRect m_mapScroll;
        [SerializeField]
        private Image m_mapCursor;
        
        private TileMiniMap m_miniMap;

        public TileMiniMap miniMap { get { return m_miniMap; } }
        /// <summary>
        /// Places the cursor at a cell's centre relative to the image centre; on a 64-wide map,
        /// cell x 0 goes to -31.5.
        /// </summary>
        public Int2 miniMapTransform { set { m_mapCursor.rectTransform.localPosition = new Vector3(
            value.x - m_miniMap.width / 2.0f + 0.5f, value.y - m_miniMap.height / 2.0f + 0.5f, 0); } }

        public void Initialize(string heading, TileStack tileStack)
        {
            InitializeHeading(heading, null, PopupModel.Close.YES);
            m_miniMap = new TileMiniMap(tileStack);
            m_mapImage.sprite = m_miniMap.sprite;
            m_mapImage.rectTransform.sizeDelta = new Vector2(m_miniMap.width, m_miniMap.height);
        }

        public void SetPosition(Int2 position)
        {
            // A position at the map centre gives 0.5 on both axes.
            m_mapScroll.horizontalNormalizedPosition = (position.x - m_miniMap.width / 2.0f) / 216.0f + 0.5f;
            m_mapScroll.verticalNormalizedPosition = (position.y - m_miniMap.height / 2.0f) / 276.0f + 0.5f;
        }
    }
}
