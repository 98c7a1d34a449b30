/*
 * Caches the RectTransform in Awake; the field is null if the transform is not one.
 */
using UnityEngine;

public class RectTransformBase : MonoBehaviour {

    public RectTransform m_RectTransform;

    protected virtual void Awake()
    {
            m_RectTransform = transform as RectTransform;
    }
}
