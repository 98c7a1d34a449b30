/*
 * Shows a monster's localized name, mob type and level by extending the shared monster button
 * display with two extra text fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{ 
    public class GUIMonsterInfo : GUIMonsterButton 
    {
        public Text m_MonsterName;
        public Text m_MonsterType;

        protected override void SetLevelText(MyMonster monster)
        {
            // The level reads as the localized word "Level", a space, then the number, so level 5
            // gives that word followed by " 5".
            m_Level.text = LocalizeHelper.LocalizeString("Level") + " " + monster.m_Level;
        }

        public override void UpdateMonsterValue(MyMonster monster)
        {
            // The base update runs first, so the inherited fields are filled before the name and
            // type are added.
            base.UpdateMonsterValue(monster);
            m_MonsterName.text = LocalizeHelper.GetLocalizedMonsterName(monster.m_Monster);
            m_MonsterType.text = LocalizeHelper.LocalizeMobType(monster.GetMonsterType());
        }
    }
}
