/*
 * Serializable pair of center and size, so Unity can store the struct in serialized fields.
 */
using UnityEngine;

namespace valriren.UI
{
    [System.Serializable]
    public struct BoxColliderBounds
    {
        public Vector3 center;
        public Vector3 size;
    }
} // namespace valriren.UI
