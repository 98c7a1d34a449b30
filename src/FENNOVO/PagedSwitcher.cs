/*
 * Fills the switcher's element list and stretches each element over the whole content area,
 * stacking them as full-size pages.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FENNOVO
{
	public class PagedSwitcher : GUIElementSwitcher
	{
		protected override void PopulateElements(ISwitchElement[] elements)
		{
			// Null input leaves any existing list untouched; it is only logged when there is no
			// list.
			if(elements == null)
			{
				if(m_Elements == null)
					Debug.LogError("no incoming elements for element switcher " + m_Elements);
				
				return;
			}
			
			if(m_Elements == null)
				m_Elements = new List<RectTransform>();
			
			m_Elements.Clear();
			
			RectTransform trm = null;
			
			for(int i = 0; i < elements.Length; i++)
			{
				trm = elements[i].GetRectTransform();
				
				m_Elements.Add(trm);
				
				trm.SetParent(m_Content,false);
				trm.anchorMin = PrefabManager.Vector2Zero;
				trm.anchorMax = PrefabManager.Vector2One; 
				
				trm.offsetMin = PrefabManager.Vector2Zero;
				trm.offsetMax = PrefabManager.Vector2Zero;
			}
		}
	}
}
