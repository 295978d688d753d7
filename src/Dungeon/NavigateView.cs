/*
 * Navigation button: Initialize stores the scene name and callback and sets the arrow sprite. A
 * press passes the scene name to the callback, or logs an error when either is missing.
 */
using UnityEngine;
using UnityEngine.UI;
using QuareVia;

namespace Dungeon
{
    public class NavigateView : MonoBehaviour
    {
        [SerializeField]
        private Image m_arrow;
        [SerializeField]
        private InputButton m_input;

        private NavigateModel.NavigateHandler m_navigateHandler;
        private string m_mapScene;

        public void Initialize(bool enable, Sprite arrow, string mapScene, NavigateModel.NavigateHandler navigateHandler)
        {
            m_navigateHandler = navigateHandler;
            m_mapScene = mapScene;

            m_arrow.sprite = arrow;
            // Input is accepted only when the caller enables it and a scene name is set.
            m_input.targetInteractable = enable && !string.IsNullOrEmpty(m_mapScene);
        }

        public void OnButton()
        {
            if (string.IsNullOrEmpty(m_mapScene))
            {
                Debug.LogError("NavigateView map missing");
            }
            else if (m_navigateHandler == null)
            {
                Debug.LogError("NavigateView has no delegate");
            }
            else
            {
                m_navigateHandler(m_mapScene);
            }
        }
    }
}
