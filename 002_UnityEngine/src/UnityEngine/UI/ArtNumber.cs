/*
 * Shows an integer as a row of sprite images, with one child object under this transform for each
 * symbol. Setting Value or loading properties calls UpdateUI. UpdateUI asks GetItemList for the
 * symbols from left to right, then reuses, creates or hides children to match. ClearResource turns
 * the sprite references into string IDs held in hidden serialized fields, and it can also drop the
 * references. LoadResource turns those IDs back into sprites.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    [AddComponentMenu("UI/Extend/ArtNumber")]
    public class ArtNumber : UIBehaviour, IResourceOwner, IPropertiesOwner
    {
        class ItemInfo
        {
            public Sprite sprite;
            public string name;
        }

        /// <summary>
        /// Holds one sprite per digit, indexed by the digit's value. A digit whose index is past
        /// the end of the array, or whose entry is null, is left out of the display.
        /// </summary>
        [SerializeField]
        Sprite[] m_digit_list;
        [SerializeField]
        Sprite m_sprite_negative;
        [SerializeField]
        Sprite m_sprite_positive; // 大于0的时候显示，加号

        [SerializeField]
        int m_value;
        public int Value
        {
            get { return m_value; }
            set
            {
                // Redraws only when the number actually changes, so setting the same value again
                // does no work.
                if (m_value != value)
                {
                    m_value = value;
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Child i of this transform shows symbol i. A missing child is created with a
        /// RectTransform and parented with worldPositionStays false, so it keeps local layout
        /// values. Children beyond the symbol count are deactivated instead of destroyed, so a
        /// later, longer number can reuse them.
        /// </summary>
        void UpdateUI()
        {
            var li = GetItemList();
            int count = li.Count;

            var root = transform;
            for (int i = 0; i < count; ++i)
            {
                var info = li[i];

                Transform item;
                if (i < root.childCount)
                {
                    item = root.GetChild(i);
                }
                else
                {
                    var go = new GameObject();
                    item = go.AddComponent<RectTransform>();
                    item.SetParent(root, false);
                }

                var go_ = item.gameObject;
                var img = item.GetComponent<Image>();
                if (img == null)
                {
                    img = go_.AddComponent<Image>();
                    img.IsSpriteOverride = true;    //避免动态创建的Image的Sprite被替换
                }
                go_.SetActive(true);

                string name = "item_" + info.name;
                if (go_.name != name)
                {
                    go_.name = name;
                }

                img.sprite = info.sprite;
            }

            for (int i = count; i < root.childCount; ++i)
            {
                var item = root.GetChild(i);
                item.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Collects digits from the least significant one upward and reverses the list at the end.
        /// For -305, the sign becomes "-" and num becomes 305. The digits come out as 5, 0, 3, the
        /// sign is appended, and the reversal gives "-", "3", "0", "5". Zero gets no sign.
        /// </summary>
        List<ItemInfo> GetItemList()
        {
            var li = new List<ItemInfo>();

            int num = m_value;
            Sprite sign_sprite = null;
            string sign_name = null;
            if (num > 0)
            {
                sign_sprite = m_sprite_positive;
                sign_name = "+";
            }
            else if (num < 0)
            {
                num = -num;
                sign_sprite = m_sprite_negative;
                sign_name = "-";
            }

            // A do-while, so that a value of 0 still yields a single "0" digit.
            do
            {
                int digit = num % 10;
                num /= 10;

                if (digit >= m_digit_list.Length)
                    continue;

                var sp = m_digit_list[digit];
                if (sp == null)
                    continue;

                var name = digit.ToString();
                li.Add(new ItemInfo { sprite = sp, name = name });
            }
            while (num > 0);

            // 末尾添加符号（因为是由后往前添加的方式）
            if (sign_sprite != null)
            {
                li.Add(new ItemInfo { sprite = sign_sprite, name = sign_name });
            }

            li.Reverse();
            return li;
        }

        #region 序列化

        [SerializeField]
        [HideInInspector]
        string[] m_digit_id_list;
        [SerializeField]
        [HideInInspector]
        string m_sprite_id_negative;
        [HideInInspector]
        [SerializeField]
        string m_sprite_id_positive;

        /// <summary>
        /// The ID array gets one entry per digit slot, in the same positions, so LoadResource can
        /// rebuild the same digit indexing from it.
        /// </summary>
        public void ClearResource(IResourceSaver saver)
        {
            // 保存资源ID到文件
            int count = m_digit_list.Length;
            m_digit_id_list = new string[count];
            for (int i = 0; i < count; ++i)
            {
                m_digit_id_list[i] = saver.SpriteToId(m_digit_list[i]);
            }

            m_sprite_id_negative = saver.SpriteToId(m_sprite_negative);
            m_sprite_id_positive = saver.SpriteToId(m_sprite_positive);

            // 要求释放资源
            if (saver.IsDoClear)
            {
                m_digit_list = null;
                m_sprite_negative = null;
                m_sprite_positive = null;
            }
        }

        /// <summary>
        /// Rebuilds the digit array at the length of the stored ID list. It does not redraw, so the
        /// new sprites show at the next UpdateUI.
        /// </summary>
        public void LoadResource(IResourceLoader loader)
        {
            // 为资源赋值
            int count = m_digit_id_list.Length;
            m_digit_list = new Sprite[count];
            for (int i = 0; i < count; ++i)
            {
                m_digit_list[i] = loader.SpriteFromId(this, m_digit_id_list[i]);
            }

            m_sprite_negative = loader.SpriteFromId(this, m_sprite_id_negative);
            m_sprite_positive = loader.SpriteFromId(this, m_sprite_id_positive);
        }

        public void SaveProperties(Dictionary<string, object> ht)
        {
            ht.Add("value", m_value);
        }

        /// <summary>
        /// Writes the field directly instead of going through Value, so the redraw happens even
        /// when the loaded number equals the current one.
        /// </summary>
        public void LoadProperties(Dictionary<string, object> ht)
        {
            m_value = (int)ht["value"];
            UpdateUI();
        }
        #endregion
    }
}
