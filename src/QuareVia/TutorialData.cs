using System.Collections.Generic;
using UnityEngine;

namespace QuareVia
{
	/// <summary>
	/// A tutorial asset: pages of text shown one at a time in the tutorial popup. Hiding the popup
	/// shows the next page, and hiding the last one completes the tutorial.
	/// </summary>
	public class TutorialData : ScriptableObject
	{
		[SerializeField, TextArea(3, 10)]
		private List<string> m_pages = new List<string>();

		private bool m_initialized;

		private bool m_complete;

		/// <summary>
		/// Index of the page shown.
		/// </summary>
		private int m_page;

		/// <summary>
		/// Stays set after completion, until Stop or Interrupt, so the model can still stop it.
		/// </summary>
		public bool initialized
		{
			get
			{
				return m_initialized;
			}
		}

		public bool complete
		{
			get
			{
				return m_complete;
			}
		}

		/// <summary>
		/// Starts from the first page. A tutorial without pages is complete at once.
		/// </summary>
		public void Initialize(TutorialModel model)
		{
			m_initialized = true;
			m_complete = false;
			m_page = 0;
			ShowPage(model);
		}

		/// <summary>
		/// Called each frame while running. Pages wait only for the popup to be hidden.
		/// </summary>
		public void Update(TutorialModel model)
		{
		}

		/// <summary>
		/// Replaced by another tutorial before completing.
		/// </summary>
		public void Interrupt()
		{
			ClearState();
		}

		public void Stop()
		{
			ClearState();
		}

		/// <summary>
		/// Pages do not depend on where the player stands.
		/// </summary>
		public void PlayerPosition(TutorialModel model, Int2 position)
		{
		}

		public void TutorialHidden(TutorialModel model)
		{
			m_page++;
			ShowPage(model);
		}

		/// <summary>
		/// Pages do not wait on other input.
		/// </summary>
		public void InputReceived(TutorialModel model, InputBase input)
		{
		}

		private void ShowPage(TutorialModel model)
		{
			if (m_page < m_pages.Count)
			{
				model.ShowTutorial(m_pages[m_page]);
			}
			else
			{
				m_complete = true;
			}
		}

		/// <summary>
		/// The asset is shared by every start, so its state is cleared for the next one.
		/// </summary>
		private void ClearState()
		{
			m_initialized = false;
			m_complete = false;
			m_page = 0;
		}
	}
}
