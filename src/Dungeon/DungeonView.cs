/*
 * Draws one dungeon button on the map: star rating, level range and an open or closed sprite, and
 * reports clicks to the select handler with the stored needLevel and data. Initialize must run
 * before OnButton so the handler and data are set.
 */
using QuareVia;
using UnityEngine;
using UnityEngine.UI;

namespace Dungeon
{
    public class DungeonView : MonoBehaviour
    {
        [SerializeField]
        private Image       m_dungeon;
        [SerializeField]
        private Image       m_star1;
        [SerializeField]
        private Image       m_star2;
        [SerializeField]
        private Image       m_star3;
        [SerializeField]
        private Text        m_levels;
        [SerializeField]
        private InputButton m_input;

        private int                         m_needLevel;
        private DungeonData                 m_selectData;
        private DungeonModel.SelectHandler  m_selectHandler;

        public void Initialize(int needLevel, int stars, DungeonData selectData, DungeonModel.SelectHandler selectHandler)
        {
            m_needLevel = needLevel;
            m_selectData = selectData;
            m_selectHandler = selectHandler;

            // With any stars all three images show, lit in order, e.g. 2 stars gives on, on, off;
            // with zero stars all three are hidden.
            if (stars > 0)
            {
                m_star1.sprite = (stars > 0 ? Master.instance.mapStarOnSprite : Master.instance.mapStarOffSprite);
                m_star1.enabled = true;
                m_star2.sprite = (stars > 1 ? Master.instance.mapStarOnSprite : Master.instance.mapStarOffSprite);
                m_star2.enabled = true;
                m_star3.sprite = (stars > 2 ? Master.instance.mapStarOnSprite : Master.instance.mapStarOffSprite);
                m_star3.enabled = true;
            }
            else
            {
                m_star1.enabled = false;
                m_star2.enabled = false;
                m_star3.enabled = false;
            }
            // Example: levelMin 5 and levelMax 8 shows "5-8".
            m_levels.text = selectData.levelMin + "-" + selectData.levelMax;
            // ColorBlock is a struct, so the edited copy must be assigned back to the button below
            // to take effect.
            ColorBlock colors = m_input.uiButton.colors;

            if (needLevel < 0)
            {
                m_dungeon.sprite = Master.instance.GetDungeonOpenSprite(selectData.levelMin);
                colors.normalColor = Color.white;
                colors.highlightedColor = Color.white;
            }
            else
            {
                m_dungeon.sprite = Master.instance.GetDungeonClosedSprite(selectData.levelMin);
                colors.normalColor = colors.disabledColor;
                colors.highlightedColor = colors.disabledColor;
            }
            m_input.uiButton.colors = colors;
        }

        public void OnButton()
        {
            if (m_dungeon == null)
            {
                Debug.LogError("DungeonView data missing");
            }
            else if (m_selectHandler == null)
            {
                Debug.LogError("DungeonView has no delegate");
            }
            else
            {
                m_selectHandler(m_needLevel, m_selectData);
            }
        }
    }
}
