/*
 * Holds public methods that slow time down and play the RotateScaler camera animation, and
 * UnfreezeCamera, which asks the GameManager to reapply its speed. The duration is divided by the
 * time scale read before slowing, so duration 2 at scale 0.5 passes 4.
 */
using UnityEngine;

public class CameraAnimator : MonoBehaviour
{
    public const float MatrixSlowDown = 0.3f;

    public void RotateLikeMatrix(float duration)
    {
        float ts = Time.timeScale;
        GameManager.SetTimeScale(MatrixSlowDown * ts);
        CameraTracker.m_Instance.PlayScalerAnimation(CameraTracker.CameraAnimation.RotateScaler, duration / ts);
    }

    public void RotateLikeMatrix50(float duration)
    {
        float ts = Time.timeScale;
        GameManager.SetTimeScale(0.5f * ts);
        CameraTracker.m_Instance.PlayScalerAnimation(CameraTracker.CameraAnimation.RotateScaler, duration / ts);
    }

    public void RotateCamera(float duration)
    {
        CameraTracker.m_Instance.PlayScalerAnimation(CameraTracker.CameraAnimation.RotateScaler, duration);
    }

    public void UnfreezeCamera()
    {
        GameManager.GetGameManager().ApplySpeed();
    }
}
