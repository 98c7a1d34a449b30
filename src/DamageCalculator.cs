/*
 * Computes a damage number from weighted attacker and target stats plus a flat term, scaled by the
 * target's remaining hitpoint ratio. It also builds a Unity rich-text tooltip describing that
 * formula. The weights come from JSON. GetLocalization multiplies every weight by a coefficient
 * that depends on the attack type. If any target weight is positive, it returns only the formula.
 * Otherwise it also computes a number from the monster's full characteristics.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class DamageCalculator
{
    private const string format = "<color=#FF8400>{0}</color> <color=#4C90FF>({1})</color>";
    private const string format2 = "<color=#4C90FF>({0})</color>";
    private const string format_xN = "<color=#FF8400>{0} <color=#4C90FF>({1})</color> x{2}</color>";
    private const string format2_xN = "<color=#4C90FF>({0})</color> <color=#FF8400>x{1}</color>";

    public DamageCalculator()
    {

    }

    /// <summary>
    /// Each weight is read from the JSON key in its attribute. GetDamage applies the from* weights
    /// to the acting monster's stats and the to* weights to the target's stats.
    /// </summary>
    [JsonProperty(PropertyName = "fromATK")]
    private float m_FromATK;

    [JsonProperty(PropertyName = "fromHP")]
    private float m_FromHP;

    [JsonProperty(PropertyName = "fromDEF")]
    private float m_FromDEF;

    [JsonProperty(PropertyName = "toATK")]
    private float m_ToATK;

    [JsonProperty(PropertyName = "toHP")]
    private float m_ToHP;

    [JsonProperty(PropertyName = "toDEF")]
    private float m_ToDEF;

    [JsonProperty(PropertyName = "default")]
    private float m_Default;

    /// <summary>
    /// Scales the whole sum by the target's hitpoint ratio. GetLocalization never uses it, so the
    /// tooltip leaves this factor out.
    /// </summary>
    [JsonProperty(PropertyName = "hpScale")]
    private float m_HPScale;

    /// <summary>
    /// Example: attacker ATK 100, fromATK 1.5, default 10, other weights 0, hpScale 0.5 and a
    /// target ratio of 0.4 give (150+10)*(1+0.2)=192 before HelpMethods.Round.
    /// </summary>
    public int GetDamage(MonsterOnTheField monster, MonsterOnTheField target)
    {
		return HelpMethods.Round((monster.GetAttackPower () * m_FromATK
			+ monster.GetMaxHitpoints () * m_FromHP
			+ monster.GetDefense () * m_FromDEF
			+ target.GetAttackPower () * m_ToATK
			+ target.GetMaxHitpoints () * m_ToHP
			+ target.GetDefense () * m_ToDEF
			+ m_Default) * (1f + m_HPScale * target.GetHitpointsRatio()));
    }

    public void Print()
    {
        Debug.Log("m_From = " + m_FromATK + "; " + m_FromHP + "; " + m_FromDEF);
    }

    private static string[] m_Depends = new string[2];

    private static string LocalizeDepends(int count, bool enemy)
    {
        string result = null;

        switch (count)
        {
            case 1:
                result = m_Depends[0];
                break;
            case 2:
                result = string.Format(LocalizeHelper.LocalizeString("BasedOn_2"), m_Depends[0], m_Depends[1]);
                break;
        }

        if (enemy)
        {
            result += " " + LocalizeHelper.LocalizeString("BasedOn_Target");
        }

        return result;
    }

    public string GetLocalization(MyMonster monster, AttackLogic.ActionBase attackLogic = null)
    {
        // The coefficient is 1 without an attackLogic, m_DMG_Super for a SuperAttack, and
        // m_DMG_Attack for any other attack type.
        float coef = attackLogic == null ? 1f : attackLogic.m_AttackLogic.m_AttackType == AttackLogic.AttackType.SuperAttack ? 
            BasicParams.m_GameConstants.m_DMG_Super : BasicParams.m_GameConstants.m_DMG_Attack;

        int depends = 0;
        string dependsLoc = string.Empty;

        // Only weights above float.Epsilon appear in the text. Target terms are listed in ATK,
        // DEF, HP order.
        if (m_ToATK > float.Epsilon)
        {
            if (depends > 0)
            {
                dependsLoc += " + ";
            }
            dependsLoc += string.Format("{0}*{1}", m_ToATK * coef, string.Format(
                LocalizeHelper.LocalizeString("BasedOn_Target"), LocalizeHelper.LocalizeCharacteristics(MonstersManager.Characteristic.Attack)));
            depends++;
        }

        if (m_ToDEF > float.Epsilon)
        {
            if (depends > 0)
            {
                dependsLoc += " + ";
            }
            dependsLoc += string.Format("{0}*{1}", m_ToDEF * coef, string.Format(
                LocalizeHelper.LocalizeString("BasedOn_Target"), LocalizeHelper.LocalizeCharacteristics(MonstersManager.Characteristic.Defense)));
            depends++;
        }

        if (m_ToHP > float.Epsilon)
        {
            if (depends > 0)
            {
                dependsLoc += " + ";
            }
            dependsLoc += string.Format("{0}*{1}", m_ToHP * coef, string.Format(
                LocalizeHelper.LocalizeString("BasedOn_Target"), LocalizeHelper.LocalizeString("MaxHP")));
            depends++;
        }

        // With any target term present, the result is just the blue formula with no computed
        // number. The default is always joined with " + " here, because a term precedes it.
        if (depends > 0)
        {
            if (m_Default > float.Epsilon)
            {
                dependsLoc += string.Format(" + {0}", m_Default * coef);
            }
            // The multiplier shows the total hit count, so an m_Repeat of 2 prints x3.
            if (attackLogic != null && attackLogic.m_Repeat > 0)
            {
                return string.Format(format2_xN, dependsLoc, attackLogic.m_Repeat+1);
            }
            return string.Format(format2, dependsLoc);
        }

        // Example: coef 1, full Attack 50, fromATK 1.2, default 5 gives Round(60+5)=65. Negative
        // weights still count here, even though they are left out of the text.
        int val = HelpMethods.Round(coef * (monster.GetFullCharacteristics(MonstersManager.Characteristic.Attack) * m_FromATK
            + monster.GetFullCharacteristics(MonstersManager.Characteristic.Hitpoints) * m_FromHP
            + monster.GetFullCharacteristics(MonstersManager.Characteristic.Defense) * m_FromDEF
            + m_Default));

        // depends is always 0 at this point, because the branch above returns whenever any target
        // term was added.
        if (m_FromATK > float.Epsilon)
        {
            if (depends > 0)
            {
                dependsLoc += " + ";
            }
            dependsLoc += string.Format("{0}*{1}", m_FromATK * coef, LocalizeHelper.LocalizeCharacteristics(MonstersManager.Characteristic.Attack));
            depends++;
        }

        if (m_FromDEF > float.Epsilon)
        {
            if (depends > 0)
            {
                dependsLoc += " + ";
            }
            dependsLoc += string.Format("{0}*{1}", m_FromDEF * coef, LocalizeHelper.LocalizeCharacteristics(MonstersManager.Characteristic.Defense));
            depends++;
        }

        if (m_FromHP > float.Epsilon)
        {
            if (depends > 0)
            {
                dependsLoc += " + ";
            }
            dependsLoc += string.Format("{0}*{1}", m_FromHP * coef, LocalizeHelper.LocalizeString("MaxHP"));
            depends++;
        }

        // When the default is the only term, it is printed without a leading " + ".
        if (m_Default > float.Epsilon)
        {
            dependsLoc += string.Format(depends > 0 ? " + {0}" : "{0}", m_Default * coef);
        }

        // format_xN puts the value, the formula and the xN count inside one orange span, with the
        // formula nested in blue.
        if (attackLogic != null && attackLogic.m_Repeat > 0)
        {
            return string.Format(format_xN, val, dependsLoc, attackLogic.m_Repeat+1);
        }
        return string.Format(format, val, dependsLoc);
    }
}
