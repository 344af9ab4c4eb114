/*
 * Each frame, projects followTarget's position plus offset through m_camera to screen space and
 * moves this object's RectTransform there.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenriNex
{
    public class UIFollow : MonoBehaviour
    {
        public Vector3 offset;

        public Transform followTarget;

        public Camera m_camera;

        private void Update()
        {
            Vector2 _pos = m_camera.WorldToScreenPoint(followTarget.position + offset);
            GetComponent<RectTransform>().position = _pos;
        }
    }
}
