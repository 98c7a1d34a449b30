using UnityEngine;
using UnityEngine.Events;

namespace Game.HMFacebook
{
    public class FBManager
    {
        private static FBManager m_Instance;
        private bool m_Initialized;

        public static FBManager Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new FBManager();
                }
                return m_Instance;
            }
        }

        public void Init(UnityAction<bool> callback = null)
        {
            if (!m_Initialized)
            {
                Debug.Log("FBManager: init");
                m_Initialized = true;
            }
            if (callback != null)
            {
                callback(m_Initialized);
            }
        }
    }
}
