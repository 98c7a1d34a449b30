/*
 * Runs a Unity battle game from boot to shutdown. It creates the services, loads the data lists,
 * the GUI scene and the world through a chain of callbacks. A per-frame state machine keyed on
 * GameMode then steps practice fights, multi-wave dungeon runs and arena matches through
 * preparation, walking, fighting and clean-up. Each transition waits on m_Timer or on
 * BattleManager.IsReadyForReset. MatchIsOver and MatchIsOverPrivate turn results into experience,
 * drops, planet progress and rating. Event-manager callbacks store account, chat and social
 * credentials in player prefs and schedule one delayed save through m_SaveInTime. Update also
 * drives camera blending, fog, periodic server sync and event checks.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.Events;
using FENNOVO;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Game.Analytics;
using Game.Events;
using Game.GameCenter;
using Game.HMFacebook;
using Game.Main;
using Game.Models;
using Game.Network;
using Game.Network.Chat;
using Game.Network.HeroMasters;
using Game.Network.HeroMasters.HMFirebase;
using Game.Network.Teldetor;
using Game.Network.Utility;
using Game.Scripts.Main;
using Game.Utils;
using Game.Utils.Saves;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using TeldeTor;
using UnityEngine.SceneManagement;

/// <summary>
/// A scene component. m_Instance is set to it only after its first data-list load completes, and
/// other code reaches it through GetGameManager.
/// </summary>
public class GameManager : TransformBase
{
    /// <summary>
    /// Camera mount points indexed by the camera constants below. ChangeCamera reparents the
    /// tracked camera to one of them and rejects indices at or past the array length.
    /// </summary>
    public Transform[] m_Cameras;
    public Transform m_PlanetLocation;
    public GUISplash m_Splash;
    public float m_FogMin;
    public float m_FogMax;
    /// <summary>
    /// Countdown shared by the Update state machine. States that wait set it to 1 or 3, and Update
    /// subtracts the battle delta until it reaches zero.
    /// </summary>
    protected float m_Timer;
    protected float m_DropTimer;
    public const int TeamsCount = 2;
    public const int MyTeamNumber = 0;
    /// <summary>
    /// Evaluates to (0 + 1) % 2 = 1, so team 0 is the player and team 1 the opponent in every
    /// team-indexed lookup.
    /// </summary>
    public const int EnemyTeamNumber = (MyTeamNumber + 1) % TeamsCount;
    public const int DefaultCamera = 0;
    public GameObject m_OneCloud;
    /// <summary>
    /// While set, Update skips the whole GameMode switch until the BattleManager reports it is
    /// ready for reset, then clears it.
    /// </summary>
    private bool m_SuperAttackPerformance;
    /// <summary>
    /// Respawn sets per team. GetTeamRespawns picks this array for team 0 and the enemy array for
    /// any other team number.
    /// </summary>
    public TeamRespawnLocation[] m_MyTeamRespawns;
    public TeamRespawnLocation[] m_EnemyTeamRespawns;
    /// <summary>
    /// Index of the active respawn set per team. Only ChangeSpawnLocations changes it, and every
    /// team slot and transform getter reads through it.
    /// </summary>
    private int[] m_TeamRespawnNum = new int[TeamsCount];
    protected BattleManager m_BattleManager;
    private WorldController m_WorldController;
    private ArenaManager m_ArenaManager;
    private EventManager m_EventManager;
    private SocialManager m_SocialManager;
    private GameEventsManager m_GameEventsManager;
    private AnalyticsEvents m_Analytics;
    private ServicesManager m_ServicesManager;
    private DeltaSaver m_DeltaSaver;
    private Loader m_Loader;
    private GUIMan m_GUIManager;

    /// <summary>
    /// Assigned only in OnListsLoaded, so GetGameManager returns null until the first data-list
    /// load has finished.
    /// </summary>
    private static GameManager m_Instance;
    private PlayerInfo m_PlayerInfo;
    private GameMode _GameMode = GameMode.WaitingForActionsFromPlayer;

    private const int LaunchCamera = 2;
    private const int WalkingCamera = 3;
    public const int FarViewCamera = 6;
    public const int AppearCamera = 7;
    public const int Appear2Camera = 8;
    public const int DisappearCamera = 9;
    public const int IdleCamera = 10;
    public const int ShowPlanetsCamera = 11;
    public const int PvPCamera = 5;
    /// <summary>
    /// -1 means no mount is active, so the next ChangeCamera call with a valid index reparents.
    /// </summary>
    private int m_ActiveCamera = -1; //Active Camera
    private bool m_ChangingCamera;
    /// <summary>
    /// Blend speed used by UpdateCamera. It grows on every frame of a blend and goes back to
    /// DefaultChangeCameraSpeed when the blend ends.
    /// </summary>
    private float m_ChangeSpeedCamera = 1f;//default speed change
    private const float DefaultChangeCameraSpeed = 1f;
    public int m_DungeonWave;
    /// <summary>
    /// Resources gathered in the current match. StartBattle clears it, and MonsterWasKilled adds
    /// magic to it during practice.
    /// </summary>
    private BasicParams.Price m_MatchLoot;
    /// <summary>
    /// Per-slot experience waiting to be shown. MonstersManager.ShareExpAmongMonsters fills it, and
    /// ShowDroppedExperience zeroes it slot by slot.
    /// </summary>
    private int[] m_ExperienceAfterIdleBattle = new int[5];
    /// <summary>
    /// Scratch array for the arena opponent. MakeRandomEnemy fills it, places it and then nulls
    /// every entry.
    /// </summary>
    private MyMonster[] m_PracticeArmy = new MyMonster[5];

    public GameMode m_GameMode
    {
        get
        {
            return _GameMode;
        }
        // The event manager is notified only on a real change, so assigning the current mode again
        // fires nothing.
        protected set
        {
            if (_GameMode != value)
            {
                _GameMode = value;
                m_EventManager.OnGameModeChange(_GameMode);
            }
        }
    }

    /// <summary>
    /// Public route to the protected setter, so outside callers also raise the mode-change event.
    /// </summary>
    public void SetGameMode(GameMode mode)
    {
        m_GameMode = mode;
    }

#region Splash

    /// <summary>
    /// main selects the main picture, otherwise the travel picture used while changing planets.
    /// With no splash assigned nothing happens.
    /// </summary>
    public void ShowSplash(bool main)
    {
        if (m_Splash != null)
        {
            if (main)
            {
                m_Splash.ShowMainPicture();
            }
            else
            {
                m_Splash.ShowTravelPicture();
            }
        }
    }

    public void HideSplash()
    {
        if (m_Splash != null)
        {
            m_Splash.Hide();
        }
    }
#endregion

    /// <summary>
    /// Enemy respawns are rotated before any UpdateLocations call runs. Each side is then updated
    /// with the planet center, the radius and the position of the other side's first respawn.
    /// </summary>
    public void UpdateRespawns(Vector3 planetCenter, float radius)
    {
        Vector3 myRespawnTransform = m_MyTeamRespawns[0].m_Transform.position;
        for (int index = 0; index < m_EnemyTeamRespawns.Length; index++)
        {
            Transform trObj = m_EnemyTeamRespawns[index].m_Transform;
            // The look vector is projected with the respawn's own up and passed to LookAt with
            // that same up. The respawn turns toward the player's first respawn while keeping its
            // up as reference.
            Vector3 look = myRespawnTransform - trObj.position;
            look = PrefabManager.GetLookVectorProjection(look, trObj.up);

            trObj.LookAt(trObj.position + look, trObj.up);
        }

        for (int index = 0; index < m_MyTeamRespawns.Length; index++)
        {
            m_MyTeamRespawns[index].UpdateLocations(planetCenter, radius, m_EnemyTeamRespawns[0].m_Transform.position + Vector3.zero);
        }

        for (int index = 0; index < m_EnemyTeamRespawns.Length; index++)
        {
            m_EnemyTeamRespawns[index].UpdateLocations(planetCenter, radius, m_MyTeamRespawns[0].m_Transform.position + Vector3.zero);
        }

    }

    /// <summary>
    /// Team 0 selects the player's respawns. 1 or any other number selects the enemy respawns.
    /// </summary>
    private TeamRespawnLocation[] GetTeamRespawns(int team)
    {
        return team == 0 ? m_MyTeamRespawns : m_EnemyTeamRespawns;
    }

    /// <summary>
    /// Returns the respawn set the team currently uses, as chosen by ChangeSpawnLocations. The
    /// index starts at 0 for both teams.
    /// </summary>
    public TeamRespawnLocation GetTeamRespawn(int team)
    {
        return GetTeamRespawns(team)[m_TeamRespawnNum[team]];
    }

    public Transform GetTeamTransform(int team)
    {
        return GetTeamRespawns(team)[m_TeamRespawnNum[team]].m_Transform;
    }

    public Transform[] GetTeamSlotsTransform(int team)
    {
        return GetTeamRespawns(team)[m_TeamRespawnNum[team]].m_MobsRespawn;
    }

    /// <summary>
    /// slot indexes the m_MobsRespawn transforms of the active respawn set, so it must be below
    /// GetTeamSlotsCount(team).
    /// </summary>
    public Transform GetTeamSlotTransform(int team, int slot)
    {
        return GetTeamSlotsTransform(team)[slot];
    }

    public int GetLineNumberForSlot(int team, int slot)
    {
        return GetTeamRespawns(team)[m_TeamRespawnNum[team]].GetLineBySlot(slot);
    }

    public int GetTeamSlotsCount(int team)
    {
        return GetTeamSlotsTransform(team).Length;
    }

    /// <summary>
    /// Selecting the current index does nothing. An index at or past the array length is logged and
    /// the previous set stays. For example, with three enemy respawns, locationNum 3 logs an error
    /// and keeps the old set.
    /// </summary>
    private void ChangeSpawnLocations(int team, int locationNum)
    {
        if(m_TeamRespawnNum[team] != locationNum)
        {
            TeamRespawnLocation[] respawns = GetTeamRespawns(team);
            if (locationNum < respawns.Length)
            {
                m_TeamRespawnNum[team] = locationNum;
            }
            else
            {
                Debug.LogError("Bad spawn Location: " + locationNum + " > " + respawns.Length + " team = " + team);
            }
        }
    }

    /// <summary>
    /// True for Preparations (0) and Practice (1), the two lowest GameMode values.
    /// </summary>
    public bool IsIdleMode()
    {
        return m_GameMode <= GameMode.Practice ;
    }
    
    public BattleManager GetBattleManager()
    {
        return m_BattleManager;
    }
    
    #region PracticeBattleLogics

    public List<MonsterOnTheField> GetMyTeamMonsters()
    {
        return m_BattleManager.GetMyTeamMonsters();
    }

    public List<MonsterOnTheField> GetMyEnemyTeamMonsters()
    {
        return m_BattleManager.GetMyEnemyTeamMonsters();
    }

    #endregion
    
    #region MyBattle

    /// <summary>
    /// Only boss fights and arena battles can be abandoned. GiveUp then ends the match as a win for
    /// team 1.
    /// </summary>
    public bool CanGiveUp()
    {
        return m_GameMode == GameMode.BossFight || m_GameMode == GameMode.ArenaBattle;
    }

    public void GiveUp()
    {
        if(CanGiveUp())
        {
            // Settles the match as a loss through the usual end-of-match path, with gaveUp passed
            // on to the events.
            MatchIsOver(EnemyTeamNumber, true);
        }
    }

    #endregion
    
    #region Universal

    /// <summary>
    /// Deletes the saved profile and quits. At the next launch LoadProgress finds no save data and
    /// makes a new profile.
    /// </summary>
    public void ResetProfile()
    {
        GameSaver.ClearSave();
        Exit();
    }

    public static void Exit()
    {
        Application.Quit();
    }

    public EventManager GetEventManager()
    {
        return m_EventManager;
    }
    
    public DeltaSaver GetDeltaSaver()
    {
        return m_DeltaSaver;
    }
    
    public ServicesManager GetServicesManager()
    {
        return m_ServicesManager;
    }

    public GameEventsManager GetGameEventsManager()
    {
        return m_GameEventsManager;
    }

    public static GameManager GetGameManager()
    {
        return m_Instance;
    }

    public SocialManager GetSocialManager()
    {
        return m_SocialManager;
    }

    public GUIMan GetGUIMan()
    {
        return m_GUIManager;
    }

    public Loader GetLoader()
    {
        return m_Loader;
    }

    public PlayerInfo GetPlayerInfo()
    {
        return m_PlayerInfo;
    }
    
    /// <summary>
    /// Called only from OnListsLoaded, right after m_Instance is set. LoadEverything starts the
    /// additive GUI scene load, which begins the GUI, prefab and world chain.
    /// </summary>
    protected virtual void InitGame()
    {
        LoadEverything();
        RenderSettings.fog = true;
    }

    /// <summary>
    /// The full profile is saved only when PlayerInfo allows it. The delta saver writes its deltas
    /// whenever a player exists.
    /// </summary>
    public void SaveProgress()
    {
        if (m_PlayerInfo != null)
        {
            if (m_PlayerInfo.CanSaveProgress())
            {
                ISavable saveData = m_PlayerInfo.GetSaveData();
                GameSaver.SaveProgress(saveData);
            }
            if (m_DeltaSaver != null)
            {
                m_DeltaSaver.SaveDeltas();
            }
        }
    }
    
    /// <summary>
    /// Defers the world skin and position update until the prefab buffer has loaded.
    /// </summary>
    public void UpdateWorldSkin()
    {
        PrefabManager.WaitForBufferToLoad(m_WorldController.UpdateWorldSkinAndPos);
    }
    
    public bool IsCameraChanging()
    {
        return m_ChangingCamera;
    }

    /// <summary>
    /// animated is inverted into the instantly flag, so the default call snaps the camera onto the
    /// launch mount.
    /// </summary>
    public void SetLaunchCamera(bool animated = false)
    {
        ChangeCamera(LaunchCamera, !animated);
    }
        
        
    /// <summary>
    /// Hides or shows the planet and the player's current respawn set together.
    /// </summary>
    public void SetGameVisible(bool visible)
    {
        m_PlanetLocation.gameObject.SetActive(visible);
        GetTeamTransform(MyTeamNumber).gameObject.SetActive(visible);
    }
    
    private void SetWalkingCamera()
    {
        ChangeCamera(WalkingCamera, false);
    }
        
    /// <summary>
    /// Resets both teams to respawn set 0 and starts a blend to the idle camera mount.
    /// </summary>
    public void SetDefaultCameraAndLaunchPoint()
    {
        ChangeSpawnLocations(MyTeamNumber, 0);
        ChangeSpawnLocations(EnemyTeamNumber, 0);
        ChangeCamera(IdleCamera, false);
    }
    
    /// <summary>
    /// ChangeCamera resets the blend speed to the default for a new mount, so halving it afterwards
    /// starts the world transition at half speed. If the mount is already active, only the speed
    /// changes.
    /// </summary>
    public void ChangeCameraForWorld(int cameraNum, bool instantly = false)
    {
        ChangeCamera(cameraNum, instantly);
        m_ChangeSpeedCamera = DefaultChangeCameraSpeed / 2;
    }
    
    /// <summary>
    /// Unparents the camera and forgets the active mount. This stops UpdateCamera blending and lets
    /// any later ChangeCamera reattach.
    /// </summary>
    public void DetachCamera()
    {
        CameraTracker.m_CameraTrm.parent = null;
        m_ActiveCamera = -1;
        m_ChangingCamera = false;
    }
        
    /// <summary>
    /// Setting the parent keeps the camera's world pose, so its local offset from the new mount is
    /// what UpdateCamera then blends to zero. instantly skips the blend, zeroes the offset at once
    /// and refreshes fog.
    /// </summary>
    private void ChangeCamera(int cameraNum, bool instantly = false)
    {
        
        if (cameraNum != m_ActiveCamera)
        {
            if(cameraNum < m_Cameras.Length)
            {
                m_ActiveCamera = cameraNum;
                CameraTracker.m_CameraTrm.parent = m_Cameras[m_ActiveCamera];
                if (instantly)
                {
                    m_ChangingCamera = false;
                    CameraTracker.m_CameraTrm.localPosition = Vector3.zero;
                    CameraTracker.m_CameraTrm.localRotation = Quaternion.identity;
                    UpdateFog();
                }
                else
                {
                    m_ChangeSpeedCamera = DefaultChangeCameraSpeed;
                    m_ChangingCamera = true;
                }
            }
            else
            {
                Debug.LogError("Bad Camera: " + cameraNum + " > " + m_Cameras.Length);
            }
        }
    }
    
    /// <summary>
    /// Each frame interpolates by t = delta * speed and raises speed by t / 2, so the blend
    /// accelerates. At 30 fps with speed 1, t is about 0.033 and speed becomes about 1.017. The
    /// blend ends and snaps once the squared local distance and the squared Euler angles are both
    /// below 0.1.
    /// </summary>
    private void UpdateCamera()
    {
        if (m_ChangingCamera)
        {
            // m_LastDeltaTime is already capped in Update, so a long frame advances the blend no
            // more than a capped frame would.
            float changeSpeed = m_LastDeltaTime * m_ChangeSpeedCamera;
            m_ChangeSpeedCamera += changeSpeed / 2;
            CameraTracker.m_CameraTrm.localPosition = Vector3.Lerp(CameraTracker.m_CameraTrm.localPosition, Vector3.zero, changeSpeed);
            CameraTracker.m_CameraTrm.localRotation = Quaternion.Lerp(CameraTracker.m_CameraTrm.localRotation, Quaternion.identity, changeSpeed);
            
            float distance = CameraTracker.m_CameraTrm.localPosition.sqrMagnitude;
            float angle = CameraTracker.m_CameraTrm.localRotation.eulerAngles.sqrMagnitude;
            if (distance < 0.1f && angle < 0.1f)
            {
                m_ChangeSpeedCamera = DefaultChangeCameraSpeed;
                m_ChangingCamera = false;
                CameraTracker.m_CameraTrm.localPosition = Vector3.zero;
                CameraTracker.m_CameraTrm.localRotation = Quaternion.identity;
            }
            // Fog is recomputed on every blending frame, since its distances depend on where the
            // camera is.
            UpdateFog();
        }
    }
    
    #endregion
    #region DungeonCalculations
    /// <summary>
    /// The dungeon level of the current run. ReplayBoss and NextBoss read it after the run has
    /// ended.
    /// </summary>
    public DungeonsManager.DungeonLevel m_LaunchingLevel { get; private set; }

    /// <summary>
    /// Starts a run at wave 1 in PrepareForDungeon. Update then waits for the battle manager,
    /// clears the enemy team, revives the player team and walks to the dungeon.
    /// </summary>
    private void LoadDungeon(DungeonsManager.DungeonLevel level)
    {
        m_LaunchingLevel = level;
        m_DungeonWave = 1;
        m_GameMode = GameMode.PrepareForDungeon;
        m_Timer = 1f;
        m_EventManager.OnDungeonEnter(m_LaunchingLevel, m_PlayerInfo);
        
        SaveGameProgressWithDelay();
    }

    public void PlaceEnemyWave(DungeonsManager.DungeonWave wave)
    {
        m_BattleManager.PlaceEnemyWave(wave);
    }

    private void StartDungeon()
    {
        StartTheNextWave();
    }

    private void MatchIsAboutToStart()
    {
        m_BattleManager.MatchIsAboutToStart();
    }

    /// <summary>
    /// Waves are numbered from 1 and stored from index 0, hence m_DungeonWave - 1. Pre-wave talks
    /// play only while the count from GetDungeonCompeletionTime for this level is below 1.
    /// </summary>
    private void StartTheNextWave()
    {
        ChangeCamera(m_LaunchingLevel.GetCameraNumber(m_DungeonWave), false);
        ChangeSpawnLocations(EnemyTeamNumber, m_LaunchingLevel.GetEnemyRespawn(m_DungeonWave));
        DungeonsManager.DungeonWave wave = m_LaunchingLevel.m_DungeonWaves[m_DungeonWave - 1];
        int storyCompletedNumber = m_PlayerInfo.GetGlobalStatistics().GetDungeonCompeletionTime(m_LaunchingLevel);
        
        // The wave is placed and the match prepared before any talks, so the enemies are already
        // on the field while the messages show.
        PlaceEnemyWave(wave);
        MatchIsAboutToStart();
        if (storyCompletedNumber < 1 && wave.m_Params.m_TalksBefore != null && wave.m_Params.m_TalksBefore.Count > 0)
        {
            StartCoroutine(ShowMessagesAndPerformAction(wave.m_Params.m_TalksBefore, ChangeMoveToStartTheNextWave));
        }
        else
        {
            ChangeMoveToStartTheNextWave();
        }
    }

    /// <summary>
    /// Advances the wave counter and heals the player's monsters. m_Timer is not set here, so the
    /// PrepareForTheNextWave countdown continues from the value left by the previous state.
    /// </summary>
    private void PrepareTheNextWave()
    {
        m_DungeonWave++;
        m_GameMode = GameMode.PrepareForTheNextWave;
        m_BattleManager.HealMyMonstersAfterWave();
    }

    /// <summary>
    /// Enters PreparingForBoss, which Update turns into BossFight once m_Timer runs out.
    /// Non-tutorial levels also show the stage name with the wave number.
    /// </summary>
    private void ChangeMoveToStartTheNextWave()
    {
        StartBattle(GameMode.PreparingForBoss);
        if (!m_LaunchingLevel.IsTutorial())
        {
            m_GUIManager.ShowStageName(m_LaunchingLevel, m_DungeonWave);
        }
    }
    
    /// <summary>
    /// Sets TalkingAtBoss, in which the Update switch does nothing. It then waits twice on a cached
    /// PrefabManager wait, plays the talks to completion and runs the callback if one was given.
    /// </summary>
    public IEnumerator ShowMessagesAndPerformAction(List<DungeonsManager.Talk> talks, UnityAction callback)
    {
        m_GameMode = GameMode.TalkingAtBoss;
        yield return PrefabManager.Coroutine_WaitForSeconds1;
        yield return PrefabManager.Coroutine_WaitForSeconds1;
        yield return StartCoroutine(Tutorial.ShowVikyMessages(m_GUIManager, talks));
        if (callback != null)
        {
            callback();
        }
    }
    #endregion
    #region Launchers
    #region MyBattle

    /// <summary>
    /// True for every mode below PreparingForBoss (9). This includes Tutorial and
    /// WaitingForActionsFromPlayer but no boss or arena state.
    /// </summary>
    public static bool CanStartNewDungeon(GameMode mode)
    {
        return mode < GameMode.PreparingForBoss;
    }

    /// <summary>
    /// Requires the player to be ready for level up. It then launches the level returned for the
    /// player's level through the usual dungeon checks.
    /// </summary>
    public IxvotraErrors TryToChallengeEvee()
    {
        if (!m_PlayerInfo.IsReadyForLevelUp())
        {
            return IxvotraErrors.NotEnoughExperience;
        }
        DungeonsManager.DungeonLevel evee = DungeonsManager.GetEveeByPlayerLevel(m_PlayerInfo.m_PlayerLevel);
        return TryToLaunchDungeon(evee);
    }

    public IxvotraErrors TryToLaunchStoryBattle()
    {
        return TryToLaunchDungeon(m_PlayerInfo.GetCurrentLevel());
    }
        
    /// <summary>
    /// Checks run in order: mode, null level, then the energy price through TryToTakeResources. Any
    /// error returns before LoadDungeon runs.
    /// </summary>
    public IxvotraErrors TryToLaunchDungeon(DungeonsManager.DungeonLevel level)
    {
        if (!CanStartNewDungeon(m_GameMode))
        {
            Debug.LogError("Wrong Mode: " + m_GameMode);
            return IxvotraErrors.CantLaunchLevelInThisMode;
        }
        if(level == null)
        {
            return IxvotraErrors.NoSuchLevel;
        }
        if(level.m_EnergyPrice != null)
        {
            IxvotraErrors error = m_PlayerInfo.TryToTakeResources(level.m_EnergyPrice);
            if(error != IxvotraErrors.NoError)
            {
                return error;
            }
        }
        LoadDungeon(level);
        return IxvotraErrors.NoError;
    }

    public void CancelArena()
    {
        m_ArenaManager.CancelArena();
    }

    /// <summary>
    /// Arena resources are only checked here; StartArenaBattle takes them. The resource error is
    /// returned before the mode and connectivity checks run.
    /// </summary>
    public IxvotraErrors TryToStartArena()
    {
        if (!m_PlayerInfo.IsResourcesEnoughForArena())
        {
            return IxvotraErrors.NotEnoughArenaEnergy;
        }
        //if we stay in arena and push the button
        if (!CanStartNewDungeon(m_GameMode))
        {
            Debug.LogError("Wrong Mode: " + m_GameMode);
            return IxvotraErrors.CantLaunchLevelInThisMode;
        }
        // NotReachable is Unity's report of no network route, so the arena search is not started
        // offline.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Error. Check internet connection!");
            return IxvotraErrors.ConnectionError;
        }
        m_ArenaManager.StartArenaSearch();
        return IxvotraErrors.NoError;
    }

    /// <summary>
    /// Takes the arena resources, switches to the PvP mount and enters PrepareForArena. The
    /// 3-second timer set here is used by WaitingForArenaBattle once the opponent is placed.
    /// </summary>
    public void StartArenaBattle()
    {
        m_BattleManager.PreBattlePreparations();
        m_PlayerInfo.TakeResourcesForArena();
        m_BattleManager.TurnHeroesToLookNormal();
        ChangeCamera(PvPCamera, false);
        m_Timer = 3;
        m_GameMode = GameMode.PrepareForArena;
        m_EventManager.OnArenaEnter(m_PlayerInfo);
    }

    /// <summary>
    /// With a save, a player who finished the tutorial but has no stored login is registered, and
    /// any other player has the account checked with the profile's context. Without a save a new
    /// profile is made.
    /// </summary>
    public void LoadProgress()
    {
        SaveData saveData = GameSaver.LoadProgress();
        if (saveData != null)
        {
            m_PlayerInfo.SetData(saveData);
            if(!m_PlayerInfo.DoINeedTutorial() && string.IsNullOrEmpty(PlayerPrefsHelper.GetLogin()))
            {
                Debug.LogWarning("Completed tutorial, but not registered");
                m_ServicesManager.GetHM().Registration();
            }
            else
            {
                m_ServicesManager.GetHM().CheckAcc(m_PlayerInfo.GetContext());
            }
        }
        else
        {
            m_PlayerInfo.MakeNewProfile();
        }
    }
    #endregion
    #region Progress

    /// <summary>
    /// Shows the main splash from the first frame. StartTheGame hides it once the world and player
    /// are ready.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        ShowSplash(true);
        m_MatchLoot = new BasicParams.Price();
    }

    private void Start()
    {
        StartCoroutine(InitWithSmallDelay());
    }

    private void OnFireBaseInited()
    {
    }

    /// <summary>
    /// Reads the query string of the link; a malformed non-empty url makes the Uri constructor
    /// throw. Only the invitation type is handled, and only for a player with no stored login. A
    /// stored inviter is never replaced.
    /// </summary>
    private void OnDynamicLinkReceived(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError("OnDynamicLinkReceived: incorrect url");
            return;
        }

        var parsedUrl = new Uri(url);
        var components = HttpUtility.ParseQueryString(parsedUrl.Query);
        string type = components.Get("dlinktype");
        if (!string.IsNullOrEmpty(type))
        {
            switch (type)
            {
                case "invitation":
                {
                    if (PlayerPrefsHelper.HasLogin())
                    {
                        return;
                    }
                    string sender = components.Get("sender");
                    if (!string.IsNullOrEmpty(sender) && !PlayerPrefsHelper.HasInviter())
                    {
                        PlayerPrefsHelper.SetInviter(sender);
                    }

                    break;
                }
            }
            
        }
    }

    /// <summary>
    /// The authorization callback is set before InitializeTeldeTor, so any authorization reported
    /// from then on reaches TeldeTorPlayerAuthorized.
    /// </summary>
    private void PrepareTeldeTor()
    {
        TeldeTorBase.m_OnPlayerAuthorized = TeldeTorPlayerAuthorized;
        TeldeTorBase.InitializeTeldeTor();
    }

    /// <summary>
    /// Copies the string values into an object dictionary for the analytics identity call. It then
    /// stores the email when present, marks the email network as connected and fires the connected
    /// event.
    /// </summary>
    private void TeldeTorPlayerAuthorized(Dictionary<string, string> dict)
    {
        var newDict = new Dictionary<string, object>();
        foreach (var kvp in dict)
        {
            newDict.Add(kvp.Key, kvp.Value);
        }
        AnalyticsEvents.m_Instance.IdentityPlayer(PlayerPrefsHelper.GetLogin(), newDict);
        if (dict.ContainsKey("email"))
        {
            PlayerPrefsHelper.SetTeldetorEmail(dict["email"]);
        }
        PlayerPrefsHelper.SetSocialConnected(BasicParams.SocialNetwork.email, true);
        m_EventManager.OnTeldeTorConnected(m_PlayerInfo);
    }

    /// <summary>
    /// Boot starts here after a cached short wait and an end-of-frame wait. PreparePrefabBuffer is
    /// given PrepareTheGame as its callback. The rest of this method sets the frame rate and
    /// initializes the FBManager and GameCenter services.
    /// </summary>
    private IEnumerator InitWithSmallDelay()
    {
        yield return PrefabManager.Coroutine_WaitForSeconds01;
        yield return PrefabManager.m_WaitForEndOfFrame;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        List<float> hackForAOT = new List<float>();
        hackForAOT.Add(0);

        PrepareTeldeTor();
        PrefabManager.PreparePrefabBuffer(PrepareTheGame);
        
        Application.targetFrameRate = GameManager.FrameRate;
        FBManager.Instance.Init((successInit) =>
        {
        });
        GameCenter.Instance.Init();
        
        // Signs in only when the sign-in was shown before and succeeded.
        if(GameCenter.Instance.WasShown() && GameCenter.Instance.WasShownWithSuccess())
        {
            GameCenter.Instance.SignIn();
        }
    }

    /// <summary>
    /// Creates the managers that share the event manager and registers every listener before
    /// FireBaseManager init and the Loader run. Callbacks from those two then find their listeners
    /// in place, and OnListsLoaded continues the boot.
    /// </summary>
    private void PrepareTheGame()
    {
        m_EventManager = new TeldeTorEventsManager();
        m_ServicesManager = new ServicesManager(this, m_EventManager);
        m_SocialManager = new SocialManager(m_EventManager, m_ServicesManager);
        m_DeltaSaver = new DeltaSaver(m_EventManager);

        m_GameEventsManager = new GameEventsManager();

        // Covers both orders: if Firebase is already initialized the handler runs now, otherwise
        // it runs when the event fires.
        if(FireBaseManager.Instance.IsInitialized())
        {
            OnFireBaseInited();
        }
        else
        {
            m_EventManager.AddFirebaseInitializedListener(OnFireBaseInited);
        }
        
        m_EventManager.AddDynamicLinkReceivedListener(OnDynamicLinkReceived);
        
        m_EventManager.AddListsLoadedListener(OnListsLoaded);
        m_EventManager.AddListLoadedListener(OnListLoaded);
        m_EventManager.AddPlayerGameEventsChangedListener(OnGameEventsChanged);
        
        SubscribeForEvents();
        SubscribeForLeaderboards();
        
        FireBaseManager.Instance.Init(m_EventManager);

        m_Loader = new Loader(m_EventManager);
        StartCoroutine(m_Loader.LoadAll());

        m_ArenaManager = new ArenaManager(this);
    }

    /// <summary>
    /// Game event changes only schedule a save one second later through m_SaveInTime.
    /// </summary>
    private void OnGameEventsChanged(PlayerInfo arg0)
    {
        m_SaveInTime = 1;
    }

    #endregion

    #region LogicMethods

    /// <summary>
    /// The result depends on the current m_GameMode. Practice gives the Idle kill mode, and every
    /// other mode gives Default.
    /// </summary>
    private MonstersManager.KillMode GetKillMode(GameMode mode)
    {
        switch(m_GameMode)
        {
            case GameMode.Practice:
                return MonstersManager.KillMode.Idle;
            case GameMode.BossFight:
                return MonstersManager.KillMode.Default;
            default:
                return MonstersManager.KillMode.Default;
        }
    }

    /// <summary>
    /// Only enemy kills during Practice award magic. The amount goes both to the player and to the
    /// match loot.
    /// </summary>
    private void MonsterWasKilled(MonsterOnTheField mf)
    {
        if (m_PlayerInfo != null)
        {
            if (mf.m_TeamNumber == EnemyTeamNumber)
            {
                if(m_PlayerInfo != null && m_GameMode == GameMode.Practice)
                {
                    int magic = MonstersManager.GetMagicForMonster(mf.m_MyMonster, GetKillMode(m_GameMode));
                    if(magic > 0)
                    {
                        m_PlayerInfo.AddMagic(magic);
                        m_MatchLoot.AddResourses(PlayerInfo.ResourceType.Magic, magic);
                    }
                }
            }
        }
    }

    private void OnGameReady()
    {
    }

    private void OnApplicationQuit()
    {
        Chat.GetInstance().Close(true);
    }

    /// <summary>
    /// On pause, the UTC time and the last real time are recorded, notifications are prepared and
    /// chat is closed. On resume, timers are shifted by the part of the pause the real-time clock
    /// did not count. Example: 300 s of UTC time against 5 s of realtimeSinceStartup shifts timers
    /// by 295 s.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        if (m_Analytics != null)
        {
            m_Analytics.OnApplicationPaused(paused);
        }

        if (paused)
        {
            m_Paused = true;
            m_PauseTime = DateTime.UtcNow;
            m_PauseRealTime = m_LastRealTime;
            IxvotraNotifications.PrepareNotifications(this);
            Chat.GetInstance().Close(true);
        }
        else
        {
            IxvotraNotifications.CancelAllLocalNotifications();
            // Chat and FBManager are initialized again on every resume, even when no pause was
            // recorded.
            InitChat();
            FBManager.Instance.Init();
            if (m_Paused)
            {
                m_Paused = false;
                DateTime now = DateTime.UtcNow;
                float allPause = (float)(now - m_PauseTime).TotalSeconds;
                float realPause = UnityEngine.Time.realtimeSinceStartup - m_PauseRealTime;
                if (m_PlayerInfo != null)
                {
                    m_PlayerInfo.ChangeTimersBecauseOfPause(allPause - realPause);
                }
            }

            
        }
    }
#endregion

    public void OnAction(string identifier)
    {
        Debug.Log("Got action " + identifier);
    }

    /// <summary>
    /// A reloaded events list makes an existing player recheck its events.
    /// </summary>
    private void OnListLoaded(Loader.ListType t, object o)
    {
        switch (t)
        {
            case Loader.ListType.Events:
                if (m_PlayerInfo != null)
                {
                    m_PlayerInfo.CheckEvents();
                }
                break;
        }
    }

    /// <summary>
    /// The m_Instance check makes analytics creation and InitGame run once; later calls only
    /// reapply the lists. Parse order matters: basic params come before grades, grades are
    /// registered before MonstersManager reads them back, and grades come before monsters.
    /// </summary>
    private void OnListsLoaded()
    {
        if (m_Instance == null)
        {
            m_Analytics = new AnalyticsEvents(m_EventManager);

            if(PlayerPrefsHelper.HasLogin())
            {
                StartCoroutine(IdentityPlayer());
            }
        }
        
        // This direct cast throws if the list has another type, whereas the as casts below pass
        // null to their consumers instead.
        m_GameEventsManager.LoadEvents((List<GameEventInfo>)m_Loader.GetList(Loader.ListType.Events));
        
        BasicParams.InitParams(m_Loader.GetList(Loader.ListType.Basic) as BasicParamsMeta);
        MonstersManager.PrepareAttackLogics(m_Loader.GetList(Loader.ListType.AttackLogics) as Dictionary<string, AttackLogic>);
        BasicParams.AddGradesInfo(m_Loader.GetList(Loader.ListType.Grades) as GradesMeta);
        MonstersManager.PrepareGrades(BasicParams.GetGradesInfo());
        MonstersManager.PrepareMonsters(m_Loader.GetList(Loader.ListType.Monsters) as List<MonsterMeta>);
        LocalizeHelper.Prepare(m_EventManager, m_Loader.GetList(Loader.ListType.Local) as Dictionary<string, string>);
        DungeonsManager.PrepareDungeons(m_Loader.GetList(Loader.ListType.Dungeons) as DungeonsManager.DungeonsMeta);
        QuestsManager.PrepareQuests(m_EventManager, m_Loader.GetList(Loader.ListType.Quests) as Dictionary<string, Dictionary<int, QuestsManager.QuestBase>>);
        ShopParameters.InitShop(m_EventManager, m_Loader.GetList(Loader.ListType.Shop) as ShopMeta);
        if (m_Instance == null)
        {
            m_Instance = this;
            InitGame();//loads new scene
        }
    }
    
    /// <summary>
    /// Called when the dropping-item state ends for a player without m_Tutorial. It enters
    /// Preparations with a 3-second timer, switches to the walking camera and starts the world
    /// walking.
    /// </summary>
    private void WaitforTheNextWave()
    {
        m_Timer = 3;
        m_GameMode = GameMode.Preparations;
        SetWalkingCamera();
        m_WorldController.StartWalking();
    }

    /// <summary>
    /// Always false, so this check never zeroes defeat experience in MatchIsOverPrivate.
    /// </summary>
    public static bool IsItAFightWithEvee(DungeonsManager.DungeonLevel level)
    {
        return false;
    }
    
    /// <summary>
    /// Counts as fighting: Practice, PreparingForBoss through BossFight (9 to 11), TestMode and
    /// ArenaBattle. ChangeSpeed applies a new speed at once only in these modes.
    /// </summary>
    public bool IsFighting()
    {
        return m_GameMode == GameMode.Practice
               || (m_GameMode >= GameMode.PreparingForBoss 
                   && m_GameMode <= GameMode.BossFight)
               || m_GameMode == GameMode.TestMode
               || m_GameMode == GameMode.ArenaBattle;
    }

    /// <summary>
    /// Boss modes 9 to 11 plus PrepareForTheNextWave, so the gap between waves still counts as a
    /// boss fight.
    /// </summary>
    public bool IsFightingBoss()
    {
        return (m_GameMode >= GameMode.PreparingForBoss && m_GameMode <= GameMode.BossFight)
            || (m_GameMode == GameMode.PrepareForTheNextWave);
    }

    /// <summary>
    /// List index i lines up with slot i of m_ExperienceAfterIdleBattle. Each shown amount is
    /// zeroed, so it appears only once.
    /// </summary>
    private void ShowDroppedExperience()
    {
        List<MonsterOnTheField> myTeam = m_BattleManager.GetMyTeamMonsters();
        for(int i = 0; i < myTeam.Count; i++)
        {
            if(myTeam[i] != null && m_ExperienceAfterIdleBattle[i] != 0)
            {
                myTeam[i].ShowExpText(m_ExperienceAfterIdleBattle[i]);
                m_ExperienceAfterIdleBattle[i] = 0;
            }
        }
    }

    /// <summary>
    /// Two cases are handled first. A boss victory whose wave has after-talks, while the completion
    /// count is below 1, plays them and returns. Arena matches are settled here and never reach
    /// MatchIsOverPrivate. Every other result, including any call with no player, goes to
    /// MatchIsOverPrivate.
    /// </summary>
    public void MatchIsOver(int teamWon, bool gaveUp)
    {
        if (m_PlayerInfo != null)
        {
            WinMatchOver.MatchResult matchResult = teamWon == MyTeamNumber ? WinMatchOver.MatchResult.Victory : WinMatchOver.MatchResult.Defeat;
            if (m_GameMode == GameMode.BossFight)
            {
                m_IdleMatchesStreakCount = 0;
                if (matchResult == WinMatchOver.MatchResult.Victory)
                {
                    // As before the wave, the after-talks play only while the completion count is
                    // below 1, and only those of the wave just won.
                    DungeonsManager.DungeonWave wave = m_LaunchingLevel.m_DungeonWaves[m_DungeonWave - 1];
                    int storyCompletedNumber = m_PlayerInfo.GetGlobalStatistics().GetDungeonCompeletionTime(m_LaunchingLevel);
                    if (storyCompletedNumber < 1 && wave.m_Params.m_TalksAfter != null && wave.m_Params.m_TalksAfter.Count > 0)
                    {
                        StartCoroutine(ShowPhrasesAfterBeforeMatchOver(wave.m_Params.m_TalksAfter, teamWon));
                        return;
                    }
                }
            }
            else if (m_GameMode == GameMode.ArenaBattle)
            {
                // New rating = current rating + the win or lose constant, floored at 0. For a
                // rating of 10 and a lose constant of -15, the sum -5 is stored as 0.
                int ratingChange = m_PlayerInfo.GetResources(PlayerInfo.ResourceType.ArenaRating) + 
                    (matchResult == WinMatchOver.MatchResult.Victory ? 
                        BasicParams.m_GameConstants.m_ArenaWinRating : 
                        BasicParams.m_GameConstants.m_ArenaLoseRating);
                if(ratingChange < 0)
                {
                    ratingChange = 0;
                }
                m_PlayerInfo.SetResources(PlayerInfo.ResourceType.ArenaRating, ratingChange);
                    
                TeldeTor.TeldeTor.ReportLeaderboards("Arena", ratingChange);
                SetTimeScale(1);
                // The arena ends in WaitingForActionsFromPlayer at normal time scale, after the
                // new rating is reported to the Arena leaderboard.
                m_GameMode = GameMode.WaitingForActionsFromPlayer;
                DungeonsManager.DungeonLevel.LevelDrop drop = DungeonsManager.DungeonLevel.m_LevelDrop.MakeDropForArena(matchResult);
                m_PlayerInfo.AddDropFromLevel(drop);
                m_GUIManager.ShowArenaOver(matchResult, drop);
                m_EventManager.OnArenaOver(teamWon, m_PlayerInfo, gaveUp, (int)m_BattleManager.m_MatchTimeDuration, GetCurrentSpeed());
                return;
            }
        }
        MatchIsOverPrivate(teamWon, true, gaveUp);
    }

    /// <summary>
    /// Saves the mode before the talks switch to TalkingAtBoss and restores it after.
    /// MatchIsOverPrivate therefore still sees BossFight and can choose between the next wave and
    /// the level end.
    /// </summary>
    private IEnumerator ShowPhrasesAfterBeforeMatchOver(List<DungeonsManager.Talk> talks, int teamWon)
    {
        GameMode mode = m_GameMode;
        yield return StartCoroutine(ShowMessagesAndPerformAction(talks, null));
        m_GameMode = mode;
        MatchIsOverPrivate(teamWon);
    }

    public static void SetTimeScale(float scale)
    {
        UnityEngine.Time.timeScale = scale;
    }

    /// <summary>
    /// Shared end-of-match path. A boss victory with waves left only prepares the next wave. Every
    /// other result computes experience, applies event multipliers, shares it among monsters,
    /// settles the mode-specific outcome and fires OnMatchOver.
    /// </summary>
    protected virtual void MatchIsOverPrivate(int teamWon, bool countWaves = true, bool gaveUp = false)
    {
        GameMode mode = m_GameMode;
        bool isBossFight = false;
        WinMatchOver.MatchResult matchResult = teamWon == MyTeamNumber ? WinMatchOver.MatchResult.Victory : WinMatchOver.MatchResult.Defeat;
        if (countWaves)
        {
            if (m_GameMode == GameMode.BossFight)
            {
                if (matchResult == WinMatchOver.MatchResult.Victory)
                {
                    // With 3 waves, winning wave 2 gives 2 < 3 and leads to the next wave, while
                    // winning wave 3 ends the level.
                    isBossFight = m_DungeonWave < m_LaunchingLevel.GetWavesCount();
                }
            }
        }

        m_BattleManager.PrepareForReset(isBossFight);

        if (isBossFight)
        {
            PrepareTheNextWave();
        }
        else
        {
            DungeonsManager.DungeonLevel.LevelDrop drop = null;
            if(m_PlayerInfo != null)
            {
                int dungeonType = -1;
                DungeonsManager.Difficulty dungeonDifficulty = DungeonsManager.Difficulty.None;
                
                SetTimeScale(1);
                MonstersManager.KillMode killMode = GetKillMode(m_GameMode);
                
                // A victory credits all reached waves and a defeat one fewer, so losing on wave 2
                // counts 1 wave.
                int exp = m_PlayerInfo.GetExpForMatch(m_LaunchingLevel, matchResult == WinMatchOver.MatchResult.Victory ? m_DungeonWave : m_DungeonWave - 1, killMode);
                if(matchResult == WinMatchOver.MatchResult.Defeat)
                {
                    // A defeat keeps a scaled share only under the Default kill mode. In Practice
                    // the kill mode is Idle, so a defeat there earns nothing.
                    if(killMode == MonstersManager.KillMode.Default && !IsItAFightWithEvee(m_LaunchingLevel))
                    {
                        exp = (int)(exp * BasicParams.m_GameConstants.m_DefeatExpScale);
                    }
                    else
                    {
                        exp = 0;
                    }
                }

                // The active multiplier events feed both the experience bonus here and the
                // per-resource drop bonus below.
                List<PlayerEvent> events = m_PlayerInfo.GetPlayerActiveEvents(GameEventType.Multiplier);
                if(exp != 0)
                {
                    // Bonuses add rather than multiply: events of 1.5 and 2.0 give 1 + 0.5 + 1.0 =
                    // 2.5, so 100 exp becomes 250. A total at or below 1.0001 leaves exp
                    // unchanged, so factors below 1 never reduce it.
                    float expMult = 1;
                    for(int i = 0; i < events.Count; i++)
                    {
                        if(events[i].Info.GameEventType == GameEventType.Multiplier)
                        {
                            MultiplierEventInfo curr = (MultiplierEventInfo)events[i].Info;
                            if(curr.HasMultiplier(PlayerInfo.ResourceType.Experience))
                            {
                                expMult += curr.GetMultiplier(PlayerInfo.ResourceType.Experience) - 1;
                            }
                        }
                    }
                    if(expMult > 1.0001f)
                    {
                        exp = (int)(exp * expMult);
                    }

                    // The shares land in m_ExperienceAfterIdleBattle, and ShowDroppedExperience
                    // shows them later.
                    MonstersManager.ShareExpAmongMonsters(m_PlayerInfo.m_ActivatedMonsters, exp, m_ExperienceAfterIdleBattle);
                }

                switch(m_GameMode)
                {
                    case GameMode.BossFight:
                        // Any boss result that reaches here returns control to the player and
                        // stops the dungeon music.
                        m_GameMode = GameMode.WaitingForActionsFromPlayer;
                        SoundManager.StopMusic();
                        
                        if(m_LaunchingLevel.IsTutorial())
                        {
                            if(matchResult == WinMatchOver.MatchResult.Victory)
                            {
                                // A tutorial victory sets the planet level to the next order,
                                // clamped to 1..7, and drop stays null.
                                m_PlayerInfo.SetPlayerPlanetLevel(Mathf.Clamp(m_LaunchingLevel.m_LevelOrder + 1, 1, 7));
                            }
                        }
                        else
                        {
                            if(matchResult == WinMatchOver.MatchResult.Victory)
                            {
                                drop = m_LaunchingLevel.CalculateLevelDrop(m_PlayerInfo);
                            }
                            else
                            {
                                drop = m_LaunchingLevel.GiveSmallDropBecauseOfDefeat(m_PlayerInfo);
                            }

                            // Each positive resource in the drop gets the same additive multiplier
                            // rule as experience. The resource type comes from the array index.
                            for (int i = 0; i < drop.m_Resources.Length; i++)
                            {
                                if (drop.m_Resources[i] > 0)
                                {
                                    PlayerInfo.ResourceType resType = (PlayerInfo.ResourceType) i;
                                    float resMult = 1;
                                    for (int j = 0; j < events.Count; j++)
                                    {
                                        if (events[j].Info.GameEventType == GameEventType.Multiplier)
                                        {
                                            MultiplierEventInfo curr = (MultiplierEventInfo) events[j].Info;
                                            if (curr.HasMultiplier(resType))
                                            {
                                                resMult += curr.GetMultiplier(resType) - 1;
                                            }
                                        }
                                    }

                                    if (resMult > 1.0001f)
                                    {
                                        drop.m_Resources[i] = (int) (drop.m_Resources[i] * resMult);
                                    }
                                }
                            }

                            m_PlayerInfo.AddDropFromLevel(drop);
                            
                            m_GUIManager.ShowMatchOver(matchResult, drop, m_LaunchingLevel);
                            
                            // Story levels track progress. A win moves to the next level and
                            // clears the loss streak; a loss keeps the level and lengthens the
                            // streak that ShowIdlingHeroes reads.
                            if (m_LaunchingLevel.m_DungeonDifficulty.m_Dungeon.m_DungeonType == DungeonsManager.DungeonType.Story)
                            {
                                int nextLevel = m_LaunchingLevel.m_LevelOrder;
                                if (matchResult == WinMatchOver.MatchResult.Victory)
                                {
                                    nextLevel++;
                                    m_LoosesStreak = 0;
                                }
                                else
                                {
                                    m_LoosesStreak++;//ATTENTION: if one boss has several levels
                                }

                                bool level7Complete = false;//для левелапа
                                // Passing the last level of the difficulty clamps back to it, and
                                // the first such clear unlocks the next dungeon or difficulty.
                                // Example: Normal dungeon 2 of 5 story dungeons, with level 7 of 7
                                // won for the first time, gives dungeon 3 on Normal at level 1
                                // plus a level-up.
                                if (nextLevel > m_LaunchingLevel.m_DungeonDifficulty.m_Levels.Count)
                                {
                                    nextLevel = m_LaunchingLevel.m_DungeonDifficulty.m_Levels.Count;

                                    if (!m_PlayerInfo.IsLevelComplete(m_LaunchingLevel)) //complete Planet First Time
                                    {
                                        level7Complete = true;
                                        GetEventManager().OnStoryCompleteTheFirstTime(m_LaunchingLevel);

                                        DungeonsManager.Dungeon currDungeon =
                                            m_LaunchingLevel.m_DungeonDifficulty.m_Dungeon;
                                        if (m_LaunchingLevel.m_DungeonDifficulty.m_Difficulty ==
                                            DungeonsManager.Difficulty.Normal)
                                        {
                                            
                                            // The last Normal story dungeon has no next planet, so
                                            // it moves on to the next difficulty of the same
                                            // dungeon instead.
                                            if (currDungeon.m_DungeonOrder < DungeonsManager
                                                    .GetAllDungeonsByType(DungeonsManager.DungeonType.Story).Count)
                                            {
                                                dungeonType =
                                                    currDungeon.m_DungeonOrder + 1;
                                                dungeonDifficulty = DungeonsManager.Difficulty.Normal;
                                                m_GUIManager.SetStoryMatchOverMessage(WinMatchOver
                                                    .StoryCompleteResult.NewPlanet);
                                            }
                                            else
                                            {
                                                m_GUIManager.SetStoryMatchOverMessage(WinMatchOver
                                                    .StoryCompleteResult.NewDifficulty);
                                                dungeonType = currDungeon.m_DungeonOrder;
                                                dungeonDifficulty =
                                                    m_LaunchingLevel.m_DungeonDifficulty.m_Difficulty + 1;
                                            }

                                            nextLevel = 1;
                                        }
                                        else
                                        {
                                            dungeonDifficulty = m_LaunchingLevel.m_DungeonDifficulty.m_Difficulty;
                                            // On the highest difficulty nextLevel stays at the
                                            // last level, and dungeonType and dungeonDifficulty
                                            // keep the current dungeon and difficulty.
                                            if (m_LaunchingLevel.m_DungeonDifficulty.m_Difficulty + 1 <
                                                DungeonsManager.Difficulty.Count)
                                            {
                                                nextLevel = 1;
                                                dungeonDifficulty++;
                                            }

                                            m_GUIManager.SetStoryMatchOverMessage(WinMatchOver.StoryCompleteResult
                                                .NewDifficulty);
                                            dungeonType = currDungeon.m_DungeonOrder;
                                        }
                                    }

                                    // Reported on every story clear past the last level, first or
                                    // not.
                                    TeldeTor.TeldeTor.ReportAchievements(
                                        m_LaunchingLevel.m_DungeonDifficulty.m_Dungeon.m_DungeonOrder);
                                }
                                else if (nextLevel <= 0)
                                {
                                    // A defeat on level order 0 would leave 0, so it is raised to
                                    // 1.
                                    nextLevel = 1;
                                }

                                m_PlayerInfo.SetPlayerPlanetLevel(nextLevel);

                                // The level-up runs after SetPlayerPlanetLevel, so the new level
                                // is already stored.
                                if (level7Complete) //левелапом заканчиваем
                                {
                                    m_PlayerInfo.LevelUpPlayer();
                                }
                            }
                        }

                        break;
                    default:
                        // Outside boss fights, a win goes to the practice opponent change and a
                        // loss to a 1-second resurrection countdown.
                        if(matchResult == WinMatchOver.MatchResult.Victory)
                        {
                            ChangePracticeApponents();
                        }
                        else
                        {
                            m_Timer = 1f;
                            m_GameMode = GameMode.MyTeamLost_Resurrecting;
                        }
                        break;
                }
                // OnMatchOver fires before SetPlayerPlanet, so its listeners still see the old
                // planet. The save they schedule runs a second later and so includes the change.
                m_EventManager.OnMatchOver(teamWon, 0, mode, m_LaunchingLevel, m_PlayerInfo, drop, m_BattleManager.m_UsedGestures, (int)m_BattleManager.m_MatchTimeDuration, gaveUp, GetCurrentSpeed());
                // dungeonType is set only on a first clear past a story difficulty's last level.
                // The planet changes only when it ends up above 0.
                if(dungeonType > 0)
                {
                    m_PlayerInfo.SetPlayerPlanet(dungeonType, (int)dungeonDifficulty);
                }
            }
        }
    }

    public void TravelToNewPlanetWithAnimation()
    {
        TravelToNewPlanet();
    }

    /// <summary>
    /// The splash covers the planet swap. PlanetWasChanged hides it and returns the heroes to idle.
    /// </summary>
    public void TravelToNewPlanet()
    {
        ShowSplash(false);
        AnimationsManager.ChangePlanetWorld(this, GetPlayerInfo().GetPlayerPlanet(), PlanetWasChanged);
    }

    private void PlanetWasChanged()
    {
        HideSplash();
        ShowIdlingHeroes();
    }

    /// <summary>
    /// Returns the bounce scroll prefab to its pool. With no drop present it only logs.
    /// </summary>
    public void ClearDrop()
    {
        if(m_DropItem != null)
        {
            m_DropItem.ReturnPrefab(this);
            m_DropItem = null;
        }
        else
        {
            Debug.LogError("No drop to clear");
        }
    }

    /// <summary>
    /// Players with m_Tutorial may get a tutorial item, shown as a bounce scroll at enemy slot 0.
    /// In Tutorial mode the mode is left unchanged. Otherwise the drop chooses between the
    /// dropping-item and clean-up states, both using the 1-second timer set here.
    /// </summary>
    private void ChangePracticeApponents()
    {
        m_Timer = 1f;
        
        BasicParams.Price drop = null;
        if(m_PlayerInfo.m_Tutorial != null)
        {
            drop = m_PlayerInfo.m_Tutorial.TryToDropATutorialItem();
        }
        
        if(drop != null)
        {
            m_DropItem = PrefabManager.GetBounceScroll(GetTeamSlotTransform(EnemyTeamNumber, 0), this);
            m_PlayerInfo.GiveResources(drop);
        }
        if(m_GameMode != GameMode.Tutorial)
        {
            m_GameMode = drop == null ? GameMode.MyTeamWon_CleaningAfterBattle : GameMode.MyTeamWon_DroppingItem;
        }
    }

    /// <summary>
    /// Virtual hook reached from the CleaningAfterBattle state; here it moves to TestMode.
    /// </summary>
    protected virtual void CleanAfterBattleComplete()
    {
        m_GameMode = GameMode.TestMode;
    }

    /// <summary>
    /// Jumps from the tutorial straight to BossFight, without the PreparingForBoss countdown.
    /// </summary>
    public void StartTutorialPractice()
    {
        if(m_GameMode == GameMode.Tutorial)
        {
            StartBattle(GameMode.BossFight);
        }
    }

    /// <summary>
    /// Sets the mode and applies speed; Practice also resets camera and spawns. PreparingForBoss
    /// sets the timer to 2, or 0 while m_TutorialNew exists. Waves after the first return early, so
    /// preparations are skipped and loot and match duration keep accumulating over one run.
    /// </summary>
    private void StartBattle(GameMode mode, bool resetCounter = true)
    {
        m_GameMode = mode;
        ApplySpeed();
        switch(mode)
        {
            case GameMode.Practice:
                SoundManager.StartPlayingPlanetMusic();
                SetDefaultCameraAndLaunchPoint();
                MatchIsAboutToStart();
                break;
            case GameMode.PreparingForBoss:
                m_Timer = m_PlayerInfo.m_TutorialNew == null ? 2 : 0;
                if(m_DungeonWave > 1)
                {
                    return;
                }
                SoundManager.StartPlayingDungeonMusic();
                break;
        }

        m_BattleManager.PreBattlePreparations();
        m_MatchLoot.ClearResources();
        // The resurrection passes false, so the practice match duration keeps counting across the
        // revive.
        if(resetCounter)
        {
            m_BattleManager.m_MatchDuration = 0;
        }
    }

    /// <summary>
    /// Passes the current speed, 1, 2 or 3, to the camera tracker.
    /// </summary>
    public void ApplySpeed()
    {
        CameraTracker.m_Instance.TryToSetSpeed(GetCurrentSpeed());
    }

    private bool IsTutorial()
    {
        return m_GameMode == GameMode.Tutorial;
    }

    public void StartTutorial()
    {
        m_GameMode = GameMode.Tutorial;
    }

    /// <summary>
    /// When set, LateUpdate refreshes the fog every frame.
    /// </summary>
    private bool m_AutoUpdateFog;

    #region MyBattle

    public void SetAutoUpdateFog(bool active)
    {
        m_AutoUpdateFog = active;
        UpdateFog();
    }
    /// <summary>
    /// Fog distances are offsets from the camera's distance to the player's respawn. At distance 20
    /// with m_FogMin 5 and m_FogMax 40, fog spans 25 to 60.
    /// </summary>
    public void UpdateFog()
    {
        Vector3 defaultSpot = GetTeamRespawn(MyTeamNumber).m_Transform.position;
        float distance = (CameraTracker.m_RealCameraTrm.position - defaultSpot).magnitude;
        RenderSettings.fogStartDistance = distance + m_FogMin;
        RenderSettings.fogEndDistance = distance + m_FogMax;
    }

    /// <summary>
    /// LateUpdate runs after every Update of the frame, so the fog uses this frame's camera
    /// position.
    /// </summary>
    private void LateUpdate()
    {
        if (m_AutoUpdateFog)
        {
            UpdateFog();
        }
    }
    #endregion

    /// <summary>
    /// Frame time shared statically. Update caps it at DeltaTime times the current speed before
    /// anything uses it.
    /// </summary>
    public static float m_LastDeltaTime;
    public static float m_LastRealTime;
    private int m_IdleMatchesStreakCount;
    private int m_LoosesStreak;

    private int m_CurrentSpeedValue;
    /// <summary>
    /// Play speeds selected by m_CurrentSpeedValue. ChangeSpeed cycles the index 0, 1, 2 and back
    /// to 0.
    /// </summary>
    private readonly int[] SpeedValues = new int[] { 1, 2, 3 };

    private PrefabManager.PrefabInfoGameObject m_DropItem;
    private DateTime m_PauseTime;
    private float m_PauseRealTime;
    private bool m_Paused;

    /// <summary>
    /// Seconds of continuous slow frames after which high quality is switched off.
    /// </summary>
    private const float LowFPSMaxTime = 5f;
    private float m_GoodFpsLastTime;
    /// <summary>
    /// SYNC_PERIOD is compared with differences of IxvotraTime.GetUTCTime, and SYNC_CHECK_PERIOD is
    /// the seconds between checks. The first check comes 10 seconds after start.
    /// </summary>
    private const int SYNC_PERIOD = 600;
    private const int SYNC_CHECK_PERIOD = 240;
    private float m_NextSyncCheck = 10f;
    private float m_EventsTime;
    private const float EVENTS_RECALC = 60f;
    private const int GradeMinimum = 3;
    /// <summary>
    /// Delayed-save countdown: a request sets it to 1, and Update saves when it reaches 0 and parks
    /// it at -1. Requests within that second reset it, so a burst yields one save a second after
    /// the last request. Its start value 0 makes the first Update call SaveProgress once, which
    /// does nothing while there is no player.
    /// </summary>
    private float m_SaveInTime;

    /// <summary>
    /// Scales the battle delta and is passed to UpdateBattleManager. m_FastMode instead uses a
    /// delta of 100 and up to 10000 battle steps per frame.
    /// </summary>
    public float m_TimeScale = 1;
    public bool m_FastMode;

    /// <summary>
    /// Handles timing, events, sync and saving first, then the GameMode state machine, and finally
    /// the player, GUI, world and time updates, all with the capped delta.
    /// </summary>
    private void Update()
    {
        m_LastRealTime = UnityEngine.Time.realtimeSinceStartup;
        m_LastDeltaTime = UnityEngine.Time.deltaTime;
        
        Chat.GetInstance().FixedUpdate(m_LastDeltaTime); 

        // At 30 fps and speed 2 the cap is 2/30, about 0.067 s. A longer frame is capped, and if
        // slow frames continue for more than 5 seconds the camera leaves high quality. Any frame
        // within the cap resets that clock.
        float standartDelta = DeltaTime * GetCurrentSpeed();
        if (m_LastDeltaTime > standartDelta)
        {
            m_LastDeltaTime = standartDelta;
            if (CameraTracker.m_Instance.IsHighQuality())
            {
                if (m_LastRealTime - m_GoodFpsLastTime > LowFPSMaxTime)
                {
                    CameraTracker.m_Instance.ChangeHighQuality(false);
                }
            }
        }
        else
        {
            m_GoodFpsLastTime = m_LastRealTime;
        }

        if(m_GameEventsManager != null && m_PlayerInfo != null)
        {
            // Events are rechecked after each 60 seconds of capped frame time.
            m_EventsTime += m_LastDeltaTime;
            if(m_EventsTime > EVENTS_RECALC)
            {
                m_EventsTime = 0;
                m_PlayerInfo.CheckEvents();
            }
        }

        if(m_PlayerInfo != null && m_ServicesManager != null)
        {
            // The sync countdown uses Unity's uncapped deltaTime, unlike the other timers here.
            m_NextSyncCheck -= UnityEngine.Time.deltaTime;
            if(m_NextSyncCheck < 0)
            {
                m_NextSyncCheck = SYNC_CHECK_PERIOD;
                // Only registered players past the tutorial sync, and only when the last recorded
                // sync is older than SYNC_PERIOD. A stored old delta goes first, flagged true;
                // otherwise the current delta is sent, flagged false.
                if(!m_PlayerInfo.DoINeedTutorial() && !string.IsNullOrEmpty(PlayerPrefsHelper.GetLogin()))
                {
                    long lastSync = PlayerPrefsHelper.GetLastSync();
                    long now = IxvotraTime.GetUTCTime();
                    
                    if(now - lastSync > SYNC_PERIOD)
                    {
                        JObject oldDelta = m_DeltaSaver.GetOldDelta();
                        if(oldDelta != null)
                        {
                            m_ServicesManager.GetHM().SyncAccDelta(m_PlayerInfo.GetLogin(), oldDelta, true);
                        }
                        else
                        {
                            m_ServicesManager.GetHM().SyncAccDelta(m_PlayerInfo.GetLogin(), m_DeltaSaver.GetDelta(), false);
                        }
                    }
                }
            }
        }

        if(m_SaveInTime >= 0)
        {
            m_SaveInTime -= m_LastDeltaTime;
            if(m_SaveInTime <= 0)
            {
                SaveProgress();
                m_SaveInTime = -1;
            }
        }
        
        if (m_BattleManager != null)
        {
            UpdateCamera();
            // In fast mode a delta of 100 empties any countdown in one frame.
            float deltaForBattle = (m_FastMode ? 100 : m_LastDeltaTime * m_TimeScale);
            if(m_SuperAttackPerformance)
            {
                if(m_BattleManager.IsReadyForReset())
                {
                    m_SuperAttackPerformance = false;
                }
            }
            else
            {
                // Most waiting states poll IsReadyForReset before running their timer, so
                // transitions wait for the battle manager. The passive modes listed first do
                // nothing, and any unlisted mode runs the battle.
                switch (m_GameMode)
                {
                    case GameMode.Preparations:
                    case GameMode.WaitingForActionsFromPlayer:
                    case GameMode.Practice:
                    case GameMode.Tutorial:
                    case GameMode.TalkingAtBoss:
                        break;

                    case GameMode.CleaningAfterBattle:
                        if (m_BattleManager.IsReadyForReset())
                        {
                            m_Timer -= deltaForBattle;
                            if (m_Timer <= 0)
                            {
                                CleanAfterBattleComplete();
                            }
                        }
                        break;

                    case GameMode.MyTeamWon_DroppingItem:
                        if (m_BattleManager.IsReadyForReset())
                        {
                            m_Timer -= deltaForBattle;
                            if (m_Timer <= 0)
                            {
                                // Players with m_Tutorial go back to Tutorial mode and others walk
                                // on. Both then clear the enemies, reset the match and show the
                                // pending experience.
                                if(m_PlayerInfo.m_Tutorial != null)
                                {
                                    m_GameMode = GameMode.Tutorial;
                                }
                                else
                                {
                                    WaitforTheNextWave();
                                }
                                m_BattleManager.ClearTeam(EnemyTeamNumber);
                                m_BattleManager.ResetMatch();
                                ShowDroppedExperience();
                            }
                        }
                        break;

                    case GameMode.MyTeamWon_CleaningAfterBattle:
                        if (m_BattleManager.IsReadyForReset())
                        {
                            m_Timer -= deltaForBattle;
                            if (m_Timer <= 0)
                            {
                                m_BattleManager.ClearTeam(EnemyTeamNumber);
                                m_BattleManager.ResetMatch();

                                ShowIdlingHeroes();
                            }
                        }
                        break;

                    case GameMode.MyTeamLost_Resurrecting:
                        if (m_BattleManager.IsReadyForReset())
                        {
                            m_Timer -= deltaForBattle;
                            if (m_Timer <= 0)
                            {
                                // Revives the player team and restarts practice without resetting
                                // the duration, then adds 5 to it.
                                m_BattleManager.ReviveTeam(MyTeamNumber);
                                StartBattle(GameMode.Practice, false);
                                m_BattleManager.m_MatchDuration += 5;
                            }
                        }
                        break;

                    case GameMode.PreparingForBoss:
                        m_Timer -= deltaForBattle;
                        if (m_Timer <= 0)
                        {
                            m_GameMode = GameMode.BossFight;
                        }
                        break;

                    // Waits for both the battle manager and the world walk before the next wave
                    // starts.
                    case GameMode.PrepareForTheNextWave:
                        if(m_BattleManager.IsReadyForReset())
                        {
                            m_Timer -= deltaForBattle;
                            if (m_Timer <= 0 && !m_WorldController.m_Walking)
                            {
                                StartTheNextWave();
                            }
                        }
                        break;
                        
                    // No timer check here. Once ready, the player team walks to the dungeon, and
                    // WalkingToDungeon then uses the 1-second timer set in LoadDungeon.
                    case GameMode.PrepareForDungeon:
                        if (m_BattleManager.IsReadyForReset())
                        {
                            m_BattleManager.ClearTeam(EnemyTeamNumber);
                            m_BattleManager.ReviveTeam(MyTeamNumber);
                            SetWalkingCamera();
                            m_WorldController.StartWalking();
                            m_GameMode = GameMode.WalkingToDungeon;
                        }
                        break;
                    
                    // The opponent is built and placed only after the old teams are cleared. The
                    // 3-second timer from StartArenaBattle then runs in WaitingForArenaBattle.
                    case GameMode.PrepareForArena:
                        if (m_BattleManager.IsReadyForReset())
                        {
                            m_BattleManager.ClearTeam(EnemyTeamNumber);
                            m_BattleManager.ReviveTeam(MyTeamNumber);
                            m_GameMode = GameMode.WaitingForArenaBattle;
                            MakeRandomEnemy();
                            MatchIsAboutToStart();
                        }
                        break;
                    
                    case GameMode.WaitingForArenaBattle:
                        m_Timer -= deltaForBattle;
                        if (m_Timer <= 0)
                        {
                            // Speed is applied on entering ArenaBattle, since StartArenaBattle
                            // does not go through StartBattle.
                            m_GameMode = GameMode.ArenaBattle;
                            ApplySpeed();
                        }
                        break;

                    case GameMode.WalkingToDungeon:
                        if (m_BattleManager.IsReadyForReset())
                        {
                            m_Timer -= deltaForBattle;
                            if (m_Timer <= 0 && !m_WorldController.m_Walking)
                            {
                                StartDungeon();
                            }
                        }

                        break;

                    // Runs the battle for the fighting modes. Fast mode steps up to 10000 times,
                    // stops when UpdateBattleManager returns false and logs the step count.
                    // Otherwise an arena battle whose time left is 0 or less ends as a loss for
                    // the player.
                    default:
                        if (m_FastMode)
                        {
                            for (int i = 0; i < 10000; i++)
                            {
                                if (!m_BattleManager.UpdateBattleManager(m_TimeScale))
                                {
                                    Debug.LogWarning("Ended in frames: " + i);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (IsArenaBattle() && m_BattleManager.GetMatchTimeLeft() <= 0)
                            {
                                MatchIsOver(EnemyTeamNumber, false);
                            }
                            else
                            {
                                m_BattleManager.UpdateBattleManager(m_TimeScale);
                            }
                        }

                        break;
                }
            }
        }
        if(m_PlayerInfo != null)
        {
            m_PlayerInfo.UpdatePlayerInfo(m_LastDeltaTime);
        }
        if (m_GUIManager != null)
        {
            m_GUIManager.UpdateObject(m_LastDeltaTime);
        }
        if(m_WorldController != null)
        {
            m_WorldController.Update();
        }
        IxvotraTime.UpdateTime(this);
    }

    public bool IsArenaBattle()
    {
        return m_GameMode == GameMode.ArenaBattle;
    }

    /// <summary>
    /// The opponent is built from the player's arena rating. Clearing the array afterwards keeps no
    /// references to the placed monsters.
    /// </summary>
    private void MakeRandomEnemy()
    {
        MatchMaking.PrepareArenaEnemy(this, m_PracticeArmy, m_PlayerInfo.GetResources(PlayerInfo.ResourceType.ArenaRating));

        m_BattleManager.PlaceArmy(EnemyTeamNumber, m_PracticeArmy);

        for (int i = 0; i < m_PracticeArmy.Length; i++)
        {
            m_PracticeArmy[i] = null;
        }
    }

    /// <summary>
    /// Sets the flag that pauses the Update state machine until the battle manager is ready for
    /// reset.
    /// </summary>
    public void SuperAttackWasRequested(MonsterOnTheField monster)
    {
        m_SuperAttackPerformance = true;
        monster.CheckForSuperAttackPerformance(m_BattleManager);
    }

    public void MakeNextStep()
    {

    }

    public void SetAutoBattle(bool auto)
    {
        m_BattleManager.SetAutoBattle(auto);
    }
    
    public int GetCurrentSpeed()
    {
        return SpeedValues[m_CurrentSpeedValue];
    }

    /// <summary>
    /// Cycles the speed 1, 2, 3 and back to 1. The camera tracker gets the new speed at once only
    /// while fighting, and the index is stored for the next launch.
    /// </summary>
    public int ChangeSpeed()
    {
        m_CurrentSpeedValue = (m_CurrentSpeedValue + 1) % SpeedValues.Length;
        if (IsFighting())
        {
            ApplySpeed();
        }

        PlayerPrefsHelper.SetPlaySpeed(m_CurrentSpeedValue);
        
        return SpeedValues[m_CurrentSpeedValue];
    }

    public void SetAutoBattle2(bool auto)
    {
        m_BattleManager.SetAutoBattle2(auto);
    }
    
    /// <summary>
    /// PrepareForReset runs with its default argument before ResetMatch.
    /// </summary>
    public void ResetMatch()
    {
        m_BattleManager.PrepareForReset();
        m_BattleManager.ResetMatch();
    }

    public bool ChangeMonster(int team, int slot, MyMonster monster)
    {
        if (CanActivateMonster(m_GameMode))
        {
            m_BattleManager.ChangeMonster(team, slot, monster);
            return true;
        }

        Debug.LogError("Can't replace Monster now: " + m_GameMode);
        return false;
    }

    /// <summary>
    /// Same threshold as CanStartNewDungeon: team changes are allowed only below PreparingForBoss.
    /// </summary>
    public static bool CanActivateMonster(GameMode mode)
    {
        return mode < GameMode.PreparingForBoss;
    }
    #endregion
    #region LoaderMethods

    

    private void LoadEverything()
    {
        StartCoroutine(LoadGUI());
    }

    /// <summary>
    /// Runs once the world is ready. It creates battle and player state, loads the profile, places
    /// the active monsters and starts the game after the prefab buffer loads. A stored speed index
    /// of 5 is clamped to 2, giving speed 3; the index is read both before and after LoadProgress.
    /// </summary>
    private void WorldIsReady_PrepareThePlayer()
    {
        m_CurrentSpeedValue = Mathf.Clamp(PlayerPrefsHelper.GetPlaySpeed(), 0, SpeedValues.Length - 1);

        m_BattleManager = new BattleManager(this);
        m_PlayerInfo = new PlayerInfo(this);
        m_EventManager.m_PlayerInfo = m_PlayerInfo;
        LoadProgress();
        m_CurrentSpeedValue = Mathf.Clamp(PlayerPrefsHelper.GetPlaySpeed(), 0, SpeedValues.Length - 1);
        
        m_BattleManager.SetAutoBattle(true);
        // Snaps the camera onto the launch mount before the army is placed.
        SetLaunchCamera();
        m_BattleManager.PlaceArmy(MyTeamNumber, m_PlayerInfo.m_ActivatedMonsters);

        PrefabManager.WaitForBufferToLoad(StartTheGame);

        InitChat();
    }

    /// <summary>
    /// Without a chat password, a stored login and token are used to request one; OnGotChatPassword
    /// stores it and calls back here. With a password, a login is still required. A configured chat
    /// reconnects only when not logged in or logging in, and an unconfigured one is configured,
    /// cleared and connected in one chain.
    /// </summary>
    private void InitChat()
    {
        if(m_EventManager == null)
        {
            return;
        }
        string chatPassword = PlayerPrefsHelper.GetChatPassword();
        string teldeTorLogin = PlayerPrefsHelper.GetTeldetorLogin();
        if (string.IsNullOrEmpty(chatPassword))
        {
            Debug.LogError("InitChat: no password, if user hasn't registered in teldetor yet, it's fine");
            string teldeTorToken = PlayerPrefsHelper.GetTeldetorToken();
            if(string.IsNullOrEmpty(teldeTorLogin))
            {
                return;
            }
            if(string.IsNullOrEmpty(teldeTorToken))
            {
                //if we re-logined, but didn't get chat pass here
                Debug.LogError("InitChat: no token, should have nvr hpnd");
                return;
            }
            m_ServicesManager.GetTeldetor().GetChatPassword(teldeTorLogin, teldeTorToken);
            return;
        }

        if (string.IsNullOrEmpty(teldeTorLogin))
        {
            Debug.LogError("InitChat: no teldetor login");
            return;
        }

        IChat chat = Chat.GetInstance();
        chat.SetEventManager(m_EventManager);
        if (chat.IsConfigured())
        {
            if (!chat.IsLogined())
            {
                chat.Clear();
                if (chat.GetState() != Chat.State.Logined
                    && chat.GetState() != Chat.State.Logining)
                {
                    chat.Connect();
                }
            }
        }
        else
        {
            chat.Configure(teldeTorLogin, chatPassword).Clear().Connect();
        }
        
    }

    /// <summary>
    /// Returns to idle: Preparations mode, default spawns and camera, a level-up check,
    /// TurnHeroesToLookAtMe, revival and the pending experience. Two or more story losses beyond
    /// planet 1 reset the streak and ask the LoseToMuch question with ShowPlanetsTutorial as its
    /// callback.
    /// </summary>
    public void ShowIdlingHeroes()
    {
        m_GameMode = GameMode.Preparations;
        SetDefaultCameraAndLaunchPoint();
        m_BattleManager.CheckMyTeamForLevelUp();
        m_BattleManager.TurnHeroesToLookAtMe();
        m_BattleManager.ReviveTeam(MyTeamNumber);
        ShowDroppedExperience();

        if (m_LoosesStreak >= 2 && m_PlayerInfo.GetPlayerPlanet() > 1)
        {
            m_LoosesStreak = 0;
            GetGUIMan().ShowQuestion("LoseToMuch", ShowPlanetsTutorial);
        }
    }

    private void ShowPlanetsTutorial()
    {
        GetGUIMan().PrepareStoryHint();
    }

    /// <summary>
    /// In the tutorial the idle setup is skipped and the camera blend speed is halved. The splash
    /// is hidden either way.
    /// </summary>
    private void StartTheGame()
    {
        if (!IsTutorial())
        {
            ShowIdlingHeroes();
        }
        else
        {
            m_ChangeSpeedCamera = DefaultChangeCameraSpeed / 2;
        }
        HideSplash();
    }
    #endregion
    #region BufferingMethods
    

    /// <summary>
    /// Passed to InitPrefabManager in GUIWasLoaded. The WorldController calls
    /// WorldIsReady_PrepareThePlayer when the world is ready.
    /// </summary>
    public void PrepareWorld()
    {
        PrefabManager.GetSoundManager();//just create sound Buffer
        m_WorldController = new WorldController(this, WorldIsReady_PrepareThePlayer);
    }
    
    
    #endregion
    #region UIMethods

    /// <summary>
    /// Keeps and initializes the GUI manager, then starts the prefab manager with PrepareWorld as
    /// its continuation.
    /// </summary>
    public void GUIWasLoaded(GUIMan manager)
    {
        m_GUIManager = manager;
        m_GUIManager.Init(this);
        PrefabManager.m_Instance.InitPrefabManager(PrepareWorld);
    }

    /// <summary>
    /// Loads the GUI scene additively so the current scene stays loaded, polling once per frame
    /// until the load completes.
    /// </summary>
    private IEnumerator LoadGUI()
    {
        AsyncOperation op = SceneManager.LoadSceneAsync("GUI", LoadSceneMode.Additive);
        while (!op.isDone)
        {
            yield return null;
        }
    }

    public IxvotraErrors ReplayBoss()
    {
        return TryToLaunchDungeon(m_LaunchingLevel);
    }

    /// <summary>
    /// If the next level is null, TryToLaunchDungeon reports NoSuchLevel.
    /// </summary>
    public IxvotraErrors NextBoss()
    {
        return TryToLaunchDungeon(m_LaunchingLevel.GetNextLevel());
    }

    /// <summary>
    /// Allowed only while waiting for the player. MyTeamWon_CleaningAfterBattle then makes Update
    /// clear the enemies, reset the match and call ShowIdlingHeroes.
    /// </summary>
    public IxvotraErrors GoBack()
    {
        if(m_GameMode != GameMode.WaitingForActionsFromPlayer)
        {
            return IxvotraErrors.CantLaunchLevelInThisMode;
        }
        m_GameMode = GameMode.MyTeamWon_CleaningAfterBattle;
        SetDefaultCameraAndLaunchPoint();
        return IxvotraErrors.NoError;
    }
    #endregion

    public void MyTeamLostInTutorial()
    {
        StartCoroutine(RemoveEnemyTeamAfterChecks());
    }

    /// <summary>
    /// Polls at each end of frame until the battle manager is ready, then waits a cached short
    /// delay before clearing the enemy team and resetting the match.
    /// </summary>
    private IEnumerator RemoveEnemyTeamAfterChecks()
    {
        while (!m_BattleManager.IsReadyForReset())
        {
            yield return PrefabManager.m_WaitForEndOfFrame;
        }
        yield return PrefabManager.Coroutine_WaitForSeconds01;

        m_BattleManager.ClearTeam(EnemyTeamNumber);
        m_BattleManager.ResetMatch();
    }

    public bool IsAutoPlay()
    {
        return m_BattleManager.m_AutoPlay;
    }

    /// <summary>
    /// Toggles auto play and, when a GUI exists, shows the new state as localized On or Off text.
    /// </summary>
    public bool ChangeAutoPlay()
    {
        bool state = m_BattleManager.ChangeAutoPlay();
        if (m_GUIManager != null)
        {
            m_GUIManager.ShowTextOnTheScreen(LocalizeHelper.LocalizeString("AutoPlay") + ": " + LocalizeHelper.LocalizeString(state ? "On" : "Off"));
        }
        return state;
    }

    public MonsterOnTheField GetMonsterOnTheField(MyMonster monster)
    {
        return m_BattleManager.GetMonsterOnTheField(monster);
    }
    
    /// <summary>
    /// Only the player team runs, and only while the world controller is walking.
    /// </summary>
    public bool IsRunning(int team)
    {
        return team == MyTeamNumber && m_WorldController != null && m_WorldController.m_Walking;
    }

    /// <summary>
    /// Event messages may appear in the same modes in which a new dungeon could start.
    /// </summary>
    public bool CanShowEventMessages()
    {
        return CanStartNewDungeon(m_GameMode);
    }

    /// <summary>
    /// Resets the animation transform of each hero with visual assets through
    /// PrefabManager.MakePosAndRotIdentity. Null entries are skipped.
    /// </summary>
    public void ResetMyMonstersPosition()
    {
        List<MonsterOnTheField> monsters = m_BattleManager.GetMyTeamMonsters();
        for (int i = 0; i < monsters.Count; i++)
        {
            if (monsters[i] != null && monsters[i].HasVisualAssets())
            {
                PrefabManager.MakePosAndRotIdentity(monsters[i].m_Animation.m_Transform);
            }
        }
    }

    public void StopAllHeroesFromWalking()
    {
        List<MonsterOnTheField> monsters = m_BattleManager.GetMyTeamMonsters();
        for (int i = 0; i < monsters.Count; i++)
        {
            if (monsters[i] != null && monsters[i].HasVisualAssets())
            {
                monsters[i].SetRunningSpeed(0);
                monsters[i].m_Animation.StopFollowing();
            }
        }
    }

    public void StartAllHeroesWalking(float speed)
    {
        List<MonsterOnTheField> monsters = m_BattleManager.GetMyTeamMonsters();
        for (int i = 0; i < monsters.Count; i++)
        {
            if (monsters[i] != null && monsters[i].HasVisualAssets())
            {
                monsters[i].SetRunningSpeed(speed);
                monsters[i].m_Animation.StartFollowing();
            }
        }
    }

    /// <summary>
    /// Monsters that are null or have no visual assets are skipped, so an empty team counts as at
    /// the point.
    /// </summary>
    public bool AreAllHeroesAtPoint()
    {
        List<MonsterOnTheField> monsters = m_BattleManager.GetMyTeamMonsters();
        for (int i = 0; i < monsters.Count; i++)
        {
            if (monsters[i] != null && monsters[i].HasVisualAssets() && !monsters[i].m_Animation.AmIAtThePoint())
            {
                return false;
            }
        }
        return true;
    }
    
    public void HideHPBars(bool hide)
    {
        m_BattleManager.HideAllHPBars(hide);
    }
    #region Callbacks
    #region GameCenter

    /// <summary>
    /// The score is the sum of the grades of all monsters at or above GradeMinimum, so grades 2, 3
    /// and 5 give 8. The submit result is not used.
    /// </summary>
    private void UpdateMyMonstersLeaderboard()
    {
        Dictionary<int, MyMonster> allMosters = m_PlayerInfo.GetAllMonsters();
        int score = 0;
        foreach (KeyValuePair<int,MyMonster> monster in allMosters)
        {
            if (monster.Value.m_Grade >= GradeMinimum)
            {
                score += monster.Value.m_Grade;
            }
        }
        
        GameCenter.Instance.GetLeaderboardManager().Sumbit(score, "Heroes", (successSubmit) =>
        {
        });
    }
    
    /// <summary>
    /// One qualifying monster in the summoned list triggers a single full recount.
    /// </summary>
    private void MonstersWereSummoned(List<MyMonster> monsters)
    {
        for (int i = 0; i < monsters.Count; i++)
        {
            if (monsters[i].m_Grade >= GradeMinimum)
            {
                UpdateMyMonstersLeaderboard();
                break;
            }
        }
    }

    private void MonsterWasEvolved(MyMonster monster)
    {
        if (monster.m_Grade >= GradeMinimum)
        {
            UpdateMyMonstersLeaderboard();
        }
    }
    
    /// <summary>
    /// Leaderboard recounts follow summon and evolve events only.
    /// </summary>
    private void SubscribeForLeaderboards()
    {
        m_EventManager.AddNewMonsterWasSummonedListener(MonstersWereSummoned);
        m_EventManager.AddMonsterEvolvedListener(MonsterWasEvolved);
    }
    #endregion
    /// <summary>
    /// Progress-changing events all feed the one-second delayed save. Account, auth and sync
    /// responses go to the handlers below.
    /// </summary>
    private void SubscribeForEvents()
    {
        m_EventManager.AddMatchOverListener(SavePlayerProgress);
        m_EventManager.AddNewMonsterWasSummonedListener(SavePlayerProgress);
        m_EventManager.AddMyMonsterActivatedListener(OnActivateMonstersChanged);
        m_EventManager.AddMyMonsterDeactivatedListener(OnActivateMonstersChanged);
        m_EventManager.AddNewScrollMonsterWasSummonedListener(SavePlayerProgress);
        m_EventManager.AddMonsterPowerUpListener(SavePlayerProgress);
        m_EventManager.AddMonsterEvolvedListener(SavePlayerProgress);
        m_EventManager.AddMyMonsterQualityChangedListener(SavePlayerProgress);

        m_EventManager.AddRegisteredListener(OnRegistered);
        m_EventManager.AddTeldetorRegisteredListener(OnTeldetorRegistered);
        m_EventManager.AddOnGotChatPasswordListener(OnGotChatPassword);
        m_EventManager.AddBindListener(OnBound);
        m_EventManager.AddUnbindListener(OnUnbound);
        m_EventManager.AddResolveListener(OnResolve);
        m_EventManager.AddSyncListener(OnSync);
        m_EventManager.AddRedeemReferralsRewardListener(OnRedeemReferralsReward);
        m_EventManager.AddSyncAccDeltaListener(OnSyncDelta);
        m_EventManager.AddCheckAccListener(OnAccChecked);
        m_EventManager.AddPlayerCompletedTutorialListener(OnTutorialCompleted);
        m_EventManager.AddAuthListener(OnAuth);
        m_EventManager.AddCodeRedeemListener(OnCodeRedeemed);
        m_EventManager.AddTeldetorAuthListener(OnTeldetorAuth);
        m_EventManager.AddLoadAccListener(OnLoadAcc);
        m_EventManager.AddReloadAccListener(OnReloadAcc);

        //Runes
        m_EventManager.AddMonsterWasKilledListener(MonsterWasKilled);
        m_EventManager.AddRuneWasUpgradedListener(OnRuneWasUpgraded);
        m_EventManager.AddRunePutOnListener(OnRunePutOn);
        m_EventManager.AddRuneTakenOffListener(OnRuneTakeOff);
        m_EventManager.AddRuneWasAddedListener(SavePlayerProgress);
        m_EventManager.AddRuneWasSoldListener(SavePlayerProgress);
        
        //quests
        m_EventManager.AddQuestClaimedListener(SavePlayerProgress);
        
        //shop
        m_EventManager.AddBundleWasBoughtListener(SavePlayerProgress);
        m_EventManager.AddBoughtSlotsExpansionListener(SavePlayerProgress);
        
        //events
        m_EventManager.AddScoreEventRewardWasClaimedListener(SavePlayerProgress);
        
        //arena
        m_EventManager.AddArenaOverListener(SavePlayerProgress);
    }

    /// <summary>
    /// Gives the reward of the referral step named in the response and schedules a save; an error
    /// response changes nothing.
    /// </summary>
    private void OnRedeemReferralsReward(RedeemReferralRewardServiceResponse response)
    {
        if (response.Error != IxvotraErrors.NoError)
        {
            return;
        }
        m_PlayerInfo.GiveResources(BasicParams.GetReferralsInfo().GetStepInfo(response.Step).Reward);
        m_SaveInTime = 1;
    }

    private void OnActivateMonstersChanged(MyMonster monster)
    {
        m_SaveInTime = 1;
    }

    private void OnRunePutOn(PlayerInfo info, MyMonster m, Rune r)
    {
        m_SaveInTime = 1;
    }

    private void OnRuneTakeOff(PlayerInfo info, MyMonster m, Rune r)
    {
        m_SaveInTime = 1;
    }

    /// <summary>
    /// Every redeemed product is given before the save is scheduled and the success event fires.
    /// </summary>
    private void OnCodeRedeemed(RedeemCodeServiceResponse response)
    {
        if (response.Error != IxvotraErrors.NoError)
        {
            Debug.LogError("OnCodeRedeemed: " + response.Error);
            return;
        }
        
        response.Products.ForEach((pr) =>
        {
            pr.GiveProductToPlayer(m_PlayerInfo);
        });
        m_SaveInTime = 1;
        m_EventManager.OnCodeRedeemedSuccessfully(response.Code, response.Products, m_PlayerInfo);
    }

    /// <summary>
    /// Only ServerAccHasHigherVersion raises the wrong-context event; other errors are only logged.
    /// </summary>
    private void OnAccChecked(CheckAccServiceResponse response)
    {
        if(response.Error != IxvotraErrors.NoError)
        {
            Debug.LogError("OnAccChecked: " + response.Error);
            switch (response.Error)
            {
                case IxvotraErrors.ServerAccHasHigherVersion:
                    m_EventManager.OnWrongContext();
                    break;
            }
            return;
        }
    }

    /// <summary>
    /// Stores the chat password and calls InitChat again, which now reaches the connect path.
    /// </summary>
    private void OnGotChatPassword(GetChatPasswordServiceResponse response)
    {
        if (response.Error != IxvotraErrors.NoError)
        {
            Debug.LogError("OnGotChatPassword: " + response.Error);
            return;
        }
        PlayerPrefsHelper.SetChatPassword(response.Key);
        InitChat();
    }

    private void OnRuneWasUpgraded(PlayerInfo playerInfo, MyMonster monster, Rune rune)
    {
        SaveGameProgressWithDelay();
    }

    /// <summary>
    /// The stored flag is set to the error state: a successful unbind marks the network
    /// disconnected, and a failed one marks it connected. A successful gpg unbind also calls
    /// GameCenter's RegisteredSuccessfully with false.
    /// </summary>
    private void OnUnbound(UnbindNetworkServiceResponse response)
    {
        PlayerPrefsHelper.SetSocialConnected(response.Network, response.Error != IxvotraErrors.NoError);
        if (response.Error != IxvotraErrors.NoError)
        {
            Debug.LogError("OnUnbound: " + response.Error);
            return;
        }

        switch (response.Network)
        {
            case BasicParams.SocialNetwork.gpg:
                GameCenter.Instance.RegisteredSuccessfully(false);
                break;
        }
    }

    /// <summary>
    /// The connected event fires for both success and failure, and the response carries the error.
    /// </summary>
    private void OnBound(BindNetworkServiceResponse response)
    {
        PlayerPrefsHelper.SetSocialConnected(response.Network, response.Error == IxvotraErrors.NoError);
        m_EventManager.OnSocialNetworkConnected(m_PlayerInfo, response);
        if (response.Error != IxvotraErrors.NoError)
        {
            Debug.LogError("OnBound: " + response.Error);
            return;
        }
        
        switch (response.Network)
        {
            case BasicParams.SocialNetwork.gpg:
                GameCenter.Instance.RegisteredSuccessfully(true);
                break;
        }
    }

    /// <summary>
    /// On success the network is marked connected. For email, the returned credentials are stored
    /// and chat starts; for gpg, GameCenter is told registration succeeded.
    /// </summary>
    private void OnResolve(ResolveServiceResponse response)
    {
        if (response.Error != IxvotraErrors.NoError)
        {
            return;
        }

        PlayerPrefsHelper.SetSocialConnected(response.Network, true);
        switch (response.Network)
        {
            case BasicParams.SocialNetwork.email:
                if (response.TeldetorInfo == null)
                {
                    Debug.LogError("OnLoadAcc: no teldetor info, should have never happened");
                }
                else
                {
                    PlayerPrefsHelper.SetTeldetorToken(response.TeldetorInfo.Token);
                    PlayerPrefsHelper.SetTeldetorLogin(response.TeldetorInfo.TeldetorId);
                    PlayerPrefsHelper.SetTeldetorEmail(response.TeldetorInfo.Email);
                    PlayerPrefsHelper.SetChatPassword(response.TeldetorInfo.ChatPassword);
                    PlayerPrefsHelper.SetSocialConnected(BasicParams.SocialNetwork.email, true);
                    InitChat();
                }

                break;
            case BasicParams.SocialNetwork.gpg: 
                GameCenter.Instance.RegisteredSuccessfully(true);
                break;
        }
    }

    /// <summary>
    /// Writes the server profile as the local save, clears pending deltas, stores the returned
    /// login and key, and quits, so the next launch loads them.
    /// </summary>
    private void OnReloadAcc(ReloadAccServiceResponse response)
    {
        if (response.Error != IxvotraErrors.NoError)
        {
            return;
        }
        
        GameSaver.SaveProgress(response.HMInfo.Profile);
        m_DeltaSaver.Clear();
        
        PlayerPrefsHelper.SetLogin(response.HMInfo.Login);
        PlayerPrefsHelper.SetKey(response.HMInfo.Key);
        
        Exit();
    }
    
    /// <summary>
    /// Works like OnReloadAcc but first stores the connected network's credentials. Unlike
    /// OnResolve it does not start chat, and it ends by quitting.
    /// </summary>
    private void OnLoadAcc(LoadAccServiceResponse response)
    {
        if (response.Error != IxvotraErrors.NoError)
        {
            return;
        }
        
        PlayerPrefsHelper.SetSocialConnected(response.Network, true);
        switch (response.Network)
        {
            case BasicParams.SocialNetwork.email:
                if (response.TeldetorInfo == null)
                {
                    Debug.LogError("OnLoadAcc: no teldetor info, should have never happened");
                }
                else
                {
                    PlayerPrefsHelper.SetTeldetorToken(response.TeldetorInfo.Token);
                    PlayerPrefsHelper.SetTeldetorLogin(response.TeldetorInfo.TeldetorId);
                    PlayerPrefsHelper.SetTeldetorEmail(response.TeldetorInfo.Email);
                    PlayerPrefsHelper.SetChatPassword(response.TeldetorInfo.ChatPassword);
                    PlayerPrefsHelper.SetSocialConnected(BasicParams.SocialNetwork.email, true);
                }
                break;
            case BasicParams.SocialNetwork.gpg: 
                GameCenter.Instance.RegisteredSuccessfully(true);
                break;
        }
        
        GameSaver.SaveProgress(response.HMInfo.Profile);
        m_DeltaSaver.Clear();
        
        PlayerPrefsHelper.SetLogin(response.HMInfo.Login);
        PlayerPrefsHelper.SetKey(response.HMInfo.Key);
        
        Exit();
    }

    /// <summary>
    /// Stores the returned credentials, marks email as connected and starts chat.
    /// </summary>
    private void OnTeldetorAuth(TeldetorAuthServiceResponse response)
    {
        if (response.Error != IxvotraErrors.NoError)
        {
            return;
        }

        PlayerPrefsHelper.SetTeldetorToken(response.Token);
        PlayerPrefsHelper.SetTeldetorLogin(response.TeldetorId);
        PlayerPrefsHelper.SetTeldetorEmail(response.Id);
        PlayerPrefsHelper.SetChatPassword(response.ChatPassword);
        PlayerPrefsHelper.SetSocialConnected(BasicParams.SocialNetwork.email, true);
        InitChat();
    }

    /// <summary>
    /// A failure is reported as a failed email bind. On success the credentials are stored and chat
    /// starts when a password came back. The email network is bound only if a login is already
    /// stored.
    /// </summary>
    private void OnTeldetorRegistered(TeldetorRegistrationServiceResponse response)
    {
        if (response.Error != IxvotraErrors.NoError)
        {
            m_EventManager.OnSocialNetworkConnected(m_PlayerInfo,
                new BindNetworkServiceResponse(BasicParams.SocialNetwork.email, response.Error));
            return;
        }

        PlayerPrefsHelper.SetTeldetorLogin(response.Id);
        PlayerPrefsHelper.SetTeldetorToken(response.Key);
        PlayerPrefsHelper.SetTeldetorEmail(response.Email);

        if (!string.IsNullOrEmpty(response.ChatPassword))
        {
            PlayerPrefsHelper.SetChatPassword(response.ChatPassword);
            InitChat();
        }

        string login = PlayerPrefsHelper.GetLogin();
        if (string.IsNullOrEmpty(login))
        {
            //not an error, in fact, just a hack 'cause user mb haven't register HM acc yet
            Debug.LogWarning("Can't bind, 'cause haven't registered in HM");
            return;
        }
        m_ServicesManager.GetHM().BindNetwork(BasicParams.SocialNetwork.email, response.Id, response.Key);
    }

    /// <summary>
    /// Any error records the current time as the last sync, which holds off the next attempt for
    /// SYNC_PERIOD. On success an old delta is dropped; otherwise the whole profile is uploaded
    /// with SyncAcc.
    /// </summary>
    private void OnSyncDelta(SyncAccDeltaServiceResponse response)
    {
        if (response.Error != IxvotraErrors.NoError)
        {
            PlayerPrefsHelper.SetLastSync(IxvotraTime.GetUTCTime());
            switch (response.Error)
            {
                case IxvotraErrors.WrongAccount:
                    AnalyticsEvents.m_Instance.SendWrongAccEvent(m_PlayerInfo.GetLogin(), PlayerPrefsHelper.GetLogin());
                    break;
                case IxvotraErrors.ServerAccHasHigherVersion:
                    m_EventManager.OnWrongContext();
                    break;
            }
        }
        else
        {
            if (response.IsOld)
            {
                //delta was uploaded, let's dump it
                if(m_DeltaSaver != null)
                {
                    m_DeltaSaver.ClearOldDelta();
                }
            }
            else //sending all acc
            {
                m_ServicesManager.GetHM().SyncAcc(m_PlayerInfo.GetLogin(), m_PlayerInfo.GetSaveData());
            }
        }
    }

    /// <summary>
    /// A completed full sync records the current UTC time, which Update compares against
    /// SYNC_PERIOD.
    /// </summary>
    private void OnSync()
    {
        PlayerPrefsHelper.SetLastSync(IxvotraTime.GetUTCTime());
    }
    
    private void OnAuth(AuthServiceResponse response)
    {
        if (response.Error != IxvotraErrors.NoError)
        {
            return;
        }

        PlayerPrefsHelper.SetToken(response.Token);
    }

    /// <summary>
    /// Stores the new login and key and fills an empty profile login. It then identifies the
    /// player, schedules a save, uploads the profile, and binds email when both stored credentials
    /// exist.
    /// </summary>
    private void OnRegistered(RegistrationServiceResponse response)
    {
        if (response.Error != IxvotraErrors.NoError)
        {
            return;
        }

        PlayerPrefsHelper.SetLogin(response.Id);
        PlayerPrefsHelper.SetKey(response.Key);

        if (m_PlayerInfo == null)
        {
            Debug.LogError("OnRegistered: player info is null o_O");
            return;
        }

        if (string.IsNullOrEmpty(m_PlayerInfo.GetLogin()))
        {
            m_PlayerInfo.SetLogin(response.Id);
        }

        StartCoroutine(IdentityPlayer());
        SaveGameProgressWithDelay();
        
        m_ServicesManager.GetHM().SyncAcc(response.Id, m_PlayerInfo.GetSaveData());

        string teldeTorLogin = PlayerPrefsHelper.GetTeldetorLogin();
        string teldeTorToken = PlayerPrefsHelper.GetTeldetorToken();
        if (!string.IsNullOrEmpty(teldeTorLogin) && !string.IsNullOrEmpty(teldeTorToken))
        {
            m_ServicesManager.GetHM().BindNetwork(BasicParams.SocialNetwork.email, teldeTorLogin,teldeTorToken);
        }
        else
        {
            //не ошибка, на самом деле
            Debug.LogWarning("OnRegistered: can't bind, 'cause haven't registered in UN");
        }

    }

    /// <summary>
    /// When Firebase analytics is enabled, waits at most 8 one-second steps for Firebase to
    /// initialize, and identifies the player either way afterwards. The counter drops only while
    /// Firebase is not ready.
    /// </summary>
    private IEnumerator IdentityPlayer()
    {
        string login = PlayerPrefsHelper.GetLogin();
        if (!string.IsNullOrEmpty(login))
        {
            if (AnalyticsEvents.IsFireBaseAnalEnable())
            {
                int attempts = 8;
                while (!FireBaseManager.Instance.IsInitialized()&&attempts-->0)
                {
                    yield return new WaitForSeconds(1f);
                }
            }
            m_Analytics.IdentityPlayer(login);
        }
    }

    /// <summary>
    /// A player without a stored login is registered once the tutorial ends.
    /// </summary>
    private void OnTutorialCompleted(PlayerInfo player)
    {
        if(string.IsNullOrEmpty(PlayerPrefsHelper.GetLogin()))
        {
            m_ServicesManager.GetHM().Registration();
        }
    }

    /// <summary>
    /// FrameRate sets Application.targetFrameRate. DeltaTime = 1/30 s is the per-speed cap on frame
    /// time in Update.
    /// </summary>
    private const int FrameRate = 30;
    private const float DeltaTime = 1f / FrameRate;

    /// <summary>
    /// Sets or restarts the one-second countdown that Update turns into a single SaveProgress call.
    /// </summary>
    public void SaveGameProgressWithDelay()
    {
        m_SaveInTime = 1;
    }
    
    /// <summary>
    /// These overloads only match the listener signatures of the events subscribed in
    /// SubscribeForEvents; each schedules the delayed save.
    /// </summary>
    private void SavePlayerProgress(int victoryTeam, PlayerInfo playerInfo, bool gaveUp, int duration, int currXSpeed)
    {
        SaveGameProgressWithDelay();
    }

    private void SavePlayerProgress(PlayerInfo playerInfo)
    {
        SaveGameProgressWithDelay();
    }

    private void SavePlayerProgress(ShopParameters.Bundle bundle)
    {
        SaveGameProgressWithDelay();
    }

    private void SavePlayerProgress(QuestsManager.QuestBase quest, PlayerInfo info)
    {
        SaveGameProgressWithDelay();
    }

    private void SavePlayerProgress(PlayerInfo player, ScoresEvent info, int index)
    {
        SaveGameProgressWithDelay();
    }

    private void SavePlayerProgress(PlayerInfo playerInfo, Rune rune)
    {
        SaveGameProgressWithDelay();
    }

    private void SavePlayerProgress(MyMonster monster, Rune rune)
    {
        SaveGameProgressWithDelay();
    }

    private void SavePlayerProgress(List<MyMonster> monster)
    {
        SaveGameProgressWithDelay();
    }

    private void SavePlayerProgress(List<MyMonster> monster, BasicParams.SummonClass.Summon summon)
    {
        SaveGameProgressWithDelay();
    }
    
    private void SavePlayerProgress(MyMonster monster)
    {
        SaveGameProgressWithDelay();
    }

    private void SavePlayerProgress(int teamWon, int myteam, GameMode mode, DungeonsManager.DungeonLevel level, PlayerInfo info, DungeonsManager.DungeonLevel.LevelDrop drop, int gesturesDrawn, int duration, bool gaveUp, int currXSpeed)
    {
        SaveGameProgressWithDelay();
    }

    #endregion

    /// <summary>
    /// The numeric order matters. Range checks treat values up to Practice as idle, values below
    /// PreparingForBoss as allowing new dungeons and team changes, and 9 to 11 as boss fighting.
    /// </summary>
    public enum GameMode
    {
        Preparations = 0,
        Practice = 1,
        MyTeamWon_CleaningAfterBattle = 2,
        MyTeamWon_DroppingItem = 3,
        MyTeamWon_WaitingToPickTheItem = 4,
        MyTeamLost_Resurrecting = 5,
        WaitingForActionsFromPlayer = 6,
        DropItem = 7,
        Tutorial = 8,
        PreparingForBoss = 9,
        TalkingAtBoss = 10,
        BossFight = 11,
        TestMode = 12,
        CleaningAfterBattle = 13,
        PrepareForTheNextWave = 14,
        PrepareForDungeon = 15,
        WalkingToDungeon = 16,
        PrepareForArena = 17,
        WaitingForArenaBattle = 18,
        ArenaBattle = 19,
    }
}
