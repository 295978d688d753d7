/*
 * Places doors on the map, each with one or two sprite leaves arranged around the cell by the
 * location's rotation. A closed door blocks collider cells: one cell, or three along m_dir for a
 * double door. Opening turns each leaf 90 degrees and clears that block. Every door is kept in a
 * static list and parented to one shared container, created on the first CreateInstance and
 * dropped by DestroyInstances. Interaction runs in order: EnableTarget creates or hides the target
 * ring, IsUsable shows it, and HandleUsedAction opens the door and ends the player's action.
 */
namespace Dungeon
{
    using QuareVia;
    using FunTileCore;
    using SpriteTile;
    using System.Collections.Generic;
    using UnityEngine;
    public class Door : Decor
    {
        private const string DOOR_LAYER = "Torch";
        private const int DOOR_ORDER = 1;
        /// <summary>
        /// Compared with the squared distance in InMenuRange, so 6.25 (2.5 × 2.5) acts as a radius
        /// of 2.5 cells without taking a square root.
        /// </summary>
        private const double MENU_RANGE_SQUARE = 6.25;
        /// <summary>
        /// The gap offset is added on the axis the leaves are spread along, and the hinge offset is
        /// applied on the other axis. With the gap at 0, only the 1 or 2 unit spread separates the
        /// leaves.
        /// </summary>
        private const float HINGE_GAP_OFFSET = 0f;
        private const float HINGE_HINGE_OFFSET = 0.25f;

        private static List<Door> s_doors = new List<Door>();
        /// <summary>
        /// Shared parent for every door's container. It is taken from the pool lazily in
        /// CreateInstance and set to null in DestroyInstances, so the next creation takes a fresh
        /// one.
        /// </summary>
        private static ContainerCache s_doorContainer;

        /// <summary>
        /// Kept apart from Decor's flag so each level of the hierarchy tracks its own registration.
        /// </summary>
        private bool m_doorAdded;
        private SpriteCache m_spriteCacheL;
        private SpriteCache m_spriteCacheR;
        /// <summary>
        /// Axis along which a double door covers one extra cell on each side: UP for rotations 270
        /// and 90, RIGHT for every other rotation.
        /// </summary>
        private Int2 m_dir;
        /// <summary>
        /// Set true only in InitializeDoor and false only in HandleUsedAction. ListAdd and
        /// ListRemove touch colliders only while it is true.
        /// </summary>
        private bool m_closed;
        private TargetRing m_targetRing;

        private Door() { }

        public override bool targetable { get { return true; } }
        public override Int2 targetPos { get { return mapPosition; } }
        public override Color targetColor { get { return Color.cyan; } }

        /// <summary>
        /// Reads always report true and writes through this property are ignored. InitializeDoor
        /// therefore assigns base.render to reach the base setter.
        /// </summary>
        protected override bool render { get { return true; } set { } }

        /// <summary>
        /// InitializeDoor has to run before ListAdd, because ListAdd reads the sprite caches, m_dir
        /// and m_closed to size and apply the collider block.
        /// </summary>
        public static void CreateInstance(RoleLocation location, Sprite doorSprite, bool left, bool right)
        {
            if (s_doorContainer == null)
            {
                s_doorContainer = ContainerCache.ContainerPool.TakeFrom("Doors", null);
                s_doorContainer.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
            }
            Door door = new Door();
            door.InitializeDoor(location, doorSprite, left, right);
            door.ListAdd();
        }

        public static void DestroyInstances()
        {
            // Walks backward so that, if releasing a door takes it out of s_doors, the lower
            // indices still to be visited stay valid.
            for (int i = s_doors.Count - 1; i >= 0; i--)
            {
                s_doors[i].Release();
            }
            s_doorContainer = null;
        }

        private void InitializeDoor(RoleLocation location, Sprite doorSprite, bool left, bool right)
        {
            InitializeDecor("Door" + location.position, location.position);
            m_closed = true;
            Vector3 posL = Vector3.zero;
            Vector3 posR = Vector3.zero;
            Vector3 eulerL, eulerR;
            // Distance of each leaf from the centre: 1 for a single leaf and 2 when both exist.
            // For example, rotation 180 with both leaves gives posL (2, 0.25) and posR (-2, 0.25).
            float offset = left && right ? 2f : 1f;
            // Rotations are matched exactly against 270, 180 and 90. Any other value, including 0
            // or a near miss such as 89.9, falls through to the final branch.
            if (location.rotation == 270f)
            {
                posL.x = -HINGE_HINGE_OFFSET;
                posL.y = HINGE_GAP_OFFSET + offset;
                eulerL.x = 0f;
                // The left leaf is always turned 180 degrees about y to mirror the right leaf. The
                // z angle points both leaves for the chosen orientation.
                eulerL.y = 180f;
                eulerL.z = 270f;

                posR.x = -HINGE_HINGE_OFFSET;
                posR.y = HINGE_GAP_OFFSET - offset;
                eulerR.x = 0f;
                eulerR.y = 0f;
                eulerR.z = 90f;

                m_dir = Int2.UP;
            }
            else if (location.rotation == 180f)
            {
                posL.x = HINGE_GAP_OFFSET + offset;
                posL.y = HINGE_HINGE_OFFSET;
                eulerL.x = 0f;
                eulerL.y = 180f;
                eulerL.z = 0f;

                posR.x = HINGE_GAP_OFFSET - offset;
                posR.y = HINGE_HINGE_OFFSET;
                eulerR.x = 0f;
                eulerR.y = 0f;
                eulerR.z = 0f;

                m_dir = Int2.RIGHT;
            }
            else if (location.rotation == 90f)
            {
                posL.x = HINGE_HINGE_OFFSET;
                posL.y = -HINGE_GAP_OFFSET - offset;
                eulerL.x = 0f;
                eulerL.y = 180f;
                eulerL.z = 90f;

                posR.x = HINGE_HINGE_OFFSET;
                posR.y = -HINGE_GAP_OFFSET + offset;
                eulerR.x = 0f;
                eulerR.y = 0f;
                eulerR.z = 270f;

                m_dir = Int2.UP;
            }
            else
            {
                posL.x = -HINGE_GAP_OFFSET - offset;
                posL.y = -HINGE_HINGE_OFFSET;
                eulerL.x = 0f;
                eulerL.y = 180f;
                eulerL.z = 180f;

                posR.x = -HINGE_GAP_OFFSET + offset;
                posR.y = -HINGE_HINGE_OFFSET;
                eulerR.x = 0f;
                eulerR.y = 0f;
                eulerR.z = 180f;

                m_dir = Int2.RIGHT;
            }
            // A cache is taken only for a requested leaf, so a null cache means that leaf is
            // absent. Both caches being non-null is the test the rest of the class uses for a
            // double door.
            if (left)
            {
                m_spriteCacheL = SpriteCache.SpritePool.TakeFrom("Left", renderParent);
                m_spriteCacheL.Set(doorSprite, Tile.defaultMaterial, Color.white, DOOR_LAYER, DOOR_ORDER);
                m_spriteCacheL.Set(posL, eulerL, Vector3.one, BoolActive.ACTIVE);
            }
            if (right)
            {
                m_spriteCacheR = SpriteCache.SpritePool.TakeFrom("Right", renderParent);
                m_spriteCacheR.Set(doorSprite, Tile.defaultMaterial, Color.white, DOOR_LAYER, DOOR_ORDER);
                m_spriteCacheR.Set(posR, eulerR, Vector3.one, BoolActive.ACTIVE);
            }
            // Depends on s_doorContainer, which CreateInstance sets before calling InitializeDoor.
            container.parent = s_doorContainer;

            base.render = true;
        }

        protected override void Release()
        {
            DisableTarget();
            // The caches are dropped after base.Release, whose ListRemove reads them to clear a
            // double door's three cells.
            base.Release();
            m_spriteCacheL = null;
            m_spriteCacheR = null;
        }

        protected override void ListAdd()
        {
            if (!m_doorAdded)
            {
                // For a double door the blocked span runs from mapPosition - m_dir to mapPosition
                // + m_dir, three cells. A single door blocks only its own cell.
                Int2 minP = mapPosition;
                Int2 maxP = mapPosition;
                if (m_spriteCacheL != null && m_spriteCacheR != null)
                {
                    minP -= m_dir;
                    maxP += m_dir;
                }
                if (m_closed)
                {
                    Tile.SetColliderBlock(minP, maxP, GameScene.DOOR_COLLIDER_DEPTH, true);
                }

                s_doors.Add(this);
                m_doorAdded = true;
                base.ListAdd();
            }
        }

        protected override void ListRemove()
        {
            if (m_doorAdded)
            {
                // Runs the base removal first, then unblocks the same span as ListAdd. It does
                // this only while the door is closed, because HandleUsedAction has already cleared
                // an open door's cells.
                base.ListRemove();
                Int2 minP = mapPosition;
                Int2 maxP = mapPosition;
                if (m_spriteCacheL != null && m_spriteCacheR != null)
                {
                    minP -= m_dir;
                    maxP += m_dir;
                }
                if (m_closed)
                {
                    Tile.SetColliderBlock(minP, maxP, GameScene.DOOR_COLLIDER_DEPTH, false);
                }

                s_doors.Remove(this);
                m_doorAdded = false;
            }
        }

        public override string displayName
        {
            get
            {
                return (m_spriteCacheL != null && m_spriteCacheR != null ? "Double Door" : "Door");
            }
        }

        public override void DisableTarget()
        {
            if (m_targetRing != null)
            {
                m_targetRing.Release();
                m_targetRing = null;
            }
        }

        public override bool EnableTarget()
        {
            // A door that is open or out of range gets no ring, and any existing ring is released.
            // This requires GameScene.instance.player to be set.
            if (!m_closed || !InMenuRange(GameScene.instance.player.mapPosition))
            {
                DisableTarget();
                return false;
            }

            if (m_targetRing == null)
            {
                m_targetRing = new TargetRing(targetColor, renderParent);
            }
            else
            {
                // An existing ring is hidden rather than recreated. It becomes visible again only
                // when IsUsable enables it.
                m_targetRing.SetEnable(false);
            }
            return true;
        }

        /// <summary>
        /// userPos is not used. The result depends only on EnableTarget having created a ring
        /// earlier.
        /// </summary>
        public override bool IsUsable(Int2 userPos)
        {
            if (m_targetRing != null)
            {
                m_targetRing.SetEnable(true);
                return true;
            }
            else
            {
                Debug.LogError(name + " not interactive");
            }
            return false;
        }

        public override void HandleUsedAction()
        {
            if (m_closed)
            {
                // Each present leaf swings 90 degrees on z from its current angle. The collider
                // span matches the one ListAdd blocked.
                if (m_spriteCacheL != null)
                {
                    Vector3 angles = m_spriteCacheL.eulerAngles;
                    angles.z += 90f;
                    m_spriteCacheL.eulerAngles = angles;
                }
                if (m_spriteCacheR != null)
                {
                    Vector3 angles = m_spriteCacheR.eulerAngles;
                    angles.z += 90f;
                    m_spriteCacheR.eulerAngles = angles;
                }
                Int2 minP = mapPosition;
                Int2 maxP = mapPosition;
                if (m_spriteCacheL != null && m_spriteCacheR != null)
                {
                    minP -= m_dir;
                    maxP += m_dir;
                }
                Tile.SetColliderBlock(minP, maxP, GameScene.DOOR_COLLIDER_DEPTH, false);
                m_closed = false;
                MasterAudio.PlaySoundAndForget("DoorOpen");
            }
            else
            {
                Debug.LogError(name + " already open");
            }
            // Called on both branches, so an attempt on an already open door still counts as a
            // player action.
            GameScene.instance.PlayerActionTaken();
        }

        public bool InMenuRange(Int2 userPos)
        {
            return userPos.SquareDistanceTo(mapPosition) <= MENU_RANGE_SQUARE;
        }
    }
}
