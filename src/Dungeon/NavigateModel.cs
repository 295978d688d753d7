/*
 * Hands the serialized arrow sprite and destination scene name to its view, together with the
 * caller's enable flag and navigation callback.
 */
using UnityEngine;

namespace Dungeon
{
    public class NavigateModel : MonoBehaviour
    {
        public delegate void NavigateHandler(string map);

        [SerializeField]
        private NavigateView m_view;

        [SerializeField]
        private Sprite m_arrow;
        [SerializeField]
        private string m_mapScene;

        public void Initialize(bool enable, NavigateHandler navigateHandler)
        {
            m_view.Initialize(enable, m_arrow, m_mapScene, navigateHandler);
        }
    }
}
