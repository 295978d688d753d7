/*
 * Holds the configured list of tutorials and starts one by name, handing the match to
 * InterfaceStack.StartTutorial. Awake sets the static instance only when the list is non-empty, so
 * with an empty list StartTutorial just logs an error and returns false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuareVia
{
	public class TutorialDataModel : MonoBehaviour
	{
		[SerializeField]
		private List<TutorialData> m_tutorials;

		private static TutorialDataModel s_instance;

		public bool initialized
		{
			get
			{
				return s_instance != null;
			}
		}

		private void Awake()
		{
			if (m_tutorials.Count > 0)
			{
				s_instance = this;
			}
			else
			{
				Debug.LogError("TutorialDataModel list empty");
			}
		}

		public static bool StartTutorial(string tutorialName, TutorialModel.ExitHandler exitHandler = null)
		{
			if (s_instance == null)
			{
				Debug.LogError("TutorialDataModel uninitialized");
			}
			else if (string.IsNullOrEmpty(tutorialName))
			{
				Debug.LogError("TutorialDataModel tutorial name empty");
			}
			else
			{
				foreach (TutorialData tutorial in s_instance.m_tutorials)
				{
					// The first tutorial whose name matches wins; any later entry with the same
					// name is never reached.
					if (tutorialName == tutorial.name)
					{
						return InterfaceStack.StartTutorial(tutorial, exitHandler);
					}
				}
				Debug.LogError("TutorialDataModel tutorial missing: " + tutorialName);
			}
			return false;
		}
	}
}
