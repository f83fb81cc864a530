using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace mygui2 {

public class PanelInfo {
	public GameObject go;
	public RectTransform rt;
	public Canvas canvas;
	public CanvasGroup group;
	public CanvasScaler scaler;
	public GraphicRaycaster ray;
	public IPanel panel;
}

/// <summary>
/// Static owner of the panel stack. _list stays sorted by ascending depth, and its last entry is
/// the topmost panel. Init must run before any other member is used.
/// </summary>
public static class UIChain {

	public static event Action HideSceneChangeEvent;

    // 渲染层
    private static int _layer;
	public static int Layer { get { return _layer; } }

    // 根结点坐标
    private static Vector3 _root_pos;
	public static Vector3 RootPos { get { return _root_pos; } }

    // 隐藏时对象需要移到的位置
    private static Vector3 _hide_pos;
	public static Vector3 HidePos { get { return _hide_pos; } }

    // 其他界面是否需要隐藏, 例如黑屏对话之类, 这时候需要调用其他客户端不要渲染主 UI 和游戏场景.
    private static bool _hide_scene = false;
	public static bool HideScene { get { return _hide_scene; } }

    private static bool _hide_ui = false;

    // panel list, 按照 depth 排序; depth 越小越先排序; depth 相同的则排在越前面者越先被渲染; 注: 从 list 中找到的是最后渲染的 panel, 以便寻找操作响应
    private static List<PanelInfo> _list;
	public static List<PanelInfo> PanelList { get { return _list; } }

	// root 相机
	private static Camera _camera;
	public static Camera RootCamera { get { return _camera; } }
	
	// panel 的 root, 新的 panel 将作为该 root 的子结点
	private static RectTransform _panel_root;
	public static RectTransform PanelRoot { get { return _panel_root; } }

	// 输入事件管理
	private static EventSystem _esys;
	public static EventSystem EventSystem { get { return _esys; } }

	// 新 panel 克隆所用的模板
	private static PanelInfo _panel_info_seed;

	public static void LogCameraInfo() {
		GameObject cur_camera = GameObject.Find("UI Camera");
	}

    public static void Init() {
        _layer = 5;
        _root_pos = new Vector3(0, -5000, 0);
        // The camera sits at _root_pos, and _hide_pos is 1000 units further along -z, here (0,
        // -5000, -1000).
        _hide_pos = _root_pos + Vector3.back * 1000;
        _list = new List<PanelInfo>();
        CreateCamera();
        CreatePanelRoot();
		CreateEventSystem();
		// The seed is built last because it needs the camera and root. It is built from scratch
		// while _panel_info_seed is still null, and every later panel is a clone of it.
		_panel_info_seed = CreatePanelInfo("EmptyPanel", new EmptyPanel());
		PointerInputModule.OnPointerDownEvent += OnPointerDown;
    }

	// 相机用于接受输入事件
	private static void CreateCamera() {
		GameObject go = new GameObject("UI Camera");
		go.transform.position = _root_pos;
		
		Camera cam = go.AddComponent<Camera>();
		// Only layer 5 is drawn, which is why panels built from scratch get go.layer = _layer.
		cam.cullingMask = 1 << _layer;
		// Clearing only depth with camera depth 100 draws the UI over whatever lower-depth cameras
		// rendered.
		cam.clearFlags = CameraClearFlags.Depth;
		cam.depth = UIDefs.CAMERA_DEPTH_100;
		cam.nearClipPlane = UIDefs.CAMERA_NEAR;
		// Plane distances set by UpdateOrders must stay between 10 and 3000. At 100 per thickness
		// unit, a stack whose summed thickness passes 30 goes beyond the far plane.
		cam.farClipPlane = UIDefs.CAMERA_FAR;
		cam.orthographic = true;
		cam.orthographicSize = UIDefs.CAMERA_SIZE;
		cam.enabled = true;
		go.SetActive(true);

		_camera = cam;
	}

	// 作为其他 panel 的根结点
	private static void CreatePanelRoot() {
		GameObject go = new GameObject("UI Root", typeof(RectTransform));
		go.layer = _layer;
		_panel_root = go.transform as RectTransform;
    }

	// 输入事件管理
	private static void CreateEventSystem() {
		GameObject go = new GameObject("UI EventSystem");
		_esys = go.AddComponent<EventSystem>();
		_esys.pixelDragThreshold = GUIScale.Scale(5); // 拖拽阀值

		// 鼠标输入管理
		go.AddComponent<StandaloneInputModule>();
		// 手机输入管理
		go.AddComponent<TouchInputModule>();
	}

	// 创建 panel, 该 panel 作为脚本逻辑的附着点
	public static PanelInfo CreatePanelInfo(string name, IPanel panel) {
		string new_name = name + " canvas";

		GameObject go;
		Canvas canvas;
		// With a seed present, the clone carries over its Canvas settings. The from-scratch branch
		// is reached only while the seed does not exist yet.
		if (_panel_info_seed != null && _panel_info_seed.go != null) {
			// clone
			go = GameObject.Instantiate(_panel_info_seed.go); // : GameObject
			go.name = new_name;
			canvas = go.GetComponent<Canvas>();
		} else {
			go = new GameObject(new_name, typeof(RectTransform));
			go.layer = _layer;
			
			// 基础 Canvas 设置
			canvas = go.AddComponent<Canvas>(); // CanvasGroup 也要用, Canvas 只负责分层.
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			canvas.worldCamera = _camera;
			canvas.planeDistance = 10; // depth 作为偏移值
			canvas.pixelPerfect = false; // 貌似会导致 Canvas 渲染时和相机不同步, 导致抖动, 根结点像素对齐
		}

		RectTransform rt = go.transform as RectTransform; // : RectTransform
		rt.SetParent(_panel_root, false);

		// 适配分辨率
		CanvasScaler scaler = go.GetOrCreateComponent<CanvasScaler>();
		scaler.referenceResolution = new Vector2(GUIScale.OriScreenWidth, GUIScale.OriScreenHeight);
		
		// CanvasGroup 用以设置透明度
		CanvasGroup group = go.GetOrCreateComponent<CanvasGroup>();

		GraphicRaycaster ray = go.GetOrCreateComponent<GraphicRaycaster>();
		// UpdateAlpha later overwrites this for panels in the list.
		ray.enabled = panel.mouseEnabled;

		UIState uiState = go.GetComponent<UIState>();
		
		PanelInfo info = new PanelInfo() {
			go = go,
			rt = rt,
			canvas = canvas,
			group = group,
			scaler = scaler,
			ray = ray,
			panel = panel,
		};

		// 关联 PanelInfo 对象, 用以输入事件判断时检索 panel
		PanelInfoBehaviour mb = go.GetOrCreateComponent<PanelInfoBehaviour>();
		// This back link is what FindInfoByGo reads when a click arrives.
		mb.info = info;
		
		return info;
	}

	private static PanelInfo FindInfoByGo(GameObject go) {
		if (go == null) {
			return null;
		}
		// The search walks up the parents, so a click on any child resolves to its panel.
		PanelInfoBehaviour mb = go.GetComponentInParentEx<PanelInfoBehaviour>();
		if (mb == null) {
			return null;
		}
		return mb.info;
	}

	// 隐藏整个 UI
	public static bool HideUI {
		set {
			if (_hide_ui != value) {
				_hide_ui = value;
				
				// Turning the camera off hides every panel at once. UpdateAlpha also forces the
				// hide-scene state off while this is set.
				_camera.enabled = !_hide_ui;

				UpdateAlpha(); // 暂时应该无需调用
			}
		}
		get { return _hide_ui; }
	}

	// 按 list 中的 Order 规则重置 planeDistance 和 siblingIndex
	public static void UpdateOrders() {
		// 重置渲染距离, depth 小的物体设置较小的 plane 渲染距离.
		float cur_dis = 0;

		int count = _list.Count;
		// The walk goes from the top down, so the top panel gets the smallest distance. Three
		// panels of thickness 1 get, from top to bottom, 100, 200 and 300, and ray priorities 1, 2
		// and 3.
		for (int i = count - 1; i >= 0; i--) {
			var cur_info = _list[i];

			IPanel cur_panel = cur_info.panel;
			Canvas canvas = cur_info.canvas;

			// 设置渲染距离

			RectTransform rt = cur_info.rt;

			float cur_thick = cur_panel.thickness * UIDefs.PANEL_DISTANCE;
			cur_dis += cur_thick;
			canvas.planeDistance = cur_dis;

			Vector3 local_pos = rt.localPosition;
			local_pos.z = cur_dis;
			rt.localPosition = local_pos;

			// 设置扇面显示序号, 如果界面重叠, 序号越大显示越后
			rt.SetSiblingIndexIfNeed(i);
			
			// 优先级, 下标越小优先级越高
			cur_info.ray.priority = count - i; // 是从 1 开始的
		}
	}

	public static void UpdateOrder(PanelInfo info) {
		// Removing and re-inserting makes a changed depth take effect. A panel not in the list is
		// left alone, and alpha is not recomputed here.
		if (_list.Remove(info)) {
			AddToList(info);
			UpdateOrders();
		}
	}

	// 计算所有 panel 的 group 值
	// 该函数目前的应用场景: 
	// 1, 入口界面处, 直接 Hide 隐藏所有 UI, 维持幕布效果; 会播放音乐, 过场动画等. 需要看入口处过场动画.
	// 2, 过场时用黑场遮挡一切 UI, 需要隐藏所有下层 UI, 直接设置 HideScene 即可.
	// 3, 在过场动画等大范围的黑场上, 显示 debug UI, 这就需要提供一些方法, 用以允许 debug 所用的 UI.
	public static void UpdateAlpha() {
		// Going top-down, each HideUI panel takes a share of what is left for the panels below it,
		// never from itself. Hide alpha 0.6 leaves 0.4. A panel below with hide alpha 0.5 then
		// leaves 0.2.
		float remain_alpha = 1; // 剩余渲染能力, 最终减至 0 为止
		bool hide_scene = false;
		
		int cnt = _list.Count;
		for (int i = cnt - 1; i >= 0; i--) {
			var cur_info = _list[i];
			var cur_panel = cur_info.panel;

			// This branch never reduces remain_alpha and never reads hideFlag, so such a panel
			// hides nothing below it.
			if (cur_panel.ignore_hide_ui) {
				// 无论隐藏多少层, 剩余渲染能力对于此层是可见的, 已经获得了最新的渲染能力. 
				// 只有开始时不隐藏的 UI (例如 debug ui), 应该将 ignore_hide_ui 置 true
				
				cur_info.group.alpha = 1;
				cur_info.canvas.enabled = true;
				cur_info.ray.enabled = cur_panel.mouseEnabled;
			} else {
				
				// 自身透明度
				float self_alpha = Mathf.Clamp01(cur_panel.selfAlpha);
				
				// 实际透明度, 仅由场景决定
				float real_alpha = remain_alpha * self_alpha;
				// Snapping to 1 lets near-1 products pass the real_alpha == 1 test further down.
				if (real_alpha > 0.999f) {
					real_alpha = 1f;
				}
				cur_info.group.alpha = real_alpha;
				
				// 当 canvas.enabled == false 时, 渲染直接收不到任何绘制对象
				bool cur_enabled = real_alpha > 0;
				cur_info.canvas.enabled = cur_enabled;
				
				// 响应鼠标输入;
				cur_info.ray.enabled = cur_panel.mouseEnabled && self_alpha > 0;
				
				// Modal 模式下 !input 则生成蒙版, 来阻止鼠标输入
				cur_info.ray.can_input = cur_panel.mouseEnabled && self_alpha >= 1;

				// 默认不隐藏.. 
				// 标准使用方法是应该: 当处理完下一个面板后, 再计算出 alpha.

				HideFlag cur_flag = cur_panel.hideFlag;
				if (cur_flag != HideFlag.None) {
					// 判断是否要隐藏下层
					float hide_alpha = Mathf.Clamp01(cur_panel.hideAlpha);
					if (hide_alpha > 0) {
						// 隐藏下层
						if ((cur_flag & HideFlag.HideUI) != 0) {
							float alpha = remain_alpha * hide_alpha;
							remain_alpha -= alpha;
							// A tiny remainder becomes 0 so the canvases below it get disabled.
							if (remain_alpha < 0.001f) {
								remain_alpha = 0;
							}
						}

						// 需要隐藏场景; 一旦设置隐藏场景, 则 remain_alpha 一定小于 0.
						if ((cur_flag & HideFlag.HideScene) != 0 && hide_alpha == 1) {
							// A fully visible panel hides the scene. With
							// HideScene_IgnoreUpPanels, the panel's own alpha of 1 is enough, even
							// when panels above dim it.
							if (real_alpha == 1) {
								// 隐藏下层; 包括 self_alpha + hide_alpha 超过 100% 
								hide_scene = true;
							} else if (self_alpha == 1 && (cur_flag & HideFlag.HideScene_IgnoreUpPanels) != 0) {
								// 仅仅隐藏上面
								hide_scene = true;
							}
						}
					}
				}
			}
		}
		
		// 所有隐藏掉了没来得及隐藏的场景.. hide_scene 并不会被设置过来..
		if (_hide_ui) {
			hide_scene = false;
		}

		// The event fires only when the value changes.
		if (hide_scene != _hide_scene) {
			_hide_scene = hide_scene;
			if (HideSceneChangeEvent != null) {
				HideSceneChangeEvent();
			}
		}
	}

	// 当 panel.alpha 值有修改时, 由外界调用, 重置所有 panel 的 alpha
	public static void UpdateAlpha(PanelInfo info) {
		if (_list.Contains(info)) {
			UpdateAlpha();
		}
	}

	// 销毁 panel, 销毁其对象绑定的 GameObject 以销毁 Lua 逻辑对象引用
	public static void HidePanel(PanelInfo info) {
		GameObject go = info.go;
		if (go != null) {
			GameObject.Destroy(go);
		} else {
			Debug.LogErrorFormat("HidePanel, lost go!");
		}

		if (_list.Remove(info)) {
			// Only alpha is recomputed here, so the remaining panels keep their old plane
			// distances.
			UpdateAlpha();
		}
	}

	// 显示 panel
	public static void ShowPanel(PanelInfo info) {
		// Showing the same info twice is rejected, so each panel appears in the list at most once.
		if (_list.Contains(info)) {
			Debug.LogErrorFormat("ShowPanel, aleardy in list! info:{0}", info);
			return;
		}
		
		AddToList(info);

		// 作为其他 panel 的根结点.
		info.rt.SetParent(_panel_root, true);

		// Orders go before alpha. Both depend on the new list position.
		UpdateOrders();
		UpdateAlpha();
	}

	/// <summary>
	/// The insert goes after the last entry whose depth is &lt;= the new depth, so among equal
	/// depths the newest ends up on top. For depths [1000, 3000, 3000], a new 3000 goes to index 3
	/// and a new 2000 to index 1.
	/// </summary>
	private static void AddToList(PanelInfo info) {
		int depth = info.panel.depth;
		int index = _list.Count - 1;
		for (; index >= 0; index--) {
			int cur_depth = _list[index].panel.depth;
			if (depth >= cur_depth) {
				break;
			}
		}
		index += 1;
		_list.Insert(index, info);
	}

	// 从上层到下层寻找处理鼠标输入事件的 panel
	// 由于该函数被各种 Panel 使用, 性能消耗较小, 所以不进行锁定. 仅 Find 的时候和 Show, Hide 时进行锁定
	public static IPanel FindTopOnlyActive() {
		for (int i = _list.Count - 1; i >= 0; i--) {
			var info = _list[i];
			if (IsTopOnlyActiveSelf(info)) {
				return info.panel;
			}
		}
		return null;
	}

	// 只有当界面有完全隐藏后面的功能时才计算, 否则只认为自身, info.canvas.enabled true 时候才算有效.
	private static bool IsTopOnlyActiveSelf(PanelInfo info) {
		// A canvas disabled by UpdateAlpha, that is alpha 0, never blocks.
		if (!info.canvas.enabled) {
			return false;
		}
		IPanel panel = info.panel;
		
		// ShowMode.Modal 模式下, 比一般界面在鼠标操作时会生成全屏蒙版.
		// 鉴于很多界面会使用 ShowMode.Modal, 而不是用 HideFlag.
		// 有些界面使用 Show.Norm, 但盖住了所有主界面 ex. showDialog, 观战
		// nor 界面应该使用 HideFlag.
		ShowMode show_mode = panel.showMode;
		// Only Modal counts here. ModalEffect does not.
		if (show_mode == ShowMode.Modal) {
			return true;
		}

		// HideUI 等效果
		HideFlag hide_flag = panel.hideFlag;
		if ((hide_flag & HideFlag.HideUI) != 0) {
			return true;
		}
		return false;
	}

	// 判断指定的界面是否在最上层可用
	public static bool IsTopActive(IPanel p) {
		if (p == null) {
			IsTopActive_ret = 1;
			return false;
		}
		
		PanelInfo info = p.info;
		if (info == null) {
			IsTopActive_ret = 2;
			return false;
		}
		
		int index = _list.IndexOf(info);
		if (index < 0) {
			IsTopActive_ret = 3;
			return false;
		}

		if (!info.canvas.enabled) {
			IsTopActive_ret = 4;
			return false;
		}

		index++;
		for (; index < _list.Count; index++) {
			var cur_info = _list[index];

			// 需要被隐藏掉则, 判定无效
			if (IsTopOnlyActiveSelf(cur_info)) {
				IsTopActive_ret = 5;
				return false;
			}
		}

		IsTopActive_ret = 0;
		return true;
	}

	public static int IsTopActive_ret { get; private set; }

	// 只有 pointer down 时才能检测到选中的界面..
	private static void OnPointerDown(GameObject go) {
		PanelInfo info = FindInfoByGo(go);
		if (info == null) {
			return;
		}
		
		int cur_i = _list.IndexOf(info);
		
		if (cur_i >= 0) {
			// 向下层界面发送 SendClickBelowEvent
			// 这点是必须的... 所有的界面都不应该自身关心其他界面的点击响应.
			// 原来添加了这个功能, 常常要在 SendClickBelowEvent 里面判断 r.id, 依次调用定制的响应
			// 后来改为不判断, 而是由各界面判断 IsTopActive 来区分.
			
			// 父节点界面销毁后, 下层子界面仍然认为父界面是隐藏的.
			string btn_id = go.name;
			
			// 不使用 _list.ForEach(), 否则隐藏界面时会异常
			var cache_list = _list.Skip(cur_i + 1).ToArray();
			foreach (var item in cache_list) {
				item.panel.OnClickBelow(btn_id);
			}
		}
	}

	// 调用 Panel 处理返回键事件
	public static bool OnPressBack() {
		IPanel panel = FindTopOnlyActive();
		// Only the topmost blocking panel is asked. With none, the result is false.
		bool ret = panel != null && panel.OnPressBack();
		Debug.LogFormat("UIChain.OnPressBack, panel:{0}, ret:{1}", panel, ret);
		return ret;
	}

	// 当需要响应鼠标事件时, 给 go 添加 Button, 当不响应鼠标事件时, 给该 go 设置 layer 为“无鼠标响应”.
	// 这个设置与 ShowMode 是相关的, 设置 ShowMode.Modal 后, layer 会被随后的代码设置为无鼠标响应.
	public static void InitMouseEnabled(GameObject go, ShowMode show_mode) {
		Button btn = go.GetOrCreateComponent<Button>();
		btn.transition = Selectable.Transition.None; // 禁止 按钮 播动画 

		if (show_mode == ShowMode.Modal || show_mode == ShowMode.ModalEffect) {
			
			// 给全屏添加 Button, 响应所有点击事件, 标记为能吃能吐
			Graphic graphic = go.GetComponent<Graphic>();
			if (graphic == null) {
				// A Graphic is needed so the whole rect can catch raycasts.
				graphic = go.AddComponent<EmptyImage>();
			}
			
			graphic.raycastType = RaycastType.Always;
		} else if (show_mode == ShowMode.Normal) {
			// 检查错误用法..
			Graphic graphic = go.GetComponent<Graphic>();
			if (graphic && graphic.raycastType == RaycastType.Always) {
				Log.LogError("非模态界面不能使用 RaycastType.Always, 请把 _show_mode 改为 Model 或 ModelEffect. go:{0}", go.name);
				graphic.raycastType = RaycastType.Default;
			}
		}
	}

	/// <summary>
	/// This buffer is shared, so SetFonts is not reentrant. It is cleared after use so it does not
	/// hold Text references.
	/// </summary>
	private static List<Text> s_text_list = new List<Text>();
	
	// 修改所有子结点的字体为最新字体
	public static void SetFonts(GameObject go, Font font) {
		// true also includes inactive children.
		go.GetComponentsInChildren(true, s_text_list);
		foreach (var text in s_text_list) {
			text.font = font;
		}
		s_text_list.Clear();
	}

}

}
