/*
 * After the frame's Update calls, moves this object to the target's x and y, keeping its own z.
 */
using UnityEngine;

namespace QuareVia
{
    public class CameraFollow : MonoBehaviour
    {
        public Transform target;

        void LateUpdate()
        {
            ForceUpdate();
        }

        public void ForceUpdate()
        {
            transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
        }
    }
}
