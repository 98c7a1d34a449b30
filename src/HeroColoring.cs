/*
 * Tints a hero by element: Awake caches per-renderer material instances, and ApplyElement writes
 * the element's color into the main material's Color_R property and into the tint color of every
 * other material.
 */
using UnityEngine;

public class HeroColoring : MonoBehaviour
{
    public Renderer m_MainRenderer;
    public Renderer[] m_TintRenderers;
    private Material[] m_Materials;
    private Material m_MainMaterial;

    private void Awake()
    {
        m_Materials = new Material[m_TintRenderers.Length];
        for (int i = 0; i < m_TintRenderers.Length; ++i)
        {
            m_Materials[i] = m_TintRenderers[i].material;
        }
        if (m_MainRenderer != null)
        {
            m_MainMaterial = m_MainRenderer.material;
        }
    }

    public void ApplyElement(ElementType type)
    {
        Color col = BasicParams.GetColorFromElement(type);
        if (m_MainMaterial != null)
        {
             m_MainMaterial.SetColor(PrefabManager.Color_R, col);
        }
        for (int i = 0; i < m_Materials.Length; ++i)
        {
            m_Materials[i].SetColor(PrefabManager.TintColor, col);
        }
    }

}
