/*
 * Keeps one persistent instance that handles scene navigation as a stack of scene names, a
 * separate stack of popups, and tutorial calls passed on to a TutorialModel. PushScene,
 * ReplaceScene and PopScene only record the request and disable clicks. Update then runs the
 * transition: fade the image to opaque, stop any tutorial, adjust the scene stack, shut down the
 * current SceneModel and start an async load, then wait. The new scene's SceneModel calls
 * SceneLoaded, which records the scene and starts the fade-in. When the image is fully transparent
 * the transition ends and clicks are enabled again. A pop with no scene left beneath quits the
 * application.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuareVia
{
	public class InterfaceStack : MonoBehaviour
	{
		public enum StackMode
		{
			NONE,
			PUSH,
			POP,
			REPLACE
		}

		private enum Transition
		{
			NONE,
			FADE_OUT,
			LOAD_START,
			LOADING,
			FADE_IN
		}

		public delegate void AppQuitHandler();

		[Header("Tutorials")]
		[SerializeField]
		private TutorialModel m_tutorialModel;

		[Header("Transitions")]
		[SerializeField]
		private Image m_transitionImage;

		[SerializeField]
		private float m_fadeDuration;

		private static InterfaceStack s_instance;

		private AppQuitHandler m_appQuitHandler;

		/// <summary>
		/// Names of loaded scenes, with the current one on top. SceneLoaded pushes a name for PUSH
		/// and REPLACE, and LOAD_START pops one for REPLACE and POP.
		/// </summary>
		private Stack<string> m_sceneStack = new Stack<string>();

		private SceneModel m_sceneModel;

		/// <summary>
		/// Only the top popup is shown; the ones beneath stay hidden until the popups above them
		/// are popped.
		/// </summary>
		private Stack<PopupModel> m_popupStack = new Stack<PopupModel>();

		/// <summary>
		/// NONE means idle. Any other value means a transition is running, and every new scene
		/// request and DisableFade are refused until it ends.
		/// </summary>
		private StackMode m_mode;

		/// <summary>
		/// Keeps the last requested mode after EndTransition resets m_mode; lastSceneMode reads it.
		/// </summary>
		private StackMode m_lastMode;

		private Transition m_transition;

		private string m_nextScene;

		private bool m_fadeDisable;

		/// <summary>
		/// Fade progress from 0 to 1, used directly as the alpha while fading out and as one minus
		/// the alpha while fading in.
		/// </summary>
		private float m_fadeTime;

		public static bool initialized
		{
			get
			{
				return s_instance != null;
			}
		}

		public static InterfaceStack instance
		{
			get
			{
				return s_instance;
			}
		}

		public static bool inTransition
		{
			get
			{
				return s_instance != null && s_instance.m_mode != StackMode.NONE;
			}
		}

		public static StackMode lastSceneMode
		{
			get
			{
				return s_instance == null ? StackMode.NONE : s_instance.m_lastMode;
			}
		}

		public static bool tutorialInProgress
		{
			get
			{
				return initialized && s_instance.m_tutorialModel != null && s_instance.m_tutorialModel.inProgress;
			}
		}

		private void Awake()
		{
			// Keeps this object and both stacks alive across scene loads; any later Awake replaces
			// s_instance.
			Object.DontDestroyOnLoad(this);
			s_instance = this;
		}

		private void Update()
		{
			if (!initialized)
			{
				return;
			}
			if (m_mode != StackMode.NONE)
			{
				Color color = m_transitionImage.color;
				switch (m_transition)
				{
				case Transition.FADE_OUT:
					// With m_fadeDuration 0.5 and a frame time of about 0.0167 s, progress rises
					// about 0.033 per frame, so the fade takes about 30 frames.
					m_fadeTime += Time.deltaTime / m_fadeDuration;
					// With fading disabled, the first frame jumps straight to opaque and
					// LOAD_START, and the next line keeps the image hidden.
					if (m_fadeDisable || m_fadeTime >= 1f)
					{
						color.a = 1f;
						m_fadeTime = 0f;
						m_transition = Transition.LOAD_START;
					}
					else
					{
						color.a = m_fadeTime;
					}
					m_transitionImage.color = color;
					m_transitionImage.gameObject.SetActive(!m_fadeDisable);
					break;
				case Transition.LOAD_START:
					// The tutorial is stopped before the old scene's shutdown handler runs.
					if (m_tutorialModel != null && m_tutorialModel.inProgress)
					{
						Debug.Log("Interface tutorial stopped");
						m_tutorialModel.StopTutorial();
					}
					// For REPLACE and POP the current scene's name is removed. POP then targets
					// the name now on top: with [Menu, Map, Level] it pops Level and loads Map,
					// which stays on the stack because SceneLoaded does not push for POP.
					if (m_mode == StackMode.REPLACE || m_mode == StackMode.POP)
					{
						if (m_sceneStack.Count > 0)
						{
							m_sceneStack.Pop();
						}
						if (m_mode == StackMode.POP && !string.IsNullOrEmpty(m_nextScene))
						{
							Debug.LogError("Interface scene pop next scene unexpected: " + m_nextScene);
						}
						if (m_mode == StackMode.POP && m_sceneStack.Count > 0)
						{
							m_nextScene = m_sceneStack.Peek();
						}
					}
					if (m_sceneModel != null)
					{
						// The shutdown handler gets the mode and the target scene; the target is
						// null on the quit path.
						m_sceneModel.Shutdown(m_mode, m_nextScene);
						m_sceneModel = null;
					}
					if (!string.IsNullOrEmpty(m_nextScene))
					{
						m_transition = Transition.LOADING;
						Application.LoadLevelAsync(m_nextScene);
					}
					else
					{
						Debug.Log("Interface app quit");
						if (m_appQuitHandler != null)
						{
							m_appQuitHandler();
						}
						// Clearing the instance makes initialized false, so Update and every
						// static entry point stop working from here on.
						s_instance = null;
						Application.Quit();
					}
					break;
				case Transition.FADE_IN:
					m_fadeTime += Time.deltaTime / m_fadeDuration;
					if (m_fadeDisable || m_fadeTime >= 1f)
					{
						color.a = 0f;
						m_transitionImage.color = color;
						m_transitionImage.gameObject.SetActive(false);
						EndTransition();
					}
					else
					{
						color.a = 1f - m_fadeTime;
						m_transitionImage.color = color;
					}
					break;
				// Any state that the transition should not be in ends it at once, which also
				// enables clicks again.
				default:
					Debug.LogError("Interface operation transition unexpected: " + m_transition);
					EndTransition();
					break;
				// Nothing happens while loading; only SceneLoaded moves the transition on to
				// FADE_IN.
				case Transition.LOADING:
					break;
				}
			}
			else if (m_tutorialModel != null)
			{
				// Tutorials advance only while no scene transition is running.
				m_tutorialModel.UpdateTutorial();
			}
		}

		public static void SetAppQuitHandler(AppQuitHandler appQuitHandler)
		{
			if (s_instance == null)
			{
				Debug.LogError("InterfaceStack uninitialized");
			}
			else
			{
				s_instance.m_appQuitHandler = appQuitHandler;
			}
		}

		/// <summary>
		/// The setting applies to both the fade-out and the fade-in, and can be changed only
		/// between transitions.
		/// </summary>
		public static void DisableFade(bool disable)
		{
			if (s_instance == null)
			{
				Debug.LogError("InterfaceStack uninitialized");
			}
			else if (s_instance.m_mode != StackMode.NONE)
			{
				Debug.LogError("InterfaceStack already transitioning");
			}
			else
			{
				s_instance.m_fadeDisable = disable;
			}
		}

		public static void PushScene(string sceneName)
		{
			if (s_instance == null)
			{
				Debug.LogError("InterfaceStack uninitialized");
			}
			else if (s_instance.m_mode != StackMode.NONE)
			{
				Debug.LogError("InterfaceStack already transitioning");
			}
			else if (string.IsNullOrEmpty(sceneName))
			{
				Debug.LogError("InterfaceStack push scene name empty");
			}
			else
			{
				s_instance.StartTransition(StackMode.PUSH, sceneName);
			}
		}

		public static void ReplaceScene(string sceneName)
		{
			if (s_instance == null)
			{
				Debug.LogError("InterfaceStack uninitialized");
			}
			else if (s_instance.m_mode != StackMode.NONE)
			{
				Debug.LogError("InterfaceStack already transitioning");
			}
			else if (string.IsNullOrEmpty(sceneName))
			{
				Debug.LogError("InterfaceStack replace scene name empty");
			}
			else
			{
				s_instance.StartTransition(StackMode.REPLACE, sceneName);
			}
		}

		public static void PopScene()
		{
			if (s_instance == null)
			{
				Debug.LogError("InterfaceStack uninitialized");
			}
			else if (s_instance.m_mode != StackMode.NONE)
			{
				Debug.LogError("InterfaceStack already transitioning");
			}
			else
			{
				s_instance.StartTransition(StackMode.POP, null);
			}
		}

		/// <summary>
		/// Accepted only during LOADING. For POP the scene's name is already on top of the stack,
		/// so it is pushed only for PUSH and REPLACE.
		/// </summary>
		public static void SceneLoaded(SceneModel sceneModel)
		{
			if (s_instance == null)
			{
				Debug.LogError("InterfaceStack uninitialized");
			}
			else if (s_instance.m_mode == StackMode.NONE)
			{
				Debug.LogError("InterfaceStack not transitioning");
			}
			else if (s_instance.m_transition != Transition.LOADING)
			{
				Debug.LogError("InterfaceStack not loading: " + s_instance.m_transition);
			}
			else if (sceneModel == null)
			{
				Debug.LogError("InterfaceStack scene model missing");
			}
			else
			{
				if (s_instance.m_mode != StackMode.POP)
				{
					s_instance.m_sceneStack.Push(Application.loadedLevelName);
				}
				s_instance.m_sceneModel = sceneModel;
				s_instance.m_transition = Transition.FADE_IN;
				s_instance.m_nextScene = null;
			}
		}

		/// <summary>
		/// The current top popup is hidden before the new one is pushed and shown.
		/// </summary>
		public static void PushPopup(PopupModel popup)
		{
			if (s_instance == null)
			{
				Debug.LogError("InterfaceStack uninitialized");
			}
			else if (popup == null)
			{
				Debug.LogError("InterfaceStack popup missing");
			}
			else
			{
				if (s_instance.m_popupStack.Count > 0)
				{
					s_instance.m_popupStack.Peek().Hide();
				}
				s_instance.m_popupStack.Push(popup);
				popup.Show();
			}
		}

		/// <summary>
		/// Hides and removes the top popup, then shows the popup beneath it if there is one.
		/// </summary>
		public static void PopPopup()
		{
			if (s_instance == null)
			{
				Debug.LogError("InterfaceStack uninitialized");
			}
			else if (s_instance.m_popupStack.Count < 1)
			{
				Debug.LogError("InterfaceStack popup stack empty");
			}
			else
			{
				s_instance.m_popupStack.Peek().Hide();
				s_instance.m_popupStack.Pop();
				if (s_instance.m_popupStack.Count > 0)
				{
					s_instance.m_popupStack.Peek().Show();
				}
			}
		}

		/// <summary>
		/// Returns false when there is no instance or no tutorial model; otherwise it returns the
		/// model's result.
		/// </summary>
		public static bool StartTutorial(TutorialData tutorial, TutorialModel.ExitHandler exitHandler)
		{
			if (s_instance == null)
			{
				Debug.LogError("InterfaceStack empty");
			}
			else if (s_instance.m_tutorialModel == null)
			{
				Debug.LogError("InterfaceStack tutorial empty");
			}
			else
			{
				return s_instance.m_tutorialModel.StartTutorial(tutorial, exitHandler);
			}
			return false;
		}

		public static void TutorialActorUpdate(TutorialActor actor)
		{
			if (s_instance == null)
			{
				Debug.LogError("InterfaceStack empty");
			}
			else if (s_instance.m_tutorialModel == null)
			{
				Debug.LogError("InterfaceStack tutorial empty");
			}
			else if (s_instance.m_tutorialModel != null)
			{
				s_instance.m_tutorialModel.UpdateActor(actor);
			}
		}

		public static void TutorialPositionUpdate(Int2 position)
		{
			if (s_instance == null)
			{
				Debug.LogError("InterfaceStack empty");
			}
			else if (s_instance.m_tutorialModel == null)
			{
				Debug.LogError("InterfaceStack tutorial empty");
			}
			else
			{
				s_instance.m_tutorialModel.UpdatePosition(position);
			}
		}

		/// <summary>
		/// Clicks stay disabled until EndTransition runs after the fade-in, or after an unexpected
		/// state.
		/// </summary>
		private void StartTransition(StackMode mode, string sceneName)
		{
			InputBase.DisableClicks();
			m_mode = mode;
			m_lastMode = m_mode;
			m_transition = Transition.FADE_OUT;
			m_nextScene = sceneName;
			m_fadeTime = 0f;
		}

		private void EndTransition()
		{
			m_mode = StackMode.NONE;
			m_transition = Transition.NONE;
			m_nextScene = null;
			m_fadeTime = 0f;
			InputBase.EnableClicks();
		}
	}
}
