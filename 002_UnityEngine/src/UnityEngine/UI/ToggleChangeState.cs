/*
 * Makes this object's Graphic follow a Toggle. When the toggle is on, the graphic shows a target
 * alpha or a text-style colour. When it is off, the graphic returns to the alpha and colour it had
 * when first updated. UpdateUI runs on enable and on every toggle change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Graphic))]
    [AddComponentMenu("UI/Extend/ToggleChangeState")]
    public class ToggleChangeState : UIBehaviour
    {
        [SerializeField]
        private Toggle m_Toggle;
        [SerializeField,Range(0.0f, 1.0f)]
        private float m_TargetAlpha =1.0f;
        [SerializeField]
        private TextStyleId m_TargetColorId = TextStyleId.red1;
        [SerializeField]
        private ChangType m_ChangType;

        private Graphic _graphic;
        private Color _save_color;
        private float _save_alpha;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Toggle)
            {
                m_Toggle.onValueChanged.AddListener(OnToggleChange);
                UpdateUI();
            }
        }

        protected override void OnDisable()
        {
            if (m_Toggle)
            {
                m_Toggle.onValueChanged.RemoveListener(OnToggleChange);
            }
            base.OnDisable();
        }

        void OnToggleChange(bool value)
        {
            UpdateUI();
        }

        void UpdateUI()
        {
            // The off-state values are captured once, on the first update, and kept for the
            // component's lifetime.
            if (_graphic == null )
            {
                _graphic = GetComponent<Graphic>();
                _save_color = _graphic.color;
                _save_alpha = _graphic.canvasRenderer.GetAlpha();
            }

            bool bOn = m_Toggle.isOn;
            if (m_ChangType == ChangType.ChangAlpha)
            {
                float alpha = bOn ? m_TargetAlpha : _save_alpha;
                // Fades over 0.1 s, ignoring Time.timeScale.
                _graphic.CrossFadeAlpha(alpha, 0.1f, true);
            }
            else if (m_ChangType == ChangType.ChangeColor)
            {
                Color targetcolor = bOn ? TextStyleUtils.GetColor(m_TargetColorId) : _save_color;
                // The colour is set at once, without a fade.
                _graphic.color = targetcolor;
            }
        }

        /// <summary>
        /// Selects which of the two properties UpdateUI drives; each branch leaves the other
        /// property alone.
        /// </summary>
        public enum ChangType
        {
            ChangAlpha,
            ChangeColor,
        }



    }
}
