/*
 * Base for pooled UI prefabs. It caches its RectTransform lazily and runs the ClearForBuffer hook
 * after the base return-to-buffer notification. It offers empty virtual hooks for blocking,
 * tutorial blocking and localization, and hides itself by switching the GameObject's active state.
 */
using UnityEngine;
using Game.UI;


namespace FENNOVO
{
    public class PrefabObjectUI : PrefabInfoInitializer, IBlockTutorial, IBlockElement
    {
        RectTransform _RectTransform;
        public RectTransform m_RectTransform
        {
            get
            {
                // The cast gives null when the transform is not a RectTransform, and the cast is
                // then retried on every get.
                if (_RectTransform == null)
                    _RectTransform = transform as RectTransform;
                return _RectTransform;
            }
            private set
            {
                _RectTransform = value;
            }
        }

        public override void PrefabWasReturnedToBuffer()
        {
            base.PrefabWasReturnedToBuffer();
            ClearForBuffer();
        }
        public virtual void ClearForBuffer()
        {
        }

        #region UI Extension
        
        public virtual void BlockElement(bool block)
        {
        }
        public virtual void BlockForTutorial(bool block)
        {
        }

        public void Hide(bool hide)
        {
            gameObject.SetActive(!hide);
        }
        #endregion

        public virtual void Localize() { }
    }

}
