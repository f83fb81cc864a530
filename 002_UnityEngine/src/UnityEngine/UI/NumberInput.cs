/*
 * Keeps an integer in an InputField between a minimum and a maximum, with add and subtract buttons
 * that step it by one amount per click and another per repeat. The text field is the only store of
 * the value: reading Value parses and clamps the text. Writing Value clamps again, rewrites the
 * text and refreshes which buttons can be pressed. Listeners are attached on enable and detached
 * on disable. Save and Load persist the three references, the steps and the range in one fixed
 * order.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.IO;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Extend/NumberInput")]
    public class NumberInput : UIBehaviour
    {
        [SerializeField]
        private InputField m_Input;
        [SerializeField]
        private Button m_BtnAdd;
        [SerializeField]
        private Button m_BtnDec;
        [SerializeField]
        private int m_MinValue;

        [SerializeField]
        private int m_ClickStep = 1;
        [SerializeField]
        private int m_RepeatStep = 2;
        [SerializeField]
        private int m_MaxValue = 100;

        public int ClickStep
        {
            get { return m_ClickStep; }
            set { m_ClickStep = value;; }
        }

        public int RepeatStep
        {
            get { return m_RepeatStep; }
            set { m_RepeatStep = value; }
        }

        public int MinValue
        {
            get { return m_MinValue; }
            set
            {
                if (m_MinValue != value)
                {
                    m_MinValue = value;
                    // Re-clamps the current text to the new range; for example, lowering MaxValue
                    // from 100 to 50 turns "80" into "50".
                    AddValue(0);
                }
            }
        }

        public int MaxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue != value)
                {
                    m_MaxValue = value;
                    AddValue(0);
                }
            }
        }

        public int Value
        {
            get
            {
                // Empty or unparsable text leaves 0, which the clamp lifts to the minimum when
                // that is above 0.
                int value = 0;
                if (m_Input != null)
                {
                    int.TryParse(m_Input.text, out value);
                }
                value = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                return value;
            }
            set
            {
                // Without an InputField the setter does nothing, not even a button update.
                if (m_Input != null)
                {
                    if (m_MinValue > m_MaxValue)
                    {
                        // An inverted range throws before any text is written.
                        throw new System.Exception("min-max error!");
                    }
                    value = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                    m_Input.text = value.ToString();
                    UpdateButtonState();
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Input)
            {
                m_Input.onValueChange.AddListener(OnValueChange);
            }
            if (m_BtnAdd)
            {
                m_BtnAdd.onClick.AddListener(OnAddClick);
                m_BtnAdd.onRepeat.AddListener(OnAddRepeat);
            }
            if (m_BtnDec)
            {
                m_BtnDec.onClick.AddListener(OnDecClick);
                m_BtnDec.onRepeat.AddListener(OnDecRepeat);
            }
        }

        protected override void OnDisable()
        {
            if (m_Input)
            {
                m_Input.onValueChange.RemoveListener(OnValueChange);
            }
            if (m_BtnAdd)
            {
                m_BtnAdd.onClick.RemoveListener(OnAddClick);
                m_BtnAdd.onRepeat.RemoveListener(OnAddRepeat);
            }
            if (m_BtnDec)
            {
                m_BtnDec.onClick.RemoveListener(OnDecClick);
                m_BtnDec.onRepeat.RemoveListener(OnDecRepeat);
            }
            base.OnDisable();
        }

        void OnAddClick()
        {
            AddValue(m_ClickStep);
        }

        void OnDecClick()
        {
            AddValue(-m_ClickStep);
        }

        void OnAddRepeat()
        {
            AddValue(m_RepeatStep);
        }
        void OnDecRepeat()
        {
            AddValue(-m_RepeatStep);
        }

        void AddValue(int step)
        {
            // Reads the clamped value and adds the step, and the setter clamps the sum; for
            // example, 99 plus a click step of 1 at max 100 gives 100 and disables the add button.
            Value += step;
        }

        /// <summary>
        /// Typing is fed back through Value so the text is normalised: with range 0..100, "150"
        /// becomes "100" and "abc" becomes "0".
        /// </summary>
        void OnValueChange(string value)
        {
            Value = Value;
        }

        void UpdateButtonState()
        {
            int v = Value;
            if (m_BtnAdd)
            {
                // Add is usable only below the maximum, and subtract only above the minimum.
                m_BtnAdd.interactable = v < MaxValue;
            }
            if (m_BtnDec)
            {  
                m_BtnDec.interactable =  v > MinValue ;
            }
        }	


        public override void Save(global::IResourceSaverEx saver, BinaryWriter bw)
        {
            base.Save(saver, bw);
            saver.WriteComponent(m_Input);
            saver.WriteComponent(m_BtnAdd);
            saver.WriteComponent(m_BtnDec);
            // Both steps are written as single bytes and min and max as 32-bit integers; Load
            // reads them in this order.
            bw.Write((byte)m_ClickStep);
            bw.Write((byte)m_RepeatStep);
            bw.Write(m_MinValue);
            bw.Write(m_MaxValue);
        }

        public override void Load(global::IResourceLoaderEx loader, BinaryReader br)
        {
            base.Load(loader, br);
            m_Input = loader.ReadComponent() as InputField;
            m_BtnAdd = loader.ReadComponent() as Button;
            m_BtnDec = loader.ReadComponent() as Button;
            m_ClickStep = br.ReadByte();
            m_RepeatStep = br.ReadByte();
            m_MinValue = br.ReadInt32();
            m_MaxValue = br.ReadInt32();
        }

        public override void Clear()
        {
            base.Clear();
            m_Input = null;
            m_BtnAdd = null;
            m_BtnDec = null;
        }

    }

}
