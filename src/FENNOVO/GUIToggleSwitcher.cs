using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace FENNOVO
{
    public class GUIToggleSwitcher : MonoBehaviour
    {
        public ComplexToggle_New[] m_Toggles;

        public UnityAction<ComplexToggle_New> m_OnToggleValueChangeClbck;

        public RectTransform m_RectTransform
        {
            get { return transform as RectTransform; }
        }

        private void Awake()
        {
            for (int i = 0; i < m_Toggles.Length; i++)
            {
                ComplexToggle_New toggle = m_Toggles[i];
                toggle.Index = i;
                toggle.onValueChanged.AddListener(delegate(bool value) { ToggleValueChanged(toggle, value); });
            }
        }

        private void ToggleValueChanged(ComplexToggle_New toggle, bool value)
        {
            if (value)
            {
                for (int i = 0; i < m_Toggles.Length; i++)
                {
                    if (m_Toggles[i] != toggle)
                    {
                        m_Toggles[i].SetIsOnWithoutNotify(false);
                    }
                }
            }
            if (m_OnToggleValueChangeClbck != null)
            {
                m_OnToggleValueChangeClbck(toggle);
            }
        }

        public void Show(int index)
        {
            if (m_Toggles[index].isOn)
            {
                ToggleValueChanged(m_Toggles[index], true);
            }
            else
            {
                m_Toggles[index].isOn = true;
            }
        }
    }
}
