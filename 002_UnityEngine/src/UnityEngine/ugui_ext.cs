/*
 * Extension and static helpers for uGUI objects. They cover component lookup and creation,
 * hierarchy paths, RectTransform geometry and pointer coordinates, graying, copying with resource
 * references, and debug dumps. The methods keep no state of their own, except the shared m_Corners
 * buffer reused by CalculateRelativeRectTransformBounds.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

namespace UnityEngine
{
    public static class ugui_ext
    {
        /// <summary>
        /// The path runs from the root down, for example "Canvas/Panel/Button".
        /// </summary>
        public static string GetPath(this GameObject go)
        {
            List<string> ls = new List<string>();
            for (Transform trans = go.transform; trans != null; trans = trans.parent)
            {
                ls.Add(trans.name);
            }
            ls.Reverse();
            return string.Join("/", ls.ToArray());
        }

        public static T GetOrCreateComponent<T>(this GameObject go) where T : Component
        {
            var com = go.GetComponent<T>();
            if (com == null)
            {
                com = go.AddComponent<T>();
            }
            return com;
        }

        /// <summary>
        /// A missing child is created with a RectTransform and parented with worldPositionStays
        /// false, so it keeps default local values. The component is then fetched or added on that
        /// child.
        /// </summary>
        public static T GetOrCreateComponentInChild<T>(this GameObject go, string child_name) where T : Component
        {
            var parent_trans = go.transform;
            var child_trans = parent_trans.FindChild(child_name);
            if (child_trans == null)
            {
                child_trans = new GameObject(child_name, typeof(RectTransform)).transform;
                child_trans.SetParent(parent_trans, false);
            }
            var com = child_trans.GetComponent<T>();
            if (com == null)
            {
                com = child_trans.gameObject.AddComponent<T>();
            }
            return com;
        }


        public static Component GetComponentInParentEx(this GameObject go, Type type)
        {
            // The search starts at the object itself and walks each parent up to the root. It
            // returns the first match, or null.
            for (Transform trans = go.transform; trans != null; trans = trans.parent)
            {
                var result = trans.GetComponent(type);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        public static T GetComponentInParentEx<T>(this GameObject go) where T : Component
        {
            for (Transform trans = go.transform; trans != null; trans = trans.parent)
            {
                var result = trans.GetComponent<T>();
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        public static T GetComponentInChildrenEx<T>(this GameObject go) where T : Component
        {
            // The object's own components are checked first. GetComponentInChildren without
            // includeInactive only returns components on active objects.
            var com = go.GetComponent<T>();
            if (com == null)
            {
                com = go.GetComponentInChildren<T>();
            }
            return com;
        }
        public static T GetComponentInFirstChild<T>(this GameObject go) where T : Component
        {
            var trans = go.transform;
            // Only direct children are searched, in sibling order. The object itself and deeper
            // descendants are skipped.
            for (int i = 0; i < trans.childCount; ++i)
            {
                var child_trans = trans.GetChild(i);
                var result = child_trans.GetComponent<T>();
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        public static bool IsActive(this Transform t)
        {
            return t.gameObject.activeInHierarchy;
        }

        public static bool IsActive(this GameObject go)
        {
            return go.activeInHierarchy;
        }

        public static Vector2 GetLocalPosPress(this PointerEventData data, Transform t)
        {
            var cam = data.pressEventCamera;
            // With no press camera, the result is zero.
            if (cam == null)
                return Vector2.zero;

            Vector3 world_pos = cam.ScreenToWorldPoint(data.position);
            // The world point is taken into t's local space, and the z value is dropped on return.
            Vector3 local_pos = t.worldToLocalMatrix.MultiplyPoint3x4(world_pos);
            return local_pos;
        }

        public static Vector2 GetPositionYDown(this PointerEventData eventData)
        {
            Vector2 pos = eventData.position;
            // Flips y to a top-left origin: on a 1080-pixel-high screen, y 100 becomes 980.
            pos.y = Screen.height - pos.y;
            return pos;
        }

        public static bool IsInRect(this PointerEventData data, RectTransform rt)
        {
            Vector2 localCursor;
            // The pointer is converted into rt's local space using the press camera, then tested
            // against rt.rect.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, data.position, data.pressEventCamera, out localCursor);
            return rt.rect.Contains(localCursor);
        }

        /// <summary>
        /// Returns the top-left corner relative to the anchor, with y flipped. A 100x50 rect,
        /// centred pivot, at anchoredPosition (10,-20) gives (-40,-5). GetPosByInset reverses this
        /// and turns (-40,-5) back into (10,-20).
        /// </summary>
        public static Vector2 GetInset(this RectTransform rt)
        {
            var p = rt.anchoredPosition;
            var r = rt.rect;
            float x = p.x + r.xMin;
            float y = p.y + r.yMax;
            return new Vector2(x, -y);
        }

        public static Vector2 GetPosByInset(this RectTransform rt, Vector2 inset)
        {
            var r = rt.rect;
            float x = inset.x - r.xMin;
            float y = -inset.y - r.yMax;
            return new Vector2(x, y);
        }

        public static Vector2 GetSize(this RectTransform rt)
        {
            return rt.rect.size;
        }

        public static void SetSize(this RectTransform rt, Vector2 value)
        {
            // Each axis is resized against its current anchors.
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, value.x);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, value.y);
        }

        public static void SetSiblingIndexIfNeed(this RectTransform rt, int index)
        {
            if (rt.GetSiblingIndex() != index)
            {
                rt.SetSiblingIndex(index);
            }
        }

        /// <summary>
        /// The result is the local rect shifted by anchoredPosition.
        /// </summary>
        public static Rect GetRectInParent(this RectTransform rt)
        {
            var rc = rt.rect;
            var pos = rt.anchoredPosition;
            rc.x += pos.x;
            rc.y += pos.y;
            return rc;
        }

        public static void AlignFullSize(this UIBehaviour bhv)
        {
            // This casts to RectTransform with no check, then stretches the object to fill its
            // parent with zero margins.
            RectTransform rt = bhv.transform as RectTransform;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// pivot, anchoredPosition and sizeDelta are assigned last, so rt1's final geometry matches
        /// rt2 even after the pivot changes.
        /// </summary>
        public static void CopyFrom(this RectTransform rt1, RectTransform rt2)
        {
            rt1.anchorMin = rt2.anchorMin;
            rt1.anchorMax = rt2.anchorMax;
            rt1.offsetMin = rt2.offsetMin;
            rt1.offsetMax = rt2.offsetMax;
            rt1.pivot = rt2.pivot;
            rt1.anchoredPosition = rt2.anchoredPosition;
            rt1.sizeDelta = rt2.sizeDelta;
        }


        /// <summary>
        /// Gray is added only when it is first needed. Turning gray off only disables the component
        /// and never removes it.
        /// </summary>
        public static void SetGray(this UnityEngine.UI.Graphic g, bool value)
        {
            var com = g.GetComponent<Gray>();
            if (value)
            {
                if (com == null)
                {
                    com = g.gameObject.AddComponent<Gray>();
                }
                com.enabled = true;
            }
            else if (com)
            {
                com.enabled = false;
            }
        }

        /// <summary>
        /// Inactive children are included. Text is changed only when set_text is true, and every
        /// other Graphic only when set_image is true.
        /// </summary>
        public static void SetGrayAll(this GameObject go, bool value, bool set_image = true, bool set_text = false)
        {
            List<UnityEngine.UI.Graphic> com_list = new List<UnityEngine.UI.Graphic>();
            go.GetComponentsInChildren(true, com_list);
            foreach (var com in com_list)
            {
                if (com is UnityEngine.UI.Text)
                {
                    if (!set_text)
                    {
                        continue;
                    }
                }
                else
                {
                    if (!set_image)
                    {
                        continue;
                    }
                }
                com.SetGray(value);
            }
        }

        /// <summary>
        /// Names run from the object up to the root, each followed by '/', for example
        /// "Button/Panel/Canvas/".
        /// </summary>
        public static string GetUniKeyByPath(this GameObject go)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (Transform trans = go.transform; trans != null; trans = trans.parent)
            {
                sb.Append(trans.name);
                sb.Append("/");
            }
            return sb.ToString();
        }

        public static RectOffset Clone(this RectOffset rc)
        {
            return new RectOffset(rc.left, rc.right, rc.top, rc.bottom);
        }

        /// <summary>
        /// prev grows the left or top edge and next grows the right or bottom edge. Extend(5, 3,
        /// true) on left 0 and right 0 gives 5 and 3.
        /// </summary>
        public static void Extend(this RectOffset rc, int prev, int next, bool is_horz)
        {
            if (is_horz)
            {
                rc.left += prev;
                rc.right += next;
            }
            else
            {
                rc.top += prev;
                rc.bottom += next;
            }
        }

        public static string ToStringMinMax(this Bounds b)
        {
            return string.Format("(min:{0}, max:{1})", b.min, b.max);
        }

        public static string ToStringMinMax(this Bounds b, int axis)
        {
            // axis is a Vector3 index: 0 is x, 1 is y and 2 is z.
            var min = b.min[axis];
            var max = b.max[axis];
            return string.Format("(min:{0}, max:{1}, size:{2})", min, max, max - min);
        }

        public static GameObject CreateCopy(this GameObject go1)
        {
            var go2 = GameObject.Instantiate(go1);
            RectTransform rt1 = go1.transform as RectTransform;
            RectTransform rt2 = go2.transform as RectTransform;
            rt2.SetParent(rt1.parent, false);
            // The copy takes the original's sibling index, which pushes the original one place
            // later.
            rt2.SetSiblingIndex(rt1.GetSiblingIndex());
            rt2.CopyFrom(rt1);
            // The copy must carry UIState. It stays out of layout and gets a non-interactable
            // CanvasGroup.
            UIState state = go2.GetComponent<UIState>();
            state.ignoreLayout = true;
            var cg = go2.GetOrCreateComponent<CanvasGroup>();
            cg.interactable = false;

            // add store resource so that when we call FillRes, this object is only 'visible copy' one
            // if we don't do this, two go will load same resources, so the resource will be twice, which is bad.
            List<object> obj_ref_list = new List<object>();
            var com_arr = go1.GetComponentsInChildren(typeof(IExtraResourceOwner), true);
            foreach (IExtraResourceOwner com in com_arr)
            {
                com.CollectExtraResources(obj_ref_list);
            }
            if (obj_ref_list.Count > 0)
            {
                var obj_ref = go2.AddComponent<ObjRefBehaviour>();
                obj_ref.AddRefList(obj_ref_list);
            }
            return go2;
        }

        /// <summary>
        /// Each nesting level adds two spaces of indent. A null component entry is printed as
        /// "null".
        /// </summary>
        public static string DumpGo(GameObject go)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat("DumpGo, go:{0}\n", go);
            if (go != null)
            {
                DumpGo(go.transform, sb, string.Empty);
            }
            return sb.ToString();
        }

        static void DumpGo(Transform t, System.Text.StringBuilder sb, string prefix)
        {
            sb.AppendFormat("{0}name:{1}, comps:", prefix, t.name);
            var comps = t.GetComponents<Component>();
            foreach (var com in comps)
            {
                sb.AppendFormat("{0} ", com != null ? com.GetType().Name : "null");
            }
            sb.AppendFormat("\n");
            prefix += "  ";
            for (int i = 0; i < t.childCount; ++i)
            {
                var child = t.GetChild(i);
                DumpGo(child, sb, prefix);
            }
        }

        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            // vmin starts at the largest value and vmax at the smallest, so the four corners set both.
            Vector3 vmin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 vmax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

            // The child must be a RectTransform. Its four world corners are mapped into root's
            // local space.
            Matrix4x4 toLocal = root.worldToLocalMatrix;
            (child as RectTransform).GetWorldCorners(m_Corners);
            for (int i = 0; i < 4; ++i)
            {
                Vector3 v = toLocal.MultiplyPoint3x4(m_Corners[i]);
                vmin = Vector3.Min(v, vmin);
                vmax = Vector3.Max(v, vmax);
            }

            // A zero-size box at vmin grown to vmax spans exactly the corner extremes.
            Bounds bounds = new Bounds(vmin, Vector3.zero);
            bounds.Encapsulate(vmax);
            return bounds;
        }
        /// <summary>
        /// The allowed overhang scales with the child's own size. A 100-wide child with error_rate
        /// 0.1 may stick out 10 on each side.
        /// </summary>
        public static bool Contains(RectTransform my_rt, RectTransform other_rt, float error_rate)
        {
            var rc = my_rt.rect;
            var bounds = CalculateRelativeRectTransformBounds(my_rt, other_rt);
            var range = bounds.size * error_rate;
            if (bounds.min.x < rc.xMin - range.x) return false;
            if (bounds.max.x > rc.xMax + range.x) return false;
            if (bounds.min.y < rc.yMin - range.y) return false;
            if (bounds.max.y > rc.yMax + range.y) return false;
            return true;
        }

        static Vector3[] m_Corners = new Vector3[4];

        public static uint GetColorKey(this Color32 color)
        {
            // r fills the low byte, g the next and b the third, and alpha is ignored. (255,0,128)
            // gives 0x8000FF.
            uint r = color.r;
            uint g = (uint)color.g << 8;
            uint b = (uint)color.b << 16;
            return r | g | b;
        }
    }

}
