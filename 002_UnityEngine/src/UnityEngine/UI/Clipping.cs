/*
 * Computes the area left visible by a chain of RectMask2D parents by intersecting their canvas
 * rects one after another through RectIntersect. An empty list or an empty overlap yields a zero
 * Rect with validRect set to false.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public static class Clipping
    {
        /// <summary>
        /// Given a rectangle and a list of Rect masks find the overlapping rectangle that they all share. If the Rectangles do not overlap then a Rectangle with 0 size is returned.
        /// </summary>
        public static Rect FindCullAndClipWorldRect(List<RectMask2D> rectMaskParents, out bool validRect)
        {
            if (rectMaskParents.Count == 0)
            {
                validRect = false;
                return new Rect();
            }

            Rect current = rectMaskParents[0].canvasRect;
            // Starting at index 0 first intersects the first rect with itself, which leaves it
            // unchanged. Example: (0,0,10,10) and (5,5,10,10) give (5,5,5,5).
            for (int i = 0; i < rectMaskParents.Count; i++)
            {
                Rect nextRect = rectMaskParents[i].canvasRect;

                current = RectIntersect(current, nextRect);
            }

            // Rects that only touch come back from RectIntersect with zero width or height, so
            // they count as empty here too.
            var isEmpty = current.width <= 0 || current.height <= 0;
            if (isEmpty)
            {
                validRect = false;
                return new Rect();
            }

            var min = new Vector3(current.x, current.y, 0);
            var max = new Vector3(current.x + current.width, current.y + current.height, 0);
            validRect = true;
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }

        private static Rect RectIntersect(Rect a, Rect b)
        {
            float left = Mathf.Max(a.x, b.x);
            float right = Mathf.Min(a.x + a.width, b.x + b.width);
            float bottom = Mathf.Max(a.y, b.y);
            float top = Mathf.Min(a.y + a.height, b.y + b.height);
            bool doIntersect = right >= left && top >= bottom;
            if (doIntersect)
                return new Rect(left, bottom, right - left, top - bottom);

            // When there is no overlap the result collapses to a zero rect, and any later
            // intersection with it stays zero-sized.
            return new Rect(0f, 0f, 0f, 0f);
        }
    }
}
