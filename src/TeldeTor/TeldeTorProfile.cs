/*
 * Holds the player's chosen icon id. The id is loaded from PlayerPrefs on construction, with 0 as
 * the default, and written back on every change. GetProfile returns the most recently constructed
 * instance.
 */
using UnityEngine;

namespace TeldeTor
{
    public class TeldeTorProfile
    {

        
        const string IconKey = "UN_Icon";
        private static TeldeTorProfile m_Instance;
        public int m_IconId;

        public TeldeTorProfile()
        {
            m_Instance = this;
            m_IconId = PlayerPrefs.GetInt(IconKey, 0);
        }


        public static TeldeTorProfile GetProfile()
        {
            return m_Instance;
        }

        public void ChangeIcon(int iconId)
        {
            m_IconId = iconId;
            PlayerPrefs.SetInt(IconKey, m_IconId);
        }


    }
}
