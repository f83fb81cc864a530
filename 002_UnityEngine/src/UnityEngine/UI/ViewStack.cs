/*
 * Shows the direct child whose name equals the first selected toggle's name in a ToggleGroup, and
 * hides every other child through CanvasGroupAlpha. It fades only when the change came from a
 * click. The onChanged listener is attached only while the stack is active, and the toggleGroup
 * setter moves it between groups. Save and Load write and read the transition byte, the group and
 * sub_name_arr in the same order, so any new field must be added to both at the same position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.IO;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Extend/ViewStack")]
    public class ViewStack : UIBehaviour
    {
        public enum ToggleTransition
        {
            None,
            Fade,
        }
        [SerializeField] private ToggleGroup m_ToggleGroup;
        [HideInInspector]
        [SerializeField]
        string[] _view_name_list;


        /// <summary>
        /// In this class it is only written and read by Save and Load.
        /// </summary>
        public string[] sub_name_arr;

        public ToggleTransition toggleTransition = ToggleTransition.Fade;

        protected ViewStack()
        {
        }

        public ToggleGroup toggleGroup
        {
            get { return m_ToggleGroup; }
            set
            {
                // The listener is detached from the old group first, so that group stops driving
                // this stack.
                if (m_ToggleGroup)
                {
                    m_ToggleGroup.onChanged.RemoveListener(OnToggleGroupChange);
                }

                m_ToggleGroup = value;

                // A disabled stack gets its listener from OnEnable.
                if (m_ToggleGroup && IsActive())
                {
                    m_ToggleGroup.onChanged.AddListener(OnToggleGroupChange);
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_ToggleGroup)
            {
                m_ToggleGroup.onChanged.AddListener(OnToggleGroupChange);
                // Enabling applies the current selection at once, with no fade.
                UpdateView(false);
            }
        }

        protected override void OnDisable()
        {
            if (m_ToggleGroup)
            {
                m_ToggleGroup.onChanged.RemoveListener(OnToggleGroupChange);
            }
            base.OnDisable();
        }

        private static string GetNameWithoutPrefix(string name)
        {
            // For example, "tab_shop" gives "_shop", with the underscore kept. A name starting
            // with '_' or without one gives null.
            int i_find = name.IndexOf('_');
            if (i_find <= 0)
            {
                return null;
            }

            name = name.Substring(i_find);
            if (name.Length == 0)
            {
                return null;
            }
            return name;
        }


        void OnToggleGroupChange()
        {
            // Only changes that came from a click are animated.
            bool play_effect = m_ToggleGroup.ChangeFromClick;
            UpdateView(play_effect);
        }

        void UpdateView(bool play_effect)
        {
            var tog = m_ToggleGroup.GetFirstSelected();
            Log.LogUI("UpdateView, name:{0}, toggle:{1}", name, tog);
            // With no toggle selected, the current views are left as they are.
            if (tog == null)
            {
                return;
            }
            var view = FindViewByName(tog.name);
            if (view == null)
            {
                Log.LogError("UpdateView, no view! name:{0}", tog.name);
                return;
            }
            ShowView(view, play_effect);
        }


        private Transform FindViewByName(string name)
        {
            var trans = this.transform;
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            // FindChild looks for a child by name, so views must be named exactly like their
            // toggles.
            var view = trans.FindChild(name);
            if (view != null)
            {
                return view;
            }

            Log.LogError("FindViewByName, cant find view! name:{0}", name);
            return null;
        }

        void ShowView(Transform view, bool play_effect)
        {
            Log.LogUI("ViewStack.ShowView, view:{0}, play_effect:{1}", view, play_effect);
            // The chosen view becomes the first sibling before the loop. The child count does not
            // change, so the loop still reaches every child once.
            view.transform.SetAsFirstSibling();
            Transform root = this.transform;
            for (int i = 0, icnt = root.childCount; i < icnt; ++i)
            {
                var child = root.GetChild(i);
                PlayEffect(child.gameObject, (child == view), play_effect);
            }
        }

        void PlayEffect(GameObject go, bool active, bool use_fade)
        {
            var canvas_group = go.GetOrCreateComponent<CanvasGroupAlpha>();
            // The view's CanvasGroupAlpha is added if missing, then shown or hidden with a fixed
            // speed of 8.
            canvas_group.PlayEffect(active, use_fade, 8f);
        }

        /// <summary>
        /// Broadcasts a "LoadView" event with the view name in str1, and returns whatever a handler
        /// put in go1. It returns null if no handler set it.
        /// </summary>
        GameObject LoadDynView(string view_name)
        {
            var data = GetUIEventData();
            data.str1 = view_name;
            FireBroadcastEvent("LoadView", data);
            return data.go1;
        }


        public override void Save(IResourceSaverEx saver, BinaryWriter bw)
        {
            base.Save(saver, bw);
            bw.Write((byte)toggleTransition);
            saver.WriteComponent(m_ToggleGroup);
            BinaryIOUtils.WriteArray(bw, sub_name_arr);
        }

        public override void Load(IResourceLoaderEx loader, BinaryReader br)
        {
            base.Load(loader, br);
            // This reads in the exact order Save writes, and a byte cast back to ToggleTransition.
            toggleTransition = (ToggleTransition)br.ReadByte();
            m_ToggleGroup = loader.ReadComponent() as ToggleGroup;
            BinaryIOUtils.ReadArray(br, ref sub_name_arr);
        }

        public override void Clear()
        {
            base.Clear();
        }
    }

}
