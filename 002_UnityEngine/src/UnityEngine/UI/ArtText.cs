/*
 * Displays a string as a list of sprites. A text change or enabling the component marks it dirty.
 * The next Update then asks the shared static manager for the sprite list built from m_format and
 * m_text, and hands that list to the required SpriteList component.
 */
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    [AddComponentMenu("UI/Extend/ArtText")]
    [RequireComponent(typeof(SpriteList))]
    public class ArtText : UIBehaviour, IPropertiesOwner, ITextOwner
    {
        /// <summary>
        /// Shared by all instances and dereferenced in Update whenever the text is dirty, so it
        /// must be assigned before any ArtText updates.
        /// </summary>
        public static IArtTextManager manager;

        [SerializeField]
        string m_format = "img_cz_{0}";

        [SerializeField]
        string m_text;
        public string text
        {
            get { return m_text; }

            set
            {
                // A null text is stored as the empty string.
                if (value == null)
                    value = string.Empty;
                if (m_text != value)
                {
                    m_text = value;
                    _dirty = true;
                }
            }
        }

        bool _dirty;
        SpriteList _sp_list;

        #region function

        protected override void OnEnable()
        {
            base.OnEnable();
            _dirty = true;
        }

        /// <summary>
        /// Several text changes within one frame lead to only one rebuild here.
        /// </summary>
        void Update()
        {
            if (_dirty)
            {
                _dirty = false;

                if (_sp_list == null)
                    _sp_list = GetComponent<SpriteList>();

                var li = manager.GetSpriteList(m_format, m_text);
                _sp_list.SetSpriteList(li);
            }
        }

        #endregion

        #region 序列化
        public void SaveProperties(Dictionary<string, object> ht)
        {
            ht.Add("format", m_format);
            ht.Add("text", m_text);
        }

        public void LoadProperties(Dictionary<string, object> ht)
        {
            m_format = (string)ht["format"];
            m_text = (string)ht["text"];
            _dirty = true;
        }
        #endregion
    }
}
