using System.Collections.Generic;
using UnityEngine;

namespace FENNOVO
{
    public abstract class GUIElementSwitcher : MonoBehaviour
    {
        public RectTransform m_Content;
        public GUIToggleSwitcher m_ToggleSwitcher;

        protected List<RectTransform> m_Elements;
        protected int m_CurrElement;

        private bool m_Init;

        public RectTransform m_RectTransform
        {
            get { return transform as RectTransform; }
        }

        protected virtual void Init()
        {
            m_ToggleSwitcher.m_OnToggleValueChangeClbck += ToggleWasChanged;
        }

        public void SetElements(ISwitchElement[] elements)
        {
            if (!m_Init)
            {
                m_Init = true;
                Init();
            }
            PopulateElements(elements);
            ElementAssigned(m_CurrElement);
        }

        protected abstract void PopulateElements(ISwitchElement[] elements);

        public void SelectElement(int index)
        {
            m_CurrElement = index;
            ElementAssigned(index);
        }

        private void ToggleWasChanged(ComplexToggle_New toggle)
        {
            if (toggle.isOn)
            {
                SelectElement(toggle.Index);
            }
        }

        protected virtual void ElementAssigned(int index)
        {
            if (m_Elements == null)
            {
                return;
            }
            for (int i = 0; i < m_Elements.Count; i++)
            {
                m_Elements[i].gameObject.SetActive(i == index);
            }
        }

        public void UpdateObject(float deltaTime)
        {
            InUpdateObject(deltaTime);
        }

        protected virtual void InUpdateObject(float deltaTime)
        {
        }
    }
}
