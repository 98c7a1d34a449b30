/*
 * Lays elements side by side, one view width each, inside a scroll content, redoes that layout
 * whenever the scroll rect changes, and scrolls to show the assigned element.
 */
using UnityEngine;
using System.Collections.Generic;
using TeldeTor;

namespace FENNOVO
{
	public class ScrollSwitcher : GUIElementSwitcher
	{
		public ComplexScroll m_Scroll;
		
		Vector2 m_Temp;
		
		protected override void Init()
		{
			base.Init();
			
			m_Scroll.m_OnScrollRectChangeClbck += ScrollChange;
		}
		
		protected override void PopulateElements(ISwitchElement[] elements)
		{
			if(elements == null)
			{
				if(m_Elements == null)
					Debug.LogError("no incoming elements for element switcher " + m_Elements);
				
				return;
			}
			
			if(m_Elements == null)
				m_Elements = new List<RectTransform>();
			
			m_Elements.Clear();
			
			for(int i = 0; i < elements.Length; i++)
			{
				m_Elements.Add(elements[i].GetRectTransform());
			}
			
			CalcScroll();
		}  
		
		void CalcScroll()
		{
			if(m_Elements == null)
				return;
			
			RectTransform trm = null;
			float width = m_RectTransform.rect.width;
			float height = m_RectTransform.rect.height;
			
			// Total strip width, truncated to int: with a 300-wide view and 4 elements, offsets
			// run 0, 300, 600, 900 and the strip is 1200.
			int ctWidth = (int)(width * m_Elements.Count);
			float ofsetMinX = 0;
			
			for(int i = 0; i < m_Elements.Count; i++)
			{
				trm = m_Elements[i];
				
				trm.SetParent(m_Content,false);
				trm.anchorMin = PrefabManager.Vector2Zero;
				trm.anchorMax = new Vector2(0f,1f); 
				
				ofsetMinX = i * width;
				
				trm.offsetMin = new Vector2(ofsetMinX,0f);
				trm.offsetMax = new Vector2(ofsetMinX + width,0f);
			}
			// Leaves room at the bottom for the toggle switcher's height; the right edge is set
			// from the strip width minus the viewport width.
			m_Scroll.content.offsetMin = new Vector2(0f,m_ToggleSwitcher.m_RectTransform.rect.height);
			m_Scroll.content.offsetMax = new Vector2(ctWidth - m_Scroll.m_RectTransform.rect.width,0f);
		}
		
		void ScrollChange(ComplexScroll scroll)
		{	
			CalcScroll();
			
			ElementAssigned(m_CurrElement);
		}
		
		protected override void ElementAssigned(int index)
		{
			if(m_Elements != null && index >= 0 && index < m_Elements.Count)
			{
				float elementWidth = m_Scroll.content.rect.width;
				RectTransform elem = m_Elements[index];
				float posX = elem.anchoredPosition.x;
				float viewWidth = m_RectTransform.rect.width;
				// Maps the element's position to a 0..1 scroll position: content 1200, view 300,
				// posX 750 gives (750-150)/900, about 0.67.
				float percent = (posX - viewWidth/2f)/(elementWidth - viewWidth);
				
				m_Scroll.horizontalNormalizedPosition = Mathf.Clamp01(percent);
			}
		}
		
		/// <summary>
		/// The scroll is advanced by the switcher's own update.
		/// </summary>
		protected override void InUpdateObject(float deltaTime)
		{
			m_Scroll.UpdateObject(deltaTime);
		}
	}
}
