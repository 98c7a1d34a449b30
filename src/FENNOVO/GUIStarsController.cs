using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUIStarsController : MonoBehaviour
    {
        public Image[] m_Stars;
        public Color m_CommonColor = Color.white;
        public Color m_QualityColor = Color.yellow;

        public void SetStars(int count, bool quality)
        {
            for (int i = 0; i < m_Stars.Length; i++)
            {
                m_Stars[i].gameObject.SetActive(i < count);
                m_Stars[i].color = quality ? m_QualityColor : m_CommonColor;
            }
        }
    }
}
