using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    /// <summary>
    /// Returns bool, so a handler can report whether it filled the buffer.
    /// </summary>
    public delegate bool FillVBOHandler(Graphic g, VertexBuff vbo);
    public delegate Shader FindShaderHandler(string name);

    public delegate int GetFaceSizeHandler(int face_id);
    public interface IRichTextManager
    {
        /// <summary>
        /// The returned sprite can change over time for animated faces, so fetch it each frame
        /// rather than caching it.
        /// </summary>
        Sprite GetSprite(int face_id, float time_start);// HashSet出来的随时可能会被改变
        Sprite GetUnderLineSprite(bool has_anim);
        bool HasAnim(int face_id);
        int GetCharNum(int face_id);
    }

    public interface IArtTextManager
    {
        List<Sprite> GetSpriteList(string fmt, string text);
    }

    public interface IClipper
    {
        void PerformClipping();
    }

    /// <summary>
    /// Interface which can be implemented to provide a modified version of the material to use when rendering.
    /// </summary>
    /// <remarks>
    /// Note: This is only applied to the MaskableGraphic that is on the same GameObject. Not to any children.
    /// </remarks>
    public interface IMaterialModifier
    {
        /// <summary>
        /// Perform material modification in this method
        /// </summary>
        /// <returns>The modified material.</returns>
        /// <param name="baseMaterial">Configured Material.</param>
        Material GetModifiedMaterial(Material baseMaterial);
    }


    internal interface IGraphicEnabledDisabled
    {
        void OnSiblingGraphicEnabledDisabled();
    }

    /// <summary>
    /// A component that is required to work with RectMask2D.
    /// </summary>
    public interface IMask
    {
        /// <summary>
        /// Is the Mask enabled.
        /// </summary>
        bool MaskEnabled();
    }

    /// <summary>
    /// A component that can be masked by Rect.
    /// </summary>
    public interface IMaskable
    {
        /// <summary>
        /// Recalculate masking for this element and all children elements.
        /// </summary>
        void RecalculateMasking();
    }


    /// <summary>
    /// Values start at 1, so 0 is not a valid card type.
    /// </summary>
    internal enum PetCardType
    {
        Type1 = 1,
        Type2 = 2,
        Type3 = 3,
        Type4 = 4,
        Type5 = 5
    }


    public enum CanvasUpdate
    {
        /// <summary>
        /// Called before layout.
        /// </summary>
        Prelayout = 0,

        /// <summary>
        /// Called after layout.
        /// </summary>
        Layout = 1,

        /// <summary>
        /// Called after layout but before rendering.
        /// </summary>
        PostLayout = 2,

        /// <summary>
        /// Called before rendering.
        /// </summary>
        PreRender = 3,

        /// <summary>
        /// Called late, before render.
        /// </summary>
        LatePreRender = 4,

        /// <summary>
        /// Maximum enum value. Always last.
        /// </summary>
        MaxUpdateValue = 5
    }


    public delegate void LoadByRenderHandler(RawImage img, string tex_id);

    /// <summary>
    /// ImageType numbers are stored with saved data, so keep them when reordering.
    /// </summary>
    public enum ImageType
    {
        Single = 0,
        ChangeColor = 1,
        ChangeColor_x3 = 2,
    }

    public enum KeepSide
    {
        None,
        LeftOrTop,
        Center,
        RightOrBottom,
        FullSize,
        FreePos,        //x_or_y的数据被pos.x/y改变
    }

    public enum ChildExpandMode
    {
        None,           //不调节
        Native,         //以RectTransform的值为准
        AvgSpace,       //将容器的尺寸可调节的空间，均匀地分布到child之间的间隙。空间不足收缩至AvgSpaceEdge
        AvgSpaceEdge,   //将容器的尺寸可调节的空间，均匀地分布到child之间及四周的空隙。空间不足收缩到边沿
        AvgCenter,      //以容器为中心，平均分布。空间不足收缩至AvgCenterEdge
        AvgCenterEdge,    //以容器为中心，平均分布。空间不足收缩至可视范围
    }

    public enum RaycastType
    {
        Default,    //有图像，且图像可见（不完全透明达到了某个阀值.canvas.generalAlphaThreshold）
        Always,     //只要cg.blockRaycasts，或者空的Canvas
        Never,      //拒绝Raycast，可用来调节child的pos，而不显示。
	}

    public enum RT_TagType : int
    {
        Text = 0,           //无响应
        Face = 1,           //动画 ,HandleUpdate
        Link = 2,           //Handle_xxx
    }

    public enum SelectionSaveMode
    {
        None,       //OnEnable保存（覆盖SavedOnDisable）,OnDisable不保存
        ByName,     //OnEnable不做任何处理，只OnDisable保存
        ByIndex,    //会改变UIState.index的含义
        Disabled,   //不保存也不恢复
    }

    public enum TextExpandMode
    {
        None,           //(缺省) 无处理
        AvgSpace,
        // 将容器的尺寸可调节的空间，均匀地分布到字符之间，忽略所有非显示字符(白空格，换行等),自然无法处理表情符(不做对齐).
        AvgSpaceEdge,
        // 将容器的尺寸可调节的空间，均匀地分布到字符之间，忽略所有非显示字符(白空格，换行),自然无法处理表情符(不做对齐).
        //但是忽略第行的第一个，最后一个字符，所有行的第一个，最后一个字符也忽略。
        SameTabSize,
    }

    public enum TextSizeId
    {
        /// <summary>
        /// Named sizes equal their point size; Custom 0 needs a size value supplied.
        /// </summary>
        Custom = 0,    //要求提供sizei值
        Size18 = 18,
        Size20 = 20,
        Size22 = 22,
        Size24 = 24,
        Size26 = 26,
        Size28 = 28,
        Size32 = 32,
    }
    /// <summary>
    /// Hundreds digit groups styles by color family, last digits are the variant.
    /// </summary>
    public enum TextStyleId
    {
        custom = 0,     //要求提供f1, f2, linei数值
        common = 1,         //文字
        value = 2,          //数值

        purple1 = 101,
        purple2 = 102,

        red1 = 201,
        red2 = 202,
        /// <summary>
        /// red3 is 303 rather than 203, outside the red block.
        /// </summary>
        red3 = 303,

        white1 = 301,

        blue1 = 401,
        blue2 = 402,

        green1 = 501,
        green2 = 502,
        green3 = 503,

        gray1 = 601,
        gray2 = 602,

        gold1 = 701,
        gold2 = 702,
        gold8 = 708,

        yellow1 = 801,
        yellow2 = 802,

        brown1 = 901,
    }

    public enum ButtonScaleStyle
    {
        /// <summary>
        /// Values are not sequential, so treat them as ids, not as scales.
        /// </summary>
        small1 = 100,
        small2 = 102,
        bigger1 = 300,
        bigger2 = 301,
    }
}
