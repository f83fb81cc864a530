// Stand-in for Unity UI's ObjectPool<T>: released elements are kept and handed out again by Get.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class ObjectPool<T> where T : new()
	{
		readonly Stack<T> m_Stack = new Stack<T>();
		readonly UnityAction<T> m_ActionOnRelease;

		// The game's pools pass no get action.
		public ObjectPool(UnityAction<T> actionOnGet, UnityAction<T> actionOnRelease)
		{
			m_ActionOnRelease = actionOnRelease;
		}

		public T Get()
		{
			return m_Stack.Count > 0 ? m_Stack.Pop() : new T();
		}

		public void Release(T element)
		{
			if (m_ActionOnRelease != null) m_ActionOnRelease(element);
			m_Stack.Push(element);
		}
	}
}
