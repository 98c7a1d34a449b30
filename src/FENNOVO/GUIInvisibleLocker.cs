using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Blocks input while something is loading; an optional spinner shows the loading. The lock
    /// lifts by itself when its time runs out.
    /// </summary>
    public class GUIInvisibleLocker : MonoBehaviour
    {
        public static GUIInvisibleLocker m_Instance;

        public Image m_Locker;
        public GameObject m_Loading;

        private float m_TimeLeft;

        private void Awake()
        {
            m_Instance = this;
            m_Locker.gameObject.SetActive(false);
            m_Loading.SetActive(false);
        }

        public void InitLoading(float maxTime)
        {
            m_TimeLeft = maxTime;
            m_Locker.gameObject.SetActive(true);
            m_Loading.SetActive(true);
        }

        public void RemoveLoadingOnly()
        {
            m_Loading.SetActive(false);
        }

        public void StopLoading()
        {
            m_TimeLeft = 0f;
            m_Locker.gameObject.SetActive(false);
            m_Loading.SetActive(false);
        }

        public bool IsLoading()
        {
            return m_Locker.gameObject.activeSelf;
        }

        private void Update()
        {
            if (m_TimeLeft <= 0f)
            {
                return;
            }
            m_TimeLeft -= Time.unscaledDeltaTime;
            if (m_TimeLeft <= 0f)
            {
                StopLoading();
            }
        }
    }
}
