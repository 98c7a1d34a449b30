/*
 * A UI Text that takes its font size from a fixed set of presets and passes its RectTransform to
 * an optional callback whenever its dimensions change.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TeldeTor{
	public class CommonText : Text {
		
		public enum FonSizes{
			Size14 = 14,
			Size20 = 20,
			Size24 = 24,
			Size30 = 30,
			Size40 = 40,
			Size80 = 80
		}
		
		[SerializeField]
		private FonSizes m_FontSizeEnum = FonSizes.Size14;
		
		private RectTransform m_RectTransform;
		public UnityAction<RectTransform> m_OnSizeChanged;
		
		protected override void Awake ()
		{
			base.Awake ();
			m_RectTransform = transform as RectTransform;
		}

		protected override void OnRectTransformDimensionsChange ()
		{
			base.OnRectTransformDimensionsChange ();
			if(m_OnSizeChanged != null){
				m_OnSizeChanged(m_RectTransform);
			}
		}

		public FonSizes FontSizeEnum {
			get {
				return m_FontSizeEnum;
			}
			// Only this setter writes fontSize; a value set on m_FontSizeEnum directly, such as
			// its serialized default, leaves fontSize unchanged.
			set {
				fontSize = (int)value;
				m_FontSizeEnum = value;
			}
		}
	}
}
