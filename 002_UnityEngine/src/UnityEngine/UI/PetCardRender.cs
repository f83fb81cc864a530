/*
 * Shows a pet card texture through its own ScrollRect, so scrolling pans the visible part of the
 * image. Awake finds or creates a "content" child and makes it the scroll content. LoadConfig
 * sizes and places that rect from the static config, keyed by pet id and card type, or from the
 * texture's pixel size. UpdateUI then maps the viewport's place inside the content to uvRect.
 * LateUpdate fades the renderer alpha toward the target set by SetTargetAlpha and drops the
 * texture once it has faded to zero. PetCardSwitcher drives two of these cards to cross-fade.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class PetCardContent : UIBehaviour
    {
    }


    [ExecuteInEditMode]
    [RequireComponent(typeof(ScrollRect))]
    public class PetCardRender : FadeRawImage, IPropertiesOwner
    {
        /// <summary>
        /// Its integer value forms the second half of the config key built in LoadConfig.
        /// </summary>
        [SerializeField] PetCardType m_type = PetCardType.Type1;
        /// <summary>
        /// Decides whether the configured start position is applied, and sets raycastType in
        /// OnEnable.
        /// </summary>
        [SerializeField] bool m_PlayAnim = true;
        RectTransform _content;
        ScrollRect _scroll;
        /// <summary>
        /// _cur_alpha moves toward _target_alpha at _speed alpha units per second in LateUpdate.
        /// </summary>
        float _cur_alpha;
        float _target_alpha;
        float _speed;

        #region IPropertiesOwner implementation
        /// <summary>
        /// The keys written here must match the keys read in LoadProperties. Loading throws if a
        /// key is missing or holds the wrong type.
        /// </summary>
        void IPropertiesOwner.SaveProperties(Dictionary<string, object> ht)
        {
            ht.Add("m_type", m_type);
            ht.Add("m_PlayAnim", m_PlayAnim);
        }

        void IPropertiesOwner.LoadProperties(Dictionary<string, object> ht)
        {
            m_type = (PetCardType)ht["m_type"];
            m_PlayAnim = (bool)ht["m_PlayAnim"];
        }
        #endregion


        protected override void Awake()
        {
            base.Awake();

            // The content child is found by the name "content", or created with a RectTransform.
            // SetCardInfo later lays it out.
            _content = gameObject.GetOrCreateComponentInChild<PetCardContent>("content").transform as RectTransform;
            _scroll = GetComponent<ScrollRect>();
            _scroll.content = _content;
        }

        public void ReplayEffect()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (_scroll)
            {
                _scroll.onValueChanged.AddListener(OnScrollChange);
            }
            // The fade starts from the renderer's current alpha, so re-enabling does not make the
            // card jump.
            _cur_alpha = this.canvasRenderer.GetAlpha();
            raycastType = m_PlayAnim ? RaycastType.Default : RaycastType.Never;
            // This does a full relayout. UpdateUI uses _scroll without a check, so Awake must have
            // run first.
            UpdateUI(false);
        }


        protected override void OnDisable()
        {
            if (_scroll)
            {
                _scroll.onValueChanged.RemoveListener(OnScrollChange);
            }
            base.OnDisable();
        }
        private void OnScrollChange(Vector2 value)
        {
            UpdateUI(true);
        }

        /// <summary>
        /// Each frame, alpha moves by deltaTime * speed and is clamped at the target. With speed 1
        /// and a 0.02 s frame, a fade from 0 reaches 1 after 50 frames. With speed 0, alpha never
        /// moves.
        /// </summary>
        void LateUpdate()
        {
            if (_cur_alpha != _target_alpha)
            {
                float d = Time.deltaTime * _speed;
                if (_cur_alpha < _target_alpha)
                {
                    _cur_alpha += d;
                    if (_cur_alpha > _target_alpha)
                    {
                        _cur_alpha = _target_alpha;
                    }
                }
                else if (_cur_alpha > _target_alpha)
                {
                    _cur_alpha -= d;
                    if (_cur_alpha < _target_alpha)
                    {
                        _cur_alpha = _target_alpha;
                    }
                }
                this.canvasRenderer.SetAlpha(_cur_alpha);
                // Once the card has fully faded out, both texture references are released. The
                // texture setter below then relays out the card if it is active.
                if (_target_alpha == 0 && _cur_alpha == 0)
                {
                    DynTexture = null;
                    this.texture = null;
                }
            }
        }

        public void SetTargetAlpha(float alpha, float speed)
        {
            _target_alpha = alpha;
            _speed = speed;
        }


        /// <summary>
        /// Setting a new texture reloads the layout for it, because LoadConfig depends on the
        /// texture's name and size.
        /// </summary>
        public override Texture texture
        {
            set
            {
                base.texture = value;
                if (IsActive())
                {
                    UpdateUI(false);
                }
            }
        }


        /// <summary>
        /// Scroll events pass true, which only recomputes the UVs. Other callers also reload the
        /// content layout first. Example: a 100x100 viewport over a 200x400 content, with view.min
        /// - content.min = (50,100), gives uvRect (0.25, 0.25, 0.5, 0.25).
        /// </summary>
        void UpdateUI(bool is_scroll)
        {
            if (!is_scroll)
            {
                PetCardRender.LoadConfig(this, m_PlayAnim);
                _scroll.SetContentDirty();
            }

            Bounds view_bounds, content_bounds;
            // view_bounds is the viewport's bounds and content_bounds the content's bounds.
            _scroll.GetBounds(out view_bounds, out content_bounds, true);
            var view_size = view_bounds.size;
            var content_size = content_bounds.size;

            float dx_rate = view_size.x / content_size.x;
            float dy_rate = view_size.y / content_size.y;
            var del_min = view_bounds.min - content_bounds.min;

            float u_offset = del_min.x / content_size.x;
            float v_offset = del_min.y / content_size.y;


            this.uvRect = new Rect(u_offset, v_offset, dx_rate, dy_rate);
        }


        public override void ClearResource(IResourceSaver saver)
        {
            base.ClearResource(saver);
            // The texture is cleared only when the saver asks for it, and the setter then relays
            // out the card.
            if (saver.IsDoClear)
            {
                this.texture = null;
            }
        }

        /// <summary>
        /// Parses every character from the first digit to the end of the lower-cased name.
        /// "pet_1023" gives 1023. "pet12_a" fails to parse ("12_a") and gives 0. A 0 result is
        /// logged, and a null texture returns 0 silently.
        /// </summary>
        public static int GetPetId(Texture tex)
        {
            if (tex == null)
                return 0;
            int result = 0;
            var name = tex.name.ToLower();
            for (int i = 0; i < name.Length; ++i)
            {
                if (char.IsDigit(name[i]))
                {
                    string str_number = name.Substring(i);
                    int.TryParse(str_number, out result);
                    break;
                }
            }
            if (result == 0)
            {
                Log.LogError("GetPetId, error name:" + name);
            }
            return result;
        }

        #region card info
        /// <summary>
        /// Shared by all cards. While it is null, every card uses SetDefault.
        /// </summary>
        public static Dictionary<string, string> config;

        public static void LoadConfig(PetCardRender card, bool set_start_pos)
        {
            var tex = card.texture as Texture2D;
            if (tex == null)
            {
                return;
            }
            if (config == null)
            {
                SetDefault(card);
                return;
            }

            int pet_id = PetCardRender.GetPetId(tex);
            // For example, pet 1023 with a type whose value is 1 gives the key "1023.1".
            string pet_key = string.Concat(pet_id, '.', (int)card.m_type);
            // Six floats are read: width, height, pivot x, pivot y, start x, start y. A null
            // result falls back to the defaults.
            var ls = IniDictUtils.GetValues<float>(config, pet_key, 6);
            if (ls == null)
            {
                SetDefault(card);
                return;
            }

            var size = new Vector2(ls[0], ls[1]);
            var pivot = new Vector2(ls[2], ls[3]);

            // Without the start position, anchoredPosition is zero and the content sits centred in
            // the viewport.
            var start = set_start_pos ? new Vector2(ls[4], ls[5]) : Vector2.zero;
            SetCardInfo(card, size, pivot, start);
        }

        public static void SetDefault(PetCardRender card)
        {
            var tex = card.texture as Texture2D;
            if (tex == null)
            {
                return;
            }
            // The default layout is the texture's native pixel size with a centred pivot.
            var size = new Vector2(tex.width, tex.height);
            var pivot = new Vector2(0.5f, 0.5f);
            var start = Vector2.zero;
            SetCardInfo(card, size, pivot, start);
        }

        static void SetCardInfo(PetCardRender card, Vector2 size, Vector2 pivot, Vector2 start)
        {
            var rt = card._content;
            // Anchoring to the parent's centre makes anchoredPosition an offset from the viewport
            // centre.
            rt.anchorMax = rt.anchorMin = new Vector2(0.5f, 0.5f);
            rt.pivot = pivot;
            rt.sizeDelta = size;
            rt.anchoredPosition = start;
        }

        public static void SaveConfig(PetCardRender card, bool save_size, bool save_pivot, bool save_start)
        {
        }
        #endregion
    }

}
