/*
 * Turns the lifecycle event names that a listener forwards into Init, Show, Hide and Term
 * callbacks, each followed by its Post hook, and then passes every event on to OnHandleEvent.
 * Flags make each transition happen once: OnEnable inits and then shows, OnDisable hides, and
 * OnDestroy hides and then terms. Exceptions from hooks go to MyExpception.HandleException, so the
 * flags still change and later steps still run. HandleUpdate runs the update hooks only while
 * shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// UIBehaviour中hander的实现
	/// 有OnInit和各种Post函数，子类看需要是不是要实现PostXXX方法（如OnInit后调用ViewModel类的写法）
	/// </summary>
	public abstract class UIEventHandler : IUIEventHandler
	{
		private bool _has_init = false;
		private bool _has_show = false;
		/// <summary>
		/// True only while the OnInit/PostInit or OnShow/PostShow hooks are running.
		/// </summary>
		private bool _is_init_or_show = false;

		protected abstract void OnHandleEvent(UIBehaviour sender, string type, UIEventData eventData);
		protected virtual void OnInit() { }
		protected virtual void OnShow() {}
		protected virtual void OnHide() {}
		protected virtual void OnTerm() {}
		protected virtual void OnUpdate() {}
		protected virtual void PostInit() {}
		protected virtual void PostShow() {}
		protected virtual void PostHide() {}
		protected virtual void PostTerm() {}
		protected virtual void PostUpdate() {}

		public bool HasInit
		{
			get
			{
				return _has_init;
			}
		}
		public bool HasShow
		{
			get
			{
				return _has_show;
			}
		}

		public bool Visible
		{
			get { return _has_show; }
		}
		public bool IsInitOrShow
		{
			get { return _is_init_or_show; }
		}
		
		public void HandleEvent(UIBehaviour sender, string type, UIEventData eventData)
		{
			// Other type strings change no state and still reach OnHandleEvent.
			switch (type)
			{
				case "OnEnable":
					CheckInit();

					CheckShow();
					break;

				case "OnDisable":
					CheckHide();

					break;

				case "OnDestroy":
					// Hiding first means Term never runs while the handler still counts as shown.
					CheckHide();
					CheckTerm();

					break;

			}
			OnHandleEvent(sender, type, eventData);
		}

		public void HandleUpdate()
		{
			if (_has_show)
			{
				OnUpdate();
				PostUpdate();
			}
		}
		
		private void CheckInit()
		{
			if (!_has_init)
			{
				_is_init_or_show = true;

				// The flag is set before the hooks, so a nested OnEnable during OnInit does not
				// init again.
				_has_init = true;
				try
				{
					OnInit();
					PostInit();
				}
				catch (Exception ex)
				{
					MyExpception.HandleException(ex);
				}
				_is_init_or_show = false;
			}
		}

		private void CheckShow()
		{
			if (!_has_show)
			{
				_is_init_or_show = true;

				_has_show = true;
				try
				{
					OnShow();
					PostShow();
				}
				catch (Exception ex)
				{
					MyExpception.HandleException(ex);
				}
				_is_init_or_show = false;
			}
		}

		private void CheckHide()
		{
			if (_has_show)
			{
				// The flag is cleared before the hooks, so a nested OnDisable does not hide twice.
				_has_show = false;
				try
				{
					OnHide();
					PostHide();
				}
				catch (Exception ex)
				{
					MyExpception.HandleException(ex);
				}
			}
		}

		private void CheckTerm()
		{
			if (_has_init)
			{
				_has_init = false;
				try
				{
					OnTerm();
					PostTerm();
				}
				catch (Exception ex)
				{
					MyExpception.HandleException(ex);
				}
			}
		}
	}
}
