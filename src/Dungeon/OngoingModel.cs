using UnityEngine;
using UnityEngine.UI;
using QuareVia;

namespace Dungeon
{
    public class OngoingModel : MonoBehaviour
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

        /// <summary>
        /// Shows the ongoing aspect's icon and the trait tunes it applies, each in its trait's
        /// colour (e.g. "-2" for a slow); a slot without one is hidden.
        /// </summary>
        private void Refresh()
        {
            gameObject.SetActive(m_ongoing != null);
            if (m_ongoing == null)
            {
                return;
            }
            m_image.sprite = m_ongoing.aspectIcon;
            string text = string.Empty;
            foreach (AspectOngoing.Data data in m_ongoing.traits)
            {
                // Scaled traits show as the detail popups show them, times the hit point scale.
                int tune = TraitInfo.GetInfo(data.trait).scaledValue ? data.traitTune * Master.instance.hitPointScale : data.traitTune;
                if (text.Length > 0)
                {
                    text += " ";
                }
                text += ((tune > 0 ? "+" : string.Empty) + tune).ColorText(data.traitColor);
            }
            m_text.text = text;
        }
    }
}
