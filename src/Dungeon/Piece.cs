/*
 * Base for every map object. Each piece owns a pooled container placed at its map position, with a
 * "Render" child that holds its visuals, and tracks its membership in three static lists. s_pieces
 * holds every registered piece and drives UpdateAll; s_showPieces holds pieces inside the current
 * show rectangle, refreshed by PieceUpdate; s_activePieces holds pieces shown on the map at least
 * once. Destruction takes two steps: QueueDestruction, then ReadyDestruction. After both,
 * UpdateAll releases the piece once its PieceUpdate returns false.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using QuareVia;
using FunTileCore;

namespace Dungeon {
    public abstract class Piece : Thing {
        static private List<Piece> s_pieces = new List<Piece>();
        static private List<Piece> s_showPieces = new List<Piece>();
        static private List<Piece> s_activePieces = new List<Piece>();

        /// <summary>
        /// Tile coordinates. The container is placed at (x, y, 0) from them.
        /// </summary>
        protected Int2 m_mapPos = Int2.ZERO;

        private ContainerCache m_container = null;
        private ContainerCache m_renderParent = null;

        /// <summary>
        /// Each of these flags mirrors membership in one static list: m_shown for s_showPieces and
        /// m_activated for s_activePieces. m_pieceAdded (below) does the same for s_pieces, so adds
        /// and removes happen once.
        /// </summary>
        private bool m_shown = false;
        private bool m_activated = false;
        private bool m_visibleOnMap = false;
        private bool m_pieceAdded = false;
        private bool m_destroyQueued = false;
		private bool m_destroyReady = false;

        protected Piece() {

        }

        virtual public bool visibleOnMap {
            get { return m_visibleOnMap; }
        }
        virtual public bool targetable {
            get { return false; }
        }
        virtual public float targetRadius {
            get { return 0f; }
        }
        virtual public Int2 targetPos {
            get { return Int2.ZERO; }
        }
        virtual public Color targetColor {
            get { return Color.green; }
        }
        virtual public bool assaultable {
            get { return false; }
        }

        virtual public bool attacker {
            get { return false; }
        }
        static public List<Piece> shownPieces {
            get { return s_showPieces; }
        }
        static public List<Piece> activePieces {
            get { return s_activePieces; }
        }
        /// <summary>
        /// True from InitializePiece until Release clears the container.
        /// </summary>
        public bool initialized {
            get { return m_container != null; }
        }
        public Int2 mapPosition {
            get { return m_mapPos; }
        }
        virtual public bool isUpdating {
            get { return false; }
        }
        public bool destroyQueued {
            get { return m_destroyQueued; }
        }
        public bool destroyReady {
            get { return m_destroyReady; }
        }

        /// <summary>
        /// By default this toggles the render child's active state. Subclasses may override it to
        /// stay visible whatever is written.
        /// </summary>
        virtual protected bool render {
            get { return m_renderParent.active; }
            set { m_renderParent.active = value; }
        }
        protected ContainerCache container {
            get { return m_container; }
        }
        protected ContainerCache renderParent {
            get { return m_renderParent; }
        }
        protected bool shown {
            get { return m_shown; }
        }
        protected bool activated {
            get { return m_activated; }
        }

        /// <summary>
        /// The container is a root-level pooled object named after the piece. renderParent is a
        /// child at local origin, so hiding the render child leaves the container and its position
        /// untouched.
        /// </summary>
        protected void InitializePiece(string name, Int2 pos) {
            InitializeThing(name);
            m_mapPos = pos;
            m_container = ContainerCache.ContainerPool.TakeFrom(name, null);
            m_container.Set(m_mapPos.ToVector3(0f), Vector3.zero, Vector3.one, BoolActive.ACTIVE);
            m_renderParent = ContainerCache.ContainerPool.TakeFrom("Render", m_container);
            m_renderParent.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
        }
        /// <summary>
        /// Releases the render child before its parent container.
        /// </summary>
        protected override void Release() {
            m_renderParent.Release();
            m_renderParent = null;
            m_container.Release();
            m_container = null;
            base.Release();
        }
        protected override void ListAdd() {
            if (!m_pieceAdded) {
                s_pieces.Add(this);
                m_pieceAdded = true;
                base.ListAdd();
            }
        }
        /// <summary>
        /// Also leaves the shown and active lists, so no static list keeps a removed piece.
        /// </summary>
        protected override void ListRemove() {
            if(m_pieceAdded) {
                base.ListRemove();
                s_pieces.Remove(this);
                if (m_shown) {
                    s_showPieces.Remove(this);
                    m_shown = false;
                }
                if (m_activated) {
                    s_activePieces.Remove(this);
                    m_activated = false;
                }
                m_pieceAdded = false;
            }
        }
        /// <summary>
        /// Walks s_pieces by index and skips the player. updating counts pieces whose PieceUpdate
        /// returned true, and destroyed counts pieces released here.
        /// </summary>
        static public void UpdateAll(Piece player, Int2 activeMin, Int2 activeMax, out int updating, out int destroyed) {
            updating = 0;
            destroyed = 0;
            int cnt = 0;
            while(cnt < s_pieces.Count) {
                Piece piece = s_pieces[cnt];
                if(piece == player) { //Player always has priority.
					cnt++;
					continue;
				}
                if (piece.PieceUpdate(activeMin, activeMax)) {
                    updating++;
                    cnt++;
                } else if(piece.m_destroyQueued == true && piece.m_destroyReady == true) {
					// The index is not advanced after a release. This relies on Release taking the
					// piece out of s_pieces so the next piece shifts into this slot; otherwise the
					// loop would visit the released piece again.
					piece.Release();
					destroyed++;
				} else {
					cnt++;
				}
            }
        }

        /// <summary>
        /// Moves the piece to a new tile and reparents its container, resetting local rotation and
        /// scale.
        /// </summary>
        virtual public void SetParent(Int2 pos, ContainerCache parent) {
            m_mapPos = pos;
            m_container.parent = parent;
            m_container.Set(m_mapPos.ToVector3(0f), Vector3.zero, Vector3.one, BoolActive.ACTIVE);
        }
        virtual public bool InitializeUpdate(Character target) {
            return false;
        }
        /// <summary>
        /// Inclusive rectangle test. For example, with min (0,0) and max (10,10), a piece at (10,5)
        /// is shown and one at (11,5) is hidden. Returning false means the base piece is not
        /// updating.
        /// </summary>
        virtual public bool PieceUpdate(Int2 showMin, Int2 showMax) {
            bool show = m_mapPos.x >= showMin.x && m_mapPos.x <= showMax.x && m_mapPos.y >= showMin.y && m_mapPos.y <= showMax.y;
            SetShown(show);
            return false;
        }
        
        virtual public void DisableTarget() {

        }
        virtual public bool EnableTarget() {
            return false;
        }
        virtual public bool IsUsable(Int2 userPos) {
            Debug.LogError(name + " defaults to not usable");
            return false;
        }

        virtual public void HandleAssaultAction(Piece target, AssaultInterface assault) {
            Debug.LogWarning("Unhandled assault on: " + name);
        }
        virtual public void HandleUsedAction() {
            Debug.LogWarning("Unhandled use of: " + name);
        }

        public void SetFollowCamera(CameraFollow follow) {
            if(follow != null) {
                follow.target = container.self.transform;
                follow.ForceUpdate();
            } else {
                Debug.LogError("Follow camera null");
            }
        }
        /// <summary>
        /// A piece joins s_activePieces and starts rendering the first time it is shown, and it
        /// stays there; before that, HIDE is ignored. After activation, only a real change in
        /// m_visibleOnMap calls MapVisibilityChanged, so repeated SHOW or HIDE calls do not repeat
        /// it.
        /// </summary>
        virtual public void SetMapVisibility(BoolVisible visible) {
            if(visible == BoolVisible.SHOW && !m_activated) {
                s_activePieces.Add(this);
                m_activated = true;
                render = true;
            } else if(!m_activated) {
                return;
            }
            bool oldVis = m_visibleOnMap;
            m_visibleOnMap = visible == BoolVisible.SHOW;
            if(!oldVis && m_visibleOnMap) {
                MapVisibilityChanged(BoolVisible.SHOW);
            } else if(oldVis && !m_visibleOnMap) {
                MapVisibilityChanged(BoolVisible.HIDE);
            }
        }
        /// <summary>
        /// render is set to show on every call, even when list membership does not change.
        /// </summary>
        virtual protected void SetShown(bool show) {
            if (show) {
                if (!m_shown) {
                    s_showPieces.Add(this);
                    m_shown = true;
                }
            } else {
                if (m_shown) {
                    s_showPieces.Remove(this);
                    m_shown = false;
                }
            }
            render = show;
        }
        virtual protected void MapVisibilityChanged(BoolVisible visible) {

        }
        /// <summary>
        /// Returns true only for the first call on a piece that is not yet ready. Repeated calls
        /// log and return false.
        /// </summary>
        virtual protected bool QueueDestruction() {
			if (m_destroyReady) {
				Debug.LogError("QueueDestruction piece already set to destruct");
			} else if (m_destroyQueued) {
				Debug.LogWarning("QueueDestruction piece already queued to destruct");
			} else {
				m_destroyQueued = true;
				return true;
			}
			return false;
        }
		/// <summary>
		/// Sets the ready flag only from the queued state. Subclass PieceUpdate methods call this
		/// once their own work is done.
		/// </summary>
		virtual protected void ReadyDestruction() {
			if (m_destroyReady) {
				Debug.LogError("ReadyDestruction piece already set to destruct");
			} else if(!m_destroyQueued) {
				Debug.LogWarning("ReadyDestruction piece not queued to destruct");
			} else {
				m_destroyReady = true;
			}
		}

        public abstract string displayName { get; }
    }
}
