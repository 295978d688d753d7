using UnityEngine;

namespace QuareVia
{
	/// <summary>
	/// Base of the UI inputs. Clicks are switched off and on for every input at once, and each
	/// input that gets through is reported to the tutorial listeners.
	/// </summary>
	public class InputBase : MonoBehaviour
	{
		public delegate void TutorialListener(InputBase input);

		public static event TutorialListener s_tutorialListeners;

		private static bool s_clicksEnabled = true;

		protected static bool clicksEnabled
		{
			get
			{
				return s_clicksEnabled;
			}
		}

		public static void DisableClicks()
		{
			s_clicksEnabled = false;
		}

		public static void EnableClicks()
		{
			s_clicksEnabled = true;
		}

		/// <summary>
		/// Called by a subclass once its input has passed its own checks.
		/// </summary>
		protected void InputReceived()
		{
			if (s_tutorialListeners != null)
			{
				s_tutorialListeners(this);
			}
		}
	}
}
