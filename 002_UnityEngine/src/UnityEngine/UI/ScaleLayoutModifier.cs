/*
 * Scales each item uniformly in x and y by evaluating Curve at the item's rate across the scroll
 * view, leaving z at 1. The curve is saved and loaded after the base modifier's data. It is stored
 * as its keyframe count, then both wrap modes as ints, then five fields per keyframe.
 */
using System.IO;

namespace UnityEngine.UI
{
    /// <summary>
    /// Layout modifier.
    /// </summary>
    [AddComponentMenu("Layout/Effects/Scale Layout Modifier")]
    [ExecuteInEditMode]
    public class ScaleLayoutModifier : DampHorizontalOrVerticalLayoutModifier
    {
		public AnimationCurve Curve;

		protected override void LayoutItem(LayoutItemData item, float rate)
		{
			// For example, if Curve gives 1.2 at 0.5, an item in the middle of the view gets scale
			// (1.2, 1.2, 1).
			var scale = UnityEngineEx.Misc.EvaluateEx(Curve, rate, false);
			item.target_scale = new Vector3(scale, scale, 1);
		}

		public override void Save(IResourceSaverEx saver, BinaryWriter bw)
		{
			base.Save(saver, bw);

            SaveCurve(Curve, bw);
		}

		public override void Load(IResourceLoaderEx loader, BinaryReader br)
		{
			base.Load(loader, br);

            Curve = LoadCurve(br);
		}

		public override void Clear()
		{
			base.Clear();

			Curve = null;
		}

		private static void SaveCurve(AnimationCurve curve, BinaryWriter bw)
		{
			bw.Write(curve.length);
			bw.Write((int)curve.preWrapMode);
			bw.Write((int)curve.postWrapMode);
			for (int i = 0; i < curve.length; i++)
			{
                var kf = curve[i];
				bw.Write(kf.inTangent);
				bw.Write(kf.outTangent);
				bw.Write(kf.tangentMode);
				bw.Write(kf.time);
				bw.Write(kf.value);
			}
		}

		private static AnimationCurve LoadCurve(BinaryReader br)
		{
            // Fields are read in exactly the order SaveCurve writes them; any mismatch would shift
            // every later value in the stream.
            var length = br.ReadInt32();
            var preWrapMode = (WrapMode)(br.ReadInt32());
            var postWrapMode = (WrapMode)(br.ReadInt32());
			Keyframe[] keyframes = new Keyframe[length];
			for (int i = 0; i < length; i++)
			{
				keyframes[i] = new Keyframe()
				{
                    inTangent = br.ReadSingle(),
                    outTangent = br.ReadSingle(),
                    tangentMode = br.ReadInt32(),
                    time = br.ReadSingle(),
                    value = br.ReadSingle(),
				};
			}
			return new AnimationCurve(keyframes) { preWrapMode = preWrapMode, postWrapMode = postWrapMode };
		}
    }
}
