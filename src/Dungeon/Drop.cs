/*
 * Places a plunder item on a free floor tile near a requested position and keeps every placed drop
 * in a list and a tile lookup. CreateInstance first makes the shared "Drops" parent container if
 * it is missing. DropPlunder then asks FindDropPosition for a tile and builds, initializes and
 * registers a new Drop there. Pickup finds a drop by tile for the caller. After a caller queues
 * moves and then release, PieceUpdate slides the drop through the queued points and marks it ready
 * for destruction when none remain, so Piece.UpdateAll can release it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using QuareVia;
using FunTileCore;

namespace Dungeon {
	public class Drop : Piece {
		/// <summary>
		/// Tells the position search what is being placed. Only a search for content other than
		/// PLUNDER may reuse an existing drop that holds no plunder.
		/// </summary>
		private enum Content {
			TREASURE,
			PLUNDER
		}
		/// <summary>
		/// Result of the position search. NONE means nothing fits, POSITION means freePos was set
		/// to an empty tile, and DROP means treasureDrop was set to an existing drop.
		/// </summary>
		private enum Found {
			NONE,
			POSITION,
			DROP
		}

        public const string DROP_LAYER = "Drop";
        public const int DROP_EFFECT_ORDER = 1;
        public const int DROP_PLUNDER_ORDER = 2;
        public const string DROP_TRAIL_LAYER = "Top";
        public const int DROP_TRAIL_ORDER = 10;

        /// <summary>
        /// Shared parent for every drop's container. It is created by the first CreateInstance and
        /// forgotten by DestroyInstances, so the next CreateInstance makes a new one.
        /// </summary>
        static private ContainerCache s_dropContainer = null;

        private Plunder m_plunder = null;

        private EffectAnim m_plunderEffect = null;
        private SpriteCache m_plunderSprite = null;
        /// <summary>
        /// Target positions queued by QueueMove and consumed front first by PieceUpdate. The list
        /// stays null until the first QueueMove, which also records the start position from the map
        /// position.
        /// </summary>
        private List<Vector3> m_moves = null;
        private float m_moveTime = 0f;
        private Vector3 m_moveStartPos = Vector3.zero;
        
        /// <summary>
        /// Guards ListAdd and ListRemove so this drop enters and leaves the static registries only
        /// once.
        /// </summary>
        private bool m_dropAdded = false;
        
        protected Drop() {

        }

        /// <summary>
        /// Neighbour offsets tried around the requested tile: the four straight directions first,
        /// then the diagonals. The search starts at a random entry and wraps, so the visiting order
        /// is a rotation of this list.
        /// </summary>
        static private Int2[] s_searchPattern = new Int2[] {
            Int2.UP,
            Int2.DOWN,
            Int2.LEFT,
            Int2.RIGHT,
            Int2.UP_LEFT,
            Int2.DOWN_RIGHT,
            Int2.UP_RIGHT,
            Int2.DOWN_LEFT
        };

        /// <summary>
        /// All registered drops. DestroyInstances walks this list to release them.
        /// </summary>
        static private List<Drop> s_drops = new List<Drop>();
        /// <summary>
        /// Tile lookup keyed by mapPosition at ListAdd time, so each tile holds at most one
        /// registered drop.
        /// </summary>
        static private Dictionary<Int2, Drop> s_dropPositions = new Dictionary<Int2, Drop>();
        
        public Plunder plunder {
            get { return m_plunder; }
        }
        
        /// <summary>
        /// Returns true only when a drop was placed. A null plunder places nothing and returns
        /// false, but the shared container is still created first.
        /// </summary>
        static public bool CreateInstance(Int2 pos, Plunder plunder) {
            if (s_dropContainer == null) {
                s_dropContainer = ContainerCache.ContainerPool.TakeFrom("Drops", null);
                s_dropContainer.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
            }
            if(plunder != null) {
                return DropPlunder(pos, plunder);
            }
            return false;
        }
        static public void DestroyInstances() {
            // Walks backwards so the indices stay valid if Release takes the drop out of s_drops.
            for (int i = s_drops.Count - 1; i >= 0; i--) {
                s_drops[i].Release();
            }
            s_dropContainer = null;
        }

        /// <summary>
        /// Returns the drop on pos only if it holds plunder, and first tells the scene to refresh
        /// that plunder. An empty tile or an empty drop yields null. The drop stays registered
        /// either way.
        /// </summary>
        static public Drop Pickup(Int2 pos) {
            if (s_dropPositions.ContainsKey(pos)) {
                Drop drop = s_dropPositions[pos];
                if(drop != null && drop.plunder != null) {
                    GameScene.instance.RefreshPlunder(drop.plunder);
                    return drop;
                }
            }
            return null;
        }

        /// <summary>
        /// Always searches as PLUNDER, so only an empty tile is accepted. Any other outcome logs a
        /// warning and returns false.
        /// </summary>
        static private bool DropPlunder(Int2 pos, Plunder plunder) {
            Int2 freePos = Int2.ZERO;
            Drop treasureDrop = null;
            Found found = FindDropPosition(pos, Content.PLUNDER, ref freePos, ref treasureDrop);
            if (found == Found.POSITION) {
                Drop drop = new Drop();
                drop.InitializeDrop(freePos, plunder);
                drop.ListAdd();
                return true;
            } else {
                Debug.LogWarning("Could not drop plunder: " + plunder.name);
                return false;
            }
        }

        /// <summary>
        /// Tries the requested tile first unless the player stands on it, then the eight
        /// neighbours, again skipping the player's tile. A tile qualifies when it has zero
        /// colliders and either holds no drop (POSITION) or, for non-plunder content, holds a drop
        /// without plunder (DROP). For example, with start 5 the neighbours are tried in index
        /// order 5, 6, 7, 0, 1, 2, 3, 4.
        /// </summary>
        static private Found FindDropPosition(Int2 pos, Content content, ref Int2 freePos, ref Drop treasureDrop) {
            Int2 playerPos = GameScene.instance.player.mapPosition;
            //Find and validate the first available location to drop plunder.
            if (pos != playerPos) {
                Found found = CheckDropPosition(pos, content, ref freePos, ref treasureDrop);
                if (found != Found.NONE) {
                    return found;
                }
            }
            int count = s_searchPattern.Length;
            // The integer form of Random.Range excludes its upper bound, so start falls in 0..7.
            int start = UnityEngine.Random.Range(0, count);
            int index = start;
            do {
                Int2 check = pos + s_searchPattern[index];
                if (check != playerPos) {
                    if (SpriteTile.Tile.GetColliders(check) == 0) {
                        if (!s_dropPositions.ContainsKey(check)) {
                            freePos = check;
                            return Found.POSITION;
                        } else {
                            Drop drop = s_dropPositions[check];
                            if (drop.plunder == null && content != Content.PLUNDER) {
                                treasureDrop = drop;
                                return Found.DROP;
                            }
                        }
                    }
                }
                // Wraps back to the first offset. The loop stops after visiting each offset once,
                // when index returns to start.
                if (++index >= count) {
                    index = 0;
                }
            } while (index != start);
            return Found.NONE;            
        }
        /// <summary>
        /// Applies the same tile test as the neighbour loop to pos alone. The caller has already
        /// excluded the player's tile.
        /// </summary>
        static private Found CheckDropPosition(Int2 pos, Content content, ref Int2 freePos, ref Drop treasureDrop) {
            if (SpriteTile.Tile.GetColliders(pos) == 0) {
                if (!s_dropPositions.ContainsKey(pos)) {
                    freePos = pos;
                    return Found.POSITION;
                } else {
                    Drop drop = s_dropPositions[pos];
                    if (drop.plunder == null && content != Content.PLUNDER) {
                        treasureDrop = drop;
                        return Found.DROP;
                    }
                }
            }
            return Found.NONE;            
        }

        /// <summary>
        /// Names the drop after its tile, for example "Drop&lt;3, 7&gt;". The effect and plunder
        /// sprite hang under renderParent, so Piece's show and hide toggles them with the drop. The
        /// container goes under the shared drops container, which CreateInstance makes beforehand.
        /// </summary>
        protected void InitializeDrop(Int2 pos, Plunder plunder) {
            InitializePiece("Drop<" + pos.x + ", " + pos.y + ">", pos);
            m_plunder = plunder;
            if (m_plunder != null) {
                m_plunderEffect = EffectAnim.Create(QuareVia.Int2.ZERO, GameScene.instance.dropEffect, DROP_LAYER, DROP_EFFECT_ORDER, renderParent.self.transform);
                m_plunderSprite = m_plunder.CreateSprite(renderParent);
                if (m_plunderSprite != null) {
                    m_plunderSprite.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
                } else {
                    Debug.LogError("Drop plunder sprite null: " + m_plunder.name);
                }
                GameScene.instance.RefreshPlunder(m_plunder);
            }
            container.parent = s_dropContainer;
        }
        /// <summary>
        /// The effect goes back through EffectAnim.Release. The plunder sprite is only dereferenced
        /// here; base.Release then releases the render parent it was created under.
        /// </summary>
        protected override void Release() {
            m_plunder = null;
            if (m_plunderEffect != null) {
                EffectAnim.Release(ref m_plunderEffect);
            }
            m_plunderSprite = null;
            base.Release();
        }
        protected override void ListAdd() {
            if (!m_dropAdded) {
                // Dictionary.Add throws if the tile already has a drop, so callers must pass a
                // position that FindDropPosition reported as free.
                s_dropPositions.Add(mapPosition, this);
                s_drops.Add(this);
                m_dropAdded = true;
                base.ListAdd();
            }
        }
        /// <summary>
        /// Removes the lookup entry by the current mapPosition. The drop must keep the same
        /// position while registered, or the entry added in ListAdd stays behind.
        /// </summary>
        protected override void ListRemove() {
            if (m_dropAdded) {
                base.ListRemove();
                s_drops.Remove(this);
                s_dropPositions.Remove(mapPosition);
                m_dropAdded = false;
            }
        }

        public override string displayName {
            get { return m_plunder.slotInterface.slotDisplayName; }
        }

        public override bool InitializeUpdate(Character target) {
            return false;
        }
        /// <summary>
        /// The base call updates the shown state first. A drop sits still until destruction is
        /// queued. After that it returns true while moves remain, which counts as updating and
        /// keeps UpdateAll from releasing it. Once the list is empty it marks itself ready, so
        /// UpdateAll releases it in that same pass.
        /// </summary>
        public override bool PieceUpdate(Int2 showMin, Int2 showMax) {
			base.PieceUpdate(showMin, showMax);
			if (!destroyQueued) {
				return false;
			}
            if (m_moves.Count > 0) {
                // A factor of 4 makes each leg take a quarter second. Vector3.Lerp clamps t to 1,
                // so pos lands exactly on the target and the equality test below succeeds. For
                // example, at 60 fps t grows by about 0.067 per frame and reaches 1 after 15
                // frames.
                m_moveTime += Time.deltaTime * 4f;
                Vector3 pos = Vector3.Lerp(m_moveStartPos, m_moves[0], m_moveTime);
                container.position = pos;
                if(pos == m_moves[0]) {
                    m_moves.RemoveAt(0);
                    // The next leg starts from the point just reached, with its time reset. After
                    // the final point the list is empty, and the next update goes to
                    // ReadyDestruction.
                    if(m_moves.Count > 0) {
                        m_moveTime = 0f;
                        m_moveStartPos = pos;
                    }
                }
                return true;
            } else {
                ReadyDestruction();
                return false;
            }
        }

        /// <summary>
        /// Only the first call switches the effect and sprite to the "Top" layer for the trail;
        /// later calls just append. It uses the effect and sprite made in InitializeDrop, which
        /// exist only for a drop created with plunder.
        /// </summary>
        public void QueueMove(Vector3 pos) {
            if(m_moves == null) {
                m_moves = new List<Vector3>();
                m_moveTime = 0f;
                m_moveStartPos = new Vector3(mapPosition.x, mapPosition.y, 0f);
                m_plunderEffect.SetOrder(DROP_TRAIL_LAYER, 0);
                m_plunderSprite.layer = DROP_TRAIL_LAYER;
                m_plunderSprite.order = DROP_TRAIL_ORDER;
            }
            m_moves.Add(pos);
        }

        /// <summary>
        /// Only queues destruction. The queued moves and the final ready flag are handled by
        /// PieceUpdate.
        /// </summary>
        public void QueueRelease() {
            QueueDestruction();
        }
    }
}
