/*
 * Shows a scroll indicator only while a ScrollRect can still move in one direction. The target
 * Graphic fades in or out, and the target Selectable's interactability follows. Targets left
 * unassigned in the inspector are taken from this object in Awake. Every scroll event
 * re-evaluates, and Save and Load persist the scroll rect, the direction and both targets in one
 * order.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.IO;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Extend/ScrollRectMoveState")]
    public class ScrollRectMoveState : UIBehaviour
    {
        [SerializeField]
        private ScrollRect m_ScrollRect;
        [SerializeField]
        private UnityEngine.EventSystems.MoveDirection m_Dir;
        [SerializeField]
        private  Graphic m_TargetGraphic;
        [SerializeField]
        private Selectable m_TargetSelectable;

        protected override void Awake()
        {
            base.Awake();
            if (m_TargetSelectable == null)
            {
                m_TargetSelectable = GetComponent<Selectable>();
            }
            if ( m_TargetGraphic == null)
            {
                m_TargetGraphic = GetComponent<Graphic>();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if (m_TargetGraphic)
            {
                // Starts hidden until the first check decides.
                m_TargetGraphic.canvasRenderer.SetAlpha(0.0f);
            }

            if (m_ScrollRect)
            {    
                m_ScrollRect.onValueChanged.AddListener(OnScroll);
                // The first check runs 0.01 s later rather than here. Invoke finds UpdateUI by
                // name, so renaming that method breaks it.
                Invoke( "UpdateUI", 0.01f );
            }
        }

        protected override void OnDisable()
        {
            if (m_ScrollRect)
            {
                m_ScrollRect.onValueChanged.RemoveListener(OnScroll);
            }
            base.OnDisable();
        }


        void OnScroll(Vector2 value)
        {
            UpdateUI();
        }

        void UpdateUI()
        {
            bool bOn = m_ScrollRect.IsCanMove(m_Dir);
            if (m_TargetSelectable)
            {
                m_TargetSelectable.interactable = bOn;
            }
            if (m_TargetGraphic)
            {
                // Fades over 0.1 s, ignoring Time.timeScale.
                m_TargetGraphic.CrossFadeAlpha( (bOn ? 1 : 0), 0.1f, true);
            }
        }

        public override void Save( global::IResourceSaverEx saver, BinaryWriter bw)
		{
			base.Save( saver, bw);
            saver.WriteComponent(m_ScrollRect );
            // The direction is stored as a single byte.
            bw.Write((byte)m_Dir);
            saver.WriteComponent(m_TargetGraphic);
            saver.WriteComponent(m_TargetSelectable);
		}
		
		public override void Load( global::IResourceLoaderEx loader, BinaryReader br)
		{
			base.Load( loader, br);
            m_ScrollRect = loader.ReadComponent() as ScrollRect;
            m_Dir = (UnityEngine.EventSystems.MoveDirection)br.ReadByte();
            m_TargetGraphic = loader.ReadComponent() as Graphic;
			m_TargetSelectable = loader.ReadComponent() as Selectable;
		}
		public override void Clear()
		{
			base.Clear ();
		}
    }
}
