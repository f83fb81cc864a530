/*
 * A mutable one-dimensional interval used for overlap and containment tests, built directly or
 * from one axis of a Rect. Its methods change min and max in place, so use Clone first when the
 * original is still needed.
 */
using UnityEngine;

namespace UnityEngine
{
    public class Range2
    {
        public float min;
        public float max;

        public Range2(float min, float max)
        {
            SetValue(min, max);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", min, max);
        }

        public void SetValue(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        public void Offset(float value)
        {
            min += value;
            max += value;
        }

        public Range2 Clone()
        {
            return new Range2(min, max);
        }

        public float Range
        {
            get
            {
                // Returns max - min with no ordering check, so it is negative when min > max.
                return max - min;
            }
        }

        /// <summary>
        /// This is a strict overlap test, so ranges that only touch do not count: (0,10) and
        /// (10,20) give false.
        /// </summary>
        public bool ContainsAny(Range2 other)
        {
            return other.min < this.max && other.max > this.min;
        }

        public bool ContainsAll(Range2 other)
        {
            // Edges may coincide: (0,10) contains all of (0,10).
            return other.max <= this.max && other.min >= this.min;
        }

        public static Range2 FromRect(Rect rc, bool is_horz, bool y_down)
        {
            // Horizontal takes the x extent. A y-down vertical range negates and swaps the ends,
            // so y 10..30 becomes (-30,-10) and min stays below max.
            if (is_horz)
            {
                return new Range2(rc.xMin, rc.xMax);
            }
            else if (y_down)
            {
                return new Range2(-rc.yMax, -rc.yMin);
            }
            else
            {
                return new Range2(rc.yMin, rc.yMax);
            }

        }
    }
}
