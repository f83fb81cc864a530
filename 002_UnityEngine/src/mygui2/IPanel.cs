/*
 * Panel stacking definitions. ShowMode and HideFlag choose how a panel affects other panels and
 * the 3D scene. IPanel exposes depth, thickness, mode, hide flags and alpha values, with
 * back-press and click-below callbacks. UIDefs holds camera settings and the depth bands that
 * order backgrounds, normal panels, alerts, loading screens and system alerts.
 */
using UnityEngine;

namespace mygui2
{
    public enum ShowMode
    {
        Normal,             //[目前] 普通不能射线投射,不许影响其他Panel的行为,visible属性默认值
        Modal,              //[目前] 模态，射线投射，禁止其它Panel的行为，visible属性默认值
        ModalEffect,        // 模态，能射线投射，
        Effect,             //[目前] 不能射线投射,不许影响其他Panel的行为
    } 

    /// <summary>
    /// HideAll (3) equals HideUI | HideScene (1 | 2). HideScene_IgnoreUpPanels (64) has its own
    /// bit, though the enum is not marked Flags.
    /// </summary>
    public enum HideFlag
    {
        None = 0,                   //弹出时，不影响其它Panel的可视性也不影响3dCamera
        HideUI = 1,                 //弹出时，隐藏所有不能PopIgnore的UI
        HideScene = 2,              //弹出时，隐藏所有能够HideByOther的3d物体Camera
        HideAll = 3,                //弹出时，隐藏所有能HideByOther的3d物体，以及不能PopIgnore的UI
        HideScene_IgnoreUpPanels = 64,  //弹出后到该panel消失，除了HideByIgnore的panel，其它都会关闭3dCamera
    }

    public interface IPanel
    {
        PanelInfo info{ get; }
        int depth { get; }
        int thickness { get; }
        bool ignore_hide_ui { get; }
        bool mouseEnabled { get; }
        bool useNewResolution { get; }
        ShowMode showMode { get; }
        HideFlag hideFlag { get; }
        float hideAlpha { get; }
        float selfAlpha { get; }

        void OnClickBelow(string btn_id);
        bool OnPressBack();
    }

    public static class UIDefs
    {
        public const int CAMERA_DEPTH_100 = 100;
        public const float CAMERA_NEAR = 10f;
        public const float CAMERA_FAR = 3000f;
        public const float CAMERA_SIZE = 1f;
        public const float PANEL_DISTANCE = 100f;

        //位置： 背景<3000<登录冰封峡谷...<5000<Big loading<7000<弹出的提示框<8000
        public const int PD_BACKGROUND_0 = 0;
        public const int PD_NORMAL_3000 = 3000;
        public const int PD_ALERT_5000 = 5000;
        public const int PD_BIGLOADING_7000 = 7000;
        public const int PD_SYS_ALERT_8000 = 8000;
    }
}
