/*
 * Caches the Transform in Awake for subclasses; the field is excluded from serialization.
 */
using UnityEngine;

public class TransformBase : MonoBehaviour {

    [System.NonSerialized]
    public Transform m_Transform;

    protected virtual void Awake()
    {
            m_Transform = transform;
    }

}
