using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class WinChancesTable : GUIWindow
    {
        public Text m_Header;
        public Text m_Table;
        public TextButton m_BtnClose;

        protected override void InInitWindow()
        {
            base.InInitWindow();
            m_BtnClose.m_OnBtnClickClbck += CloseClicked;
        }

        public void ShowRuneChances()
        {
            BasicParams.RunesInfo.LevelUpsInfo levelUps = BasicParams.GetRunesInfo().GetLevelUpsInfo();
            StringBuilder text = new StringBuilder();
            for (int level = 0; level < levelUps.GetMaxLevel(); level++)
            {
                BasicParams.RunesInfo.LevelUpsInfo.LevelUpInfo info = levelUps.GetLevelUpInfo(level);
                if (info != null)
                {
                    text.AppendFormat("+{0} ▶ +{1}: {2}%\n", level, level + 1, info.Chance.ToString("0.##"));
                }
            }
            ShowTable(LocalizeHelper.LocalizeString("Chance"), text.ToString());
        }

        public void ShowGradeChances(BasicParams.SummonClass.ScrollSummon summon)
        {
            StringBuilder text = new StringBuilder();
            if (summon != null)
            {
                for (int i = 0; i < summon.m_SummonChances.Length; i++)
                {
                    if (summon.m_SummonChances[i] > 0.001f)
                    {
                        text.AppendFormat("{0}★: {1}%\n", i + 1, summon.m_SummonChances[i].ToString("0.##"));
                    }
                }
            }
            ShowTable(LocalizeHelper.LocalizeString("Chance"), text.ToString());
        }

        private void ShowTable(string header, string table)
        {
            m_Header.text = header;
            m_Table.text = table;
            m_MyManager.OpenWindow(this, PrepareType.VisAndLocked, true);
        }

        private void CloseClicked(GUIButtonBase btn)
        {
            CloseWindow();
        }

        public override void Localize()
        {
            base.Localize();
            m_BtnClose.SetLocalizedText("Close");
        }
    }
}
