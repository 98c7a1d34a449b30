/*
 * Places the object m_Distance along the camera's forward in local space and points it toward
 * minus that forward, using the camera's up.
 */
using UnityEngine;

public class BillboardAtmosphere : Billboard
{
    public float m_Distance = 1f;

    protected override void LateUpdate()
    {
        if (CameraTracker.m_RealCameraTrm != null)
        {
            Vector3 v0 = CameraTracker.m_RealCameraTrm.position;

            m_Transform.localPosition = CameraTracker.m_RealCameraTrm.forward * m_Distance;
            m_Transform.LookAt(-CameraTracker.m_RealCameraTrm.forward, CameraTracker.m_RealCameraTrm.up);
        }
    }
}
