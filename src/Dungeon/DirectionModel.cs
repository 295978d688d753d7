using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dungeon
{
    /// <summary>
    /// Forwards pointer enter, down, up and exit events from one on-screen direction control to the
    /// shared MoveModel, tagged with this control's direction. The event data is cast with as, so
    /// any non-pointer event data arrives at MoveModel as null.
    /// </summary>
    public class DirectionModel : MonoBehaviour
    {
        [SerializeField]
        public MoveModel.Direction m_dir;
        [SerializeField]
        public MoveModel m_moveModel;

        public void EnterEvent(BaseEventData data)
        {
            m_moveModel.MoveEventHandler(m_dir, MoveModel.Action.ENTER, data as PointerEventData);
        }

        public void DownEvent(BaseEventData data)
        {
            m_moveModel.MoveEventHandler(m_dir, MoveModel.Action.DOWN, data as PointerEventData);
        }

        public void UpEvent(BaseEventData data)
        {
            m_moveModel.MoveEventHandler(m_dir, MoveModel.Action.UP, data as PointerEventData);
        }

        public void ExitEvent(BaseEventData data)
        {
            m_moveModel.MoveEventHandler(m_dir, MoveModel.Action.EXIT, data as PointerEventData);
        }

        private Vector2 GetLocalPos(PointerEventData data)
        {
            return Vector2.zero;
        }
    }
}
