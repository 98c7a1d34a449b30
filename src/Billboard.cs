/*
 * Each late update turns the object to face along the camera's view, using the camera's up.
 */
using UnityEngine;

public class Billboard : TransformBase
{
    protected virtual void LateUpdate()
    {
        if (CameraTracker.m_RealCameraTrm != null)
        {
            m_Transform.LookAt(m_Transform.position - CameraTracker.m_RealCameraTrm.forward, CameraTracker.m_RealCameraTrm.up);
        }
    }
}
