// Stand-in for Unity UI's Slider: a value kept within minValue..maxValue, and onValueChanged raised when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public float value
		{
			get { return m_Value; }
			set
			{
				// Unlike Unity's Slider, there is no wholeNumbers rounding of the clamped value.
				value = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (m_Value == value) return;
				m_Value = value;
				m_OnValueChanged.Invoke(value);
			}
		}
	}
}
