using UnityEngine;
using Game.Events;

namespace FENNOVO
{
    public class GUIEventsNotifications : MonoBehaviour
    {
        public GUINotification m_Notification;

        private const float UpdatePeriod = 1f;

        private GUIMan m_MyManager;
        private float m_Timer;

        public void Init(GUIMan manager)
        {
            m_MyManager = manager;
            m_Timer = 0f;
        }

        public void UpdateNotifications(float deltaTime)
        {
            m_Timer -= deltaTime;
            if (m_Timer > 0f)
            {
                return;
            }
            m_Timer = UpdatePeriod;

            PlayerInfo pInfo = m_MyManager.GetGameManager().GetPlayerInfo();
            if (pInfo == null)
            {
                return;
            }
            int count = 0;
            PlayerEvents events = pInfo.GetPlayerActiveEvents();
            for (int i = 0; i < events.Events.Count; i++)
            {
                if (events.Events[i].IsActive())
                {
                    count++;
                }
            }
            m_Notification.SetNotificationsCount(count);
        }
    }
}
