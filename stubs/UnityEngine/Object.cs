// Stand-in for the Unity engine's object model: Object, ScriptableObject, GameObject, Component,
// Transform, Behaviour and MonoBehaviour, with the engine's lifecycle called by name (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnDestroy) and coroutines. Not the engine itself: see Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string m_name = "";
		internal bool m_destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_name; }
		internal virtual void SetName(string value) { m_name = value ?? ""; }

		private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

		/// <summary>A destroyed object compares equal to null, as in the engine.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			return (aNull && bNull) || (!aNull && !bNull && ReferenceEquals(a, b));
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		/// <summary>
		/// Equals compares references only, so a destroyed object's Equals(null) is false in this
		/// stub, while Unity's Equals treats a destroyed object as null, the same way == does.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Copies an object: a GameObject with its components and children, the GameObject of a
		/// component, or an asset's serialized fields.</summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			return (T)original.Clone(null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = Instantiate(original);
			Transform transform = copy is GameObject ? ((GameObject)(Object)copy).transform : (copy is Component ? ((Component)(Object)copy).transform : null);
			// The rotation argument is ignored in this stub. Unity also sets the copy's world
			// rotation to it.
			if (transform != null)
			{
				transform.position = position;
			}
			return copy;
		}

		internal virtual Object Clone(Transform parent)
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_name = m_name + "(Clone)";
			return copy;
		}

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj))
			{
				Engine.QueueDestroy(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
			{
				obj.DestroyNow();
			}
		}

		internal virtual void DestroyNow()
		{
			m_destroyed = true;
		}

		/// <summary>Keeps the root GameObject of the target across scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject gameObject = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (gameObject != null)
			{
				gameObject.root.m_persistent = true;
			}
		}

		/// <summary>Every live component of the type on an active object of the loaded scenes.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			// This stub gathers only components, so asking for GameObject or a ScriptableObject
			// type gives an empty array. Unity also returns the loaded GameObjects or
			// ScriptableObjects of that type.
			List<Object> found = new List<Object>();
			foreach (GameObject root in Engine.roots)
			{
				root.Collect(type, found);
			}
			return found.ToArray();
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new()
		{
			T instance = new T();
			instance.name = "";
			return instance;
		}

		internal override Object Clone(Transform parent)
		{
			ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(GetType(), true);
			Serializer.CopyFields(this, copy, null);
			copy.name = name + "(Clone)";
			return copy;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class TextAreaAttribute : Attribute
	{
		public readonly int minLines;
		public readonly int maxLines;
		public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		/// <summary>Part of a prefab or asset: not in a scene, so no lifecycle runs on it.</summary>
		internal bool m_asset;
		internal bool m_persistent;
		private readonly Transform m_transform;

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_asset = asset;
			// Every object gets a RectTransform in this stub, where Unity gives a plain Transform
			// unless a RectTransform is asked for.
			m_transform = new RectTransform();
			m_transform.Attach(this);
			m_components.Add(m_transform);
			if (!asset)
			{
				Engine.AddRoot(this);
			}
		}

		public Transform transform { get { return m_transform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get { return !m_destroyed && m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
		}

		internal bool inScene { get { return !m_asset && !m_destroyed; } }

		internal GameObject root
		{
			get
			{
				Transform top = m_transform;
				while (top.parent != null)
				{
					top = top.parent;
				}
				return top.gameObject;
			}
		}

		public void SetActive(bool value)
		{
			if (value == m_activeSelf || m_destroyed)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			WakeOrSleep(wasActive);
		}

		/// <summary>Wakes or puts to sleep what a change of activity or parent turned on or off in a scene.</summary>
		internal void WakeOrSleep(bool wasActive)
		{
			if (inScene && !Engine.building)
			{
				if (!wasActive && activeInHierarchy)
				{
					Engine.Wake(this);
				}
				else if (wasActive && !activeInHierarchy)
				{
					Engine.Sleep(this);
				}
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component component;
			if (typeof(Transform).IsAssignableFrom(type))
			{
				return m_transform;
			}
			component = (Component)Activator.CreateInstance(type, true);
			component.Attach(this);
			m_components.Add(component);
			if (component is MonoBehaviour && inScene)
			{
				Engine.Register((MonoBehaviour)component);
				if (activeInHierarchy && !Engine.building)
				{
					Engine.WakeComponent((MonoBehaviour)component);
				}
			}
			return component;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in m_components)
			{
				if (!component.m_destroyed && type.IsInstanceOfType(component))
				{
					return component;
				}
			}
			return null;
		}

		internal void Collect(Type type, List<Object> found)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			foreach (Component component in m_components)
			{
				if (!component.m_destroyed && type.IsInstanceOfType(component))
				{
					found.Add(component);
				}
			}
			foreach (Transform child in m_transform.children)
			{
				child.gameObject.Collect(type, found);
			}
		}

		internal override Object Clone(Transform parent)
		{
			return Serializer.CloneHierarchy(this);
		}

		internal override void DestroyNow()
		{
			if (m_destroyed)
			{
				return;
			}
			if (inScene && activeInHierarchy)
			{
				Engine.Sleep(this);
			}
			foreach (Transform child in new List<Transform>(m_transform.children))
			{
				child.gameObject.DestroyNow();
			}
			foreach (Component component in new List<Component>(m_components))
			{
				if (component != m_transform)
				{
					component.DestroyNow();
				}
			}
			m_transform.SetParent(null);
			Engine.RemoveRoot(this);
			m_transform.m_destroyed = true;
			m_destroyed = true;
		}
	}

	public class Component : Object
	{
		private GameObject m_gameObject;

		internal void Attach(GameObject gameObject) { m_gameObject = gameObject; }

		public GameObject gameObject { get { return m_gameObject; } }

		public Transform transform { get { return m_gameObject.transform; } }

		internal override string GetName() { return m_gameObject != null ? m_gameObject.name : base.GetName(); }
		internal override void SetName(string value)
		{
			if (m_gameObject != null)
			{
				m_gameObject.name = value;
			}
		}

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }

		internal override Object Clone(Transform parent)
		{
			GameObject copy = Serializer.CloneHierarchy(m_gameObject);
			return copy.m_components[m_gameObject.m_components.IndexOf(this)];
		}

		internal override void DestroyNow()
		{
			if (m_destroyed)
			{
				return;
			}
			if (this is Transform)
			{
				m_gameObject.DestroyNow();
				return;
			}
			if (this is MonoBehaviour)
			{
				Engine.Unregister((MonoBehaviour)this);
			}
			m_gameObject.m_components.Remove(this);
			m_destroyed = true;
		}
	}

	public class Transform : Component
	{
		[SerializeField] private Vector3 m_LocalPosition;
		[SerializeField] private Vector3 m_LocalEulerAngles;
		[SerializeField] private Vector3 m_LocalScale = Vector3.one;
		private Transform m_parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_parent)
			{
				return;
			}
			Vector3 position = this.position;
			Vector3 euler = eulerAngles;
			bool wasActive = gameObject.activeInHierarchy;
			if (m_parent != null)
			{
				m_parent.children.Remove(this);
			}
			else
			{
				Engine.RemoveRoot(gameObject);
			}
			m_parent = parent;
			if (parent != null)
			{
				parent.children.Add(this);
				if (gameObject.m_asset != parent.gameObject.m_asset)
				{
					Engine.SetAsset(gameObject, parent.gameObject.m_asset);
				}
			}
			else if (!gameObject.m_asset && !gameObject.m_destroyed)
			{
				Engine.AddRoot(gameObject);
			}
			// Scale is not adjusted here. Unity's SetParent with worldPositionStays also changes
			// the local scale so that the world scale is kept.
			if (worldPositionStays)
			{
				this.position = position;
				eulerAngles = euler;
			}
			gameObject.WakeOrSleep(wasActive);
		}

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Vector3 localEulerAngles { get { return m_LocalEulerAngles; } set { m_LocalEulerAngles = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		/// <summary>The world position, through each parent's position, rotation and scale.</summary>
		public Vector3 position
		{
			get { return m_parent == null ? m_LocalPosition : m_parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		/// <summary>World angles, summed along the parents (exact for turns about one axis, as in 2D).</summary>
		public Vector3 eulerAngles
		{
			get { return m_parent == null ? m_LocalEulerAngles : m_parent.eulerAngles + m_LocalEulerAngles; }
			set { m_LocalEulerAngles = m_parent == null ? value : value - m_parent.eulerAngles; }
		}

		private Vector3 TransformPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Euler(m_LocalEulerAngles) * Vector3.Scale(m_LocalScale, point) + m_LocalPosition;
			return m_parent == null ? local : m_parent.TransformPoint(local);
		}

		private Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = m_parent == null ? point : m_parent.InverseTransformPoint(point);
			Vector3 turned = Quaternion.Euler(-m_LocalEulerAngles) * (local - m_LocalPosition);
			return new Vector3(Divide(turned.x, m_LocalScale.x), Divide(turned.y, m_LocalScale.y), Divide(turned.z, m_LocalScale.z));
		}

		private static float Divide(float value, float scale) { return scale == 0f ? 0f : value / scale; }
	}

	public class Behaviour : Component
	{
		[SerializeField] private bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				MonoBehaviour behaviour = this as MonoBehaviour;
				if (behaviour != null && gameObject.inScene && gameObject.activeInHierarchy && !Engine.building)
				{
					if (value)
					{
						Engine.WakeComponent(behaviour);
					}
					else
					{
						Engine.DisableComponent(behaviour);
					}
				}
			}
		}
	}

	public sealed class Coroutine
	{
		internal readonly IEnumerator routine;
		internal readonly MonoBehaviour owner;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_onEnabled;
		internal bool m_started;

		/// <summary>Calls the named method, which returns an IEnumerator, and advances it once a frame.</summary>
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo method = Engine.FindMethod(GetType(), methodName);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine((IEnumerator)method.Invoke(this, null));
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(this, routine);
			Engine.StartCoroutine(coroutine);
			return coroutine;
		}
	}
}
