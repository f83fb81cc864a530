using System.IO;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine.Serialization;
using UnityEngine.Sprites;
using UnityEngine.Assertions;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// UI Image.
    /// </summary>

    [AddComponentMenu("UI/Empty Image", 10)]
    public class EmptyImage : Graphic
    {
        private RaycastType _raycast_type;


        public override RaycastType raycastType { get => _raycast_type; set => _raycast_type = value; }


        public override void Rebuild(CanvasUpdate update)
        {
        }


        public override float GetBestSize(int axis)
        {
            return 0;
        }


        public override void Save(IResourceSaverEx saver, BinaryWriter bw)
        {
            base.Save(saver, bw);
        }


        public override void Load(IResourceLoaderEx loader, BinaryReader br)
        {
            base.Load(loader, br);
        }


        public override void Clear()
        {
            base.Clear();

            _raycast_type = RaycastType.Default;
        }
    }
}
