using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUIAbilitiesView : MonoBehaviour
    {
        public Text[] m_AbilityNames;
        public Text[] m_AbilityDescriptions;

        public void Init()
        {
            for (int i = 0; i < m_AbilityNames.Length; i++)
            {
                m_AbilityNames[i].gameObject.SetActive(false);
                m_AbilityDescriptions[i].gameObject.SetActive(false);
            }
        }

        public void ShowAbilities(MyMonster monster)
        {
            AttackLogic[] abilities = monster.GetAbilities();
            for (int i = 0; i < m_AbilityNames.Length; i++)
            {
                bool show = abilities != null && i < abilities.Length && abilities[i] != null;
                m_AbilityNames[i].gameObject.SetActive(show);
                m_AbilityDescriptions[i].gameObject.SetActive(show);
                if (show)
                {
                    m_AbilityNames[i].text = LocalizeHelper.LocalizeSpellName(abilities[i].m_Name);
                    m_AbilityDescriptions[i].text = LocalizeHelper.LocalizeSpellDesc(abilities[i].m_Name);
                }
            }
        }
    }
}
