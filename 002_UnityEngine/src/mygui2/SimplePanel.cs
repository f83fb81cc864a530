/*
 * Base class for a panel whose prefab is loaded from Resources by path. Show builds a canvas
 * through UIChain, registers it in the chain and instantiates the prefab under that canvas. It
 * then applies the skin font, sets up mouse input and attaches a UIEventListener that routes
 * events back here. Hide has UIChain destroy the canvas, and with it the prefab instance parented
 * beneath it, then drops references and unloads unused assets. Subclasses set the protected fields
 * before Show and override the handlers.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace mygui2 {
	// 基础 panel 封装
	public class SimplePanel : UIEventHandler, IPanel {

		// 资源 id, 这次相对路径, 当 _is_modal 为 false 时无用. 当 _is_modal 为 true 时, 需要使用到 _res_id, 该资源可能需要随后释放.
		protected string _res_id;

		protected PanelInfo _info;

		/// <summary>
		/// UIChain reads this when inserting the panel into its list; among equal depths, a later
		/// Show goes after the others and renders above them.
		/// </summary>
		protected int _depth = UIDefs.PD_NORMAL_3000;

		/// <summary>
		/// Multiplied by UIDefs.PANEL_DISTANCE to space this canvas's plane distance from the panel
		/// above it.
		/// </summary>
		protected int _tickness = 1;

		/// <summary>
		/// When true, UIChain.UpdateAlpha keeps this panel fully visible whatever the panels above
		/// hide.
		/// </summary>
		protected bool _ignore_hide_ui = false;

		protected bool _mouse_enabled = true;

		protected ShowMode _show_mode = ShowMode.Normal;

		protected HideFlag _hide_flag = HideFlag.None;

		protected float _hide_alpha = 1; // 隐藏其他界面时的透明度, 界面隐藏时不会恢复

		protected float _self_alpha = 1; // 该界面的透明度

		protected SimplePanel(string res_id) {
			_res_id = res_id;
		}

		public PanelInfo info { get { return _info; } }
		public int depth { get { return _depth; } }
		public int thickness { get { return _tickness; } }
		public bool ignore_hide_ui { get { return _ignore_hide_ui; } }
		public bool mouseEnabled { get { return _mouse_enabled; } }
		public bool useNewResolution { get { return false; } }
		public ShowMode showMode { get { return _show_mode; } }
		public HideFlag hideFlag { get { return _hide_flag; } }
		public float hideAlpha { get { return _hide_alpha; } }
		public float selfAlpha { get { return _self_alpha; } }

		// 显示界面, 内部会创建 GameObject 对象
		public void Show() {
			// Showing again first tears down the previous canvas, so the panel appears in the
			// chain only once.
			if (_is_show) {
				Hide(); // 先回收资源
			}
			_is_show = true;

			string panel_type = GetType().Name;
			_info = UIChain.CreatePanelInfo(panel_type, this);

			// 显示 panel
			UIChain.ShowPanel(info);

			// 加载资源
			GameObject prefab = Resources.Load(_res_id) as GameObject;
			if (prefab == null) {
				throw new Exception("SimplePanel.Show, prefab is null! res_id:" + _res_id);
			}
			// The copy is instantiated inactive so fonts and input are set before its components
			// activate at SetActive(true).
			prefab.SetActive(false);
			_go = GameObject.Instantiate(prefab); // : GameObject
			_go.name = "ui_" + System.IO.Path.GetFileNameWithoutExtension(_res_id);
			_t = _go.transform;

			// 绑定到根结点..
			_t.SetParent(_info.rt, false);

			UIChain.SetFonts(_go, App.skin.font);

			_go.SetActive(true);

			if (_mouse_enabled) {
				UIChain.InitMouseEnabled(_go, _show_mode);
			}

			// 添加消息处理组件; 需要添加到实际创建的 GameObject 对象上, 不能是 info.go, 否则会因为 ObjectBehaviour 有 UIEventHandler, 添加了两个相同的侦听器, 第二个侦听器(ObjectBehaviour 上的)会替换第一个侦听器(ObjectPanel.go)(ui event listener)
			var ulistener = _go.AddComponent<UIEventListener>();
			ulistener.SetHandler(this);
		}

		public void Hide() {
			if (!_is_show) {
				return;
			}
			_is_show = false;

			if (_info != null) {
				UIChain.HidePanel(_info);
				_info = null;
			}
			
			// 删除 GameObject 等对 gameObject 的引用
			_go = null;
			_t = null;
			
			// 释放没用的资源
			Resources.UnloadUnusedAssets();
		}

		//////////////////////////////////
		// 消息处理

		// 点中了 panel 上的某个结点
		protected virtual void OnClick(string id) { }

		// toggle 状态改变
		protected virtual void OnChange(string id) { }

		// 点中了下层的某个结点
		public virtual void OnClickBelow(string btn_id) { }

		// 按下返回键, 应返回 true 以消耗
		public virtual bool OnPressBack() {
			return false;
		}

		// 内部事件分发, 目前支持两种: Click 和 Change
		protected override void OnHandleEvent(UIBehaviour sender, string type, UIEventData eventData) {
			_cur_sender = sender;
			_cur_event_data = eventData;

			string id = sender != null ? sender.name : null;
			switch (type) {
			case "Click":
				// Click and Change are forwarded only while Visible holds; other event types are
				// ignored.
				if (Visible) {
					OnClick(id);
				}
				break;
			case "Change":
				if (Visible) {
					OnChange(id);
				}
				break;
			}
		}

		//////////////////////////////////

		private bool _is_show;

		private GameObject _go;

		private Transform _t;

		// 当前正在处理的 sender ID
		protected UIBehaviour _cur_sender;
		protected UIEventData _cur_event_data;

		//////////

		public bool IsShow { get { return _is_show; } }

		protected GameObject gameObject { get { return _go; } }

		protected GameObject FindChild(string path) {
			// Works only while shown, since Hide sets _t to null.
			return _t.FindChild(path).gameObject;
		}

		protected T FindChild<T>(string path) where T : UnityEngine.Component {
			return _t.FindChild(path).GetComponent<T>();
		}

		protected void SetText(string path, string text, bool change_active = false, int parent_level = 0) {
			var t = FindChild(path).transform;
			// E.g. empty text with change_active and parent_level 1 leaves the label text
			// unchanged and deactivates its parent; non-empty text is set and the parent
			// activated.
			bool is_show = !string.IsNullOrEmpty(text) ;
			if (is_show || !change_active) {
				t.GetComponent<Text>().text = text;
			}
			if (change_active) {
				while (parent_level-- > 0) {
					t = t.parent;
				}
				t.gameObject.SetActive(is_show);
			}
		}

	}

}
