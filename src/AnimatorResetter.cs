/*
 * On each enable, fires the Appear trigger on the Animator cached in Awake, or logs an error
 * naming the object when there is none.
 */
using UnityEngine;

public class AnimatorResetter : MonoBehaviour
{
    protected Animator m_Animator;

    protected void Awake()
    {
        m_Animator = GetComponent<Animator>();
    }

    protected virtual void OnEnable()
    {
        if (m_Animator != null)
        {
            m_Animator.SetTrigger(AnimationsManager.Animation_Appear);
        }
        else
        {
            Debug.LogError("There is no Animator " + gameObject);
        }
    }
}
