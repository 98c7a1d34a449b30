using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUIIcons : MonoBehaviour
    {
        public Image[] m_Icons;
    }
}
