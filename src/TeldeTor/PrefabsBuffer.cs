/*
 * Holds what the chat screens share, such as the list of profile icons; GetIconById looks an icon
 * up by its index in that list.
 */
using UnityEngine;

namespace TeldeTor
{
    public class PrefabsBuffer : MonoBehaviour
    {
        private static PrefabsBuffer m_Instance;

        public IconsList m_Icons;

        private void Awake()
        {
            m_Instance = this;
        }

        public static Sprite GetIconById(int id)
        {
            return m_Instance.m_Icons.m_AllIcons[id];
        }
    }
}
