// Stand-ins for Unity's physics: a collider is a box (its size scaled by its transform, centred on
// it, axis-aligned); Physics.Raycast and RaycastAll test the active, enabled colliders of the
// loaded scenes against a ray, with the layer mask; rigidbodies keep what is set on them and do
// not move (there is no simulation, so no collision is ever reported).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { m_Mask = intVal };
        }
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Bounds bounds
        {
            get
            {
                var s = Vector3.Scale(m_Size, transform.lossyScale);
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = FreezePositionX | FreezePositionY | FreezePositionZ,
        FreezeRotation = FreezeRotationX | FreezeRotationY | FreezeRotationZ,
        FreezeAll = FreezePosition | FreezeRotation
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool IsSleeping { get; private set; }

        public void AddForce(Vector3 force)
        {
            IsSleeping = false;
        }

        public void AddTorque(Vector3 torque)
        {
            IsSleeping = false;
        }

        public void Sleep()
        {
            IsSleeping = true;
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Nearest(Hits(ray, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal), out hitInfo);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Nearest(Hits(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            return Hits(ray, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal).ToArray();
        }

        static bool Nearest(IEnumerable<RaycastHit> hits, out RaycastHit hitInfo)
        {
            var list = hits.OrderBy(h => h.distance).ToList();
            hitInfo = list.FirstOrDefault();
            return list.Count > 0;
        }

        static IEnumerable<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
        {
            foreach (var collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                if (collider.isTrigger && triggers == QueryTriggerInteraction.Ignore) continue;
                float distance;
                if (!collider.bounds.IntersectRay(ray, out distance) || distance > maxDistance) continue;
                yield return new RaycastHit { collider = collider, point = ray.GetPoint(distance), distance = distance };
            }
        }
    }
}
