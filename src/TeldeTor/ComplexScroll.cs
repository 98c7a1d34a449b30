/*
 * A ScrollRect base that detects size changes by polling: its owner must call UpdateObject every
 * frame. When the width or the height has moved more than 20 units since the last accepted size,
 * it calls the external callback first, then the ScrollSizeChange and InUpdateObject hooks for
 * subclasses. Disabling resets the stored size to zero, so a rect larger than 20 units counts as
 * changed on the next visible update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace TeldeTor{
	public class ComplexScroll : ScrollRect {

		public bool m_ShowLogs = false;
		public UnityAction<ComplexScroll> m_OnScrollRectChangeClbck;

		RectTransform _RectTransform = null;
		public RectTransform m_RectTransform{
			get{
				if(_RectTransform == null){
					_RectTransform = (this.transform as RectTransform);
				}
				return _RectTransform;
			}
			private set{
				_RectTransform = value;
			}
		}

		/// <summary>
		/// Resizes of 20 units or less are ignored and don't update the stored size, so small
		/// changes add up until together they pass the threshold.
		/// </summary>
		const float c_SizeDelta = 20f;


		protected float m_LastWidth;
		protected float m_LastHeight;


		private void OnScrollRectChange() {
			if(m_OnScrollRectChangeClbck != null){
				m_OnScrollRectChangeClbck(this);
			}
		}

		protected override void Awake(){
			base.Awake();
			onValueChanged.AddListener(OnValueChanged);
		}

		protected virtual void OnValueChanged(Vector2 value) {
		}

		public bool isVisible() {
			return gameObject.activeSelf && gameObject.activeInHierarchy;
		}

		public void UpdateObject(float deltaTime) {
			if (!this.isVisible()){
				return;
			}

			// E.g. last 400x300 and now 400x315: 15 ≤ 20, so nothing happens; at 400x325 both
			// stored values update and the hooks run.
			if (Mathf.Abs(m_RectTransform.rect.height - m_LastHeight) > c_SizeDelta
			    || Mathf.Abs(m_RectTransform.rect.width - m_LastWidth) > c_SizeDelta){
				m_LastHeight = m_RectTransform.rect.height;
				m_LastWidth = m_RectTransform.rect.width;
				
				OnScrollRectChange();
				ScrollSizeChange();

				InUpdateObject(deltaTime);
				
			}else if (m_ShowLogs){
				Debug.LogWarning("m_RectTransform.rect " + m_RectTransform.rect.width + "/" +  m_RectTransform.rect.height);
				Debug.LogWarning("w " + m_LastWidth + "/" +  m_LastHeight);
			}
		}

		public void ScrollToElement(int index) {
		}

		protected virtual void ScrollSizeChange() {
		}

		protected virtual void InUpdateObject(float deltaTime) {
		}

		public virtual void RecalculateAllElements(int elementsCount){
			ScrollSizeChange();
		}

		protected override void OnDisable ()
		{
			base.OnDisable ();
			ClearLastDimension();
		}

		private void ClearLastDimension(){
			m_LastHeight = 0;
			m_LastWidth = 0;
			if(m_ShowLogs){
				Debug.LogError("ClearLastDimension CLEARED");
			}
		}
	}
}
