/*
 * Value-type snapshot of a SpriteRenderer's sprite, material, color, sorting layer name and order.
 * SpriteCache keeps one as its cached render state, and callers use it to pass render state by
 * value.
 */
using UnityEngine;

namespace QuareVia
{
    public struct RenderCache
    {
        public const string DEFAULT_LAYER = "Default";

        public Sprite sprite;
        public Material material;
        
        public Color color;
        public string layer;
        public int order;

        public RenderCache(Sprite sprite, Material material, Color color, string layer, int order)
        {
            this.sprite = sprite;
            this.material = material;

            this.color = color;
            this.layer = layer;

            this.order = order;
        }

        public RenderCache(RenderCache copy)
        {
            this.sprite = copy.sprite;
            this.material = copy.material;

            this.color = copy.color;
            this.layer = copy.layer;

            this.order = copy.order;
        }

        /// <summary>
        /// Blank state: no sprite or material, white color, the "Default" layer, order 0.
        /// </summary>
        static RenderCache s_reset = new RenderCache(null, null, Color.white, DEFAULT_LAYER, 0);
        public static RenderCache reset { get { return s_reset; } }

        /// <summary>
        /// Restores the blank state; SpriteCache.Get uses it when the sprite is uninitialized.
        /// </summary>
        public void Reset()
        {
            Set(s_reset);
        }

        public void Set(RenderCache copy)
        {
            this.sprite = copy.sprite;
            this.material = copy.material;

            this.color = copy.color;
            this.layer = copy.layer;

            this.order = copy.order;
        }

        /// <summary>
        /// Reads the renderer's sorting layer by name, not by id, to match the layer field.
        /// </summary>
        public void Set(SpriteRenderer copy)
        {
            this.sprite = copy.sprite;
            this.material = copy.material;
            this.color = copy.color;
            this.layer = copy.sortingLayerName;
            this.order = copy.sortingOrder;
        }
    }
}
