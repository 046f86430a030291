// Stand-in for UnityEngine's 3D and 2D colliders and rigidbodies: shapes kept in local space with their world bounds and point tests; no simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// No members are defined in this stub; Unity's RigidbodyType2D has Dynamic, Kinematic and
    /// Static.
    /// </summary>
    public enum RigidbodyType2D { }

    /// <summary>
    /// An empty body in this stub, with no mass, velocity or forces, unlike Unity's Rigidbody, and
    /// nothing here moves it.
    /// </summary>
    public class Rigidbody : Component { }

    public sealed class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
    }

    public class Collider : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        // The world-space box around the shape.
        public Bounds bounds { get { return Geometry.ToWorld(transform, localBounds); } }

        internal virtual Bounds localBounds { get { return new Bounds(); } }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 _center, _size = Vector3.one;
        public Vector3 center { get { return _center; } set { _center = value; } }
        public Vector3 size { get { return _size; } set { _size = value; } }
        internal override Bounds localBounds { get { return new Bounds(_center, _size); } }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 _center;
        [SerializeField] private float _radius = 0.5f;
        public Vector3 center { get { return _center; } set { _center = value; } }
        public float radius { get { return _radius; } set { _radius = value; } }
        internal override Bounds localBounds { get { return new Bounds(_center, Vector3.one * (2f * _radius)); } }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 _center;
        [SerializeField] private float _radius = 0.5f, _height = 2f;
        [SerializeField] private int _direction = 1; // 0, 1, 2: the capsule's axis is x, y or z.
        public Vector3 center { get { return _center; } set { _center = value; } }
        public float radius { get { return _radius; } set { _radius = value; } }
        public float height { get { return _height; } set { _height = value; } }

        internal override Bounds localBounds
        {
            get
            {
                float d = 2f * _radius, h = Math.Max(_height, d);
                return new Bounds(_center, new Vector3(_direction == 0 ? h : d, _direction == 1 ? h : d, _direction == 2 ? h : d));
            }
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] private Mesh _sharedMesh;
        public Mesh sharedMesh { get { return _sharedMesh; } set { _sharedMesh = value; } }
        internal override Bounds localBounds { get { return _sharedMesh == null ? new Bounds() : _sharedMesh.bounds; } }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 _offset;

        public Vector2 offset { get { return _offset; } set { _offset = value; } }

        // The world-space box around the shape (flat in z).
        public Bounds bounds { get { return Geometry.ToWorld(transform, localBounds); } }

        internal virtual Bounds localBounds { get { return new Bounds(_offset, Vector3.zero); } }

        // Whether the world point (its x and y) lies in the shape, tested in the collider's own plane.
        public bool OverlapPoint(Vector2 point)
        {
            var local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return ContainsLocal(new Vector2(local.x, local.y) - _offset);
        }

        internal virtual bool ContainsLocal(Vector2 p) { return false; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 _size = Vector2.one;
        [SerializeField] private float _edgeRadius;
        public Vector2 size { get { return _size; } set { _size = value; } }

        // Rounds the corners and grows the box by this much on every side.
        public float edgeRadius { get { return _edgeRadius; } set { _edgeRadius = Math.Max(value, 0f); } }

        internal override Bounds localBounds { get { return new Bounds(offset, _size + Vector2.one * (2f * _edgeRadius)); } }

        internal override bool ContainsLocal(Vector2 p)
        {
            float dx = Math.Max(Math.Abs(p.x) - _size.x / 2f, 0f), dy = Math.Max(Math.Abs(p.y) - _size.y / 2f, 0f);
            return dx * dx + dy * dy <= _edgeRadius * _edgeRadius;
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        [SerializeField] private List<Vector2[]> _paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };

        public Vector2[] points { get { return GetPath(0); } set { SetPath(0, value); } }

        public Vector2[] GetPath(int index) { return (Vector2[])_paths[index].Clone(); }

        public void SetPath(int index, Vector2[] points)
        {
            while (_paths.Count <= index) _paths.Add(new Vector2[0]);
            _paths[index] = points == null ? new Vector2[0] : (Vector2[])points.Clone();
        }

        internal override Bounds localBounds
        {
            get
            {
                var all = _paths.SelectMany(p => p).ToArray();
                if (all.Length == 0) return base.localBounds;
                var b = new Bounds(all[0] + offset, Vector3.zero);
                foreach (var p in all) b.Encapsulate(p + offset);
                return b;
            }
        }

        // Even-odd rule over all paths, so holes are outside.
        internal override bool ContainsLocal(Vector2 p)
        {
            var inside = false;
            foreach (var path in _paths)
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                    if ((path[i].y > p.y) != (path[j].y > p.y) && p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
                        inside = !inside;
            return inside;
        }
    }
}
