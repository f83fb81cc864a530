/*
 * Cross-fades a RawImage from its old texture to a new one. On the first switch it creates a
 * full-size child RawImage of the same type. Each switch moves the current texture into that
 * child, sets the new texture on this image and enables the component. Update then raises this
 * image's alpha from 0 to 1 and lowers the child's from 1 to 0 over SwitchTime. At the end it
 * disables itself and hides the child.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Animation/Switch Raw Image")]
    public class SwitchRawImage : UIBehaviour
    {

        [SerializeField]
        private float m_switchTime = 1.0f;
        /// <summary>
        /// Not serialized, so it is true on every fresh instance until set in code.
        /// </summary>
        private bool m_useRealtime = true;
        //fatherimage is the image use now
        private RawImage m_fatherimage;
        //childimage save the old image
        private RawImage m_childImage;
        //child is the node of childimage
        private GameObject m_child;
        private float m_starttime;
        public float SwitchTime { get { return m_switchTime; } set { m_switchTime = value; } }
        public bool UseRealtime { get { return m_useRealtime; } set { m_useRealtime = value; } }

        protected override void Start()
        {
        }

        void Update()
        {
            // Nothing to fade before the first switch.
            if (m_child == null)
                return;
            float time = (m_useRealtime ? Time.realtimeSinceStartup : Time.time) - m_starttime;
            // Progress runs from 0 to 1; for example, SwitchTime 1 with 0.25 s elapsed gives 0.25,
            // putting this image at alpha 0.25 and the child at 0.75.
            float strengthbuf = Mathf.Clamp01(time / m_switchTime);
            float strength = Mathf.Lerp(0.0f, 1.0f, strengthbuf);
            GetComponent<CanvasRenderer>().SetAlpha(strength);
            m_child.GetComponent<CanvasRenderer>().SetAlpha(1.0f - strength);
            if (strengthbuf >= 1.0f)
            {
                // Turning the component off stops Update until the next switch re-enables it.
                this.enabled = false;
                m_child.SetActive(false);
            }
        }

        void initElement<T>() where T : RawImage
        {
            if (m_fatherimage == null)
            {
                m_fatherimage = GetComponent<T>();
            }
            if (m_child == null)
            {
                // The child stays hidden until playEffectBegin shows it.
                m_child = createChildNode<T>();
                m_child.SetActive(false);
            }
            if (m_childImage == null)
            {
                m_childImage = m_child.GetComponent<T>();
            }
        }

        void playEffectBegin()
        {
            m_starttime = m_useRealtime ? Time.realtimeSinceStartup : Time.time;
            m_child.SetActive(true);
            GetComponent<CanvasRenderer>().SetAlpha(0.0f);
            m_child.GetComponent<CanvasRenderer>().SetAlpha(1.0f);
            this.enabled = true;
        }

        public void SwitchTexture<T>(Texture destTexture) where T : RawImage
        {
            initElement<T>();
            // The child takes the outgoing texture first, so the old picture stays visible while
            // it fades.
            m_childImage.texture = m_fatherimage.texture;
            m_fatherimage.texture = destTexture;
            playEffectBegin();
        }
        public void SwitchTexture<T>(IDynTexture destTexture) where T : RawImage
        {
            initElement<T>();
            m_childImage.DynTexture = m_fatherimage.DynTexture;
            m_fatherimage.DynTexture = destTexture;
            playEffectBegin();
        }

        GameObject createChildNode<T>() where T : RawImage
        {
            RectTransform fatherRect = GetComponent<RectTransform>();
            GameObject childNode = new GameObject("childimage");
            childNode.SetActive(false);
            // Parented with worldPositionStays false and given stretched anchors with zero
            // offsets, so the child exactly covers this rect; as a child it renders over this
            // image.
            childNode.transform.SetParent(fatherRect, false);
            RawImage childRawImage = childNode.AddComponent<T>();
            RectTransform childRect = childNode.GetComponent<RectTransform>();
            childRect.anchorMin = Vector2.zero;
            childRect.anchorMax = Vector2.one;
            childRect.pivot = new Vector2(0.5f, 0.5f);
            childRect.offsetMin = Vector2.zero;
            childRect.offsetMax = Vector2.zero;
            return childNode;
        }

    }
}
