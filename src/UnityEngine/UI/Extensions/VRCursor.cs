/*
 * Moves this object with the mouse, scaled per axis, and forwards trigger enter, exit and
 * left-click events to VRInputModule as pointer events. The most recently entered collider is the
 * click target until an exit clears it.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/VR Cursor")]
    public class VRCursor : MonoBehaviour
    {
        public float xSens;
        public float ySens;
        private Collider currentCollider;
        // Update is called once per frame
        void Update()
        {
            Vector3 position;
            position.x = Input.mousePosition.x * xSens;
            // y is shifted by -1 after scaling; z keeps the current depth, so only x and y follow
            // the mouse.
            position.y = Input.mousePosition.y * ySens - 1.0f;
            position.z = transform.position.z;
            transform.position = position;

            VRInputModule.cursorPosition = transform.position;

            // A Collider tests false when it is null or destroyed.
            if (Input.GetMouseButtonDown(0) && currentCollider)
            {
                VRInputModule.PointerSubmit(currentCollider.gameObject);
            }
        }

        void OnTriggerEnter(Collider other)
        {
            VRInputModule.PointerEnter(other.gameObject);
            currentCollider = other;
        }

        void OnTriggerExit(Collider other)
        {
            VRInputModule.PointerExit(other.gameObject);
            // This clears the target even if another collider still overlaps.
            currentCollider = null;
        }
    }
}
