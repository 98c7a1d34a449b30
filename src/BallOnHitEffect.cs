/*
 * Spawns the hit effect described by m_Info at this ball's local position and rotation,
 * multiplying the spawned object's existing scale by the given factor.
 */
using UnityEngine;

public class BallOnHitEffect : TransformBase
{
    public PrefabManager.AssetPathInfo m_Info;

    public void PlayOnHit(float scale = 1f)
    {
        PrefabManager.PrefabInfoGameObject pInfo
            = m_Info.GetInstantiatedPrefabFromAssetInfo(
                PrefabManager.GetPrefabInfoWithInitializer,
                null,
                this) as PrefabManager.PrefabInfoGameObject;
        pInfo.m_Transform.localPosition = m_Transform.localPosition;
        pInfo.m_Transform.localRotation = m_Transform.localRotation;
        pInfo.m_Transform.localScale *= scale;
    }
}
