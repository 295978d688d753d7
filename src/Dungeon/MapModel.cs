/*
 * Drives the dungeon map view: it sizes the map camera from a saved zoom, recomputes the field of
 * view around the player, and picks which visible pieces can be targeted. SetupCamera must run
 * before SetZoom, because it sets the orthographic scale that SetZoom reuses. SetLineOfSight
 * covers the camera's cells with filler overlays and lets FovShadow uncover the cells in sight,
 * marking them on the minimap. It then calls UpdateTargets, which reads the visible-cell set just
 * built. After EnableActivePieces, UpdateActivePieces steps through the active pieces across calls
 * and re-enables player actions when done, while Update pulses the exit key backing and fades the
 * plunder text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SpriteTile;
using FunTileCore;
using QuareVia;

namespace Dungeon
{
    public class MapModel : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key under which SetZoom saves the clamped zoom distance and from which
        /// SetupCamera reads it back.
        /// </summary>
        public const string ZOOM_PREF_KEY = "Zoom";

        [Header("Map")]

        [SerializeField]
        private Camera m_mapCamera;
        [SerializeField]
        private RectTransform m_mapArea;

        [Header("UI")]

        [SerializeField]
        private InputButton m_settings;
        [SerializeField]
        private InputButton m_miniMap;
        [SerializeField]
        private InputButton m_summary;
        [SerializeField]
        private ParticleSystem m_exitWarp;
        [SerializeField]
        private Image m_exitBacking;
        [SerializeField]
        private InputButton m_exit;
        [SerializeField]
        private Text m_targetName;
        [SerializeField]
        private Text m_plunderName;
        [SerializeField]
        private float m_plunderFadeTime;

        /// <summary>
        /// Radius in cells passed to FovShadow, and the zoom used when no zoom has been saved.
        /// </summary>
        [SerializeField]
        private int m_sightDistance = 5;
        [SerializeField]
        private int m_zoomDistanceMin = 4;
        [SerializeField]
        private int m_zoomDistanceMax = 8;
        
        private int m_zoomDistance;
        /// <summary>
        /// Multiplier for the orthographic size: 1 for a wide or square map area, 1/aspect for a
        /// tall one, and 0 until SetupCamera runs.
        /// </summary>
        private float m_orthograhicScale;
        /// <summary>
        /// A cell with any wall or door collider bit set blocks sight.
        /// </summary>
        private ushort m_sightMask = GameScene.WALL_COLLIDER_MASK | GameScene.DOOR_COLLIDER_MASK;

        /// <summary>
        /// SetLineOfSight rebuilds these sets on each pass: cells start in m_blockedPos (never
        /// seen) or m_visitedPos (seen before) and move into m_visiblePos when FovShadow reports
        /// them in sight.
        /// </summary>
        private List<Int2> m_blockedPos = new List<Int2>();
        private Dictionary<Int2, FovShadow.VisibleState> m_visitedPos = new Dictionary<Int2, FovShadow.VisibleState>();
        private Dictionary<Int2, FovShadow.VisibleState> m_visiblePos = new Dictionary<Int2, FovShadow.VisibleState>();

        private bool m_activePieceInit;
        /// <summary>
        /// Index into Piece.activePieces for UpdateActivePieces, where -1 means no pass is running;
        /// m_activePieceInit says whether the piece at the index still needs InitializeUpdate.
        /// </summary>
        private int m_activePieceIndex = -1;

        /// <summary>
        /// Targets from the last UpdateTargets; m_target is the selected one and is held in this
        /// list.
        /// </summary>
        private List<Piece> m_targets = new List<Piece>();
        private bool m_haveAttackers;
        private Piece m_target;

        private bool m_keyAnim;
        private Color m_keyColorOn;
        private Color m_keyColorOff;

        private float m_plunderTime;

        public bool haveAttackers { get { return m_haveAttackers; } }
        public int sightDistance { get { return m_sightDistance; } }
        public int zoomDistance { get { return m_zoomDistance; } }
        public int zoomDistanceMin { get { return m_zoomDistanceMin; } }
        public int zoomDistanceMax { get { return m_zoomDistanceMax; } }

        void Start()
        {
            m_keyColorOn = Color.green;
            // The off colour is the on colour at half strength, so the pulse swings between dark
            // and full green.
            m_keyColorOff = new Color(m_keyColorOn.r / 2, m_keyColorOn.g / 2, m_keyColorOn.b / 2);
            m_keyAnim = false;

            m_plunderName.text = string.Empty;
            m_plunderTime = 0;
        }

        void Update()
        {
            if (m_keyAnim)
            {
                // PingPong over 0.75 s, divided back into 0..1, gives a lerp that rises and falls
                // every 1.5 s; at Time.time 0.375 it is 0.5.
                float lerp = Mathf.PingPong(Time.time, 0.75f) / 0.75f;
                m_exitBacking.color = Color.Lerp(m_keyColorOff, m_keyColorOn, lerp);
            }
            else
            {
                m_exitBacking.color = m_keyColorOn;
            }

            // The plunder text stays opaque until the last quarter of the fade time, then its
            // alpha falls linearly; with a 4 s fade it is solid for 3 s, and at 0.5 s left the
            // alpha is 0.5. Once the timer passes 0, the text is cleared.
            if (m_plunderTime > 0)
            {
                m_plunderTime -= Time.deltaTime;
                if (m_plunderTime < 0)
                {
                    m_plunderTime = 0;
                    m_plunderName.text = string.Empty;
                }
                else if (m_plunderTime <= m_plunderFadeTime * 0.25f)
                {
                    Color color = m_plunderName.color;
                    color.a = m_plunderTime / (m_plunderFadeTime * 0.25f);
                    m_plunderName.color = color;
                }
            }
        }

        public void SetupActions(BoolActive active, Piece target)
        {
            // All four header buttons follow the same active flag; the target label is shown only
            // while a target is given.
            m_settings.targetInteractable = active == BoolActive.ACTIVE;
            m_miniMap.targetInteractable = active == BoolActive.ACTIVE;
            m_summary.targetInteractable = active == BoolActive.ACTIVE;
            m_exit.targetInteractable = active == BoolActive.ACTIVE;

            if (target != null)
            {
                m_targetName.text = target.displayName;
                m_targetName.gameObject.SetActive(true);
            }
            else
            {
                m_targetName.gameObject.SetActive(false);
            }
        }

        public void AnimateKey()
        {
            m_keyAnim = true;
        }

        public void AnimateWarp()
        {
            m_exitWarp.gameObject.SetActive(true);
        }

        public void ShowPlunder(Plunder plunder)
        {
            // Gold and potions show a count, and any other plunder shows its slot display name.
            // Resetting the colour to opaque white undoes an earlier fade, and restarting the
            // timer makes Update fade the text again. A null plunder only logs a warning and
            // leaves the current text.
            if (plunder != null)
            {
                if (plunder is Treasure)
                    m_plunderName.text = "Gold: " + (plunder as Treasure).convertedGold;
                else if (plunder is Potion)
                    m_plunderName.text = "Potion: " + (plunder as Potion).uses;
                else
                    m_plunderName.text = plunder.slotInterface.slotDisplayName;

                m_plunderName.color = Color.white;
                m_plunderTime = m_plunderFadeTime;
            }
            else
            {
                Debug.LogWarning("Show plunder missing");
            }
        }

        public void SetupCamera()
        {
            // Uses the saved zoom, or the sight distance when none is saved, clamped to the zoom
            // range; for example, a saved 12 with a max of 8 gives 8.
            m_zoomDistance = Mathf.Clamp(PlayerPrefs.GetInt(ZOOM_PREF_KEY, m_sightDistance), m_zoomDistanceMin, m_zoomDistanceMax);

            // aspect is the map area's width over its height; adjust is the camera aspect relative
            // to it and sets where the camera viewport starts vertically.
            float aspect = m_mapArea.rect.width / m_mapArea.rect.height;
            float adjust = m_mapCamera.aspect / aspect;
            m_orthograhicScale = aspect < 1 ? 1 / aspect : 1;

            m_mapCamera.rect = new Rect(0, 1 - adjust, 1, 1);
            // The half-height covers the zoom distance plus 0.75 cell, scaled for tall areas: zoom
            // 5 in a 0.5-aspect area gives (5 + 0.75) * 2 = 11.5.
            m_mapCamera.orthographicSize = (m_zoomDistance + 0.75f) * m_orthograhicScale;
        }

        /// <summary>
        /// Rebuilds fog and visibility for the cells inside the main layer's first camera, then
        /// refreshes targets; it returns without changes when there is no player or no layer.
        /// </summary>
        public void SetLineOfSight()
        {
            Player player = GameScene.instance.player;
            TileLayer mainLayer = Tile.GetLayer();
            if (player == null || mainLayer == null)
                return;

            LayerCamera cam = mainLayer.cameras[0];

            Int2 playerPos = player.mapPosition;
            int minY = cam.pLowerLeft.y;
            int maxY = cam.pUpperRight.y;
            int minX = cam.pLowerLeft.x;
            int maxX = cam.pUpperRight.x;

            m_blockedPos.Clear();
            m_visitedPos.Clear();
            m_visiblePos.Clear();

            Int2 at;
            Color background = Color.white;

            FovShadow.ColliderDelegate collider = delegate(Int2 cell)
            {
                return (Tile.GetColliders(cell) & m_sightMask) != 0;
            };
            // FovShadow may report a cell more than once, but only the first report in a pass
            // moves the cell out of the visited or blocked set, records it on the minimap and
            // clears its overlay. Cells outside the camera rectangle are in neither set, so for
            // them the Remove does nothing.
            FovShadow.VisibleDelegate visible = delegate(Int2 cell, FovShadow.VisibleState state)
            {
                if (!m_visiblePos.ContainsKey(cell))
                {
                    m_visiblePos.Add(cell, state);
                    if (m_visitedPos.ContainsKey(cell))
                    {
                        m_visitedPos.Remove(cell);
                    }
                    else
                    {
                        m_blockedPos.Remove(cell);
                    }

                    // House Rule:
                    //  Simply wall:        White
                    //  Removable wall:     Gray (doesn't block sight in long run)
                    Color miniColor = (Tile.GetColliders(cell) & GameScene.WALL_COLLIDER_MASK) != 0 ? Color.white : Color.gray;
                    GameScene.instance.miniMap.SetVisitedCell(cell.x, cell.y, miniColor);

                    // Uncover all cloaked
                    mainLayer.SetOverlay(cell.x, cell.y, TileData.TILE_EMPTY, 0, Color.clear);
                }
            };

            // Every cell in the camera rectangle, bounds inclusive, is first covered with the
            // filler overlay: half transparent if the minimap already has it visited, opaque
            // otherwise. The visible delegate then clears the cells in sight.
            for (int y = minY; y <= maxY; y++)
            {
                at.y = y;
                for (int x = minX; x <= maxX; x++)
                {
                    at.x = x;
                    if (GameScene.instance.miniMap.GetVisitedCell(at.x, at.y))
                    {
                        background.a = 0.5f;
                        m_visitedPos.Add(at, new FovShadow.VisibleState(0, false));
                    }
                    else
                    {
                        background.a = 1.0f;
                        m_blockedPos.Add(at);
                    }
                    // Cover cloaked
                    mainLayer.SetOverlay(at.x, at.y, GameScene.FILLER_TILE, 0, background);
                }
            }

            FovShadow fov = new FovShadow();
            fov.SetVisibleMap(playerPos, m_sightDistance, FovShadow.Walls.SHOW, FovShadow.Light.FULL,
                                mainLayer.mapSize, collider, visible);

            // Minimap changes made by the delegate are applied once after the scan, and then the
            // minimap cursor moves to the player.
            GameScene.instance.miniMap.ApplyVisitedCells();
            GameScene.instance.miniMapTransform = playerPos;

            // UpdateTargets reads m_visiblePos, so it must run after the scan.
            UpdateTargets(player.mapPosition);
        }

        /// <summary>
        /// Rebuilds the target list from shown pieces in sight and picks the best one: attackers
        /// beat non-attackers, and within the same kind the piece whose target position is nearest
        /// the player by squared distance wins. On equal distance, the earlier piece stays.
        /// </summary>
        public void UpdateTargets(Int2 playerPos)
        {
            List<Piece> targets = new List<Piece>();

            Piece target = null;
            bool haveAttackers = false;

            List<Piece> pieces = Piece.shownPieces;
            for (int i = 0; i < pieces.Count; i++)
            {
                Piece piece = pieces[i];

                // A piece's sprite is shown only when its cell is in sight on this pass.
                if (m_visiblePos.ContainsKey(piece.mapPosition))
                {
                    piece.SetMapVisibility(BoolVisible.SHOW);
                }
                else
                {
                    piece.SetMapVisibility(BoolVisible.HIDE);
                }

                if (piece.initialized && piece.targetable)
                {
                    if (m_visiblePos.ContainsKey(piece.targetPos))
                    {
                        // Removing still-visible pieces from the old list leaves in it only the
                        // pieces that dropped out, which the loop below disables.
                        if (m_targets.Contains(piece))
                            m_targets.Remove(piece);

                        // A piece whose EnableTarget fails is left out of the new list, and if it
                        // was the selection, the selection is dropped.
                        if (piece.EnableTarget())
                        {
                            targets.Add(piece);
                            haveAttackers |= piece.attacker;

                            if (target == null)
                            {
                                target = piece;
                            }
                            else if (piece.attacker && !target.attacker)
                            {
                                target = piece;
                            }
                            else if (piece.attacker == target.attacker)
                            {
                                if (piece.targetPos.SquareDistanceTo(playerPos) < target.targetPos.SquareDistanceTo(playerPos))
                                    target = piece;
                            }
                        }
                        else if (m_target == piece)
                        {
                            m_target = null;
                        }
                    }
                }
            }

            // Pieces left in the previous list are no longer targets: the initialized ones are
            // disabled, and the selection is dropped if it is among them.
            for (int i = 0; i < m_targets.Count; i++)
            {
                Piece piece = m_targets[i];
                if (piece.initialized)
                    piece.DisableTarget();
                if (piece == m_target)
                    m_target = null;
            }

            // A surviving selection is kept over the best pick if it is an attacker, or if nothing
            // in sight attacks. For example, a selected non-attacker loses to a newly visible
            // attacker, but a selected attacker stays even when another attacker is nearer.
            if (m_target != null)
            {
                // Stay on this one if no better is found
                if (m_target.attacker)
                    target = m_target;
                else if (!haveAttackers)
                    target = m_target;
            }

            m_haveAttackers = haveAttackers;
            m_target = target;
            m_targets.Clear();
            m_targets = targets;

            GameScene.instance.RefreshTarget(m_target, m_targets.Count, m_haveAttackers);
        }

        /// <summary>
        /// Starts a pass over Piece.activePieces at the first piece; UpdateActivePieces then
        /// advances it.
        /// </summary>
        public void EnableActivePieces()
        {
            m_activePieceIndex = 0;
            m_activePieceInit = true;
        }

        /// <summary>
        /// Advances the active-piece pass and returns true while the caller must call again. Each
        /// piece gets InitializeUpdate; if the piece starts updating, the method returns, and later
        /// calls wait while isUpdating is true. Otherwise the pass moves on to the next piece.
        /// Example with A (starts) and B (does not): the first call returns true at A, and the next
        /// call sees A done, skips B and ends the pass. At the end, the pass resets and player
        /// actions are enabled; a null target or no running pass returns false without changes.
        /// </summary>
        public bool UpdateActivePieces(Character target)
        {
            if (target == null)
                return false;

            if (m_activePieceIndex < 0)
                return false;

            while (m_activePieceIndex < Piece.activePieces.Count)
            {
                Piece piece = Piece.activePieces[m_activePieceIndex];
                if (m_activePieceInit)
                {
                    if (piece.InitializeUpdate(target))
                    {
                        m_activePieceInit = false;
                        return true;
                    }

                    m_activePieceIndex++;
                }
                else
                {
                    if (piece.isUpdating)
                        return true;

                    m_activePieceIndex++;
                    m_activePieceInit = true;
                }
            }

            m_activePieceIndex = -1;
            m_activePieceInit = false;
            GameScene.instance.EnablePlayerActions();
            return false;
        }

        /// <summary>
        /// Clamps and saves the zoom, then resizes the camera using the scale from SetupCamera. It
        /// forces the tile camera update so that the field-of-view pass below covers the new camera
        /// rectangle.
        /// </summary>
        public void SetZoom(int value)
        {
            m_zoomDistance = Mathf.Clamp(value, m_zoomDistanceMin, m_zoomDistanceMax);
            PlayerPrefs.SetInt(ZOOM_PREF_KEY, m_zoomDistance);
            m_mapCamera.orthographicSize = (m_zoomDistance + 0.75f) * m_orthograhicScale;
            Tile.ForceCameraUpdate();

            SetLineOfSight();
        }

        /// <summary>
        /// Cycles the selection to the next target in list order, wrapping from the last to the
        /// first; with three targets and the selection at index 2, index 0 is chosen. Nothing
        /// happens with fewer than two targets or when the selection is not in the list.
        /// </summary>
        public void ButtonNextTarget()
        {
            int count = m_targets.Count;
            if (count > 1)
            {
                for (int i = 0; i < count; i++)
                {
                    if (m_targets[i] == m_target)
                    {
                        m_target.EnableTarget();

                        i = i + 1;
                        if (i >= count)
                            i = 0;
                        m_target = m_targets[i];
                        GameScene.instance.RefreshTarget(m_target, m_targets.Count, m_haveAttackers);
                        break;
                    }
                }
            }
        }

        public void ButtonLook()
        {

        }
    }
}
