/*
 * Aims a self-destructing object at a point and stretches m_ScaleTrm along local z to the
 * distance: distance 40 with default 20 gives z-scale 2.
 */
using UnityEngine;

public class ObjLookDistance : ObjDestruction
{
    public Transform m_ScaleTrm;
    public float m_DefaultDistance = 20;
    public void SetLookAt(Vector3 pos)
    {
        var direction = pos - m_Transform.position;
        m_ScaleTrm.localScale = new Vector3(1, 1, direction.magnitude / m_DefaultDistance);
        m_Transform.LookAt(pos, PrefabManager.GetLookVectorProjection(m_Transform.up, direction).normalized);
    }
}
