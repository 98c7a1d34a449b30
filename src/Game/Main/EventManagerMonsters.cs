using System.Collections.Generic;
using UnityEngine.Events;

namespace Game.Main
{
    public class EventManagerMonsters : EventManagerPlayer
    {
        #region LISTENS STAFF
        UnityAction<List<MyMonster>> m_NewMonsterWasSummoned;
        UnityAction<List<MyMonster>, BasicParams.SummonClass.Summon> m_NewScrollMonsterWasSummoned;
        UnityAction<MyMonster> m_MonsterEvolved;
        UnityAction<MyMonster> m_MonsterAwake;
        UnityAction<MyMonster> m_MonsterPowerUp;
        UnityAction<MyMonster> m_MyMonsterActivated;
        UnityAction<MyMonster> m_MyMonsterDeactivated;
        UnityAction<MyMonster> m_MyMonsterQualityChanged;
        UnityAction<MyMonster> m_MyMonsterStatsChanged;
        UnityAction<MyMonster, int> m_MyMonsterLevelChanged;
        UnityAction<MyMonster, int> m_MyMonsterGradeChanged;
        UnityAction<MyMonster, int> m_MyMonsterExpChanged;
        UnityAction<List<MyMonster>> m_MonstersWereRemoved;
        UnityAction<MonsterOnTheField> m_MonsterWasKilled;
        UnityAction<MonsterOnTheField> m_MonsterPerformedAttack;
        UnityAction<MonsterOnTheField> m_MonsterSuperAttackIsReady;
        UnityAction<MonsterOnTheField> m_MonsterSuperAttackWasCasted;
        UnityAction<MonsterOnTheField, MonsterOnTheField, int, int> m_MonsterDamagedMonster;
        UnityAction m_BattleIsAboutToStart;
        UnityAction<MyMonster> m_MonsterStartedToEvolve;
        UnityAction<MyMonster> m_MonsterStartedToPowerUp;
        #endregion
        #region EVENTS INVOKERS

        public void NewMonsterWasSummoned(List<MyMonster> monsters)
        {
            if (m_NewMonsterWasSummoned != null)
                m_NewMonsterWasSummoned(monsters);
        }

        public void AddNewMonsterWasSummonedListener(UnityAction<List<MyMonster>> cb)
        {
            m_NewMonsterWasSummoned += cb;
        }

        public void RemoveNewMonsterWasSummonedListener(UnityAction<List<MyMonster>> cb)
        {
            m_NewMonsterWasSummoned -= cb;
        }

        public void NewScrollMonsterWasSummoned(List<MyMonster> monsters, BasicParams.SummonClass.Summon summon)
        {
            if (m_NewScrollMonsterWasSummoned != null)
                m_NewScrollMonsterWasSummoned(monsters, summon);
        }

        public void AddNewScrollMonsterWasSummonedListener(UnityAction<List<MyMonster>, BasicParams.SummonClass.Summon> cb)
        {
            m_NewScrollMonsterWasSummoned += cb;
        }

        public void RemoveNewScrollMonsterWasSummonedListener(UnityAction<List<MyMonster>, BasicParams.SummonClass.Summon> cb)
        {
            m_NewScrollMonsterWasSummoned -= cb;
        }

        public void MonsterEvolved(MyMonster monster)
        {
            if (m_MonsterEvolved != null)
                m_MonsterEvolved(monster);
        }

        public void AddMonsterEvolvedListener(UnityAction<MyMonster> cb)
        {
            m_MonsterEvolved += cb;
        }

        public void RemoveMonsterEvolvedListener(UnityAction<MyMonster> cb)
        {
            m_MonsterEvolved -= cb;
        }

        public void MonsterAwakened(MyMonster monster)
        {
            if (m_MonsterAwake != null)
                m_MonsterAwake(monster);
        }

        public void AddMonsterAwakeListener(UnityAction<MyMonster> cb)
        {
            m_MonsterAwake += cb;
        }

        public void RemoveMonsterAwakeListener(UnityAction<MyMonster> cb)
        {
            m_MonsterAwake -= cb;
        }

        public void MonsterPowerUpWithPreviousState(MyMonster monster, int previousLevel, int materialsCount)
        {
            if (m_MonsterPowerUp != null)
                m_MonsterPowerUp(monster);
        }

        public void AddMonsterPowerUpListener(UnityAction<MyMonster> cb)
        {
            m_MonsterPowerUp += cb;
        }

        public void RemoveMonsterPowerUpListener(UnityAction<MyMonster> cb)
        {
            m_MonsterPowerUp -= cb;
        }

        public void MyMonsterWasActivated(MyMonster monster)
        {
            if (m_MyMonsterActivated != null)
                m_MyMonsterActivated(monster);
        }

        public void AddMyMonsterActivatedListener(UnityAction<MyMonster> cb)
        {
            m_MyMonsterActivated += cb;
        }

        public void RemoveMyMonsterActivatedListener(UnityAction<MyMonster> cb)
        {
            m_MyMonsterActivated -= cb;
        }

        public void MyMonsterWasDeactivated(MyMonster monster)
        {
            if (m_MyMonsterDeactivated != null)
                m_MyMonsterDeactivated(monster);
        }

        public void AddMyMonsterDeactivatedListener(UnityAction<MyMonster> cb)
        {
            m_MyMonsterDeactivated += cb;
        }

        public void MyMonsterQualityChanged(MyMonster monster)
        {
            if (m_MyMonsterQualityChanged != null)
                m_MyMonsterQualityChanged(monster);
        }

        public void AddMyMonsterQualityChangedListener(UnityAction<MyMonster> cb)
        {
            m_MyMonsterQualityChanged += cb;
        }

        public void RemoveMyMonsterQualityChangedListener(UnityAction<MyMonster> cb)
        {
            m_MyMonsterQualityChanged -= cb;
        }

        public void MyMonsterStatsChanged(MyMonster monster)
        {
            if (m_MyMonsterStatsChanged != null)
                m_MyMonsterStatsChanged(monster);
        }

        public void AddMyMonsterStatsChangedListener(UnityAction<MyMonster> cb)
        {
            m_MyMonsterStatsChanged += cb;
        }

        public void MyMonsterLevelChanged(MyMonster monster, int deltaLevel)
        {
            if (m_MyMonsterLevelChanged != null)
                m_MyMonsterLevelChanged(monster, deltaLevel);
        }

        public void AddMyMonsterLevelChangedListener(UnityAction<MyMonster, int> cb)
        {
            m_MyMonsterLevelChanged += cb;
        }

        public void RemoveMyMonsterLevelChangedListener(UnityAction<MyMonster, int> cb)
        {
            m_MyMonsterLevelChanged -= cb;
        }

        public void MyMonsterGradeChanged(MyMonster monster, int deltaGrade)
        {
            if (m_MyMonsterGradeChanged != null)
                m_MyMonsterGradeChanged(monster, deltaGrade);
        }

        public void AddMyMonsterGradeChangedListener(UnityAction<MyMonster, int> cb)
        {
            m_MyMonsterGradeChanged += cb;
        }

        public void MyMonsterExpChanged(MyMonster monster, int deltaExp)
        {
            if (m_MyMonsterExpChanged != null)
                m_MyMonsterExpChanged(monster, deltaExp);
        }

        public void AddMyMonsterExpChangedListener(UnityAction<MyMonster, int> cb)
        {
            m_MyMonsterExpChanged += cb;
        }

        public void MonstersWereRemoved(List<MyMonster> monsters)
        {
            if (m_MonstersWereRemoved != null)
                m_MonstersWereRemoved(monsters);
        }

        public void AddMonstersWereRemovedListener(UnityAction<List<MyMonster>> cb)
        {
            m_MonstersWereRemoved += cb;
        }

        public void MonsterWasKilled(MonsterOnTheField monster)
        {
            if (m_MonsterWasKilled != null)
                m_MonsterWasKilled(monster);
        }

        public void AddMonsterWasKilledListener(UnityAction<MonsterOnTheField> cb)
        {
            m_MonsterWasKilled += cb;
        }

        public void RemoveMonsterWasKilledListener(UnityAction<MonsterOnTheField> cb)
        {
            m_MonsterWasKilled -= cb;
        }

        public void MonsterPerformedAttack(MonsterOnTheField monster)
        {
            if (m_MonsterPerformedAttack != null)
                m_MonsterPerformedAttack(monster);
        }

        public void AddMonsterPerformedAttackListener(UnityAction<MonsterOnTheField> cb)
        {
            m_MonsterPerformedAttack += cb;
        }

        public void RemoveMonsterPerformedAttackListener(UnityAction<MonsterOnTheField> cb)
        {
            m_MonsterPerformedAttack -= cb;
        }

        public void MonsterSuperAttackIsReady(MonsterOnTheField monster)
        {
            if (m_MonsterSuperAttackIsReady != null)
                m_MonsterSuperAttackIsReady(monster);
        }

        public void AddMonsterSuperAttackIsReadyListener(UnityAction<MonsterOnTheField> cb)
        {
            m_MonsterSuperAttackIsReady += cb;
        }

        public void RemoveMonsterSuperAttackIsReadyListener(UnityAction<MonsterOnTheField> cb)
        {
            m_MonsterSuperAttackIsReady -= cb;
        }

        public void MonsterSuperAttackWasCasted(MonsterOnTheField monster)
        {
            if (m_MonsterSuperAttackWasCasted != null)
                m_MonsterSuperAttackWasCasted(monster);
        }

        public void AddMonsterSuperAttackWasCastedListener(UnityAction<MonsterOnTheField> cb)
        {
            m_MonsterSuperAttackWasCasted += cb;
        }

        public void RemoveMonsterSuperAttackWasCastedListener(UnityAction<MonsterOnTheField> cb)
        {
            m_MonsterSuperAttackWasCasted -= cb;
        }

        public void MonsterDamagedMonster(MonsterOnTheField attacker, MonsterOnTheField target, int damage, int flag)
        {
            if (m_MonsterDamagedMonster != null)
                m_MonsterDamagedMonster(attacker, target, damage, flag);
        }

        public void AddMonsterDamagedMonsterListener(UnityAction<MonsterOnTheField, MonsterOnTheField, int, int> cb)
        {
            m_MonsterDamagedMonster += cb;
        }

        public void RemoveMonsterDamagedMonsterListener(UnityAction<MonsterOnTheField, MonsterOnTheField, int, int> cb)
        {
            m_MonsterDamagedMonster -= cb;
        }

        public void BattleIsAboutToStart()
        {
            if (m_BattleIsAboutToStart != null)
                m_BattleIsAboutToStart();
        }

        public void AddBattleIsAboutToStartListener(UnityAction cb)
        {
            m_BattleIsAboutToStart += cb;
        }

        public void RemoveBattleIsAboutToStartListener(UnityAction cb)
        {
            m_BattleIsAboutToStart -= cb;
        }

        public void MonsterStartedToEvolve(MyMonster monster)
        {
            if (m_MonsterStartedToEvolve != null)
                m_MonsterStartedToEvolve(monster);
        }

        public void MonsterStartedToPowerUp(MyMonster monster)
        {
            if (m_MonsterStartedToPowerUp != null)
                m_MonsterStartedToPowerUp(monster);
        }
        #endregion
    }
}
