/*
 * Wraps a pooled Unity GameObject and mirrors its local position, rotation, scale and active flag
 * in a TransformCache, writing to the engine only when a value changes. Containers come from a
 * static ContainerPool, which ContainerPool.Initialize creates once. TakeFrom names and parents a
 * container; Release tears it down and parks its GameObject under a root object that survives
 * scene loads. Each container keeps a linked list of its children, and each child holds its own
 * node, so detaching takes constant time. Releasing a container releases its whole subtree. Nearly
 * every accessor first calls Usable, which logs when the container is uninitialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuareVia
{
    public class ContainerCache
    {
        /// <summary>
        /// Counts containers built by every subclass; the pre-increment gives the first one index
        /// 1, used in default names.
        /// </summary>
        private static int s_newCount = 0;
        /// <summary>
        /// Shared empty list, so children always yields an enumerator even when a container has
        /// none.
        /// </summary>
        private static LinkedList<ContainerCache> s_noChildren = new LinkedList<ContainerCache>();

        public class ContainerPool : PoolBase<ContainerCache>
        {
            private static GameObject s_rootGameObject = null;

            public ContainerPool() : base("ContainerPool") { }

            /// <summary>
            /// Must run once before TakeFrom or Release. A second call logs an error and keeps the
            /// first pool.
            /// </summary>
            public static void Initialize(int initialSize, int expandSize)
            {
                if (s_containerPool != null)
                {
                    Debug.LogError("ContainerCache pool already initialized");
                    return;
                }

                s_containerPool = new ContainerPool();

                s_rootGameObject = new GameObject(s_containerPool.poolName);
                GameObject.DontDestroyOnLoad(s_rootGameObject);

                s_containerPool.InitializePool(initialSize, expandSize);
            }

            public static ContainerCache TakeFrom(string name, ContainerCache parent)
            {
                if (s_containerPool == null)
                {
                    Debug.LogError("ContainerCache pool uninitialized");
                    return null;
                }

                ContainerCache container = s_containerPool.Take();
                // If the taken container is still initialized, InitializeContainer logs an error
                // and leaves its name and parent unchanged.
                container.InitializeContainer(name, parent);

                return container;
            }

            public override void Return(ContainerCache item)
            {
                // Uninitialize leaves an unparented object at the scene root; this moves it under
                // the persistent root so idle containers survive scene loads.
                item.gameObject.transform.parent = s_rootGameObject.transform;
                base.Return(item);
            }

            protected override void ExpandPool(int count)
            {
                // The pre-decrement runs the body exactly count times: count 3 visits 2, 1 and 0.
                while (--count >= 0)
                {
                    ContainerCache item = new ContainerCache("container");
                    item.gameObject.transform.parent = s_rootGameObject.transform;

                    base.Return(item);
                }
            }
        }

        private static ContainerPool s_containerPool = null;

        private int m_newIndex = 0;
        protected int newIndex { get { return m_newIndex; } }

        private string m_type;

        private string m_name;
        public string name { get { return m_name; } }

        private GameObject m_gameObject;
        protected GameObject gameObject { get { return m_gameObject; } }
        /// <summary>
        /// Unlike the protected gameObject, returns null (after logging) when the container is
        /// uninitialized.
        /// </summary>
        public GameObject self { get { return Usable() ? m_gameObject : null; } }

        private TransformCache m_transform;
        private bool m_containerInit;

        public virtual bool initialized { get { return m_containerInit; } }

        public Vector3 position 
        { 
            get 
            {
                // Usable is called only for its log; the cached value is returned even when
                // uninitialized.
                Usable();
                return cachePos; 
            }
            set { if (Usable()) { cachePos = value; } }
        }

        public Vector3 eulerAngles 
        { 
            get 
            { 
                Usable();
                return cacheEulerAngles; 
            }
            set { if (Usable()) { cacheEulerAngles = value; } }
        }

        public Vector3 scale 
        { 
            get
            {
                Usable();
                return cacheScale; 
            } 
            set { if (Usable()) { cacheScale = value; } }
        }

        public bool active 
        { 
            get 
            {
                Usable();
                return cacheActive; 
            } 
            set { if (Usable()) { cacheActive = value; } }
        }

        private ContainerCache m_parent;
        public ContainerCache parent 
        { 
            get 
            {
                Usable();
                return m_parent; 
            }
            // Detaching moves the object to the scene root, then attaching moves it under the new
            // parent. Unity keeps the world position across reparenting, so the local cache is
            // re-read afterwards. Example: a child at world x 5 put under a parent at x 2 now has
            // local x 3. Assigning the current parent again moves the child to the end of the
            // list.
            set
            {
                if (Usable())
                {
                    if (m_parent != null)
                    {
                        m_parent.RemoveChild(this);
                        m_parent = null;
                    }

                    if (value != null)
                        value.AddChild(this);

                    m_transform.Set(m_gameObject);
                }
            }
        }

        // contextless order cache: parent/child.
        private LinkedListNode<ContainerCache> m_parentNode;
        /// <summary>
        /// Children in insertion order; null while there are none.
        /// </summary>
        private LinkedList<ContainerCache> m_children;

        public IEnumerator<ContainerCache> children { get { return m_children != null ? m_children.GetEnumerator() : s_noChildren.GetEnumerator(); } }

        protected ContainerCache(string type)
        {
            m_newIndex = ++s_newCount;
            m_type = string.IsNullOrEmpty(type) ? "unknown" : type;

            m_name = FormatName(null);
            m_gameObject = new GameObject(m_name);
            // Starts inactive; m_transform keeps its default until InitializeContainer reads the
            // GameObject.
            m_gameObject.SetActive(false);
        }

        /// <summary>
        /// Uninitialize runs first, so children are released and the object is deactivated and
        /// detached before the pool reparents it. SpriteCache overrides this to return to its own
        /// pool.
        /// </summary>
        public virtual void Release()
        {
            if (s_containerPool == null)
            {
                Debug.LogError("ContainerCache pool uninitialized");
                return;
            }

            Uninitialize();
            s_containerPool.Return(this);
        }

        protected string FormatName(string newName)
        {
            // With type "sprite" and index 3, an empty or null name gives "sprite<3>"; any other
            // name is used as given.
            return string.IsNullOrEmpty(newName) ? m_type + "<" + m_newIndex + ">" : newName;
        }

        protected void InitializeContainer(string newName, ContainerCache parent)
        {
            newName = FormatName(newName);

            if (m_containerInit)
            {
                Debug.LogError(newName + " already initialized");
                return;
            }

            m_gameObject.name = m_name = newName;

            if (parent != null)
            {
                if (parent.m_children == null)
                    parent.m_children = new LinkedList<ContainerCache>();

                // Links into the parent's list directly, because AddChild rejects children that
                // are not yet initialized. The stored node lets RemoveChild unlink in constant
                // time.
                m_parentNode = parent.m_children.AddLast(this);

                m_parent = parent;
                m_gameObject.transform.parent = parent.m_gameObject.transform;
            }
            else
                m_gameObject.transform.parent = null;
            
            // Re-reads the local values after reparenting, since they change with the parent, and
            // picks up whatever state the pooled object held.
            m_transform.Set(m_gameObject);

            m_containerInit = true;
        }

        protected virtual void Uninitialize()
        {
            if (!m_containerInit)
            {
                Debug.LogWarning(name + " already uninitialized");
                return;
            }

            if (m_parent != null)
                m_parent.RemoveChild(this);

            if (m_children != null)
            {
                // Each child is unlinked here and its parent fields are cleared before its
                // Release. The child's own Uninitialize therefore skips RemoveChild, which would
                // otherwise try to remove a node already taken out of this list. Because Release
                // recurses, grandchildren are released too.
                while (m_children.Count > 0)
                {
                    LinkedListNode<ContainerCache> node = m_children.First;
                    m_children.RemoveFirst();

                    if (node.Value.m_parentNode != node)
                        Debug.LogError(m_name + " child " + node.Value.m_name + " parent node mismatch");

                    node.Value.m_parentNode = null;
                    node.Value.m_parent = null;

                    node.Value.Release();
                }
            }

            // Goes through the cache setter, so the GameObject is deactivated and the cache agrees
            // with it.
            cacheActive = false;

            m_containerInit = false;
        }

        /// <summary>
        /// Reads the virtual initialized, so subclasses with extra setup state are covered.
        /// </summary>
        protected virtual bool Usable()
        { 
            if (initialized) 
                return true;

            Debug.LogError(m_name + " uninitialized");
            return false;
        }

        // cache.
        public void Get(ref TransformCache transform)
        {
            if (Usable())
                transform.Set(m_transform);
            else
                transform.Reset();
        }

        /// <summary>
        /// Each field goes through its change-checking setter, so unchanged values cost no engine
        /// call.
        /// </summary>
        public void Set(TransformCache transform)
        {
            if (Usable())
            {
                cachePos = transform.position;
                cacheEulerAngles = transform.eulerAngles;
                cacheScale = transform.scale;
                cacheActive = transform.active;
            }
        }

        public void Set(Vector3 position, Vector3 eulerAngles, Vector3 scale, BoolActive active)
        {
            if (Usable())
            {
                cachePos = position;
                cacheEulerAngles = eulerAngles;
                cacheScale = scale;
                cacheActive = active == BoolActive.ACTIVE;
            }
        }

        /// <summary>
        /// Skips Usable, so subclasses can apply state while they are still initializing.
        /// </summary>
        protected void DirectSet(TransformCache transform)
        {
            cachePos = transform.position;
            cacheEulerAngles = transform.eulerAngles;
            cacheScale = transform.scale;
            cacheActive = transform.active;
        }

        protected Vector3 cachePos
        {
            get { return m_transform.position; }
            set
            {
                // Writes to Unity only on change. Unity's Vector3 comparison is approximate, so
                // differences below its tolerance are not written.
                if (m_transform.position != value)
                    m_gameObject.transform.localPosition = m_transform.position = value;
            }
        }

        protected Vector3 cacheEulerAngles
        {
            get { return m_transform.eulerAngles; }
            set
            {
                if (m_transform.eulerAngles != value)
                    m_gameObject.transform.localEulerAngles = m_transform.eulerAngles = value;
            }
        }

        protected Vector3 cacheScale
        {
            get { return m_transform.scale; }
            set
            {
                if (m_transform.scale != value)
                    m_gameObject.transform.localScale = m_transform.scale = value;
            }
        }

        protected bool cacheActive
        {
            get { return m_transform.active; }
            set
            {
                // SetActive sets the object's own active flag, matching what TransformCache.Set
                // reads back from activeSelf.
                if (m_transform.active != value)
                {
                    m_transform.active = value;
                    m_gameObject.SetActive(m_transform.active);
                }
            }
        }

        /// <summary>
        /// Refuses a null child, an uninitialized child, or one still linked to a parent; callers
        /// must detach the child first.
        /// </summary>
        private void AddChild(ContainerCache child)
        {
            if (!Usable())
                return;

            if (child == null)
            {
                Debug.LogWarning(m_name + " add child null");
                return;
            }

            if (!child.initialized)
            {
                Debug.LogError(m_name + " add child uninitialized");
                return;
            }

            if (child.m_parentNode != null)
            {
                Debug.LogError(m_name + " add child already parented");
                return;
            }

            if (m_children == null)
                m_children = new LinkedList<ContainerCache>();

            child.m_parent = this;
            child.m_parentNode = m_children.AddLast(child);
            child.m_gameObject.transform.parent = m_gameObject.transform;
        }

        /// <summary>
        /// The child goes to the scene root. An empty list is dropped to null, so children falls
        /// back to the shared empty list.
        /// </summary>
        private void RemoveChild(ContainerCache child)
        {
            if (!Usable())
                return;
    
            if (child == null)
            {
                Debug.LogWarning(m_name + " remove child null");
                return;
            }

            if (child.m_parent != this)
            {
                Debug.LogError(m_name + " remove child not parented");
                return;
            }

            child.m_gameObject.transform.parent = null;
            m_children.Remove(child.m_parentNode);

            child.m_parentNode = null;
            child.m_parent = null;

            if (m_children.Count < 1)
                m_children = null;
        }
    }
}
