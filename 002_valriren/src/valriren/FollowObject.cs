using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Keeps its object at the same offset from a target object while the target is active; when
    /// the target goes away it stays where it was.
    /// </summary>
    public class FollowObject : PvpBehaviour
    {
        protected Transform m_target;
        protected Vector3 m_offset = Vector3.zero;

        public Transform target
        {
            get { return m_target; }
        }

        /// <summary>
        /// Follows the object from the current position on.
        /// </summary>
        public void Follow(GameObject go)
        {
            if (go == null)
            {
                m_target = null;
                return;
            }
            m_target = go.transform;
            m_offset = transform.position - m_target.position;
        }

        public void StopFollow()
        {
            m_target = null;
        }

        protected override void RealUpdate()
        {
            base.RealUpdate();
            if (m_target == null)
            {
                return;
            }
            if (!m_target.gameObject.activeInHierarchy)
            {
                m_target = null;
                return;
            }
            transform.position = m_target.position + m_offset;
        }

        protected override void OnDisable()
        {
            // A pooled point must not follow its old target when it is reused.
            m_target = null;
            base.OnDisable();
        }
    }
}
