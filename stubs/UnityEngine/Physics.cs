// Stand-in for Unity's colliders and physics queries: colliders keep their shape and give their world bounds;
// ray and sphere casts never hit, because no physics scene runs.
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's, Collider.enabled is a plain field here, and Physics has only these few
    /// overloads.
    /// </summary>
    public struct Ray
    {
        private readonly Vector3 m_origin;
        private readonly Vector3 m_direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_origin = origin;
            m_direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return m_origin; }
        }

        /// <summary>Always of unit length.</summary>
        public Vector3 direction
        {
            get { return m_direction; }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The world axis-aligned box around the collider.</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        /// <summary>The world axis-aligned box around a local box of the transform.</summary>
        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Vector3 ext = local.extents;
            var result = new Bounds(t.TransformPoint(local.center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -ext.x : ext.x, (i & 2) == 0 ? -ext.y : ext.y, (i & 4) == 0 ? -ext.z : ext.z);
                result.Encapsulate(t.TransformPoint(local.center + corner));
            }
            return result;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get { return WorldBounds(transform, new Bounds(center, size)); }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
            }
        }
    }

    /// <summary>
    /// With no mesh here, its bounds are the zero-size box at the transform's position, where
    /// Unity's cover the collider's mesh.
    /// </summary>
    public class MeshCollider : Collider
    {
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }
}
