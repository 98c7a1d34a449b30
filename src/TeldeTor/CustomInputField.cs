/*
 * An InputField that hands its text to m_OnDoneClbck when Enter is pressed or the touch keyboard
 * reports Done, then clears itself; on non-mobile platforms it refocuses itself on enable and
 * after Enter.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TeldeTor{
	
	public class CustomInputField : InputField {
		public event UnityAction<CustomInputField> m_OnDoneClbck;
		public bool m_ActivateWhenOnEnable = true;
		private float m_SendTime;
	
		private void Activate(){
			if(!isMobilePlatform() && !isFocused){
				Select ();
				ActivateInputField ();
			}
		}

		protected override void OnEnable ()
		{
			base.OnEnable ();
			if(m_ActivateWhenOnEnable){
				Activate();
			}
		}

		private static bool isMobilePlatform(){
			return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
		}

		private void OnDone(){
			// Drops any call within 0.5 s of the previous send, measured in real time so the
			// game's time scale has no effect.
			if(Time.realtimeSinceStartup - m_SendTime <= 0.5f) {
				return;
			}
			m_SendTime = Time.realtimeSinceStartup;

			if(m_OnDoneClbck != null){
				m_OnDoneClbck(this);
			}
			m_Text = string.Empty;
			if(m_Keyboard != null){
				m_Keyboard.text = string.Empty;
			}
			UpdateLabel();
		}
		
		protected void Update(){
			if(m_Keyboard != null) {
				if(m_Keyboard.status == TouchScreenKeyboard.Status.Done){
					OnDone();
				}else if(m_Keyboard.status == TouchScreenKeyboard.Status.Canceled) {
					// Cancel discards the typed text in both the keyboard and the field.
					string tmp = (m_Keyboard.text = string.Empty);
					m_Text = tmp;
				}
			}

			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown (KeyCode.KeypadEnter)){
				if (!string.IsNullOrEmpty(m_Text)) {
					OnDone ();
				}
				Activate ();
			}
		}
	}
}
