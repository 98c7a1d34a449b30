/*
 * Base for pooled prefab instances. PrepareObject stores the PrefabInfo and its owner. Returning
 * the instance, directly or after a delay, goes through the virtual PrefabIsAboutToBeReturned,
 * which hands it back to PrefabInfo and fires a one-shot destroy callback. Subclasses hook into
 * CustomStart and PrefabWasReturnedToBuffer.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class PrefabInfoInitializer : TransformBase
{
    protected PrefabManager.PrefabInfo m_Info;
    object m_InfoOwner;
    public UnityAction<PrefabInfoInitializer> m_DestroyCallback;
    public void PrepareObject(PrefabManager.PrefabInfo info)
    {
        m_Info = info;
        // The owner is cached so the parameterless ReturnPrefab can reuse it later.
        m_InfoOwner = info.m_Owner;
    }

    public void ReturnPrefab(object owner)
    {
        PrefabIsAboutToBeReturned(owner);
    }
    protected void ReturnPrefab()
    {
        ReturnPrefab(m_InfoOwner);
    }

    protected virtual void PrefabIsAboutToBeReturned(object owner)
    {
        m_Info.ReturnPrefab(owner);
        if (m_DestroyCallback!=null)
        {
            m_DestroyCallback(this);
            m_DestroyCallback = null;// calling return - clears automatically
        }
    }
    protected IEnumerator DestroyObject(float timeOut)
    {
        yield return new WaitForSeconds(timeOut);
        ReturnPrefab();
    }
    
    public virtual void PrefabWasReturnedToBuffer()
    {
    }
    protected virtual void OnDisable()
    {
        // Disabling resets the opt-out, so a reused instance auto-destroys again by default.
        m_DontAutoDestroy = false;
    }
    protected void ReturnPrefab(float delay)
    {
        // Delays of 0.01 or less return the prefab at once, without a coroutine.
        if (delay > 0.01f)
            AnimationsManager.m_Instance.StartCoroutine(DestroyObject(delay));
        else ReturnPrefab();
    }

    public virtual void CustomStart()
    {
    }
    protected bool m_DontAutoDestroy;
    public void DontAutoDestroy()
    {
        m_DontAutoDestroy = true;
    }
}
