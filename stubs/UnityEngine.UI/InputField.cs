// Stand-in for Unity UI's InputField: the text, and onValueChange raised when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = string.Empty;
		[SerializeField] OnChangeEvent m_OnValueChange = new OnChangeEvent();

		public OnChangeEvent onValueChange { get { return m_OnValueChange; } set { m_OnValueChange = value; } }

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? string.Empty;
				if (m_Text == value) return;
				m_Text = value;
				m_OnValueChange.Invoke(m_Text);
			}
		}
	}
}
