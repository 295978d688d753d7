/*
 * Floating hit marker: Create spawns the hit prefab at a world position and applies a Data
 * description (icon, amount text with shadow, colors, offset). Start then zeroes the scale so
 * Update can grow it to SCALE_MAX over the first half of the animation, hold it, and mark it
 * complete. Owners poll UpdateCheck with a ref to their field, which destroys the object and nulls
 * the field once complete; Release destroys it immediately.
 */
using QuareVia;
using UnityEngine;

namespace Dungeon
{
    public class HitAnim : MonoBehaviour
    {
        /// <summary>
        /// Immutable description of a hit marker; the constructors differ only in where the sprite,
        /// colors and text offset come from.
        /// </summary>
        public class Data
        {
            private Int2    m_pos;
            private Sprite  m_sprite;
            private Color   m_spriteColor;
            private string  m_text;
            private Color   m_shadowColor;
            private Color   m_textColor;
            private float   m_textOffsetY;

            public Data(Int2 pos, int points, AspectInfo aspect)
            {
                // The number is shown without sign and zero shows no text, e.g. -12 displays "12"
                // and 0 hides the text meshes.
                string text = (points != 0 ? Mathf.Abs(points).ToString() : string.Empty);
                if (aspect != null)
                {
                    Initialize(pos, aspect.iconSprite, Color.white, text, Color.white, Color.black, aspect.textOffsetY);
                }
                else
                {
                    Initialize(pos, null, Color.white, text, Color.white, Color.black, 0);
                }
            }

            public Data(Int2 pos, int points, Color shadowColor, Color textColor, Sprite sprite)
            {
                string text = (points != 0 ? Mathf.Abs(points).ToString() : string.Empty);
                Initialize(pos, sprite, Color.white, text, shadowColor, textColor, 0);
            }

            public Data(Int2 pos, string text, Color shadowColor, Color textColor)
            {
                Initialize(pos, null, Color.white, text, shadowColor, textColor, 0);
            }

            public Int2 pos         { get { return m_pos; } }
            public Sprite sprite    { get { return m_sprite; } }
            public Color spriteColor{ get { return m_spriteColor; } }
            public string text      { get { return m_text; } }
            public Color shadowColor{ get { return m_shadowColor; } }
            public Color textColor  { get { return m_textColor; } }
            public float textOffsetY{ get { return m_textOffsetY; } }

            private void Initialize(Int2 pos, Sprite sprite, Color spriteColor, string text, Color shadowColor, Color textColor, float textOffsetY)
            {
                m_pos = pos;
                m_sprite = sprite;
                m_spriteColor = spriteColor;
                m_text = text;
                m_shadowColor = shadowColor;
                m_textColor = textColor;
                m_textOffsetY = textOffsetY;
            }
        }

        private const string HIT_LAYER = "Overlay";
        /// <summary>
        /// Icon, shadow and text sort in that order, so the text draws over its shadow and both
        /// over the icon.
        /// </summary>
        private const int ICON_ORDER = 10;
        private const int SHADOW_ORDER = 11;
        private const int TEXT_ORDER = 12;
        private const float SCALE_MAX = 3.0f;
        /// <summary>
        /// 0.375 seconds for the full animation; m_time below runs from 0 to 1 over that span.
        /// </summary>
        private const float ANIM_TIME = 0.5f * 0.75f; //animation timing scale

        [Header("Damage")]
        [SerializeField]
        private SpriteRenderer  m_spriteRender;
        [SerializeField]
        private TextMesh	    m_shadowMesh;
        [SerializeField]
        private MeshRenderer    m_shadowRenderer;
        [SerializeField]
        private TextMesh	    m_textMesh;
        [SerializeField]
        private MeshRenderer    m_textRenderer;

        private float   m_time;
        private bool    m_complete;

        public bool complete { get { return m_complete; } }

        private void Start()
        {
            m_time = 0;
            m_complete = false;
            // Start runs after Create, so this overrides the scale of one set in SetVisual and
            // makes the marker grow from nothing.
            transform.localScale = Vector3.zero;
        }

        private void Update()
        {
            if (!m_complete)
            {
                // Example: after 0.09375 seconds m_time is 0.25, giving scale 3.0 * 0.5 = 1.5;
                // from m_time 0.5 to 1 it holds at 3, then completes.
                m_time += Time.deltaTime / ANIM_TIME;
                if (m_time < 0.5f)
                {
                    float val = SCALE_MAX * (m_time * 2);
                    transform.localScale = new Vector3(val, val, 1);
                }
                else if (m_time < 1.0f)
                {
                    transform.localScale = new Vector3(SCALE_MAX, SCALE_MAX, 1);
                }
                else
                {
                    m_complete = true;
                }
            }
        }

        public static HitAnim Create(Data data)
        {
            // Spawned in world space at data.pos with no rotation, not under a parent.
            GameObject go = MonoBehaviour.Instantiate(Master.instance.hitPrefab, new Vector3(data.pos.x, data.pos.y, 0), Quaternion.Euler(Vector3.zero));
            HitAnim hitAnim = go.GetComponent<HitAnim>();
            hitAnim.SetVisual(data);
            return hitAnim;
        }

        public static bool UpdateCheck(ref HitAnim hitAnim)
        {
            if (hitAnim != null)
            {
                // Returns true while the animation runs; complete stays false until Update has
                // advanced m_time past 1.
                if (!hitAnim.complete)
                {
                    return true;
                }
                Object.DestroyImmediate(hitAnim.gameObject);
                hitAnim = null;
            }
            return false;
        }

        public static void Release(ref HitAnim hitAnim)
        {
            if (hitAnim != null)
            {
                Object.DestroyImmediate(hitAnim.gameObject);
                hitAnim = null;
            }
        }

        private void SetVisual(Data data)
        {
            transform.localScale = Vector3.one;

            m_spriteRender.sprite = data.sprite;
            m_spriteRender.color = data.spriteColor;
            m_spriteRender.sortingLayerName = HIT_LAYER;
            m_spriteRender.sortingOrder = ICON_ORDER;
            m_spriteRender.enabled = data.sprite != null;

            if (!string.IsNullOrEmpty(data.text))
            {
                m_shadowMesh.text = data.text;
                m_shadowMesh.color = data.shadowColor;
                Vector3 pos = m_shadowMesh.transform.localPosition;
                // The offset is added to the prefab's own position of each mesh, lifting shadow
                // and text together.
                pos += new Vector3(0, data.textOffsetY, 0);
                m_shadowMesh.transform.localPosition = pos;
                m_shadowRenderer.sortingLayerName = HIT_LAYER;
                m_shadowRenderer.sortingOrder = SHADOW_ORDER;
                m_shadowMesh.GetComponent<Renderer>().enabled = true;

                m_textMesh.text = data.text;
                m_textMesh.color = data.textColor;
                pos = m_textMesh.transform.localPosition;
                pos += new Vector3(0, data.textOffsetY, 0);
                m_textMesh.transform.localPosition = pos;
                m_textRenderer.sortingLayerName = HIT_LAYER;
                m_textRenderer.sortingOrder = TEXT_ORDER;
                m_textMesh.GetComponent<Renderer>().enabled = true;
            }
            else
            {
                m_shadowMesh.GetComponent<Renderer>().enabled = false;
                m_textMesh.GetComponent<Renderer>().enabled = false;
            }
        }
    }
}
