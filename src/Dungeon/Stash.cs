/*
 * Openable map containers that may each hide one plunder item. When used, a stash opens its tile
 * and drops its plunder in front of it. CreateInstance works out which tile layer at the location
 * already holds the open tile, then builds and registers a stash there. SetPlunder later spreads
 * plunder data over the registered stashes at random. HandleUsedAction swaps in the open tile,
 * plays a sound, hands the plunder to Drop.CreateInstance and queues destruction, which
 * PieceUpdate completes on the next update.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DarkTonic.MasterAudio;
using QuareVia;
using FunTileCore;

namespace Dungeon {
    public class Stash : Decor {
        /// <summary>
        /// This is 1.5 squared, which with squared tile distances admits the eight neighbouring
        /// tiles and excludes tiles two steps away.
        /// </summary>
        private const double MENU_RANGE_SQUARE = 2.25;

        static private ContainerCache s_stashContainer = null;

        private string m_displayName = null;
        private uint m_tileClosed = 0;
        private uint m_tileOpen = 0;
        private string m_audio = null;
        private float m_rotation = 0f;
        private Int2 m_dir = Int2.ZERO;

        private Plunder m_plunder = null;

        /// <summary>
        /// Tile map layer the stash draws into. It is -1 when CreateInstance could not read the
        /// cell.
        /// </summary>
        private int m_tileLayer = -1;

        private TargetRing m_targetRing = null;
        private bool m_stashAdded = false;

        private Stash() {

        }

        static private List<Stash> s_stashes = new List<Stash>();

        static public List<Stash> stashes {
            get { return s_stashes; }
        }
        public override bool targetable {
            get { return true; }
        }
        public override Int2 targetPos {
            get { return mapPosition; }
        }
        public override Color targetColor {
            get { return Color.cyan; }
        }
        
        /// <summary>
        /// Always reports rendered and ignores writes, so the stash tile and ring are never hidden
        /// by Piece.SetShown.
        /// </summary>
        protected override bool render {
            get { return true; }
            set { }
        }
        
        /// <summary>
        /// Reads every layer of the cell. Layer 1 wins over layer 2 when both hold the open tile,
        /// and if neither does, no stash is created. If GetMapCells fails, the stash is still
        /// created with layer -1.
        /// </summary>
        static public void CreateInstance(RoleLocation location, string display, uint tileClosed, uint tileOpen, string audio) {
            if (s_stashContainer == null) {
                s_stashContainer = ContainerCache.ContainerPool.TakeFrom("Stashes", null);
                s_stashContainer.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
            }
            TileMap.Cell[] cells = new TileMap.Cell[SpriteTile.Tile.tileLayer.mapDepth];
            int layer = -1;
            if (SpriteTile.Tile.GetMapCells(location.position.x, location.position.y, ref cells)) {
                if (cells[1].tile == tileOpen) {
                    layer = 1;
                } else if (cells[2].tile == tileOpen) {
                    layer = 2;
                }else {
                    Debug.LogError("Stash on wrong tile: " + location.position + " != " + tileClosed);
                    return;
                }
            }
            Stash stash = new Stash();
            stash.InitializeStash(location, layer, display, tileClosed, tileOpen, audio);
            stash.ListAdd();
        }
        /// <summary>
        /// Releases every drop first, then the stashes from the back, which keeps the indices valid
        /// if Release removes a stash from s_stashes.
        /// </summary>
        static public void DestroyInstances() {
            Drop.DestroyInstances();
            for (int i = s_stashes.Count - 1; i >= 0; i--) {
                s_stashes[i].Release();
            }
            s_stashContainer = null;
        }

        /// <summary>
        /// Draws from a copy so that each stash gets at most one plunder. For example, with 3
        /// stashes and 5 plunders, three stashes get one each and the warning reads "Only placed 3
        /// of 5 plunders". Stashes that are not drawn keep the null plunder set by InitializeStash.
        /// </summary>
        static public void SetPlunder(List<ScriptableObject> plunders) {
            List<Stash> stashes = new List<Stash>();
            foreach(Stash stash in s_stashes) {
                stashes.Add(stash);
            }
            for(int i = 0; i < plunders.Count; i++) {
                if(stashes.Count < 1) {
                    Debug.LogWarning("Only placed " + i + " of " + plunders.Count + " plunders");
                    break;
                }
                int which = UnityEngine.Random.Range(0, stashes.Count);
                Stash stash = stashes[which];
                stashes.RemoveAt(which);
                stash.m_plunder = Plunder.GetByData(plunders[i]);
            }
        }
        
        /// <summary>
        /// m_dir is the neighbouring tile the plunder drops onto: 270 gives LEFT, 180 gives UP and
        /// 90 gives RIGHT. Any other value, such as 45, is normalised to 0 with DOWN, so the tile
        /// rotation and the drop direction agree.
        /// </summary>
        private void InitializeStash(RoleLocation location, int layer, string display, uint tileClosed, uint tileOpen, string audio) {
            InitializeDecor("Stash" + location.position, location.position);
            m_displayName = !string.IsNullOrEmpty(display) ? display : "Stash";
            m_rotation = location.rotation;
            if(m_rotation == 270) {
                m_dir = Int2.LEFT;
            } else if (m_rotation == 180) {
                m_dir = Int2.UP;
            } else if (m_rotation == 90) {
                m_dir = Int2.RIGHT;
            } else {
                m_rotation = 0f;
                m_dir = Int2.DOWN;
            }
            m_tileClosed = tileClosed;
            m_tileOpen = tileOpen;
            m_audio = audio;
            m_tileLayer = layer;
            m_plunder = null;
            // Writes the closed tile into the same layer where the open tile was found.
            SpriteTile.Tile.SetTile(m_mapPos, m_tileLayer, m_tileClosed, m_rotation);
            container.parent = s_stashContainer;
        }
        protected override void Release() {
            DisableTarget();
            base.Release();
        }
        protected override void ListAdd() {
            if (!m_stashAdded) {
                s_stashes.Add(this);
                m_stashAdded = true;
                base.ListAdd();
            }
        }
        protected override void ListRemove() {
            if (m_stashAdded) {
                base.ListRemove();
                s_stashes.Remove(this);
                m_stashAdded = false;
            }
        }
        
        public override string displayName {
            get { return m_displayName; }
        }
        /// <summary>
        /// Once HandleUsedAction has queued destruction, the next update marks the stash ready.
        /// Because this returns false, UpdateAll releases it in that same pass. The open tile
        /// already written to the map stays.
        /// </summary>
        public override bool PieceUpdate(Int2 showMin, Int2 showMax) {
            base.PieceUpdate(showMin, showMax);
            if (!destroyQueued) {
                return false;
            }
            ReadyDestruction();
            return false;
        }
        
        public override void DisableTarget() {
            if (m_targetRing != null) {
                m_targetRing.Release();
                m_targetRing = null;
            }
        }
        /// <summary>
        /// Targeting stops once the stash is opened or the player is out of range. Otherwise the
        /// ring is created dim or dimmed again.
        /// </summary>
        public override bool EnableTarget() {
            if (destroyQueued || !InMenuRange(GameScene.instance.player.mapPosition)) {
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
        /// Brightens the ring and reports the stash usable only when EnableTarget left a ring in
        /// place.
        /// </summary>
        public override bool IsUsable(Int2 userPos) {
            if (m_targetRing != null) {
                m_targetRing.SetEnable(true);
                return true;
            }
            Debug.LogError(name + " not interactive");
            return false;
        }
        /// <summary>
        /// Queueing destruction first makes any later use log an error instead of opening again.
        /// Key plunder plays "KeyDrop" instead of the stash's own sound. If no drop is placed,
        /// because there is no plunder or no free tile, the plunder is cleared, so the tutorial
        /// check receives null.
        /// </summary>
        public override void HandleUsedAction() {
            if (!destroyQueued) {
                QueueDestruction();
                SpriteTile.Tile.SetTile(m_mapPos, m_tileLayer, m_tileOpen, m_rotation);
                if (m_plunder is Key) {
                    MasterAudio.PlaySoundAndForget("KeyDrop");
                } else {
                    MasterAudio.PlaySoundAndForget(m_audio);
                }
                if(!Drop.CreateInstance(mapPosition + m_dir, m_plunder)) {
                    m_plunder = null;
                }
                GameScene.instance.CheckDropTutorials(m_plunder);
                GameScene.instance.PlayerActionTaken();
            } else {
                Debug.LogError(name + " already opened");
            }
        }

        public bool InMenuRange(Int2 userPos) {
            return userPos.SquareDistanceTo(mapPosition) <= MENU_RANGE_SQUARE;
        }
    }
}
