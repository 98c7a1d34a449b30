/*
 * Pooled effect that starts a CameraTracker follow animation on m_FollowTransform and stops it
 * just before the prefab is returned.
 */
using UnityEngine;

public class ObjCameraFollower : ObjDestruction
{
    public Transform m_FollowTransform;
    int m_AnimId;

    public void StartCameraAnimation()
    {
        m_AnimId = CameraTracker.m_Instance.PlayAnimation(m_FollowTransform,CameraTracker.CameraAnimation.FollowEffect);
    }
    protected override void PrefabIsAboutToBeReturned(object owner)
    {
        // Stops the animation by the id stored at start, before the base class returns the prefab.
        CameraTracker.m_Instance.StopAnimation(m_AnimId, 0.6f);
        base.PrefabIsAboutToBeReturned(owner);
    }
}
