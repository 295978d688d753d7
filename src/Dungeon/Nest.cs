/*
 * Decor pieces of two styles, rat and spider. While active, a nest spawns a monster on its tile
 * each time it comes into view, unless a monster already stands there. Any hit-point update
 * deactivates a nest and redraws its sprite. Only spider nests can be targeted or assaulted.
 * EnableTarget shows a dim TargetRing when the player is in menu range, and IsUsable brightens it.
 * Every nest registers in a static list and hangs its container under a shared "Nests" container
 * made by InitializeLevel.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DarkTonic.MasterAudio;
using QuareVia;
using QuareVia.UserInterface;
using FunTileCore;

namespace Dungeon {
    public class Nest : Decor {
        public enum Style {
            RAT,
            SPIDER
        }

        private const string NEST_LAYER = "Floor";
        private const int NEST_ORDER = 1;
        /// <summary>
        /// This is 1.5 squared. With squared tile distances it admits the eight neighbouring tiles
        /// (1 for straight, 2 for diagonal) and excludes a tile two steps away (4).
        /// </summary>
        private const double MENU_RANGE_SQUARE = 2.25;

        static private ContainerCache s_nestContainer = null;

        private Style m_style = Style.RAT;
        private SpriteCache m_sprite = null;
        private bool m_active = false;

        private TargetRing m_targetRing = null;
        private bool m_nestAdded = false;

        private Nest() {
        }

        static List<Nest> s_nests = new List<Nest>();

        public override bool targetable {
            get { return m_style == Style.SPIDER; }
        }
        public override Int2 targetPos {
            get { return mapPosition; }
        }
        public override Color targetColor {
            get { return Color.red; }
        }
        public override bool assaultable {
            get { return m_style == Style.SPIDER ? true : false; }
        }

        /// <summary>
        /// Always reports rendered and ignores writes, so Piece.SetShown never hides a nest's
        /// sprites.
        /// </summary>
        protected override bool render {
            get { return true; }
            set { }
        }

        /// <summary>
        /// Creates the shared container if needed. Each position in stacks gets a style picked
        /// 50/50 by Random.Range(0, 2), whose upper bound is excluded.
        /// </summary>
        static public void InitializeLevel() {
            if (s_nestContainer == null) {
                s_nestContainer = ContainerCache.ContainerPool.TakeFrom("Nests", null);
                s_nestContainer.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
            }
            List<Int2> stacks = new List<Int2>();
            foreach (Int2 pos in stacks) {
                Style style = UnityEngine.Random.Range(0, 2) == 0 ? Style.RAT : Style.SPIDER;
                Nest nest = new Nest();
                nest.InitializeNest(pos, style);
                nest.ListAdd();
            }
        }

        /// <summary>
        /// Style and active state are set before SetSprite, because the sprite choice reads both.
        /// The container is then moved under the shared nests container.
        /// </summary>
        private void InitializeNest(Int2 pos, Style style) {
            InitializeDecor("Nest(" + pos.x + "," + pos.y + ")", pos);
            m_style = style;
            m_active = true;
            SetSprite();
            container.parent = s_nestContainer;
        }
        protected override void Release() {
            m_sprite = null;
            DisableTarget();
            base.Release();
        }
        protected override void ListAdd() {
            if (!m_nestAdded) {
                s_nests.Add(this);
                m_nestAdded = true;
                base.ListAdd();
            }
        }
        protected override void ListRemove() {
            if (m_nestAdded) {
                base.ListRemove();
                s_nests.Remove(this);
                m_nestAdded = false;
            }
        }

        /// <summary>
        /// Ignores the points value. Any update switches the nest off and swaps its sprite: a
        /// spider nest changes to the inactive art, while a rat nest keeps the same sprite.
        /// </summary>
        public override void UpdateHitPoints(int points) {
            m_active = false;
            SetSprite();
        }

        public override string displayName {
            get { return "Nest"; }
        }
        /// <summary>
        /// Only a SHOW transition of an active nest spawns a monster. The scan of Monster.monsters
        /// skips spawning when any monster already stands on the nest tile, so coming back into
        /// view does not stack monsters there.
        /// </summary>
        protected override void MapVisibilityChanged(BoolVisible visible) {
            if(visible == BoolVisible.SHOW && m_active == true) {
                List<Monster> monsters = Monster.monsters;
                foreach(Monster monster in monsters) {
                    if(monster.mapPosition == mapPosition) {
                        return;
                    }
                }
                Monster.CreateInstance(new RoleLocation(mapPosition, 0f));
            }
        }

        public override void DisableTarget() {
            if (m_targetRing != null) {
                m_targetRing.Release();
                m_targetRing = null;
            }
        }
        /// <summary>
        /// Fails and removes any ring unless the nest is a spider, still active and within range of
        /// the player. A new ring starts dim and an existing one is dimmed again, so each call
        /// resets the highlight that IsUsable applies.
        /// </summary>
        public override bool EnableTarget() {
            if (m_style != Style.SPIDER || m_active != true|| !InMenuRange(GameScene.instance.player.mapPosition)) {
                DisableTarget();
                return false;
            }
            if (m_targetRing == null) {
                m_targetRing = new TargetRing(targetColor, renderParent);
            } else {
                m_targetRing.SetEnable(false);
            }
            return true;
        }
        /// <summary>
        /// Brightens an existing ring but returns false in both branches. It logs an error when no
        /// ring exists.
        /// </summary>
        public override bool IsUsable(Int2 userPos) {
            if (m_targetRing != null) {
                m_targetRing.SetEnable(true);
                return false;
            }
            Debug.LogError(name + " not interactive");
            return false;
        }

        public bool InMenuRange(Int2 userPos) {
            return userPos.SquareDistanceTo(mapPosition) <= MENU_RANGE_SQUARE;
        }
        
        /// <summary>
        /// Returns the previous pooled sprite before taking a new one under the same name. An
        /// unknown style logs an error and falls back to the rat art.
        /// </summary>
        private void SetSprite() {
            if(m_sprite != null) {
                m_sprite.Release();
            }
            m_sprite = SpriteCache.SpritePool.TakeFrom(name, renderParent);
            Sprite sprite;
            switch(m_style) {
                case Style.RAT:
                    sprite = Master.instance.nestRatSprite;
                    break;
                case Style.SPIDER:
                    sprite = m_active == true ? Master.instance.nestSpiderActiveSprite : Master.instance.nestSpiderInactiveSprite;
                    break;
                default:
                    Debug.LogError(name + " unknown style " + m_style);
                    sprite = Master.instance.nestRatSprite;
                    break;
            }
            m_sprite.Set(sprite, SpriteTile.Tile.defaultMaterial, Color.white, NEST_LAYER, NEST_ORDER);
            m_sprite.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
        }
    }
}
