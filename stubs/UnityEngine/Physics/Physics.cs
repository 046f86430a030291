// Stand-in for UnityEngine.Physics and Physics2D queries: rays tested against the world bounds of enabled 3D colliders, and against the shapes of enabled 2D colliders in their own plane.
using System;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        // The nearest hit within maxDistance on the layers of the mask; a ray starting inside a box hits it at distance 0.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            var best = float.PositiveInfinity;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d;
                if (!Enter(c.bounds, ray, out d) || d > maxDistance || d >= best) continue;
                best = d;
                hitInfo = new RaycastHit { collider = c, distance = d };
            }
            return hitInfo.collider != null;
        }

        // Slab test: the distance along the ray at which it enters the box.
        internal static bool Enter(Bounds b, Ray ray, out float distance)
        {
            Vector3 o = ray.origin, dir = ray.direction, lo = b.min, hi = b.max;
            float tMin = 0f, tMax = float.PositiveInfinity;
            distance = 0f;
            for (var i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? dir.x : i == 1 ? dir.y : dir.z;
                float l = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, h = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
                if (Math.Abs(di) < 1e-8f) { if (oi < l || oi > h) return false; continue; }
                float t1 = (l - oi) / di, t2 = (h - oi) / di;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }
    }

    public static class Physics2D
    {
        // The nearest 2D collider whose shape the ray crosses, where it meets the collider's plane.
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers)
        {
            var hit = new RaycastHit2D();
            var best = float.PositiveInfinity;
            if (Math.Abs(ray.direction.z) < 1e-8f) return hit;
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var d = (c.transform.position.z - ray.origin.z) / ray.direction.z;
                if (d < 0f || d > distance || d >= best) continue;
                if (!c.OverlapPoint(ray.GetPoint(d))) continue;
                best = d;
                hit = new RaycastHit2D { collider = c, distance = d };
            }
            return hit;
        }
    }
}
