/*
 * On-screen direction pad that moves the player while a pad cell is held. Pointer events through
 * MoveEventHandler only record the held direction and press state, and DoUpdate, driven elsewhere,
 * acts on them. A held direction tries its diagonal, then its vertical part, then its horizontal
 * part, and if all are blocked the player just turns to face it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using QuareVia;

namespace Dungeon
{
    public class MoveModel : MonoBehaviour
    {
        public enum Action
        {
            ENTER,
            DOWN,
            UP,
            EXIT,
        }

        /// <summary>
        /// Cells of a 3x3 pad in reading order; C is the centre, and NONE means no cell is under
        /// the pointer.
        /// </summary>
        public enum Direction
        {
            NONE,
            UL,
            U,
            UR,
            L,
            C,
            R,
            DL,
            D,
            DR,
        }

        [SerializeField]
        private MapModel m_mapModel;
        [SerializeField]
        private List<InputPointer> m_pointers;
        [SerializeField]
        private List<Image> m_backings;
        
        private Direction m_currentDir;
        private Action m_currentAction = Action.UP;

        /// <summary>
        /// Backings take the target's colour, or green when there is no target; pointers accept
        /// input only when ACTIVE.
        /// </summary>
        public void SetupActions(BoolActive active, Player player, Piece target)
        {
            Color backgroundColor = Color.green;
            if (target != null)
            {
                backgroundColor = target.targetColor;
            }

            foreach (var image in m_backings)
                image.color = backgroundColor;

            foreach (var pointer in m_pointers)
            {
                pointer.targetInteractable = active == BoolActive.ACTIVE;
            }
        }

        /// <summary>
        /// While a non-centre cell is held, the player tries to move; otherwise, including after
        /// release, a zero move is issued.
        /// </summary>
        public void DoUpdate()
        {
            if (m_currentAction == Action.DOWN)
            {
                if (m_currentDir != Direction.NONE && m_currentDir != Direction.C)
                    TryMove(m_currentDir);
                else
                    MoveDirection(Int2.ZERO);
            }
            else
            {
                MoveDirection(Int2.ZERO);
            }
        }

        public void MoveEventHandler(Direction dir, Action action, PointerEventData data)
        {
            if (action == Action.DOWN)
            {
                m_currentDir = dir;
                m_currentAction = Action.DOWN;
                // TryMove handled by the loop
            }
            else if (action == Action.UP)
            {
                m_currentDir = Direction.NONE;
                m_currentAction = Action.UP;
            }
            else if (action == Action.ENTER)
            {
                // Dragging onto another cell while held switches the direction; leaving the pad
                // clears it but keeps the press, so re-entering resumes movement.
                if (m_currentAction == Action.DOWN)
                    m_currentDir = dir;
            }
            else if (action == Action.EXIT)
            {
                if (m_currentAction == Action.DOWN)
                    m_currentDir = Direction.NONE;
            }
        }

        /// <summary>
        /// Example: UL with up-left blocked tries up, then left, while U tries only up before
        /// turning. Left and right are tried only for their own cells and the side diagonals.
        /// </summary>
        private void TryMove(Direction dir)
        {
            if (dir == Direction.UL && MoveDirection(Int2.UP_LEFT))
                return;
            if (dir == Direction.UR && MoveDirection(Int2.UP_RIGHT))
                return;
            if ((dir == Direction.UL || dir == Direction.U || dir == Direction.UR) && MoveDirection(Int2.UP))
                return;

            if (dir == Direction.DL && MoveDirection(Int2.DOWN_LEFT))
                return;
            if (dir == Direction.DR && MoveDirection(Int2.DOWN_RIGHT))
                return;
            if ((dir == Direction.DL || dir == Direction.D || dir == Direction.DR) && MoveDirection(Int2.DOWN))
                return;

            if ((dir == Direction.UL || dir == Direction.L || dir == Direction.DL) && MoveDirection(Int2.LEFT))
                return;
            if ((dir == Direction.UR || dir == Direction.R || dir == Direction.DR) && MoveDirection(Int2.RIGHT))
                return;

            GameScene.instance.player.ChangeFace(GetDirection(dir));
            MoveDirection(Int2.ZERO);
        }

        /// <summary>
        /// A zero move skips the validity check and always succeeds; any other move runs only when
        /// the target cell is valid, and returns false otherwise.
        /// </summary>
        private static bool MoveDirection(Int2 dir)
        {
            Player player = GameScene.instance.player;
            if (dir != Int2.ZERO)
            {
                if (!player.ValidMovePosition(player.mapPosition + dir))
                    return false;
            }

            player.DoMoveAction(dir);
            return true;
        }

        /// <summary>
        /// NONE and C map to a zero offset.
        /// </summary>
        private Int2 GetDirection(Direction dir)
        {
            switch (dir)
            {
                case Direction.UL:
                    return Int2.UP_LEFT;
                case Direction.U:
                    return Int2.UP;
                case Direction.UR:
                    return Int2.UP_RIGHT;
                case Direction.L:
                    return Int2.LEFT;
                case Direction.R:
                    return Int2.RIGHT;
                case Direction.DL:
                    return Int2.DOWN_LEFT;
                case Direction.D:
                    return Int2.DOWN;
                case Direction.DR:
                    return Int2.DOWN_RIGHT;
                default:
                    return Int2.ZERO;
            }
        }
    }
}
