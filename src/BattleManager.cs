/*
 * Runs a two-team battle of MonsterOnTheField objects kept in per-team, slot-indexed lists that
 * hold null for empty slots, plus a flat list of every placed monster. Armies are built by
 * PlaceArmy, PlaceEnemyWave or MakeTestArmy and edited slot by slot through ChangeMonster.
 * UpdateBattleManager is then called each frame and, depending on the auto-battle flags, advances
 * either in discrete attack steps (MakeNextStep) or by continuous updates (UpdateAllMonsters), and
 * ends the match through GameManager.MatchIsOver once a team has placed monsters but none alive.
 * DamageMonster and HealMonster pass a value through attacker buffs, target buffs and relations in
 * turn. A static gesture pool shared by all instances is handed to monsters for super attacks and
 * matched against input in CheckForGesture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Game.Main;
using Game.Utils;

[Serializable]
public class BattleManager
{
	/// <summary>
	/// RequestGesture and PrepareGesturesForTutorial move gestures from the available list into
	/// this map, and ReleaseGesture moves them back. A null value marks a gesture reserved without
	/// a holder.
	/// </summary>
	private static Dictionary<GameGestures.GestureType,MonsterOnTheField> m_TakenGestures = new Dictionary<GameGestures.GestureType,MonsterOnTheField>();
	private static List<GameGestures.GestureType> m_AvailableGestures = new List<GameGestures.GestureType>();

	/// <summary>
	/// Holds every monster created through ChangeMonster or AddMonster across both teams, with no
	/// null entries. It is used where all monsters need the same treatment regardless of slot.
	/// </summary>
	private List<MonsterOnTheField> m_AllMonsters;
	public GameManager m_GameManager;
	public bool m_FlatSurface;
	public bool m_AutoPlay;
	/// <summary>
	/// Counted up by CheckForGesture for every gesture and zeroed by ResetMatch.
	/// </summary>
	public int m_UsedGestures;
	/// <summary>
	/// Accumulates scaled frame time in UpdateBattleManager and feeds GetMatchTimeLeft.
	/// </summary>
	public float m_MatchTimeDuration;

	// time and steps
	private bool m_AutoBattle, m_AutoBattle2;
	/// <summary>
	/// Number of attacks started by MakeNextStep whose StepIsDone callback has not yet run. While
	/// it is above zero, step mode waits.
	/// </summary>
	private int m_StepsCounter;
	private const float PeriodBetweenSteps = 0.0f;
	/// <summary>
	/// Countdown to the next step. It is set to zero whenever a step is blocked, so the first
	/// unblocked frame steps at once.
	/// </summary>
	private float m_TimeForTheNextStepLeft;
	/// <summary>
	/// Sum of simulated step time from MakeNextStep, checked against 20 in UpdateBattleManager.
	/// </summary>
	public float m_MatchDuration;

	// test variables
	private TestMode m_TestMode = TestMode.BattleList;
	private int m_Team;
	private int m_Slot;
	/// <summary>
	/// One list per team, indexed by team number. A monster's position in the list is its slot
	/// index, so empty slots stay as null entries instead of being removed.
	/// </summary>
	private List<MonsterOnTheField>[] m_MonstersByTeam = new List<MonsterOnTheField>[(int)ETeamsQuantity.Max];
	/// <summary>
	/// Reused buffer for PlaceEnemyWave. Entries past the current wave are nulled there, so an
	/// earlier wave's monsters do not reach PlaceArmy.
	/// </summary>
	private MyMonster[] waveMonsters = new MyMonster[10];
	private int m_TestGrade = 6;
	private int m_TestLevel = 1;
	private string m_Element = Enum.GetName(typeof(ElementType), ElementType.Fire);

	// getters
	public EventManager GetEventManager()							{ return m_GameManager.GetEventManager(); }

	/// <summary>
	/// Subscribes CheckForGesture to InputController's static callback and refills the static
	/// gesture pool, which also clears any gestures handed out through another instance.
	/// </summary>
	public BattleManager(GameManager manager)
	{
		// game manager link
		m_GameManager = manager;

		// containers
		m_AllMonsters = new List<MonsterOnTheField>();
		// The team lists start with zero slots. PlaceArmy, PlaceEmptyArmy or MakeTestArmy must add
		// slots before ChangeMonster can index into them.
		for (int t=0; t<(int)ETeamsQuantity.Max; t++)
			m_MonstersByTeam[t] = new List<MonsterOnTheField>();

		// set callback for getures
		InputController.m_OnGestureClbck += CheckForGesture;

		// read player info
		m_AutoPlay = PlayerPrefsHelper.GetAutoCast();

		// class variables reset
		Reset();
	}

	// info flags
	public bool IsAnyOneInFrontOfMe(MonsterOnTheField mf)
	{
		// A smaller m_BattleLine counts as in front. The result is true only if a living teammate
		// has a strictly smaller line than mf.
		List<MonsterOnTheField> friends = m_MonstersByTeam[mf.m_TeamNumber];
		for (int i=0; i<friends.Count; i++)
			if (friends[i]!=null && friends[i].m_BattleLine<mf.m_BattleLine && !friends[i].IsDead())
				return true;
		return false;
	}
	/// <summary>
	/// Flips the flag, persists it through PlayerPrefsHelper, and returns the new value.
	/// </summary>
	public bool ChangeAutoPlay()								{ m_AutoPlay =! m_AutoPlay; PlayerPrefsHelper.SetAutoCast(m_AutoPlay); return m_AutoPlay; }
	/// <summary>
	/// True only while m_TutorialNew is set and the planet level is below 3; for example, level 2
	/// gives true and level 3 gives false.
	/// </summary>
	public bool AlwaysPlayCoolEffects()							{ PlayerInfo pi = m_GameManager.GetPlayerInfo(); return pi!=null && pi.m_TutorialNew!=null && pi.GetPlayerPlanetLevel()<3; }
	public bool CanPlayInstantly()								{ return m_GameManager.m_FastMode; }

	// getters
	public List<MonsterOnTheField> GetMyTeamMonsters()			{ return m_MonstersByTeam[(int)ETeamsQuantity.My]; }
	public List<MonsterOnTheField> GetMyEnemyTeamMonsters()		{ return m_MonstersByTeam[(int)ETeamsQuantity.Enemy]; }

	// team changers
	public void ClearTeam(int team)								{ for (int i=0;i<m_MonstersByTeam[team].Count;i++) ChangeMonster(team, i, null); m_MonstersByTeam[team].Clear(); }
	/// <summary>
	/// The third argument tells each monster whether it is currently dead.
	/// </summary>
	public void ReviveTeam(int team)							{ for (int i=0;i<m_MonstersByTeam[team].Count;i++) if (m_MonstersByTeam[team][i]!=null) m_MonstersByTeam[team][i].ReviveMonster(null, null, m_MonstersByTeam[team][i].IsDead()); }
	public void KillTeam(int team)								{ for (int i=0;i<m_MonstersByTeam[team].Count;i++) if (m_MonstersByTeam[team][i]!=null) m_MonstersByTeam[team][i].KillMonster(); }
	/// <summary>
	/// Compares each monster's level recorded before battle with its current level and skips a
	/// recorded level of zero. It then stores the new level, so the effect plays once per change,
	/// and plays a single sound for the whole team.
	/// </summary>
	public void CheckMyTeamForLevelUp()
	{
		int team = (int)ETeamsQuantity.My;
		bool found = false;
		for (int i=0,iend=m_MonstersByTeam[team].Count;i<iend;i++)
		{
			MonsterOnTheField go = m_MonstersByTeam[team][i];
			if (go != null && go.HasVisualAssets() && go.m_PreBattleLevel!=0 && go.m_PreBattleLevel!=go.m_MyMonster.m_Level)
			{
				go.m_PreBattleLevel = go.m_MyMonster.m_Level;
				found = true;
				PrefabManager.GetAchieveEffect(go.m_Animation.m_Transform, this);
			}
		}
		if (found)
			PrefabManager.GetAchieveSound(this);
	}
	public void HealMyMonstersAfterWave()
	{
		int team = (int)ETeamsQuantity.My;
		for (int i = 0, iend = m_MonstersByTeam[team].Count; i < iend; i++)
		{
			MonsterOnTheField go = m_MonstersByTeam[team][i];
			if (go!=null)
			{
				// The heal is max hitpoints times the constant, truncated: 1000 HP with 0.25 gives
				// 250. Dead monsters in slots are passed too, with false as the second argument,
				// whereas HealMonster passes true.
				int num = (int)(go.GetMaxHitpoints() * BasicParams.m_GameConstants.m_Heal_After_Wave);
				go.MonsterWasHealed(ref num, false);
			}
		}
	}
	public void TurnHeroesToLookAtMe()
	{
		int team = (int)ETeamsQuantity.My;
		// A 180° turn about the vertical axis; TurnHeroesToLookNormal undoes it by restoring the
		// identity local rotation.
		Vector3 vec = new Vector3(0f, 180f, 0f);
		for (int i=0, iend=m_MonstersByTeam[team].Count; i<iend; i++)
		{
			MonsterOnTheField go = m_MonstersByTeam[team][i];
			if (go!=null && go.HasVisualAssets())
				go.m_Animation.m_Transform.localEulerAngles = vec;
		}
	}
	public void TurnHeroesToLookNormal()
	{
		int team = (int)ETeamsQuantity.My;
		for (int i=0, iend=m_MonstersByTeam[team].Count; i<iend; i++)
		{
			MonsterOnTheField go = m_MonstersByTeam[team][i];
			if (go!=null && go.HasVisualAssets())
				go.m_Animation.m_Transform.localRotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Each monster receives the inverse of nextWave.
	/// </summary>
	public void PrepareForReset(bool nextWave=false)
	{
		for (int t=0; t<m_MonstersByTeam.Length; t++)
			for (int m=0,mend=m_MonstersByTeam[t].Count; m<mend; m++)
				if (m_MonstersByTeam[t][m]!=null)
					m_MonstersByTeam[t][m].PrepareForReset(!nextWave);
	}
	/// <summary>
	/// True when no placed monster reports an action in progress; teams with only empty slots also
	/// give true.
	/// </summary>
	public bool IsReadyForReset()
	{
		for (int t=0; t<m_MonstersByTeam.Length; t++)
			for (int m=0,mend=m_MonstersByTeam[t].Count; m<mend; m++)
				if (m_MonstersByTeam[t][m]!=null && m_MonstersByTeam[t][m].DoIPerformAnyAction())
					return false;
		return true;
	}
	public bool IsAnybodyAttacking()
	{
		for (int t=0; t<m_MonstersByTeam.Length; t++)
			for (int m=0,mend=m_MonstersByTeam[t].Count; m<mend; m++)
				if (m_MonstersByTeam[t][m]!=null && m_MonstersByTeam[t][m].DoIPerformAutoAttack())
					return true;
		return false;
	}

	/// <summary>
	/// Dead monsters are skipped; each living one decides for itself whether a super attack starts.
	/// </summary>
	public void TryToStartSuperAttacks()
	{
		for (int t=0; t<m_MonstersByTeam.Length; t++)
		{
			for (int m=0,mend=m_MonstersByTeam[t].Count; m<mend; m++)
			{
				if (m_MonstersByTeam[t][m] != null && !m_MonstersByTeam[t][m].IsDead())
				{
					m_MonstersByTeam[t][m].CheckForSuperAttackPerformance(this);
				}
			}
		}
	}

	/// <summary>
	/// Subtracts elapsed whole seconds, truncated, from the configured match time: 90 and 30.7
	/// gives 60. The result can go negative.
	/// </summary>
	public int GetMatchTimeLeft()
	{
		return BasicParams.m_GameConstants.m_MatchTime - (int)(m_MatchTimeDuration);
	}

	public void ResetMatch()
	{
		for (int t=0; t<m_MonstersByTeam.Length; t++)
			for (int m=0,mend=m_MonstersByTeam[t].Count; m<mend; m++)
				if (m_MonstersByTeam[t][m]!=null)
					m_MonstersByTeam[t][m].ReviveMonster(null,null,m_MonstersByTeam[t][m].IsDead());
		m_UsedGestures = 0;
		m_MatchTimeDuration = 0;
	}


	public float GetTimeScale()									{ return m_GameManager.m_TimeScale; }
	public List<MonsterOnTheField> GetFullTeam(int team)		{ return m_MonstersByTeam[team]; }
	public Transform GetTeamTransform(int team)					{ return m_GameManager.GetTeamTransform(team); }
	public Vector3 GetTeamCastPoint(int team)					{ return m_GameManager.GetTeamTransform(team).position; }
	/// <summary>
	/// Returns a point 1.5 units along the team transform's own up axis, rather than world up.
	/// </summary>
	public Vector3 GetTeamCastPointBall(int team)
	{
		Transform tr = m_GameManager.GetTeamTransform(team);
		return tr.position+tr.up*1.5f;
	}

	/** Reset
	  * Refills the gesture pool */
	private void Reset()
	{
		// gestures
		m_AvailableGestures.Clear();
		// The pool holds five gestures, so at most five can be held at once.
		m_AvailableGestures.Add(GameGestures.GestureType.Swipe);
		m_AvailableGestures.Add(GameGestures.GestureType.TickUp);
		m_AvailableGestures.Add(GameGestures.GestureType.TickDown);
		m_AvailableGestures.Add(GameGestures.GestureType.TickLeft);
		m_AvailableGestures.Add(GameGestures.GestureType.TickRight);
		m_TakenGestures.Clear();
	}

	// monster switch
	public void ChangeMonster(int team, int slot, MyMonster monster)
	{
		// An empty slot given a monster gets a pooled instance, and an occupied slot given null
		// returns its instance to the pool and keeps a null entry. An occupied slot given a
		// monster reuses the same instance. The slot must already exist in the team list.
		MonsterOnTheField mon = m_MonstersByTeam[team][slot];

		if (mon == null)
		{	// we didn't have the monster in this slot
			if (monster!=null)
			{	// we have something to place here
				Transform tr = m_GameManager.GetTeamSlotTransform(team, slot);
				MonsterOnTheField game = PrefabManager.GetReusableClass<MonsterOnTheField>();
				game.m_BattleLine = m_GameManager.GetLineNumberForSlot(team, slot);
				game.Init(monster, team, tr, this, m_GameManager.IsRunning(team));
				m_AllMonsters.Add(game);
				m_MonstersByTeam[team][slot] = game;
			}
		}
		else
		{
			if (monster==null)
			{	// we need to remove monster from the existing slot
				m_MonstersByTeam[team][slot] = null;
				m_AllMonsters.Remove(mon);
				mon.ReturnClass();
			}
			else
			{	// change monster
				mon.ChangeMonster(monster);
			}
		}
	}
	/// <summary>
	/// Compares team numbers only.
	/// </summary>
	public static bool AreFriends(MonsterOnTheField mf1, MonsterOnTheField mf2)
	{
		return mf1.m_TeamNumber == mf2.m_TeamNumber;
	}
	/// <summary>
	/// Assumes exactly two teams, numbered 0 and 1: 0 gives 1 and 1 gives 0.
	/// </summary>
	public static int GetEnemyTeam(int team)
	{
		return 1-team;
	}

	/// <summary>
	/// Zeroing the step counter keeps callbacks still pending from earlier steps from blocking the
	/// new mode.
	/// </summary>
	public void SetAutoBattle(bool auto)						{ m_AutoBattle = auto; m_StepsCounter = 0; }
	public void SetAutoBattle2(bool auto)						{ m_AutoBattle2 = auto; }

	/** AddMonster
	  * Adds a new monster-instance to the battle using existing monster-data
	  * Using Prefab to place the monster at correct position */
	private MonsterOnTheField AddMonster(MyMonster m, int team, Transform parent, int slot)
	{
		if (m.m_Monster != null)
		{
			MonsterOnTheField mon = (m.IsBoss() && m_GameManager.GetGUIMan()!=null)? PrefabManager.GetReusableClass<MonsterOnTheFieldBoss>(): PrefabManager.GetReusableClass<MonsterOnTheField>();
			mon.Init(m,team,parent,this, m_GameManager.IsRunning(team));
			mon.m_BattleLine = m_GameManager.GetLineNumberForSlot(team, slot);

			m_AllMonsters.Add(mon);
			m_MonstersByTeam[team].Add(mon);
			return mon;
		}
		m_MonstersByTeam[team].Add(null);
		return null;
	}
	private void StepIsDone()
	{
		// Clamping at zero means an extra callback can never drive the counter negative.
		m_StepsCounter = Mathf.Max(0, m_StepsCounter-1);
	}
	/// <summary>
	/// Appends up to count distinct attackable monsters that are not already in list. For each pick
	/// it tries three random slots, then falls back to the first suitable one in slot order. The
	/// loop is bounded by the slot count including null slots, so count 5 with 3 slots adds at most
	/// 3, and nothing is added if none qualify.
	/// </summary>
	public void GetRandomMonsters(int team, int count, ref List<MonsterOnTheField> list)
	{
		List<MonsterOnTheField> everyone = m_MonstersByTeam[team];
		for (int i=0; i<count && i<everyone.Count; i++)
		{
			MonsterOnTheField m = null;
			for (int j=0; j<3; j++)
			{
				m = everyone[UnityEngine.Random.Range(0, everyone.Count)];
				if (m!=null && m.CanBeAttacked() && !list.Contains(m))
				{
					list.Add(m);
					break;
				}
				m = null;
			}
			// can't find with random - trying to find one that got to the end of the loop
			if (m==null)
			{
				for (int j=0; j<everyone.Count; j++)
				{
					m = everyone[j];
					if (m!=null && m.CanBeAttacked() && !list.Contains(m))
					{
						list.Add(m);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Finds the smallest time-to-attack among living monsters, capped at deltaTime, and advances
	/// every living monster by that amount. If a time fell below the cap, that monster attacks. For
	/// example, with deltaTime 0.1 and times 0.5 and 0.03, all advance 0.03 and the second attacks;
	/// if no time is below 0.1, all advance 0.1 and nobody attacks.
	/// </summary>
	public void MakeNextStep(float deltaTime)
	{
		float tAttack=deltaTime;
		MonsterOnTheField who_is_next = null;
		// searching for the first strike
		for (int t=0; t<m_MonstersByTeam.Length; t++)
		{
			bool found = false;
			bool found_alive = false;
			for (int m=0,mend=m_MonstersByTeam[t].Count; m<mend; m++)
			{
				MonsterOnTheField go = m_MonstersByTeam[t][m];
				if (go!=null)
				{
					if (!go.IsDead())
					{
						float tt = go.GetTimeToAttack();
						if (tt<tAttack)
						{
							tAttack=tt;
							who_is_next=go;
						}
						found_alive = true;
					}
					found = true;
				}
			}
			// A team with placed monsters but none alive loses, and 1-t is passed as the other
			// team. Teams made only of null slots never end the match. The check runs before any
			// time is advanced.
			if (!found_alive && found)
			{	// no strikers - team is dead
				m_GameManager.MatchIsOver(1-t, false);
				return;
			}
		}

		// time is not to zero-time
		tAttack = Mathf.Max(0,tAttack);
		m_MatchDuration += tAttack;

		// update all monsters
		for (int i=0; i<m_AllMonsters.Count; i++)
			if (!m_AllMonsters[i].IsDead())
				m_AllMonsters[i].UpdateMonster(tAttack, false);

		// if there was an attack - execute it
		if (who_is_next!=null)
		{
			// The counter is incremented before PerformAttack, so a StepIsDone fired synchronously
			// inside it returns the counter to zero. The reverse order would clamp first and then
			// leave the counter stuck at one.
			m_StepsCounter++;
			who_is_next.PerformAttack(this, StepIsDone);
		}
	}

	/// <summary>
	/// Applies the healer's outgoing buffs first, then the target's incoming-heal buffs, OR-ing
	/// both flag sets. A value of zero after the first stage skips the target entirely. The return
	/// value is what MonsterWasHealed left in hitpoints.
	/// </summary>
	public int HealMonster(MonsterOnTheField monster, MonsterOnTheField target, int heal, out int flag)
	{
		int hitpoints = heal;

		// info about monster_on_the_field with changes
		flag = monster.ApplyBuffsToOutgoingDamage(ref hitpoints, target);

		// if we still have something to heal
		if (hitpoints != 0)
		{
			// info about target_on_the_field with changes
			flag |= target.ApplyBuffsToIncomingHeal(ref hitpoints, monster);
			target.MonsterWasHealed(ref hitpoints, true);
		}

		// Debug info
		target.ShowTextForAllFlags(flag);

		return hitpoints;
	}

	public int HealMonster(MonsterOnTheField monster, MonsterOnTheField target, DamageCalculator dmgCalc, AttackLogic attackLogic, out int flag)
	{
		int hitpoints = dmgCalc.GetDamage(monster, target);
		// The base value is scaled by the super or normal multiplier and rounded: 100 with a
		// multiplier of 1.5 gives 150.
		hitpoints = HelpMethods.Round(hitpoints * (attackLogic.m_AttackType==AttackLogic.AttackType.SuperAttack?BasicParams.m_GameConstants.m_DMG_Super:BasicParams.m_GameConstants.m_DMG_Attack));
		return HealMonster(monster, target, hitpoints, out flag);
	}

	/// <summary>
	/// Builds a comma-separated list of every ActionFlags name whose bit is set, with a trailing
	/// comma.
	/// </summary>
	private static string GetFlagString(int flag)
	{
		string flag_str = string.Empty;
		for (int i=0;i<(int)ActionFlags.Count;i++)
			if ((flag & BuffBase.GetFlag((ActionFlags)i))!=0)
				flag_str+=(ActionFlags)i+",";
		return flag_str;
	}

	/** DamageMonster
	  * calculates additional damage - probability of killing, criticals, evasion
	  * returns final hitpoints after changes */
	public int DamageMonster(MonsterOnTheField monster, MonsterOnTheField target, DamageCalculator dmgCalc, AttackLogic attackLogic, out int flag)
	{
		// Shares its scaling with HealMonster, then runs the outgoing-buff, incoming-buff and
		// relation stages. A zero after any stage stops the remaining ones.
		int hitpoints = dmgCalc.GetDamage(monster, target);
		hitpoints = HelpMethods.Round(hitpoints * (attackLogic.m_AttackType==AttackLogic.AttackType.SuperAttack?BasicParams.m_GameConstants.m_DMG_Super:BasicParams.m_GameConstants.m_DMG_Attack));

		// info about monster_on_the_field with changes
		flag = monster.ApplyBuffsToOutgoingDamage(ref hitpoints, target);

		// if we still have something to attack with
		if (hitpoints != 0)
		{
			// info about target_on_the_field with changes
			flag |= target.ApplyBuffsToIncomingDamage(ref hitpoints, monster, attackLogic);

			// we still have something to attack with
			if (hitpoints != 0)
			{
				// extra damage
				flag |= BasicParams.TryToChangeDamageWithRelations(ref hitpoints, monster, target);

				// try to ckick the target
				if (target.MonsterWasDamaged(ref hitpoints))
				{	// KILL
					flag |= BuffBase.GetFlag(ActionFlags.Kill);
				}
				else if (target.m_LastRestoreIndex!=attackLogic.m_AttackIndex)
				{
					target.m_LastRestoreIndex = attackLogic.m_AttackIndex;
					target.AddEnergyBar(BasicParams.m_GameConstants.m_DamageEnergyRestore);
				}
			}
		}

		// critical - shake the camera
		if ((flag & (BuffBase.GetFlag(ActionFlags.Critical)|BuffBase.GetFlag(ActionFlags.Crushing))) != 0)
			CameraTracker.m_Instance.PlayAnimation(monster, target, CameraTracker.CameraAnimation.Shake);

		// Debug info
		target.ShowTextForAllFlags(flag);

		// event for towersOfHeroes
		GetEventManager().MonsterDamagedMonster(monster, target, hitpoints, flag);

		return hitpoints;
	}
	/// <summary>
	/// Continuous mode updates each living monster with the frame time and true. It returns false
	/// after ending the match when a team has placed monsters but none alive; teams checked earlier
	/// in that frame have already been updated.
	/// </summary>
	private bool UpdateAllMonsters(float timeScale)
	{
		for (int t=0; t<m_MonstersByTeam.Length; t++)
		{
			bool found = false;
			bool found_dead = false;
			for (int m=0,mend=m_MonstersByTeam[t].Count; m<mend; m++)
			{
				MonsterOnTheField go = m_MonstersByTeam[t][m];
				if (go!=null)
				{
					if (!go.IsDead())
					{
						go.UpdateMonster(timeScale,true);
						found = true;
					}
					found_dead = true;
				}
			}
			if (!found && found_dead)
			{	// no strikers - team is dead
				m_GameManager.MatchIsOver(1-t, false);
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Every ready monster on the team that is not busy with an action starts its super attack in
	/// the same call.
	/// </summary>
	private void TryToCastSuperAttack(int team)
	{
		List<MonsterOnTheField> friends = m_MonstersByTeam[team];
		for (int i=0; i<friends.Count; i++)
			if (friends[i]!=null && friends[i].IsSuperPowerReady() && !friends[i].DoIPerformAnyAction())
				friends[i].PerformSuperAttack(this);
	}

	/// <summary>
	/// Called per frame. Step mode runs only with no pending attacks and no camera animations, and
	/// m_AutoBattle takes priority over m_AutoBattle2. The return is false only when continuous
	/// mode has ended the match.
	/// </summary>
	public bool UpdateBattleManager(float scale)
	{
		float dependsScale = GameManager.m_LastDeltaTime * scale;
		m_MatchTimeDuration += dependsScale;

		if (m_AutoBattle)
		{
			bool mustModefy = m_StepsCounter <= 0;
			if (mustModefy && CameraTracker.AreAnyAnimations())
				mustModefy = false;

			if (mustModefy)
			{
				m_TimeForTheNextStepLeft -= dependsScale;
				if (m_TimeForTheNextStepLeft <= 0)
					MakeNextStep(dependsScale);
			}
			else
				m_TimeForTheNextStepLeft = 0f;
		}
		else if (m_AutoBattle2)
		{
			if (!UpdateAllMonsters(dependsScale))
				return false;
		}

		if (m_AutoPlay || m_GameManager.m_FastMode)
			TryToCastSuperAttack((int)ETeamsQuantity.My);
		// Outside fast mode, the enemy tries with a 3% chance per frame, roughly 1.8 tries per
		// second at 60 frames per second.
		if (UnityEngine.Random.value < 0.03f || m_GameManager.m_FastMode)
			TryToCastSuperAttack((int)ETeamsQuantity.Enemy);

		// it is taking too long
		if (m_MatchDuration>20 && m_GameManager.IsIdleMode())
		{
			Debug.LogError("MATCH TOOK TOO LONG");
			m_GameManager.MatchIsOver(0, false);
		}

		return true;
	}

	/// <summary>
	/// Creates fresh monster data for each wave entry, copies its boss scale, and places the wave
	/// as the enemy army.
	/// </summary>
	public void PlaceEnemyWave(DungeonsManager.DungeonWave wave)
	{
		List<DungeonsManager.DungeonMonster> list = wave.m_DungeonMonsters;
		for (int i=0; i<list.Count; i++)
		{
			DungeonsManager.DungeonMonster dm = list[i];
			waveMonsters[i] = MyMonster.CreateMonster(dm.m_Name, dm.m_Grade, dm.m_Level, dm.m_Quality, 0, null);
			waveMonsters[i].m_BossScale = dm.m_BossScale;
		}
		for (int i=list.Count; i<waveMonsters.Length; i++)
			waveMonsters[i]=null;
		PlaceArmy((int)ETeamsQuantity.Enemy, waveMonsters);
	}

	/// <summary>
	/// Applies passives to every placed monster, so it belongs after both armies exist.
	/// </summary>
	public void MatchIsAboutToStart()
	{
		for (int i=0; i<m_AllMonsters.Count; i++)
			m_AllMonsters[i].ApplyPassives();
	}

	/// <summary>
	/// Returns any existing instances to the pool, then builds exactly GetTeamSlotsCount entries.
	/// Array items past that count are ignored and missing ones become null: 5 slots with 3
	/// monsters gives 3 placed and 2 null.
	/// </summary>
	public void PlaceArmy(int team, MyMonster[] monsters)
	{
		for (int i=0; i<m_MonstersByTeam[team].Count; i++)
			ChangeMonster(team, i, null);
		m_MonstersByTeam[team].Clear();

		if (m_GameManager.GetGUIMan()!=null)
			m_GameManager.GetGUIMan().ResetBossIndex();
		int slots_to_create = m_GameManager.GetTeamSlotsCount(team);

		for (int i=0; i<slots_to_create; i++)
		{
			if (i<monsters.Length)
			{
				MyMonster m = monsters[i];
				if (m==null)
					m_MonstersByTeam[team].Add(null);
				else
				{
					Transform tr = m_GameManager.GetTeamSlotTransform(team,i);
					AddMonster(m,team,tr,i);
					PrefabManager.GetHeroAppearAnimation(tr, this);
				}
			}
			else
				m_MonstersByTeam[team].Add(null);
		}
	}

	/// <summary>
	/// Adds null slots only to a team with no slots yet; existing slots are left alone.
	/// </summary>
	public void PlaceEmptyArmy(int team)
	{
		if (m_MonstersByTeam[team].Count == 0)
		{
			for (int i=0; i<m_GameManager.GetTeamSlotsCount(team); i++)
				m_MonstersByTeam[team].Add(null);
		}
	}

	/// <summary>
	/// Appends without clearing. Monster names come from PlayerPrefs keyed by team*10+slot, the
	/// same key ChooseMonster writes. The default cycles the element by (team*3+slot)%6, so team 1,
	/// slot 2 uses key "12" and element value 5.
	/// </summary>
	public void MakeTestArmy()
	{
		for (int i=0; i<(int)ETeamsQuantity.Max; i++)
		{
			for (int j=0; j<m_GameManager.GetTeamSlotsCount(i); j++)
			{
				Transform tr = m_GameManager.GetTeamSlotTransform(i,j);

				// debug - random heroes
				int index = i * 10 + j;
				string name = PlayerPrefs.GetString(index.ToString(),"Morth_" + (ElementType)((i*3+j)%6));

				if (String.IsNullOrEmpty(name))
					m_MonstersByTeam[i].Add(null);
				else
				{
					MyMonster m = MyMonster.CreateMonster(name, m_TestGrade, m_TestLevel, GeneralQuality.Common, 0, null);
					if (m != null)
						AddMonster(m,i,tr,j);
					else
						m_MonstersByTeam[i].Add(null);
				}
			}
		}
	}

	public static bool IsMonsterMine(MonsterOnTheField m)
	{
		return (m.m_TeamNumber == (int)ETeamsQuantity.My);
	}

	/// <summary>
	/// Counts every gesture and fires the holder's super attack; gestures reserved with a null
	/// holder do nothing.
	/// </summary>
	private bool CheckForGesture(GameGestures.GestureTouch touch)
	{
		m_UsedGestures++;
		MonsterOnTheField mtf;
		if (m_TakenGestures.TryGetValue(touch.type, out mtf) && mtf != null)
			mtf.PerformSuperAttack(this);
		// WARNING!
		// always return true to be sure we are releasing touch InputController in any case
		// this fix the bug with multi-touch when only the first one is being rendered
		return true;
	}
	/// <summary>
	/// Moves a random available gesture into the taken map under this monster and enables the
	/// gesture masks.
	/// </summary>
	public static GameGestures.GestureType RequestGesture(MonsterOnTheField monster)
	{
		int i = UnityEngine.Random.Range(0, m_AvailableGestures.Count);
		GameGestures.GestureType toRet = m_AvailableGestures[i];
		m_AvailableGestures.RemoveAt(i);
		m_TakenGestures.Add(toRet, monster);
		// turn on tutorial masks
		InputController.m_Instance.SetGesturesActive(true);
		return toRet;
	}
	/// <summary>
	/// Reserves every available gesture except ignore, with a null holder. The backwards loop keeps
	/// RemoveAt from shifting entries that have not been visited yet.
	/// </summary>
	public static List<GameGestures.GestureType> PrepareGesturesForTutorial(GameGestures.GestureType ignore)
	{
		List<GameGestures.GestureType> list = new List<GameGestures.GestureType>();
		for (int i=m_AvailableGestures.Count-1; i>=0; i--)
		{
			if (m_AvailableGestures[i]!=ignore)
			{
				list.Add(m_AvailableGestures[i]);
				m_TakenGestures.Add(m_AvailableGestures[i], null);
				m_AvailableGestures.RemoveAt(i);
			}
		}
		return list;
	}
	public static void ReleaseAllTutorialGestures(List<GameGestures.GestureType> list)
	{
		for (int i=0; i<list.Count; i++)
			ReleaseGesture(list[i]);
	}
	/// <summary>
	/// Returns the gesture to the pool and turns the masks off once no gesture is held.
	/// </summary>
	public static void ReleaseGesture(GameGestures.GestureType touch)
	{
		m_TakenGestures.Remove(touch);
		m_AvailableGestures.Add(touch);
		// turn off tutorial masks
		if (m_TakenGestures.Count == 0)
			InputController.m_Instance.SetGesturesActive(false);
	}

	public static bool AreEnemies(MonsterOnTheField m1, MonsterOnTheField m2)
	{
		return m1.m_TeamNumber!=m2.m_TeamNumber;
	}

	// getter
	public MonsterOnTheField GetMonsterOnTheField(MyMonster monster)
	{
		for (int i=0; i<m_MonstersByTeam.Length; i++)
			for (int j=0; j<m_MonstersByTeam[i].Count; j++)
				if (m_MonstersByTeam[i][j]!=null && m_MonstersByTeam[i][j].m_MyMonster==monster)
					return m_MonstersByTeam[i][j];
		return null;
	}

	// Show/Hide HP-bars
	public void HideAllHPBars(bool hide)
	{
		for (int i=0; i<m_AllMonsters.Count; i++)
		{
			MonsterOnTheField mon = m_AllMonsters[i];
			if (mon.IsActivated() && !mon.IsDead())
				m_AllMonsters[i].ShowHPBar(!hide);
		}
	}


	#region DEBUG

		enum TestMode
		{
			BattleList,
			AllMonsters,
		}
		private void SelectMonsterFromTeam(int team,int slot)
		{
			m_Team = team;
			m_Slot = slot;
			m_TestMode = TestMode.AllMonsters;
		}

		/// <summary>
		/// A null name empties the slot. The name is saved under the key MakeTestArmy reads, and
		/// the GUI returns to the battle list.
		/// </summary>
		private void ChooseMonster(string name)
		{
			ChangeMonster(m_Team, m_Slot, name==null?null:MyMonster.CreateMonster(name,m_TestGrade,m_TestLevel,GeneralQuality.Common,0,null));
			PlayerPrefs.SetString((m_Team*10+m_Slot).ToString(), name);
			m_TestMode = TestMode.BattleList;
		}
		public void UpdateLastExperience()
		{
			List<MonsterOnTheField> monsters = GetMyTeamMonsters();
			for (int i=0; i<monsters.Count; i++)
				if (monsters[i]!=null)
					monsters[i].PreBattlePreparations();
		}
		/// <summary>
		/// Runs per-monster preparation for my team before raising the battle-start event.
		/// </summary>
		public void PreBattlePreparations()
		{
			UpdateLastExperience();
			GetEventManager().BattleIsAboutToStart();
		}
		/// <summary>
		/// In list mode, buttons start at the bottom-left with one row per team stacked upward, and
		/// clicking one opens monster selection for that slot. Randomize walks the monster
		/// dictionary to a random index for each slot.
		/// </summary>
		public void DrawGUI()
		{
			const float height = 50;
			const float width = 100;
			Rect but = new Rect(0,Screen.height-height,width,height);
			switch (m_TestMode)
			{
				case TestMode.BattleList:
				{
					for (int t=0; t<m_MonstersByTeam.Length; t++)
					{
						for (int m=0; m<m_MonstersByTeam[t].Count; m++)
						{
							MonsterOnTheField go = m_MonstersByTeam[t][m];
							if (GUI.Button(but, go==null?"NONE":go.m_MyMonster.GetName()))
								SelectMonsterFromTeam(t, m);
							but.x+=but.width;
						}
						but.x=0;
						but.y-=but.height;
					}
					if (GUI.Button(but, "Randomize"))
					{
						for (int t=0; t<m_MonstersByTeam.Length; t++)
						{
							for (int m=0; m<m_MonstersByTeam[t].Count; m++)
							{
								m_Team=t;
								m_Slot=m;
								int index = UnityEngine.Random.Range(0, MonstersManager.m_AllMonsters.Count);
								int i = 0;
								foreach (KeyValuePair<string, Monster> kp in MonstersManager.m_AllMonsters)
								{
									if (i==index)
									{
										ChooseMonster(kp.Key);
										break;
									}
									i++;
								}
							}
						}
					}
					break;
				}
				case TestMode.AllMonsters:
				{
					but.y = height;
					if (GUI.Button(but, "NONE"))
						ChooseMonster(null);
					but.y+=but.height;

					foreach (KeyValuePair<string, Monster> pair in MonstersManager.m_AllMonsters)
					{
						if (GUI.Button(but, pair.Value.m_Params.Params.Name))
							ChooseMonster(pair.Value.m_Params.Params.Name);
						but.x+=but.width;
						if (but.x+width>Screen.width)
						{
							but.x=0;
							but.y+=but.height;
						}
					}
					break;
				}
			}
		}
	#endregion
}
