/*
 * Runs one tutorial at a time on an overlay. StartTutorial interrupts an unfinished tutorial,
 * shows the overlay, initializes the new one and records it in TutorialSave. UpdateTutorial, which
 * InterfaceStack calls on frames without a transition, advances the tutorial and stops it once it
 * reports complete. StopTutorial hides the overlay and the popup, stops the tutorial and calls the
 * exit handler once. Input reaches the tutorial through the InputBase tutorial listener. The
 * tutorial shows text, pointers and targets through ShowTutorial, ShowPointer and ShowTarget.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuareVia
{
	public class TutorialModel : MonoBehaviour
	{
		public delegate void ExitHandler();

		[SerializeField]
		private RectTransform m_tutorialOverlay;

		[SerializeField]
		private RectTransform m_tutorialPopup;

		[SerializeField]
		private Text m_tutorialText;

		[SerializeField]
		private RectTransform m_tutorialPointer;

		/// <summary>
		/// The last actor reported through UpdateActor; ShowTarget fails until one has been set.
		/// </summary>
		private TutorialActor m_currentActor;

		private TutorialData m_tutorial;

		private ExitHandler m_exitHandler;

		/// <summary>
		/// True only when all four inspector references are set, and most methods check it first.
		/// </summary>
		public bool initialized
		{
			get
			{
				return m_tutorialOverlay != null && m_tutorialPopup != null && m_tutorialText != null && m_tutorialPointer != null;
			}
		}

		public bool inProgress
		{
			get
			{
				return initialized && m_tutorial != null;
			}
		}

		public bool overlayShown
		{
			get
			{
				return initialized && m_tutorialOverlay.gameObject.activeSelf;
			}
		}

		/// <summary>
		/// The popup counts as shown only while the overlay is also active.
		/// </summary>
		public bool popupShown
		{
			get
			{
				return overlayShown && m_tutorialPopup.gameObject.activeSelf;
			}
		}

		private void Awake()
		{
			if (initialized)
			{
				// The listener is added only when every inspector reference is present.
				InputBase.s_tutorialListeners += InputReceived;
			}
			else
			{
				Debug.LogError("TutorialModel inspector member null");
			}
		}

		private void OnDestroy()
		{
			// Teardown may have destroyed an inspector object first, so this does not ask
			// initialized; removing a listener that was never added does nothing.
			InputBase.s_tutorialListeners -= InputReceived;
		}

		public bool StartTutorial(TutorialData tutorial, ExitHandler exitHandler)
		{
			if (!initialized)
			{
				Debug.LogError("TutorialModel uninitialized");
			}
			else if (tutorial == null)
			{
				Debug.LogError("TutorialModel tutorial missing");
			}
			else
			{
				// A running tutorial that is not complete is interrupted, while a complete one is
				// simply replaced; the popup is hidden in both cases.
				if (m_tutorial != null)
				{
					if (!m_tutorial.complete)
					{
						Debug.LogWarning("TutorialModel interrupting tutorial: " + m_tutorial.name);
						m_tutorial.Interrupt();
					}
					m_tutorialPopup.gameObject.SetActive(false);
					m_tutorial = null;
				}
				m_tutorial = tutorial;
				m_exitHandler = exitHandler;
				if (!overlayShown)
				{
					m_tutorialOverlay.gameObject.SetActive(true);
				}
				m_tutorial.Initialize(this);
				// The tutorial is recorded as complete when it starts, not when it finishes.
				TutorialSave.AddComplete(tutorial.name);
				return true;
			}
			return false;
		}

		public void UpdateTutorial()
		{
			// Does nothing until the tutorial reports itself initialized.
			if (!initialized || m_tutorial == null || !m_tutorial.initialized)
			{
				return;
			}
			m_tutorial.Update(this);
			if (m_tutorial.complete)
			{
				StopTutorial();
			}
		}

		public void StopTutorial()
		{
			if (!initialized)
			{
				Debug.LogError("TutorialModel not initialized");
				return;
			}
			if (m_tutorialPopup != null)
			{
				m_tutorialPopup.gameObject.SetActive(false);
			}
			m_tutorialOverlay.gameObject.SetActive(false);
			// Without a running tutorial this logs an error, but the overlay is still hidden and
			// the exit handler still runs.
			if (m_tutorial != null && m_tutorial.initialized)
			{
				m_tutorial.Stop();
				m_tutorial = null;
			}
			else
			{
				Debug.LogError("TutorialModel stop not started");
			}
			if (m_exitHandler != null)
			{
				m_exitHandler();
				// Clearing the handler means it runs at most once for each start.
				m_exitHandler = null;
			}
		}

		public void UpdateActor(TutorialActor actor)
		{
			m_currentActor = actor;
		}

		public void UpdatePosition(Int2 position)
		{
			if (m_tutorial != null)
			{
				m_tutorial.PlayerPosition(this, position);
			}
		}

		/// <summary>
		/// Only one text popup at a time; empty text returns false without logging an error.
		/// </summary>
		public bool ShowTutorial(string text)
		{
			if (!overlayShown)
			{
				Debug.LogError("TutorialModel popup overlay inactive");
			}
			else if (popupShown)
			{
				Debug.LogError("TutorialModel popup already active");
			}
			else if (!string.IsNullOrEmpty(text))
			{
				m_tutorialText.text = text;
				m_tutorialPopup.gameObject.SetActive(true);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Each call clones the pointer template under origin, at a local offset and with a z
		/// rotation in degrees. The caller owns the returned copy, and the result is null while the
		/// overlay is hidden.
		/// </summary>
		public RectTransform ShowPointer(RectTransform origin, Vector3 offset, float rotation)
		{
			if (!overlayShown)
			{
				Debug.LogError("TutorialModel pointer overlay inactive");
			}
			else
			{
				RectTransform rectTransform = Object.Instantiate(m_tutorialPointer);
				rectTransform.SetParent(origin.transform);
				rectTransform.localPosition = offset;
				rectTransform.eulerAngles = new Vector3(0f, 0f, rotation);
				rectTransform.localScale = Vector3.one;
				return rectTransform;
			}
			return null;
		}

		/// <summary>
		/// Marks the target position on the last reported actor and returns that actor, or returns
		/// null when the overlay is hidden or no actor has been set.
		/// </summary>
		public TutorialActor ShowTarget(Int2 targetPosition)
		{
			if (!overlayShown)
			{
				Debug.LogError("TutorialModel pointer overlay inactive");
			}
			else if (m_currentActor == null)
			{
				Debug.LogError("TutorialModel target actor missing");
			}
			else
			{
				m_currentActor.SetTutorialTarget(targetPosition);
				return m_currentActor;
			}
			return null;
		}

		/// <summary>
		/// Hides the text popup and then tells the tutorial it was hidden.
		/// </summary>
		public void ButtonHidePopup()
		{
			if (!initialized)
			{
				Debug.LogError("TutorialModel not initialized");
			}
			else if (!popupShown)
			{
				Debug.LogError("TutorialModel popup already inactive");
			}
			else
			{
				m_tutorialPopup.gameObject.SetActive(false);
				if (m_tutorial != null && m_tutorial.initialized)
				{
					m_tutorial.TutorialHidden(this);
				}
				else
				{
					Debug.LogError("TutorialModel hidden before started");
				}
			}
		}

		/// <summary>
		/// Closing the overlay ends the whole tutorial, including the call to its exit handler.
		/// </summary>
		public void ButtonHideOverlay()
		{
			StopTutorial();
		}

		private void InputReceived(InputBase input)
		{
			// Input is ignored while no tutorial is running.
			if (m_tutorial != null)
			{
				m_tutorial.InputReceived(this, input);
			}
		}
	}
}
