/*
 * Manages the UI camera and the per-page cameras, and borrows the game camera from CameraTracker
 * for summon animations on m_ActiveMonster's Animator. Awake sets the static instance and camera,
 * disables the animator, and deactivates all page cameras.
 */
using UnityEngine;

public class CameraTrackerUI : MonoBehaviour {

    public enum CameraPage
    {
        Store,
        Monsters,
        Game,
        Quests,
        Social,
        Info
    }

    public static CameraTrackerUI m_Instance;

    public Camera MainCamera;
    public Camera[] m_PageCameras;

    public static Camera m_Camera;

	private static Transform _CameraTrm;
	/// <summary>
	/// Returns CameraTracker's holder until Awake stores the UI camera's transform.
	/// </summary>
	public static Transform m_CameraTrm { get { return _CameraTrm != null ? _CameraTrm : CameraTracker.m_CameraTrm; } }

    public Transform m_ActiveMonster;
    public Transform m_CameraMoverForModel;
    public Transform m_MonsterSummon;
    public Transform m_MonsterSummon2;
    public Transform m_StoryPlaceHolder;

    public Transform m_MainTransformForRotation;
    
    private Animator m_CameraAnimator;

    /// <summary>
    /// Indexed by the page type's integer value, so m_PageCameras needs a non-null entry at that
    /// index.
    /// </summary>
    public void SetPageCamera(FENNOVO.WinMain.PageType type, bool active)
	{
        m_PageCameras[(int)type].gameObject.SetActive(active);
	}

    /// <summary>
    /// Needs m_ActiveMonster's Animator. StopSummonAnimation hands the camera back to
    /// CameraTracker.
    /// </summary>
    public void StartSummonAnimation()
    {
        CameraTracker.m_Instance.TakeCameraForGUI(m_MonsterSummon2);        
        PrefabManager.MakePosAndRotIdentity(m_MonsterSummon2);
        m_CameraAnimator.enabled = true;
		m_CameraAnimator.SetInteger(AnimationsManager.Key_Animation, 1);
	}

    public void StartSummon2Animation()
    {
        m_CameraAnimator.enabled = true;
        m_CameraAnimator.SetInteger(AnimationsManager.Key_Animation, 2);
    }

    public void StopSummonAnimation()
    {
        CameraTracker.m_Instance.ReturnCamera();
        m_CameraAnimator.SetInteger(AnimationsManager.Key_Animation, 0);
		m_CameraAnimator.enabled = false;
	}

    public void HideUICamera(bool hide)
    {
        m_Camera.enabled = !hide;
    }

    void Awake()
    {
        m_Instance = this; 
        m_Camera = MainCamera;
		_CameraTrm = MainCamera.transform;

        // Without m_ActiveMonster the animator stays null, and the summon methods would fail.
        if (m_ActiveMonster != null)
        {
            m_CameraAnimator = m_ActiveMonster.GetComponent<Animator>();
            m_CameraAnimator.enabled = false;
        }
        
        for (int i = 0; i < m_PageCameras.Length; i ++)
        {
            if (m_PageCameras[i] != null)
            {
                m_PageCameras[i].gameObject.SetActive(false);
            }
        }
    }

}
