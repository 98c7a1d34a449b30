/*
 * Boss field monster that sends all HP-bar work to one boss bar from the GUI manager instead of
 * building its own. After a model loads, bosses with a scale above 1 are enlarged at end of frame;
 * non-fatal hits shake the bar and deactivation hides it.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using FENNOVO;

public class MonsterOnTheFieldBoss : MonsterOnTheField
{
		private FENNOVO.HPBar m_BossHPBar;

		public override void ChangeMonster(MyMonster monster){

				// Fetched before base.ChangeMonster, so GetHPBar already returns the boss bar
				// while the base setup runs.
				m_BossHPBar = GetGameManager().GetGUIMan().GetBossHPBar();	

				base.ChangeMonster(monster);
		}

		protected override FENNOVO.HPBar GetHPBar(){

				return m_BossHPBar;
		}

		/// <summary>
		/// Left empty because the boss bar from the GUI manager takes the place of a per-monster
		/// bar.
		/// </summary>
		protected override void MakeHPBar(){

		}

		public override bool IsBossType(){

				return true;
		}

		IEnumerator ChangeScaleForBoss()
		{				
				yield return PrefabManager.m_WaitForEndOfFrame;
				m_PrefabInfo.m_Transform.localScale = m_MyMonster.m_BossScale * PrefabManager.Vector3One;
		}

		public override void ModelWasLoaded(PrefabManager.PrefabInfoWithComponentAdd<HeroAnimation> prefabInfo){
				base.ModelWasLoaded(prefabInfo);
				if (m_PrefabInfo != null) {
						if (m_MyMonster.m_BossScale > 1) {							
								// The coroutine runs on AnimationsManager's instance, not on this
								// object.
								AnimationsManager.m_Instance.StartCoroutine (ChangeScaleForBoss ());
						}
				}
		}

		public override void ShowHPBar(bool show){
				m_BossHPBar.gameObject.SetActive (show);
		}

		public override bool MonsterWasDamaged(ref int damage){

				bool dead = base.MonsterWasDamaged (ref damage);

				// Only hits that leave the boss alive shake the bar.
				if (dead==false) {
						m_BossHPBar.ShakeHPBar ();
				}

				return dead;
		}

		protected override void SetAttackValueForAttack(float value){
				HPBar bar = GetHPBar ();
				if (bar != null) {
						bar.SetAttackValue (value);
				}
		}

		public override void ClassWasDeactivated(){
				base.ClassWasDeactivated ();
				ShowHPBar (false);
		}
}
