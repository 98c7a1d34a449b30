/*
 * Shows details for a monster the player does not own by building a temporary MyMonster at its
 * natural grade and that grade's maximum level. The window fills its views from that monster and
 * opens while saving the current window. The temporary monster is handed back when the window
 * hides.
 */
using Game.Main;
using UnityEngine;

namespace FENNOVO
{
	public class GUIOneHeroWindow : GUIWindow
	{
		public GUIAbilitiesView m_AbilitiesView;

		public GUIMonsterInfo m_MonsterInfo;

		public GUIPowerUpNumbers m_PowerUpNumbers;

		private MyMonster myMonster;

		protected override void InInitWindow()
		{
			base.InInitWindow();
			m_AbilitiesView.Init();
		}

		public void ShowOneHeroInfo(Monster monster)
		{
			// The grade and level come from the monster's parameters, so the stats shown are those
			// at the maximum level of its natural grade.
			myMonster = MyMonster.CreateMonster(monster, monster.m_Params.Params.m_NaturalGrade, MonstersManager.GetMaxLevelForGrade(monster.m_Params.Params.m_NaturalGrade));
			m_AbilitiesView.ShowAbilities(myMonster);
			m_PowerUpNumbers.SetInitialNumbers(myMonster);
			m_MonsterInfo.SetInfo(myMonster);
			m_MyManager.OpenWindow(this, PrepareType.VisAndLocked, p_saveCurrWindow: true);
		}

		public override void Localize()
		{
			base.Localize();
			m_PowerUpNumbers.Localize();
		}

		protected override void InHide()
		{
			base.InHide();
			if (myMonster != null)
			{
				// The reference is nulled after ReturnClass, so a second hide does not hand it
				// back twice.
				myMonster.ReturnClass();
				myMonster = null;
			}
		}
	}
}
