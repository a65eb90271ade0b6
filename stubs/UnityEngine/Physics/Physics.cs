// Stand-in for the Unity engine: colliders, layers and the physics queries. No body moves; rays and shapes are tested against the world bounding box of each enabled collider.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        /// The collider's box in world space, when it has a shape.
        internal virtual bool GetWorldBounds(out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            return false;
        }

        /// The point of the collider's world box nearest to the position.
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            if (!GetWorldBounds(out Vector3 min, out Vector3 max))
            {
                return position;
            }
            return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
        }

        /// World box around a local box of this object (center and half size in local space).
        protected void LocalBoxBounds(Vector3 center, Vector3 half, out Vector3 min, out Vector3 max)
        {
            Physics.OrientedBoxBounds(transform.position + transform.rotation * Vector3.Scale(center, transform.lossyScale), Vector3.Scale(half, transform.lossyScale), transform.rotation, out min, out max);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool GetWorldBounds(out Vector3 min, out Vector3 max)
        {
            LocalBoxBounds(center, size * 0.5f, out min, out max);
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool GetWorldBounds(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            Vector3 c = transform.position + transform.rotation * Vector3.Scale(center, s);
            min = c - Vector3.one * r;
            max = c + Vector3.one * r;
            return true;
        }
    }

    /// Upright capsule (along the local y axis).
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        internal override bool GetWorldBounds(out Vector3 min, out Vector3 max)
        {
            LocalBoxBounds(center, new Vector3(radius, Mathf.Max(height * 0.5f, radius), radius), out min, out max);
            return true;
        }
    }

    /// Its mesh holds no vertex here, so it has no shape to hit.
    public class MeshCollider : Collider { }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public struct LayerMask
    {
        /// The layers by index: Unity's own, then the game's as it first names them.
        private static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        /// <summary>
        /// A name not yet listed is appended and gets the next index, so every name maps to a
        /// layer; Unity's NameToLayer returns -1 for a name the project does not define.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!layers.Contains(layerName))
            {
                layers.Add(layerName);
            }
            return layers.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                // Through NameToLayer an unknown name adds a new bit here, where Unity's GetMask
                // leaves it out of the mask.
                mask |= 1 << NameToLayer(layerName);
            }
            return mask;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit hit in Cast(origin, direction, 0f, maxDistance, layerMask, false))
            {
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(origin, direction, out RaycastHit hitInfo, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask, false).ToArray();
        }

        /// A sphere swept along the ray hits the boxes grown by its radius, and those it starts in.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, radius, maxDistance, layerMask, true).ToArray();
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = DefaultRaycastLayers)
        {
            // The turned query box is widened to its world-aligned box before the overlap test, so
            // near its corners it reports colliders that Unity's exact box test would not.
            OrientedBoxBounds(center, halfExtents, orientation, out Vector3 min, out Vector3 max);
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (IsQueried(collider, layerMask) && collider.GetWorldBounds(out Vector3 cMin, out Vector3 cMax)
                    && min.x <= cMax.x && max.x >= cMin.x && min.y <= cMax.y && max.y >= cMin.y && min.z <= cMax.z && max.z >= cMin.z)
                {
                    return true;
                }
            }
            return false;
        }

        /// The world box holding a box turned by a rotation.
        internal static void OrientedBoxBounds(Vector3 center, Vector3 half, Quaternion rotation, out Vector3 min, out Vector3 max)
        {
            Vector3 x = rotation * new Vector3(half.x, 0f, 0f), y = rotation * new Vector3(0f, half.y, 0f), z = rotation * new Vector3(0f, 0f, half.z);
            Vector3 extent = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
            min = center - extent;
            max = center + extent;
        }

        private static bool IsQueried(Collider collider, int layerMask)
        {
            return collider.enabled && collider.gameObject.activeInHierarchy && (layerMask & (1 << collider.gameObject.layer)) != 0;
        }

        /// Every hit of the ray (boxes grown by radius) within maxDistance. A plain ray skips the boxes it starts in, as Unity does.
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, bool hitsStartInside)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude == 0f)
            {
                return hits;
            }
            Vector3 dir = direction.normalized;
            float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!IsQueried(collider, layerMask) || !collider.GetWorldBounds(out Vector3 bMin, out Vector3 bMax))
                {
                    continue;
                }
                float[] lo = { bMin.x - radius, bMin.y - radius, bMin.z - radius }, hi = { bMax.x + radius, bMax.y + radius, bMax.z + radius };
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int axis = 0;
                bool missed = false;
                for (int i = 0; i < 3 && !missed; i++)
                {
                    if (d[i] == 0f)
                    {
                        missed = o[i] < lo[i] || o[i] > hi[i];
                        continue;
                    }
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    if (Mathf.Min(t1, t2) > enter)
                    {
                        enter = Mathf.Min(t1, t2);
                        axis = i;
                    }
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                    missed = enter > exit;
                }
                if (missed || exit < 0f || enter > maxDistance || (enter < 0f && !hitsStartInside))
                {
                    continue;
                }
                if (enter < 0f)
                {
                    // For a sphere that starts inside a box, Unity also gives distance 0 and a
                    // normal opposite the sweep, but it sets the point to the zero vector rather
                    // than to the origin.
                    hits.Add(new RaycastHit { point = origin, normal = -dir, distance = 0f, collider = collider });
                    continue;
                }
                float[] n = new float[3];
                n[axis] = d[axis] > 0f ? -1f : 1f;
                // For a sphere cast this point is the sphere's center where it first touches the
                // grown box, not a point on the collider's surface as in Unity.
                hits.Add(new RaycastHit { point = origin + dir * enter, normal = new Vector3(n[0], n[1], n[2]), distance = enter, collider = collider });
            }
            return hits;
        }
    }
}
