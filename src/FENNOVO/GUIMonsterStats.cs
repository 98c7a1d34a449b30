/*
 * Displays a monster's stats through an array of stat labels shown on one Canvas. Init must run
 * first: it caches the Canvas, hides the block and initializes every label. After that, Localize
 * and SetNumbers pass the current language or a monster to each label in turn, and SetBlockActive
 * shows or hides the whole block.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO { 
    public class GUIMonsterStats : PrefabObjectUI,ILocalize
    {
        [System.Serializable]
        public struct LabelWithText
        {
            public Text m_Label;
            public Text m_Value;
        }
        private enum AdditionalLabels 
        {
            Level,
            Count
        }

        public GUIStatLabel[] m_AllLabels;
        public LabelWithText[] m_LabelWithText;
        
        /// <summary>
        /// Cached by Init; SetBlockActive relies on it, so calling SetBlockActive before Init
        /// fails.
        /// </summary>
        private Canvas m_Canvas;

        public void Init()
        {
            // Canvas is fetched from this same GameObject, so the prefab needs a Canvas component
            // on its root.
            m_Canvas = GetComponent<Canvas>();
            SetBlockActive(false);
            for (int i = 0; i < m_AllLabels.Length; ++i) {
                m_AllLabels[i].Init();
            }
        }

        /// <summary>
        /// Only the Canvas is switched, so the GameObject and its labels stay active while hidden.
        /// </summary>
        public void SetBlockActive(bool active)
        {
            m_Canvas.enabled = active;
        }

        public override void Localize()
        {
            for (int i = 0; i < m_AllLabels.Length; ++i)
            {
                m_AllLabels[i].LocalizeStat();
            }
        }

        public void SetNumbers(MyMonster monster)
        {
            for (int i = 0; i < m_AllLabels.Length; ++i)
            {
                // Each label reads the values it shows from the monster itself.
                m_AllLabels[i].SetNumbers(monster);
            }
        }
    }
}
