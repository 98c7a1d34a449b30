using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Game.Models;

//! one kind of monster from the monsters list: its meta, its stats by grade and level, its abilities
public class Monster
{
    public MonsterMeta m_Params;

    public Monster(MonsterMeta meta)
    {
        m_Params = meta;
    }

    public void Update(MonsterMeta meta)
    {
        m_Params.Update(meta);
    }

    #region Characteristics

    public int GetCharacteristics(MonstersManager.Characteristic characteristic, int grade, int level, GeneralQuality quality)
    {
        MonsterParams pms = m_Params.Params;
        float value = MonstersManager.GetMonsterCharacteristics(characteristic, pms.MobType, grade, level, pms.m_NaturalGrade);

        float koeff;
        if (m_Params.CharacteristicKoeff != null && m_Params.CharacteristicKoeff.TryGetValue((int)characteristic, out koeff))
            value *= koeff;

        // awakened monsters get their awakening bonus (percent) to the power stats
        if (quality != GeneralQuality.Common)
        {
            switch (characteristic)
            {
                case MonstersManager.Characteristic.Hitpoints:
                    value *= 1f + pms.m_AwakenedHP * 0.01f;
                    break;
                case MonstersManager.Characteristic.Attack:
                    value *= 1f + pms.m_AwakenedATK * 0.01f;
                    break;
                case MonstersManager.Characteristic.Defense:
                    value *= 1f + pms.m_AwakenedDEF * 0.01f;
                    break;
            }
        }

        return HelpMethods.Round(value);
    }

    #endregion

    #region Abilities

    public bool HasSuperAttack()
    {
        string[] attacks = m_Params.Params.Attacks;
        if (attacks == null)
            return false;

        for (int i = 0; i < attacks.Length; i++)
        {
            AttackLogic logic = MonstersManager.GetAttackLogc(attacks[i]);
            if (logic != null && logic.m_AttackType == AttackLogic.AttackType.SuperAttack)
                return true;
        }
        return false;
    }

    //! the ability of this type: an awakened monster takes the awakened one if there is one
    private AttackLogic GetAbility(AttackLogic.AttackType type, bool awakened)
    {
        string[] attacks = m_Params.Params.Attacks;
        if (attacks == null)
            return null;

        AttackLogic found = null;
        for (int i = 0; i < attacks.Length; i++)
        {
            AttackLogic logic = MonstersManager.GetAttackLogc(attacks[i]);
            if (logic == null || logic.m_AttackType != type)
                continue;

            if (logic.m_Awakened == awakened)
                return logic;

            if (!logic.m_Awakened && found == null)
                found = logic;
        }
        return found;
    }

    public AttackLogic GetAutoAbility(bool awakened)
    {
        return GetAbility(AttackLogic.AttackType.AutoAttack, awakened);
    }

    public AttackLogic GetSuperAbility(bool awakened)
    {
        return GetAbility(AttackLogic.AttackType.SuperAttack, awakened);
    }

    //! passives of the monster; awakening adds the awakened ones
    public List<AttackLogic> GetPassiveAbilities(bool awakened)
    {
        List<AttackLogic> list = new List<AttackLogic>();
        string[] attacks = m_Params.Params.Attacks;
        if (attacks == null)
            return list;

        for (int i = 0; i < attacks.Length; i++)
        {
            AttackLogic logic = MonstersManager.GetAttackLogc(attacks[i]);
            if (logic != null && logic.m_AttackType == AttackLogic.AttackType.Passive && (awakened || !logic.m_Awakened))
                list.Add(logic);
        }
        return list;
    }

    //! auto attack, super attack, then the passives
    public AttackLogic[] GetAbilities(bool awakened)
    {
        List<AttackLogic> list = new List<AttackLogic>();
        AttackLogic auto = GetAutoAbility(awakened);
        if (auto != null)
            list.Add(auto);
        AttackLogic super = GetSuperAbility(awakened);
        if (super != null)
            list.Add(super);
        list.AddRange(GetPassiveAbilities(awakened));
        return list.ToArray();
    }

    public void PerformAutoAttack(MonsterOnTheField mf, BattleManager bm, UnityAction done)
    {
        PerformAbility(GetAutoAbility(mf.m_MyMonster.IsAwakened()), mf, bm, done);
    }

    public void PerformSuperAttack(MonsterOnTheField mf, BattleManager bm, UnityAction done)
    {
        PerformAbility(GetSuperAbility(mf.m_MyMonster.IsAwakened()), mf, bm, done);
    }

    private void PerformAbility(AttackLogic logic, MonsterOnTheField mf, BattleManager bm, UnityAction done)
    {
        if (logic == null)
        {
            Debug.LogError("No ability for " + m_Params.Params.Name);
            mf.AttackWasCancelled(done);
            return;
        }
        logic.PlayLogicInstantly(mf, bm, done);
    }

    #endregion

    //! localisation key of the monster's name: the name without its element part ("Goblin_Fire" -> "Goblin")
    public string GetNameForLocalization()
    {
        string name = m_Params.Params.Name;
        int index = name.LastIndexOf('_');
        return index > 0 ? name.Substring(0, index) : name;
    }
}
