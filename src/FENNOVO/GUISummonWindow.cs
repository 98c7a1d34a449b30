using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Game.Main;

namespace FENNOVO
{
    /// <summary>
    /// Shows the monsters that one summon gave.
    /// </summary>
    public class GUISummonWindow : GUIWindow
    {
        public GUIMonsterInfo m_MonsterInfo;
        public Text m_Summoned;
        public TextButton m_BtnOk;

        private List<MyMonster> m_SummonedMonsters = new List<MyMonster>();

        protected override void InInitWindow()
        {
            base.InInitWindow();
            m_BtnOk.m_OnBtnClickClbck += OkClicked;
        }

        public void PrepareForSummon()
        {
            m_SummonedMonsters.Clear();
            GetEventManager().AddNewScrollMonsterWasSummonedListener(MonstersWereSummoned);
        }

        private void MonstersWereSummoned(List<MyMonster> monsters, BasicParams.SummonClass.Summon summon)
        {
            m_SummonedMonsters.AddRange(monsters);
        }

        public void SummonWasMade()
        {
            GetEventManager().RemoveNewScrollMonsterWasSummonedListener(MonstersWereSummoned);
            if (m_SummonedMonsters.Count == 0)
            {
                return;
            }

            m_MonsterInfo.SetInfo(m_SummonedMonsters[0]);
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < m_SummonedMonsters.Count; i++)
            {
                MyMonster monster = m_SummonedMonsters[i];
                text.AppendFormat("{0} {1}★\n", LocalizeHelper.GetLocalizedMonsterName(monster.m_Monster), monster.m_Grade);
            }
            m_Summoned.text = text.ToString();
            m_MyManager.OpenWindow(this, PrepareType.VisAndLocked, true);
        }

        private void OkClicked(GUIButtonBase btn)
        {
            CloseWindow();
        }

        public override void Localize()
        {
            base.Localize();
            m_BtnOk.SetLocalizedText("OK");
        }
    }
}
