/*
 * After each enable, shows the prefab's first child only after m_ShowDelay seconds.
 * RemoveWithAnimation fires Disappear on every active child Animator, then returns the prefab
 * after m_DestroyTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoRemovableAnimation : PrefabInfoInitializer
{
    private static int Disappear_Trigger = Animator.StringToHash("Disappear");

    private Animator[] m_Animator;
    private GameObject m_Child;
    public float m_DestroyTime = 5f;
    public float m_ShowDelay = 3f;

    protected override void Awake()
    {
        base.Awake();
        m_Animator = GetComponentsInChildren<Animator>();
        // Awake requires at least one child; it starts hidden and is hidden again on disable, so
        // each reuse starts hidden.
        m_Child = transform.GetChild(0).gameObject;
        m_Child.SetActive(false);
    }

    void OnEnable()
    {
        StartCoroutine(ActivateAnimationWithDelay());
    }

    private IEnumerator ActivateAnimationWithDelay()
    {
        yield return new WaitForSeconds(m_ShowDelay);
        m_Child.SetActive(true);
    }

    public void RemoveWithAnimation()
    {
        for (int a = 0; a < m_Animator.Length; a++)
        {
            if (m_Animator[a].gameObject.activeInHierarchy)
            {
                m_Animator[a].SetTrigger(Disappear_Trigger);
            }
        }
        ReturnPrefab(m_DestroyTime);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_Child.SetActive(false);
    }
}
