using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUINotification : MonoBehaviour
    {
        public GameObject m_Badge;
        public Text m_Count;

        public void SetNotificationsCount(int count)
        {
            m_Badge.SetActive(count > 0);
            m_Count.text = count.ToString();
        }
    }
}
