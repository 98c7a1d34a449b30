/*
 * Runs the coroutines behind several static animation helpers on one scene instance: straight-line
 * projectile flights with optional camera follow, a one-second UI scale pop, planet skin updates,
 * and the victory sequence that teleports the enemy team out and animates a world change. The
 * victory path goes from PlayEveeVictory to PlayEveeVictoryPrivate, which waits for
 * AnimateChangingWorlds. That method runs AnimateMovingFar first and ShowMessagesAfterEvee last.
 * The world change waits on the GUI through m_RemoveBlackClb, and cannot get past the black screen
 * until the GUI supplies that callback.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;
using FENNOVO;
using System;
using UnityEngine.UI;

public class AnimationsManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; every static helper starts its coroutine on this instance, so an
    /// AnimationsManager must have awoken before any of them is called.
    /// </summary>
    public static AnimationsManager m_Instance;

    public const int VikyAnimation_Default = 0;
    public const int VikyAnimation_Talking = 1;
    public const int VikyAnimation_Cool = 2;
    public const int VikyAnimation_Sad = 3;

    public const int SciraAnimation_Default = 0;
    public const int SciraAnimation_LookingAround = 1;
    public const int SciraAnimation_Cool = 2;

    public const int BaronAnimation_Default = 0;
    public const int BaronAnimation_Talking = 1;

    /// <summary>
    /// Holds the callback the GUI hands over once the change-world black screen is up;
    /// AnimateChangingWorlds polls it for non-null and later invokes it to take the screen down.
    /// </summary>
    private UnityAction m_RemoveBlackClb;

    private void Awake()
    {
        m_Instance = this;
    }

    /// <summary>
    /// Yields the shared end-of-frame wait once, then invokes the callback.
    /// </summary>
    private static IEnumerator WaitOneFrame(UnityAction callback)
    {
        yield return PrefabManager.m_WaitForEndOfFrame;
        callback.Invoke();
    }

    public static void CallMethodAfterOneFrame(UnityAction callback)
    {
        m_Instance.StartCoroutine(WaitOneFrame(callback));
    }

    public static void LaunchBallMethod(
        PrefabManager.AssetPathInfo assetInfo,
        BattleManager battleManager, Vector3 fromP, Vector3 toP, float time,
        bool destroy, object owner, bool inverse, bool canAnimate = false)
    {
        m_Instance.StartCoroutine(LaunchBall(
            assetInfo,
            battleManager,
            fromP,
            toP,
            time,
            destroy,
            owner,
            inverse,
            canAnimate));
    }

    /// <summary>
    /// Moves a BallOnHitEffect object from assetInfo in a straight line from fromP to toP over time
    /// seconds of GameManager.m_LastDeltaTime. On arrival, when destroy is set, it plays the hit
    /// effect, stops any camera follow and hands the object back through ReturnPrefab with owner.
    /// </summary>
    public static IEnumerator LaunchBall(
        PrefabManager.AssetPathInfo assetInfo, BattleManager battleManager, Vector3 fromP, Vector3 toP, float time,
        bool destroy, object owner, bool inverse, bool canAnimate)
    {
        PrefabManager.PrefabInfoWithComponent<BallOnHitEffect> pInfo
            = assetInfo.GetInstantiatedPrefabFromAssetInfo(
                PrefabManager.GetPrefabWithComponent<BallOnHitEffect>,
                null,
                owner) as PrefabManager.PrefabInfoWithComponent<BallOnHitEffect>;
        int animId = 0;
        // Camera following needs a forward (non-inverse) throw and either CanAnimateCamera(0.3f)
        // or AlwaysPlayCoolEffects; the &= means a caller's true can only be narrowed here, never
        // widened.
        canAnimate &= !inverse && (HelpMethods.CanAnimateCamera(0.3f) || battleManager.AlwaysPlayCoolEffects());
        // Inverse flips the flight so the ball travels from toP back to fromP.
        if (inverse)
        {
            Vector3 t = toP;
            toP = fromP;
            fromP = t;
        }
        if (canAnimate)
        {
            // Only flights of at least one second get a FollowBall camera animation; otherwise
            // animId stays 0, which tells the arrival step there is nothing to stop.
            if (time >= 1f)
            {
                animId = CameraTracker.m_Instance.PlayAnimation(pInfo.m_Transform, CameraTracker.CameraAnimation.FollowBall);
            }
        }
        Vector3 center = (toP + fromP) / 2f;
        pInfo.m_Transform.localPosition = fromP;
        pInfo.m_Transform.LookAt(toP, center);
        float t2 = 0;
        while (true)
        {
            t2 += GameManager.m_LastDeltaTime;
            // sc is the finished fraction of the flight; e.g. time 2 and t2 0.5 give 0.25, a
            // quarter of the way.
            float sc = t2 / time;
            if (sc >= 1f)
            {

                if (destroy)
                {
                    if (pInfo.m_Component != null)
                    {
                        pInfo.m_Component.PlayOnHit();
                    }
                    if (animId != 0)
                    {
                        CameraTracker.m_Instance.StopAnimation(animId);
                    }
                    pInfo.ReturnPrefab(owner);
                }
                break;
            }

            pInfo.m_Transform.localPosition = Vector3.Lerp(fromP, toP, sc);
            yield return PrefabManager.m_WaitForEndOfFrame;
        }
    }

    /// <summary>
    /// Animator parameter and state names hashed once, so callers pass ints instead of rehashing
    /// strings.
    /// </summary>
    public static readonly int Animation_Attack = Animator.StringToHash("Attack");
    public static readonly int Animation_TakeDamage = Animator.StringToHash("TakeDamage");
    public static readonly int Animation_Dead = Animator.StringToHash("Dead");
    public static readonly int Animation_Appear = Animator.StringToHash("Appear");
    public static readonly int Animation_Disappear = Animator.StringToHash("Disappear");
    public static readonly int Animation_FireWave = Animator.StringToHash("Wave");
    public static readonly int Animation_Phoenix = Animator.StringToHash("Phoenix");
    public static readonly int Animation_AnyState = Animator.StringToHash("AnyState");
    public static readonly int Animation_Rotation = Animator.StringToHash("Rotation");
    public static readonly int Animation_Run = Animator.StringToHash("Run");
    public static readonly int Key_Animation = Animator.StringToHash("Animation");

    public static Color m_BlueButtonSecondColor = new Color(0f, 0.6431373f, 1f, 1f);


    /// <summary>
    /// Pops a UI element with a one-second scale animation that ends at scale one.
    /// </summary>
    public static void AnimateRectTransform(RectTransform trm)
    {
        m_Instance.StartCoroutine(AnimateScale(trm, 1f));
    }

    /// <summary>
    /// Each frame maps the elapsed fraction through SunnyFunctions.GetSinScaleFromTime to get a
    /// uniform scale; once the fraction reaches 1 the scale is set to exactly one, so the element
    /// never ends on an intermediate value.
    /// </summary>
    private static IEnumerator AnimateScale(RectTransform trm, float duration)
    {
        float t = 0f;
        while (true)
        {
            t += GameManager.m_LastDeltaTime;
            float sc = t / duration;
            if (sc >= 1f)
            {
                trm.localScale = PrefabManager.Vector3One;
                break;
            }
            sc = SunnyFunctions.GetSinScaleFromTime(sc);
            trm.localScale = PrefabManager.Vector3One * sc;
            yield return PrefabManager.m_WaitForEndOfFrame;
        }
    }

    /// <summary>
    /// Progress is saved and all windows but the main one are closed before any part of the victory
    /// animation runs.
    /// </summary>
    public static void PlayEveeVictory(GameManager manager, BattleManager bm)
    {
        manager.SaveProgress();
        manager.GetGUIMan().CloseAllWindowsButMain();
        m_Instance.StartCoroutine(m_Instance.PlayEveeVictoryPrivate(manager, bm));
    }

    /// <summary>
    /// Hides HP bars, spawns a teleport effect at slot 0 of team 1, then waits 3.2 s and afterwards
    /// until the battle reports it can reset. It then clears team 1, runs the world change, shows
    /// the victory window, returns control to the player and finally restores the HP bars.
    /// </summary>
    private IEnumerator PlayEveeVictoryPrivate(GameManager manager, BattleManager bm)
    {
        manager.HideHPBars(true);
        Transform parent = manager.GetTeamSlotTransform(1, 0);
        PrefabManager.GetTeleportEffect(parent);
        yield return new WaitForSeconds(3.2f);
        while (!bm.IsReadyForReset())
        {
            yield return PrefabManager.m_WaitForEndOfFrame;
        }
        bm.ClearTeam(1);
        yield return PrefabManager.Coroutine_WaitForSeconds1;
        // Yielding on StartCoroutine makes the victory window wait until the whole world change
        // has finished.
        yield return StartCoroutine(AnimateChangingWorlds(manager));
        yield return PrefabManager.Coroutine_WaitForSeconds1;
        PlayerInfo playerInfo = manager.GetPlayerInfo();
        manager.GetGUIMan().ShowMatchOverEvee(
            WinMatchOver.MatchResult.Victory,
            manager.m_LaunchingLevel,
            playerInfo.m_PlayerLevel);
        manager.SetGameMode(GameManager.GameMode.WaitingForActionsFromPlayer);
        manager.GetGUIMan().ReturnContainers();
        manager.HideHPBars(false);
    }

    public void ChangeWorld(GameManager manager)
    {
        StartCoroutine(AnimateChangingWorlds(manager));
    }

    /// <summary>
    /// Passed to ShowChangeWorld; when the GUI invokes it with the black-screen removal callback,
    /// the wait in AnimateChangingWorlds is released.
    /// </summary>
    private void BlackScreenIsUp(UnityAction callback)
    {
        m_RemoveBlackClb = callback;
    }

    /// <summary>
    /// Hides GUI containers, calls ChangeCameraForWorld(9, false) and fades the atmosphere color
    /// scale from 0 to 1 over 1.5 seconds. It then waits for the camera change to finish, starts
    /// the shake and holds for one more second.
    /// </summary>
    private IEnumerator AnimateMovingFar(GameManager manager)
    {
        // Reset before ShowChangeWorld is called, so the later null check waits for a fresh
        // callback rather than one left over from an earlier run.
        m_RemoveBlackClb = null;
        GUIMan guiMan = manager.GetGUIMan();
        guiMan.HideContainers(true);
        manager.ChangeCameraForWorld(9, false);
        Atmosphere.SetActive(true);
        float t = 0f;
        while (t < 1.5f)
        {
            t += GameManager.m_LastDeltaTime;
            Atmosphere.ChangeColorScale(t / 1.5f);
            yield return PrefabManager.m_WaitForEndOfFrame;
        }
        while (manager.IsCameraChanging())
        {
            yield return PrefabManager.Coroutine_WaitForSeconds01;
        }
        CameraTracker.m_Instance.PlayShakeAnimationForChangingWorlds();
        yield return PrefabManager.Coroutine_WaitForSeconds1;
    }

    public IEnumerator AnimateChangingWorlds(GameManager manager)
    {
        yield return StartCoroutine(AnimateMovingFar(manager));
        List<MonsterOnTheField> mfs = manager.GetMyTeamMonsters();
        GameObject allModelsParent = manager.GetTeamTransform(0).gameObject;
        Transform tfmParent = manager.m_Transform;
        Transform[] teamTrm = manager.GetTeamSlotsTransform(0);
        float t = 0f;
        // Over 3 seconds the manager transform grows from 1 to 15 and each occupied team slot from
        // 1 to 2; at t = 1.5, dt = 0.5 gives 8 and 1.5. teamTrm must have at least as many slots
        // as mfs has monsters.
        while (t < 3f)
        {
            t += GameManager.m_LastDeltaTime;
            float dt = t / 3f;
            tfmParent.localScale = PrefabManager.Vector3One * (1 + 14 * dt);
            Vector3 scV = PrefabManager.Vector3One * (1 + 1 * dt);
            for (int a = 0; a < mfs.Count; a++)
            {
                teamTrm[a].localScale = scV;
            }
            yield return PrefabManager.m_WaitForEndOfFrame;
        }
        manager.GetGUIMan().ShowChangeWorld(BlackScreenIsUp);
        // Polls each frame until BlackScreenIsUp has stored the removal callback.
        while (m_RemoveBlackClb == null)
        {
            yield return PrefabManager.m_WaitForEndOfFrame;
        }
        CameraTracker.m_Instance.StopShakeAnimationForChangingWorlds();
        allModelsParent.SetActive(false);
        // With models hidden and post effects off, the scene renders to texture across three
        // end-of-frame waits. Post effects are switched back on only when the earlier
        // SetPostEffectsActive(false) call returned true.
        CameraTracker.RenderToTexture();
        Atmosphere.ChangeColorScale(1.5f);
        bool postEffects = CameraTracker.m_Instance.SetPostEffectsActive(false);
        yield return PrefabManager.m_WaitForEndOfFrame;
        yield return PrefabManager.m_WaitForEndOfFrame;
        yield return PrefabManager.m_WaitForEndOfFrame;
        CameraTracker.StopRenderingToTexture();
        CameraTracker.ChangePlanetViewState(true);
        if (postEffects)
        {
            CameraTracker.m_Instance.SetPostEffectsActive(true);
        }
        // While the screen is still black, applies the planet skin for the player's current level
        // and puts slot scales, models and manager scale back to one.
        ChangeWorldTexture(manager, manager.GetPlayerInfo().m_PlayerLevel);
        for (int a = 0; a < mfs.Count; a++)
        {
            teamTrm[a].localScale = PrefabManager.Vector3One;
        }
        allModelsParent.SetActive(true);
        tfmParent.localScale = PrefabManager.Vector3One;
        Atmosphere.SetActive(false);

        // The black screen is removed only after PrefabManager has finished loading, so nothing is
        // still loading when the new world is shown.
        while (PrefabManager.IsLoadingAnything())
        {
            yield return PrefabManager.m_WaitForEndOfFrame;
        }
        m_RemoveBlackClb.Invoke();
        manager.ChangeCameraForWorld(7, true);
        CameraTracker.ChangePlanetViewParent(false);
        yield return new WaitForSeconds(3);
        manager.ChangeCameraForWorld(8);
        while (manager.IsCameraChanging())
        {
            yield return PrefabManager.Coroutine_WaitForSeconds01;
        }
        // The tutorial message plays only when the player has a tutorial object, and the sequence
        // waits for it to finish.
        if (manager.GetPlayerInfo().m_Tutorial != null)
        {
            yield return StartCoroutine(manager.GetPlayerInfo().m_Tutorial.ShowMessageAfterDefeatingEvee(this));
        }
        yield return new WaitForSeconds(2f);
        manager.SetDefaultCameraAndLaunchPoint();
        yield return PrefabManager.Coroutine_WaitForSeconds05;
        CameraTracker.ChangePlanetViewParent(true);
        CameraTracker.ChangePlanetViewState(false);
        while (manager.IsCameraChanging())
        {
            yield return PrefabManager.Coroutine_WaitForSeconds01;
        }

        yield return StartCoroutine(ShowMessagesAfterEvee(manager));
    }

    /// <summary>
    /// Plays the wave's after-battle talks only while the completion count for the level is below 1
    /// and m_TalksAfter is non-empty. m_DungeonWave is read as one-based, so wave 1 uses index 0.
    /// </summary>
    private IEnumerator ShowMessagesAfterEvee(GameManager manager)
    {
        DungeonsManager.DungeonWave wave = manager.m_LaunchingLevel.m_DungeonWaves[manager.m_DungeonWave - 1];
        int count = manager.GetPlayerInfo().GetGlobalStatistics().GetDungeonCompeletionTime(manager.m_LaunchingLevel);

        if (count < 1 && wave.m_Params.m_TalksAfter != null && wave.m_Params.m_TalksAfter.Count > 0)
        {
            yield return StartCoroutine(manager.ShowMessagesAndPerformAction(wave.m_Params.m_TalksAfter, null));
        }
    }

    private void ChangeWorldTexture(GameManager manager, int newLevel)
    {
        PrefabManager.m_Instance.ChangePlanetSkin(newLevel);
        manager.UpdateWorldSkin();
    }

    /// <summary>
    /// Swaps the planet skin at once and skips the timed wait when waitTime is 0 or less. It then
    /// waits for PrefabManager loading to finish and resets the launch camera before calling
    /// callback.
    /// </summary>
    private IEnumerator UpdatePlanet(GameManager manager, int newLevel, UnityAction callback, float waitTime)
    {
        ChangeWorldTexture(manager, newLevel);
        if (waitTime > 0)
        {
            yield return new WaitForSeconds(waitTime);
        }
        while (PrefabManager.IsLoadingAnything())
        {
            yield return PrefabManager.m_WaitForEndOfFrame;
        }
        manager.SetLaunchCamera(false);

        callback();
    }

    /// <summary>
    /// callback must not be null, since UpdatePlanet invokes it directly.
    /// </summary>
    public static void ChangePlanetWorld(GameManager manager, int newLevel, UnityAction callback, float waitTime = 0f)
    {
        m_Instance.StartCoroutine(m_Instance.UpdatePlanet(manager, newLevel, callback, waitTime));
    }
}
