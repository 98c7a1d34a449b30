/*
 * Plain pooled object that tracks activation; ReturnClass hands the object to m_MainLink and then
 * marks it deactivated through the overridable hook.
 */
using UnityEngine;

public class ReusableClass {

    public PrefabManager.InstantiatedClasses m_MainLink;
    bool m_Activated = false;
    public bool IsActivated()
    {
        return m_Activated;
    }
    public virtual void ClassWasActivated()
    {
        m_Activated = true;
    }
    public virtual void ClassWasDeactivated()
    {
        m_Activated = false;
    }
    public void ReturnClass()
    {
        m_MainLink.ReturnClass(this);
        ClassWasDeactivated();
    }
}
