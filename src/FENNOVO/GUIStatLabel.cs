using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUIStatLabel : MonoBehaviour
    {
        public MonstersManager.Characteristic m_Characteristic;
        public Text m_Label;
        public Text m_Value;
        public Text m_Bonus;

        public void Init()
        {
            m_Value.text = string.Empty;
            m_Bonus.text = string.Empty;
        }

        public void LocalizeStat()
        {
            m_Label.text = LocalizeHelper.LocalizeCharacteristics(m_Characteristic);
        }

        public void SetNumbers(MyMonster monster)
        {
            m_Value.text = monster.GetBaseCharacteristics(m_Characteristic).ToString();
            int bonus = monster.GetBonusCharacteristics(m_Characteristic);
            m_Bonus.text = bonus != 0 ? "+" + bonus : string.Empty;
        }
    }
}
