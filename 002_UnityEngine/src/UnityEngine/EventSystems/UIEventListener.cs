/*
 * A component that owns one IUIEventHandler and feeds it the Unity lifecycle as event strings:
 * OnEnable, OnDisable, OnDestroy and OnRectChange, plus HandleUpdate each frame. _has_enable
 * tracks whether the component is enabled, so that a handler swapped in later gets OnEnable only
 * then, and an outgoing one gets OnDisable only if it was enabled. As an IUIEventListener it also
 * receives events raised by FireBroadcastEvent and passes them to the handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// 表示一个逻辑上的窗口对象
	/// 上面只会有1个UIBehaviour类，UIBehaviour上有1个UIEventHander
	/// 不同的EventHandler派生类可以给下面的UI对象添加不同的表现逻辑
	/// 
	/// 每帧会更新这个handler，对于这个对象显示/Enable时调用handler的Init和Show方法，
	/// 对于这个对象不显示/Disable时调用handler的Hide方法，对于销毁时调用handler的Term方法
	/// 
	/// 在RECT变化时调用Handler的HandleEvent("OnRectChange")
	/// </summary>
	public class UIEventListener : UIBehaviour, IUIEventListener
	{
		//当前的handler
		private IUIEventHandler _handler;
		//是否有过Enable事件
		private bool _has_enable = false;
		private string _name;

		public UIEventListener()
		{
		}

		/// <summary>
		/// 重置这个布局对象的Handler
		/// 会先调用老Handler的HandlerEvent("OnDisable")和HandlerEvent("OnDestroy")
		/// 然后调用新Handler的Handle("OnEnable")
		/// </summary>
		/// <param name="handler"></param>
		public void SetHandler(IUIEventHandler handler)
		{
			// Setting the same handler, including null twice, is a no-op and sends no events.
			if (_handler == handler)
			{
				return;
			}
			if (_handler != null)
			{
				if (_has_enable)
				{
					_handler.HandleEvent(this, "OnDisable", null);
				}
				_handler.HandleEvent(this, "OnDestroy", null);
			}
			_handler = handler;
			// Records the object's name at the moment a handler is set.
			_name = name;
			if (_handler != null && _has_enable)
			{
				_handler.HandleEvent(this, "OnEnable", null);
			}
		}

		public IUIEventHandler GetHandler()
		{
			return _handler;
		}

		protected override void OnEnable()
		{
			// Base runs first, so the UIState registration is done before the handler sees
			// OnEnable.
			base.OnEnable();
			_has_enable = true;
			if (_handler != null)
			{
				_handler.HandleEvent(this, "OnEnable", null);
			}
		}

		protected override void OnDisable()
		{
            // The flag is cleared before notifying, so a SetHandler call made from inside the
            // handler sends the new handler no OnEnable.
            _has_enable = false;
            if (_handler != null)
			{
				_handler.HandleEvent(this, "OnDisable", null);
			}
			base.OnDisable();
		}

		protected override void OnDestroy()
		{
			if (_handler != null)
			{
				_handler.HandleEvent(this, "OnDestroy", null);
				// Clearing the handler stops later Update or forwarded events from reaching a
				// terminated handler.
				_handler = null;
			}
			base.OnDestroy();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			//这里需要注意，动态创建的UI不会调用这个方法
			//必须在Unity编辑器中摆的控件结构，并且是非动态创建的才会有用
			if (_handler != null)
			{
				_handler.HandleEvent(this, "OnRectChange", null);
			}
			base.OnRectTransformDimensionsChange();
		}

		private void Update()
		{
			if (_handler != null)
			{
				// HandleUpdate itself does nothing unless the handler is shown.
				_handler.HandleUpdate();
			}
		}

		/// <summary>
		/// Entry point for events fired by UIBehaviours, which pass through to the handler without
		/// changing _has_enable.
		/// </summary>
		public void HandleEvent(UIBehaviour sender, string type, UIEventData eventData)
		{
			if (_handler != null)
			{
				_handler.HandleEvent(sender, type, eventData);
			}
		}
	}
}
