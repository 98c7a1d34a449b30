/*
 * Pooled object that returns its prefab m_iTimeOut seconds after CustomStart unless
 * DontAutoDestroy was called; the delay coroutine runs on AnimationsManager.
 */
using UnityEngine;

public class ObjDestruction : PrefabInfoInitializer
{
    public float m_iTimeOut = 5;
    void Launch()
    {
        if (m_Info == null)
            Debug.LogError("PrefabInfo wasn't initialized for "+gameObject);
        else
            AnimationsManager.m_Instance.StartCoroutine(DestroyObject(m_iTimeOut));
    }
    public override void CustomStart()
    {
        base.CustomStart();
        if (!m_DontAutoDestroy)
            Launch();
    }
}
