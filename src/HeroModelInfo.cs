/*
 * Holds a hero model's attachment points. GetChildByName does a linear, case-sensitive search,
 * returns the first match and returns null when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroModelInfo : MonoBehaviour
{
    public Transform m_Forehead;
    public float m_ShadowScale = 1.5f;
    public List<Transform> m_ChildTransforms;

    public Transform GetChildByName(string name)
    {
        for (int i = 0; i < m_ChildTransforms.Count; i++)
        {
            if (string.Equals(name, m_ChildTransforms[i].name))
            {
                return m_ChildTransforms[i];
            }
        }
        return null;
    }
}
