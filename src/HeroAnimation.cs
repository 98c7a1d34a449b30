/*
 * Drives a hero's Animator and shadow, and moves the hero over a sphere around the world origin
 * toward its former parent. Awake caches the child Animator, the coloring and model-info
 * components and a shadow, then checks whether the controller has the dead parameter. SetBool and
 * ActivateTrigger stamp the time of the last animation, which PlayTakeDamage reads to hold back
 * hit reactions. StartFollowing detaches the transform, Update steps it toward the old parent each
 * frame, and StopFollowing reattaches it.
 */
using UnityEngine;

//! used for hero animations
public class HeroAnimation : MonoBehaviour
{
    Animator m_Animator;
    [HideInInspector]
    public Transform m_Transform;

    const float MinTimeToPlayHit = 1f;
    /// <summary>
    /// Set by SetBool and ActivateTrigger but not by SetFloat, so float changes never hold back a
    /// hit reaction.
    /// </summary>
    float m_LastAnimationTime;

    private HeroColoring m_HeroColoring;

    private PrefabManager.PrefabInfoGameObject m_Shadow;

    [HideInInspector]
    public HeroModelInfo m_ModelInfo;

    [HideInInspector]
    public bool HasDeathAnimation = false;

    // 1 - метр в секунду.
    public const float m_FollowSpeed = 1f;
    Transform m_TransformToFollow;
    float m_Radius;

    public void Init(Monster monster)
    {
    }

    public float GetHPBarHeight()
    {
        // Without model info the bar height falls back to 3.
        return m_ModelInfo != null ? m_ModelInfo.m_Forehead.localPosition.y : 3f;
    }

    public bool CanLookAtTargets()
    {
        return m_Animator != null;
    }

    public void AccelerateAnimationForMatrixEffects()
    {
    }

    public void ReturnNormalSpeed()
    {
    }

    void Awake()
    {
        m_Animator = GetComponentInChildren<Animator>();
        m_Transform = transform;
        m_HeroColoring = GetComponent<HeroColoring>();
        m_ModelInfo = GetComponent<HeroModelInfo>();

        m_Shadow = PrefabManager.GetShadow(m_Transform);
        // A shadow scale of 0.1 or less leaves the shadow at its prefab scale.
        if (m_ModelInfo != null && m_ModelInfo.m_ShadowScale > 0.1f)
        {
            m_Shadow.m_Transform.localScale = PrefabManager.Vector3One * m_ModelInfo.m_ShadowScale;
        }

        if (m_Animator != null)
        {
            var parameters = m_Animator.parameters;
            for (int i = 0; i < parameters.Length; ++i)
            {
                // Parameters are matched by hash, and the loop stops at the first match.
                if (AnimationsManager.Animation_Dead == parameters[i].nameHash)
                {
                    HasDeathAnimation = true;
                    break;
                }
            }
        }
    }

    //! меняет координаты головного объекта
    public void SetPositionForAnimation(Vector3 v, Quaternion q)
    {
        m_Transform.position = v;
        m_Transform.rotation = q;
    }

    public Vector3 GetLocalPosition()
    {
        return m_Transform.localPosition;
    }

    public void PlayTakeDamage()
    {
        // With the last animation at 10 and now 10.5 the hit is skipped; at 11.2 it plays and
        // restarts the wait.
        if (GameManager.m_LastRealTime - m_LastAnimationTime > MinTimeToPlayHit)
        {
            ActivateTrigger(AnimationsManager.Animation_TakeDamage);
        }
    }

    public void ChangeDeadState(bool dead)
    {
        SetBool(AnimationsManager.Animation_Dead, dead);
    }

    public void ApplyElement(ElementType type)
    {
    }

    public void SetBool(int hash, bool value)
    {
        if (m_Animator != null)
        {
            m_LastAnimationTime = GameManager.m_LastRealTime;

            m_Animator.SetBool(hash, value);
        }
    }

    public void SetFloat(int hash, float value)
    {
        if (m_Animator != null)
        {
            m_Animator.SetFloat(hash, value);
        }
    }

    public void ActivateTrigger(int hash)
    {
        if (m_Animator != null)
        {
            m_LastAnimationTime = GameManager.m_LastRealTime;

            m_Animator.SetTrigger(hash);
        }
    }

    public void PlayDefaultAnimation()
    {
        ActivateTrigger(AnimationsManager.Animation_Attack);
    }

    public void StartFollowing()
    {
        m_TransformToFollow = m_Transform.parent;
        // This is the distance from the world origin, and Update keeps the hero at that distance
        // while following.
        m_Radius = m_Transform.position.magnitude;
        // Once detached, localPosition equals world position, so Update and AmIAtThePoint can
        // compare it with the old parent's world position.
        m_Transform.parent = null;
    }

    public void StopFollowing()
    {
        m_Transform.parent = m_TransformToFollow;
        PrefabManager.MakePosAndRotIdentity(m_Transform);
        m_TransformToFollow = null;
    }

    public bool AmIAtThePoint()
    {
        // True when not following; the squared threshold 0.1 means a distance under about 0.32.
        return m_TransformToFollow == null || (m_TransformToFollow.position - m_Transform.localPosition).sqrMagnitude < 0.1f;
    }

    private void Update()
    {
        if (m_TransformToFollow != null)
        {
            var direction = m_TransformToFollow.position - m_Transform.localPosition;
            float distance = direction.magnitude;
            if (distance > 0.01f)
            {
                // Moves about 9 units per second of delta time, capped at the full distance: at
                // distance 3 and delta 0.02 this gives 0.06 of the direction, or 0.18 units.
                float speed = Mathf.Min(1f, 1f / distance * GameManager.m_LastDeltaTime * 9f);
                // Renormalizing projects the stepped point back onto the sphere of radius
                // m_Radius.
                m_Transform.localPosition = (m_Transform.localPosition + speed * direction).normalized * m_Radius;
                // The position doubles as the up vector, so the hero's up points away from the
                // origin while it faces its direction of travel.
                m_Transform.LookAt(m_Transform.localPosition + direction, m_Transform.localPosition);
            }
        }
    }
}
