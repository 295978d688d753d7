/*
 * Sets a scene's heading text, or hides the heading object and logs an error when the text is
 * empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuareVia
{
	public class SceneHeadingModel : MonoBehaviour
	{
		[SerializeField]
		private Text m_headingText;

		public void Initialize(string heading)
		{
			if (string.IsNullOrEmpty(heading))
			{
				gameObject.SetActive(false);
				Debug.LogError("Scene header text missing");
			}
			else
			{
				m_headingText.text = heading;
			}
		}
	}
}
