/*
 * Extends ContainerCache with a SpriteRenderer, added once per GameObject, and a RenderCache copy
 * of its sprite, material, color, sorting layer and order, so property setters touch the renderer
 * only on change. Sprites come from a separate static SpritePool with its own persistent root
 * object. TakeFrom yields a blank sprite, while Duplicate copies another sprite's render state. A
 * sprite counts as initialized only when its container part and sprite part both are. Release
 * clears both parts and returns it to the sprite pool. The renderer stays disabled while no sprite
 * is assigned.
 */
using UnityEngine;

namespace QuareVia
{
    public class SpriteCache : ContainerCache
    {
        public class SpritePool : PoolBase<SpriteCache>
        {
            private static GameObject s_rootGameObject = null;

            public SpritePool() : base("SpritePool") { }

            public static void Initialize(int initialSize, int expandSize)
            {
                if (s_spritePool != null)
                {
                    Debug.LogError("SpriteCache pool already initialized");
                    return;
                }

                s_spritePool = new SpritePool();

                s_rootGameObject = new GameObject(s_spritePool.poolName);
                GameObject.DontDestroyOnLoad(s_rootGameObject);

                s_spritePool.InitializePool(initialSize, expandSize);
            }

            public static SpriteCache TakeFrom(string name, ContainerCache parent)
            {
                if (s_spritePool == null)
                {
                    Debug.LogError("SpriteCache pool uninitialized");
                    return null;
                }

                SpriteCache sprite = s_spritePool.Take();
                sprite.InitializeSprite(name, null, parent);

                return sprite;
            }

            /// <summary>
            /// Copies only render state. The copy's transform comes from its pooled GameObject,
            /// re-read under the new parent, not from the original.
            /// </summary>
            public static SpriteCache Duplicate(string name, SpriteCache original, ContainerCache parent)
            {
                if (s_spritePool == null)
                {
                    Debug.LogError("SpriteCache pool uninitialized");
                    return null;
                }

                if (original == null)
                {
                    Debug.LogError("Original sprite null");
                    return null;
                }

                SpriteCache dup = s_spritePool.Take();
                dup.InitializeSprite(name, original, parent);
                return dup;
            }

            /// <summary>
            /// Parks the object under the sprite pool's persistent root, like the container pool
            /// does.
            /// </summary>
            public override void Return(SpriteCache item)
            {
                item.gameObject.transform.parent = s_rootGameObject.transform;
                base.Return(item);
            }

            protected override void ExpandPool(int count)
            {
                while (--count >= 0)
                {
                    SpriteCache item = new SpriteCache("sprite");
                    item.gameObject.transform.parent = s_rootGameObject.transform;

                    base.Return(item);
                }
            }
        }

        private static SpritePool s_spritePool = null;

        private SpriteRenderer m_spriteRenderer;
        private RenderCache m_render;
        private bool m_spriteInit;

        /// <summary>
        /// Both flags are needed, so Usable fails on a sprite whose container part is set up but
        /// whose sprite part is not.
        /// </summary>
        public override bool initialized { get { return base.initialized && m_spriteInit; } }
        public Sprite sprite 
        { 
            get 
            { 
                return Usable() ? m_render.sprite : null; 
            } 
            set 
            { 
                if (Usable() && m_render.sprite != value)
                {
                    m_spriteRenderer.sprite = m_render.sprite = value; 
                    // Enabling follows the sprite: assigning null hides the renderer, and a
                    // non-null sprite shows it.
                    m_spriteRenderer.enabled = m_render.sprite != null;
                }
            } 
        }
        public Material material 
        { 
            get 
            { 
                return Usable() ? m_render.material : null; 
            } 
            set 
            {
                if (Usable() && m_render.material != value)
                    m_spriteRenderer.material = m_render.material = value; 
            } 
        }
        public Color color 
        { 
            get 
            { 
                // Usable is called only for its log; the cached color is returned regardless.
                Usable(); 

                return m_render.color; 
            } 
            set 
            {
                if (Usable() && m_render.color != value)
                    m_spriteRenderer.color = m_render.color = value; 
            } 
        }
        public string layer 
        { 
            get 
            { 
                Usable(); 

                return m_render.layer; 
            } 
            set 
            {
                if (Usable() && m_render.layer != value)
                    m_spriteRenderer.sortingLayerName = m_render.layer = value; 
            } 
        }
        public int order 
        {
            get 
            { 
                Usable(); 

                return m_render.order; 
            } 
            set 
            { 
                if (Usable() && m_render.order != value)
                    m_spriteRenderer.sortingOrder = m_render.order = value; 
            } 
        }

        protected SpriteCache(string type) : base(type)
        { 
            // The renderer is added once and reused on every pool cycle, so it keeps its last
            // settings until InitializeSprite reseeds the cache.
            m_spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            m_spriteRenderer.enabled = false;
        }

        /// <summary>
        /// Dispatches to the sprite-level Uninitialize, so the sprite part is cleared before the
        /// container part, then returns to the sprite pool.
        /// </summary>
        public override void Release()
        {
            if (s_spritePool == null)
            {
                Debug.LogError("SpriteCache pool uninitialized");
                return;
            }

            Uninitialize();
            s_spritePool.Return(this);
        }

        protected void InitializeSprite(string newName, SpriteCache original, ContainerCache parent)
        {
            newName = FormatName(newName);

            if (m_spriteInit)
            {
                Debug.LogError(newName + " already initialized");
                return;
            }

            InitializeContainer(newName, parent);
            // Stays disabled until a sprite is set. DirectSet below re-enables it when the
            // original has one. The sprite a pooled renderer held is cleared, so setting the same
            // one again counts as a change.
            m_spriteRenderer.enabled = false;
            m_spriteRenderer.sprite = null;
            // Seeds the cache from the renderer, so material, color, layer and order left from an
            // earlier use stay in step with it.
            m_render.Set(m_spriteRenderer);

            // Uses DirectSet because Usable still fails while m_spriteInit is false.
            if (original != null)
                DirectSet(original.m_render);

            m_spriteInit = true;
        }

        /// <summary>
        /// Clears the sprite part first; the base then releases children, detaches the object and
        /// deactivates it.
        /// </summary>
        protected override void Uninitialize()
        {
            if (!m_spriteInit)
            {
                Debug.LogWarning(name + " already uninitialized");
                return;
            }

            m_spriteRenderer.enabled = false;
            m_spriteInit = false;

            base.Uninitialize();
        }

        // cache.
        public void Get(ref RenderCache render)
        {
            if (Usable())
                render.Set(m_render);
            else
                render.Reset();
        }

        public void Get(ref RenderCache render, ref TransformCache transform)
        {
            if (Usable())
            {
                render.Set(m_render);
                base.Get(ref transform);
            }
            else
            {
                render.Reset();
                transform.Reset();
            }
        }

        /// <summary>
        /// Unlike the property setters, this writes all five fields to the renderer without
        /// comparing them first.
        /// </summary>
        public void Set(Sprite sprite, Material material, Color color, string layer, int order)
        {
            RenderCache render = new RenderCache(sprite, material, color, layer, order);

            Set(render);
        }

        public void Set(RenderCache render)
        {
            if (Usable())
                DirectSet(render);
        }

        public void Set(RenderCache render, TransformCache transform)
        {
            if (Usable())
            {
                DirectSet(render);
                base.DirectSet(transform);
            }
        }

        /// <summary>
        /// Writes every field, whether or not it changed. The renderer ends up enabled exactly when
        /// the new sprite is non-null.
        /// </summary>
        protected void DirectSet(RenderCache render)
        {
            m_spriteRenderer.sprite = m_render.sprite = render.sprite;
            m_spriteRenderer.material = m_render.material = render.material;
            m_spriteRenderer.color = m_render.color = render.color;
            m_spriteRenderer.sortingLayerName = m_render.layer = render.layer;
            m_spriteRenderer.sortingOrder = m_render.order = render.order;
            m_spriteRenderer.enabled = m_render.sprite != null;
        }
    }
}
