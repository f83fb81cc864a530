/*
 * Registers fixed RGB colors for TextStyleId values in a static constructor, and serves them as
 * Color or "#rrggbb" strings. Ids that were not registered fall back to white. Also wraps text in
 * rich-text color and size tags. It rewrites existing tags in two ways: color tags that name a
 * style id get its hex value, and numeric size tags get a size scaled by pixels per unit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public static class TextStyleUtils
    {
        /// <summary>
        /// Both dictionaries are keyed by the enum's integer value, and AddColor keeps them in
        /// step.
        /// </summary>
        static Dictionary<int, Color> _color_values = new Dictionary<int, Color>();
        static Dictionary<int, string> _color_strs = new Dictionary<int, string>();

        static TextStyleUtils()
        {
            AddColor(TextStyleId.common, 127, 81, 62);
            AddColor(TextStyleId.value, 24, 142, 233);

            AddColor(TextStyleId.purple1, 219, 89, 242);
            AddColor(TextStyleId.purple2, 234, 117, 255);

            AddColor(TextStyleId.red1, 247, 89, 89);
            AddColor(TextStyleId.red2, 255, 104, 104);
            AddColor(TextStyleId.red3, 206, 48, 48);

            AddColor(TextStyleId.white1, 255, 255, 255);

            AddColor(TextStyleId.blue1, 24, 142, 233);
            AddColor(TextStyleId.blue2, 70, 205, 255);

            AddColor(TextStyleId.green1, 66, 182, 16);
            AddColor(TextStyleId.green2, 76, 234, 124);
            AddColor(TextStyleId.green3, 28, 142, 23);

            AddColor(TextStyleId.gray1, 106, 106, 106);
            AddColor(TextStyleId.gray2, 183, 183, 183);

            AddColor(TextStyleId.gold1, 241, 117, 7);
            AddColor(TextStyleId.gold2, 255, 159, 73);
            AddColor(TextStyleId.gold8, 255, 198, 0);

            AddColor(TextStyleId.yellow1, 255, 224, 54);
            AddColor(TextStyleId.yellow2, 253, 251, 84);

            AddColor(TextStyleId.brown1, 127, 81, 62);
        }
        public static Color GetColor(TextStyleId id)
        {
            Color result;
            if (!_color_values.TryGetValue((int)id, out result))
            {
                result = Color.white;
            }
            return result;
        }
        public static string GetColorStr(TextStyleId id)
        {
            string result;
            if (!_color_strs.TryGetValue((int)id, out result))
            {
                result = "#ffffff";
            }
            return result;
        }

        public static string AddColor(object str, TextStyleId id)
        {
            // For example, (5, TextStyleId.value) gives "<color=#188ee9>5</color>".
            return string.Format("<color={0}>{1}</color>", GetColorStr(id), str);
        }

        public static string AddColorSize(object str, TextStyleId color, TextSizeId size)
        {
            return string.Format("<color={0}><size={1}>{2}</size></color>", GetColorStr(color), GetSize(size), str);
        }

        public static int GetSize(TextSizeId id)
        {
            // The enum's numeric value is used directly as the font size.
            return (int)id;
        }

        static void AddColor(TextStyleId id, byte r, byte g, byte b)
        {
            _color_values[(int)id] = new Color32(r, g, b, 255);
            // For example, 24,142,233 becomes "#188ee9". The hex digits are lower case and there
            // is no alpha.
            _color_strs[(int)id] = string.Format("#{0:x2}{1:x2}{2:x2}", r, g, b);
        }

        public static string TranslateRichTextColorId(string text)
        {
            // This matches word characters ending in a digit, so "<color=red1>" becomes
            // "<color=#f75959>". "<color=#ff0000>" is left alone because '#' is not a word
            // character.
            Regex rx = new Regex(@"<color=(\w+\d+)>");
            return rx.Replace(text, new MatchEvaluator(TranslateColorId));
        }

        static string TranslateColorId(Match m)
        {
            var id_str = m.Groups[1].Value;
            try
            {
                // A name that does not parse throws, and the tag is kept as written. A numeric
                // match such as "12" parses to that enum value, and an unregistered value yields
                // "#ffffff".
                var id = (TextStyleId)System.Enum.Parse(typeof(TextStyleId), id_str);
                return "<color=" + GetColorStr(id) + ">";
            }
            catch (System.Exception)
            {
                return m.Value;
            }
        }

        /// <summary>
        /// Holds the scale for TranslateSize during one Replace call, because the evaluator takes
        /// only the Match.
        /// </summary>
        static float s_pixelsPerUnit;
        public static string TranslateRichTextSize(string text, float pixelsPerUnit)
        {
            // A tag such as "<size=abc12>" matches, but int.Parse throws, so that tag is returned
            // unchanged.
            Regex rx = new Regex(@"<size=(\w*\d+)>");
            s_pixelsPerUnit = pixelsPerUnit;
            return rx.Replace(text, new MatchEvaluator(TranslateSize));
        }

        static string TranslateSize(Match m)
        {
            var id_str = m.Groups[1].Value;
            try
            {
                var font_size = int.Parse(id_str);
                font_size = TranslateFontSize(font_size, s_pixelsPerUnit);
                return "<size=" + font_size +">";
            }
            catch (System.Exception)
            {
                return m.Value;
            }
        }

        public static int TranslateFontSize(int fontSize, float pixelsPerUnit)
        {
            // The result is rounded down: 15 at 1.5 pixels per unit gives 22.
            return Mathf.FloorToInt(fontSize * pixelsPerUnit);
        }
    }

}
