// Stand-in for UnityEngine.RectTransform: anchors, pivot, size and anchored position over the Transform it replaces, with the rect and its corners.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_AnchoredPosition;
        private Vector3 m_Written;
        private bool m_Synced;

        public Vector2 anchorMin { get { return Own().m_AnchorMin; } set { Own().Change(() => m_AnchorMin = value); } }
        public Vector2 anchorMax { get { return Own().m_AnchorMax; } set { Own().Change(() => m_AnchorMax = value); } }
        public Vector2 pivot { get { return Own().m_Pivot; } set { Own().Change(() => m_Pivot = value); } }
        public Vector2 sizeDelta { get { return Own().m_SizeDelta; } set { Own().Change(() => m_SizeDelta = value); } }

        public Vector2 anchoredPosition
        {
            get { Own().Sync(); return m_AnchoredPosition; }
            set { Own().Sync(); m_AnchoredPosition = value; Push(); }
        }

        public Vector2 offsetMin
        {
            get { Own().Sync(); return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                var offset = value - offsetMin;
                Change(() => { m_SizeDelta -= offset; m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot); });
            }
        }

        public Vector2 offsetMax
        {
            get { Own().Sync(); return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                var offset = value - offsetMax;
                Change(() => { m_SizeDelta += offset; m_AnchoredPosition += Vector2.Scale(offset, m_Pivot); });
            }
        }

        /// <summary>The rectangle in local space: its size is the parent's share between the anchors plus sizeDelta, placed around the pivot.</summary>
        public Rect rect
        {
            get
            {
                var p = parent as RectTransform;
                var ps = p == null ? Vector2.zero : p.rect.size;
                var size = Vector2.Scale(ps, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>The corners in world space: bottom left, top left, top right, bottom right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            var r = Own().rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        // Where anchoredPosition is measured from: the anchors' point at the pivot, in the parent's local space.
        private Vector2 AnchorReference()
        {
            var p = parent as RectTransform;
            if (p == null) return Vector2.zero;
            var r = p.rect;
            return new Vector2(r.xMin + r.width * Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                               r.yMin + r.height * Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
        }

        // A localPosition written from outside (Transform calls) moves anchoredPosition; otherwise anchoredPosition holds and localPosition follows it.
        private void Sync()
        {
            var lp = localPosition;
            if (m_Synced && lp.x == m_Written.x && lp.y == m_Written.y) { Push(); return; }
            m_AnchoredPosition = new Vector2(lp.x, lp.y) - AnchorReference();
            m_Written = lp;
            m_Synced = true;
        }

        private void Push()
        {
            var r = AnchorReference() + m_AnchoredPosition;
            var lp = localPosition;
            if (lp.x != r.x || lp.y != r.y) localPosition = new Vector3(r.x, r.y, lp.z);
            m_Written = localPosition;
            m_Synced = true;
        }

        // Applies a change of anchors, pivot or size: descendants keep their anchored positions, and those whose size changed hear OnRectTransformDimensionsChange.
        private void Change(Action apply)
        {
            var all = new List<RectTransform>();
            Collect(this, all);
            var sizes = new Vector2[all.Count];
            for (var i = 0; i < all.Count; i++) { all[i].Sync(); sizes[i] = all[i].rect.size; }
            apply();
            foreach (var r in all) r.Push();
            for (var i = 0; i < all.Count; i++)
            {
                var size = all[i].rect.size;
                if (size.x != sizes[i].x || size.y != sizes[i].y) all[i].DimensionsChanged();
            }
        }

        private static void Collect(RectTransform r, List<RectTransform> all)
        {
            all.Add(r);
            foreach (var child in r.children) if (child is RectTransform rc) Collect(rc, all);
        }

        private void DimensionsChanged()
        {
            foreach (var c in gameObject.components.ToArray())
                if (c is MonoBehaviour b && b.awoken && b.isActiveAndEnabled) EngineHost.Send(b, "OnRectTransformDimensionsChange");
        }

        // The engine gives a GameObject with a RectTransform that RectTransform as its transform; here it takes the Transform's place when first used.
        private RectTransform Own()
        {
            if (!ReferenceEquals(gameObject.transform, this)) gameObject.UseRectTransform(this);
            return this;
        }

        /// <summary>The GameObject's RectTransform, made its transform; created when <paramref name="create"/> and it has none.</summary>
        internal static RectTransform Of(GameObject go, bool create)
        {
            if (go.transform is RectTransform own) return own;
            var rt = (RectTransform)go.GetComponent(typeof(RectTransform));
            if (rt == null && create) rt = (RectTransform)go.CreateComponent(typeof(RectTransform));
            return rt == null ? null : go.UseRectTransform(rt);
        }
    }

    public partial class Transform
    {
        // Puts this transform in the place of another in the hierarchy, with its local position, rotation and scale.
        internal void TakePlaceOf(Transform old)
        {
            _localPosition = old._localPosition;
            _localRotation = old._localRotation;
            _localScale = old._localScale;
            _parent = old._parent;
            if (_parent != null) _parent.children[_parent.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (var c in old.children) c._parent = this;
            old.children.Clear();
            old._parent = null;
        }
    }

    public sealed partial class GameObject
    {
        // Replaces the GameObject's Transform with the RectTransform, as the engine does; the old Transform counts as destroyed.
        internal RectTransform UseRectTransform(RectTransform rt)
        {
            var old = transform;
            if (ReferenceEquals(old, rt)) return rt;
            rt.TakePlaceOf(old);
            components.Remove(rt);
            components[components.IndexOf(old)] = rt;
            transform = rt;
            old.destroyed = true;
            return rt;
        }
    }
}
