/*
 * Highlight for a targeted piece, drawn as two pooled copies of the target sprite under the
 * piece's render parent: one on the Floor layer at order 1 and one on the Item layer at order
 * 1000. Both take the ring's colour at reduced alpha, and the constructor leaves the ring dimmed.
 */
using UnityEngine;

using QuareVia;
using FunTileCore;

namespace Dungeon {
    public class TargetRing {
        private const string TARGET_LOWER_LAYER = "Floor";
        private const int TARGET_LOWER_ORDER = 1;
        private const string TARGET_UPPER_LAYER = "Item";
        private const int TARGET_UPPER_ORDER = 1000;
        private Color m_color = new Color();
        private SpriteCache m_lowerSprite = null;
        private SpriteCache m_upperSprite = null;

		public TargetRing(Color color, ContainerCache renderParent) {
			m_color = color;
			m_lowerSprite = SpriteCache.SpritePool.TakeFrom("TargetLo", renderParent);
			if (m_lowerSprite != null) {
				m_lowerSprite.Set(Master.instance.targetSprite, SpriteTile.Tile.defaultMaterial, Color.white, TARGET_LOWER_LAYER, TARGET_LOWER_ORDER);
				m_lowerSprite.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
			}
			m_upperSprite = SpriteCache.SpritePool.TakeFrom("TargetHi", renderParent);
			if (m_upperSprite != null) {
				m_upperSprite.Set(Master.instance.targetSprite, SpriteTile.Tile.defaultMaterial, Color.white, TARGET_UPPER_LAYER, TARGET_UPPER_ORDER);
                m_upperSprite.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
            }
            SetEnable(false);
		}
        /// <summary>
        /// Returns both sprites to the pool and nulls the fields, so a second call does nothing.
        /// </summary>
        public void Release() {
            if(m_lowerSprite != null) {
                m_lowerSprite.Release();
                m_lowerSprite = null;
            }
            if(m_upperSprite != null) {
                m_upperSprite.Release();
                m_upperSprite = null;
            }
        }
		/// <summary>
		/// Keeps the RGB passed to the constructor and sets alpha to 0.5 when enabled or 0.25 when
		/// dimmed.
		/// </summary>
		public void SetEnable(bool enable) {
			Color color = m_color;
			color.a = enable ? 0.5f : 0.25f;
			m_lowerSprite.color = color;
			m_upperSprite.color = color;
		}
	}
}
