/*
 * Unity helpers for reading renderer bounds, merging bounds over a hierarchy, sizing and placing
 * transforms, and posing an Animation on a clip's first or last frame. Almost every helper runs
 * inside try/catch, logs the exception only in debug builds, and then returns a default Bounds,
 * Vector3.zero or null. Callers therefore see those defaults rather than an exception. Group
 * bounds come either from GetComponentsInChildren or from the name-filtered walk in
 * GetAllAcceptableRenderers, and both feed the private GetBoundsOfObjectGroup. SetSize turns a
 * size ratio into a world-space scale that SetScale applies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public static class CrossUtils
    {
        /// <summary>
        /// The threshold is inclusive: a screenSize of exactly 6.8 counts as a tablet.
        /// </summary>
        public static bool isTablet
        {
            get
            {
                return SysUtilsProxy.screenSize >= 6.8f;
            }
        }

        /// <summary>
        /// Renderer.bounds is in world space. A null or destroyed renderer throws inside the try,
        /// so the caller gets default Bounds, with center and size both zero.
        /// </summary>
        public static Bounds GetRendBounds(Renderer rend)
        {
            try
            {
                return rend.bounds;
            }
            catch (Exception ex)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("GetRendBounds() failed! " + ex + " At " + Time.time);
                }
            }
            return default(Bounds);
        }

        /// <summary>
        /// Only the renderer on obj itself is read, not its children. Without one, the inner
        /// overload logs and returns default Bounds.
        /// </summary>
        public static Bounds GetRendBounds(GameObject obj)
        {
            try
            {
                return GetRendBounds(obj.GetComponent<Renderer>());
            }
            catch (Exception ex)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("GetObjRend() failed! " + ex + " At " + Time.time);
                }
            }
            return default(Bounds);
        }

        public static Vector3 GetRendSize(GameObject obj, bool takeScaleAway = false)
        {
            try
            {
                Vector3 size = GetRendBounds(obj).size;
                // World bounds already include every ancestor's scale, and dividing by localScale
                // removes only this object's own. Example: bounds size (4,2,1) with localScale
                // (2,2,1) gives (2,1,1).
                if (takeScaleAway)
                {
                    Vector3 localScale = obj.transform.localScale;
                    size.x /= localScale.x;
                    size.y /= localScale.y;
                    size.z /= localScale.z;
                }
                return size;
            }
            catch (Exception ex)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("GetRendSize() failed! " + ex + " At " + Time.time);
                }
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Covers obj and all its descendants with no name filtering. GetComponentsInChildren
        /// without an argument leaves out inactive objects.
        /// </summary>
        public static Bounds GetBoundsOfObjectGroup(GameObject obj)
        {
            try
            {
                return GetBoundsOfObjectGroup(obj.GetComponentsInChildren<Renderer>());
            }
            catch (Exception ex)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("GetBoundsOfObjectGroup() failed! " + ex + " At " + Time.time);
                }
            }
            return default(Bounds);
        }

        /// <summary>
        /// Works like the GameObject overload of GetBoundsOfObjectGroup, but children named with an
        /// _excl or _exclgr suffix are filtered out first.
        /// </summary>
        public static Bounds GetBoundsOfFilteredObjectGroup(GameObject obj)
        {
            try
            {
                // The list starts null, so the root's own renderer is added along with the
                // accepted descendants.
                List<Renderer> list = null;
                GetAllAcceptableRenderers(obj.transform, ref list);
                return GetBoundsOfObjectGroup(list);
            }
            catch (Exception ex)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("GetBoundsOfFilteredObjectGroup() failed! " + ex + " At " + Time.time);
                }
            }
            return default(Bounds);
        }

        /// <summary>
        /// Reuses an existing T, so repeated calls do not stack components. Returns null if gObj is
        /// null or the add throws.
        /// </summary>
        public static T SafeAddComponent<T>(GameObject gObj) where T : MonoBehaviour
        {
            try
            {
                T val = gObj.GetComponent<T>();
                if (val == null)
                {
                    val = gObj.AddComponent<T>();
                }
                return val;
            }
            catch (Exception ex)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("SafeAddComponent() failed! " + ex + " At " + Time.time);
                }
            }
            return null;
        }

        public static void SetSize(Transform objTr, Vector3 baseSize, Vector3 targetSize)
        {
            try
            {
                // Taking the smaller ratio keeps the x/y aspect and fits inside both limits.
                // Example: baseSize (2,1,1) and targetSize (4,4,1) give min(2,4)=2, so the scale
                // passed on is (2,2,1).
                float planeScale = Mathf.Min(targetSize.x / baseSize.x, targetSize.y / baseSize.y);
                // Passing false for scaleIsLocal makes SetScale treat these ratios as the wanted
                // lossyScale.
                SetScale(objTr, new Vector3(planeScale, planeScale, targetSize.z / baseSize.z), false);
            }
            catch (Exception ex)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("SetSize() failed! " + ex + " At " + Time.time);
                }
            }
        }

        public static void SetScale(Transform objTr, Vector3 targetScale, bool scaleIsLocal = true)
        {
            try
            {
                Vector3 scale = objTr.localScale;
                // Each local axis is multiplied by target/lossy, so lossyScale lands on the target
                // under an unrotated parent chain. Example: localScale 2, lossyScale 4 and target
                // 1 give a local scale of 0.5.
                if (!scaleIsLocal)
                {
                    Vector3 lossyScale = objTr.lossyScale;
                    scale = Vector3.Scale(objTr.localScale, new Vector3(targetScale.x / lossyScale.x, targetScale.y / lossyScale.y, targetScale.z / lossyScale.z));
                }
                else
                {
                    scale = targetScale;
                }
                // This applies after both branches: local z never ends above 1, while x and y are
                // not limited.
                if (scale.z > 1f)
                {
                    scale.z = 1f;
                }
                objTr.localScale = scale;
            }
            catch (Exception ex)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("SetScale() failed! " + ex + " At " + Time.time);
                }
            }
        }

        public static void SetPosition(Transform objTr, Vector3 targetPosition, bool positionIsLocal = false)
        {
            try
            {
                if (positionIsLocal)
                {
                    objTr.localPosition = targetPosition;
                }
                else
                {
                    objTr.position = targetPosition;
                }
            }
            catch (Exception ex) { if (Debug.isDebugBuild) { Debug.LogError("SetPosition() failed! " + ex + " At " + Time.time); } }
        }

        /// <summary>
        /// Assigning parent keeps the world pose and adjusts the local values. Position, scale and
        /// rotation are therefore written after it, to place the object exactly in parent space.
        /// </summary>
        public static void SetParent(Transform objTr, Transform parentTr, Vector3 localPosition, Vector3 localScale)
        {
            try
            {
                objTr.parent = parentTr;
                objTr.localPosition = localPosition;
                objTr.localScale = localScale;
                objTr.localRotation = Quaternion.identity;
            }
            catch (Exception ex) { if (Debug.isDebugBuild) { Debug.LogError("SetParent() failed! " + ex + " At " + Time.time); } }
        }

        /// <summary>
        /// With resetToParent, the object snaps to the parent's origin with unit scale and identity
        /// rotation. Otherwise the world pose is kept.
        /// </summary>
        public static void SetParent(Transform objTr, Transform parentTr, bool resetToParent = false)
        {
            try
            {
                if (resetToParent)
                {
                    SetParent(objTr, parentTr, Vector3.zero, Vector3.one);
                }
                else
                {
                    objTr.parent = parentTr;
                }
            }
            catch (Exception ex) { if (Debug.isDebugBuild) { Debug.LogError("SetParent() failed! " + ex + " At " + Time.time); } }
        }

        /// <summary>
        /// Failures, including a missing clip, are caught inside SampleAnimation.
        /// </summary>
        public static void SetFirstFrameOfAnimation(Animation animation, string clipName)
        {
            SampleAnimation(animation, clipName, 0f);
        }

        public static void SetLastFrameOfAnimation(Animation animation, string clipName)
        {
            // A missing clip makes the indexer return null before SampleAnimation, so it is
            // caught here.
            try
            {
                SampleAnimation(animation, clipName, animation[clipName].length);
            }
            catch (Exception ex) { if (Debug.isDebugBuild) { Debug.LogError("SetLastFrameOfAnimation() failed! " + ex + " At " + Time.time); } }
        }

        private static void SampleAnimation(Animation animation, string clipName, float time)
        {
            try
            {
                // Play selects the clip, and the state is enabled for a single Sample so its pose
                // at the given time is applied at once. It is then disabled so it stops driving
                // the object.
                animation.Play(clipName);
                animation[clipName].time = time;
                animation[clipName].enabled = true;
                animation.Sample();
                animation[clipName].enabled = false;
            }
            catch (Exception ex) { if (Debug.isDebugBuild) { Debug.LogError("SampleAnimation() failed! " + ex + " At " + Time.time); } }
        }

        private static void GetAllAcceptableRenderers(Transform parent, ref List<Renderer> list)
        {
            try
            {
                // A null list marks the top call: the list is created and the root's renderer is
                // added with no name check. Recursive calls pass the list in non-null, so only
                // descendants are added after that.
                if (list == null)
                {
                    list = new List<Renderer>();
                    Renderer rootRenderer = parent.GetComponent<Renderer>();
                    if (rootRenderer != null)
                    {
                        list.Add(rootRenderer);
                    }
                }
                foreach (Transform child in parent)
                {
                    // A name ending in _exclgr (any case) skips the child and its whole subtree. A
                    // name ending in _excl skips only that child's renderer and still walks its
                    // children. Example: Sign_excl with child Text keeps Text, while Sign_exclgr
                    // keeps neither.
                    if (!child.name.EndsWith("_exclgr", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!child.name.EndsWith("_excl", StringComparison.OrdinalIgnoreCase))
                        {
                            Renderer childRenderer = child.GetComponent<Renderer>();
                            if (childRenderer != null)
                            {
                                list.Add(childRenderer);
                            }
                        }
                        GetAllAcceptableRenderers(child, ref list);
                    }
                }
            }
            catch (Exception ex) { if (Debug.isDebugBuild) { Debug.LogError("GetAllAcceptableRenderers() failed! " + ex + " At " + Time.time); } }
        }

        private static Bounds GetBoundsOfObjectGroup(IList<Renderer> renderers)
        {
            try
            {
                Renderer renderer = null;
                Bounds bounds = default(Bounds);
                // A null list throws here and is caught, giving default Bounds.
                foreach (Renderer renderer2 in renderers)
                {
                    // Renderers with about zero x or y extent are skipped, because encapsulating
                    // them would still stretch the result to their position.
                    if (Mathf.Approximately(renderer2.bounds.size.x, 0f) || Mathf.Approximately(renderer2.bounds.size.y, 0f))
                    {
                        continue;
                    }
                    // The first accepted renderer seeds the bounds, since starting from default
                    // Bounds would always include the world origin. If nothing is accepted,
                    // default Bounds is returned.
                    if (renderer == null)
                    {
                        renderer = renderer2;
                        bounds = renderer.bounds;
                    }
                    else
                    {
                        bounds.Encapsulate(renderer2.bounds);
                    }
                }
                return bounds;
            }
            catch (Exception ex) { if (Debug.isDebugBuild) { Debug.LogError("GetBoundsOfObjectGroup() failed! " + ex + " At " + Time.time); } }
            return default(Bounds);
        }
    }
}
