using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// What the rich-text parse of one text found, as RT_Builder reads it: the tags in text order, the
    /// time the face animations started, and whether any face is animated (that picks the underline
    /// sprite).
    /// </summary>
    public class RT_Parser
    {
        private readonly List<RT_TagInfo> _tag_list = new List<RT_TagInfo>();

        public List<RT_TagInfo> TagList { get { return _tag_list; } }
        public float TimeStart { get; set; }
        public bool HasAnim { get; set; }
    }
}
