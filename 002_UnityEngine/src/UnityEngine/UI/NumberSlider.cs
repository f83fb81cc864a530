/*
 * Adds plus and minus buttons to a Slider. Each click moves the slider value by 1, and every value
 * change updates the buttons, so plus is usable only below the slider's maximum and minus only
 * above its minimum. Listeners are added on enable and removed on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Extend/NumberSlider")]
    public class NumberSlider : UIBehaviour
    {
        [SerializeField]
        private Slider m_Slider;
        [SerializeField]
        private Button m_BtnAdd;
        [SerializeField]
        private Button m_BtnDec;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_BtnAdd)
            {
                m_BtnAdd.onClick.AddListener(OnAddClick);
            }
            if (m_BtnDec)
            {
                m_BtnDec.onClick.AddListener(OnDecClick);
            }
            if (m_Slider)
            {
                m_Slider.onValueChanged.AddListener(OnValueChange);
            }
        }

        protected override void OnDisable()
        {
            if (m_BtnAdd)
            {
                m_BtnAdd.onClick.RemoveListener(OnAddClick);
            }
            if (m_BtnDec)
            {
                m_BtnDec.onClick.RemoveListener(OnDecClick);
            }
            if (m_Slider)
            {
                m_Slider.onValueChanged.RemoveListener(OnValueChange);
            }
            base.OnDisable();
        }

        void OnAddClick()
        {
            ChangeValue(1);
        }

        void OnDecClick()
        {
            ChangeValue(-1);
        }

        void ChangeValue(int step)
        {
            // The slider applies its own range, so a step past either end is held at the limit.
            m_Slider.value += step;
        }

        void OnValueChange(float value)
        {
            // Button states are updated only here, when the slider value changes.
            if (m_BtnAdd)
            {
                m_BtnAdd.interactable = m_Slider.value < m_Slider.maxValue;
            }
            if (m_BtnDec)
            {
                m_BtnDec.interactable = m_Slider.value > m_Slider.minValue;
            }
        }
    }
}
