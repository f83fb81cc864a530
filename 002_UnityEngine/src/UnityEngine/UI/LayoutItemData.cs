/*
 * Per-item target values that layout modifiers read and overwrite.
 */
namespace UnityEngine.UI
{
    public class LayoutItemData
    {
        public Vector3 target_pos;
        public Vector3 target_scale;
        public Quaternion? target_rotate;
    }
}
