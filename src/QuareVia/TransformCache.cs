/*
 * Value-type snapshot of an object's local position, Euler rotation, scale and own active flag.
 * ContainerCache keeps one as its cached view of a GameObject and uses it to pass transform state
 * by value.
 */
using UnityEngine;

namespace QuareVia
{
    public struct TransformCache
    {
        public Vector3 position;
        public Vector3 eulerAngles;
        public Vector3 scale;
        public bool active;

        /// <summary>
        /// Turns the BoolActive enum into a bool: only ACTIVE gives true.
        /// </summary>
        public TransformCache(Vector3 position, Vector3 eulerAngles, Vector3 scale, BoolActive active)
        {
            this.position = position;
            this.eulerAngles = eulerAngles;
            this.scale = scale;
            this.active = active == BoolActive.ACTIVE;
        }

        public TransformCache(TransformCache copy)
        {
            this.position = copy.position;
            this.eulerAngles = copy.eulerAngles;
            this.scale = copy.scale;
            this.active = copy.active;
        }

        /// <summary>
        /// Identity-like defaults: zero position and rotation, unit scale, inactive.
        /// </summary>
        static TransformCache s_reset = new TransformCache(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.INACTIVE);
        public static TransformCache reset { get { return s_reset; } }

        public void Reset()
        { 
            Set(s_reset);
        }

        public void Set(TransformCache copy)
        {
            this.position = copy.position;
            this.eulerAngles = copy.eulerAngles;
            this.scale = copy.scale;
            this.active = copy.active;
        }

        /// <summary>
        /// Reads local values and activeSelf, the object's own flag, so a child under an inactive
        /// parent is still recorded as active.
        /// </summary>
        public void Set(GameObject gameObject)
        {
            this.position = gameObject.transform.localPosition;
            this.eulerAngles = gameObject.transform.localEulerAngles;
            this.scale = gameObject.transform.localScale;
            this.active = gameObject.activeSelf;
        }
    }
}
