/*
 * Texture exposed with a readiness flag, IsDone, Action listeners that can be added or removed, an
 * ImageType and three colours.
 */
using UnityEngine.UI;

namespace UnityEngine
{
    public interface IDynTexture
    {
        string res_id { get; }

        Texture Texture { get; }
        ImageType ImageType { get; }
        Color ImageColor { get; }
        Color ImageColor2 { get; }
        Color ImageColor3 { get; }
        bool IsDone { get; }
        void AddListener(global::Action callback);
        void RemoveListener(global::Action callback);
    }
}
