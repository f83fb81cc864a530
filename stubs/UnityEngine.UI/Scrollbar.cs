// Stand-in for Unity UI's Scrollbar as ScrollRect uses it: a value 0..1 that tells its listeners when it changes, and the handle's size 0..1.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		[Serializable] public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] float m_Value;
		[SerializeField] float m_Size = 0.2f;
		[SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

		public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
		public float value
		{
			get { return m_Value; }
			set
			{
				value = Mathf.Clamp01(value);
				if (m_Value == value) return;
				m_Value = value;
				m_OnValueChanged.Invoke(value);
			}
		}
	}
}
