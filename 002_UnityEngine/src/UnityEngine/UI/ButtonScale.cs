/*
 * Gives a Button press feedback by scaling it. A press eases the transform from its resting scale
 * to a smaller or larger one, and a release eases it back. ButtonScaleUtil maps each
 * ButtonScaleStyle to target factors and a duration. OnEnable copies those values, records the
 * resting scale, and sets the button's DelayInvokeTime to the duration when EnableDelay is on. The
 * pointer and selection handlers set flags and restart the timer, and Update advances the
 * animation each frame until it completes.
 */
#region Using

using System.Collections.Generic;
using UnityEngine.EventSystems;
#endregion

 namespace UnityEngine.UI
{
    /// <summary>
    /// This is the only constructor, so it always overwrites the field initialisers below.
    /// </summary>
    public class ButtonScaleInfo
    {
        public ButtonScaleInfo(float hscale,float vscale,float time)
        {
            m_horizontalScale = hscale;
            m_verticalScale = vscale;
            m_scaleTime = time;
        }
        public float m_horizontalScale = 0.9f;
        public float m_verticalScale = 0.9f;
        public float m_scaleTime = 0.1f;
    }

    public static class ButtonScaleUtil
    {
        static ButtonScaleUtil()
        {
            styleDic = new Dictionary<int, ButtonScaleInfo>();
            //100->0.9, 0.9, 0.1  
            styleDic.Add((int)ButtonScaleStyle.small1, new ButtonScaleInfo(0.9f, 0.9f, 0.1f));
            //101不为定义
            styleDic.Add((int)ButtonScaleStyle.small2, new ButtonScaleInfo(0.8f, 0.8f, 0.1f));
            styleDic.Add((int)ButtonScaleStyle.bigger1, new ButtonScaleInfo(1.1f, 1.1f, 0.1f));
            styleDic.Add((int)ButtonScaleStyle.bigger2, new ButtonScaleInfo(1.2f, 1.2f, 0.1f));
        }

        /// <summary>
        /// A style with no entry in the table makes the dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public static ButtonScaleInfo GetScaleInfo(ButtonScaleStyle style)
        {
            return styleDic[(int)style];
        }

        public static Dictionary<int, ButtonScaleInfo> styleDic;
    }
    /// <summary>
    /// RequireComponent guarantees the Button that OnEnable fetches and that playScaleEffect reads.
    /// </summary>
    [RequireComponent(typeof(Button))]
    [AddComponentMenu("UI/Effects/button scale")]
    public class ButtonScale : UIBehaviour, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler {

        #region 接口开关
        /// <summary>
        /// 是否启动延迟响应
        /// </summary>
        public static bool EnableDelay = true;
        #endregion
        #region 成员
        /// <summary>
        /// 是否使用真实时间
        /// </summary>
        private bool m_useRealtime = false;
        //所挂按钮
        private Button m_button;
        //动画样式
        [SerializeField]
        private ButtonScaleStyle m_scaleStyle = ButtonScaleStyle.small1;
        //按钮在x轴上需要缩小的倍数
        private float m_horizontalScale = 0.9f;
        //按钮在Y轴上需要缩小的倍数
        private float m_verticalScale = 0.9f;
        //缩放动画执行的时间
        private float m_scaleTime = 0.1f;
        //是否启动动画
        private bool m_playeffect = false;
        //动画开始的时间
        private float m_starttime = 0.0f;
        //按钮默认的缩放值
        private Vector3 m_defaultScle = new Vector3(1, 1, 1);
        //主要是为了兼容iphone, 鼠标未按到button上的时候，会触发OnPointerUp
        private bool isPointerInside = false;
        //主要是为了兼容iphone, 鼠标在button上按下的时候,会触发OnPointerDown和OnSelect
        private bool isPointerDown = false;
        private bool hasSelection = false;
        #endregion

        #region 事件处理
        protected override void OnEnable()
        {
            base.OnEnable();
            m_button = gameObject.GetComponent<Button>();
            //按样式取缩放值和动画时间
            ButtonScaleInfo info = ButtonScaleUtil.GetScaleInfo(m_scaleStyle);
            m_horizontalScale = info.m_horizontalScale;
            m_verticalScale = info.m_verticalScale;
            m_scaleTime = info.m_scaleTime;
            // Read only at enable time, so changing EnableDelay later affects only buttons enabled
            // afterwards.
            if (EnableDelay)
            {
                m_button.DelayInvokeTime = m_scaleTime;
            }
            else
            {
                m_button.DelayInvokeTime = 0f;
            }
            //初始化默认的缩放值为当前按钮的缩放值
            m_defaultScle = transform.localScale;
        }

        /// <summary>
        /// Disabling during an animation snaps the button back to the scale recorded in OnEnable.
        /// </summary>
        protected override void OnDisable()
        {
            //当禁用按钮的时候，还原按钮的大小
            transform.localScale = m_defaultScle;
        }

        /// <summary>
        /// Circular ease in and out. t is measured in half-durations: the first half follows a
        /// quarter circle rising from b, and the second a quarter circle reaching b + c. With b 0,
        /// c 1 and d 1, t 0 gives 0, t 0.25 gives about 0.067, t 0.5 gives 0.5 and t 1 gives 1.
        /// </summary>
        public float easeInOut(float t, float b, float c, float d)
        {
            if ((t = t / (d * 0.5f)) < 1)
            {
                return -c * 0.5f * (Mathf.Sqrt(1 - t * t) - 1) + b;
            }
            t -= 2;
            return c * 0.5f * (Mathf.Sqrt(1 - t * t) + 1) + b;
        }

        private void Update()
        {
            //如果动画开始
            if (m_playeffect)
            {
                //计算同尺度下的动画播放进度
                float currTime = (m_useRealtime ? Time.realtimeSinceStartup : Time.time) - m_starttime;
                // With m_useRealtime false, elapsed time follows Time.time and therefore
                // Time.timeScale. For example, an m_scaleTime of 0.1 with 0.05 seconds elapsed
                // gives a factor of 0.5 before easing.
                float factor = Mathf.Clamp01(currTime / m_scaleTime);
                factor = this.easeInOut(factor, 0, 1, 1);
                //如果按下按钮，则播放放大动画
                if (isPointerDown)
                {
                    //计算按钮在动画当前时间的插值
                    Vector3 currScale = Vector3.Lerp(m_defaultScle,
                        new Vector3(m_defaultScle.x * m_horizontalScale, m_defaultScle.y * m_verticalScale, m_defaultScle.z), factor);
                    //为按钮设置插值
                    transform.localScale = currScale;
                }
                else
                {
                    // The release animation always starts from the fully scaled size, even if the
                    // press animation had not finished.
                    Vector3 currScale = Vector3.Lerp(new Vector3(m_defaultScle.x * m_horizontalScale, m_defaultScle.y * m_verticalScale, m_defaultScle.z),
                        m_defaultScle, factor);
                    transform.localScale = currScale;
                }
                //动画执行完，停止动画播放，如果执行的播放动画即还原动画，则还原原始大小
                if (factor >= 1)
                {
                    // After a completed press animation the button stays at the scaled size until
                    // the pointer is released.
                    m_playeffect = false;
                    if (!isPointerDown)
                    {
                        transform.localScale = m_defaultScle;
                    }
                }
            }
        }

        /// <summary>
        /// 播放动画
        /// </summary>
        private void playScaleEffect()
        {
            //判断按钮是否能够交互，如果不能与互则不处理
            if (m_button.interactable)
            {
                //开始动画播放，启动动画播放的帧刷新
                m_starttime = m_useRealtime ? Time.realtimeSinceStartup : Time.time;
                // Restarting resets the timer, so an event during a running animation begins the
                // new direction from its starting endpoint.
                m_playeffect = true;
            }
        }

        /// <summary>
        /// Only the left button counts. isPointerDown is set even when neither selection nor hover
        /// lets the press animation start.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            isPointerDown = true;

            if (hasSelection || isPointerInside)
                playScaleEffect();
        }

        /// <summary>
        /// Plays the return animation on every left release while the button is interactable,
        /// whether or not a press animation ran.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            isPointerDown = false;

            playScaleEffect();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
        }
        #endregion

        #region 序列化
        /// <summary>
        /// The style is stored as a UInt16 and read back in the same order by Load. A loaded style
        /// takes effect at the next OnEnable.
        /// </summary>
        public override void Save(IResourceSaverEx saver, System.IO.BinaryWriter bw)
        {
            base.Save(saver, bw);
            bw.Write((System.UInt16)m_scaleStyle);
        }

        public override void Load(IResourceLoaderEx loader, System.IO.BinaryReader br)
        {
            base.Load(loader, br);
            m_scaleStyle = (ButtonScaleStyle)br.ReadUInt16();
        }

        /// <summary>
        /// OnEnable fetches the Button again, so the reference can be dropped here.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            m_button = null;
        }
        #endregion
    }
}
