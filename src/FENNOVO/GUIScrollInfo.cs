using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUIScrollInfo : GUIMonsterButton
    {
        public BasicParams.SummonClass.Summon m_Summon;
        public Text m_Name;
        public Text m_Grades;
        public Text m_Type;
        public Text m_CurrentResources;
        public Color m_EnoughColor = Color.white;
        public Color m_NotEnoughColor = Color.red;

        public void SetScrollInfo(BasicParams.SummonClass.Summon summon)
        {
            m_Summon = summon;
        }

        public void UpdateCurrentResources(string amount, bool enough)
        {
            m_CurrentResources.text = amount;
            m_CurrentResources.color = enough ? m_EnoughColor : m_NotEnoughColor;
        }

        public void PutMainData(string name, string grades, string type)
        {
            m_Name.text = LocalizeHelper.LocalizeString(name);
            m_Grades.text = grades;
            m_Type.text = type;
        }

        public override void ClearForBuffer()
        {
            base.ClearForBuffer();
            m_Summon = null;
        }
    }
}
