/*
 * Holds the tint colors, color multiplier and fade time for a UI element's normal, highlighted,
 * pressed and disabled states. Unity serializes the private fields, and plain get/set properties
 * expose them.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {

        [FormerlySerializedAs("normalColor")]
        [SerializeField] Color m_NormalColor;
        /// <summary>
        /// Both former names map older serialized data onto this field, so data saved under either
        /// name still loads.
        /// </summary>
        [FormerlySerializedAs("highlightedColor")][FormerlySerializedAs("m_SelectedColor")]
        [SerializeField] Color m_HighlightedColor;
        [FormerlySerializedAs("pressedColor")]
        [SerializeField] Color m_PressedColor;
        [SerializeField] [FormerlySerializedAs("disabledColor")] Color m_DisabledColor;
        /// <summary>
        /// Range only limits the Inspector slider; the setter accepts any value.
        /// </summary>
        [Range(1, 5)]
        [SerializeField] float m_ColorMultiplier;
        [FormerlySerializedAs("fadeDuration")]
        [SerializeField] float m_FadeDuration;


        // Normal color.
        public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }


        public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }


        // Pressed color.
        public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }


        public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }

        // Multiplier applied after the tint color.
        public float colorMultiplier { get { return m_ColorMultiplier; } set { m_ColorMultiplier = value; } }

        public float fadeDuration { get { return m_FadeDuration; } set { m_FadeDuration = value; } }

        /// <summary>
        /// Use this rather than new ColorBlock(), whose fields are all zero, which gives
        /// transparent black colors and a zero multiplier.
        /// </summary>
        public static ColorBlock defaultColorBlock
        {
            get
            {
                ColorBlock v = new ColorBlock();
                v.m_NormalColor = new Color32(255, 255, 255, 255);
                v.m_HighlightedColor = new Color32(245, 245, 245, 255);
                v.m_PressedColor = new Color32(200, 200, 200, 255);
                // Color32 channels are divided by 255 on conversion, so an alpha of 128 gives a
                // disabled tint that is about half transparent.
                v.m_DisabledColor = new Color32(200, 200, 200, 128);
                v.colorMultiplier = 1.0f;
                v.fadeDuration = 0.1f;
                return v;
            }
        }


        /// <summary>
        /// Only the pressed color is written, and Load reads back only that field, so the two
        /// methods must change together.
        /// </summary>
        public void Save(BinaryWriter bw)
        {
            BinaryIOUtils.Write(bw, m_PressedColor);
        }


        public void Load(BinaryReader br)
        {
            m_PressedColor = BinaryIOUtils.Read_Color(br);
        }

    }
    
}
