using UnityEngine;
using UnityEngine.UI;
using QuareVia;

namespace Dungeon
{
    public partial class OngoingModel : MonoBehaviour
    {
        [SerializeField]
        private Image m_image;
        [SerializeField]
        private Text m_text;

        private AspectOngoing m_ongoing;

        public void Initialize(AspectOngoing ongoing)
        {
            m_ongoing = ongoing;
            // m_ongoing has to be set before Refresh runs.
            Refresh();
        }
    }
}
