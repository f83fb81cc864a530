/*
 * Base for UI components that require a UIState on the same object. On first enable each behaviour
 * registers with that state, which then backs its data, layout-dirty and graphic-dirty calls.
 * Named events go both to the static BordcastEvent subscribers and to an IUIEventListener found
 * through ugui_ext from this gameObject. Save and Load write and read one flag byte whose bit 0 is
 * the enabled state, so overrides must keep the same order on both sides. Clear resets the init
 * flag so that registration runs again on the next enable.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(UIState))]
	public abstract class UIBehaviour : MonoBehaviour, IFastComp
	{

		public bool DebugMe;
		
		protected void DebugMeLog(string fmt, params object[] args)
		{
		}
		
		//获取这个对象的UIEventData
		static UIEventData m_UIEventData;

		public delegate void BroadcastEventHandler(UIBehaviour sender, string type, UIEventData eventData);

		public static event BroadcastEventHandler BordcastEvent;
		
		protected virtual void Awake() {}

		[NonSerialized]
		private bool _has_init_state = false;
		[NonSerialized]
		private UIState _state;

		protected virtual void OnEnable()
		{
			if (!_has_init_state)
			{
				// Passing null makes InitState fetch the UIState from this object itself.
				InitState(null);
			}
		}
		protected virtual void Start() {}
		protected virtual void OnDisable() {}
		protected virtual void OnDestroy() {}

		public virtual bool IsActive()
		{
			return enabled && isActiveAndEnabled && gameObject.activeInHierarchy;
		}

		protected virtual void OnRectTransformDimensionsChange()
		{
		}

		internal virtual void _OnBeforeTransformParentChanged()
		{}

		internal virtual void _OnTransformParentChanged()
		{}

		protected virtual void OnDidApplyAnimationProperties()
		{
		}

		protected virtual void OnCanvasGroupChanged()
		{
			// Can't do anything with the CanvasGroup change.
		}

		protected virtual void OnCanvasHierarchyChanged()
		{
			// Can't do anything with the Canvas change.
		}

		protected virtual UIEventData GetUIEventData()
		{
			if (m_UIEventData == null)
			{
				m_UIEventData = new UIEventData();
			}
			// Reset runs on every call, including the first, so each caller starts from a cleared
			// object.
			m_UIEventData.Reset();
			return m_UIEventData;
		}

		protected void FireBroadcastEvent(string type, UIEventData data = null)
		{
			// Static subscribers run first, and then the listener found from this object.
			if (BordcastEvent != null)
				BordcastEvent(this, type, data);
			 
			var listener = ugui_ext.GetComponentInParentEx(gameObject, typeof(IUIEventListener)) as IUIEventListener;
			if (listener != null)
				listener.HandleEvent(this, type, data);
		}

		/// <summary>
		/// Null until InitState has run, which is why the dirty methods test it before use.
		/// </summary>
		public UIState state { get { return _state; } }

		public object data
		{
			// Requires InitState to have run, since _state is null before it.
			get {return _state.data;}
			set {_state.data = value;}
		}

		public void RebuildSelfLayout(bool force_rebuild)
		{
			_state.RebuildSelfLayout(force_rebuild);
		}

		public bool IsLayoutGroup
		{
			get {return _state.IsLayoutRoot;}
		}

		internal void InitState(UIState state)
		{
			// Guard makes registration happen once until Clear resets the flag.
			if (_has_init_state) return;
			_has_init_state = true;
			if (state == null)
			{
				// RequireComponent keeps a UIState on this object, so the lookup finds one.
				state = GetComponent<UIState>();
				state.CheckInit();
			}
		
			// Registers with the state before the OnInitState hook, so subclasses can already use
			// the state there.
			state.AddBehaviour(this);
			_state = state;
			OnInitState();
		}

		protected virtual void OnInitState()
		{
		}

		public void SetLayoutDirty()
		{
			if (_state)
			{
				_state.SetLayoutDirty();
			}
		}

		public void SetLayoutDirtySelf()
		{
		}

		public void SetLayoutDirtyOnSizeChange()
		{
			// While CanvasUpdateRegistry reports a layout rebuild, size changes mark nothing, and
			// otherwise only a layout root is marked.
			if (CanvasUpdateRegistry.IsRebuildingLayout()) return;
			
			if (_state && _state.IsLayoutRoot)
			{
				_state.SetLayoutDirty();	
			}
		}

		public void SetGraphicDirty()
		{
			if (_state)
			{
				_state.SetGraphicDrity();
			}
		}


		public virtual void Save(IResourceSaverEx saver, BinaryWriter bw)
		{
			byte flag = 0;
			if (enabled)
			{
				// An enabled component writes 0x01 and a disabled one writes 0x00.
				flag |= 0x1;
			}
			bw.Write(flag);
		}

		public virtual void Load(IResourceLoaderEx loader, BinaryReader br)
		{
			DebugMeLog("Load");
			byte flag            = br.ReadByte();
			// Only bit 0 is read, so a byte such as 0x03 still loads as enabled.
			enabled              = (flag & 0x1) == 0 ? false : true;
		}

		public virtual void PostLoad()
		{
		}
		
		public virtual void Clear()
		{
			DebugMeLog("Clear");
			_has_init_state = false;
		}

		protected void WriteSpriteList(IResourceSaverEx saver, BinaryWriter bw, Sprite[] arr)
		{
			// The count is stored as a single byte, holding 0 to 255, and must match the single
			// ReadByte in ReadSpriteList.
			bw.Write((byte)arr.Length);
			for (int i = 0; i < arr.Length; i++)
			{
				saver.WriteSprite(arr[i]);
			}
		}

		protected Sprite[] ReadSpriteList(IResourceLoaderEx loader, BinaryReader br)
		{
			byte cnt = br.ReadByte();
			Sprite[] arr = new Sprite[cnt];
			for (int i = 0; i < cnt; i++)
			{
				arr[i] = loader.ReadSprite();
			}

			return arr;
		}
	}
}
