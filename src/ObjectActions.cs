/*
 * Runs a delayed action each time the object is enabled: PerformPreAction runs immediately, then
 * PerformAction runs after m_Delay seconds. The coroutine runs on the AnimationsManager instance
 * and is stopped in OnDisable. Subclasses fire the Disappear animator trigger, fire a trigger
 * named in the inspector, or show the object and then hide it after the delay.
 */
using UnityEngine;
using System.Collections;

public class ObjectActions : MonoBehaviour
{
    public float m_Delay;
    private Coroutine m_Routine;
    
    protected virtual void Awake()
    {
    }

    protected virtual void PerformPreAction()
    {
    }

    void OnEnable()
    {
        // Requires AnimationsManager.m_Instance to exist whenever this object is enabled.
        m_Routine = AnimationsManager.m_Instance.StartCoroutine(WaitAndPerformAction(m_Delay));
    }

    void OnDisable()
    {
        if (m_Routine != null && AnimationsManager.m_Instance != null)
            AnimationsManager.m_Instance.StopCoroutine(m_Routine);
        m_Routine = null;
    }

    IEnumerator WaitAndPerformAction(float delay)
    {
        PerformPreAction();
        yield return new WaitForSeconds(delay);
        PerformAction();
    }

    protected virtual void PerformAction()
    {
    }
}

public class ObjectActions_AnimatorDissapear : ObjectActions
{
    private Animator m_Animator;

    protected override void Awake()
    {
        base.Awake();
        m_Animator = GetComponent<Animator>();
    }

    protected void ActivateTrigger(int hash)
    {
        m_Animator.SetTrigger(hash);
    }

    protected virtual void ActivateTrigger()
    {
        ActivateTrigger(AnimationsManager.Animation_Disappear);
    }

    protected override void PerformAction()
    {
        base.PerformAction();
        ActivateTrigger();
    }
}

public class ObjectActions_AnimatorTrigger : ObjectActions_AnimatorDissapear
{
    public string m_TriggerName;
    private int hashTigger;

    protected override void Awake()
    {
        base.Awake();
        // The name is hashed once here, so changing m_TriggerName later has no effect.
        hashTigger = Animator.StringToHash(m_TriggerName);
    }

    protected override void ActivateTrigger()
    {
        ActivateTrigger(hashTigger);
    }
}

public class ObjectActions_TurnOff : ObjectActions
{
    private GameObject m_Object;

    protected override void Awake()
    {
        base.Awake();
        m_Object = gameObject;
    }

    protected override void PerformAction()
    {
        base.PerformAction();
        // Disabling the object here also triggers OnDisable, which clears the routine.
        m_Object.SetActive(false);
    }

    protected override void PerformPreAction()
    {
        base.PerformPreAction();
        m_Object.SetActive(true);
    }
}
