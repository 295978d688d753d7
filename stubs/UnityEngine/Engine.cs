// Stand-in for the Unity engine's player loop, which does not run here: it keeps the scene's objects,
// calls the lifecycle methods by name, advances coroutines, destroys objects at the end of the frame and
// swaps scenes built from Scenes/<name>.json. Engine's public members are for the host and the tests
// only (the engine has no name for them); nothing in the game calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private static readonly List<GameObject> s_roots = new List<GameObject>();
		private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		private static readonly List<Object> s_destroyQueue = new List<Object>();
		private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		private static string s_pendingScene;
		private static int s_building;
		private static string s_dataPath;

		/// <summary>The folder that holds Resources/ and Scenes/: the program's own folder unless set.</summary>
		public static string dataPath
		{
			get { return s_dataPath ?? AppContext.BaseDirectory; }
			set { s_dataPath = value; }
		}

		public static string loadedLevelName { get; private set; }

		/// <summary>Set by Application.Quit: the host stops running frames.</summary>
		public static bool quitRequested { get; internal set; }

		internal static List<GameObject> roots { get { return new List<GameObject>(s_roots); } }

		internal static bool building { get { return s_building > 0; } }

		/// <summary>Loads the first scene at once, as the engine does at start.</summary>
		public static void LoadFirstScene(string name)
		{
			LoadScene(name);
		}

		/// <summary>Runs one frame: Start where due, Update, coroutines, LateUpdate, then the destroys and
		/// the scene load asked for during the frame.</summary>
		public static void RunFrame()
		{
			Time.time += Time.FRAME;
			foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
			{
				if (IsRunning(behaviour) && !behaviour.m_started)
				{
					behaviour.m_started = true;
					object result = Call(behaviour, "Start");
					if (result is IEnumerator)
					{
						behaviour.StartCoroutine((IEnumerator)result);
					}
				}
			}
			CallAll("Update");
			foreach (Coroutine coroutine in s_coroutines.ToArray())
			{
				Advance(coroutine);
			}
			CallAll("LateUpdate");
			EndFrame();
		}

		/// <summary>Destroys every object, forgets the loaded assets and sets the clock back: a fresh start.</summary>
		public static void Reset()
		{
			EndFrame();
			foreach (GameObject root in s_roots.ToArray())
			{
				root.DestroyNow();
			}
			s_roots.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_destroyQueue.Clear();
			s_pendingScene = null;
			loadedLevelName = null;
			quitRequested = false;
			Time.time = 0f;
			Serializer.Reset();
			PlayerPrefs.Reset();
		}

		/// <summary>Every active component of the type in the loaded scenes, in the order they were made.</summary>
		public static List<T> FindAll<T>() where T : class
		{
			List<T> found = new List<T>();
			foreach (Object component in Object.FindObjectsOfType(typeof(Component)))
			{
				if (component is T)
				{
					found.Add((T)(object)component);
				}
			}
			return found;
		}

		internal static void RequestScene(string name)
		{
			s_pendingScene = name;
		}

		private static void EndFrame()
		{
			while (s_destroyQueue.Count > 0)
			{
				Object obj = s_destroyQueue[0];
				s_destroyQueue.RemoveAt(0);
				obj.DestroyNow();
			}
			if (s_pendingScene != null)
			{
				string name = s_pendingScene;
				s_pendingScene = null;
				foreach (GameObject root in s_roots.ToArray())
				{
					if (!root.m_persistent)
					{
						root.DestroyNow();
					}
				}
				LoadScene(name);
			}
		}

		private static void LoadScene(string name)
		{
			string path = Path.Combine(dataPath, "Scenes", name + ".json");
			if (!File.Exists(path))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded: no file " + path);
				return;
			}
			loadedLevelName = name;
			List<GameObject> built;
			s_building++;
			try
			{
				built = Serializer.BuildScene(File.ReadAllText(path));
			}
			finally
			{
				s_building--;
			}
			foreach (GameObject root in built)
			{
				if (root.activeInHierarchy)
				{
					Wake(root);
				}
			}
		}

		internal static T Build<T>(Func<T> build)
		{
			s_building++;
			try
			{
				return build();
			}
			finally
			{
				s_building--;
			}
		}

		internal static void AddRoot(GameObject gameObject)
		{
			if (!s_roots.Contains(gameObject))
			{
				s_roots.Add(gameObject);
			}
		}

		internal static void RemoveRoot(GameObject gameObject)
		{
			s_roots.Remove(gameObject);
		}

		internal static void Register(MonoBehaviour behaviour)
		{
			s_behaviours.Add(behaviour);
		}

		internal static void Unregister(MonoBehaviour behaviour)
		{
			DisableComponent(behaviour);
			if (behaviour.m_awoken)
			{
				Call(behaviour, "OnDestroy");
			}
			s_behaviours.Remove(behaviour);
			s_coroutines.RemoveAll(c => c.owner == behaviour);
		}

		/// <summary>Moves an object and its children into a scene, or out of it into an asset.</summary>
		internal static void SetAsset(GameObject gameObject, bool asset)
		{
			gameObject.m_asset = asset;
			foreach (Component component in gameObject.m_components)
			{
				if (!asset && component is MonoBehaviour && !s_behaviours.Contains((MonoBehaviour)component))
				{
					Register((MonoBehaviour)component);
				}
			}
			foreach (Transform child in gameObject.transform.children)
			{
				SetAsset(child.gameObject, asset);
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			if (!s_destroyQueue.Contains(obj))
			{
				s_destroyQueue.Add(obj);
			}
		}

		/// <summary>Awake (once) and OnEnable for each behaviour of an object that has just become active,
		/// then for its active children.</summary>
		internal static void Wake(GameObject gameObject)
		{
			foreach (Component component in gameObject.m_components.ToArray())
			{
				if (component is MonoBehaviour && gameObject.activeInHierarchy)
				{
					WakeComponent((MonoBehaviour)component);
				}
			}
			foreach (Transform child in gameObject.transform.children.ToArray())
			{
				if (child.gameObject.activeInHierarchy)
				{
					Wake(child.gameObject);
				}
			}
		}

		internal static void WakeComponent(MonoBehaviour behaviour)
		{
			if (behaviour.m_destroyed)
			{
				return;
			}
			if (!behaviour.m_awoken)
			{
				behaviour.m_awoken = true;
				Call(behaviour, "Awake");
			}
			if (behaviour.enabled && !behaviour.m_onEnabled && !behaviour.m_destroyed && behaviour.gameObject.activeInHierarchy)
			{
				behaviour.m_onEnabled = true;
				Call(behaviour, "OnEnable");
			}
		}

		/// <summary>OnDisable for each enabled behaviour of an object that has just become inactive.</summary>
		internal static void Sleep(GameObject gameObject)
		{
			foreach (Component component in gameObject.m_components.ToArray())
			{
				if (component is MonoBehaviour)
				{
					DisableComponent((MonoBehaviour)component);
				}
			}
			foreach (Transform child in gameObject.transform.children.ToArray())
			{
				Sleep(child.gameObject);
			}
			s_coroutines.RemoveAll(c => c.owner.gameObject == gameObject);
		}

		internal static void DisableComponent(MonoBehaviour behaviour)
		{
			if (behaviour.m_onEnabled)
			{
				behaviour.m_onEnabled = false;
				Call(behaviour, "OnDisable");
			}
		}

		internal static void StartCoroutine(Coroutine coroutine)
		{
			if (Advance(coroutine))
			{
				s_coroutines.Add(coroutine);
			}
		}

		/// <summary>Runs a coroutine to its next yield; false once it has ended.</summary>
		private static bool Advance(Coroutine coroutine)
		{
			if (coroutine.owner.m_destroyed || !coroutine.owner.gameObject.activeInHierarchy)
			{
				s_coroutines.Remove(coroutine);
				return false;
			}
			bool more;
			try
			{
				more = coroutine.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				s_coroutines.Remove(coroutine);
			}
			return more;
		}

		private static bool IsRunning(MonoBehaviour behaviour)
		{
			return !behaviour.m_destroyed && behaviour.m_awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
		}

		private static void CallAll(string methodName)
		{
			foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
			{
				if (IsRunning(behaviour) && behaviour.m_started)
				{
					Call(behaviour, methodName);
				}
			}
		}

		/// <summary>Calls a lifecycle method by name, whatever its access; an exception is logged, as the
		/// engine does, and the frame goes on.</summary>
		private static object Call(MonoBehaviour behaviour, string methodName)
		{
			MethodInfo method = FindMethod(behaviour.GetType(), methodName);
			if (method == null)
			{
				return null;
			}
			try
			{
				return method.Invoke(behaviour, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static MethodInfo FindMethod(Type type, string methodName)
		{
			string key = type.FullName + "." + methodName;
			MethodInfo method;
			if (!s_methods.TryGetValue(key, out method))
			{
				for (Type t = type; t != null && method == null; t = t.BaseType)
				{
					method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				s_methods[key] = method;
			}
			return method;
		}
	}
}
