/*
 * Floating battle label showing either a localized, color-coded action flag or an experience gain;
 * once started it destroys itself after m_iTimeOut seconds unless auto-destroy is off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class GUIBattleLabel : PrefabObjectUI {

		public Text m_Label;
		public float m_iTimeOut = 5f;

		/// <summary>
		/// Looked up by the integer value of ActionFlags, so entries must stay in flag-value order;
		/// a flag past the last entry throws IndexOutOfRangeException.
		/// </summary>
		static Color[] ColorsForAf = new Color[]{
			new Color(0f, 140f / 255f, 1f),//Opportunity
			Color.red,//Counter
			new Color(1f, 180f / 255f, 0f),//SteelAim
			Color.yellow,//FastShot
			Color.cyan,//Supression
			new Color(190f / 255f, 0f, 1f),//Bash
			new Color(1f, 140f / 255f, 1f), //Smite

			Color.blue,//Bludgeon
			Color.cyan,//Stealth
			Color.white,//Fly
			Color.white,//ReflectiveShield

			new Color(170f / 255f, 1f, 0f),//NoPain

			Color.white,//Confused
			Color.red,//Bleeding
			Color.red,//PowerDown
			new Color(190f / 255f, 0f, 1f),//LowerResistance
			new Color(1f, 140f / 255f, 1f), //AttackReduce

		};

		public void ApplyText(ActionFlags flag)
		{
			m_Label.text = LocalizeHelper.GetLocalizedActionFlag(flag);
			m_Label.color = ColorsForAf[(int)flag];
		}

		
		public void ShowExpText(int exp)
		{
			m_Label.text = string.Format("+{0} XP", exp);
		}

		void Launch()
		{
			if(m_Info == null)
			{
				Debug.LogError("PrefabInfo wasn't initialized for " + gameObject);
			}
			else
			{
				// Started on the animations manager, so deactivating this object does not stop the
				// timer.
				AnimationsManager.m_Instance.StartCoroutine(DestroyObject(m_iTimeOut));
			}
		}

		public override void CustomStart()
		{
			base.CustomStart();
			if(!m_DontAutoDestroy)
				Launch();
		}


	}
}
