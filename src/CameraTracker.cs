/*
 * Drives the game camera through a chain of transforms built in Awake: CameraHolder, then
 * CameraScaler, then CameraMover, then the camera itself. Each link carries one animation channel.
 * The scaler spins in a coroutine, the mover plays Animator states while the scaler is parented to
 * a target, and the camera gets shake or zoom offsets in LateUpdate. Most static members reach the
 * single instance through m_Instance, so they need Awake to have run. PlayAnimation hands back an
 * id, and StopAnimation acts only on the current one.
 */
using UnityEngine;
using System.Collections;
using Game.Utils;
using Xft;

public class CameraTracker : MonoBehaviour 
{
    /// <summary>
    /// Values 1 to 6 are Animator states, passed as the animation integer. AnimatorEnd is their
    /// upper bound. RotateScaler marks the scaler channel, and Zoom, Shake and ShakeWorlds are
    /// offsets computed in LateUpdate.
    /// </summary>
    public enum CameraAnimation
    {
        None = 0,
        MoveBehind = 1,
        FollowBall = 2,
        FollowEffect = 3,
        MoveBehindMatrix = 4,
        HeroShowoff = 5,
        HeroShowoff50 = 6,
        AnimatorEnd = 7,

        RotateScaler = 8,
        Zoom = 9,
        Shake = 10,
        ShakeWorlds = 11,
    }

    public static Camera m_Camera = null;
    
	public static Transform m_CameraTrm;
    /// <summary>
    /// Falls back to the real camera transform until SetTransformForSun supplies another.
    /// </summary>
    public static Transform m_TransformForSun { get { return _TransformForSun == null ? m_RealCameraTrm : _TransformForSun; } }
	public static CameraTracker m_Instance;
    public static Transform m_RealCameraTrm;
    
    /// <summary>
    /// This is false while a GUI has taken the camera. IsWatchingForTheGame needs both flags true,
    /// so new animations are refused meanwhile.
    /// </summary>
    private bool m_CameraWatchingTheGame = true;
    private bool m_MainWindowVisible = true;

    public GameObject m_CameraForScreens;

    private Transform m_MoveTransform;
    private Transform m_ScalerTransform;
    private Transform m_ShakeTransform;

    private static Transform _TransformForSun;

    private Animator m_Animator;
    public GameObject m_PlanetView;
    public bool m_AnimateCamera = true;
    private bool m_IsHighQuality;

    /// <summary>
    /// These are three independent channels: offsets on the camera itself, Animator states on the
    /// mover, and rotation of the scaler.
    /// </summary>
    private CameraAnimation m_ShakeCameraAnimation = CameraAnimation.None;
    private CameraAnimation m_MoveCameraAnimation = CameraAnimation.None;
    private CameraAnimation m_ScaleCameraAnimation = CameraAnimation.None;
    private float m_Time;

    public float m_InitialShakePower = 1.0f;

    /// <summary>
    /// LateUpdate multiplies power by this scaler every frame. With power 1 and scaler 0.85, it
    /// drops under 0.01 after 29 frames and the shake ends.
    /// </summary>
    private float m_ShakePower = 20.0f;
    private float m_ShakeScaler = 1.0f;

    //Zoom
    float ZoomDistance = 0.1f;
    float ZoomDuration = 0.4f;

    //Shake
    const float ShakeAnimationCD = 3.0f;
    float m_LastShakeTime = 0.0f;

    Vector3 m_ZoomDirection;

    /// <summary>
    /// PlayAnimation returns ids from 1 to 99999, never 0, which marks a refused request. Starting
    /// from 0 the first id is 2, and after StopAllAnimations sets -1 the next is 1.
    /// </summary>
    int AnimationId;

	public static void SetTransformForSun(Transform trm) { _TransformForSun = trm; }
    /// <summary>
    /// Reapplies game speed when the window hides or a fight runs. TryToSetSpeed then forces scale
    /// 1 while hidden.
    /// </summary>
    public static void SetMainWindowVisible(bool visible) 
    { 
        m_Instance.m_MainWindowVisible = visible;
		if(!visible || GameManager.GetGameManager().IsFighting())
		{
			GameManager.GetGameManager().ApplySpeed();
		}
    }
    public void TryToSetSpeed(float speed) { GameManager.SetTimeScale(m_MainWindowVisible?speed:1.0f); }

    //Need to watch for the game
    public static bool IsWatchingForTheGame() { return m_Instance.m_CameraWatchingTheGame && m_Instance.m_MainWindowVisible; }
    public void TakeCameraForActivation() { TakeCameraForGUI(m_CameraTrm); }
    /// <summary>
    /// Reparents the camera under trm with a zeroed local pose and cancels the move animation.
    /// IsWatchingForTheGame stays false until ReturnCamera.
    /// </summary>
    public void TakeCameraForGUI(Transform trm)
    {
        m_CameraWatchingTheGame = false;
        m_RealCameraTrm.parent = trm;
        PrefabManager.MakePosAndRotIdentity(m_RealCameraTrm);
        StopAllAnimations();
    }

    /// <summary>
    /// Puts the camera back under the mover, but does not restart any animation.
    /// </summary>
    public void ReturnCamera()
    {
        m_CameraWatchingTheGame = true;
        m_RealCameraTrm.parent = m_MoveTransform;
        PrefabManager.MakePosAndRotIdentity(m_RealCameraTrm);
    }

    /// <summary>
    /// The holder copies the camera's starting local pose before the camera is moved into the chain
    /// beneath it.
    /// </summary>
    void Awake()
    {
        m_Instance = this;
        m_Camera = GetComponent<Camera>();
		GameObject trmHolder = new GameObject("CameraHolder");
		m_CameraTrm = trmHolder.transform;
		m_CameraTrm.localPosition = transform.localPosition;
		m_CameraTrm.localRotation = transform.localRotation;

        GameObject scalerHolder = new GameObject("CameraScaler");
        m_ScalerTransform = scalerHolder.transform;
        m_ScalerTransform.parent = m_CameraTrm;
        PrefabManager.MakePosAndRotIdentity(m_ScalerTransform);

        GameObject moveHolder = new GameObject("CameraMover");
        m_MoveTransform = moveHolder.transform;
        m_MoveTransform.parent = m_ScalerTransform;
        PrefabManager.MakePosAndRotIdentity(m_MoveTransform);

        m_ShakeTransform = transform;
        m_ShakeTransform.parent = m_MoveTransform;
        PrefabManager.MakePosAndRotIdentity(m_ShakeTransform);

        // Must follow creation of the mover, which receives the Animator.
        PrepareAnimator();
        m_RealCameraTrm = transform;
        m_AnimateCamera = PlayerPrefsHelper.GetAnimations();
        // m_IsHighQuality starts false, so only a stored true gets past the change check.
        ChangeHighQuality(PlayerPrefsHelper.GetHighQuality());
    }


    public static bool CanAnimateCamera() { return m_Instance.m_AnimateCamera; }
    public static void ChangeCameraAnimation(bool value)
    {
        if (m_Instance.m_AnimateCamera != value)
        {
            m_Instance.m_AnimateCamera = value;
            PlayerPrefsHelper.SetAnimations(value);
        }
    }

    public bool IsHighQuality() { return m_IsHighQuality; }
    public void ChangeHighQuality(bool high)
    {
        if (m_IsHighQuality != high)
        {
            m_IsHighQuality = high;
            SetPostEffectsActive(high);
            PlayerPrefsHelper.SetHighQuality(high);
        }
    }

    public bool SetPostEffectsActive(bool active)
    {
        return false;
    }


    /// <summary>
    /// Attaches the planet view to the camera with a zeroed local pose. Passing false detaches it
    /// to the scene root, keeping its world pose.
    /// </summary>
    public static void ChangePlanetViewParent(bool camera)
    {
        Transform trm = m_Instance.m_PlanetView.transform;
        if (camera)
        {
            trm.SetParent(m_RealCameraTrm);
            trm.localPosition = PrefabManager.Vector3Zero;
            trm.localRotation = Quaternion.identity;
        }
        else
        {
            trm.SetParent(null);
        }
    }

    public static void ChangePlanetViewState(bool visible)
    {
        m_Instance.m_PlanetView.SetActive(visible);
    }

    /// <summary>
    /// Swaps the main camera for the screenshot camera object. StopRenderingToTexture reverses both
    /// steps.
    /// </summary>
    public static void RenderToTexture()
    {
        m_Camera.enabled = false;
        m_Instance.m_CameraForScreens.SetActive(true);
    }

    public static void StopRenderingToTexture()
    {
        m_Camera.enabled = true;
        m_Instance.m_CameraForScreens.SetActive(false);
    }


    /// <summary>
    /// The Animator starts disabled and is enabled only while PlayAnimation runs an Animator state.
    /// </summary>
    void PrepareAnimator()
    {
        m_Animator = m_MoveTransform.gameObject.AddComponent<Animator>();
        m_Animator.runtimeAnimatorController = PrefabManager.GetCameraController();
        m_Animator.enabled = false;
        m_MoveTransform.gameObject.AddComponent<CameraAnimator>();
    }

    public static void PrepareForHorizontalMode()
    {
        // Side margins are capped at 0.332, so the viewport keeps at least 0.336 of the width. If
        // the reference aspect were 1.5 at 1920x1080: 1.5/3*1080/1920 = 0.28125 per side, leaving
        // a width of 0.4375.
        float value = Mathf.Min(0.332f, FENNOVO.GUIMan.GetRefAspectForCurrMode() / 3.0f * Screen.height / Screen.width);
        m_Camera.rect = new Rect(value, 0.0f, 1.0f - 2.0f * value, 1.0f);
    }

    public static void PrepareForVerticalMode()
    {
        m_Camera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
    }

    /// <summary>
    /// animation only marks the channel busy. The motion is always a 180-degree turn about Y after
    /// a 0.02 s delay.
    /// </summary>
    public void PlayScalerAnimation(CameraAnimation animation, float duration)
    {
        if (m_ScaleCameraAnimation != CameraAnimation.None || !IsWatchingForTheGame())
        {
            return;
        }

        m_ScaleCameraAnimation = animation;

        AnimationsManager.m_Instance.StartCoroutine(RotateScaler(Vector3.up * 180, duration, 0.02f));
    }

    public bool IsAnyScalerAnimation()
    {
        return !(m_ScaleCameraAnimation == CameraAnimation.None);
    }

    /// <summary>
    /// Delay is taken out of duration, so duration 1 rotates over 0.98 s using game delta time.
    /// When the loop finishes, the angle snaps back to zero unless a move animation is still
    /// running.
    /// </summary>
    IEnumerator RotateScaler(Vector3 finalEuler, float duration, float delay)
    {
        yield return new WaitForSeconds(delay);
        duration -= delay;
        float t = 0.0f;
        GameManager.GetGameManager().SetAutoUpdateFog(true);
        while (t < duration)
        {
            t += GameManager.m_LastDeltaTime;
            m_ScalerTransform.localEulerAngles = finalEuler * (t / duration);
            yield return PrefabManager.m_WaitForEndOfFrame;
        }
        
        m_ScalerTransform.localEulerAngles = m_MoveCameraAnimation == CameraAnimation.None ? PrefabManager.Vector3Zero : finalEuler;
        m_ScaleCameraAnimation = CameraAnimation.None;
        GameManager.GetGameManager().SetAutoUpdateFog(false);
    }

    /// <summary>
    /// Camera animations must be enabled, and the scaler and move channels must be idle while the
    /// game is watched.
    /// </summary>
    bool CanStartNewAnimation()
    {
        return m_AnimateCamera && !IsAnyScalerAnimation() && IsWatchingForTheGame() && m_MoveCameraAnimation == CameraAnimation.None;
    }
    /// <summary>
    /// Returns 0 if refused. Animator types re-parent the scaler to trm, so the whole chain below
    /// follows trm. Other types only mark the move channel busy, yet still get an id.
    /// </summary>
    public int PlayAnimation(Transform trm, CameraAnimation animation)
    {
        if (!CanStartNewAnimation())
        {
            return 0;
        }

        m_MoveCameraAnimation = animation;
        m_Time = 0.0f;
        if (animation > CameraAnimation.None && animation < CameraAnimation.AnimatorEnd)
        {
            m_ScalerTransform.parent = trm;
            m_ScalerTransform.localPosition = PrefabManager.Vector3Zero;
            m_ScalerTransform.localRotation = Quaternion.identity;
            m_Animator.enabled = true;
            GameManager.GetGameManager().SetAutoUpdateFog(true);
            AnimationsManager.m_Instance.StartCoroutine(PlayAnimationInOneFram((int)animation));
        }
        return AnimationId = (AnimationId + 1) % 99999 + 1;
    }

    /// <summary>
    /// The state integer is set only after the current frame ends.
    /// </summary>
    IEnumerator PlayAnimationInOneFram(int anim)
    {
        yield return PrefabManager.m_WaitForEndOfFrame;
        m_Animator.SetInteger(AnimationsManager.Key_Animation, anim);
    }

    /// <summary>
    /// Skips the cooldown but stamps the shake time. A scaler of 0.99 or less guarantees the power
    /// decays.
    /// </summary>
    public void PlayShakeAnimation(float power, float scaler)
    {
        if (!IsWatchingForTheGame())
        {
            return;
        }

        m_ShakeCameraAnimation = CameraAnimation.Shake;
        m_ShakePower = m_InitialShakePower * power;
        m_LastShakeTime = GameManager.m_LastRealTime;
        m_ShakeScaler = Mathf.Min(0.99f, scaler);
        m_Time = 0.0f;
    }

    /// <summary>
    /// Unlike the other PlayAnimation, this ignores the animation setting and the other channels.
    /// Zoom needs a non-null monster. It resets m_Time, which the move channel shares.
    /// </summary>
    public void PlayAnimation(MonsterOnTheField monster, MonsterOnTheField target, CameraAnimation animation)
    {
        if (!IsWatchingForTheGame())
        {
            return;
        }
        switch (animation)
        {
            case CameraAnimation.Shake:
                // Inside the 3 s cooldown a Shake request is dropped and the channel is left
                // unchanged.
                if (GameManager.m_LastRealTime - m_LastShakeTime > ShakeAnimationCD)
                {
                    m_ShakePower = m_InitialShakePower;
                    m_LastShakeTime = GameManager.m_LastRealTime;
                    m_ShakeScaler = 0.85f;
                }
                else
                {
                    return;
                }
                break;

            case CameraAnimation.Zoom:
                // The direction to the monster's parent is expressed in the camera's local space
                // and not normalized, so the zoom reach grows with distance.
                m_ZoomDirection = m_ShakeTransform.InverseTransformVector(monster.GetParent().position - m_ShakeTransform.position);
                break;
        }

        m_ShakeCameraAnimation = animation;
        m_Time = 0.0f;
    }

    /// <summary>
    /// Power and scaler are set even when the call above returned early and left the channel
    /// unchanged.
    /// </summary>
    public void PlayShakeAnimationForChangingWorlds()
    {
        PlayAnimation(null, null, CameraAnimation.ShakeWorlds);
        m_ShakePower = m_InitialShakePower / 2.0f;
        m_ShakeScaler = 0.99f;
    }

    public void StopShakeAnimationForChangingWorlds()
    {
        m_ShakeTransform.localPosition = PrefabManager.Vector3Zero;
        m_ShakeCameraAnimation = CameraAnimation.None;
    }

    /// <summary>
    /// Hard reset of the move channel only; shake offsets and a running scaler spin continue.
    /// AnimationId -1 makes any StopAnimation with an older id do nothing.
    /// </summary>
    void StopAllAnimations()
    {
        m_Animator.SetInteger(AnimationsManager.Key_Animation, 0);
        m_Animator.enabled = false;
        m_ScalerTransform.parent = m_CameraTrm;
        PrefabManager.MakeTransformIdentity(m_ScalerTransform);
        PrefabManager.MakeTransformIdentity(m_MoveTransform);
        AnimationId = -1;
        m_MoveCameraAnimation = CameraAnimation.None;
        GameManager.GetGameManager().ApplySpeed();
    }

    /// <summary>
    /// After the delay it zeroes the scaler and mover poses and refreshes the fog once.
    /// </summary>
    IEnumerator ReturnCameraInOneFrame(float delay)
    {
        yield return new WaitForSeconds(delay);
        PrefabManager.MakeTransformIdentity(m_ScalerTransform);
        PrefabManager.MakeTransformIdentity(m_MoveTransform);
        GameManager.GetGameManager().UpdateFog();
    }

    /// <summary>
    /// Callers must pass the id PlayAnimation returned. Reparenting by parent assignment keeps the
    /// world pose, so the camera stays where the animation left it until the delayed reset.
    /// </summary>
    public void StopAnimation(int animId, float delay = 0.6f)
    {
        if (AnimationId != animId)
        {
            return;
        }
        if (m_MoveCameraAnimation > CameraAnimation.None && m_MoveCameraAnimation < CameraAnimation.AnimatorEnd)
        {
            m_Animator.SetInteger(AnimationsManager.Key_Animation, 0);
            m_Animator.enabled = false;
            m_ScalerTransform.parent = m_CameraTrm;
            GameManager.GetGameManager().SetAutoUpdateFog(false);
            if (delay >= 0.0f || !CanStartNewAnimation())
            {
                AnimationsManager.m_Instance.StartCoroutine(ReturnCameraInOneFrame(delay));
            }
        }
        m_MoveCameraAnimation = CameraAnimation.None;
    }

    void ShakeAnimationEnded()
    {
        m_ShakeCameraAnimation = CameraAnimation.None;
    }

    /// <summary>
    /// Only the move channel counts here.
    /// </summary>
    public static bool AreAnyAnimations()
    {
        return !(m_Instance.m_MoveCameraAnimation == CameraAnimation.None);
    }

    /// <summary>
    /// Time.deltaTime is scaled by game speed. m_Time is reset by any PlayAnimation or
    /// PlayShakeAnimation call, which can restart a running shake or zoom.
    /// </summary>
    void LateUpdate()
    {
        if (m_ShakeCameraAnimation == CameraAnimation.None)
        {
            return;
        }
        m_Time += UnityEngine.Time.deltaTime;
        switch (m_ShakeCameraAnimation)
        {
            case CameraAnimation.ShakeWorlds:
                m_ShakePower *= m_ShakeScaler;
                if (m_ShakePower <= 0.01f)
                {
                    m_ShakeTransform.localPosition = PrefabManager.Vector3Zero;
                    ShakeAnimationEnded();
                }
                else
                {
                    // Each axis gets (1 to 2) × sin(-0.5 to 0.5) × power, so roughly ±0.96 ×
                    // power. From half of power 1 at 0.99 per frame, it lasts about 390 frames.
                    m_ShakeTransform.localPosition = ((Random.value + 1.0f) * Mathf.Sin(Random.value - 0.5f) * m_ShakePower) * Vector3.right +
                                                     ((Random.value + 1.0f) * Mathf.Sin(Random.value - 0.5f) * m_ShakePower) * Vector3.up;
                }
                break;
            case CameraAnimation.Shake:
                m_ShakePower *= m_ShakeScaler;
                if (m_ShakePower <= 0.01f)
                {
                    m_ShakeTransform.localPosition = PrefabManager.Vector3Zero;
                    ShakeAnimationEnded();
                }
                else
                {
                    // At 25 rad/s one sway takes about 0.25 s, and the swing shrinks per frame,
                    // not per second.
                    m_ShakeTransform.localPosition = Vector3.right * Mathf.Sin(m_Time * 25.0f) * m_ShakePower;
                }
                break;

            case CameraAnimation.Zoom:
                if (m_Time >= ZoomDuration)
                {
                    m_ShakeTransform.localPosition = PrefabManager.Vector3Zero;
                    ShakeAnimationEnded();
                }
                else
                {
                    // Rises from 0 to ZoomDistance at 0.2 s and back over 0.4 s. A monster 10
                    // units away peaks at a 1 unit offset.
                    float a = Mathf.Sin(m_Time / ZoomDuration * Mathf.PI) * ZoomDistance;
                    m_ShakeTransform.localPosition = m_ZoomDirection * a;
                }
                break;
        }
    }
}
